/*
 * A view-model record for one photo library entry. It pairs two selection flags that notify the UI
 * with plain properties holding database keys, paths, sizes, orientation and image bytes. Only
 * IsSourceCheck and IsThumCheck raise OnPropertyChanged, so a binding on any other property will
 * not refresh when it changes after binding.
 */
using PhoneCleanView.Model;
using System;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// Deriving from ViewModelBase supplies the OnPropertyChanged used by the two selection
    /// setters.
    /// </summary>
    public class PhotoCleanData : ViewModel.ViewModelBase
    {
        #region Request data
        /// <summary>
        /// The source copy starts selected and the thumbnail copy starts unselected, so a new
        /// instance targets the original by default.
        /// </summary>
        private bool _isSourceCheck = true;
        /// <summary>
        /// 原始数据是否被选中
        /// </summary>
        public bool IsSourceCheck
        {
            get
            {
                return _isSourceCheck;
            }
            set
            {
                // The setter raises the change event even when the value is unchanged, so bound
                // views get an event on every assignment.
                _isSourceCheck = value;
                OnPropertyChanged("IsSourceCheck");
            }
        }

        private bool _isThumCheck;
        /// <summary>
        /// 混乱数据是否被选中
        /// </summary>
        public bool IsThumCheck
        {
            get
            {
                return _isThumCheck;
            }
            set
            {
                // Like IsSourceCheck, this notifies on every assignment, with no equality check.
                _isThumCheck = value;
                OnPropertyChanged("IsThumCheck");
            }
        }
        #endregion

        #region Response data
        /// <summary>
        /// This holds the key of the additional-attributes row. Asset below holds the key of the
        /// main asset row.
        /// </summary>
        private int _zpk;
        /// <summary> 
        /// AdditionAssetAttribute表ID 
        /// </summary> 
        public int Zpk
        {
            get { return _zpk; }
            set { _zpk = value; }
        }

        private int _asset;
        /// <summary> 
        /// Asset表ID 
        /// </summary> 
        public int Asset
        {
            get { return _asset; }
            set { _asset = value; }
        }

        private string _directory;
        /// <summary> 
        /// 文件夹名字 
        /// </summary> 
        public string Directory
        {
            get { return _directory; }
            set { _directory = value; }
        }

        /// <summary>
        /// CreateTime starts as an empty string, while the other string properties start as null.
        /// </summary>
        private string _createTime = "";
        /// <summary> 
        /// 图片创建时间 
        /// </summary> 
        public string CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// The file creation time is stored as a decimal number, with no conversion in this class.
        /// </summary>
        private decimal _createDate;
        /// <summary> 
        /// 文件创建时间 
        /// </summary> 
        public decimal CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        private string _fileName;
        /// <summary> 
        /// 文件名 
        /// </summary> 
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private Guid _uuid;
        /// <summary> 
        /// 图片的uuid 
        /// </summary> 
        public Guid Uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        /// <summary>
        /// The thumbnail and original byte arrays are stored by reference, so changes to the
        /// caller's array show through these properties.
        /// </summary>
        private byte[] _imgThumBytes;
        /// <summary> 
        /// 缩略图字节流 
        /// </summary> 
        public byte[] ImgThumBytes
        {
            get { return _imgThumBytes; }
            set { _imgThumBytes = value; }
        }

        private byte[] _imgSourceBytes;
        /// <summary> 
        /// 原始图字节流 
        /// </summary> 
        public byte[] ImgSourceBytes
        {
            get { return _imgSourceBytes; }
            set { _imgSourceBytes = value; }
        }

        private string _editerThumImgDirectory;
        /// <summary> 
        /// 编辑后的缩略图的图片路径 
        /// </summary> 
        public string EditerThumImgDirectory
        {
            get { return _editerThumImgDirectory; }
            set { _editerThumImgDirectory = value; }
        }

        private string _filePath;
        /// <summary> 
        /// 原始图的图片路径 
        /// </summary> 
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// EditerFilePath and the other Editer properties describe an edited version of the photo.
        /// They are set only from outside this class.
        /// </summary>
        private string _editerFilePath;
        /// <summary> 
        /// 编辑后的原始图的图片路径 
        /// 一般情况下没有编辑，应该为空值
        /// </summary> 
        public string EditerFilePath
        {
            get { return _editerFilePath; }
            set { _editerFilePath = value; }
        }

        private int _orientationEdit;
        /// <summary> 
        /// 编辑的图片方向 
        /// </summary> 
        public int OrientationEdit
        {
            get { return _orientationEdit; }
            set { _orientationEdit = value; }
        }

        private int _orientation;
        /// <summary> 
        /// 图片方向 
        /// </summary> 
        public int Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        /// <summary>
        /// Width and height are long here, while the scanner in this document reads them as int.
        /// </summary>
        private long _originalWidth;
        /// <summary> 
        /// 宽度 
        /// </summary> 
        public long OriginalWidth
        {
            get { return _originalWidth; }
            set { _originalWidth = value; }
        }

        private long _editerFileWidth;
        /// <summary> 
        /// 编辑图片的宽度 
        /// 一般情况下没有编辑，应该为空值
        /// </summary> 
        public long EditerFileWidth
        {
            get { return _editerFileWidth; }
            set { _editerFileWidth = value; }
        }

        private long _originalHeigth;
        /// <summary> 
        /// 高度 
        /// </summary> 
        public long OriginalHeigth
        {
            get { return _originalHeigth; }
            set { _originalHeigth = value; }
        }

        private long _editerFileHeight;
        /// <summary> 
        /// 编辑图片的高度 
        /// 一般情况下没有编辑，应该为空值
        /// </summary> 
        public long EditerFileHeight
        {
            get { return _editerFileHeight; }
            set { _editerFileHeight = value; }
        }

        private long _fileSize;
        /// <summary> 
        /// 原始文件大小 
        /// </summary> 
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        /// <summary>
        /// The edited size is kept apart from FileSize, so the two can be reported or summed
        /// independently.
        /// </summary>
        private long _editerFileSize;
        /// <summary> 
        /// 编辑的文件大小 
        /// </summary> 
        public long EditerFileSize
        {
            get { return _editerFileSize; }
            set { _editerFileSize = value; }
        }
        #endregion
    }
}
