/*
 * Bindable holder for one attachment row. Checkbox state, name, size, creation date, thumbnail,
 * thumbnail data and click command raise change notifications, while row id, preview flag,
 * attachment path and backup file name are plain storage. Unlike AttachmentModel, it keeps no link
 * to a source record, so changing IsCheck alters only this object.
 */
using PhoneCleanView.Utilities;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.Model;
using PhoneCleanView.ViewModel.Control;
using System.Windows.Input;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;

namespace PhoneCleanView.ViewModel.Control.Details {
    public class SMSAttachModel : ViewModelBase {
        /// <summary>
        /// DB行号
        /// </summary>
        private int _rowID;
        /// <summary>
        /// Set without notification, like IsPerviewImage, AttachFilePath and BackFileName, so a
        /// bound view only sees the value present when it reads.
        /// </summary>
        public int RowID {
            get { return _rowID; }
            set { _rowID = value; }
        }

        /// <summary>
        /// Rows start checked; the setter notifies but writes to no other object.
        /// </summary>
        private bool _isCheck = true;
        /// <summary>
        /// 设置是否被选中
        /// </summary>
        public bool IsCheck {
            get { return _isCheck; }
            set {
                _isCheck = value;
                OnPropertyChanged("IsCheck");
            }
        }

        private bool _isPerviewImage = false;
        public bool IsPerviewImage {
            get { return _isPerviewImage; }
            set { _isPerviewImage = value; }
        }

        private BitmapSource _attachmentThumbnail;
        public BitmapSource AttachmentThumbnail {
            get { return _attachmentThumbnail; }
            set { _attachmentThumbnail = value;
                base.OnPropertyChanged("AttachmentThumbnail");
            }
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        private string _fileName = "";

        /// <summary>
        /// FileName, AttachFilePath and BackFileName start as empty strings, not null.
        /// </summary>
        public string FileName {
            get { return _fileName; }
            set { _fileName = value;
                base.OnPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        private long _fileSize;
        public long FileSize {
            get { return _fileSize; }
            set { _fileSize = value;
                base.OnPropertyChanged("FileSize");
            }
        }

        /// <summary>
        /// 条目的真实地址
        /// </summary>
        private string _attachFilePath = "";
        public string AttachFilePath {
            get { return _attachFilePath; }
            set { 
                _attachFilePath = value;
            }
        }

        /// <summary>
        /// 复制附件到文件夹中的名称
        /// </summary>
        private string _backFileName = "";
        public string BackFileName {
            get { return _backFileName; }
            set { _backFileName = value; }
        }

        private long _createDate;
        public long CreateDate {
            get { return _createDate; }
            set { _createDate = value;
                base.OnPropertyChanged("CreateDate");
            }
        }

        private ThumbnailData _attachThumbnailData;
        /// <summary>
        /// Held apart from AttachmentThumbnail; nothing in this class converts one into the other,
        /// so each must be set on its own.
        /// </summary>
        public ThumbnailData AttachThumbnailData {
            get { return _attachThumbnailData; }
            set { _attachThumbnailData = value;
                base.OnPropertyChanged("AttachThumbnailData");
            }
        }

        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        /// <summary>
        /// The command is only stored and announced; this object never runs it itself.
        /// </summary>
        public global::System.Windows.Input.ICommand ClickCleanItemCheck {
            get { return _clickCleanItemCheck; }
            set {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
