/*
 * Wraps one photo-cleaning record as a list item with two checkboxes, one tied to the record's
 * IsSourceCheck flag and one to its IsThumCheck flag. Neither check state is stored here: the
 * getters read and the setters write the shared PhotoCleanData object, so PhotoFilter must be
 * assigned before the view reads them. Names, sizes, two thumbnails and raw image bytes are held
 * locally. The click commands are supplied from outside and announced through OnPropertyChanged,
 * so a view bound earlier still receives them.
 */
using PhoneCleanView.Model;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace PhoneCleanView.ViewModel.Control.Details
{
    public class PhotoFilterItemViewModel : ViewModelBase
    {
		/// <summary>
		/// Shared record whose flags back both check properties. Its setter raises no change
		/// notification, so swapping the record does not refresh bound checkboxes.
		/// </summary>
		PhoneCleanView.DataAccess.QuickClean.PhotoClean.PhotoCleanData _photoFilter;
		public PhoneCleanView.DataAccess.QuickClean.PhotoClean.PhotoCleanData PhotoFilter
		{
			get { return _photoFilter; }
			set { _photoFilter = value; }
		}

        public PhotoFilterItemViewModel()
        { }

        private bool _isSourceCheck = true;
        /// <summary>
        /// Reads through to PhotoFilter.IsSourceCheck, so the private field's initial true value is
        /// not what a binding sees. A null PhotoFilter makes this getter throw.
        /// </summary>
        public bool IsSourceCheck
        {
            get { return PhotoFilter.IsSourceCheck; }
            set
            {
                _isSourceCheck = value;
                PhotoFilter.IsSourceCheck = _isSourceCheck;
                this.OnPropertyChanged("IsSourceCheck");
            }
        }

        private bool _isFilterCheck;
        /// <summary>
        /// Exposed as IsFilterCheck but stored in PhotoFilter.IsThumCheck. The change event carries
        /// this property's name, so bindings must target IsFilterCheck.
        /// </summary>
        public bool IsFilterCheck
        {
            get { return PhotoFilter.IsThumCheck; }
            set
            {
                _isFilterCheck = value;
                PhotoFilter.IsThumCheck = _isFilterCheck;
                this.OnPropertyChanged("IsFilterCheck");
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

        private long _fileEditerSize;
        public long FileEditerSize
        {
            get { return _fileEditerSize; }
            set
            {
                _fileEditerSize = value;
                this.OnPropertyChanged("FileEditerSize");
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

        private BitmapSource _sourcePhotoThumbnail;
        public BitmapSource SourcePhotoThumbnail
        {
            get { return _sourcePhotoThumbnail; }
            set
            {
                _sourcePhotoThumbnail = value;
                this.OnPropertyChanged("SourcePhotoThumbnail");
            }
        }

        private byte[] _imgDataByte;
        /// <summary>
        /// These byte buffers raise no PropertyChanged, so setting them updates nothing on screen;
        /// only the thumbnail properties trigger a redraw.
        /// </summary>
        public byte[] ImgDataByte
        {
            get { return _imgDataByte; }
            set
            {
                _imgDataByte = value;
            }
        }

        private byte[] _imgSourceDataByte;
        public byte[] ImgSourceDataByte
        {
            get { return _imgSourceDataByte; }
            set
            {
                _imgSourceDataByte = value;
            }
        }

        private ICommand _clickSourceCheckBox;
        /// <summary>
        /// Commands are set by the owner after construction. Notifying on set lets a checkbox that
        /// was bound before the assignment pick up the command.
        /// </summary>
        public ICommand ClickSourceCheckBox
        {
            get { return _clickSourceCheckBox; }
            set
            {
                _clickSourceCheckBox = value;
                this.OnPropertyChanged("ClickSourceCheckBox");
            }
        }

        private ICommand _clickThumCheckBox;
        public ICommand ClickThumCheckBox
        {
            get { return _clickThumCheckBox; }
            set
            {
                _clickThumCheckBox = value;
                this.OnPropertyChanged("ClickThumCheckBox");
            }
        }
    }
}
