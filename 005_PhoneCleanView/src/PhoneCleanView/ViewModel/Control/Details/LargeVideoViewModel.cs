/*
 * Row view model for one large video in the detail list, wrapping a ScanFileInfo. Check state,
 * file name and size are read from the wrapped file, so checking a row also changes the scan data
 * that other code reads. The display texts, thumbnail and image bytes are plain fields filled by
 * LargeVideoDetailViewModel.
 */
using System.Windows.Media.Imaging;
using System.Windows.Input;
using PhoneCleanView.DataAccess;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.Details {
    public class LargeVideoViewModel : ViewModelBase {
        ScanFileInfo _fileInfo;
        private bool _isCheck = false;
        private double _playTime;
        private string _totalTimeText = "";
        private string _playTimeText = "";
        private long _fileSize;

        private string _fileImage = "";
        private string _fileName = "";

        private BitmapSource _photoThumbnail;

        private byte[] _imgDataByte;


        private ICommand _clickCleanItemCheck;

        /// <summary>
        /// fileInfo must not be null, because IsCheck, FileName and FileSize all read through it.
        /// </summary>
        public LargeVideoViewModel(ScanFileInfo fileInfo) {
            _fileInfo = fileInfo;
        }

        /// <summary>
        /// The getter reads ScanFileInfo.IsCheck, and the setter writes the value there and raises
        /// IsCheck, so the row and the scan list agree.
        /// </summary>
        public bool IsCheck {
            get { return _fileInfo.IsCheck; }
            set {
                _isCheck = value;
                _fileInfo.IsCheck = _isCheck;
                OnPropertyChanged("IsCheck");
            }
        }

        public double PlayTime {
            get { return _playTime; }
            set { _playTime = value; OnPropertyChanged("PlayTime"); }
        }


        public string TotalTimeText {
            get { return _totalTimeText; }
            set { _totalTimeText = value; OnPropertyChanged("TotalTimeText"); }
        }

        public string PlayTimeText {
            get { return _playTimeText; }
            set { _playTimeText = value; OnPropertyChanged("PlayTimeText"); }

        }

        public string FileImage {
            get { return _fileImage; }
            set { _fileImage = value; OnPropertyChanged("FileImage"); }
        }

        /// <summary>
        /// The getter reads the wrapped file's name, which ChangeLargeVideoCheckBoxStatus uses as
        /// the row key.
        /// </summary>
        public string FileName {
            get {
                return _fileInfo.FileName;
            }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        /// <summary>
        /// The getter reads the wrapped file's size, the amount added to or removed from the
        /// parent's CleanFileSize on each click.
        /// </summary>
        public long FileSize {
            get {
                return _fileInfo.FileSize;
            }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }

        public BitmapSource PhotoThumbnail {
            get { return _photoThumbnail; }
            set { _photoThumbnail = value; OnPropertyChanged("PhotoThumbnail"); }
        }

        /// <summary>
        /// Raw thumbnail bytes with no change notification; GetPhotoThumbnail reads them to build
        /// PhotoThumbnail.
        /// </summary>
        public byte[] ImgDataByte {
            get { return _imgDataByte; }
            set { _imgDataByte = value; }
        }

        public ICommand ClickCleanItemCheck {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }
    }
}
