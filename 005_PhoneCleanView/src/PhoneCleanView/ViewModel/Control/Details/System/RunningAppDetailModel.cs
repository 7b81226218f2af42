using System.Windows.Media.Imaging;
using System.Windows.Input;
using PhoneCleanView.Model;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;

namespace PhoneCleanView.ViewModel.Control.Details.System
{
    /// <summary>
    /// ViewModel for Active application
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.ViewModelBase" />
    public class RunningAppDetailModel : ViewModelBase
    {
        private AppInfoModel _appInfoItem;
        private bool _isCheck;
        private BitmapSource _appIcon;
        private long _appSize;
        private ICommand _clickCleanItemCheck;
        private string _appKey = "";
        private string _appName = "";
        /// <summary>
        /// Initializes a new instance of the <see cref="RunningAppDetailModel"/> class.
        /// </summary>
        /// <param name="appInfoItem">The application information item.</param>
        public RunningAppDetailModel(AppInfoModel appInfoItem)
        {
            // Must not be null, because the IsCheck getter dereferences it.
            _appInfoItem = appInfoItem;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RunningAppDetailModel" /> is check.
        /// </summary>
        /// <value>
        ///   <c>true</c> if check; otherwise, <c>false</c>.
        /// </value>
        public bool IsCheck
        {
            // The check state lives on AppInfoModel, the same object held in RunningAppList, so it
            // survives rows being rebuilt.
            get { return _appInfoItem.IsChecked; }
            set
            {
                _isCheck = value;

                // Only a non-null item is written. The getter still needs one, so a null item
                // cannot be read back.
                if (_appInfoItem != null)
                {
                    _appInfoItem.IsChecked = _isCheck;
                }

                OnPropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// Gets or sets the application key.
        /// </summary>
        /// <value>
        /// The application key.
        /// </value>
        public string AppKey
        {
            // Raises no change notification and is set once when the row is created.
            get { return _appKey; }
            set
            {
                _appKey = value;


            }
        }
        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        public string AppName
        {
            get { return _appName; }
            set
            {
                _appName = value;
                OnPropertyChanged("AppName");
            }
        }
        /// <summary>
        /// Gets or sets the application icon.
        /// </summary>
        /// <value>
        /// The application icon.
        /// </value>
        public BitmapSource AppIcon
        {
            get { return _appIcon; }
            set
            {
                // The same reference returns early, so no change event is raised.
                if (value == _appIcon)
                    return;
                _appIcon = value;
                OnPropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// Gets or sets the size of the application.
        /// </summary>
        /// <value>
        /// The size of the application.
        /// </value>
        public long AppSize
        {
            get { return _appSize; }
            set
            {
                // Raises no change notification. It is set once at creation and is the amount
                // added to or removed from the parent's total.
                _appSize = value;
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
