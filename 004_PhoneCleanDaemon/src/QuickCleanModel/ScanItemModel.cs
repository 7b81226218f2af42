/*
 * Holds the state of one row in the scan status list: its key and class name, display images and
 * colors, visibility of the wait icon, size and divider line, an optional click command, a skip
 * flag, and separate counters for scanned and cleaned files. The numeric counters and
 * FileCountText are independent fields, so code that changes a count must also set the text it
 * wants shown. As in the other view models, no change notification is raised, so a bound view does
 * not see later assignments unless the binding is refreshed.
 */
using PhoneCleanDaemon.Utilities;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanDaemon.QuickCleanModel
{
    /// <summary>
    /// 扫描状态列表子项modell
    /// </summary>
    public class ScanItemModel
    {
        private int _scanKey;
        private double _imageOpacity = 1;
        private string _scanNameImage = "";
        private string _scanHoverImage = "";
        /// <summary>
        /// Every row starts with the waiting image until a caller replaces the path.
        /// </summary>
        private string _tipsImagePath = "/Resources/Image/ScanImage/waiting.png";
        private string _resourceName = "";
        private string _scanName = "";
        /// <summary>
        /// Rows start with the disabled font color and with IsScanItemEnabled false, so a row is
        /// inactive until a caller enables it.
        /// </summary>
        private string _scanNameColor = ScanItemFontColor.DisabledColor;
        private int _cleanTimes = 0;
        /// <summary>
        /// Text shown for the file count, starting as "0"; it is not derived from ScanFileCount or
        /// CleanFileCount.
        /// </summary>
        private string _fileCountText = "0";
        private long _scanSize = 0L;
        /// <summary>
        /// Has no initializer, and Visible is the zero value of Visibility, so the wait icon starts
        /// shown.
        /// </summary>
        private Visibility _waitIconVisibility;
        /// <summary>
        /// The size stays collapsed until a caller makes it visible.
        /// </summary>
        private Visibility _scanSizeVisibility = Visibility.Collapsed;
        private bool _isScanItemEnabled = false;
        private bool _isScanFileNull;
        /// <summary>
        /// Null until assigned, so a bound button has no command to run.
        /// </summary>
        private ICommand _clickCommand;
        /// <summary>
        /// The row's own skip flag; nothing in this class ties it to any scanner's state.
        /// </summary>
        private bool _isSkip = false;
        /// <summary>
        /// Cleaned totals are kept apart from scanned totals, so after a clean CleanFileCount can
        /// be compared with ScanFileCount; counts are int and sizes long.
        /// </summary>
        private int _cleanFileCount = 0;
        private int _noCleanSuspectCount = 0;
        private long _cleanFileSize = 0L;
        private int _scanFileCount = 0;
        private long _scanFileSize = 0L;
        private string _className = "";
        /// <summary>
        /// Like the wait icon, the divider line has no initializer and so starts Visible.
        /// </summary>
        private Visibility _lineVisible;
        public int ScanKey
        {
            get { return _scanKey; }
            set { _scanKey = value; }
        }

        /// <summary>
        /// Starts at 0; nothing in this class changes it.
        /// </summary>
        public int CleanTimes
        {
            get { return _cleanTimes; }
            set { _cleanTimes = value; }
        }
        public double ImageOpacity
        {
            get { return _imageOpacity; }
            set { _imageOpacity = value; }
        }

        public string ScanNameImage
        {
            get { return _scanNameImage; }
            set { _scanNameImage = value; }
        }

        public string ScanHoverImage
        {
            get { return _scanHoverImage; }
            set { _scanHoverImage = value; }
        }

        public string TipsImagePath
        {
            get { return _tipsImagePath; }
            set { _tipsImagePath = value; }
        }

        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        public string ScanName
        {
            get { return _scanName; }
            set { _scanName = value; }
        }

        public string ScanNameColor
        {
            get { return _scanNameColor; }
            set { _scanNameColor = value; }
        }

        public long ScanSize
        {
            get { return _scanSize; }
            set { _scanSize = value; }
        }

        public string FileCountText
        {
            get { return _fileCountText; }
            set { _fileCountText = value; }
        }

        public Visibility WaitIconVisibility
        {
            get { return _waitIconVisibility; }
            set { _waitIconVisibility = value; }
        }

        public Visibility ScanSizeVisibility
        {
            get { return _scanSizeVisibility; }
            set { _scanSizeVisibility = value; }
        }

        public bool IsScanItemEnabled
        {
            get { return _isScanItemEnabled; }
            set { _isScanItemEnabled = value; }
        }

        public bool IsScanFileNull
        {
            get { return _isScanFileNull; }
            set { _isScanFileNull = value; }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { _clickCommand = value; }
        }

        //是否被跳过
        public bool IsSkip
        {
            get { return _isSkip; }
            set { _isSkip = value; }
        }
        /// <summary>
        /// 垃圾文件个数
        /// </summary>
        public int CleanFileCount
        {
            get { return _cleanFileCount; }
            set { _cleanFileCount = value; }
        }

        public int NoCleanSuspectCount
        {
            get { return _noCleanSuspectCount; }
            set { _noCleanSuspectCount = value; }
        }
        /// <summary>
        /// 垃圾文件大小
        /// </summary>
        public long CleanFileSize
        {
            get { return _cleanFileSize; }
            set { _cleanFileSize = value; }
        }
        /// <summary>
        /// 扫描文件计数
        /// </summary>
        public int ScanFileCount
        {
            get { return _scanFileCount; }
            set { _scanFileCount = value; }
        }
        /// <summary>
        /// 扫描文件大小
        /// </summary>
        public long ScanFileSize
        {
            get { return _scanFileSize; }
            set { _scanFileSize = value; }
        }

        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }
        public Visibility LineVisible
        {
            get { return _lineVisible; }
            set { _lineVisible = value; }
        }
    }
}
