using PhoneCleanView.Model;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// One backed-up file of an attachment: its name in the backup, the local copy and an
    /// optional preview thumbnail.
    /// </summary>
    public class AttachDetailModel
    {
        /// <summary>
        /// Last segment of the manifest path. For example, "a/b/IMG_1.jpg" gives "IMG_1.jpg".
        /// </summary>
        private string _fileName = "";
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// The manifest record key of this file.
        /// </summary>
        private string _backFileName = "";
        public string BackFileName
        {
            get { return _backFileName; }
            set { _backFileName = value; }
        }

        private string _backUpFilePath = "";
        public string BackUpFilePath
        {
            get { return _backUpFilePath; }
            set { _backUpFilePath = value; }
        }

        /// <summary>
        /// Length of the local backup file, not a size read from the message database.
        /// </summary>
        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        /// <summary>
        /// True when FileName contains "preview". The match is case-sensitive.
        /// </summary>
        private bool _isPerviewImage;
        public bool IsPerviewImage
        {
            get { return _isPerviewImage; }
            set { _isPerviewImage = value; }
        }

        private ThumbnailData _attachThumbnailData;
        public ThumbnailData AttachThumbnailData
        {
            get { return _attachThumbnailData; }
            set { _attachThumbnailData = value; }
        }

    }
}
