/*
 * Represents one scanned file as a selectable list item, pairing the ScanFileInfo passed to the
 * constructor with display data set afterwards. The checked state lives on that ScanFileInfo, so
 * toggling IsCheck here changes the scan record that any other code holding the same object sees.
 * File name, path, size and thumbnail notify the view when set, while the raw bytes and the
 * LoadImgThumbnail flag are plain storage.
 */
using PhoneCleanView.Model;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control.Details
{
    public class PhotoItemViewModel : ViewModelBase
    {
        private ScanFileInfo _fileInfo;
        public ScanFileInfo FileInfo
        {
            get { return _fileInfo; }
            set { _fileInfo = value; }
        }

        public PhotoItemViewModel(ScanFileInfo scanFileInfo)
        {
            _fileInfo = scanFileInfo;
        }

        private bool _isCheck;
        /// <summary>
        /// The getter dereferences FileInfo without a check, so an item built with null throws on
        /// read, even though the setter tolerates null and only raises the event.
        /// </summary>
        public bool IsCheck
        {
            get { return _fileInfo.IsCheck; }
            set
            {
                _isCheck = value;
                if (_fileInfo != null)
                {
                    _fileInfo.IsCheck = _isCheck;
                }
                this.OnPropertyChanged("IsCheck");
            }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set 
            {
                _fileName = value;
                this.OnPropertyChanged("FileName");
            } 
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set 
            {
                _filePath = value;
                this.OnPropertyChanged("FilePath");
            }
        }

        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set 
            { 
                _fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }


        private BitmapSource _photoThumbnail;
        public BitmapSource PhotoThumbnail
        {
            get { return _photoThumbnail; }
            set 
            {
                _photoThumbnail = value;
                this.OnPropertyChanged("PhotoThumbnail");
            }
        }

        private byte[] _imgDataByte;
        public byte[] ImgDataByte
        {
            get { return _imgDataByte; }
            set 
            {
                _imgDataByte = value;
            }
        }

        private bool _loadImgThumbnail;
        /// <summary>
        /// Plain flag with no change notification, so the view is not told when it flips.
        /// </summary>
        public bool LoadImgThumbnail
        {
            get { return _loadImgThumbnail; }
            set { _loadImgThumbnail = value; }
        }


        private ICommand _clickCleanItemCheck;
        /// <summary>
        /// Supplied by the owner. Raising PropertyChanged on set lets an already-bound checkbox
        /// receive the command.
        /// </summary>
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set 
            {
                _clickCleanItemCheck = value;
                this.OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
