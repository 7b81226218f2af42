/*
 * Drives the progress screen for one cleaning scan of a connected phone. For a Quick scan it
 * starts a ScanDeviceData loop on a background thread. The other scan kinds first run a device
 * backup through BackUpViewModel and start the scan loop once the backup reports success. Progress
 * events move a bar of RectBarWidth units, split evenly across the scan items, and found junk is
 * gathered into a ScanCompleteViewModel that is handed on through ScanCompleteEvent. The
 * ProgramCaches singleton is shared state: its IsProcess and IsBackup flags and the main
 * navigation buttons are set as a run starts and cleared when it ends or is abandoned. The
 * expected order is to build the view model with a device, check CheckCanScanDevice, then call
 * StartScan.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PhoneCleanView.DataAccess;
using PhoneCleanView.Utilities;
using System.Windows;
using ToolsHelper.SysLog;
using IPhoneConnector;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.IO;
using System.Linq;
using GoogleTracing;
using PhoneCleanView.Model;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// Property setters call OnPropertyChanged with the property name, so bound controls refresh
    /// whenever a value is assigned.
    /// </summary>
    public class ScanProcessViewModel : ViewModelBase
    {
        #region 1. Parameters

        /// <summary>
        /// View control assigned from outside; progress and animation calls reach it only through
        /// the UI dispatcher, and while it is null those calls do nothing.
        /// </summary>
        public View.Control.ScanProcessControl ScanProcessInstence = null;
        /// <summary>
        /// Full bar length in the units passed to MoveProgressAnimation; every progress value is
        /// mapped onto this range.
        /// </summary>
        public double RectBarWidth = 330;
        /// <summary>
        /// Resolved in the constructor; used for the free-space check and to tell an incremental
        /// backup from a first one.
        /// </summary>
        private string backupPath = "";

        /// <summary>
        /// Bar width reached when the last scan item finished; it is the base that the current
        /// item's progress is added to.
        /// </summary>
        private double _currRectWidth = 0.0;
        /// <summary>
        /// Share of the bar given to each scan item, truncated to an int: with 4 items, 330 / 4
        /// gives 82, so the items fill only 328 units and the completion handler pads the bar to
        /// 330.
        /// </summary>
        private int _averageWidth = 0;
        private DeviceDataViewModel _deviceDataVM = null;
        /// <summary>
        /// Scan items from ScanItemManager; also the divisor for _averageWidth, so it must be
        /// non-empty before any scan starts.
        /// </summary>
        private List<ScanItemModel> _classNameList = null;
        /// <summary>
        /// Scan runner, created anew each time a scan loop starts; null until then, which
        /// StopScanDataMethod checks.
        /// </summary>
        private ScanDeviceData _scanDeviceData = null;
        /// <summary>
        /// Set when the user confirms stopping; passed to DisplayScanResultMessage so the result
        /// text can reflect an interrupted scan.
        /// </summary>
        private bool _isStop = false;
        /// <summary>
        /// Built in the constructor so item-complete events always have a list to add to; it is the
        /// payload of ScanCompleteEvent.
        /// </summary>
        private ScanCompleteViewModel _scanCompleteVm = null;
        private string _settingConfigPath = "";
        private IPhone _iPhone = null;
        /// <summary>
        /// Chooses backup-then-scan or a direct scan, the analytics category, the stop prompt and
        /// which tips are shown.
        /// </summary>
        private ScanEnum _scanEnum;
        /// <summary>
        /// Byte total needed for a backup; reset in CheckIsExistFreeSpace, then added to by
        /// GetLastBackUpFolderSize and the recursive GetDirectorySize.
        /// </summary>
        private long _fileSize = 0;

        /// <summary>
        /// Rounded on the left only while the bar is partly filled; the completion handler rounds
        /// all four corners once the bar is full.
        /// </summary>
        private CornerRadius _barCornerRadius = new CornerRadius(2, 0, 0, 2);
        private string _scanDeviceName = "";
        private string _scanTotalSize = "";
        private string _scanTotalCount = "";
        private BackUpViewModel backupVM = null;
        /// <summary>
        /// Set just before ScanCompleteEvent is raised; after that, the completion handler skips
        /// any repeat call and StartScan no longer starts a new backup for deep scans.
        /// </summary>
        private bool isScanComplete;
        private string _scanMessageText = "";
        private long _totalSize = 0;
        private int _totalCount = 0;
        private double _progressValue = 0.0;
        private double _progressRectWidth = 0.0;

        private Visibility _defaultTips = Visibility.Collapsed;
        private Visibility _foundSizeTips = Visibility.Collapsed;
        private Visibility _quickFindSize = Visibility.Collapsed;
        private Visibility _findCountTips = Visibility.Collapsed;
        private Visibility _backupTips = Visibility.Collapsed;
        private string _backupTip = "";
        /// <summary>
        /// Both TextBlocks are rebuilt as whole new objects, so the setter's change notification is
        /// what makes the view show the new content.
        /// </summary>
        private TextBlock _scanFileCountSizeMsg = null;
        private TextBlock _scanFileCountMsg = null;

        private string _defaultText = "";
        private UserControl _animationControl = null;

        private ICommand _stopScanData;

        #endregion

        #region 2. Properties

        public CornerRadius BarCornerRadius
        {
            get { return _barCornerRadius; }
            set
            {
                _barCornerRadius = value;
                this.OnPropertyChanged("BarCornerRadius");
            }
        }

        public string ScanDeviceName
        {
            get { return _scanDeviceName; }
            set
            {
                _scanDeviceName = value;
                this.OnPropertyChanged("ScanDeviceName");
            }
        }

        /// <summary>
        /// Raw byte count reported by the scan; ScanTotalSize holds the formatted text shown to the
        /// user.
        /// </summary>
        public long TotalSize
        {
            get { return _totalSize; }
            set
            {
                _totalSize = value;
                this.OnPropertyChanged("TotalSize");
            }
        }

        public string ScanTotalSize
        {
            get { return _scanTotalSize; }
            set
            {
                _scanTotalSize = value;
                this.OnPropertyChanged("ScanTotalSize");
            }
        }

        /// <summary>
        /// Raw item count from the scan; the displayed text lives in ScanTotalCount, which the
        /// count handler rebuilds every time this is set.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }

        /// <summary>
        /// Count text with a localized unit, such as "0 " plus the IMB_Item_1 text at start.
        /// </summary>
        public string ScanTotalCount
        {
            get { return _scanTotalCount; }
            set
            {
                _scanTotalCount = value;
                this.OnPropertyChanged("ScanTotalCount");
            }
        }

        public string ScanMessageText
        {
            get { return _scanMessageText; }
            set
            {
                _scanMessageText = value;
                this.OnPropertyChanged("ScanMessageText");
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        public double ProgressRectWidth
        {
            get { return _progressRectWidth; }
            set
            {
                _progressRectWidth = value;
                this.OnPropertyChanged("ProgressRectWidth");
            }
        }

        public Visibility DefaultTips
        {
            get { return _defaultTips; }
            set
            {
                _defaultTips = value;
                this.OnPropertyChanged("DefaultTips");
            }
        }

        public Visibility FoundSizeTips
        {
            get { return _foundSizeTips; }
            set
            {
                _foundSizeTips = value;
                this.OnPropertyChanged("FoundSizeTips");
            }
        }

        /// <summary>
        /// Shown for Quick scans once junk is found; SetScanTipsVisual keeps it and FindCountTips
        /// mutually exclusive.
        /// </summary>
        public Visibility QuickFindSize
        {
            get { return _quickFindSize; }
            set
            {
                _quickFindSize = value;
                this.OnPropertyChanged("QuickFindSize");
            }
        }

        public Visibility FindCountTips
        {
            get { return _findCountTips; }
            set
            {
                _findCountTips = value;
                this.OnPropertyChanged("FindCountTips");
            }
        }

        public Visibility BackupTips
        {
            get { return _backupTips; }
            set
            {
                _backupTips = value;
                this.OnPropertyChanged("BackupTips");
            }
        }

        public string BackupTip
        {
            get { return _backupTip; }
            set
            {
                _backupTip = value;
                this.OnPropertyChanged("BackupTip");
            }
        }

        public string DefaultText
        {
            get { return _defaultText; }
            set 
            {
                _defaultText = value;
                this.OnPropertyChanged("DefaultText");
            }
        }

        public TextBlock ScanFileCountSizeMsg
        {
            get { return _scanFileCountSizeMsg; }
            set 
            {
                _scanFileCountSizeMsg = value;
                this.OnPropertyChanged("ScanFileCountSizeMsg");
            }
        }

        public TextBlock ScanFileCountMsg
        {
            get { return _scanFileCountMsg; }
            set 
            {
                _scanFileCountMsg = value;
                this.OnPropertyChanged("ScanFileCountMsg");
            }
        }

        /// <summary>
        /// Swapped between a scan animation and a backup animation as the run moves between phases.
        /// </summary>
        public UserControl AnimationControl
        {
            get { return _animationControl; }
            set
            {
                _animationControl = value;
                this.OnPropertyChanged("AnimationControl");
            }
        }

        #endregion

        #region 3. ICommand Methods

        /// <summary>
        /// Each read builds a new RelayCommand that calls StopScanDataMethod; the button can be
        /// pressed during the backup phase or the scan phase.
        /// </summary>
        public ICommand StopScanData
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    StopScanDataMethod();
                });
            }
            set
            {
                _stopScanData = value;
                this.OnPropertyChanged("StopScanData");
            }
        }

        /// <summary>
        /// Signature of the single hand-off made when a scan finishes, carrying the collected
        /// results.
        /// </summary>
        public delegate void ScanCompleteHandler(ScanCompleteViewModel scanCompleteVM);

        /// <summary>
        /// Raised at most once per instance, from deviceJunk_CompleteEvent, and only if it has a
        /// subscriber at that moment.
        /// </summary>
        public event ScanCompleteHandler ScanCompleteEvent;

        #endregion

        #region 4. Constructor

        /// <summary>
        /// With no device, the animation gets an empty device class and _settingConfigPath stays
        /// empty; CreateScanItems is not run, so _classNameList stays null and CheckCanScanDevice
        /// returns false.
        /// </summary>
        public ScanProcessViewModel()
        {
            InitProcessVal();
        }

        public ScanProcessViewModel(DeviceDataViewModel deviceDataVM, ScanEnum enumType)
        {
            _deviceDataVM = deviceDataVM;
            _iPhone = deviceDataVM._iphone;
            _scanEnum = enumType;

            // Created before any scan so deviceJunk_ScanItemCompleteEvent can add results as soon
            // as the first item finishes.
            _scanCompleteVm = new ScanCompleteViewModel(_deviceDataVM);

            // Uses the configured backup folder if it is set and exists; otherwise it falls back
            // to ToolsHelperView.GetiTunesBackupPath.
            backupPath = ToolsHelperView.GetBackupPath();
            if (string.IsNullOrEmpty(backupPath) || !Directory.Exists(backupPath))
            {
                backupPath = ToolsHelperView.GetiTunesBackupPath();
            }

            // InitProcessVal must run first because it sets _settingConfigPath, which
            // CreateScanItems passes to ScanItemManager.
            InitProcessVal();
            CreateScanItems();
        }        

        /// <summary>
        /// Resets the bar and counters to their starting state and picks the animation from the
        /// device class.
        /// </summary>
        private void InitProcessVal()
        {
            if (_iPhone != null)
            {
                AnimationControl = new View.Control.ScanAnimationControl(_iPhone.DeviceBaseInfo.DeviceClass.ToString());
            }
            else
            {
                AnimationControl = new View.Control.ScanAnimationControl("");
            }

            _currRectWidth = 0.0;
            _averageWidth = 0;
            ProgressRectWidth = 0.0;
            ScanMessageText = "";
            ScanTotalCount = "0 " + LangResManager.GetResourceValue("IMB_Item_1");
            ScanTotalSize = "0 " + LangResManager.GetResourceValue("IMB_Unit_1");
            // The settings file is per device, keyed by serial number; with no device it stays
            // empty.
            _settingConfigPath = _iPhone != null ? ToolsHelperView.GetSettingConfigPath(_iPhone.SerialNumber) : "";
        }

        private void CreateScanItems()
        {
            ScanItemManager scanItemManager = ScanItemManager.GetInstance();
            // Which items get scanned depends on the scan kind, the device's sandbox flag and that
            // device's settings file.
            _classNameList = scanItemManager.CreateScanItems(_scanEnum, _deviceDataVM.IsSandbox, _settingConfigPath);
            SetDefaultTipVisual();
        }

        private void SetDefaultTipVisual()
        {
            DefaultTips = Visibility.Visible;
            FoundSizeTips = Visibility.Collapsed;
            BackupTips = Visibility.Collapsed;

            DefaultText = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_1"));
        }

        /// <summary>
        /// Quick scans show the found-size tip; every other kind shows the found-count tip instead.
        /// </summary>
        private void SetScanTipsVisual()
        {
            if (_scanEnum == ScanEnum.Quick)
            {
                QuickFindSize = Visibility.Visible;
                FindCountTips = Visibility.Collapsed;
            }
            else
            {
                QuickFindSize = Visibility.Collapsed;
                FindCountTips = Visibility.Visible;
            }
        }

        #endregion

        #region 5. Methods

        /// <summary>
        /// check the scan item list whether or not is null.
        /// </summary>
        /// <returns> if exist return true,else false.</returns>
        public bool CheckCanScanDevice()
        {
            if (_classNameList == null || _classNameList.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing without a device, and does nothing while ProgramCaches reports a restore in
        /// progress. Deep scans back up first and scan on completion; Quick scans go straight to
        /// the scan loop.
        /// </summary>
        public void StartScan()
        {
            if (_deviceDataVM == null || _iPhone == null)
            {
                return;
            }

            switch (_scanEnum)
            {
                case ScanEnum.Quick:
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Clean, "Quick Clean Scan Start", "0");
                    break;
                case ScanEnum.Internet:
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.InternetClean, "Internet Clean Scan Start", "0");
                    break;
                case ScanEnum.System:
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.SystemMaintenance, "System Clean Scan Start", "0");
                    break;
                case ScanEnum.Privacy:
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.PrivacyClean, "Privacy Clean Scan Start", "0");
                    break;
            }

            // Resets the left-rounded bar shape in case an earlier completion rounded all corners.
            BarCornerRadius = new CornerRadius(2, 0, 0, 2);

            LogMessager.WriteInfo("StartScan method.start " + _scanEnum.ToString());
            if (!ProgramCaches.CreateInstence().IsRestoring)
            {
                if (_scanEnum != ScanEnum.Quick)
                {
                    //BackupPrepare
                    if (!isScanComplete)
                    {
                        AnimationControl = new View.Control.BackupAnimationControl(this._deviceDataVM.DeviceClass);

                        // The prepare work is given the device and started before BackupMethod, so
                        // its data is ready when the backup begins.
                        BackupPrepareWork backupPrepareWork = BackupPrepareWork.CreateInstence();
                        LogMessager.WriteInfo("Init BackupPrepare Data.");
                        backupPrepareWork.SetInitData(_iPhone);

                        LogMessager.WriteInfo("Verify backupcount is to toplimit.");
                        backupPrepareWork.StartPrepareData();

                        this.BackupMethod();
                    }
                }
                else//QuickClean
                {
                    AnimationControl = new View.Control.ScanAnimationControl(this._deviceDataVM.DeviceClass);
                    this.ScanItemsMethod();
                }
            }
        }

        /// <summary>
        /// this method let it to scan process.
        /// </summary>
        private void ScanItemsMethod()
        {
            // Needs a non-empty _classNameList, which is exactly what CheckCanScanDevice tests.
            _averageWidth = (int)(RectBarWidth / _classNameList.Count);
            ScanDeviceName = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Analyzing"), _deviceDataVM._iphone.DeviceBaseInfo.DeviceClass);

            ProgramCaches pCaches = ProgramCaches.CreateInstence();
            // Marks a run in progress and disables the main navigation buttons for this scan kind
            // until the run ends or is abandoned.
            pCaches.IsProcess = true;
            pCaches.DisableMainNavBtn(_scanEnum, false);

            // LoopScan runs on a named background thread so the UI stays responsive; the handlers
            // therefore fire off the UI thread, which is why visual updates go through
            // Dispatcher.Invoke.
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                string devSerialNumber = _deviceDataVM._iphone != null ? _deviceDataVM._iphone.SerialNumber : null;
                // Clears cached photo data for this device before scanning; the serial is null
                // when there is no device.
                PhotoDBTool.CreateInstence().CleanDataCaches(devSerialNumber);

                LogMessager.WriteInfo("Start LoopScan method.");
                _scanDeviceData = new ScanDeviceData(_classNameList, _deviceDataVM._iphone);
                // Every handler is attached before LoopScan so no early event is lost; they are
                // detached in deviceJunk_CompleteEvent or when a deep scan is stopped.
                _scanDeviceData.CaptureProgressEvent += deviceJunk_CaptureProgressEvent;
                _scanDeviceData.CaptureMessageEvent += deviceJunk_CaptureMessageEvent;
                _scanDeviceData.CaptureFileCountSizeEvent += deviceJunk_CaptureFileCountSizeEvent;
                _scanDeviceData.CaptureScanFileTotalCountEvent += deviceJunk_CaptureScanFileTotalCountEvent;
                _scanDeviceData.ScanItemCompleteEvent += deviceJunk_ScanItemCompleteEvent;
                _scanDeviceData.ScanCompleteEvnet += deviceJunk_CompleteEvent;

                _scanDeviceData.LoopScan();

            }) { Name = "ScanThread" };

            t.Start();
        }

        /// <summary>
        /// Shows the backup phase and starts the device backup; when the backup finishes,
        /// backupVM_BackUpCompleteEvent continues into the scan.
        /// </summary>
        private void BackupMethod()
        {
            LogMessager.WriteInfo("Start BackupMethod");

            ProgramCaches pCaches = ProgramCaches.CreateInstence();
            pCaches.IsBackup = true;

            // The array holds a single element, so the result is simply backupPath joined with the
            // device id; an existing folder there means an earlier backup exists, and the
            // incremental prompt text is shown.
            string backupSaveToit = System.IO.Path.Combine(new string[] { System.IO.Path.Combine(backupPath, this._iPhone.DeviceId) });
            if (System.IO.Directory.Exists(backupSaveToit))
            {
                LogMessager.WriteInfo("Incremental backup.");
                DefaultText = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_2"));
            }
            else
            {
                LogMessager.WriteInfo("Common backup.");
                DefaultText = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_1"));
            }

            ScanDeviceName = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup"), _deviceDataVM._iphone.DeviceBaseInfo.DeviceClass);
            ProgramCaches pc = ProgramCaches.CreateInstence();
            pc.IsProcess = true;
            pc.DisableMainNavBtn(_scanEnum, false);
            // Handlers are attached before BackUpDevice so progress, errors and completion are all
            // received; CleanBackUpEvent removes them.
            backupVM = new BackUpViewModel(_deviceDataVM._iphone);
            backupVM.ProgressValueEvent += new BackUpViewModel.ProgressValueHandler(backupVM_ProgressValueEvent);
            backupVM.ProgressErrorMessageEvent += new BackUpViewModel.ProgressErrorMessageHandler(backupVM_ProgressErrorMessageEvent);
            backupVM.BackUpCompleteEvent += new BackUpViewModel.BackUpCompeleteHandler(backupVM_BackUpCompleteEvent);
            backupVM.BackUpDevice();
        }

        /// <summary>
        /// verify restore is excute.
        /// </summary>
        /// <returns>Back to the choice to continue restoring -1 normal start 0,2 cancel 2</returns>
        public int VerifyRestoreExcute()
        {
            BREncryption obj = new BREncryption(_iPhone);
            bool isencryption = obj.CheckDeviceBackUpEncryption();
            LogMessager.WriteInfo("BackUp Encryption:" + isencryption.ToString());
            if (isencryption)
            {
                if (!ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Encrypt"), ButtonType.ContinueCancel, false))
                {
                    return -2;
                }
                else
                    return -1;
            }

            if (!CheckIsExistFreeSpace())
            {
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_DiskSpace"), ButtonType.Ok, false);
                return -2;
            }
            return 0;

        }

        /// <summary>
        /// Returns false when there is no device. It returns true when the backup drive has more
        /// than 10 GiB free, or when the measured space need does not exceed the free space.
        /// </summary>
        private bool CheckIsExistFreeSpace()
        {
            LogMessager.WriteInfo("Check Drive Free Space");
            bool ret = true;
            if (_iPhone != null)
            {
                _fileSize = 0;
                long freeSpace = 0;
                try
                {
                    // If the free-space query throws, freeSpace stays 0, so the method falls
                    // through to the size comparison and passes only if the need is also 0.
                    freeSpace = ToolsHelperView.GetDiskFreeSpace(backupPath);
                    LogMessager.WriteInfo(string.Format("{0} Free space:{1}", backupPath, ToolsHelperView.SizeConvert(freeSpace, 2)));
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Get User Drivce Free Space Is Error, Exception:" + ex.Message);
                }

                // 10 × 1024³ = 10,737,418,240 bytes; above this the last backup is not measured at
                // all.
                long enoughFreeSpace = 10L * 1024 * 1024 * 1024;
                if (freeSpace > enoughFreeSpace)
                {
                    ret = true;
                }
                else
                {
                    // Example: with 5 GiB free and a 3 GiB previous backup, the need is 3 GiB plus
                    // 524,902,400 bytes, which is below 5 GiB, so the check passes.
                    GetLastBackUpFolderSize();
                    LogMessager.WriteInfo(string.Format("Get lastbackup size:{0}", ToolsHelperView.SizeConvert(_fileSize, 2)));
                    if (_fileSize > freeSpace)
                    {
                        ret = false;
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("your iphone object is null.");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Adds to _fileSize rather than replacing it. Every branch adds the same fixed 524,902,400
        /// bytes, and only an existing backup folder also adds its measured content first.
        /// </summary>
        private void GetLastBackUpFolderSize()
        {
            string backupDirectory = "";
            try
            {
                backupDirectory = System.IO.Path.Combine(backupPath, _iPhone.DeviceId);
            }
            catch (Exception ex)
            {
                backupDirectory = "";
                LogMessager.WriteInfo("Get Backup Folder Path Is Error, Exception:" + ex.Message);
            }

            if (string.IsNullOrEmpty(backupDirectory))
            {
                LogMessager.WriteInfo("there is no lastbackup .");
                _fileSize += 524902400L;
                return;
            }
            else if (System.IO.Directory.Exists(backupDirectory))
            {
                GetDirectorySize(backupDirectory);
                _fileSize += 524902400L;
            }
            else
            {
                _fileSize += 524902400L;
            }
        }

        /// <summary>
        /// Writes a last-backup record for this device's serial through ToolsHelperView; it returns
        /// early with no device.
        /// </summary>
        private void RecordLastBackUpTime()
        {
            if (_iPhone == null)
            {
                return;
            }

            string ret = ToolsHelperView.WriteRecordToPlist(RecordType.LastBackup, _iPhone.SerialNumber);
            if (string.IsNullOrEmpty(ret))
            {
                DateTime lastTime = DateTime.Now;
                string lastTimeValue = lastTime.ToShortDateString();
            }
        }

        /// <summary>
        /// Same as RecordLastBackUpTime, but writes the last-scan record type.
        /// </summary>
        private void RecordLastScanTime()
        {
            if (_iPhone == null)
            {
                return;
            }

            string ret = ToolsHelperView.WriteRecordToPlist(RecordType.LastScan, _iPhone.SerialNumber);
            if (string.IsNullOrEmpty(ret))
            {
                DateTime dt = System.DateTime.Now;
                string lastTimeValue = dt.ToString("dd/MM/yyyy");
            }
        }

        /// <summary>
        /// Depth-first sum of all file lengths under the folder into _fileSize. A file that cannot
        /// be read is logged and skipped, while an error listing a folder leaves this method and is
        /// not caught here.
        /// </summary>
        private void GetDirectorySize(string DirectoryPath)
        {
            string[] strDirectories = System.IO.Directory.GetDirectories(DirectoryPath);
            string[] strFiles = System.IO.Directory.GetFiles(DirectoryPath);
            if (strFiles != null && strFiles.Count() > 0)
            {
                foreach (string file in strFiles)
                {
                    try
                    {
                        System.IO.FileInfo fileinfo = new System.IO.FileInfo(file);
                        _fileSize += fileinfo.Length;
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                }
            }
            if (strDirectories != null && strDirectories.Count() > 0)
            {
                foreach (string str in strDirectories)
                {
                    GetDirectorySize(str);
                }
            }
        }

        /// <summary>
        /// Detaches the backup handlers so later events from backupVM no longer reach this
        /// instance; it is safe to call before any backup exists.
        /// </summary>
        private void CleanBackUpEvent()
        {
            if (backupVM != null)
            {
                backupVM.ProgressValueEvent -= backupVM_ProgressValueEvent;
                backupVM.ProgressErrorMessageEvent -= backupVM_ProgressErrorMessageEvent;
                backupVM.BackUpCompleteEvent -= backupVM_BackUpCompleteEvent;
            }
        }

        /// <summary>
        /// returns to the home view.
        /// </summary>
        public void StartOverCommandMethod()
        {
            ProgramCaches pCaches = ProgramCaches.CreateInstence();
            if (pCaches.MainWindowVM != null)
            {
                MainWindowViewModel vmmodel = pCaches.MainWindowVM;
                if (vmmodel.MainControlVM != null)
                {
                    pCaches.DisableMainNavBtn(_scanEnum, true);
                    pCaches.IsProcess = false;
                    vmmodel.MainControlVM.StartOvertToHomeView();
                    string devSerialNumber = _deviceDataVM._iphone != null ? _deviceDataVM._iphone.SerialNumber : "";
                    vmmodel.CleanProgramCaches(devSerialNumber);
                }
            }
        }

        #endregion

        #region 6. Events

        /// <summary>
        /// when backup device complete call the method.
        /// </summary>
        /// <param name="complete"></param>
        private void backupVM_BackUpCompleteEvent(bool complete)
        {
            this.CleanBackUpEvent();
            ConfigureTool configTool = ConfigureTool.CreateInstence();
            configTool.GetBackupModifyPath(this._deviceDataVM._iphone);
            //need copy to user folder.
            configTool.CopyManifestFileToDestPath();
            ProgressRectWidth = 0.0;
            SetProgressBarValue();

            LogMessager.WriteInfo("Backup completed!");
            this.RecordLastBackUpTime();
            ProgramCaches.CreateInstence().IsBackup = false;
            ProgressRectWidth = 0.0;
            BackupTips = Visibility.Collapsed;

            if (complete)
            {
                //scan method
                LogMessager.WriteInfo("Start LoopScan method.");
                _averageWidth = (int)(RectBarWidth / _classNameList.Count);
                ScanDeviceName = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Analyzing"), _deviceDataVM._iphone.DeviceBaseInfo.DeviceClass);
                DefaultText = LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_1");
                // The animation control is a UI element, so it is created on the dispatcher
                // thread; the call is skipped when there is no Application.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AnimationControl = new View.Control.ScanAnimationControl(this._deviceDataVM.DeviceClass);
                    });
                }
                // Waits one second before the scan loop starts.
                System.Threading.Thread.Sleep(1000);
                // Same wiring as in ScanItemsMethod; the handlers are detached by the completion
                // handler or by a stop.
                _scanDeviceData = new ScanDeviceData(_classNameList, _deviceDataVM._iphone);
                _scanDeviceData.CaptureProgressEvent += deviceJunk_CaptureProgressEvent;
                _scanDeviceData.CaptureMessageEvent += deviceJunk_CaptureMessageEvent;
                _scanDeviceData.CaptureFileCountSizeEvent += deviceJunk_CaptureFileCountSizeEvent;
                _scanDeviceData.CaptureScanFileTotalCountEvent += deviceJunk_CaptureScanFileTotalCountEvent;
                _scanDeviceData.ScanItemCompleteEvent += deviceJunk_ScanItemCompleteEvent;
                _scanDeviceData.ScanCompleteEvnet += deviceJunk_CompleteEvent;

                _scanDeviceData.LoopScan();
            }
        }

        /// <summary>
        /// when backup error call the method
        /// </summary>
        private void backupVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            ProgramCaches pCaches = ProgramCaches.CreateInstence();

            LogMessager.WriteInfo(string.Format("Backup Error:{0},ErrorCode:{1}", errDescription, errcode));
            if (errcode != -102)
            {
                string backUpChangeTip = "";
                if (errcode == -1 || errcode == -10)
                {
                    backUpChangeTip = LangResManager.GetResourceValue("error_text_19");
                }
                else if (errcode == -36 || errcode == -56 || errcode == -55)
                {
                    backUpChangeTip = LangResManager.GetResourceValue("error_text_36");
                }
                else
                {
                    backUpChangeTip = LangResManager.GetResourceValue("error_text_unkonw");
                }
                if (ToolsHelperView.OpenConfirmWindow(backUpChangeTip, ButtonType.Ok, false))
                {
                    //back to main page
                    BackupPrepareWork backupPrepareWork = BackupPrepareWork.CreateInstence();
                    backupPrepareWork.SetInitData(_iPhone);
                    backupPrepareWork.StartUpdateBackupName();
                    backupPrepareWork.CreateInfoPlist();
                    StartOverCommandMethod();
                }

            }
        }

        /// <summary>
        /// get backup progress value.
        /// </summary>
        /// <param name="provalue"></param>
        private void backupVM_ProgressValueEvent(double provalue)
        {
            if (provalue > 100)
            {
                provalue = 100;
            }

            // Calculate ProgressBar Vaule.
            ProgressRectWidth = Math.Round((provalue / 100), 2) * RectBarWidth;
            SetProgressBarValue();
        }

        /// <summary>
        /// Freezes the current width as the base for the next item's progress and records what this
        /// item found.
        /// </summary>
        private void deviceJunk_ScanItemCompleteEvent(ScanItemModel scanItemModel, AbstractDeviceJunk deviceJunk)
        {
            _currRectWidth = ProgressRectWidth;
            if (_scanCompleteVm != null)
            {
                _scanCompleteVm.AddDeviceJunkToList(scanItemModel, deviceJunk);
            }
        }

        /// <summary>
        /// Runs its body only once, thanks to isScanComplete. It detaches the scan handlers,
        /// records the scan time, re-enables navigation, fills the bar, logs analytics and raises
        /// ScanCompleteEvent with the results.
        /// </summary>
        private void deviceJunk_CompleteEvent()
        {
            if (!isScanComplete)
            {
                if (_isStop)
                {
                    RecordLastScanTime();
                    StopAnimationElement();
                }

                LogMessager.WriteInfo("Scan Complete!");
                _scanDeviceData.CaptureProgressEvent -= deviceJunk_CaptureProgressEvent;
                _scanDeviceData.CaptureMessageEvent -= deviceJunk_CaptureMessageEvent;
                _scanDeviceData.CaptureFileCountSizeEvent -= deviceJunk_CaptureFileCountSizeEvent;
                _scanDeviceData.CaptureScanFileTotalCountEvent -= deviceJunk_CaptureScanFileTotalCountEvent;
                _scanDeviceData.ScanItemCompleteEvent -= deviceJunk_ScanItemCompleteEvent;
                _scanDeviceData.ScanCompleteEvnet -= deviceJunk_CompleteEvent;

                RecordLastScanTime();

                ProgramCaches pc = ProgramCaches.CreateInstence();
                pc.IsProcess = true;
                pc.DisableMainNavBtn(_scanEnum, true);

                // When CheckBackNotConnect returns true, processing ends here: results are not
                // updated and ScanCompleteEvent is not raised.
                if (pc.CheckBackNotConnect())
                {
                    return;
                }

                // These calls are made on the results object in this order, before it is handed
                // on.
                _scanCompleteVm.ChangeScanItemResult(false);
                _scanCompleteVm.DisplayScanResultMessage(this._isStop);

                _scanCompleteVm.ChangeScanItemCheckStatus();
                _scanCompleteVm.UpdateScanItemCheckedStatus();

                // Pads the bar to full length, which makes up for the truncation in _averageWidth.
                if (ProgressRectWidth < RectBarWidth)
                {
                    ProgressRectWidth = RectBarWidth;
                    SetProgressBarValue();
                }

                BarCornerRadius = new CornerRadius(2, 2, 2, 2);

                switch (_scanEnum)
                {
                    case ScanEnum.Quick:
                        GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Clean, "Quick Clean Scan Finish", "0");
                        break;
                    case ScanEnum.Internet:
                        GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.InternetClean, "Internet Clean Scan Finish", "0");
                        break;
                    case ScanEnum.System:
                        GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.SystemMaintenance, "System Clean Scan Finish", "0");
                        break;
                    case ScanEnum.Privacy:
                        GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.PrivacyClean, "Privacy Clean Scan Finish", "0");
                        break;
                }

                // Pauses 600 ms before handing the results on.
                System.Threading.Thread.Sleep(600);

                if (this.ScanCompleteEvent != null)
                {
                    // Set only when a subscriber exists, so without one a later call can run this
                    // body again.
                    isScanComplete = true;
                    this.ScanCompleteEvent(this._scanCompleteVm);
                }

                StopAnimationElement();
            }
        }

        /// <summary>
        /// Stops the progress animation on the UI thread; it does nothing when there is no
        /// Application or no view.
        /// </summary>
        private void StopAnimationElement()
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ScanProcessInstence != null)
                {
                    ScanProcessInstence.RemoveProgressAnimation();
                    ScanProcessInstence.StopAnimation();
                }
            });
        }

        /// <summary>
        /// Example: on the second of 4 items, with a base of 82 and progress 50, the width is 82 +
        /// 0.5 × 82 = 123.
        /// </summary>
        private void deviceJunk_CaptureProgressEvent(double progressVal)
        {
            if (progressVal > 100)
            {
                progressVal = 100;
            }
            ProgressRectWidth = _currRectWidth + (Math.Round((progressVal / 100), 2) * _averageWidth);
            SetProgressBarValue();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a worker thread waits until the view has moved the
        /// bar.
        /// </summary>
        private void SetProgressBarValue()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ScanProcessInstence != null)
                {
                    ScanProcessInstence.MoveProgressAnimation(ProgressRectWidth);
                }
            });
        }

        private void deviceJunk_CaptureMessageEvent(string messageTips)
        {
            ScanMessageText = messageTips;
        }

        /// <summary>
        /// On the first non-zero size, the default tip gives way to the found tips once; later
        /// events only update the formatted size.
        /// </summary>
        private void deviceJunk_CaptureFileCountSizeEvent(int fileCount, int suspectCount, long fileSize)
        {
            TotalSize = fileSize;

            if (TotalSize > 0 && FoundSizeTips == Visibility.Collapsed)
            {
                FoundSizeTips = Visibility.Visible;
                DefaultTips = Visibility.Collapsed;
                SetScanTipsVisual();
            }

            string scanTotalSize = ToolsHelperView.GetConvertSizeText(TotalSize);
            ScanTotalSize = scanTotalSize;
        }

        /// <summary>
        /// The resource text holds two markers, XXXX for the size and CCCC for the count. Example:
        /// "Found XXXX in CCCC" becomes "Found ", size, " in ", count. Both branches index
        /// strArr[1], so the text must contain the marker it is split on.
        /// </summary>
        private void CaptureFileCountSizeMsg()
        {
            string tipsMessge = LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Found_Prompt");
            // With no resource text, the previous TextBlock is left as it was.
            if (string.IsNullOrEmpty(tipsMessge))
            {
                return;
            }

            ScanFileCountSizeMsg = new TextBlock();
            // The size comes first, then the text between the markers, then the count, then
            // whatever follows CCCC.
            if (tipsMessge.StartsWith("XXXX"))
            {
                AddFileTotalSizeMsg();
                string[] strArr = tipsMessge.Split(new string[] { "CCCC" }, StringSplitOptions.None);
                Run countMsg = new Run();
                countMsg.Text = strArr[0].Replace("XXXX", "");
                countMsg.FontSize = 14;
                ScanFileCountSizeMsg.Inlines.Add(countMsg);

                AddFileTotalCountMsg();
                Run sizeMsg = new Run();
                sizeMsg.Text = strArr[1];
                sizeMsg.FontSize = 14;
                ScanFileCountSizeMsg.Inlines.Add(sizeMsg);
            }
            else
            {
                // Assumes CCCC ends the text: it is removed from the tail and the count run is
                // appended after it.
                string[] strArr = tipsMessge.Split(new string[] { "XXXX" }, StringSplitOptions.None);
                Run countMsg = new Run();
                countMsg.Text = strArr[0];
                countMsg.FontSize = 14;
                ScanFileCountSizeMsg.Inlines.Add(countMsg);

                AddFileTotalSizeMsg();
                Run sizeMsg = new Run();
                sizeMsg.Text = strArr[1].Replace("CCCC", "");
                sizeMsg.FontSize = 14;
                ScanFileCountSizeMsg.Inlines.Add(sizeMsg);

                AddFileTotalCountMsg();
            }
        }

        /// <summary>
        /// Builds the count-only message for deep scans, where a single XXXX marks the count. The
        /// count is shown larger and colored from a resource, and the surrounding text is shown at
        /// size 14.
        /// </summary>
        private void CaptureDeepFileCountMsg(string tipsMessge)
        {
            if (string.IsNullOrEmpty(tipsMessge))
            {
                return;
            }

            ScanFileCountMsg = new TextBlock();
            // A leading marker puts the count first and the rest of the text after it.
            if (tipsMessge.StartsWith("XXXX"))
            {
                Run countMsg = new Run();
                countMsg.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3")));
                countMsg.Text = ScanTotalCount;
                countMsg.FontSize = 16;
                ScanFileCountMsg.Inlines.Add(countMsg);
                Run scanMsg = new Run();
                scanMsg.Text = tipsMessge.Replace("XXXX", "");
                scanMsg.FontSize = 14;
                ScanFileCountMsg.Inlines.Add(scanMsg);
            }
            else
            {
                // Otherwise the text is split at the marker, with the count placed between the two
                // parts; a missing marker would make strArr[1] fail.
                string[] strArr = tipsMessge.Split(new string[] { "XXXX" }, StringSplitOptions.None);
                Run scanMsg = new Run();
                scanMsg.Text = strArr[0];
                scanMsg.FontSize = 14;
                ScanFileCountMsg.Inlines.Add(scanMsg);

                Run countMsg = new Run();
                countMsg.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3")));
                countMsg.Text = ScanTotalCount;
                countMsg.FontSize = 16;
                ScanFileCountMsg.Inlines.Add(countMsg);
                Run countMsg1 = new Run();
                countMsg1.Text = strArr[1];
                countMsg1.FontSize = 14;
                ScanFileCountMsg.Inlines.Add(countMsg1);
            }
        }

        /// <summary>
        /// Appends the colored count run to the combined message; ScanFileCountSizeMsg must already
        /// exist.
        /// </summary>
        private void AddFileTotalCountMsg()
        {
            Run countMsg = new Run();
            countMsg.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3")));
            countMsg.Text = ScanTotalCount;
            countMsg.FontSize = 16;
            ScanFileCountSizeMsg.Inlines.Add(countMsg);
        }

        /// <summary>
        /// Appends the colored size run to the combined message; it uses the latest formatted
        /// ScanTotalSize.
        /// </summary>
        private void AddFileTotalSizeMsg()
        {
            Run sizeMsg = new Run();
            sizeMsg.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3")));
            sizeMsg.Text = ScanTotalSize;
            sizeMsg.FontSize = 16;
            ScanFileCountSizeMsg.Inlines.Add(sizeMsg);
        }

        /// <summary>
        /// IMB_Item_2 is used for counts above one, and IMB_Item_1 for 0 and 1.
        /// </summary>
        private void deviceJunk_CaptureScanFileTotalCountEvent(int fileTotalCount)
        {
            this.TotalCount = fileTotalCount;
            if (TotalCount > 1)
            {
                ScanTotalCount = this.TotalCount.ToString() + " " + LangResManager.GetResourceValue("IMB_Item_2");
            }
            else
            {
                ScanTotalCount = this.TotalCount.ToString() + " " + LangResManager.GetResourceValue("IMB_Item_1");
            }
            // Runs and TextBlocks are WPF elements tied to the thread that creates them, so the
            // messages are rebuilt on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SetScanningTipVisual();
            });
        }

        /// <summary>
        /// Quick scans hide the count tip and build the combined size-and-count message. Each other
        /// kind builds a count-only message from its own resource key.
        /// </summary>
        private void SetScanningTipVisual()
        {
            FindCountTips = Visibility.Visible;
            switch (_scanEnum)
            {
                case ScanEnum.Quick:
                    FindCountTips = Visibility.Collapsed;
                    CaptureFileCountSizeMsg();
                    break;
                case ScanEnum.Internet:
                    string deepMeesge = LangResManager.GetResourceValue("IMB_Deep_Clean_Scaning_Found_Prompt1");
                    CaptureDeepFileCountMsg(deepMeesge);
                    break;
                case ScanEnum.Privacy:
                    string deepMesge = LangResManager.GetResourceValue("IMB_Deep_Clean_Scaning_Found_Prompt2");
                    CaptureDeepFileCountMsg(deepMesge);
                    break;
                case ScanEnum.System:
                    string deepMesg = LangResManager.GetResourceValue("IMB_Deep_Clean_Scaning_Found_Prompt3");
                    CaptureDeepFileCountMsg(deepMesg);
                    break;
            }
        }

        /// <summary>
        /// stop to scan data
        /// </summary>
        private void StopScanDataMethod()
        {
            LogMessager.WriteInfo("Excute stop scan .");
            ProgramCaches caches = ProgramCaches.CreateInstence();
            string promptInfo;
            if (_scanEnum != ScanEnum.Quick)
            {
                string itemNames = CheckedEnum();
                // A deep run still in its backup phase uses a stop prompt filled in with the scan
                // kind's name; every other case uses the generic prompt.
                if (caches.IsBackup)
                {
                    promptInfo = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Stop_Confirm"), itemNames);
                }
                else
                {
                    promptInfo = LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Confirm");
                }
            }
            else
            {
                promptInfo = LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Confirm");
            }
            if (_scanEnum == ScanEnum.Quick)
            {
                if (_scanDeviceData == null)
                {
                    return;
                }
                // Pauses the Quick scan so no progress arrives while the dialog is open.
                _scanDeviceData.Suspend();
                if (!PhoneCleanView.Utilities.ToolsHelperView.OpenConfirmWindow(promptInfo, ButtonType.YesNO, true))
                {
                    _scanDeviceData.Begin();
                }
                else
                {
                    // Unlike the deep path, the handlers stay attached here, and the suspended
                    // runner is resumed after the stop is requested.
                    _isStop = true;
                    _scanDeviceData.StopScan();
                    _scanDeviceData.Begin();
                    System.GC.Collect();
                }
            }
            else if (PhoneCleanView.Utilities.ToolsHelperView.OpenConfirmWindow(promptInfo, ButtonType.YesNO, true))
            {
                // During the scan phase, handlers are detached before stopping so no late event
                // updates the screen. During the backup phase, the backup is cancelled instead.
                if (_scanDeviceData != null && !caches.IsBackup)
                {
                    _isStop = true;
                    _scanDeviceData.CaptureProgressEvent -= deviceJunk_CaptureProgressEvent;
                    _scanDeviceData.CaptureMessageEvent -= deviceJunk_CaptureMessageEvent;
                    _scanDeviceData.CaptureFileCountSizeEvent -= deviceJunk_CaptureFileCountSizeEvent;
                    _scanDeviceData.CaptureScanFileTotalCountEvent -= deviceJunk_CaptureScanFileTotalCountEvent;
                    _scanDeviceData.ScanItemCompleteEvent -= deviceJunk_ScanItemCompleteEvent;
                    _scanDeviceData.ScanCompleteEvnet -= deviceJunk_CompleteEvent;
                    _scanDeviceData.StopScan();
                }
                else
                {
                    backupVM.CancelBackupCommandMethod();
                }
                StartOverCommandMethod();
            }
        }

        /// <summary>
        /// Maps the scan kind to its localized name for the stop prompt; an unmatched kind gives an
        /// empty string.
        /// </summary>
        private string CheckedEnum()
        {
            string names = "";
            switch (_scanEnum)
            {
                case ScanEnum.Quick:
                    names = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    break;
                case ScanEnum.Internet:
                    names = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    break;
                case ScanEnum.System:
                    names = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    break;
                case ScanEnum.Privacy:
                    names = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    break;
            }
            return names;
        }

        //change language 
        public void RefreshViewResource()
        {
            if (_deviceDataVM == null)
            {
                return;
            }

            IPhone device = _deviceDataVM._iphone;
            if (device == null)
            {
                return;
            }

            if (device.DeviceBaseInfo != null)
            {
                ScanDeviceName = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Analyzing"), device.DeviceBaseInfo.DeviceClass);
            }

            CaptureFileCountSizeMsg();
        }

        #endregion
    }
}
