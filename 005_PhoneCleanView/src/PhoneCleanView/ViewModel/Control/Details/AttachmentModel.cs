/*
 * Bindable row for one SMS or note attachment, holding its name, size, dates, thumbnail, backup
 * path and click command. It also keeps a reference to the source attachment, so toggling IsCheck
 * writes the new value straight back to that note or SMS record.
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
    public class AttachmentModel : ViewModelBase {
        /// <summary>
        /// IsCheck writes back to _noteAttach when that is set and to _smsAttach only otherwise.
        /// One SMS record backs every row made from its attachments, so checking any of those rows
        /// sets the whole message's flag.
        /// </summary>
        public NoteAttachment _noteAttach;
        public SMSAttachment _smsAttach;

        /// <summary>
        /// Rows start checked until a loader assigns a value.
        /// </summary>
        private bool _isCheck = true;
        /// <summary>
        /// 设置是否被选中
        /// </summary>
        public bool IsCheck {
            get { return _isCheck; }
            set {
                _isCheck = value;
                if (_noteAttach != null) {
                    _noteAttach.IsCheck = _isCheck;
                } else if (_smsAttach!=null) {
                    _smsAttach.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");

            }
        }
        private bool _isPerviewImage = false;
        /// <summary>
        /// Set only for SMS rows, and without change notification.
        /// </summary>
        public bool IsPerviewImage {
            get { return _isPerviewImage; }
            set { _isPerviewImage = value; }
        }

        private int _rowID;
        /// <summary>
        /// SMS rows share the id of their message.
        /// </summary>
        public int RowID {
            get { return _rowID; }
            set {
                _rowID = value;
                OnPropertyChanged("RowID");
            }
        }

        private int _mediaId;
        public int MediaId {
            get { return _mediaId; }
            set {
                _mediaId = value;
                OnPropertyChanged("MediaId");
            }
        }

        private double _modifyDate;
        /// <summary>
        /// Note rows fill ModifyDate and SMS rows fill CreateDate; the other one stays zero.
        /// </summary>
        public double ModifyDate {
            get { return _modifyDate; }
            set {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        private long _createDate;
        public long CreateDate {
            get { return _createDate; }
            set {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        private string _fileName;
        public string FileName {
            get { return _fileName;  }
            set {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private long _fileSize;
        public long FileSize {
            get { return _fileSize; }
            set {
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        private BitmapSource _attachmentThumbnail;
        public BitmapSource AttachmentThumbnail {
            get { return _attachmentThumbnail; }
            set { _attachmentThumbnail = value;
                base.OnPropertyChanged("AttachmentThumbnail");
            }
        }

        /// <summary>
        /// Starts empty, which GetAttachThumbnailData treats as having no backup, so it returns
        /// null.
        /// </summary>
        private string _backUpFilePath = "";
        public string BackUpFilePath {
            get { return _backUpFilePath; }
            set {
                _backUpFilePath = value;
                OnPropertyChanged("BackUpFilePath");
            }
        }

        private ThumbnailData _attachThumbnailData;
        /// <summary>
        /// Caches the decoded image data; once it is set, the detail view model no longer re-reads
        /// the backup file for this row.
        /// </summary>
        public ThumbnailData AttachThumbnailData {
            get { return _attachThumbnailData; }
            set { _attachThumbnailData = value;
                base.OnPropertyChanged("AttachThumbnailData");
            }
        }

        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        /// <summary>
        /// Set per row to a command that passes this row back to its detail view model.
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
