/*
 * Plain data holders for scan results and clean-up failures. ScanFileInfo describes one scanned
 * file: its database and asset identifiers, paths, size and image data, and for videos its play
 * progress and a LargeVideoType category. CleanFailInfo records a file that could not be cleaned,
 * with its size, reason text and failure count. Neither class raises change notifications, so
 * bound views only show values present when they bind.
 */
namespace PhoneCleanView.Model
{
    public class ScanFileInfo
    {
        /// <summary>
        /// Starts checked, so a newly scanned file is selected by default, unlike AppInfo, whose
        /// check state starts false.
        /// </summary>
        private bool _IsCheck = true;

        public bool IsCheck
        {
            get { return _IsCheck; }
            set { _IsCheck = value; }
        }

        /// <summary>
        /// DbID is a long, while AssetID and AddAssetID are int; the values are stored as given.
        /// </summary>
        private long _dbID;

        public long DbID
        {
            get { return _dbID; }
            set { _dbID = value; }
        }

        private int _assetID;

        public int AssetID
        {
            get { return _assetID; }
            set { _assetID = value; }
        }
        private int _addAssetID;

        public int AddAssetID
        {
            get { return _addAssetID; }
            set { _addAssetID = value; }
        }

        private string _fileName = "";

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private string _filePath = "";

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        private string _imgPath = "";

        public string ImgPath
        {
            get { return _imgPath; }
            set { _imgPath = value; }
        }

        private string _thumbnailsPath = "";

        public string ThumbnailsPath
        {
            get { return _thumbnailsPath; }
            set { _thumbnailsPath = value; }
        }

        private bool _isSuspect;

        public bool IsSuspect
        {
            get { return _isSuspect; }
            set { _isSuspect = value; }
        }

        private long _fileSize;

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        /// <summary>
        /// Raw image bytes, null until assigned.
        /// </summary>
        private byte[] _imgDataByte;

        public byte[] ImgDataByte
        {
            get { return _imgDataByte; }
            set { _imgDataByte = value; }
        }

        private bool _isInvaild;

        public bool IsInvaild
        {
            get { return _isInvaild; }
            set { _isInvaild = value; }
        }

        private bool _isWatched;

        public bool IsWatched
        {
            get { return _isWatched; }
            set { _isWatched = value; }
        }

        /// <summary>
        /// TotalTime and PlayTime are plain doubles with no unit or range enforced here; both start
        /// at zero.
        /// </summary>
        private double _totalTime;

        public double TotalTime
        {
            get { return _totalTime; }
            set { _totalTime = value; }
        }
        private double _playTime;

        public double PlayTime
        {
            get { return _playTime; }
            set { _playTime = value; }
        }

        /// <summary>
        /// Starts as the LargeVideoType member whose value is zero, the enum default.
        /// </summary>
        private LargeVideoType _videoType;

        public LargeVideoType VideoType
        {
            get { return _videoType; }
            set { _videoType = value; }
        }
    }

    public class CleanFailInfo
    {
        private string _fileName = "";

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private long _fileSize;

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        private string _failReson = "";

        public string FailReson
        {
            get { return _failReson; }
            set { _failReson = value; }
        }

        /// <summary>
        /// Starts at zero and changes only when callers set it.
        /// </summary>
        private int _failCount;

        public int FailCount
        {
            get { return _failCount; }
            set { _failCount = value; }
        }
    }

    

}
