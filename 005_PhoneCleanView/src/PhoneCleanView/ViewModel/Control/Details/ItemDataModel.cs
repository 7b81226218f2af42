using System.Windows.Media.Imaging;
using System.Windows.Input;
using PhoneCleanView.Model;

namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// Model for file inforamtoin
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.ViewModelBase" />
    public class ItemDataModel : ViewModelBase
    {

        /// <summary>The file information
        private ScanFileInfo _fileInfo;
        /// <summary>
        /// Gets or sets the file information.
        /// </summary>
        /// <value>
        /// The file information.
        /// </value>
        public ScanFileInfo FileInfo
        {
            // Wraps a ScanFileInfo. Check state, name and size are read from it, so a row always
            // reflects the shared file record.
            get { return _fileInfo; }
            set { _fileInfo = value; }
        }

        private bool _isCheck;
        private string _fileName = "";
        private string _fileSizeString = "";
        private BitmapImage _fileImage;
        private long _fileSize;
        private ICommand _clickCleanItemCheck;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemDataModel"/> class.
        /// </summary>
        /// <param name="fileInfo">The file information.</param>
        public ItemDataModel(ScanFileInfo fileInfo)
        {
            // Must not be null, because IsCheck, FileName and FileSize dereference it.
            _fileInfo = fileInfo;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ItemDataModel" /> is check.
        /// </summary>
        /// <value>
        ///   <c>true</c> if check; otherwise, <c>false</c>.
        /// </value>
        public bool IsCheck
        {
            // The check state is stored on ScanFileInfo. It therefore outlives the row, and the
            // view model counts it across loaded and unloaded files.
            get { return _fileInfo.IsCheck; }
            set
            {
                _isCheck = value;
                _fileInfo.IsCheck = _isCheck;
                OnPropertyChanged("IsCheck");
            }
        }

        /// <summary>
        /// Gets or sets the file image.
        /// </summary>
        /// <value>
        /// The file image.
        /// </value>
        public BitmapImage FileImage
        {
            get { return _fileImage; }
            set
            {
                _fileImage = value;
                OnPropertyChanged("FileImage");
            }
        }
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName
        {
            // Read from the wrapped file info.
            get { return _fileInfo.FileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Gets or sets the size of the file.
        /// </summary>
        /// <value>
        /// The size of the file.
        /// </value>
        public long FileSize
        {
            // Read from the wrapped file info. This is the size added to or removed from the
            // parent's total.
            get { return _fileInfo.FileSize; }
            set
            {
                _fileSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the file.
        /// </summary>
        /// <value>
        /// The size of the file.
        /// </value>
        public string FileSizeString
        {
            get { return _fileSizeString; }
            set
            {
                // Raises no change notification, so it is set before the row is added to the bound
                // list.
                _fileSizeString = value;
            }
        }

        /// <summary>
        /// Gets or sets the click clean item check.
        /// </summary>
        /// <value>
        /// The click clean item check.
        /// </value>
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
