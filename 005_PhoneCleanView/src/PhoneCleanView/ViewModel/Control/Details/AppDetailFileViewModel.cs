/*
 * Wraps one Model.AppDetailFile for display and pairs it with a file name, size text, icon, paths
 * and a click command that the caller fills in after construction. Only the checkbox state reads
 * and writes through the wrapped model; every other value is kept in this object.
 */
namespace PhoneCleanView.ViewModel.Control.Details {
    public class AppDetailFileViewModel : ViewModelBase {
        //App Key
        private string _appKey = "";
        /// <summary>
        /// AppKey, AppDetail, IsPaging, FileSizeString, FileName and IsSuspect are set without
        /// change notification, so a bound view only shows the value present when it reads them.
        /// </summary>
        public string AppKey {
            get { return _appKey; }
            set { _appKey = value; }
        }

        private Model.AppDetailFile _appDetail;
        public Model.AppDetailFile AppDetail {
            get { return _appDetail; }
            set { _appDetail = value; }
        }
        private bool _isPaging;
        public bool IsPaging {
            get { return _isPaging; }
            set { _isPaging = value; }
        }
        //文件大小
        private string _fileSizeString = "";
        public string FileSizeString {
            get { return _fileSizeString; }
            set { _fileSizeString = value; }
        }

        // 文件名称
        private string _fileName = "";

        public string FileName {
            get { return _fileName; }
            set { _fileName = value; }
        }

        //文件图标
        private global::System.Windows.Media.Imaging.BitmapImage _fileImage;
        public global::System.Windows.Media.Imaging.BitmapImage FileImage {
            get { return _fileImage; }
            set {
                _fileImage = value;
                OnPropertyChanged("FileImage");
            }
        }

        //复选框状态
        private bool? _IsCheck = false;
        /// <summary>
        /// The getter reads the wrapped model, not _IsCheck, so the model holds the real state. It
        /// needs the non-null model passed to the constructor, or reading throws
        /// NullReferenceException. The setter writes to the model before it notifies, so a binding
        /// that reads back on the notification sees the new value.
        /// </summary>
        public bool? IsCheck {
            get { return _appDetail.IsCheck; }
            set {
                _IsCheck = value;
                _appDetail.IsCheck = _IsCheck;
                OnPropertyChanged("IsCheck");
            }
        }

        //是否建议清理的文件
        private bool _isSuspect;
        public bool IsSuspect {
            get { return _isSuspect; }
            set { _isSuspect = value; }
        }

        //假文件地址
        private string _shamFilePath = "";
        public string ShamFilePath {
            get { return _shamFilePath; }
            set {
                _shamFilePath = value;
                OnPropertyChanged("ShamFilePath");
            }
        }
        //文件的真实地址
        private string _filePath = "";
        public string FilePath {
            get { return _filePath; }
            set {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        //文件的大小
        private long _fileSize;
        public long FileSize {
            get { return _fileSize; }
            set {
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        //单条记录的点击事件
        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        public global::System.Windows.Input.ICommand ClickCleanItemCheck {
            get { return _clickCleanItemCheck; }
            set {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }

        /// <summary>
        /// Stores the given model as it is; replacing AppDetail later also changes what IsCheck
        /// reports.
        /// </summary>
        public AppDetailFileViewModel(Model.AppDetailFile appDetailFile) {
            _appDetail = appDetailFile;
        }
    }
}
