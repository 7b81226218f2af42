/*
 * Holds the display and tally state of one scan item for data binding. Most setters store the
 * value and then call OnPropertyChanged with the property's name, so a bound view refreshes. The
 * count and size tallies, ResourceName, IsScanFileNull and IsSkip only store their value and raise
 * nothing. Field initializers set the starting look: full opacity, the waiting tips image, the
 * wait icon shown, the size collapsed and the name in the disabled color.
 */
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    #region "扫描项的Model"
    /// <summary>
    /// Each notifying setter raises its event on every assignment, even when the new value equals
    /// the old one, since no comparison is made.
    /// </summary>
    public class ScanItemModel : ViewModelBase
    {
        private int _scanKey;
        public int ScanKey
        {
            get { return _scanKey; }
            set
            {
                _scanKey = value;
                // The string passed must match the property name exactly, or bindings on ScanKey
                // go stale.
                OnPropertyChanged("ScanKey");
            }
        }

        private double _imageOpacity = 1;
        public double ImageOpacity
        {
            get { return _imageOpacity; }
            set 
            {
                _imageOpacity = value;
                OnPropertyChanged("ImageOpacity");
            }
        }
      
        private string _scanNameImage = "";//图片名称
        public string ScanNameImage
        {
            get { return _scanNameImage; }
            set 
            {
                _scanNameImage = value;
                OnPropertyChanged("ScanNameImage");
            }
        }
        
        private string _scanHoverImage = "";//未选中图片名称
        public string ScanHoverImage
        {
            get { return _scanHoverImage; }
            set 
            {
                _scanHoverImage = value;
                OnPropertyChanged("ScanHoverImage");
            }
        }

        /// <summary>
        /// This is the starting tips image, shown until a setter replaces it, and it pairs with the
        /// wait icon that is visible by default.
        /// </summary>
        private string _tipsImagePath = "/Resources/Image/ScanImage/waiting.png";
        public string TipsImagePath
        {
            get {return _tipsImagePath;}
            set
            {
                _tipsImagePath = value;
                OnPropertyChanged("TipsImagePath");
            }
        }

        private string _resourceName = "";
        /// <summary>
        /// The setter raises no change notification, so a bound view keeps showing the old value
        /// after an assignment.
        /// </summary>
        public string ResourceName 
        {
            get { return _resourceName; }
            set
            {
                _resourceName = value;
            }
        }

        private string _scanName = "";
        public string ScanName
        {
            get { return _scanName; }
            set 
            {
                _scanName = value;
                OnPropertyChanged("ScanName");
            }
        }

        /// <summary>
        /// Starts in the disabled color, which matches IsScanItemEnabled's default of false.
        /// </summary>
        private string _scanNameColor = ScanItemFontColor.DisabledColor;
        public string ScanNameColor
        {
            get { return _scanNameColor; }
            set
            {
                _scanNameColor = value;
                OnPropertyChanged("ScanNameColor");
            }
        }

        /// <summary>
        /// The raw size is held as a long and starts hidden, because ScanSizeVisibility defaults to
        /// Collapsed.
        /// </summary>
        private long _scanSize = 0;
        public long ScanSize 
        {
            get { return _scanSize; }
            set
            {
                _scanSize = value;
                OnPropertyChanged("ScanSize");
            }
        }

        /// <summary>
        /// The count is kept as text starting at "0", apart from the integer ScanFileCount and
        /// CleanFileCount tallies; nothing here keeps them in sync.
        /// </summary>
        private string _fileCountText = "0";
        public string FileCountText
        {
            get { return _fileCountText; }
            set 
            {
                _fileCountText = value;
                OnPropertyChanged("FileCountText");
            }
        }

        /// <summary>
        /// Visible by default while ScanSizeVisibility starts Collapsed, so a new item shows the
        /// wait icon in place of a size.
        /// </summary>
        private Visibility _waitIconVisibility = Visibility.Visible;
        public Visibility WaitIconVisibility
        {
            get { return _waitIconVisibility; }
            set 
            {
                _waitIconVisibility = value;
                OnPropertyChanged("WaitIconVisibility");
            }
        }

        private Visibility _scanSizeVisibility = Visibility.Collapsed;
        public Visibility ScanSizeVisibility
        {
            get { return _scanSizeVisibility; }
            set 
            {
                _scanSizeVisibility = value;
                OnPropertyChanged("ScanSizeVisibility");
            }
        }

        private bool _isScanItemEnabled;
        public bool IsScanItemEnabled
        {
            get{return _isScanItemEnabled;}
            set
            {
                _isScanItemEnabled = value;
                OnPropertyChanged("IsScanItemEnabled");
            }
        }

        private bool _isScanFileNull = false;
        public bool IsScanFileNull
        {
            get { return _isScanFileNull; }
            set
            {
                _isScanFileNull = value;
            }
        }

        /// <summary>
        /// Null until assigned; the notification lets a view bound before assignment pick up the
        /// command.
        /// </summary>
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                _clickCommand = value;
                OnPropertyChanged("ClickCommand");
            }
        }

        /// <summary>
        /// Like IsScanFileNull above, this is a plain flag whose setter raises no notification.
        /// </summary>
        private bool _isSkip = false;
        public bool IsSkip
        {
            get { return _isSkip; }
            set
            {
                _isSkip = value;
            }
        }

        /// <summary>
        /// These five tallies, down to ScanFileSize, only store values; none raises a notification,
        /// so views bound to them do not refresh on change.
        /// </summary>
        private int _cleanFileCount = 0;
        public int CleanFileCount
        {
            get { return _cleanFileCount; }
            set { _cleanFileCount = value; }
        }

        private int _noCleanSuspectCount = 0;
        public int NoCleanSuspectCount
        {
            get { return _noCleanSuspectCount; }
            set { _noCleanSuspectCount = value; }
        }

        private long _cleanFileSize = 0;
        public long CleanFileSize
        {
            get { return _cleanFileSize; }
            set { _cleanFileSize = value; }
        }

        private int _scanFileCount = 0;
        public int ScanFileCount
        {
            get { return _scanFileCount; }
            set { _scanFileCount = value; }
        }

        private long _scanFileSize = 0;
        public long ScanFileSize
        {
            get { return _scanFileSize; }
            set { _scanFileSize = value; }
        }

        private string _className = "";
        public string ClassName
        {
            get { return _className; }
            set
            {
                _className = value;
                OnPropertyChanged("ClassName");
            }
        }

        /// <summary>
        /// Visible by default; setting it to Collapsed hides whatever element binds to it.
        /// </summary>
        private Visibility _lineVisible = Visibility.Visible;
        public Visibility LineVisible
        {
            get { return _lineVisible; }
            set
            {
                _lineVisible = value;
                OnPropertyChanged("LineVisible");
            }
        }
    }
    #endregion
}
