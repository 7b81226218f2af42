/*
 * Drives the progress screen that scans a connected device for junk, item by item, and then cleans
 * what was found. StartScanDevice creates one AbstractDeviceJunk job per scan item by reflection,
 * subscribes to its events and keeps it in DeviceJunkList. The public StartCleanDevice later finds
 * that same job by class name to clean with it. Job events arrive through handlers that marshal
 * updates onto the WPF dispatcher, and the completion handlers hand control back to ScanViewModel
 * so the next item starts. Skip and Stop set shared flags that those completion handlers read to
 * discard an item or leave the screen. A DispatcherTimer counts elapsed seconds throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    using Animation;
    using DataAccess;
    using PhoneCleanUI.View.Dialog;
    using PhoneCleanUI.ViewModel.Window;
    using ImobiePodLib;
    using ToolsHelper.SysLog;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using PhoneCleanUI.View.Window;

    /// <summary>
    /// View model for one scan-then-clean session on the selected device. Its private fields carry
    /// state from the scan phase into the clean phase: the job list, the current item and the
    /// running totals.
    /// </summary>
    public class ProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// StartScanDevice adds each scan item's job here, and StartCleanDevice later looks the job
        /// up by ClassName. Skipping an item removes its entry, and stopping clears the whole list,
        /// so later cleaning finds nothing for those items.
        /// </summary>
        private List<AbstractDeviceJunk> DeviceJunkList = new List<AbstractDeviceJunk>();

        /// <summary>
        /// Device taken from WindowObjectManage in the constructor. Scanning and the
        /// last-scan/last-clean records do nothing while it is null.
        /// </summary>
        private IPod _ipod;
        /// <summary>
        /// Owning scan view model. Its ScanItemComplete and CleanItemComplete are called here to
        /// move to the next item, and its ScanDataType selects Quick or Deep behaviour.
        /// </summary>
        private ScanViewModel _scanvm;
        /// <summary>
        /// Job currently running. It is replaced for each item, and its event handlers are detached
        /// again in the two completion handlers.
        /// </summary>
        private AbstractDeviceJunk deviceJunk;
        /// <summary>
        /// Item whose counts, texts and images the event handlers update. It is set at the start of
        /// each scan or clean call and set to null when the view is left.
        /// </summary>
        private ScanItemModel _currscanitem;
        /// <summary>
        /// Created lazily on the dispatcher by OpenTimeRecord and reused afterwards. It is only
        /// stopped, never recreated.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Read by deviceJunk_CaptureFileCountSizeEvent to decide whether reported counts are added
        /// (scan) or subtracted (clean). StartScanDevice and the private StartCleanDevice set it.
        /// </summary>
        private ProgressType _progressType;
        /// <summary>
        /// Set by skip, by stop and by any handler that finds Application.Current gone.
        /// deviceJunk_CompleteEvent then discards the current item's results instead of adding them
        /// to the totals.
        /// </summary>
        private bool IsSkip;
        /// <summary>
        /// Seconds counted by TimerOnTick. CloseTimeRecord and the private StartCleanDevice reset
        /// it to zero.
        /// </summary>
        private long _scanseconds;
        /// <summary>
        /// Sum of the file counts of finished, non-skipped scan items. The live count of the
        /// current item is shown on top of it. For example, finished items with 10 and 5 files and
        /// a current report of 3 display 18.
        /// </summary>
        private int TotalFileCount;
        /// <summary>
        /// Byte total kept the same way as TotalFileCount, and likewise only added to when an item
        /// completes without being skipped.
        /// </summary>
        private long TotalFileSize;
        /// <summary>
        /// Copied from _scanseconds on each tick. It keeps its value after CloseTimeRecord resets
        /// the counter, so SwitchScanCompleteView can still show the final time.
        /// </summary>
        private long TotalSeconds;
        
        #region public accessor


        /// <summary>
        /// 进度颜色
        /// </summary>
        private string _progressColor = "#50bbe6";
        /// <summary>
        /// Like every bound property below, the setter raises change notification on every
        /// assignment, even an unchanged one. The string passed must match the property name for
        /// bindings to refresh. The default colour is restored by the private StartCleanDevice.
        /// </summary>
        public string ProgressColor
        {
            set
            {
                _progressColor = value;
                OnPropertyChanged("ProgressColor");
            }
            get
            {
                return _progressColor;
            }
        }

        /// <summary>
        /// 扫描描述
        /// </summary>
        private string _scanTips = "";
        public string ScanTips
        {
            set
            {
                _scanTips = value;
                OnPropertyChanged("ScanTips");
            }
            get
            {
                return _scanTips;
            }
        }

        /// <summary>
        /// 扫描图片
        /// </summary>
        private string _scanImage = "";
        public string ScanImage
        {
            set
            {
                _scanImage = value;
                OnPropertyChanged("ScanImage");
            }
            get
            {
                return _scanImage;
            }
        }

        /// <summary>
        /// 标题描述
        /// </summary>
        private string _scanTitle ="";
        public string ScanTitle
        {
            get { return _scanTitle; }
            set 
            {
                _scanTitle = value;
                OnPropertyChanged("ScanTitle");
            }
        }

        /// <summary>
        /// 标题间距
        /// </summary>
        private Thickness _titleThickness = new Thickness(10, 0, 0, 0);
        public Thickness TitleThickness
        {
            set
            {
                _titleThickness = value;
                OnPropertyChanged("TitleThickness");
            }
            get
            {
                return _titleThickness;
            }
        }
        /// <summary>
        /// 进度值
        /// </summary>
        private double _progressVal = 0;
        /// <summary>
        /// Raw progress from the job, rounded to four places. It is not clamped, and only
        /// PercentageVal is capped at 100.
        /// </summary>
        public double ProgressVal
        {
            set
            {
                _progressVal = value;
                OnPropertyChanged("ProgressVal"); 
            }
            get
            {
                return _progressVal;
            }
        }

        /// <summary>
        /// 扫描文件数量
        /// </summary>
        private int _fileCount = 0;
        public int FileCount
        {
            set
            {
                _fileCount = value;
                OnPropertyChanged("FileCount");
            }
            get
            {
                return _fileCount;
            }
        }
        /// <summary>
        /// 扫描文件数量
        /// </summary>
        private string _fileCountChar = "0";
        /// <summary>
        /// Text shown for the file count. It usually mirrors FileCount, but is set to "-" for the
        /// SpeedUpJunk item, whose count is not shown as a number.
        /// </summary>
        public string FileCountChar
        {
            set
            {
                _fileCountChar = value;
                OnPropertyChanged("FileCountChar");
            }
            get
            {
                return _fileCountChar;
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        private long _scanFileSize = 0;
        public long ScanFileSize
        {
            set
            {
                _scanFileSize = value;
                OnPropertyChanged("ScanFileSize");
            }
            get
            {
                return _scanFileSize;
            }
        }
        /// <summary>
        /// 文件大小数值
        /// </summary>
        private string _scanSizeResult = "0";
        /// <summary>
        /// Number part of the size display, written by SizeConvert, or "-" for SpeedUpJunk.
        /// </summary>
        public string ScanSizeResult
        {
            get { return _scanSizeResult; }
            set
            {
                _scanSizeResult = value;
                OnPropertyChanged("ScanSizeResult");
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        private string _sizeUnitChar = "";
        /// <summary>
        /// Unit text from the language resources, chosen by SizeConvert. It is empty when the size
        /// is zero or below.
        /// </summary>
        public string SizeUnitChar
        {
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar"); 
            }
            get 
            {
                return _sizeUnitChar; 
            }
        }

        /// <summary>
        /// 百分率
        /// </summary>
        private string _percentageVal = "0";
        /// <summary>
        /// Whole-number percent text, capped at "100" by deviceJunk_CaptureProgressEvent.
        /// </summary>
        public string PercentageVal
        {
            set
            {
                _percentageVal = value;
                OnPropertyChanged("PercentageVal");
            }
            get
            {
                return _percentageVal;
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        private string _scanTime = "00:00";
        /// <summary>
        /// Elapsed-time text built from the second count by ToolsHelpeView.GetProgressTimeString.
        /// It is reset to "00:00" when cleaning starts.
        /// </summary>
        public string ScanTime
        {
            set
            {
                _scanTime = value; 
                OnPropertyChanged("ScanTime");
            }
            get
            {
                return _scanTime;
            }
        }

        /// <summary>
        /// 百分比标识
        /// </summary>
        private string _charPercent = "%";
        public string CharPercent
        {
            set
            {
                _charPercent = value;
                OnPropertyChanged("CharPercent");
            }
            get
            {
                return _charPercent;
            }
        }

        /// <summary>
        /// 扫描提示
        /// </summary>
        private string _progressTips = "";
        public string ProgressTips
        {
            get { return _progressTips; }
            set 
            {
                _progressTips = value;
                OnPropertyChanged("ProgressTips");
            }
        }

        /// <summary>
        /// 完成图片
        /// </summary>
        private string _completeImageSource = "";
        public string CompleteImageSource
        {
            set
            {
                _completeImageSource = value;
                OnPropertyChanged("CompleteImageSource");
            }
            get
            {
                return _completeImageSource;
            }
        }

        /// <summary>
        /// 进度条
        /// </summary>
        private Visibility _progressVisibility;
        /// <summary>
        /// Visibility fields without an initializer start at Visibility.Visible, the enum's
        /// default. So the progress bar, scan image, stop button and skip button show at first,
        /// while the complete layout, clean button and back button start collapsed.
        /// </summary>
        public Visibility ProgressVisibility
        {
            set
            {
                _progressVisibility = value;
                OnPropertyChanged("ProgressVisibility");
            }
            get
            {
                return _progressVisibility;
            }
        }

        /// <summary>
        /// 扫描完成布局
        /// </summary>
        private Visibility _completeVisibility = Visibility.Collapsed;
        public Visibility CompleteVisibility
        {
            set
            {
                _completeVisibility = value;
                OnPropertyChanged("CompleteVisibility");
            }
            get
            {
                return _completeVisibility;
            }
        }

        /// <summary>
        /// 扫描图片隐藏标识
        /// </summary>
        private Visibility _imageVisible;
        public Visibility ImageVisible
        {
            set
            {
                _imageVisible = value;
                OnPropertyChanged("ImageVisible");
            }
            get
            {
                return _imageVisible;
            }
        }

        /// <summary>
        /// 清理按钮隐藏标识
        /// </summary>
        private Visibility _cleanBtnVisibility = Visibility.Collapsed;
        public Visibility CleanBtnVisibility
        {
            set
            {
                _cleanBtnVisibility = value;
                OnPropertyChanged("CleanBtnVisibility");
            }
            get
            {
                return _cleanBtnVisibility;
            }
        }

        /// <summary>
        /// 返回按钮隐藏标识
        /// </summary>
        private Visibility _backBtnVisibility = Visibility.Collapsed;
        public Visibility BackBtnVisibility
        {
            set
            {
                _backBtnVisibility = value;
                OnPropertyChanged("BackBtnVisibility");
            }
            get
            {
                return _backBtnVisibility;
            }
        }

        /// <summary>
        /// 终止按钮隐藏标识
        /// </summary>
        private Visibility _stopBtnVisibility;
        public Visibility StopBtnVisibility
        {
            set
            {
                _stopBtnVisibility = value;
                OnPropertyChanged("StopBtnVisibility");
            }
            get
            {
                return _stopBtnVisibility;
            }
        }

        /// <summary>
        /// 跳过按钮隐藏标识
        /// </summary>
        private Visibility _skipBtnVisibility;
        public Visibility SkipBtnVisibility
        {
            set
            {
                _skipBtnVisibility = value;
                OnPropertyChanged("SkipBtnVisibility");
            }
            get
            {
                return _skipBtnVisibility;
            }
        }

        /// <summary>
        /// 清理按钮禁用标识
        /// </summary>
        private bool _isEnabledCleanButton = true;
        /// <summary>
        /// Disabled by SwitchScanCompleteView and UpdateTallyInfo when nothing was found to clean.
        /// </summary>
        public bool IsEnabledCleanButton
        {
            set
            {
                _isEnabledCleanButton = value;
                OnPropertyChanged("IsEnabledCleanButton"); 
            }
            get
            {
                return _isEnabledCleanButton;
            }
        }
        
        /// <summary>
        /// 返回按钮
        /// </summary>
        private ICommand _backCommand;
        /// <summary>
        /// Each read builds a new RelayCommand whose action ignores its parameter and calls
        /// BackToDeviceView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    BackToDeviceView();
                });
            }
            set
            {
                this._backCommand = value;
            }
        }
        /// <summary>
        /// 跳过按钮
        /// </summary>
        private ICommand _skipCommand;
        /// <summary>
        /// Each read returns a new command that skips only the current scan item.
        /// </summary>
        public ICommand SkipCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    SkipScanItemMethod();
                });
            }
            set
            {
                this._skipCommand = value;
            }
        }

        /// <summary>
        /// Set by StopScanOrCleanMethod, or by a handler that finds the application gone. When set,
        /// the completion handlers record the time and return to the device view instead of
        /// advancing, and SkipScanItemMethod clears every job. BackToDeviceView and
        /// CleanDeviceFrameData also branch on it.
        /// </summary>
        public bool IsStop;
        /// <summary>
        /// 终止按钮
        /// </summary>
        private ICommand _stopCommand;
        /// <summary>
        /// Stop goes through StopScanOrCleanMethod, which sets IsStop and then runs the same skip
        /// logic.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    StopScanOrCleanMethod();
                });
            }
            set
            {
                this._stopCommand = value;
            }
        }
        /// <summary>
        /// Read only in BackToDeviceView. When IsStop is also set, a false value sends the view to
        /// the option content, while true returns it to the options view.
        /// </summary>
        public bool IsBackDevice;
        /// <summary>
        /// When true, deviceJunk_CompleteEvent drops the current item, resets the display and
        /// disposes backup files. It does not call ScanItemComplete, so no further item starts.
        /// </summary>
        public bool IsStopConn;
        /// <summary>
        /// 清理按钮
        /// </summary>
        private ICommand _cleanCommand;
        /// <summary>
        /// The clean button runs CleanCommandMethod, which checks the usage limit before any
        /// cleaning starts.
        /// </summary>
        public ICommand CleanCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    CleanCommandMethod();
                });
            }
            set
            {
                this._cleanCommand = value;
            }
        }
        /// <summary>
        /// 测试按钮
        /// </summary>
        private ICommand _testCommand;
        public ICommand TestCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    TestCommandMethod();
                });
            }
            set
            {
                this._testCommand = value;
            }
        }

        /// <summary>
        /// 测试方法
        /// </summary>
        private void TestCommandMethod()
        {
            // Opens Window2 modally for the current device. ShowDialog blocks until that window
            // closes.
            Window2 win = new Window2(this._ipod);
            win.ShowDialog();
        }
        #endregion



        /// <summary>
        /// 结构
        /// </summary>
        /// <param name="scanvm"></param>
        public ProgressViewModel(ScanViewModel scanvm)
        {
            // WindowObjectManage is a shared instance. Reading the selected device here fixes
            // _ipod for this view model's lifetime, and StayView records that the progress view is
            // now showing.
            WindowObjectManage WOManage = WindowObjectManage.CreateInstence();
            _ipod = WOManage.GetSelectDevicePodObject();
            _scanvm = scanvm;
            WOManage.StayView = CurrentStayView.ProgressView;

            // The tips text is only set when a scan view model is supplied. With a null one, every
            // later StartScanDevice call returns at once.
            if (_scanvm != null)
            {
                ProgressTips = LanguageResManager.GetResourceValue("text_id_40");
            }
        }

        /// <summary>
        /// Main Scan Action
        /// </summary>
        /// <param name="ScanItem"></param>
        public void StartScanDevice(ScanItemModel ScanItem)
        {
            // The mode is set before the null checks, so even an aborted call leaves the view in
            // scan mode for later count reports.
            _progressType = ProgressType.ScanProgress;
            if (this._ipod == null || _scanvm == null)
            {
                return;
            }
            // An item with no ClassName starts no job, so no completion event will fire for it.
            if (ScanItem != null && !string.IsNullOrEmpty(ScanItem.ClassName))
            {
                // The progress display is reset first, so a new item never shows the previous
                // item's percent or tips.
                CleanViewCacheData();
                LogMessager.WriteInfo("[Scan:" + ScanItem.ScanName + "]");
                this._currscanitem = ScanItem;
                this.IsSkip = false;
                // With no running application there is no dispatcher to update bindings on, so the
                // item is abandoned here.
                if (Application.Current == null)
                {
                    return;
                }

                // Invoke is synchronous, so title, image and tips are on screen before the job is
                // created. The image resource key is the item's ResourceName plus "_i".
                Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    this.ScanTitle = ScanItem.ScanName;
                    this.ScanImage = LanguageResManager.GetResourceValue(ScanItem.ResourceName + "_i");
                    this.ScanTips = LanguageResManager.GetResourceValue("text_id_42");
                })
               );
                string entryExecuteAssemblyName = "PhoneCleanUI";
                string ns;
                try
                {
                    ns = GetFullAssemblyName(ScanItem.ClassName);
                    // The type name is built from the scan mode and the item's class name, then
                    // loaded by reflection from this program's assembly, "PhoneCleanUI". For
                    // example, a Deep scan of "SpeedUpJunk" loads
                    // "PhoneCleanUI.DataAccess.DeepClean.SpeedUpJunk".
                    // A failed load is only logged, so the scan for this item does not start.
                    this.deviceJunk = (AbstractDeviceJunk)Assembly.Load(entryExecuteAssemblyName).CreateInstance(ns);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }

                // Assembly.CreateInstance returns null when no type has the built name, and in
                // that case the item is skipped here without any event.
                if (this.deviceJunk != null)
                {
                    this.deviceJunk.ClassName = ScanItem.ClassName;
                    // Handlers are attached before the scan call so that no early report is
                    // missed. The completion handler removes them again, and removal with a fresh
                    // delegate works because delegates compare by target object and method.
                    this.deviceJunk.CaptureProgressEvent += new AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                    this.deviceJunk.CaptureMessageEvent += new AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                    this.deviceJunk.CaptureFileCountSizeEvent += new AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                    this.deviceJunk.CaptureScanFileTotalCountEvent += new AbstractDeviceJunk.CaptureScanFileTotalCountHandler(deviceJunk_CaptureScanFileTotalCountEvent);
                    this.deviceJunk.CompleteEvent += new AbstractDeviceJunk.CompleteHandler(deviceJunk_CompleteEvent);
                    // The job is kept after its scan so the clean phase can reuse the results it
                    // collected.
                    this.DeviceJunkList.Add(deviceJunk);
                    this.deviceJunk.ScanJunkFilesData(this._ipod);

                    // The enum name is compared as a string. For that item the number displays are
                    // replaced with "-" and the unit is blanked after the scan call returns.
                    if (ScanItem.ClassName == DeepClassType.SpeedUpJunk.ToString())
                    {
                        this.ScanSizeResult = "-";
                        this.SizeUnitChar = "";
                        this.FileCountChar = "-";
                    }
                }
            }
        }

        #region Progress for Scan

        /// <summary>
        /// Builds the namespace-qualified type name for the reflection load and relies on _scanvm
        /// being non-null, which StartScanDevice checks first. For example, a Quick scan of
        /// "PhotoJunk" gives "PhoneCleanUI.DataAccess.QuickClean.PhotoJunk".
        /// </summary>
        private string GetFullAssemblyName(string ClassName)
        {
            StringBuilder returnValue = new StringBuilder();
            returnValue.Append("PhoneCleanUI.DataAccess.");
            switch (_scanvm.ScanDataType)
            {
                case ScanType.Quick:
                    returnValue.Append("QuickClean");
                    break;
                case ScanType.Deep:
                    returnValue.Append("DeepClean");
                    break;
                default:
                    break;
            }
            returnValue.Append(".");
            returnValue.Append(ClassName);
            return returnValue.ToString();
        }

        /// <summary>
        /// 扫描进度事件
        /// </summary>
        /// <param name="progressVal">进度当前值</param>
        private void deviceJunk_CaptureProgressEvent(double progressVal)
        {
            // When the application has shut down, both flags are set so the completion handler
            // takes the stop path. The UI is not touched.
            if (Application.Current == null)
            {
                IsSkip = true;
                IsStop = true;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Restores the percent sign if it was emptied, so the number never shows without
                // it.
                if (string.IsNullOrEmpty(this.CharPercent))
                {
                    this.CharPercent = "%";
                }
                // For example, a report of 37.123456 is stored as 37.1235. Convert.ToInt32 then
                // rounds to the nearest whole number, with halves going to the even neighbour:
                // 37.5 shows "38" and 36.5 shows "36".
                this.ProgressVal = Math.Round(progressVal, 4);

                if (this.ProgressVal > 100)
                {
                    this.PercentageVal = "100";
                }
                else
                {
                    this.PercentageVal = Convert.ToInt32(this.ProgressVal).ToString();
                }

            }));
        }

        /// <summary>
        /// 扫描完成事件
        /// </summary>
        private void deviceJunk_CompleteEvent()
        {
            // Detaches all five scan handlers, so a finished job can no longer change this view
            // even if it raises more events.
            if (deviceJunk != null)
            {
                this.deviceJunk.CaptureProgressEvent -= new AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                this.deviceJunk.CaptureMessageEvent -= new AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                this.deviceJunk.CaptureFileCountSizeEvent -= new AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                this.deviceJunk.CaptureScanFileTotalCountEvent -= new AbstractDeviceJunk.CaptureScanFileTotalCountHandler(deviceJunk_CaptureScanFileTotalCountEvent);
                this.deviceJunk.CompleteEvent -= new AbstractDeviceJunk.CompleteHandler(deviceJunk_CompleteEvent);
            }

            if (_currscanitem != null)
            {
                LogMessager.WriteInfo("[Scan:" + _currscanitem.ScanName + " complete]" );
            }
            
            if (_scanvm != null)
            {
                //设备已被拔出,则返回设备连接界面
                if (this.IsStopConn)
                {
                    // Device-gone path: it saves the last-scan record and takes the item's counts
                    // back off the display. It then clears progress, forgets the job and item, and
                    // deletes backup files.
                    this.RecordLastScanTime();
                    this.CleanCurrScanItemData();
                    this.CleanViewCacheData();
                    deviceJunk = null;
                    _currscanitem = null;
                    
                    if (_scanvm != null && _scanvm.DisposeResultObject != null)
                    {
                        _scanvm.DisposeResultObject.DisposeBackupFiles();
                    }
                }
                else
                {
                    //清理当前扫描项数据
                    if (this.IsSkip)
                    {
                        // Skipped item: its counts were never added to the totals, so
                        // CleanCurrScanItemData takes them back off the display. For example,
                        // totals of 10 files plus 3 live show 13, and the skip returns the display
                        // to 10.
                        this.CleanCurrScanItemData();
                        // Sleeps on whichever thread raised the completion event, before either
                        // leaving the view or moving on.
                        Thread.Sleep(900);
                        if (this.IsStop)
                        {
                            this.RecordLastScanTime();
                            if (Application.Current == null)
                            {
                                return;
                            }
                            // BackToDeviceView starts animations, so it is marshalled onto the UI
                            // thread.
                            Application.Current.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                this.BackToDeviceView();
                            })
                            );
                        }
                        else
                        {
                            // A plain skip moves on to the next item just like a normal
                            // completion.
                            _scanvm.ScanItemComplete();
                        }
                    }
                    else
                    {
                        // Normal completion: the item's final counts join the running totals
                        // before the next item starts. This relies on _currscanitem having been
                        // set by StartScanDevice.
                        TotalFileCount += _currscanitem.ScanFileCount;
                        TotalFileSize += _currscanitem.ScanFileSize;
                        Thread.Sleep(300);
                        // Asks the scan view model to start the next item. The new item's live
                        // counts are then shown on top of the updated totals.
                        _scanvm.ScanItemComplete();
                    }
                }
            }
        }

        /// <summary>
        /// 清理完成事件回调
        /// </summary>
        private void deviceJunk_CleanCompleteEvent()
        {
            // Only four handlers are removed here, matching the four that StartCleanDevice
            // attaches for cleaning.
            if (deviceJunk != null) 
            {
                this.deviceJunk.CaptureProgressEvent -= new AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                this.deviceJunk.CaptureMessageEvent -= new AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                this.deviceJunk.CaptureFileCountSizeEvent -= new AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                this.deviceJunk.CleanCompleteEvent -= new AbstractDeviceJunk.CleanCompleteHandler(deviceJunk_CleanCompleteEvent);
            }

            if (_currscanitem != null)
            {
                LogMessager.WriteInfo("[Clean:" + _currscanitem.ScanName + " complete]");
            }

            if (_scanvm != null)
            {
                // On stop, the last-clean record is saved and the item's remaining counts are
                // removed before returning to the device view. Otherwise the scan view model is
                // told to clean the next item after a 300 ms pause.
                if (this.IsStop)
                {
                    this.RecordLastCleanTime();
                    this.CleanCurrScanItemData();
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        this.BackToDeviceView();
                    })
                    );
                }
                else
                {
                    Thread.Sleep(300);
                    _scanvm.CleanItemComplete();
                }
            }
        }

        /// <summary>
        /// 扫描文件描述回调
        /// </summary>
        /// <param name="messageTips">描述</param>
        private void deviceJunk_CaptureMessageEvent(string messageTips)
        {
            // Same shutdown guard as the progress handler: the flags make the completion handler
            // stop instead of advancing.
            if (Application.Current == null)
            {
                IsSkip = true;
                IsStop = true;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The job's message is shown as it is, replacing the generic scanning text set at
                // item start.
                this.ScanTips = messageTips;
            }));
        }

        /// <summary>
        /// 扫描文件信息回调
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="suspectCount"></param>
        /// <param name="fileSize"></param>
        private void deviceJunk_CaptureFileCountSizeEvent(int fileCount,int suspectCount, long fileSize)
        {
            if (Application.Current == null)
            {
                IsSkip = true;
                IsStop = true;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // During a scan, each report replaces the item's figures, and its clean figures
                // start equal to what was found. The display shows totals plus the live value:
                // with TotalFileCount 40 and a report of 7, FileCount shows 47.
                if (this._progressType == ProgressType.ScanProgress)
                {
                    this._currscanitem.ScanFileCount = fileCount;
                    this._currscanitem.ScanFileSize = fileSize;
                    this._currscanitem.CleanFileCount = fileCount;
                    this._currscanitem.NoCleanSuspectCount = suspectCount;
                    this._currscanitem.CleanFileSize = fileSize;

                    this.FileCount = TotalFileCount + fileCount;
                    this.FileCountChar = this.FileCount.ToString();
                    this.ScanFileSize = TotalFileSize + fileSize;
                    this.SizeConvert(this.ScanFileSize, 2);
                }
                else if (this._progressType == ProgressType.CleanProgress)
                {
                    // During cleaning, each report is subtracted from the display and from the
                    // item's count text. For example, FileCount 120 and a report of 20 leave 100.
                    this.FileCount -= fileCount;
                    this.FileCountChar = this.FileCount.ToString();
                    this.UpdateScanItemFileCount(fileCount);
                    this.ScanFileSize -= fileSize;
                    this.SizeConvert(this.ScanFileSize, 2);
                }
            }));
        }

        /// <summary>
        /// 扫描文件总数回调
        /// </summary>
        /// <param name="fileTotalCount"></param>
        private void deviceJunk_CaptureScanFileTotalCountEvent(int fileTotalCount)
        {
            // Same shutdown guard as the other event handlers.
            if (Application.Current == null)
            {
                IsSkip = true;
                IsStop = true;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Stores the item's total count as text. UpdateScanItemFileCount later counts it
                // down during cleaning.
                _currscanitem.FileCountText = fileTotalCount.ToString();
            }));
        }

        #endregion

        #region Progress for Clean

        /// <summary>
        /// Main Clean Action
        /// </summary>
        /// <param name="ScanItem"></param>
        public void StartCleanDevice(ScanItemModel ScanItem)
        {
            // Public entry used per item during cleaning. Unlike the private overload, it does not
            // set the progress mode, so the private StartCleanDevice must already have switched it
            // to cleaning.
            if (Application.Current == null || ScanItem == null)
            {
                return;
            }

            // An empty list means every job was skipped or a stop cleared them, so there is
            // nothing to clean with.
            if (DeviceJunkList == null || DeviceJunkList.Count == 0)
            {
                return;
            }

            LogMessager.WriteInfo("[Clean:" + ScanItem.ScanName + "]");
            this._currscanitem = ScanItem;

            Application.Current.Dispatcher.Invoke(
            new Action(() =>
            {
                this.ScanTitle = ScanItem.ScanName;
                this.ScanImage = LanguageResManager.GetResourceValue(ScanItem.ResourceName + "_i");
                this.ScanTips = LanguageResManager.GetResourceValue("text_id_42");
            })
           );

            // An item skipped during the scan had its job removed, so the lookup returns null. No
            // clean starts and no clean-complete event follows.
            this.deviceJunk = GetDeviceJunk(ScanItem.ClassName);
            if (deviceJunk != null)
            {
                // The total-count handler is not attached for cleaning, so FileCountText is only
                // changed by the subtraction in the count handler.
                this.deviceJunk.CaptureProgressEvent += new AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                this.deviceJunk.CaptureMessageEvent += new AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                this.deviceJunk.CaptureFileCountSizeEvent += new AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                this.deviceJunk.CleanCompleteEvent += new AbstractDeviceJunk.CleanCompleteHandler(deviceJunk_CleanCompleteEvent);
                this.deviceJunk.CleanJunkFilesData();
            }
        }

        #endregion

        #region Progress View

        /// <summary>
        /// 停止清理计数器
        /// </summary>
        public void StopCleanTimeNumber()
        {
            // Zeroes the count and size. SizeConvert then shows "0" with an empty unit for a size
            // of zero.
            this.FileCount = 0;
            this.ScanFileSize = 0;
            this.SizeConvert(this.ScanFileSize, 2);
        }
        #endregion

        #region Progress Timer
        /// <summary>
        /// 开启计时器
        /// </summary>
        public void OpenTimeRecord()
        {
            // Runs on the dispatcher so the DispatcherTimer belongs to the UI thread. The first
            // call creates a one-second timer, and later calls only restart it.
            Application.Current.Dispatcher.Invoke(new Action(() => 
            {
                if (this._timer == null)
                {
                    this._timer = new DispatcherTimer();
                    this._timer.Tick += TimerOnTick;
                    this._timer.Interval = TimeSpan.FromSeconds(1);
                    this._timer.Start();
                }
                else
                {
                    this._timer.Start();
                }
            }));
        }

        /// <summary>
        /// 关闭计时器
        /// </summary>
        public void CloseTimeRecord()
        {
            // Resets the second counter but leaves TotalSeconds, so the last shown time survives
            // until the next tick.
            if (this._timer != null)
            {
                this._scanseconds = 0;
                this._timer.Stop();
            }
        }

        /// <summary>
        /// 计时器过程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerOnTick(object sender, EventArgs e)
        {
            // DispatcherTimer ticks arrive on the UI thread, so this Invoke runs its body
            // immediately. After 75 ticks, for example, 75 seconds are formatted for display.
            this._scanseconds += 1;
            Application.Current.Dispatcher.Invoke(new Action(() => 
            {
                this.TotalSeconds = this._scanseconds;
                this.ScanTime = ToolsHelpeView.GetProgressTimeString(this.TotalSeconds);
            }));
        }
        #endregion

        /// <summary>
        /// 清除扫描视图缓存数据
        /// </summary>
        private void CleanViewCacheData()
        {
            // Without an application there is no dispatcher, so the reset is skipped.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.ScanTips = "";
                this.ProgressVal = 0;
                this.PercentageVal = "0";
                this.CharPercent = "%";
            }));
        }

        /// <summary>
        /// 扫描返回设备列表执行结果事件
        /// </summary>
        public void SwitchScanCompleteView()
        {
            // Stopping the timer first freezes the time. The display then switches from live
            // values to the final totals of completed items only, and the clean button stays
            // enabled unless both count and size are zero.
            CloseTimeRecord();
            RecordLastScanTime();
            FileCount = TotalFileCount;
            FileCountChar = FileCount.ToString();
            ScanFileSize = TotalFileSize;
            SizeConvert(ScanFileSize, 2);
            ScanTime = ToolsHelpeView.GetProgressTimeString(TotalSeconds);

            if (FileCount == 0 && TotalFileSize == 0)
            {
                this.IsEnabledCleanButton = false;
            }
            else
            {
                this.IsEnabledCleanButton = true;
            }
        }

        /// <summary>
        /// 更新设备列表统计信息
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="suspectCount"></param>
        /// <param name="fileSize"></param>
        public void UpdateTallyInfo(int fileCount, int suspectCount, long fileSize)
        {
            // Unlike SwitchScanCompleteView, the clean button here depends on the file count
            // alone: zero files disables it even if a size was given.
            this.FileCount = fileCount;
            this.FileCountChar = this.FileCount.ToString();
            this.ScanFileSize = fileSize;
            this.SizeConvert(ScanFileSize, 2);
            if (fileCount == 0)
            {
                this.IsEnabledCleanButton = false;
            }
            else
            {
                this.IsEnabledCleanButton = true;
            }
        }

        /// <summary>
        /// 清除当前扫描项数据
        /// </summary>
        private void CleanCurrScanItemData()
        {
            // Takes the item's scanned counts back off the displayed totals, then resets the
            // item's own figures. Its look is switched to the skipped state with the skip icon and
            // wait icon.
            if (_currscanitem != null)
            {
                this.ScanFileSize -= _currscanitem.ScanFileSize;
                this.SizeConvert(ScanFileSize, 2);
                this.FileCount -= _currscanitem.ScanFileCount;
                this.FileCountChar = this.FileCount.ToString();
                _currscanitem.ScanFileSize = 0;
                _currscanitem.ScanFileCount = 0;
                _currscanitem.IsSkip = true;
                _currscanitem.FileCountText = "0";
                _currscanitem.IsScanItemEnabled = false;
                _currscanitem.ScanNameColor = ScanItemFontColor.DefaultColor;
                _currscanitem.ScanSizeVisibility = Visibility.Collapsed;
                _currscanitem.WaitIconVisibility = Visibility.Visible;
                _currscanitem.TipsImagePath = "/Resources/Image/ScanImage/skip.png";

                if (!string.IsNullOrEmpty(_currscanitem.ResourceName))
                {
                    // The image text comes from the resource key ResourceName plus "_i_h", with
                    // every "2" character removed from the returned value.
                    string camelName = LanguageResManager.GetResourceValue(_currscanitem.ResourceName + "_i_h");
                    _currscanitem.ScanNameImage = camelName.Replace("2", "");
                }
                _currscanitem.ScanSize = 0;
            }
        }
        /// <summary>
        /// 转换文件大小单位
        /// </summary>
        /// <param name="fileSize"></param>
        /// <param name="decimalPoints"></param>
        private void SizeConvert(long fileSize, int decimalPoints)
        {
            // k holds the size in units of 1024*1024 and m in units of 1024. The rounding
            // precision is raised by one, but "F2" still prints two decimals. For example, 1536
            // bytes shows "1.50" with the size_id_2 unit, and 5,242,880 bytes gives m = 5120 and k
            // = 5, so it shows "5.00" with size_id_3.
            if (fileSize > 0)
            {
                decimalPoints++;
                double k = fileSize / (1024.0 * 1024);
                double m = fileSize / 1024.0;
                // Under 1024 bytes the raw byte count is shown without decimals.
                if (fileSize < 1024)
                {
                    this.ScanSizeResult = fileSize.ToString();
                    this.SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1"); //B
                }
                else if (k > 1024)
                {
                    double t = fileSize / (1024.00 * 1024 * 1024);
                    this.ScanSizeResult = String.Format("{0:F2}", Math.Round(t, decimalPoints));
                    this.SizeUnitChar = LanguageResManager.GetResourceValue("size_id_4");
                }
                else if (m > 1024)
                {
                    this.ScanSizeResult = String.Format("{0:F2}", Math.Round(k, decimalPoints));
                    this.SizeUnitChar = LanguageResManager.GetResourceValue("size_id_3"); //M
                }
                else
                {
                    this.ScanSizeResult = String.Format("{0:F2}", Math.Round(m, decimalPoints));
                    this.SizeUnitChar = LanguageResManager.GetResourceValue("size_id_2"); //K
                }
            }
            else
            {
                // Zero or negative sizes show "0" with no unit.
                this.ScanSizeResult = "0";
                this.SizeUnitChar = "";
            }
        }

        /// <summary>
        /// Update Quick Scan ScanItem Number For View
        /// </summary>
        /// <param name="fileCount"></param>
        private void UpdateScanItemFileCount(int fileCount)
        {
            // Counts the item's text down by each clean report. For example, "50" minus 20 becomes
            // "30". Text that does not parse, or a value of 0, is left at "0", and an empty text
            // is left unchanged.
            if (!string.IsNullOrEmpty(_currscanitem.FileCountText))
            {
                int resultValue = 0;
                try
                {
                    resultValue = Convert.ToInt32(_currscanitem.FileCountText);
                }
                catch (Exception)
                {
                    resultValue = 0;
                }

                if (resultValue != 0)
                {
                    this._currscanitem.FileCountText = (resultValue - fileCount).ToString();
                }
                else
                {
                    this._currscanitem.FileCountText = "0";
                }
            }
        }

        /// <summary>
        /// 获取deviceJunk
        /// </summary>
        /// <param name="ClassName"></param>
        /// <returns></returns>
        public AbstractDeviceJunk GetDeviceJunk(string ClassName)
        {
            // Returns the first stored job whose ClassName matches. It returns null for an empty
            // name, an empty list or no match.
            AbstractDeviceJunk returnValue = null;
            if (string.IsNullOrEmpty(ClassName))
            {
                return null;
            }
            if (DeviceJunkList != null && DeviceJunkList.Count > 0)
            {
                returnValue = DeviceJunkList.Find((d) => d.ClassName == ClassName);
            }
            return returnValue;
        }

        /// <summary>
        /// 记录最后扫描时间
        /// </summary>
        private void RecordLastScanTime()
        {
            // WriteRecordToPlist returns the text to display. If it returns nothing, the local
            // date in day/month/year form is used instead, and the device panel is then updated on
            // the UI thread.
            if (_ipod == null)
            {
                return;
            }

            string messageText = ToolsHelpeView.WriteRecordToPlist(RecordType.LastScan, _ipod);
            if (string.IsNullOrEmpty(messageText))
            {
                messageText = DateTime.Now.ToString("dd/MM/yyyy");
            }
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.UpdatePanelTimeRecord(RecordType.LastScan, messageText);
            }));
        }

        /// <summary>
        /// 记录最后清理时间
        /// </summary>
        public void RecordLastCleanTime()
        {
            if (_ipod == null)
            {
                return;
            }
            // Same pattern as RecordLastScanTime, but it writes the last-clean record.
            string messageText = ToolsHelpeView.WriteRecordToPlist(RecordType.LastClean, _ipod);
            if (string.IsNullOrEmpty(messageText))
            {
                messageText = DateTime.Now.ToString("dd/MM/yyyy");
            }

            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.UpdatePanelTimeRecord(RecordType.LastClean, messageText);
            }));
        }

        /// <summary>
        /// 更新DevicePanel中的记录
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="resultTime"></param>
        public void UpdatePanelTimeRecord(RecordType recordType, string resultTime)
        {
            //更新设备面板资料
            WindowObjectManage wom = WindowObjectManage.CreateInstence();
            // Each link from the main view model to the device frame view model may be missing,
            // and then nothing is updated. Each case joins a resource prefix, a space and the time
            // text, then enables the matching field.
            MainWindowViewModel mwvm = wom.MainViewModelObject;
            if (mwvm != null && mwvm.DeviceVM != null && mwvm.DeviceVM.DataContext != null)
            {
                DeviceFrameViewModel device = mwvm.DeviceVM.DataContext as DeviceFrameViewModel;
                if (device != null)
                {
                    switch (recordType)
                    {
                        case RecordType.LastScan:
                            device.LastScan = LanguageResManager.GetResourceValue("text_id_13") + " " + resultTime;
                            device.IsLastScanEnabled = true;
                            break;
                        case RecordType.LastClean:
                            device.LastClean = LanguageResManager.GetResourceValue("text_id_14") + " " + resultTime;
                            device.IsLastCleanEnabled = true;
                            break;
                        case RecordType.LastBackup:
                            device.LastBackup = LanguageResManager.GetResourceValue("text_id_15") + " " + resultTime;
                            device.IsLastBackupEnabled = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 停止扫描或清理
        /// </summary>
        public void StopScanOrCleanMethod()
        {
            // IsStop must be set before the skip runs. That makes SkipScanItemMethod clear every
            // job rather than only the current item's.
            LogMessager.WriteInfo("Stop Scan Or Clean Method");
            IsStop = true;
            this.SkipScanItemMethod();
        }
        /// <summary>
        /// 跳过当前扫描项
        /// </summary>
        private void SkipScanItemMethod()
        {
            // The flag is raised before the job is told to skip, so when the job's completion
            // event arrives, the handler already treats the item as skipped.
            IsSkip = true;
            if (deviceJunk != null)
            {
                deviceJunk.SetScanSkip();
            }

            // Without jobs or a current item, only the flag and the job's skip call take effect.
            if (DeviceJunkList != null && DeviceJunkList.Count > 0 && _currscanitem != null)
            {
                if (IsStop)
                {
                    DeviceJunkList.Clear();
                    return;
                }
                
                LogMessager.WriteInfo("Skip :" + _currscanitem.ScanName);

                if (_currscanitem != null)
                {
                    // The item's clean figures are zeroed so nothing from it counts toward
                    // cleaning.
                    this._currscanitem.CleanFileCount = 0;
                    this._currscanitem.CleanFileSize = 0;
                    this._currscanitem.NoCleanSuspectCount = 0;
                    this._currscanitem.FileCountText = "0";
                }
                // Removing the job means StartCleanDevice will not find it for this item later.
                AbstractDeviceJunk removeObj = DeviceJunkList.Find((d) => d.ClassName == _currscanitem.ClassName);

                if (removeObj != null && !string.IsNullOrEmpty(removeObj.ClassName))
                {
                    DeviceJunkList.Remove(removeObj);
                }
            }
        }
        /// <summary>
        /// 返回设备列表
        /// </summary>
        public void BackToDeviceView()
        {

            LogMessager.WriteInfo("===================================Back To Device View===================================");

            //删除备份的临时文件
            if (_scanvm != null && _scanvm.DisposeResultObject != null)
            {
                // Temporary backup and restore files are deleted before the view changes.
                _scanvm.DisposeResultObject.DisposeBackupRestoreFiles();
            }

            SliderAnimation topSlider = SliderAnimation.CreateInstence();
            FrameSliderAnimation frameSlider = FrameSliderAnimation.CreateInstence();
            // The handler is attached before the animation starts, so its completion is always
            // seen, and it detaches itself when it runs. A stop without IsBackDevice goes to the
            // option content view, and every other case resets to the first view and slides to the
            // options view.
            frameSlider.AnimationCompleteEvent +=
                new FrameSliderAnimation.AnimationCompleteHandler(frameSlider_AnimationCompleteEvent);
            if (IsStop && !this.IsBackDevice)
            {
                frameSlider.ReturnOptionContentSet();
                frameSlider.StartSliderAnimation(frameSlider.FrameViewStruce.OptionsContentView);
            }
            else if (IsStop && this.IsBackDevice)
            {
                frameSlider.ReturnFirstView(false);
                topSlider.StartSliderBottomBorderAnimation();
                frameSlider.StartSliderAnimation(frameSlider.FrameViewStruce.OptionsView);
            }
            else
            {
                frameSlider.ReturnFirstView(false);
                topSlider.StartSliderBottomBorderAnimation();
                frameSlider.StartSliderAnimation(frameSlider.FrameViewStruce.OptionsView);
            }
        }

        /// <summary>
        /// 视图切换完成
        /// </summary>
        private void frameSlider_AnimationCompleteEvent()
        {
            // Runs once the slide ends: it clears progress, forgets the job and item, and restores
            // the device frame. It then detaches itself, forces a garbage collection and finally
            // clears the scan view's data.
            this.CleanViewCacheData();
            deviceJunk = null;
            _currscanitem = null;
            FrameSliderAnimation frameSlider = FrameSliderAnimation.CreateInstence();
            this.CleanDeviceFrameData(frameSlider);
            frameSlider.AnimationCompleteEvent -=
                new FrameSliderAnimation.AnimationCompleteHandler(frameSlider_AnimationCompleteEvent);
            GC.Collect();


            //清除扫描视图缓存数据
            if (_scanvm != null)
            {
                _scanvm.CleanViewData();
            }
        }

        /// <summary>
        /// 清除设备控件数据
        /// </summary>
        /// <param name="frameSlider"></param>
        private void CleanDeviceFrameData(FrameSliderAnimation frameSlider)
        {
            // A finished run resets the frame's button image, while a stopped run resets the
            // interior image for the current scan type. The device button and device count are
            // only offered again when the menu has more than one entry.
            if (frameSlider.FrameView != null)
            {
                DeviceFrameViewModel deviceVM = frameSlider.FrameView.DataContext as DeviceFrameViewModel;
                if (!IsStop)
                {
                    frameSlider.FrameView.SetButtonInteriorImage();
                }
                else
                {
                    if (_scanvm != null)
                    {
                        deviceVM.SetInteriorImage(_scanvm.ScanDataType, false);
                    }
                }

                if (deviceVM != null)
                {
                    deviceVM.DeviceBtnImg = "/Resources/Image/DeviceImage/device_button.png";
                    if (deviceVM.MenuCollection != null && deviceVM.MenuCollection.Count > 1)
                    {
                        deviceVM.DeviceNumVisibility = Visibility.Visible;
                        deviceVM.IsDeviceBtnEnabled = true;
                    }
                    deviceVM.ScanControlView = null;
                    deviceVM.IsOtherEnabled = true;
                }
            }

            WindowObjectManage wom = WindowObjectManage.CreateInstence();
            if (wom != null)
            {
                MainWindowViewModel mvm = wom.MainViewModelObject;
                if (mvm != null)
                {
                    // The home background is shown again because the progress view has been left.
                    mvm.HomeBgVisible = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 清理执行
        /// </summary>
        private void CleanCommandMethod()
        {
            LogMessager.WriteInfo("===================================PhoneClean - 3 Start Clean===================================");
            bool isValidVerify = false;
            // Any scan type other than Deep is checked against the Quick limit.
            if (_scanvm.ScanDataType != ScanType.Deep)
            {
                isValidVerify = true;
            }

            bool isLimit = false;
            ConfigDataManage cdm = ConfigDataManage.CreateInstence();
            if (isValidVerify)
            {
                // FunctionExecuteVerfiy returning true lets cleaning proceed, and false opens the
                // registration limit window instead.
                isLimit = cdm.FunctionExecuteVerfiy(FunctionType.Quick, VerifyType.Clean);
            }
            else
            {
                isLimit = cdm.FunctionExecuteVerfiy(FunctionType.Deep, VerifyType.Clean);
            }

            if (isLimit)
            {
                //验证没有达到上限
                if (_scanvm.ScanDataType == ScanType.Deep)
                {
                    //Deep扫描进入备份程序，先对相关文件进行验证
                    this.OpenVerifyWindow();
                }
                else
                {
                    //Quick扫描直接开始Clean				
                    this.StartCleanDevice();

                }

            }
            else
            {
                //验证达到上限
                if (_scanvm != null)
                {
                    ToolsHelpeView.OpenRegisterLimitWindow(_ipod, _scanvm.ScanDataType);
                }
            }
        }

        /// <summary>
        /// 开始清理设备
        /// </summary>
        private void StartCleanDevice()
        {
            // Switching to clean mode makes later count reports subtract from the displayed totals
            // instead of adding to them.
            this._progressType = ProgressType.CleanProgress;

            this.ScanTime = "00:00";
            _scanseconds = 0;

            // OpenTimeRecord creates and starts the timer, so only an existing timer needs a
            // separate Start. Together with the zeroed counter, the clean time counts from zero.
            if (this._timer == null)
            {
                OpenTimeRecord();
            }
            else
            {
                this._timer.Start();
            }

            // Leaves the complete layout and returns to the progress layout with an empty bar in
            // the default colour.
            this.CompleteVisibility = Visibility.Collapsed;
            this.ImageVisible = Visibility.Visible;
            this.ProgressVisibility = Visibility.Visible;
            this.TitleThickness = new Thickness(10, 0, 0, 0);

            this.ProgressVal = 0;
            this.PercentageVal = "0";
            this.ProgressColor = "#50bbe6";

            if (_scanvm != null)
            {
                // The totals are handed over and written to the plist before cleaning starts, so
                // they describe what is about to be removed. The backup info is read before
                // StartCleanPrepareMethod runs.
                _scanvm.CleanSize = this.ScanFileSize;
                _scanvm.CleanFileCount = this.FileCount;

                //清理前记录磁盘信息
                ToolsHelpeView.WriteRecordCleanInfoToPlist(_ipod, this.FileCount, this.ScanFileSize);

                //清理前开始判断备份文件
                ConfigureTool ct = ConfigureTool.CreateInstence();
                ct.ReadBackupInfoPlistContent();
                _scanvm.StartCleanPrepareMethod();
            }
        }

        /// <summary>
        /// 打开验证窗口
        /// </summary> 
        private void OpenVerifyWindow()
        {
            string messageText = LanguageResManager.GetResourceValue("text_id_42");
            // The loading window's LoadDataEvent starts the checks on a worker thread. ShowDialog
            // blocks here until CloseLoadingWindow closes it from the UI thread.
            LoadingWindow loadWin = new LoadingWindow(messageText);
            loadWin.LoadDataEvent += new LoadingWindow.LoadDataHanlder(loadingWindow_LoadDataEvent);
            WindowObjectManage wom = WindowObjectManage.CreateInstence();
            if (wom != null && wom.MainWindowObject != null)
            {
                loadWin.Owner = (System.Windows.Window)wom.MainWindowObject;
            }
            loadWin.ShowDialog();
        }

        /// <summary>
        /// 装载数据事件回调
        /// </summary>
        /// <param name="sender"></param>
        private void loadingWindow_LoadDataEvent(object sender)
        {
            // Runs the space check and the voicemail copy off the UI thread, so the loading window
            // stays responsive. All window work is sent back through the dispatcher.
            System.Threading.Thread thread = new System.Threading.Thread(delegate()
            {
                if(Application.Current == null)
                {
                    return;
                }

                // Enough space leads to the optional prompt and then cleaning. Otherwise a
                // RestoreWindow opens with zero clean size and count, and cleaning does not start.
                bool isExistsCachesSpace = VerifyDeviceCachesFree();

                if (isExistsCachesSpace)
                {
                    //获取语音缺失DB备份到应用程序目录
                    GetVoicemailDBToiMobieDirectory();
                    // The loading window is closed first, so the prompt and later windows are not
                    // stacked under it.
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            this.CloseLoadingWindow(sender);
                            this.VerifyOpenPromptWindow();
                            this.StartCleanDevice();
                        }));
                }
                else
                {
                    //获取语音缺失DB备份到应用程序目录
                    GetVoicemailDBToiMobieDirectory();

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.CloseLoadingWindow(sender);
                        WindowObjectManage wom = WindowObjectManage.CreateInstence();
                        // The restore view model is created for the same device and given zeroed
                        // figures before it becomes the window's DataContext.
                        RestoreWindow win = new RestoreWindow(true, false);
                        RestoreViewModel resvm = new RestoreViewModel(this._ipod);
                        resvm.CleanSize = 0;
                        resvm.CleanCount = 0;
                        win.DataContext = resvm;

                        if (wom.MainWindowObject != null)
                        {
                            win.Owner = (System.Windows.Window)wom.MainWindowObject;
                        }
                        win.ShowDialog();
                    }));
                }
            });
            thread.Start();
        }

        /// <summary>
        /// 关闭加载窗口
        /// </summary>
        /// <param name="sender"></param>
        private void CloseLoadingWindow(object sender)
        {
            // Only a LoadingWindow sender is closed, and any other sender is ignored.
            if (sender != null)
            {
                LoadingWindow win = sender as LoadingWindow;
                if (win != null)
                {
                    win.Close();
                }
            }
        }

        /// <summary>
        /// 验证Device是否有足够的空间容量
        /// </summary>
        /// <returns></returns>
        private bool VerifyDeviceCachesFree()
        {
            bool result = true;
            //验证容量之前，设置验证参数
            RestorePrelude restorePrelude = RestorePrelude.CreateInstence();
            // The shared RestorePrelude is configured with this device and the full scanned size
            // before ExecuteVerify runs. Only an Invalid result reports insufficient space, and
            // any other result counts as enough.
            restorePrelude.InitVerifyData(this._ipod, false);
            restorePrelude.TotalCleanSize = this.ScanFileSize;
            restorePrelude.ExecuteVerify();
            LogMessager.WriteInfo("Prelude Verify Result:" + restorePrelude.VerifyResult.ToString());

            if (restorePrelude.VerifyResult == VerifyResultEnum.Invalid)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 验证打开提示窗口
        /// </summary>
        private void VerifyOpenPromptWindow()
        {
            //打开备份前备份提示窗口,如果有提示则打开
            bool Restore = RestoreTools.IsOpenBeforeRestorePrompt();
            // The prompt window opens modally only when IsOpenBeforeRestorePrompt returns false.
            if (!Restore)
            {
                PromptWindow win = new PromptWindow();
                WindowObjectManage wom = WindowObjectManage.CreateInstence();
                if (wom != null && wom.MainWindowObject != null)
                {
                    win.Owner = wom.MainWindowObject as System.Windows.Window;
                }
                win.ShowDialog();
            }
        }

        //将语音邮件数据库复制到应用程序目录下的ErrorLog文件夹
        private void GetVoicemailDBToiMobieDirectory()
        {
            // Nothing is copied unless manifest data exists, the database file is present and the
            // roaming folder path is not empty. An existing copy is deleted first because
            // File.Copy without overwrite throws when the target exists, and any failure is only
            // logged.
            ConfigureTool cft = ConfigureTool.CreateInstence();
            PhoneCleanUI.DataAccess.ManifestMBDB.ManifestDataManage manifestData = cft.ManifestData;
            if (manifestData != null)
            {
                try
                {
                    string voicemailDBPath = manifestData.GetVoicemailDataBase();
                    if (!string.IsNullOrEmpty(voicemailDBPath) && File.Exists(voicemailDBPath))
                    {
                        string roamingCatalogue = ToolsHelpeView.GetRoamingCatalogue();
                        if (!string.IsNullOrEmpty(roamingCatalogue))
                        {
                            string errorLogDir = Path.Combine(roamingCatalogue, "ErrorLog");
                            if (!Directory.Exists(errorLogDir))
                            {
                                Directory.CreateDirectory(errorLogDir);
                            }
                            string voicemailDBFile = Path.Combine(errorLogDir, "voicemail.db");
                            if (File.Exists(voicemailDBFile))
                            {
                                File.Delete(voicemailDBFile);
                            }
                            File.Copy(voicemailDBPath, voicemailDBFile);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("Getting Voicemail DataBase Error.Exception:" + e.Message);
                }
            }
        }
    }
}
