/*
 * Drives the screen shown after a phone scan. It builds one category row for each scan mode, folds
 * the scanned junk items into those rows, and keeps each row's check state, size, count and
 * summary text in step with user clicks and the detail panel. It then runs the clean and, outside
 * quick mode, a backup restore. Cleaning starts on the UI thread in CleanDataMethod, which
 * collects the selected rows and starts a background chain. In that chain CleanDeviceCommon picks
 * a row, CleanDeviceJunkMethod starts one junk item, and each item's completion event advances
 * _cleanJunkIndex and _cleanIndex until the last row ends in CleanCompleteMethod (quick) or
 * RestoreCleanBackup (other modes). Quick mode measures rows by bytes and other modes by item
 * count, except Attachments rows, which stay size-based. Resource keys and ResultContentType are
 * stored next to the shown text so RefreshViewResource can rebuild every string after a language
 * switch.
 */
using GoogleTracing;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ToolsHelper;

#pragma warning disable 0109
namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// 扫描结果展示界面ViewModel
    /// </summary>
    public class ScanCompleteViewModel : ViewModelBase
    {
        #region 私有属性

        /// <summary>
        /// Plain backing fields for the cleaning-status properties below; their setters push values
        /// into the cleaning view model rather than raising change notifications here.
        /// </summary>
        private string _cleanningTips;
        private string _cleanningFileName;
        private string _cleanningFileTypeName;
        private double _cleanningProgress;

        /// <summary>
        /// View that owns the animations (StartCleanBtnAnimation, ExpandItemDetailAnimation,
        /// MoveScanSizePanel and others); it is set from outside, and every call through it in this
        /// class is guarded by a null check, so the view model still works with no view attached.
        /// </summary>
        public PhoneCleanView.View.Control.ScanCompleteControl ScanCompleteInstence;

        /// <summary>
        /// Device whose scan results are shown; CleanDataMethod returns at once when it is null,
        /// and the restore, record and start-over paths read its _iphone connector.
        /// </summary>
        private DeviceDataViewModel _deviceDataVM;
        /// <summary>
        /// Row whose detail panel is open; DetailControlVM_BackScanResultEvent uses its ClassName
        /// to find the row to update when the panel closes.
        /// </summary>
        private ScanItemClassModel _detailItemModel;

        /// <summary>
        /// Junk item being cleaned right now; CleanDeviceJunkMethod subscribes to its events and
        /// deviceJunk_CleanCompleteEvent unsubscribes them and reads its failure list.
        /// </summary>
        private PhoneCleanView.DataAccess.AbstractDeviceJunk _deviceJunk;
        /// <summary>
        /// Replaced in the constructor by the main window's ScanEnumType; nearly every branch that
        /// chooses between size-based and count-based display reads this value.
        /// </summary>
        private PhoneCleanView.Utilities.ScanEnum _scanType = ScanEnum.Quick;
        /// <summary>
        /// Running totals added only on the UI thread by deviceJunk_CaptureFileCountSizeEvent, one
        /// count per event rather than per file.
        /// </summary>
        private long _totalCleanSize;
        private int _totalCount;

        /// <summary>
        /// Tested by CleanDeviceCommon before it starts a row's junk items; while it is true a row
        /// gets its status text but no clean call.
        /// </summary>
        private bool isStopClean;
        /// <summary>
        /// Last value passed to DisplayScanResultMessage, kept so RefreshViewResource can rebuild
        /// the same stopped or completed message after a language change.
        /// </summary>
        private bool isStopScan;

        private Visibility _scanResultVisual;
        private Visibility _scanCompleteVisibility;
        private Visibility _scanMsgVisual;
        private Visibility _bottomBgVisual;
        private Visibility _scanCompleteMsgVisual;
        private Visibility _cleanButtonVisual;
        private Visibility _cleanItemPanelVisual;

        private PhoneCleanView.ViewModel.Control.Details.DetailControlViewModel _detailControlVM;
        private System.Windows.Controls.UserControl _detailControl;
        private System.Windows.Controls.UserControl _cleanCompleteControl;
        private System.Windows.Controls.UserControl _cleanningControl;

        private TextBlock _scanCompleteMsg;
        private TextBlock _scanCompleteMsgSkip;
        private System.Windows.Input.ICommand _cleanDataCommand;
        private System.Windows.Input.ICommand _StopCleanCommand;
        private System.Windows.Input.ICommand _startOverCommand;

        /// <summary>
        /// Serialises CleanDeviceJunkMethod, which subscribes events and starts a junk clean; a C#
        /// lock is re-entrant on the same thread, so a completion event raised inside
        /// CleanJunkFilesData that calls back into that method does not deadlock.
        /// </summary>
        private object syncCleanLock = new object();

        /// <summary>
        /// Row currently being cleaned, taken from _cleanScanClass at _cleanIndex.
        /// </summary>
        private ScanItemClassModel _cleanItemModel;
        /// <summary>
        /// Position inside _cleanItemModel.ChildDevicJunk; it moves forward on each junk completion
        /// and is reset to 0 when a row's last child finishes.
        /// </summary>
        private int _cleanJunkIndex;
        /// <summary>
        /// Position inside _cleanScanClass; CleanDataMethod sets it to 0, and it reaching
        /// _cleanScanClass.Count is the signal that the whole clean is done.
        /// </summary>
        private int _cleanIndex;

        /// <summary>
        /// Collects every CleanFailInfo reported by cleaned junk items; the list is passed to
        /// CleanCompleteViewModel when the completion view is built.
        /// </summary>
        private List<PhoneCleanView.Model.CleanFailInfo> _cleanFailList = new List<PhoneCleanView.Model.CleanFailInfo>();
        private ViewModelBase _restoreBackupVM;

        #endregion

        /// <summary>
        /// 扫描完成剩余的压缩文件，压缩的内容暂需提示用户
        /// </summary>
        public string CleanningTips
        {
            get
            {
                return _cleanningTips;
            }
            // No change notification here; CleanDataMethod copies the value into the cleaning view
            // model right after it creates it.
            set
            {
                _cleanningTips = value;
            }
        }

        /// <summary>
        /// 正在清除的文件文件名
        /// </summary>
        public string CleanningFileName
        {
            get
            {
                return _cleanningFileName;
            }
            set
            {
                // Only forwards when a cleaning control exists, which CleanDataMethod creates only
                // in quick mode; the value is written through Dispatcher.Invoke because the setter
                // is reached from the cleaning thread via deviceJunk_CaptureMessageEvent.
                if (CleanningControl != null && Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(

                        () =>
                        {
                            if (CleanningControl.DataContext is CleanControlViewModel)
                            {
                                CleanControlViewModel cleanVM = CleanningControl.DataContext as CleanControlViewModel;
                                if (cleanVM != null)
                                {
                                    cleanVM.CleanningFileName = value;
                                }
                            }
                        }));
                }
                // The local copy is stored whether or not a cleaning control was present to
                // forward to.
                _cleanningFileName = value;
            }
        }

        /// <summary>
        /// 正在清除的文件种类名称
        /// </summary>
        public string CleanningFileTypeName
        {
            get
            {
                return _cleanningFileTypeName;
            }
            set
            {
                // Same forwarding as CleanningFileName; CleanDeviceCommon sets this to the current
                // row's ClassName before cleaning that row.
                if (CleanningControl != null && Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(

                        () =>
                        {
                            if (CleanningControl.DataContext is CleanControlViewModel)
                            {
                                CleanControlViewModel cleanVM = CleanningControl.DataContext as CleanControlViewModel;
                                if (cleanVM != null)
                                {
                                    cleanVM.CleanningFileTypeName = value;
                                }
                            }
                        }));
                }
                _cleanningFileTypeName = value;
            }
        }

        /// <summary>
        /// 正在清除进度
        /// </summary>
        public double CleanningProgress
        {
            get
            {
                return _cleanningProgress;
            }
            set
            {
                if (CleanningControl != null && Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(

                        () =>
                        {
                            if (CleanningControl.DataContext is CleanControlViewModel)
                            {
                                CleanControlViewModel cleanVM = CleanningControl.DataContext as CleanControlViewModel;
                                if (cleanVM != null)
                                {
                                    // The progress value is scaled by 330 into a width, so a
                                    // progress of 0.5 becomes a width of 165 on the cleaning view
                                    // model.
                                    cleanVM.CleanningProgressWidth = value * 330;
                                }
                            }
                        }));
                }
                _cleanningProgress = value;
            }
        }

        /// <summary>
        /// 清除失败的文件
        /// </summary>
        public List<PhoneCleanView.Model.CleanFailInfo> CleanFailList
        {
            get
            {
                return _cleanFailList;
            }
            set
            {
                _cleanFailList = value;
            }
        }

        private String _scannedTitleKey = "";
        /// <summary>
        /// Resource key of the title currently shown; ScannedTitleText is always set from it, and
        /// RefreshViewResource looks the key up again after a language change.
        /// </summary>
        public String ScannedTitleKey
        {
            get
            {
                return this._scannedTitleKey;
            }

            set
            {
                this._scannedTitleKey = value;

            }
        }     

        #region 属性

        private String _scannedTitleText = "";

        /// <summary>
        /// 扫描完成标题
        /// </summary>
        public String ScannedTitleText
        {
            get
            {
                return this._scannedTitleText;
            }
            set
            {
                this._scannedTitleText = value;
                OnPropertyChanged("ScannedTitleText");
            }
        }


        private String _scanSizeText = "";

        /// <summary>
        /// 扫描完成文件大小
        /// </summary>
        public String ScanSizeText
        {
            get
            {
                return this._scanSizeText;
            }
            set
            {
                this._scanSizeText = value;
                OnPropertyChanged("ScanSizeText");
            }
        }

        private String _scanCountText = "";

        /// <summary>
        /// 扫描完成文件个数
        /// </summary>
        public String ScanCountText
        {
            get
            {
                return this._scanCountText;
            }
            set
            {
                this._scanCountText = value;
                OnPropertyChanged("ScanCountText");
            }
        }

        private String _cleanTitle = "";

        /// <summary>
        /// 清除标题
        /// </summary>
        public String CleanTitle
        {
            get
            {
                return this._cleanTitle;
            }
            set
            {
                this._cleanTitle = value;
                OnPropertyChanged("CleanTitle");
            }
        }

        private String _cleanMessage = "";

        /// <summary>
        /// 完成消息
        /// </summary>
        public String CleanMessage
        {
            get
            {
                return this._cleanMessage;
            }
            set
            {
                this._cleanMessage = value;
                OnPropertyChanged("CleanMessage");
            }
        }

        /// <summary>
        /// 总清除项视图可见性
        /// </summary>
        public Visibility ScanResultVisual
        {
            get
            {
                return this._scanResultVisual;
            }
            set
            {
                this._scanResultVisual = value;
                OnPropertyChanged("ScanResultVisual");
            }
        }

        private Visibility _itemDetailVisual = Visibility.Collapsed;

        /// <summary>
        /// 明细项视图界面可见性
        /// </summary>
        public Visibility ItemDetailVisual
        {
            get
            {
                return this._itemDetailVisual;
            }
            set
            {
                this._itemDetailVisual = value;
                OnPropertyChanged("ItemDetailVisual");
            }
        }

        private Visibility _cleanCompleteVisual = Visibility.Collapsed;

        /// <summary>
        /// 清除完成界面可见性
        /// </summary>
        public Visibility CleanCompleteVisual
        {
            get
            {
                return this._cleanCompleteVisual;
            }
            set
            {
                this._cleanCompleteVisual = value;
                OnPropertyChanged("CleanCompleteVisual");
            }
        }

        /// <summary>
        /// 清除完成界面可见性
        /// </summary>
        public Visibility ScanCompleteVisibility
        {
            get
            {
                return this._scanCompleteVisibility;
            }
            set
            {
                this._scanCompleteVisibility = value;
                OnPropertyChanged("ScanCompleteVisibility");
            }
        }

        private Visibility _restoreControlVisual = Visibility.Collapsed;

        /// <summary>
        /// 还原文件界面可见性
        /// </summary>
        public Visibility RestoreControlVisual
        {
            get
            {
                return this._restoreControlVisual;
            }
            set
            {
                this._restoreControlVisual = value;
                OnPropertyChanged("RestoreControlVisual");
            }
        }

        /// <summary>
        /// 扫描完成提示消息可见性
        /// </summary>
        public Visibility ScanMsgVisual
        {
            get
            {
                return this._scanMsgVisual;
            }
            set
            {
                this._scanMsgVisual = value;
                OnPropertyChanged("ScanMsgVisual");
            }
        }

        private Visibility _scanStopMsgVisual = Visibility.Collapsed;

        /// <summary>
        /// 扫描停止提示消息可见性
        /// </summary>
        public Visibility ScanStopMsgVisual
        {
            get
            {
                return this._scanStopMsgVisual;
            }
            set
            {
                this._scanStopMsgVisual = value;
                OnPropertyChanged("ScanStopMsgVisual");
            }
        }

        /// <summary>
        /// 底部背景可见性
        /// </summary>
        public Visibility BottomBgVisual
        {
            get
            {
                return this._bottomBgVisual;
            }
            set
            {
                this._bottomBgVisual = value;
                // Besides storing the value, mirrors it onto the main control's
                // MainBackgroundVisual through the ProgramCaches singleton, when the main window
                // and main control view models exist.
                PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
                if (caches.MainWindowVM != null && caches.MainWindowVM.MainControlVM != null)
                {
                    caches.MainWindowVM.MainControlVM.MainBackgroundVisual = this._bottomBgVisual;
                }
                OnPropertyChanged("BottomBgVisual");
            }
        }

        /// <summary>
        /// 扫描完成提示消息可见性
        /// </summary>
        public Visibility ScanCompleteMsgVisual
        {
            get
            {
                return this._scanCompleteMsgVisual;
            }
            set
            {
                this._scanCompleteMsgVisual = value;
                OnPropertyChanged("ScanCompleteMsgVisual");
            }
        }

        private Visibility _cleanMsgVisual = Visibility.Collapsed;

        /// <summary>
        /// 清除中文字提示可见性
        /// </summary>
        public Visibility CleanMsgVisual
        {
            get
            {
                return this._cleanMsgVisual;
            }
            set
            {
                this._cleanMsgVisual = value;
                OnPropertyChanged("CleanMsgVisual");
            }
        }

        private Visibility _deepFileCountVisual = Visibility.Collapsed;

        /// <summary>
        /// 附件扫描结果可见性
        /// </summary>
        public Visibility DeepFileCountVisual
        {
            get
            {
                return this._deepFileCountVisual;
            }
            set
            {
                this._deepFileCountVisual = value;
                OnPropertyChanged("DeepFileCountVisual");
            }
        }

        private Visibility _deepAndVisual = Visibility.Collapsed;

        /// <summary>
        /// And关键字(And)可见性
        /// </summary>
        public Visibility DeepAndVisual
        {
            get
            {
                return this._deepAndVisual;
            }
            set
            {
                this._deepAndVisual = value;
                OnPropertyChanged("DeepAndVisual");
            }
        }

        /// <summary>
        /// 清除按钮可见性
        /// </summary>
        public Visibility CleanButtonVisual
        {
            get
            {
                return this._cleanButtonVisual;
            }
            set
            {
                this._cleanButtonVisual = value;
                OnPropertyChanged("CleanButtonVisual");
            }
        }

        private Visibility _startOverBtnVisual = Visibility.Collapsed;

        /// <summary>
        /// 重新扫描按钮可见性
        /// </summary>
        public Visibility StartOverBtnVisual
        {
            get
            {
                return this._startOverBtnVisual;
            }
            set
            {
                this._startOverBtnVisual = value;
                OnPropertyChanged("StartOverBtnVisual");
            }
        }

        private Visibility _stopCleanButtonVisual = Visibility.Collapsed;
        /// <summary>
        /// 正在清除停止按钮可见性
        /// </summary>
        public Visibility StopCleanButtonVisual
        {
            get
            {
                return this._stopCleanButtonVisual;
            }
            set
            {
                this._stopCleanButtonVisual = value;
                OnPropertyChanged("StopCleanButtonVisual");
            }
        }

        /// <summary>
        /// 清除列表项面板可见性
        /// </summary>
        public Visibility CleanItemPanelVisual
        {
            get
            {
                return this._cleanItemPanelVisual;
            }
            set
            {
                this._cleanItemPanelVisual = value;
                OnPropertyChanged("CleanItemPanelVisual");
            }
        }

        #endregion

        /// <summary>
        /// 详细ViewModel
        /// </summary>
        public PhoneCleanView.ViewModel.Control.Details.DetailControlViewModel DetailControlVM
        {
            get
            {
                return this._detailControlVM;
            }
            set
            {
                this._detailControlVM = value;
                OnPropertyChanged("DetailControlVM");
            }
        }

        /// <summary>
        /// 详细界面
        /// </summary>
        public System.Windows.Controls.UserControl DetailControl
        {
            get
            {
                return this._detailControl;
            }
            set
            {
                this._detailControl = value;
                OnPropertyChanged("DetailControl");
            }
        }

        /// <summary>
        /// 清除结束的UI界面
        /// </summary>
        public System.Windows.Controls.UserControl CleanCompleteControl
        {
            get
            {
                return this._cleanCompleteControl;
            }
            set
            {
                this._cleanCompleteControl = value;
                // Assigning a non-null completion control also collapses ScanCompleteVisibility,
                // so the scan-complete area hides as soon as the completion view is set.
                if (CleanCompleteControl != null)
                {
                    ScanCompleteVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged("CleanCompleteControl");
            }
        }

        /// <summary>
        /// 清除中界面
        /// </summary>
        public System.Windows.Controls.UserControl CleanningControl
        {
            get
            {
                return this._cleanningControl;
            }
            set
            {
                this._cleanningControl = value;
                OnPropertyChanged("CleanningControl");
            }
        }

        private bool _cleanIsEnabled = true;

        /// <summary>
        /// 清除是否可用
        /// </summary>
        public bool CleanIsEnabled
        {
            get
            {
                return this._cleanIsEnabled;
            }
            set
            {
                this._cleanIsEnabled = value;
                OnPropertyChanged("CleanIsEnabled");
            }
        }

        /// <summary>
        /// 扫描完成的提示消息
        /// </summary>
        public TextBlock ScanCompleteMsg
        {
            get
            {
                return this._scanCompleteMsg;
            }
            set
            {
                this._scanCompleteMsg = value;
                OnPropertyChanged("ScanCompleteMsg");
            }
        }

        /// <summary>
        /// 中断扫描要跳过的消息
        /// </summary>
        public TextBlock ScanCompleteMsgSkip
        {
            get
            {
                return this._scanCompleteMsgSkip;
            }
            set
            {
                this._scanCompleteMsgSkip = value;
                OnPropertyChanged("ScanCompleteMsgSkip");
            }
        }

        private ObservableCollection<ScanItemClassModel> _scanClassCollection = new ObservableCollection<ScanItemClassModel>();

        /// <summary>
        /// 扫描内容Model
        /// </summary>
        public ObservableCollection<ScanItemClassModel> ScanClassCollection
        {
            get
            {
                return _scanClassCollection;
            }
            set
            {
                _scanClassCollection = value;
                OnPropertyChanged("ScanClassCollection");
            }
        }

        /// <summary>
        /// 清除数据command
        /// </summary>
        public System.Windows.Input.ICommand CleanDataCommand
        {
            get
            {
                // Each read builds a new RelayCommand that calls CleanDataMethod.
                return new RelayCommand(param => CleanDataMethod());
            }
            set
            {
                _cleanDataCommand = value;
                OnPropertyChanged("CleanDataCommand");
            }
        }

        /// <summary>
        /// 停止清除command
        /// </summary>
        public System.Windows.Input.ICommand StopCleanCommand
        {
            get
            {
                // Each read builds a new RelayCommand that calls StopCleanMethod, which asks every
                // junk item in the rows being cleaned to skip.
                return new RelayCommand(param => StopCleanMethod());
            }
            set
            {
                _StopCleanCommand = value;
                OnPropertyChanged("StopCleanCommand");
            }
        }

        /// <summary>
        /// 重新开始按钮命令
        /// </summary>
        public System.Windows.Input.ICommand StartOverCommand
        {
            get
            {
                // Each read builds a new RelayCommand that returns the application to its home
                // view through StartOverCommandMethod.
                return new RelayCommand(param => StartOverCommandMethod());
            }
            set
            {
                _startOverCommand = value;
                OnPropertyChanged("StartOverCommand");
            }
        }

        private String _imagePathSource = "/Resources/Image/ScanItem/";
        /// <summary>
        /// Category after whose last junk item the photo database is restored to the device; it
        /// starts as PhotoJunks and is switched to LargeOldFiles in CleanDeviceCommon when a
        /// LargeOldFiles row with a non-zero CleanSize is being cleaned.
        /// </summary>
        private PhoneCleanView.Utilities.ScanFatherEnum _restorePhotoEnum = PhoneCleanView.Utilities.ScanFatherEnum.PhotoJunks;

        /// <summary>
        /// Rows chosen for the current clean, in ScanClassCollection order; filled by
        /// CleanDataMethod and walked by the clean chain.
        /// </summary>
        private List<ScanItemClassModel> _cleanScanClass = new List<ScanItemClassModel>();
        /// <summary>
        /// 还原的ViewModel对象
        /// </summary>
        public ViewModelBase RestoreBackupVM
        {
            get
            {
                return _restoreBackupVM;
            }
            set
            {
                _restoreBackupVM = value;
                OnPropertyChanged("RestoreBackupVM");
            }
        }

        #region 构造函数
        /// <summary>
        /// Leaves the row collection empty and no device set, so CleanDataMethod returns at its
        /// first guard.
        /// </summary>
        public ScanCompleteViewModel()
        {
        }

        /// <summary>
        /// 详细项界面构造函数
        /// </summary>
        public ScanCompleteViewModel(DeviceDataViewModel deviceDataVM)
        {
            // The device must be stored before CreateScanItemClass, because the quick-mode branch
            // reads its IsSandbox flag.
            this._deviceDataVM = deviceDataVM;
            MainWindowViewModel mainVM = PhoneCleanView.Utilities.ProgramCaches.CreateInstence().MainWindowVM;
            // Reads the scan mode from the ProgramCaches singleton; this assumes MainWindowVM is
            // already set there.
            this._scanType = mainVM.ScanEnumType;

            // Builds the rows before SetItemPanelWidth runs, because the width depends on how many
            // rows exist.
            this.CreateScanItemClass(this._scanType);
            this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
            this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
            this.DeepFileCountVisual = System.Windows.Visibility.Collapsed;
            this.BottomBgVisual = Visibility.Visible;
            // With four quick-mode rows the width is 200; sandbox quick mode and every other mode
            // produce three rows and get 220.
            SetItemPanelWidth();
        }
        #endregion


        /// <summary>
        /// Turns a resource message containing the marker text "XXXX" into a centred, wrapping
        /// TextBlock with a start-over button inserted where the marker stands, and stores it as
        /// the stopped or the completed message.
        /// </summary>
        private void CreateScanCompleteMsg(string ResouceKey, bool isStop)
        {
            string tipsMessge = PhoneCleanView.Utilities.LangResManager.GetResourceValue(ResouceKey);
            // Nothing is built without a running application or when the resource lookup returns
            // an empty string; the previous message then stays in place.
            if (Application.Current == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(tipsMessge))
            {
                return;
            }
            // The TextBlock and its inlines are WPF elements, so they are created synchronously on
            // the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(

                    () =>
                    {
                        TextBlock txtBlock = new TextBlock();
                        txtBlock.MaxWidth = 800;
                        txtBlock.TextAlignment = TextAlignment.Center;
                        txtBlock.TextWrapping = TextWrapping.Wrap;
                        // Marker at the start: the button comes first and the text follows;
                        // Replace removes every marker, so a message "XXXX again" gives the button
                        // then the run " again".
                        if (tipsMessge.StartsWith("XXXX"))
                        {
                            System.Windows.Controls.Border btnBorder = new System.Windows.Controls.Border();
                            btnBorder.Margin = new Thickness(0, 0, 0, -3);
                            PhoneCleanView.Controls.FontBtnControl btn = CreateStartOverBtn();

                            btnBorder.Child = btn;
                            Run startRun = new Run();
                            startRun.Foreground = new SolidColorBrush(Color.FromRgb((byte)115, (byte)115, (byte)115));
                            startRun.Text = tipsMessge.Replace("XXXX", "");
                            txtBlock.Inlines.Add(btnBorder);
                            txtBlock.Inlines.Add(startRun);
                        }
                        else if (tipsMessge.EndsWith("XXXX"))
                        {
                            // Marker at the end: the text comes first and the button follows it.
                            Run startRun = new Run();
                            startRun.Foreground = new SolidColorBrush(Color.FromRgb((byte)115, (byte)115, (byte)115));
                            startRun.Text = tipsMessge.Replace("XXXX", "");

                            System.Windows.Controls.Border btnBorder = new System.Windows.Controls.Border();
                            btnBorder.Margin = new Thickness(0, 0, 0, -3);
                            PhoneCleanView.Controls.FontBtnControl btn = CreateStartOverBtn();
                            btnBorder.Child = btn;
                            txtBlock.Inlines.Add(startRun);
                            txtBlock.Inlines.Add(btnBorder);
                        }
                        else
                        {
                            // Marker inside the text: the split gives the parts before and after
                            // it, so "Click XXXX to rescan" gives the run "Click ", the button,
                            // then the run " to rescan"; any parts after a second marker are
                            // dropped.
                            string[] tipsContents = tipsMessge.Split(new string[] { "XXXX" }, StringSplitOptions.None);

                            Run startRun = new Run();
                            startRun.Foreground = new SolidColorBrush(Color.FromRgb((byte)115, (byte)115, (byte)115));
                            startRun.Text = tipsContents[0];

                            System.Windows.Controls.Border btnBorder = new System.Windows.Controls.Border();
                            btnBorder.Margin = new Thickness(0, 0, 0, -3);
                            PhoneCleanView.Controls.FontBtnControl btn = CreateStartOverBtn();
                            btnBorder.Child = btn;

                            Run btnRun = new Run();
                            btnRun.Foreground = new SolidColorBrush(Color.FromRgb((byte)115, (byte)115, (byte)115));
                            btnRun.Text = tipsContents[1];

                            txtBlock.Inlines.Add(startRun);
                            txtBlock.Inlines.Add(btnBorder);
                            txtBlock.Inlines.Add(btnRun);
                        }

                        // A stopped scan fills ScanCompleteMsgSkip and a finished scan fills
                        // ScanCompleteMsg, so each kind of message keeps its own element.
                        if (isStop)
                        {
                            this.ScanCompleteMsgSkip = txtBlock;
                        }
                        else
                        {
                            this.ScanCompleteMsg = txtBlock;
                        }
                    }));
        }

        /// <summary>
        /// Creates the inline start-over button used inside the scan message; its command calls
        /// StartOverCommandMethod.
        /// </summary>
        private PhoneCleanView.Controls.FontBtnControl CreateStartOverBtn()
        {
            PhoneCleanView.Controls.FontBtnControl startOverBtn = new PhoneCleanView.Controls.FontBtnControl();
            object resource = Application.Current.TryFindResource("StartOverStyle");
            if (resource != null && resource is Style)
            {
                // A local Foreground value would win over the style's setter, so the local value
                // is cleared before the found style is applied.
                startOverBtn.Foreground = null;
                startOverBtn.Style = (Style)resource;
            }
            startOverBtn.VerticalAlignment = VerticalAlignment.Bottom;
            startOverBtn.Command = new RelayCommand(parms => StartOverCommandMethod());
            return startOverBtn;
        }

        /// <summary>
        /// 创建扫描项内容
        /// </summary>
        private void CreateScanItemClass(PhoneCleanView.Utilities.ScanEnum scanEnum)
        {
            // Builds the category rows for the chosen scan mode; each row stores its resource keys
            // so RefreshViewResource can re-read the names later.
            switch (scanEnum)
            {
                case PhoneCleanView.Utilities.ScanEnum.Quick:

                    // The AppJunk row is added only when the device is not a sandbox, so sandbox
                    // quick scans have three rows instead of four.
                    if (!this._deviceDataVM.IsSandbox)
                    { 
                        ScanItemClassModel appJunk = new ScanItemClassModel
                        {
                            StyleName = "AppJunkStyle",
                            ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanComplete1"),
                            DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanComplete2"),
                            ResourceKeyName = "IMB_Quick_Clean_Connect_Title_1",
                            ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_1"),
                            ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.AppJunk,
                        };
                        // Each command captures its own row, so a click on a row's checkbox or
                        // review button acts on that row only.
                        appJunk.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(appJunk));
                        appJunk.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(appJunk));

                        this.ScanClassCollection.Add(appJunk);                    
                    }

                    ScanItemClassModel userCaches = new ScanItemClassModel
                    {
                        StyleName = "UserCachesStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_UserComplete1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_UserComplete2"),
                        ResourceKeyName = "IMB_Quick_Clean_Connect_Title_2",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_2"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.UserCaches,
                    };

                    userCaches.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(userCaches));
                    userCaches.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(userCaches));

                    this.ScanClassCollection.Add(userCaches);

                    ScanItemClassModel photoJunk = new ScanItemClassModel
                    {
                        StyleName = "PhotoCleanStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_PhotoComplete1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_PhotoComplete2"),
                        ResourceKeyName = "IMB_Quick_Clean_Connect_Title_3",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_3"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.PhotoJunks,
                    };
                    photoJunk.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(photoJunk));
                    photoJunk.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(photoJunk));

                    this.ScanClassCollection.Add(photoJunk);

                    ScanItemClassModel LargeVideo = new ScanItemClassModel
                    {
                        StyleName = "LargeVideoStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_LargeComplete1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_LargeComplete2"),
                        ResourceKeyName = "IMB_Quick_Clean_Connect_Title_4",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_4"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.LargeOldFiles,
                    };

                    LargeVideo.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(LargeVideo));
                    LargeVideo.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(LargeVideo));
                    // The last row of each mode gets a zero ItemThickness, which gives it a
                    // different edge than the rows before it.
                    LargeVideo.ItemThickness = new Thickness(0);
                    this.ScanClassCollection.Add(LargeVideo);

                    break;
                case PhoneCleanView.Utilities.ScanEnum.Internet:

                    ScanItemClassModel safariJunks = new ScanItemClassModel
                    {
                        StyleName = "SafariJunksStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_CleanSafari_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_CleanSafari_2"),
                        ResourceKeyName = "IMB_Internet_Connect_Title_1",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Internet_Connect_Title_1"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.SafariJunks,
                    };

                    safariJunks.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(safariJunks));
                    safariJunks.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(safariJunks));

                    this.ScanClassCollection.Add(safariJunks);

                    ScanItemClassModel browsingHistories = new ScanItemClassModel
                    {
                        StyleName = "BrowsingHistoriesStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanHistory_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanHistory_2"),
                        ResourceKeyName = "IMB_Internet_Connect_Title_2",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Internet_Connect_Title_2"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.BrowsingHistories,
                    };

                    browsingHistories.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(browsingHistories));
                    browsingHistories.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(browsingHistories));

                    this.ScanClassCollection.Add(browsingHistories);

                    ScanItemClassModel webmailCaches = new ScanItemClassModel
                    {
                        StyleName = "WebmailCachesStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanWebMail_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanWebMail_2"),
                        ResourceKeyName = "IMB_Internet_Connect_Title_3",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Internet_Connect_Title_3"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.WebmailCaches,
                    };

                    webmailCaches.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(webmailCaches));
                    webmailCaches.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(webmailCaches));
                    webmailCaches.ItemThickness = new Thickness(0);
                    this.ScanClassCollection.Add(webmailCaches);

                    break;
                case PhoneCleanView.Utilities.ScanEnum.Privacy:

                    ScanItemClassModel personalInfo = new ScanItemClassModel
                    {
                        StyleName = "PersonalInfoStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanPersonalInfo_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanPersonalInfo_2"),
                        ResourceKeyName = "IMB_Privacy_Connect_Title_1_1",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_1_1"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.PersonalInfo,
                    };

                    personalInfo.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(personalInfo));
                    personalInfo.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(personalInfo));

                    this.ScanClassCollection.Add(personalInfo);

                    ScanItemClassModel attachments = new ScanItemClassModel
                    {
                        StyleName = "AttachmentsStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanAttachment_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanAttachment_2"),
                        ResourceKeyName = "IMB_Privacy_Connect_Title_2_1",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_2_1"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.Attachments,
                    };

                    attachments.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(attachments));
                    attachments.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(attachments));

                    this.ScanClassCollection.Add(attachments);

                    ScanItemClassModel safeDeletion = new ScanItemClassModel
                    {
                        StyleName = "SafeDeletionStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanSafeDeletion_1"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanSafeDeletion_2"),
                        ResourceKeyName = "IMB_Privacy_Connect_Title_3_1",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_3_1"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.SafeDeletion,
                    };

                    safeDeletion.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(safeDeletion));
                    safeDeletion.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(safeDeletion));
                    safeDeletion.ItemThickness = new Thickness(0);
                    this.ScanClassCollection.Add(safeDeletion);

                    break;
                case PhoneCleanView.Utilities.ScanEnum.System:

                    ScanItemClassModel activeApps = new ScanItemClassModel
                    {
                        StyleName = "ActiveAppsStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanActiveApp_2"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanActiveApp_3"),
                        ResourceKeyName = "scan_runningappjunk",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("scan_runningappjunk"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.ActiveApps,
                    };

                    activeApps.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(activeApps));
                    activeApps.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(activeApps));

                    this.ScanClassCollection.Add(activeApps);

                    ScanItemClassModel notifications = new ScanItemClassModel
                    {
                        StyleName = "NotificationsStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanIOSNotifation_2"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanIOSNotifation_3"),
                        ResourceKeyName = "scan_iosnotificationjunk",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("scan_iosnotificationjunk"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.Notifications,
                    };

                    notifications.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(notifications));
                    notifications.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(notifications));

                    this.ScanClassCollection.Add(notifications);

                    ScanItemClassModel appLeftovers = new ScanItemClassModel
                    {
                        StyleName = "AppLeftoversStyle",
                        ImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanAppLeftovers_2"),
                        DisabledImagePath = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_ScanAppLeftovers_3"),
                        ResourceKeyName = "scan_appremainfilesjunk",
                        ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue("scan_appremainfilesjunk"),
                        ScanFather = PhoneCleanView.Utilities.ScanFatherEnum.AppLeftovers,
                    };
                    appLeftovers.ClickCheckBoxCommand = new RelayCommand(param => ClickCheckBoxMethod(appLeftovers));
                    appLeftovers.ReviewDetailCommand = new RelayCommand(param => ReviewDetailCommandMethod(appLeftovers));
                    appLeftovers.ItemThickness = new Thickness(0);
                    this.ScanClassCollection.Add(appLeftovers);

                    break;
                // Any other mode leaves the collection empty, so CleanDataMethod returns at its
                // empty-collection guard.
                default:
                    break;
            }
        }

        /// <summary>
        /// 调整清除项面板的宽度
        /// </summary>
        private void SetItemPanelWidth()
        {
            // More than three rows get the narrower width of 200; three or fewer get 220.
            double width = 0;
            if (this.ScanClassCollection.Count > 3)
            {
                width = 200;
            }
            else
            {
                width = 220;
            }
            foreach (var item in this.ScanClassCollection)
            {
                item.ItemPanelWidth = width;
            }
        }

        /// <summary>
        /// 将扫描到的设备垃圾项加入对应的清除分类
        /// </summary>
        /// <param name="scanItemModel">扫描项</param>
        /// <param name="deviceJunk">设备垃圾项</param>
        public void AddDeviceJunkToList(PhoneCleanView.DataAccess.ScanItemModel scanItemModel, PhoneCleanView.DataAccess.AbstractDeviceJunk deviceJunk)
        {
            // Adds one scanned junk item to the first row whose ScanFather equals the scan item's
            // ScanFatherClass; when no row matches, the junk is only logged and then dropped.
            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Add DeviceJunk {0},junkfather:{1},junksize:{2}", scanItemModel.ClassName, scanItemModel.ScanFatherClass, deviceJunk.FileSize));
            IEnumerable<ScanItemClassModel> itemModel = ScanClassCollection.Where(s => s.ScanFather == scanItemModel.ScanFatherClass);

            if (itemModel != null && itemModel.Count() > 0)
            {
                ScanItemClassModel scan = itemModel.First();
                // FileSize and FileCount always grow, whatever the check state, so they record
                // everything found; CleanSize and ItemCount record only what is selected.
                scan.FileSize += deviceJunk.FileSize;
                scan.FileCount += deviceJunk.FileCount;
                // Example: a checked junk of 100 bytes and 3 files plus an unchecked one of 50
                // bytes and 2 files give FileSize 150, FileCount 5, CleanSize 100 and ItemCount 3.
                if (deviceJunk.IsChecked == true)
                {
                    scan.ItemCount += deviceJunk.FileCount;
                    scan.CleanSize += deviceJunk.FileSize;
                }
                else if (deviceJunk.IsChecked == null)
                {
                    scan.ItemCount += 0;
                    // A partly selected junk (IsChecked null) adds its own CleanFileSize but no
                    // items to the count.
                    scan.CleanSize += deviceJunk.CleanFileSize;
                }
                else
                {
                    scan.ItemCount += 0;
                    scan.CleanSize += 0;
                }
                // The junk is kept as a child of the row so that selection counts, PRO checks and
                // the clean chain can reach it later.
                scan.ChildDevicJunk.Add(deviceJunk);
            }
        }

        /// <summary>
        /// 扫描完成之后更新清除项目的CheckBox状态
        /// </summary>
        public void UpdateScanItemCheckedStatus()
        {
            // Derives each row's tri-state check from its children, counting only children that
            // actually hold files.
            foreach (var scanItem in this.ScanClassCollection)
            {
                if (scanItem.ChildDevicJunk != null && scanItem.ChildDevicJunk.Count > 0)
                {
                    // A child counts as selected when it is checked or partly checked; for example
                    // 2 selected out of 3 non-empty children makes the row null (partial), 3 of 3
                    // makes it true, and 0 makes it false.
                    int selectedCount = scanItem.ChildDevicJunk.Count(c => ((c.IsChecked == true || c.IsChecked == null) && c.FileCount > 0));
                    int junkCount = scanItem.ChildDevicJunk.Count(c => c.FileCount > 0);
                    if (junkCount != 0 && selectedCount == junkCount)
                    {
                        scanItem.IsCheck = true;
                    }
                    else if (selectedCount > 0 && selectedCount < junkCount)
                    {
                        scanItem.IsCheck = null;
                    }
                    else
                    {
                        scanItem.IsCheck = false;
                    }
                }
                else
                {
                    // A row with no children at all is unchecked and its checkbox is disabled, so
                    // the user cannot select it.
                    scanItem.IsCheck = false;
                    scanItem.CbIsEnabled = false;
                }
            }
        }

        #region 清除数据

        /// <summary>
        /// Starts a clean on the UI thread: it checks preconditions, filters the selection,
        /// switches the visuals and hands the rest to a background thread.
        /// </summary>
        private void CleanDataMethod()
        {
            if (this._deviceDataVM == null)
            {
                return;
            }

            if (Application.Current == null)
            {
                return;
            }

            if (this.ScanClassCollection == null || this.ScanClassCollection.Count == 0)
            {
                return;
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("Excute " + _scanType.ToString() + "clean");

            bool doCleanNow = true;

            // Non-quick modes go through a free-space check and the restore preconditions first;
            // quick mode skips straight to cleaning.
            if (_scanType != ScanEnum.Quick)
            {
                if (!VerifyDeviceCachesFree())
                {
                    // The prompt has only an Ok button; the clean stops here only when
                    // OpenConfirmWindow returns true, otherwise the method goes on to the restore
                    // checks.
                    if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("error_text_36"), ButtonType.Ok, false))
                    {
                        return;
                    }
                }
                // 0 means both checks passed, -1 means the user chose to continue past a warning,
                // and -2 means the user cancelled.
                int result = VerifyRestoreExcute();
                if (result != 0)
                {
                    if (result == -1)
                    {
                        // On -1 the whole method runs again from the top, repeating the guards and
                        // checks; doCleanNow = false keeps this outer call from setting up a
                        // second clean once the inner call returns.
                        CleanDataMethod();
                        doCleanNow = false;
                    }
                    else if (result == -2)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("click cancel .");
                        return;
                    }
                }
            }

            // Sends one analytics start event for the scan mode before any UI changes.
            if (doCleanNow)
            {
                switch (_scanType)
                {
                    case ScanEnum.Quick:
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.QuickClean, "Quick Clean Clean Start", "0");
                        break;
                    case ScanEnum.Internet:
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.InternetClean, "Internet Clean Clean Start", "0");
                        break;
                    case ScanEnum.System:
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SystemClean, "System Clean Clean Start", "0");
                        break;
                    case ScanEnum.Privacy:
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PrivacyClean, "Privacy Clean Clean Start", "0");
                        break;
                    default:
                        break;
                }
                this.BottomBgVisual = Visibility.Collapsed;
                this.CleanningTips = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Cleaning_Title"), _deviceDataVM.DeviceName);
                // Only quick mode gets a separate cleaning control; its view model's stop event is
                // routed to StopCleanMethod, and the setters of CleanningFileName,
                // CleanningFileTypeName and CleanningProgress forward into it.
                if (this._scanType == ScanEnum.Quick)
                {
                    this.CleanningControl = new PhoneCleanView.View.Control.CleanControl();
                    CleanControlViewModel cleanningVM = new CleanControlViewModel();
                    cleanningVM.StopCleanEvent += new CleanControlViewModel.StopCleanHandle(_viewModel_StopCleanEvent);
                    this.CleanningControl.DataContext = cleanningVM;

                    cleanningVM.CleanningTips = CleanningTips;
                }

                // Cleared so a repeated clean never carries rows over from an earlier run.
                this._cleanScanClass.Clear();
                //未注册版本不清除付费项目，直接取消其选中状态
                ToolsHelper.RegisterInfo.SoftwareInfo softInfo = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
                PhoneCleanView.Utilities.CleanPROConfig cleanPROConfig = PhoneCleanView.Utilities.CleanPROConfig.CreateInstence();
                foreach (ScanItemClassModel itemClass in this.ScanClassCollection)
                {
                    // For an unregistered copy, every selected child whose type name
                    // CleanPROConfig marks as PRO is unchecked through
                    // ChangeFilesCheckStatus(false) before any rows are chosen.
                    if (!softInfo.IsRegister)
                    {
                        List<PhoneCleanView.DataAccess.AbstractDeviceJunk> selectedChildItems = itemClass.ChildDevicJunk.FindAll(c => (c.IsChecked == true || c.IsChecked == null) && c.FileCount > 0);
                        if (selectedChildItems != null && selectedChildItems.Count > 0)
                        { 
                            for (int ii = 0; ii < selectedChildItems.Count; ii++)
                            {
                                PhoneCleanView.DataAccess.AbstractDeviceJunk imDevJunk = selectedChildItems[ii];
                                string itemType = imDevJunk.GetType().Name;
                                if (cleanPROConfig.CheckCleanItemIsPRO(itemType))
                                {
                                    imDevJunk.ChangeFilesCheckStatus(false);
                                }
                            }
                        }
                    }

                    // Example: a row with FileCount 12 that is checked or partial joins the clean;
                    // with FileCount 12 and unchecked its checkbox and review button are hidden; a
                    // row with FileCount 0 and IsCheck true matches neither branch and is left as
                    // it is.
                    if (itemClass.FileCount > 0 && (itemClass.IsCheck == null || itemClass.IsCheck == true))
                    {
                        _cleanScanClass.Add(itemClass);
                    }
                    else if (itemClass.IsCheck == null || itemClass.IsCheck == false)
                    {
                        // Rows that will not be cleaned lose their checkbox and review button so
                        // they cannot be changed while the clean runs.
                        itemClass.CheckboxVisual = Visibility.Collapsed;
                        itemClass.ReviewBtnVisual = Visibility.Collapsed;
                    }
                }

                // The clean chain starts at the first chosen row; _cleanJunkIndex is not reset
                // here and relies on the previous run having returned it to 0.
                this._cleanIndex = 0;

                this.BottomBgVisual = Visibility.Collapsed;
                this.ScanMsgVisual = Visibility.Collapsed;
                this.ScanCompleteMsgVisual = Visibility.Collapsed;
                this.ScanStopMsgVisual = Visibility.Collapsed;
                this.CleanButtonVisual = Visibility.Collapsed;
                // Quick mode hides the row panel and shows the separate cleaning control; other
                // modes keep the rows visible so each row can show its own progress.
                if (_scanType == ScanEnum.Quick)
                {
                    this.StopCleanButtonVisual = Visibility.Visible;
                    this.CleanMsgVisual = Visibility.Visible;
                    this.CleanItemPanelVisual = Visibility.Collapsed;
                    this.ScanResultVisual = Visibility.Collapsed;
                }
                else
                {
                    this.StopCleanButtonVisual = Visibility.Visible;
                    this.CleanMsgVisual = Visibility.Visible;
                    this.CleanItemPanelVisual = Visibility.Visible;
                    this.ScanResultVisual = Visibility.Visible;
                }
                this.CleanMessage = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Cleaning_Title"), _deviceDataVM.DeviceName);
                // IsCleaning makes ReviewDetailCommandMethod ignore clicks on these rows, and
                // their checkbox elements and review button are hidden.
                foreach (var sClass in _cleanScanClass)
                {
                    sClass.IsCleaning = true;
                    sClass.CheckboxVisual = Visibility.Collapsed;
                    sClass.CbVisual = Visibility.Collapsed;
                    sClass.ReviewBtnVisual = Visibility.Collapsed;
                }

                // CleanDeviceCommon runs on a new named thread so the UI stays responsive; later
                // steps run on whichever thread raises each junk's completion event.
                new Thread(new ThreadStart(() =>
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("CleanThread start.");
                    this.CleanDeviceCommon();
                    ToolsHelper.SysLog.LogMessager.WriteInfo("CleanThread end.");
                }))
                { Name = "CleanThread" }.Start();
            }
        }

        /// <summary>
        /// Stop requests from the quick-mode cleaning control go to the same StopCleanMethod as the
        /// stop command.
        /// </summary>
        void _viewModel_StopCleanEvent()
        {
            StopCleanMethod();
        }

        /// <summary>
        /// 检验将要清除的项目中是否包含付费项目
        /// </summary>
        /// <returns></returns>
        private List<string> DetectionCleanProItem()
        {
            // Returns the type name of each selected, non-empty PRO child in the rows chosen for
            // cleaning, one entry per junk, so a type can appear more than once; the list is empty
            // when nothing qualifies.
            List<string> proItemList = new List<string>();
            if (this._cleanScanClass != null && this._cleanScanClass.Count > 0)
            {

                foreach (var scanItem in this._cleanScanClass)
                {
                    List<PhoneCleanView.DataAccess.AbstractDeviceJunk> childItems = scanItem.ChildDevicJunk.FindAll(c => (c.IsChecked == true || c.IsChecked == null) && c.FileCount > 0);
                    if (childItems != null && childItems.Count > 0)
                    {
                        PhoneCleanView.Utilities.CleanPROConfig cleanPROConfig = PhoneCleanView.Utilities.CleanPROConfig.CreateInstence();
                        for (int ii = 0; ii < childItems.Count; ii++)
                        {
                            PhoneCleanView.DataAccess.AbstractDeviceJunk imDevJunk = childItems[ii];
                            string itemType = imDevJunk.GetType().Name;
                            if (cleanPROConfig.CheckCleanItemIsPRO(itemType))
                            {
                                proItemList.Add(itemType);
                            }
                        }
                    }
                }
            }
            return proItemList;
        }

        private string MatchingScanItemName(PhoneCleanView.DataAccess.AbstractDeviceJunk deviceJunk)
        {
            // Maps a junk item to a resource string keyed "scan_" plus its lowercased type name,
            // so a type named Foo looks up "scan_foo"; the System rows in CreateScanItemClass use
            // keys of the same form.
            string junkName = "";
            try
            {
                junkName = deviceJunk.GetType().Name.ToLower();
            }
            catch
            {
                junkName = "";
            }
            if (string.IsNullOrEmpty(junkName))
            {
                string fullName = deviceJunk.ToString().ToLower();
                int dotIndex = fullName.LastIndexOf(".");
                junkName = fullName.Substring(dotIndex, fullName.Length - dotIndex);
            }

            // The prefix is added after the fallback, so both ways of getting the name lead to the
            // same key format.
            junkName = "scan_" + junkName;
            return LangResManager.GetResourceValue(junkName);
        }

        private void CleanDeviceCommon()
        {
            try
            {
                // One step of the clean chain. It is entered first from CleanThread and later from
                // deviceJunk_CleanCompleteEvent each time a row finishes. When _cleanIndex has
                // reached the number of chosen rows, the clean is over; with no rows chosen this
                // is true on the very first call.
                if (this._cleanIndex == this._cleanScanClass.Count)//清除结束
                {
                    //清除手机间接性缓存文件
                    string deivceId = _deviceDataVM.DeviceIdentity;
                    // The device's photo data caches are cleaned once, at the end of every clean,
                    // before the final UI is shown.
                    PhoneCleanView.DataAccess.QuickClean.PhotoClean.PhotoDBTool.CreateInstence().CleanDataCaches(deivceId);

                    // Other modes end in RestoreCleanBackup, which may show the restore view;
                    // quick mode goes straight to the completion view.
                    if (_scanType != ScanEnum.Quick)//深度清除的还原
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} clean complete.", _scanType.ToString()));
                        RestoreCleanBackup();
                    }
                    else//快速清除
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Quick clean complete.");
                        CleanCompleteMethod();
                    }
                }
                else if (this._cleanIndex < this._cleanScanClass.Count)
                {
                    // Selects the next row; from here on the event handlers read _cleanItemModel
                    // to know which row they belong to.
                    this._cleanItemModel = this._cleanScanClass[this._cleanIndex];

                    // In non-quick modes the row's checkbox is animated to 1.05 scale;
                    // deviceJunk_CleanCompleteEvent scales it back to 1 when the row is done.
                    if (_scanType != ScanEnum.Quick && ScanCompleteInstence != null)
                    {
                        this.ScanCompleteInstence.StartCleanBtnAnimation(_cleanItemModel.ItemCheckBox, 1.05, 1.05, true);
                    }

                    // Holds the thread that is running this step for 900 ms before the row's
                    // status text changes and its junk starts cleaning.
                    Thread.Sleep(900);

                    this._cleanItemModel.ResultContentKey = "IMB_Quick_Clean_Cleaning_Word_1";
                    this._cleanItemModel.ResultContent = LangResManager.GetResourceValue(this._cleanItemModel.ResultContentKey);
                    this.CleanningFileTypeName = this._cleanItemModel.ClassName;

                    // The progress is reset to 0 for each row, so the cleaning bar starts over per
                    // row rather than running across the whole clean.
                    if (!isStopClean)
                    {
                        CleanningProgress = 0;
                        // Checked on every row step: once a LargeOldFiles row with a non-zero
                        // CleanSize is among the chosen rows, the photo restore moves to after
                        // that row.
                        ScanItemClassModel largeScanModel = _cleanScanClass.Find(c => c.ScanFather == ScanFatherEnum.LargeOldFiles);
                        if (largeScanModel != null && largeScanModel.CleanSize > 0)
                        {
                            this._restorePhotoEnum = ScanFatherEnum.LargeOldFiles;
                        }
                        CleanDeviceJunkMethod();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in this step is written to the log and ends the step; no
                // completion view is started from here.
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Clean Device Failed!Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        private void CleanDeviceJunkMethod()
        {
            // Starts the clean of one junk item, the child of the current row at _cleanJunkIndex,
            // after subscribing the handlers that report its progress, current file, size and
            // completion.
            lock (syncCleanLock)
            {
                if (this._cleanItemModel == null)
                {
                    return;
                }
                // The index was advanced or reset by deviceJunk_CleanCompleteEvent, so the same
                // method serves both the first child of a row and each later one.
                this._deviceJunk = this._cleanItemModel.ChildDevicJunk[this._cleanJunkIndex];
                if (this._deviceJunk != null)
                {
                    // The handlers are attached just before the clean call so the completion event
                    // cannot be missed; deviceJunk_CleanCompleteEvent detaches them again.
                    this._deviceJunk.CaptureProgressEvent += new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                    this._deviceJunk.CaptureMessageEvent += new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                    this._deviceJunk.CaptureFileCountSizeEvent += new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                    this._deviceJunk.CaptureScanFileTotalCountEvent += new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureScanFileTotalCountHandler(deviceJunk_CaptureScanFileTotalCountEvent);
                    this._deviceJunk.CleanCompleteEvent += new PhoneCleanView.DataAccess.AbstractDeviceJunk.CleanCompleteHandler(deviceJunk_CleanCompleteEvent);
                    this._deviceJunk.CleanJunkFilesData();
                }
            }
        }

        /// <summary>
        /// 快速清除异步方法完成事件
        /// </summary>
        public void CleanCompleteMethod()
        {
            // Builds the completion view for quick mode, and also for a non-quick clean whose
            // backup could not be restored.
            this.CleanItemPanelVisual = Visibility.Collapsed;
            this.ScanResultVisual = Visibility.Collapsed;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(

                () =>
                {
                    // Runs synchronously on the UI thread: the cleaning control is removed and the
                    // global flags mark the clean as finished and no process as running.
                    this.CleanningControl = null;
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Return quick clean complete UI.");
                    PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
                    caches.IsCleanComplete = true;
                    caches.IsProcess = false;
                    RecordLastCleanTime();
                    // Totals come from every row, not only the cleaned ones; rows with CleanSize
                    // 100, 0 and 50 report 150.
                    long totalCleanSize = this.ScanClassCollection.Sum(s => s.CleanSize);
                    int totalCount = this.ScanClassCollection.Sum(s => s.ItemCount);
                    // Setting this control also collapses ScanCompleteVisibility through its
                    // setter.
                    this.CleanCompleteControl = new PhoneCleanView.View.Control.CleanCompleteControl();
                    CleanCompleteViewModel ccViewModel = new CleanCompleteViewModel(totalCleanSize, _deviceDataVM, CleanFailList);
                    ccViewModel.CleanCount = totalCount;
                    // The selected rows and the count are assigned before InitNotCleanItems and
                    // CleanCompleteResult run.
                    ccViewModel.allSelectedItems = _cleanScanClass;
                    ccViewModel.InitNotCleanItems();
                    ccViewModel.CleanCompleteResult();
                    this.CleanCompleteControl.DataContext = ccViewModel;
                    if (ScanCompleteInstence != null)
                    {
                        ScanCompleteInstence.ExpandItemDetailAnimation(false);
                    }
                }));
        }

        /// <summary>
        /// 其它清除异步方法完成事件
        /// </summary>
        public void CleanCompleteMethod(long cleanSize, int cleanCount, List<ScanItemClassModel> scanItems)
        {
            // Same completion view as the parameterless overload, but the totals and rows come
            // from the caller, and a finish analytics event for the scan mode is sent first.
            switch (_scanType)
            {
                case ScanEnum.Quick:
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.QuickClean, "Quick Clean Clean Finish", "0");
                    break;

                case ScanEnum.Internet:
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.InternetClean, "Internet Clean Clean Finish", "0");
                    break;

                case ScanEnum.System:
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SystemClean, "System Clean Clean Finish", "0");
                    break;

                case ScanEnum.Privacy:
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PrivacyClean, "Privacy Clean Clean Finish", "0");
                    break;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(

                () =>
                {
                    this.CleanningControl = null;
                    this.CleanItemPanelVisual = Visibility.Collapsed;
                    this.ScanResultVisual = Visibility.Collapsed;
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Return {0} clean complete UI.", this._scanType.ToString()));
                    PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
                    caches.IsCleanComplete = true;
                    caches.IsProcess = false;
                    RecordLastCleanTime();

                    this.CleanCompleteControl = new PhoneCleanView.View.Control.CleanCompleteControl();
                    // The shared CleanFailList goes to the completion view model together with the
                    // caller's totals.
                    CleanCompleteViewModel ccViewModel = new CleanCompleteViewModel(cleanSize, _deviceDataVM, CleanFailList);
                    ccViewModel.CleanCount = cleanCount;
                    ccViewModel.allSelectedItems = scanItems;
                    ccViewModel.InitNotCleanItems();
                    ccViewModel.CleanCompleteResult();
                    this.CleanCompleteControl.DataContext = ccViewModel;

                    if (ScanCompleteInstence != null)
                    {
                        ScanCompleteInstence.ExpandItemDetailAnimation(false);
                    }
                }));
        }

        /// <summary>
        /// 写入清除时间
        /// </summary>
        public void RecordLastCleanTime()
        {
            // Stores the last clean time for the connected device, keyed by its serial number;
            // nothing is written when no device connector exists.
            if (_deviceDataVM._iphone == null)
            {
                return;
            }
            var lastCleanTime = PhoneCleanView.Utilities.ToolsHelperView.WriteRecordToPlist(PhoneCleanView.Utilities.RecordType.LastClean, _deviceDataVM._iphone.SerialNumber);
            if (string.IsNullOrEmpty(lastCleanTime))
            {
                DateTime.Now.ToString("dd/MM/yyyy");
            }
        }
        #endregion

        #region 还原备份

        /// <summary>
        /// 校验设备峰空间是否充足
        /// </summary>
        private bool VerifyDeviceCachesFree()
        {
            // Asks RestorePrelude whether the device can take the restore, using the CleanSize
            // summed over all rows; only an Invalid result returns false, and every other result
            // counts as enough space.
            bool IsOk = true;

            ToolsHelper.SysLog.LogMessager.WriteInfo("Restore prepare .");
            PhoneCleanView.Utilities.RestorePrelude verifyPrelude = PhoneCleanView.Utilities.RestorePrelude.CreateInstence();
            verifyPrelude.InitVerifyData(_deviceDataVM._iphone, false);
            // The total is set on the prelude before ExecuteVerify, so the check uses the current
            // selection.
            long totalSize = this.ScanClassCollection.Sum(s => s.CleanSize);
            verifyPrelude.TotalCleanSize = totalSize;
            verifyPrelude.ExecuteVerify();
            ToolsHelper.SysLog.LogMessager.WriteInfo("Prelude Verify Result:" + verifyPrelude.VerifyResult.ToString());
            if (verifyPrelude.VerifyResult == PhoneCleanView.Utilities.VerifyResultEnum.Invalid)
            {
                IsOk = false;
            }
            else
            {
                IsOk = true;
            }
            return IsOk;
        }


        /// <summary>
        /// 还原清除备份
        /// </summary>
        private void RestoreCleanBackup()
        {
            // Final step of a non-quick clean. It updates file hashes, writes the backup
            // configuration, and copies the changed backup to the device. When that copy succeeds,
            // the screen switches to the restore view; otherwise it falls back to the completion
            // view.
            ToolsHelper.SysLog.LogMessager.WriteInfo("Start RestoreCleanBackup method.");
            IPhoneConnector.IPhone device = _deviceDataVM == null ? null : _deviceDataVM._iphone;
            if (device != null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Restore Iphone UUID :{0},Version:{1}", _deviceDataVM._iphone.DeviceId, _deviceDataVM._iphone.ProductVersion));
                ToolsHelper.SysLog.LogMessager.WriteInfo("Update Files Hash And Move Delete Files");
                PhoneCleanView.Utilities.ConfigureTool tool = PhoneCleanView.Utilities.ConfigureTool.CreateInstence();
                try
                {
                    // Runs in order: hashes and deletions are applied first, then the
                    // configuration plist is written, then the changed files are copied.
                    tool.UpdateFilesHashMoveDeleteFiles();
                    this.WriteConfigureFile();
                    // The copy's result decides the whole outcome: true opens the restore view,
                    // false goes to CleanCompleteMethod.
                    bool isCanRestore = tool.CopyBackupChangedFileToiMobie();//将数据还原到手机
                    if (isCanRestore)
                    {
                        // The rows stay visible in the restore view, but their per-row result text
                        // is hidden and their height is set to 120.
                        this.CleanningControl = null;
                        this.CleanItemPanelVisual = Visibility.Visible;
                        this.ScanResultVisual = Visibility.Visible;
                        this.BottomBgVisual = Visibility.Collapsed;

                        foreach (var item in this.ScanClassCollection)
                        {
                            item.ResultContentVisual = Visibility.Collapsed;
                        }
                        SetRestoreItemPanelWidth();
                        RestoreBackupViewModel restoreBakcupVM = new RestoreBackupViewModel(device);
                        long cleanSize = this.ScanClassCollection.Sum(s => s.CleanSize);
                        int cleanCount = this.ScanClassCollection.Sum(s => s.ItemCount);
                        restoreBakcupVM.CleanSize = cleanSize;
                        restoreBakcupVM.CleanCount = cleanCount;
                        // The restore view model gets the summed totals of all rows and the list
                        // of rows that were cleaned.
                        restoreBakcupVM.ScanItemsList = _cleanScanClass;
                        // Any error reported by the restore view model sends the application back
                        // to the home view through StartOverCommandMethod.
                        restoreBakcupVM.ProgressErrorMessageEvent += new RestoreBackupViewModel.ProgressErrorMessageHandler(restoreBakcupVM_ProgressErrorMessageEvent);
                        PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
                        // Marks a process as running and disables the main navigation buttons for
                        // this scan mode while the restore runs; StartOverCommandMethod turns them
                        // back on.
                        caches.IsProcess = true;
                        caches.DisableMainNavBtn(caches.MainWindowVM.ScanEnumType, false);

                        this.RestoreBackupVM = restoreBakcupVM;
                        if (Application.Current == null)
                        {
                            return;
                        }
                        // A short-lived thread only queues MoveScanSizePanel onto the UI thread
                        // and then ends.
                        new Thread(new ThreadStart(() =>
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    if (ScanCompleteInstence != null)
                                    {
                                        ScanCompleteInstence.MoveScanSizePanel();
                                    }
                                }));
                        }))
                        { Name = "UIRestoreThread" }.Start();

                        return;
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Write PhoneClean Restore Configure File Error.");
                        // When the copy reports false, the user still gets the normal completion
                        // view.
                        CleanCompleteMethod();
                    }
                }
                catch (Exception ex)
                {
                    // An exception is only logged; no completion or restore view is shown for this
                    // clean.
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Exception StackTrace:" + ex.StackTrace + "\r\n Exception Message:" + ex.ToString());
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Backup can not be restored to the device.");
            }
        }

        private void SetRestoreItemPanelWidth()
        {
            // Gives every row the fixed height of 120 used by the restore layout.
            double height = 120;
            foreach (var item in this.ScanClassCollection)
            {
                item.ItemPanelHeight = height;
            }
        }

        void restoreBakcupVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            // Any error code or description from the restore ends the flow the same way: back to
            // the home view.
            StartOverCommandMethod();
        }

        /// <summary>
        /// 还原操作前置处理
        /// </summary>
        /// <returns></returns>
        private int VerifyRestoreExcute()
        {
            //0表示通过验证
            bool isOpen = _deviceDataVM._iphone.IsOpeniCloud();
            // Restore preconditions. When the device's cloud lock is on, or when its backups are
            // encrypted, the user is asked whether to continue. OpenConfirmWindow returning true
            // gives -1 and anything else gives -2. The second check runs only when the first
            // passes, and 0 means both passed.
            ToolsHelper.SysLog.LogMessager.WriteInfo("Is Open Find My Device:" + isOpen.ToString());
            if (isOpen)
            {
                if (ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_FindMyDevice"), _deviceDataVM._iphone.DeviceBaseInfo.DeviceClass), ButtonType.ContinueCancel, false))
                {
                    return -1;
                }
                return -2;
            }
            // Reached only when the cloud lock is off; this checks whether the device's backup is
            // encrypted.
            PhoneCleanView.Model.BREncryption br = new PhoneCleanView.Model.BREncryption(_deviceDataVM._iphone);
            bool isEncryption = br.CheckDeviceBackUpEncryption();
            ToolsHelper.SysLog.LogMessager.WriteInfo("BackUp Encryption:" + isEncryption.ToString());
            if (isEncryption)
            {
                if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Encrypt"), ButtonType.ContinueCancel, false))
                {
                    return -1;
                }
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// 编辑还原配置文件
        /// </summary>
        private bool WriteConfigureFile()
        {
            // Writes the backup info plist through the ConfigureTool singleton and passes its
            // result back.
            return PhoneCleanView.Utilities.ConfigureTool.CreateInstence().WriteBackupInfoPlist();
        }
        #endregion

        #region 保持在扫描界面中的方法
        /// <summary>
        /// 用户关闭清除完成界面后，立即返回扫描界面
        /// </summary>
        private void ReturnScanView()
        {
            // Closing the completion view resets the application in the same way as the start-over
            // button.
            this.StartOverCommandMethod();
        }

        /// <summary>
        /// 停止清除数据
        /// </summary>
        private void StopCleanMethod()
        {
            // Asks every junk in every row chosen for cleaning to skip, including rows already
            // finished and rows not yet reached; the chain itself keeps moving through completion
            // events.
            foreach (var itemClass in _cleanScanClass)
            {
                foreach (var deviceJunk in itemClass.ChildDevicJunk)
                {
                    deviceJunk.SetScanSkip();
                }
            }
        }
        #endregion
        /// <summary>
        /// 单项清除完成事件
        /// </summary>
        void deviceJunk_CleanCompleteEvent()
        {
            // Completion handler for one junk item. It detaches the handlers added in
            // CleanDeviceJunkMethod and collects that item's failures. Then it either starts the
            // next child of the row or closes the row and calls CleanDeviceCommon for the next
            // one.
            if (this._deviceJunk != null)
            {
                // Removing a new delegate works because delegates compare equal when their target
                // and method match.
                this._deviceJunk.CaptureProgressEvent -= new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                this._deviceJunk.CaptureMessageEvent -= new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                this._deviceJunk.CaptureFileCountSizeEvent -= new PhoneCleanView.DataAccess.AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                this._deviceJunk.CleanCompleteEvent -= new PhoneCleanView.DataAccess.AbstractDeviceJunk.CleanCompleteHandler(deviceJunk_CleanCompleteEvent);
            }

            // Failures from every junk item gather in one list across the whole clean.
            if (_deviceJunk.CleanFailedList != null && _deviceJunk.CleanFailedList.Count > 0)
            {
                foreach (PhoneCleanView.Model.CleanFailInfo itemModel in _deviceJunk.CleanFailedList)
                {
                    CleanFailList.Add(itemModel);
                }
            }

            // A row with 3 children moves on at indices 0 and 1 and closes at index 2, the last
            // one.
            if (this._cleanJunkIndex == (this._cleanItemModel.ChildDevicJunk.Count - 1))
            {
                // The photo database is restored only after the last child of the row that matches
                // _restorePhotoEnum, and only when the device still answers for its root path.
                if (this._cleanItemModel.ScanFather == this._restorePhotoEnum)
                {
                    PhoneCleanView.DataAccess.QuickClean.PhotoClean.PhotoDBTool restoreTool = PhoneCleanView.DataAccess.QuickClean.PhotoClean.PhotoDBTool.CreateInstence();
                    IPhoneConnector.IPhone connector = _deviceDataVM == null ? null : _deviceDataVM._iphone;

                    if (connector != null && connector.ItemExists("/"))
                    {
                        if (restoreTool.RestorePhotoSqliteToDevice(connector))
                        {
                            restoreTool.UpdateDevicePhotoContent(connector);
                        }
                        else
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("restore photo sqlite to device failed.");
                        }
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Warning: lost device object or device disconnect!!!!!");
                    }
                }
                System.Diagnostics.Debug.WriteLine("CleanJunkIndex:" + this._cleanJunkIndex.ToString() + "  _cleanIndex:" + this._cleanIndex.ToString());
                // Resets the child index before the next row starts, because CleanDeviceJunkMethod
                // reads it directly.
                this._cleanJunkIndex = 0;
                this._cleanItemModel.ResultContentKey = "IMB_Quick_Clean_Cleaning_Word_2";
                this._cleanItemModel.ResultContent = LangResManager.GetResourceValue(this._cleanItemModel.ResultContentKey);
                // Type -1 marks plain, unformatted text, so RefreshViewResource can look up this
                // finished-row message again after a language change.
                this._cleanItemModel.ResultContentType = -1;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (ScanCompleteInstence != null)
                    {
                        ScanCompleteInstence.StartCleanBtnAnimation(_cleanItemModel.ItemCheckBox, 1, 1, false);
                    }
                }));
                // Advancing the row index and calling CleanDeviceCommon continues the chain; when
                // the index reaches the row count, that call runs the final step.
                this._cleanIndex++;
                this.CleanDeviceCommon();
            }
            else
            {
                // Same row, next child: the index moves forward and the next junk is started under
                // the lock.
                this._cleanJunkIndex++;
                this.CleanDeviceJunkMethod();
            }
        }

        /// <summary>
        /// 扫描进度更新事件
        /// </summary>
        /// <param name="progressVal"></param>
        void deviceJunk_CaptureProgressEvent(double progressVal)
        {
            // Forwarding goes through the CleanningProgress setter, which updates the cleaning
            // view model's bar width.
            this.CleanningProgress = progressVal;

            // Dispatcher.Invoke blocks until the UI thread has run the empty action, so this
            // thread waits for the dispatcher before it returns.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(

                () =>
                {
                }));
        }

        /// <summary>
        /// 当前正在清除 单项文件数据信息
        /// </summary>
        /// <param name="messageTips"></param>
        void deviceJunk_CaptureMessageEvent(string messageTips)
        {
            // The message goes to the CleanningFileName setter, which passes it to the quick-mode
            // cleaning view model.
            this.CleanningFileName = messageTips;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(

                () =>
                {
                }));
        }

        void deviceJunk_CaptureFileCountSizeEvent(int fileCount, int suspectCount, long fileSize)
        {
            // Without an application there is no dispatcher, so the event is ignored.
            if (Application.Current == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(

                () =>
                {
                    // Both totals change only on the UI thread, so updates from different cleaning
                    // threads do not interleave; the count goes up by one per event, whatever
                    // fileCount holds.
                    this._totalCleanSize += fileSize;
                    this._totalCount++;
                }));
        }

        /// <summary>
        /// Attached in CleanDeviceJunkMethod, but it takes no action.
        /// </summary>
        void deviceJunk_CaptureScanFileTotalCountEvent(int fileTotalCount)
        {
        }

        #region 当清除项一级CheckBox发生变化、清除数据量发生变更时相关界面的改变
        /// <summary>
        /// 选中或未选中一级状态
        /// </summary>
        /// <param name="scanItem"></param>
        public void ClickCheckBoxMethod(ScanItemClassModel scanItem)
        {
            // Runs after the row's checkbox has changed: a partial (null) state is turned into
            // false, true takes the whole FileSize and FileCount, and false clears both; then all
            // rows and totals are recomputed.
            if (scanItem.IsCheck == null)
            {
                scanItem.IsCheck = false;
                scanItem.CleanSize = 0;
                scanItem.ItemCount = 0;
            }
            else if (scanItem.IsCheck == true)
            {
                // Example: a row with FileSize 500 and FileCount 7 that becomes checked gets
                // CleanSize 500 and ItemCount 7.
                scanItem.CleanSize = scanItem.FileSize;
                scanItem.ItemCount = scanItem.FileCount;
            }
            else
            {
                scanItem.CleanSize = 0;
                scanItem.ItemCount = 0;
            }

            // A single click can change the totals and the title, so everything is recomputed
            // rather than only this row.
            ChangeCheckBoxStatusResult();
        }


        /// <summary>
        /// 明细面板事件处理
        /// </summary>
        /// <param name="scanItemClass"></param>
        public void ReviewDetailCommandMethod(ScanItemClassModel scanItemClass)
        {
            // Rows that are being cleaned cannot open their detail panel.
            if (scanItemClass.IsCleaning)
            {
                return;
            }
            // One detail view model is created lazily and reused for every row; each open gets a
            // new frame control.
            if (DetailControlVM == null)
            {
                DetailControlVM = new PhoneCleanView.ViewModel.Control.Details.DetailControlViewModel();
            }
            // Remembered so the return handler knows which row's selection came back.
            _detailItemModel = scanItemClass;
            PhoneCleanView.View.Control.Details.DetailFrameControl frameControl = new PhoneCleanView.View.Control.Details.DetailFrameControl();
            DetailControlVM.InitDeviceJunkItems(scanItemClass);
            DetailControlVM.DetailFrameIn = frameControl;
            // Subscribed on each open; the handler unsubscribes itself, so there is one
            // subscription per open and return cycle.
            DetailControlVM.BackScanResultEvent += new DetailControlViewModel.BackScanResultHandler(DetailControlVM_BackScanResultEvent);
            frameControl.DataContext = DetailControlVM;
            DetailControl = frameControl;

            if (ScanCompleteInstence != null)
            {
                PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
                if (caches.MainWindowVM != null)
                {
                    // While the detail panel is open, the main window's bottom panel is called
                    // with empty device texts; the return handler calls it again with the device
                    // name and class.
                    caches.MainWindowVM.ShowBottomPanel("", "", true, false);
                }
                ScanCompleteInstence.ExpandItemDetailAnimation(true);
            }
        }


        void DetailControlVM_BackScanResultEvent(int cleanCount, long cleanSize, bool? isAllChecked)
        {
            // Unsubscribing first means the next open of a detail panel starts with exactly one
            // handler attached.
            DetailControlVM.BackScanResultEvent -= new PhoneCleanView.ViewModel.Control.Details.DetailControlViewModel.BackScanResultHandler(DetailControlVM_BackScanResultEvent);
            // Finds the row by ClassName; the remembered row came from this collection, so a match
            // is expected, and First throws if there is none.
            ScanItemClassModel scanItem = ScanClassCollection.First(s => s.ClassName == _detailItemModel.ClassName);
            // The detail panel's selection replaces the row's check state, size and count
            // completely.
            scanItem.IsCheck = isAllChecked;
            scanItem.CleanSize = cleanSize;
            scanItem.ItemCount = cleanCount;
            if (ScanCompleteInstence != null)
            {
                ScanCompleteInstence.NarrowItemDetailAnimation();
            }

            PhoneCleanView.Utilities.ProgramCaches caches = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
            if (caches.MainWindowVM != null)
            {
                caches.MainWindowVM.ShowBottomPanel(_deviceDataVM.DeviceName, _deviceDataVM.DeviceClass, false, true);
            }

            // The row's own result text is rebuilt first, by size in quick mode and by count
            // otherwise.
            if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
            {
                BackQuickScanResult(scanItem);
            }
            else
            {
                BackDeepScanResult(scanItem);
            }
            // The totals are summed before the row's CleanSize may be zeroed below.
            long totalCleanSize = this.ScanClassCollection.Sum(s => s.CleanSize);
            int totalCount = this.ScanClassCollection.Sum(s => s.ItemCount);
            this.ScanSizeText = PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(totalCleanSize);

            if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
            {
                SetQuickChangeCheckShow(totalCleanSize);
            }
            else
            {
                // In deep mode an Attachments row with content keeps its size and drops its count,
                // while any other row keeps its count and drops its size, matching
                // ChangeCheckBoxStatusResult.
                if (scanItem.ScanFather == ScanFatherEnum.Attachments && scanItem.FileCount > 0 && scanItem.FileSize > 0)
                {
                    scanItem.ItemCount = 0;
                    SetDeepChangeCheckShow(totalCount);
                }
                else
                {
                    scanItem.CleanSize = 0;
                    SetDeepChangeCheckShow(totalCount);
                }
            }

            PhoneCleanView.Utilities.ProgramCaches cahes = PhoneCleanView.Utilities.ProgramCaches.CreateInstence();
            // When either cached checkbox reference in ProgramCaches is missing, both are cleared,
            // so the cache never holds just one of the two.
            if (cahes.userCacheCheckBox == null || cahes.largeVideoCheckBox == null)
            {
                cahes.userCacheCheckBox = null;
                cahes.largeVideoCheckBox = null;
            }
        }

        private void BackDeepScanResult(ScanItemClassModel item)
        {
            // Rebuilds one row's text after the detail panel closes, in deep mode: an Attachments
            // row with files is shown by size; any other row is shown by selected item count.
            if (item.ScanFather == ScanFatherEnum.Attachments && item.FileCount > 0 && item.FileSize > 0)
            {
                item.ItemCount = 0;
                ChangeQuickCheckBoxStatus(item);
                return;
            }

            // Example: 4 selected items give type 1 with GetItemCountTips(4) in the format; 0
            // gives the type -1 plain text.
            int counts = item.ItemCount;
            string countTips = this.GetItemCountTips(counts);
            if (counts > 0)
            {
                item.ResultContentType = 1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), countTips);
            }
            else
            {
                item.ResultContentType = -1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
            }
        }

        private static void BackQuickScanResult(ScanItemClassModel item)
        {
            // Quick-mode counterpart: a non-zero CleanSize is shown as type 2, with the converted
            // size in the format; otherwise the row gets the plain type -1 text.
            if (item.CleanSize > 0)
            {
                item.ResultContentType = 2;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.CleanSize));
            }
            else
            {
                item.ResultContentType = -1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
            }
        }

        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化（深度清除）
        /// </summary>
        private void SetDeepChangeCheckShow(int fileCount)
        {
            // The attachment-aware view is tried first; when no Attachments row holds data, the
            // count-only view is used instead.
            if (!this.SetDeepAttachViewShow(fileCount))
            {
                this.SetDeepNoAttachViewShow(fileCount);
            }
        }

        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化（深度清除不包含附件）
        /// </summary>
        private void SetDeepNoAttachViewShow(int fileCount)
        {
            // A positive count enables cleaning and puts the count text, for example
            // GetItemCountTips(3), into ScanSizeText; zero shows the no-junk state.
            if (fileCount > 0)
            {
                this.CleanIsEnabled = true;
                this.CleanButtonVisual = Visibility.Visible;
                this.ScanSizeText = GetItemCountTips(fileCount);
                this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
            }
            else
            {
                SetNoJunkCleanShow();
            }
        }
        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化（深度清除包含附件）
        /// </summary>
        private bool SetDeepAttachViewShow(int fileCount)
        {
            // Returns true only when an Attachments row with a non-zero FileSize exists, after
            // setting the title and the size and count visuals for the four size and count
            // combinations.
            bool isAttachment = false;
            if (this.ScanClassCollection != null && this.ScanClassCollection.Count > 0)
            {
                // The clean button is made visible whenever rows exist, even when the method then
                // returns false.
                this.CleanButtonVisual = Visibility.Visible;
                List<ScanItemClassModel> attachments = this.ScanClassCollection.ToList().FindAll(s => s.ScanFather == ScanFatherEnum.Attachments && s.FileSize > 0);
                if (attachments != null && attachments.Count > 0)
                {
                    isAttachment = true;
                    // Sums CleanSize over all rows; in deep mode the recompute methods zero
                    // CleanSize on every non-Attachments row, so after them this sum is the
                    // selected attachment size.
                    long attachemntSize = this.ScanClassCollection.Sum(s => s.CleanSize);
                    this.ScanCountText = PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(attachemntSize);

                    // Both a size and a count: the combined title is used, and the "and" separator
                    // and the size element are both shown.
                    if (fileCount > 0 && attachemntSize > 0)
                    {
                        this.CleanIsEnabled = true;
                        this.ScanSizeText = GetItemCountTips(fileCount);
                        this.ScannedTitleKey = "IMB_Deep_Clean_Scanned_Title2";
                        this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                        this.DeepAndVisual = Visibility.Visible;
                        this.DeepFileCountVisual = Visibility.Visible;
                    }
                    else if (attachemntSize <= 0 && fileCount > 0)
                    {
                        // A count but no selected attachment size: only the count is shown, under
                        // the standard title.
                        this.CleanIsEnabled = true;
                        this.ScanCountText = "";
                        this.ScanSizeText = GetItemCountTips(fileCount);
                        this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                        this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                        this.DeepAndVisual = Visibility.Collapsed;
                        this.DeepFileCountVisual = Visibility.Collapsed;
                    }
                    else if (attachemntSize > 0 && fileCount <= 0)
                    {
                        // A selected size but no count: the "and" separator is hidden while the
                        // size element stays visible.
                        this.CleanIsEnabled = true;
                        this.ScanCountText = "";
                        this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                        this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                        this.DeepAndVisual = Visibility.Collapsed;
                        this.DeepFileCountVisual = Visibility.Visible;
                    }
                    else
                    {
                        // Neither: both extra elements are hidden and the no-junk state takes
                        // over.
                        this.DeepAndVisual = Visibility.Collapsed;
                        this.DeepFileCountVisual = Visibility.Collapsed;
                        SetNoJunkCleanShow();
                    }
                }
            }
            return isAttachment;
        }

        /// <summary>
        /// 改变清除项内容的结果
        /// </summary>
        private void ChangeCheckBoxStatusResult()
        {
            // Recomputes every row's text after a checkbox click and then refreshes the totals and
            // title for the current mode.
            foreach (var item in this.ScanClassCollection)
            {
                if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
                {
                    ChangeQuickCheckBoxStatus(item);
                }
                else
                {
                    // Deep mode splits the rows: Attachments with content are measured by size, so
                    // their count is zeroed; every other row is measured by count, so its size is
                    // zeroed. Example: 2 MB of attachments plus a row with 5 items gives cleanSize
                    // 2 MB and counts 5.
                    if (item.ScanFather == ScanFatherEnum.Attachments && item.FileSize > 0)
                    {
                        item.ItemCount = 0;
                        ChangeQuickCheckBoxStatus(item);
                    }
                    else
                    {
                        item.CleanSize = 0;
                        ChangeDeepCheckBoxStatus(item);
                    }
                }
            }

            // Both sums are taken after the zeroing above, so each row adds to only one of them in
            // deep mode.
            long cleanSize = this.ScanClassCollection.Sum(s => s.CleanSize);
            int counts = this.ScanClassCollection.Sum(s => s.ItemCount);
            this.ScanSizeText = PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(cleanSize);
            if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
            {
                SetQuickChangeCheckShow(cleanSize);
            }
            else
            {
                SetDeepChangeCheckShow(counts);
            }
        }

        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化（快速清除）
        /// </summary>
        /// <param name="cleanSize"></param>
        private void SetQuickChangeCheckShow(long cleanSize)
        {
            // Any selected bytes enable cleaning under the standard title; zero switches to the
            // no-junk state.
            if (cleanSize > 0)
            {
                this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                this.CleanButtonVisual = Visibility.Visible;
                this.ScanCompleteMsgVisual = Visibility.Visible;
                this.CleanIsEnabled = true;
            }
            else
            {
                SetNoJunkCleanShow();
            }
        }

        /// <summary>
        /// 按选中项目个数更新清除项的结果内容（深度清除）
        /// </summary>
        private void ChangeDeepCheckBoxStatus(ScanItemClassModel item)
        {
            // Count-based row text, identical to the non-attachment path of BackDeepScanResult.
            int counts = item.ItemCount;
            string countTips = this.GetItemCountTips(counts);
            if (counts > 0)
            {
                item.ResultContentType = 1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), countTips);
            }
            else
            {
                item.ResultContentType = -1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
            }
        }

        /// <summary>
        /// 按选中大小更新清除项的结果内容（快速清除）
        /// </summary>
        private void ChangeQuickCheckBoxStatus(ScanItemClassModel item)
        {
            // Size-based row text; a row with no selected size keeps its previous text when its
            // checkbox is disabled and shows the plain message when it is enabled.
            if (item.CleanSize > 0)
            {
                item.ResultContentType = 2;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.CleanSize));
            }
            else if (item.CleanSize <= 0 && item.CbIsEnabled)
            {
                item.ResultContentType = -1;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
            }
        }

        /// <summary>
        /// 扫描完成后按文件大小显示清除项结果（快速清除）
        /// </summary>
        private void ChangeQuickScanItemResult(bool isAfterCompletion, ScanItemClassModel item)
        {
            // A row whose whole content is selected shows FileSize with the first format; any
            // other row with content shows FileSize with the second format. Both use type 0, which
            // RefreshViewResource rebuilds from FileSize.
            if (item.CleanSize > 0 && item.CleanSize == item.FileSize)
            {
                item.ResultContentType = 0;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.FileSize));
            }
            else if (item.FileSize > 0 || item.FileCount > 0)
            {
                item.ResultContentType = 0;
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_5";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.FileSize));
            }
            else
            {
                // An empty row is disabled and unchecked before completion; after completion, only
                // a row that is still enabled gets the plain empty message.
                if (!isAfterCompletion)
                {
                    item.CbIsEnabled = false;
                    item.IsCheck = false;
                }
                if (isAfterCompletion && item.CbIsEnabled)
                {
                    item.ResultContentType = -1;
                    item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                    item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                }
            }
        }

        /// <summary>
        /// 扫描完成后按项目个数显示清除项结果（深度清除）
        /// </summary>
        private void ChangeDeepScanItemResult(bool isAfterCompletion, ScanItemClassModel item)
        {
            // Count-based counterpart: full selection (FileCount equal to ItemCount) shows the
            // selected count; partial selection shows the count of all files with the second
            // format; empty rows are handled as in the size-based version.
            int counts = item.ItemCount;
            string countTips = "";
            if (item.FileCount > 0 && item.FileCount == counts)
            {
                item.ResultContentType = 1;
                countTips = this.GetItemCountTips(counts);
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_1";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), countTips);
            }
            else if (item.FileCount > 0)
            {
                item.ResultContentType = 1;
                countTips = this.GetItemCountTips(item.FileCount);
                item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_5";
                item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), countTips);
            }
            else
            {
                if (!isAfterCompletion)
                {
                    item.CbIsEnabled = false;
                    item.IsCheck = false;
                }
                if (isAfterCompletion && item.CbIsEnabled)
                {
                    item.ResultContentType = -1;
                    item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_2";
                    item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                }
            }
        }

        /// <summary>
        /// 扫描完成后更新各清除项的结果及总清除量
        /// </summary>
        public void ChangeScanItemResult(bool isAfterCompletion)
        {
            // Applies the post-scan result text to every row, measured by size in quick mode and
            // for Attachments rows with content, and by count otherwise, then sets the totals and
            // the clean button state.
            foreach (var item in this.ScanClassCollection)
            {
                if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
                {
                    // In quick mode the deep-mode size element is kept hidden.
                    this.DeepFileCountVisual = Visibility.Collapsed;
                    ChangeQuickScanItemResult(isAfterCompletion, item);
                }
                else if (item.ScanFather == ScanFatherEnum.Attachments && item.FileSize > 0)
                {
                    // The same size-versus-count split as in ChangeCheckBoxStatusResult, so the
                    // sums below each add a row only once.
                    item.ItemCount = 0;
                    ChangeQuickScanItemResult(isAfterCompletion, item);
                }
                else
                {
                    item.CleanSize = 0;
                    ChangeDeepScanItemResult(isAfterCompletion, item);
                }
            }

            long cleanSize = this.ScanClassCollection.Sum(s => s.CleanSize);
            int counts = this.ScanClassCollection.Sum(s => s.ItemCount);
            this.ScanSizeText = PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(cleanSize);
            ToolsHelper.SysLog.LogMessager.WriteInfo("Scan size:" + this.ScanSizeText);
            // Quick mode disables cleaning when nothing is selected; deep mode passes both totals
            // to SetDeepScanCompleteTips.
            if (this._scanType == PhoneCleanView.Utilities.ScanEnum.Quick)
            {
                if (cleanSize > 0)
                {
                    this.CleanIsEnabled = true;
                }
                else
                {
                    this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                    this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                    this.CleanIsEnabled = false;
                }
            }
            else
            {
                SetDeepScanCompleteTips(cleanSize, counts);
            }
        }

        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化（无垃圾）
        /// </summary>
        private void SetNoJunkCleanShow()
        {
            // No-junk state used after selection changes: the size text is cleared and the no-junk
            // title shown, and the clean button stays visible but disabled.
            this.ScanSizeText = "";
            this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Statistics_4";
            this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
            this.CleanButtonVisual = Visibility.Visible;
            this.ScanCompleteMsgVisual = Visibility.Visible;
            this.CleanIsEnabled = false;
        }

        /// <summary>
        /// 明细界面清除大小数量发生改变后的效果变化
        /// </summary>
        /// <param name="cleanSize"></param>
        private void SetDeepScanCompleteTips(long cleanSize, int fileCount)
        {
            // The size element is shown only when some bytes are selected, which in deep mode
            // means attachments.
            if (cleanSize > 0)
            {
                this.DeepFileCountVisual = Visibility.Visible;
            }
            else
            {
                this.DeepFileCountVisual = Visibility.Collapsed;
            }
            if (fileCount > 0)
            {
                // In deep mode ScanSizeText holds the count text and ScanCountText the converted
                // size, the reverse of what the names suggest.
                this.ScanSizeText = GetItemCountTips(fileCount);
                this.ScanCountText = PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(cleanSize);
                this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Title";
                this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                this.CleanIsEnabled = true;
            }
            else
            {
                // Nothing selectable: the start-over button replaces the clean and stop buttons,
                // and both scan messages are hidden.
                this.ScanSizeText = "";
                this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Statistics_4";
                this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                this.StartOverBtnVisual = Visibility.Visible;
                this.StopCleanButtonVisual = Visibility.Collapsed;
                this.CleanButtonVisual = Visibility.Collapsed;

                this.ScanCompleteMsgVisual = Visibility.Collapsed;
                this.ScanStopMsgVisual = Visibility.Collapsed;
                this.CleanIsEnabled = false;
            }
        }

        /// <summary>
        /// 计算构成扫描总清除量的项目个数字符串
        /// </summary>
        /// <param name="itemCounts">项目个数</param>
        /// <returns>描述构成扫描总清除量的项目个数字符串</returns>
        string GetItemCountTips(int itemCounts)
        {
            // Builds "count plus word": any value below 1 gives "0 " with the IMB_Item_1 text, 1
            // gives "1 " with the same text, and 5 gives "5 " with the IMB_Item_2 text.
            string countTips = "";
            if (itemCounts < 1)
            {
                countTips = "0 " + LangResManager.GetResourceValue("IMB_Item_1");
            }
            else if (itemCounts == 1)
            {
                countTips = "1 " + LangResManager.GetResourceValue("IMB_Item_1");
            }
            else
            {
                countTips = itemCounts.ToString() + " " + LangResManager.GetResourceValue("IMB_Item_2");
            }
            return countTips;
        }
        #endregion

        /// <summary>
        /// 显示扫描完成时的提示内容
        /// </summary>
        public void DisplayScanResultMessage(bool isStop)
        {
            // Stored first so RefreshViewResource can rebuild the same message; only one of the
            // two message areas is visible at a time.
            isStopScan = isStop;
            if (isStop)
            {
                this.CreateScanCompleteMsg("IMB_Quick_Clean_Scanned_Prompt_2", isStop);
                this.ScanCompleteMsgVisual = Visibility.Collapsed;
                this.ScanStopMsgVisual = Visibility.Visible;
            }
            else
            {
                this.CreateScanCompleteMsg("IMB_Quick_Clean_Scanned_Prompt_1", isStop);
                this.ScanCompleteMsgVisual = Visibility.Visible;
                this.ScanStopMsgVisual = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 根据扫描结果更新清除项复选框的可见性及提示
        /// </summary>
        public void ChangeScanItemCheckStatus()
        {       
            // After a scan, hides the checkbox and sets a fixed message on rows with no children
            // or no files; if no row holds files, the screen switches to the start-over state.
            bool isExistJunk = false;
            foreach (ScanItemClassModel item in this.ScanClassCollection)
            {
                // A row with no children at all gets one message key; a row whose children hold no
                // files gets the other.
                if (item.ChildDevicJunk == null || item.ChildDevicJunk.Count == 0)
                {
                    item.CheckboxVisual = System.Windows.Visibility.Collapsed;
                    item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_3";
                    item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                }
                else if(item.FileCount == 0) 
                {
                    item.CheckboxVisual = System.Windows.Visibility.Collapsed;
                    item.ResultContentKey = "IMB_Quick_Clean_Scanned_Statistics_4";
                    item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                }
                else
                {
                    // Any single row with files keeps the clean controls available.
                    isExistJunk = true;
                    item.CheckboxVisual = System.Windows.Visibility.Visible;

                }
            }
            // No junk anywhere: the size text is cleared, the no-junk title shown, and only the
            // start-over button remains.
            if (!isExistJunk)
            {
                this.ScanSizeText = "";
                this.ScannedTitleKey = "IMB_Quick_Clean_Scanned_Statistics_4";
                this.ScannedTitleText = PhoneCleanView.Utilities.LangResManager.GetResourceValue(this.ScannedTitleKey);
                this.StartOverBtnVisual = Visibility.Visible;
                this.StopCleanButtonVisual = Visibility.Collapsed;
                this.CleanButtonVisual = Visibility.Collapsed;
                this.ScanCompleteMsgVisual = Visibility.Collapsed;
                this.ScanStopMsgVisual = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 恢复为扫描之前的状态
        /// </summary>
        public void StartOverCommandMethod()
        {
            // Resets only when both the main window and main control view models exist; otherwise
            // the call has no effect.
            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (caches.MainWindowVM != null)
            {
                MainWindowViewModel mainWindowVM = caches.MainWindowVM;
                if (mainWindowVM.MainControlVM != null)
                {
                    caches.IsProcess = false;
                    // Re-enables the navigation buttons that RestoreCleanBackup disabled and marks
                    // no process as running before going home.
                    caches.DisableMainNavBtn(_scanType, true);
                    mainWindowVM.MainControlVM.StartOvertToHomeView();

                    // The program caches are cleared for the connected device's serial number, or
                    // for an empty string when no connector exists.
                    string serialNumber = _deviceDataVM._iphone != null ? _deviceDataVM._iphone.SerialNumber : "";
                    caches.MainWindowVM.CleanProgramCaches(serialNumber);
                }
            }
        }

        /// <summary>
        /// 切换语言后刷新界面文字
        /// </summary>
        public void RefreshViewResource()
        {
            // Rebuilds every visible string from its stored resource key after a language change,
            // without touching sizes, counts or check states.
            if (_deviceDataVM != null)
            {
                CleanMessage = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Cleaning_Title"), _deviceDataVM.DeviceName);
            }
            // The title is rebuilt only when a key is stored; the scan message is rebuilt as a new
            // TextBlock with a new start-over button.
            if (!string.IsNullOrEmpty(ScannedTitleKey))
            {
                ScannedTitleText = LangResManager.GetResourceValue(ScannedTitleKey);
            }
            DisplayScanResultMessage(isStopScan);

            // Each row's name comes from its stored ResourceKeyName and its result text from
            // ResultContentKey, formatted according to ResultContentType.
            if (ScanClassCollection != null && ScanClassCollection.Count > 0)
            {
                foreach (ScanItemClassModel item in ScanClassCollection)
                {
                    item.ClassName = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResourceKeyName);
                    // Type -1 is plain text with no arguments.
                    if (item.ResultContentType == -1)
                    {
                        item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                    }
                    else if (item.ResultContentType == 0)
                    {
                        // Type 0 is formatted with the row's full FileSize, as set by
                        // ChangeQuickScanItemResult.
                        item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                        item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.FileSize));
                    }
                    else if (item.ResultContentType == 1)
                    {
                        // Type 1 is formatted with the count text built from ItemCount.
                        string countTips = this.GetItemCountTips(item.ItemCount);
                        item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), countTips);
                    }
                    else if (item.ResultContentType == 2)
                    {
                        // Type 2 is formatted with the row's selected CleanSize.
                        item.ResultContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey);
                        item.ResultContent = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue(item.ResultContentKey), PhoneCleanView.Utilities.ToolsHelperView.GetConvertSizeText(item.CleanSize));
                    }
                }
            }
            // The open detail panel refreshes its own strings only while it is visible.
            if (DetailControl != null && ItemDetailVisual == System.Windows.Visibility.Visible)
            {
                (DetailControl.DataContext as PhoneCleanView.ViewModel.Control.Details.DetailControlViewModel).RefreshViewResource();
            }
        }
    }
}
