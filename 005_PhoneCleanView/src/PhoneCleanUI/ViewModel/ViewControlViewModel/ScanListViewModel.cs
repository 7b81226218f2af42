/*
 * Holds the data behind one row of the scan list, plus a separate plain record of system and
 * product details held as strings. Each ScanListViewModel setter except ScanFileType stores the
 * new value and then calls OnPropertyChanged with the property's name, so views bound to the row
 * can refresh. No property is derived from another. The numeric count and size and their display
 * strings are set on their own, so whoever updates one must update the other. A new row starts in
 * the Waiting state, with most of its optional visuals collapsed.
 */
using PhoneCleanUI.Utilities;
using System.Windows.Input;
using System.Windows;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.ViewControl;
namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// A plain holder of eight strings. Its setters raise no change notification, and free space is
    /// kept as text, so any number formatting is done before the value is assigned.
    /// </summary>
    public class SendEmailInfo
    {
        string _systemName;
        string _systemVersion;
        string _systemPath;
        string _systemUser;
        string _driveLetterFreeSpace;
        string _productName;
        string _productVersion;
        string _productPath;
        public string SystemName
        {
            get { return _systemName; }
            set { _systemName = value; }
        }
        public string SystemVersion
        {
            get { return _systemVersion; }
            set { _systemVersion = value; }
        }
        public string SystemPath
        {
            get { return _systemPath; }
            set { _systemPath = value; }
        }
        public string SystemUser
        {
            get { return _systemUser; }
            set { _systemUser = value; }
        }
        public string DriveLetterFreeSpace
        {
            get { return _driveLetterFreeSpace; }
            set { _driveLetterFreeSpace = value; }
        }
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }
        public string ProductVersion
        {
            get { return _productVersion; }
            set { _productVersion = value; }
        }
        public string ProductPath
        {
            get { return _productPath; }
            set { _productPath = value; }
        }
    }
    /// <summary>
    /// Setters never compare the old and new values, so assigning the same value again still raises
    /// a notification for that property.
    /// </summary>
    public class ScanListViewModel : ViewModelBase
    {
        string _scanName;
        /// <summary>
        /// Every new row starts as ScanType.Waiting until the owner assigns another state.
        /// </summary>
        ScanType _scanType = ScanType.Waiting;
        /// <summary>
        /// Left at the enum's default value, because no initializer is given.
        /// </summary>
        ScanFileType _scanFileType;
        int _scanFileCount;
        long _scanFileSize;
        /// <summary>
        /// The display strings start empty rather than null, so bound text shows nothing until the
        /// owner formats the count and size.
        /// </summary>
        string _scanFileSizeString = "";
        string _scanFileCountString = "";
        /// <summary>
        /// A view object kept on the view model and exposed through FontControlView; it stays null
        /// until assigned.
        /// </summary>
        fontControl _fontControlView;
        /// <summary>
        /// The details area and the loading image both start Collapsed, and appear only when set to
        /// Visible.
        /// </summary>
        Visibility _isShowDetails = Visibility.Collapsed;
        Visibility _loadScanImg = Visibility.Collapsed;
        /// <summary>
        /// The loading animation's path and its 24 by 24 size are only defaults, and can be
        /// replaced through the matching properties.
        /// </summary>
        string _loadScanImgPath = "/Resources/Image/ScanImage/listload.gif";  
        double _loadScanImgWidth = 24;
        double _loadScanImgHeight = 24;
        Visibility _loadCleanFontVis = Visibility.Collapsed;
        string _imagePath = "";
        /// <summary>
        /// Without an initializer this field takes default(Visibility), which is Visible, because
        /// Visible is the enum's zero member. The status text therefore shows from the start.
        /// </summary>
        Visibility _statusTextContent;
        string _statusContent = "";
        /// <summary>
        /// Colors are stored as "#RRGGBB" strings rather than brushes, so any value assigned must
        /// be a string the binding can convert.
        /// </summary>
        string _listBackBackground = "#F3F3F3";
        bool _isCheck = false;
        ICommand _scanDetailCommand;
        Visibility _cbVisibility = Visibility.Collapsed;
        /// <summary>
        /// Like _statusTextContent, this field has no initializer, so it starts Visible, while
        /// _cbVisibility above starts Collapsed.
        /// </summary>
        Visibility _checkBoxVisibility;
        Visibility _warnVisibility = Visibility.Collapsed;
        string _scanFontColor = "#000000";
        /// <summary>
        /// Icons begin at 0.5 opacity, half transparent, until the owner raises the value.
        /// </summary>
        double _iconImageOpacity = 0.5;
        public string ScanName
        {
            get { return _scanName; }
            set
            {
                _scanName = value;
                this.OnPropertyChanged("ScanName");
            }
        }
        public ScanType ScanType
        {
            get { return _scanType; }
            set
            {
                _scanType = value;
                this.OnPropertyChanged("ScanType");
            }
        }
        /// <summary>
        /// Unlike every other property here, this setter calls no OnPropertyChanged, so a change
        /// made after binding is not announced.
        /// </summary>
        public ScanFileType ScanFileType
        {
            get { return _scanFileType; }
            set { _scanFileType = value; }
        }
        public int ScanFileCount
        {
            get { return _scanFileCount; }
            set
            {
                _scanFileCount = value;
                this.OnPropertyChanged("ScanFileCount");
            }
        }
        /// <summary>
        /// The size is stored only as a number, and ScanFileSizeString is not updated from it.
        /// Setting 2048 here leaves the size string unchanged.
        /// </summary>
        public long ScanFileSize
        {          
            get { return _scanFileSize; }
            set
            {
                _scanFileSize = value;
                this.OnPropertyChanged("ScanFileSize");
            }
        }
        public string ScanFileSizeString
        {
            get { return _scanFileSizeString; }
            set
            {
                _scanFileSizeString = value;
                this.OnPropertyChanged("ScanFileSizeString");
            }
        }
        /// <summary>
        /// Like ScanFileSizeString, this text is never computed from ScanFileCount. A count of 5
        /// shows only after the owner also assigns the matching string.
        /// </summary>
        public string ScanFileCountString
        {
            get
            {
                return _scanFileCountString;
            }
            set
            {
                _scanFileCountString = value;
                this.OnPropertyChanged("ScanFileCountString");
            }
        }
        public Visibility IsShowDetails
        {
            get { return _isShowDetails; }
            set
            {
                _isShowDetails = value;
                this.OnPropertyChanged("IsShowDetails");
            }
        }
        public Visibility LoadScanImg
        {
            get { return _loadScanImg; }
            set
            {
                _loadScanImg = value;
                this.OnPropertyChanged("LoadScanImg");
            }
        }
        public string LoadScanImgPath
        {
            get { return _loadScanImgPath; }
            set
            {
                _loadScanImgPath = value;
                this.OnPropertyChanged("LoadScanImgPath");
            }
        }
        public double LoadScanImgWidth
        {
            get { return _loadScanImgWidth; }
            set
            {
                _loadScanImgWidth = value;
                this.OnPropertyChanged("LoadScanImgWidth");
            }
        }
        public double LoadScanImgHeight
        {
            get { return _loadScanImgHeight; }
            set
            {
                _loadScanImgHeight = value;
                this.OnPropertyChanged("LoadScanImgHeight");
            }
        }
        public Visibility LoadCleanFontVis
        {
            get { return _loadCleanFontVis; }
            set
            {
                _loadCleanFontVis = value;
                this.OnPropertyChanged("LoadCleanFontVis");
            }
        }
        /// <summary>
        /// Replacing the view object raises a FontControlView notification, so a bound content area
        /// can swap to the new instance.
        /// </summary>
        public fontControl FontControlView
        {
            get { return _fontControlView; }
            set
            {
                _fontControlView = value;
                this.OnPropertyChanged("FontControlView");
            }
        }
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                this.OnPropertyChanged("ImagePath");
            }
        }
        /// <summary>
        /// Despite its name, this property holds a Visibility rather than text, while StatusContent
        /// below holds the status string itself.
        /// </summary>
        public Visibility StatusTextContent
        {
            get
            {
                return _statusTextContent;
            }
            set
            {
                _statusTextContent = value;
                this.OnPropertyChanged("StatusTextContent");
            }
        }
        public string StatusContent
        {
            get
            {
                return _statusContent;
            }
            set
            {
                _statusContent = value;
                this.OnPropertyChanged("StatusContent");
            }
        }
        public string ListBackBackground
        {
            get
            {
                return _listBackBackground;
            }
            set
            {
                _listBackBackground = value;
                this.OnPropertyChanged("ListBackBackground");
            }
        }
        /// <summary>
        /// The check state is stored as given, and setting it does not change CbVisibility or
        /// CheckBoxVisibility.
        /// </summary>
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                this.OnPropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// The command is null until the owner assigns one, and assigning it later raises a
        /// notification so a bound control can pick up the new command.
        /// </summary>
        public ICommand ScanDetailCommand
        {
            get { return _scanDetailCommand; }
            set
            {
                _scanDetailCommand = value;
                this.OnPropertyChanged("ScanDetailCommand");
            }
        }
        /// <summary>
        /// CbVisibility and CheckBoxVisibility are two independent properties with different
        /// starting values, Collapsed and Visible. Changing one does not affect the other.
        /// </summary>
        public Visibility CbVisibility
        {
            get { return _cbVisibility; }
            set
            {
                _cbVisibility = value;
                this.OnPropertyChanged("CbVisibility");
            }
        }
        public Visibility WarnVisibility
        {
            get { return _warnVisibility; }
            set
            {
                _warnVisibility = value;
                this.OnPropertyChanged("WarnVisibility");
            }
        }
        public string ScanFontColor
        {
            get
            {
                return _scanFontColor;
            }
            set
            {
                _scanFontColor = value;
                this.OnPropertyChanged("ScanFontColor");
            }
        }
        public double IconImageOpacity
        {
            get
            {
                return _iconImageOpacity;
            }
            set
            {
                _iconImageOpacity = value;
                this.OnPropertyChanged("IconImageOpacity");
            }
        }
        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set 
            {
                _checkBoxVisibility = value;
                this.OnPropertyChanged("CheckBoxVisibility");
            }
        }
    }
}
