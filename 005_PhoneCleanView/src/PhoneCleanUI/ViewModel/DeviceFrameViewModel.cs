/*
 * Backs the device panel of the main window. It holds bindable state for the connected device:
 * name, serial number, capacity figures, device image, last scan, clean and backup texts, and the
 * device switcher menu. Devices arrive through SetDeviceInfoToViewContent, which fills
 * MenuCollection and the shared PodDictionary and starts a file-system AirSync whose metrics are
 * saved as a plist. Selecting a device through MenuOnClickCommand resets the capacity bar, reloads
 * everything through LoadDeviceInfo and replays the RectSliderAnimation singleton. Removal comes
 * from the main window's RemoveDeviceEvent and falls back to the first remaining device. Several
 * singletons (WindowObjectManage, RectSliderAnimation, MenuSliderAnimation, FrameSliderAnimation)
 * carry state shared with other views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ImobiePodLib;
using ImobiePodLib.Transfer.MediaTrans;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Properties;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Control;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.ControlViewModel;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.View;
using ToolsHelper.Plist;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using CommonTools = ToolsHelper.Tool.CommonTools;

namespace PhoneCleanUI.ViewModel
{
    /// <summary>
    /// DeviceFrame窗体ViewModel
    /// </summary>
    public class DeviceFrameViewModel : ViewModelBase
    {
        #region 属性
     
        /// <summary>
        /// Extra width given to the capacity bar once the product counts as registered or Pro. The
        /// button is hidden and its space goes to the bar, so 618 becomes 771. VerifyIsRegister,
        /// RefreshDeviceInfoMethod and RegisterSuccessUpdateCapacityLayout each add it on top of
        /// the current width, so callers reset CapacityBorderWidth to 618 first.
        /// </summary>
        private int _growVal =153;               //容量条注册成功,增加的值                                           
        /// <summary>
        /// Minimum width in pixels that each of the three capacity segments (system, other, free)
        /// keeps whatever its share. SetRectMinWidth recomputes it from the length of the label
        /// texts.
        /// </summary>
        private double _rectMinWidth = 100;      //文字最小，为显示容量条默认的矩形最小宽度
        /// <summary>
        /// Device whose asset metrics are being collected by the AirSync started in
        /// CopyDeviceCapacity. SyncAssetMetricsEvent reads it to unsubscribe and to name the output
        /// plist.
        /// </summary>
        private IPod _syncIPod;
        /// <summary>
        /// Sync job started for the newly added device. SyncAssetMetricsEvent only detaches and
        /// stops the service while this and _syncIPod are both set.
        /// </summary>
        private AirSync _refreshAriy;
        public IPod _ipod;
        private RectSliderAnimation rectslider;
        /// <summary>
        /// The same dictionary instance that DeviceIPodManage exposes, keyed by serial number.
        /// Additions and removals made here are therefore seen by every other holder of that
        /// manager.
        /// </summary>
        public Dictionary<string, IPod> PodDictionary;
        private ICommand _upgradeCommand;
        private ICommand _refreshCommand;
        private ICommand _deviceInfoCommand;
        private ICommand _exitCommand;
        private ICommand _checkUpdateCommand;
        /// <summary>
        /// One MenuViewModel per connected device, in connection order. RemoveDeviceInfo and
        /// WaitOnTick treat the first item as the fallback device to show.
        /// </summary>
        private ObservableCollection<MenuViewModel> _menuCollection = new ObservableCollection<MenuViewModel>();
        public ObservableCollection<MenuViewModel> MenuCollection
        {
            get { return _menuCollection; }
            set
            {
                _menuCollection = value;
                this.OnPropertyChanged("MenuCollection");
            }
        }
        /// <summary>
        /// Total pixel width of the capacity bar. ComputeCapacityRectWidth splits it between the
        /// three segments. MenuOnClickCommand resets it to 618 before the register bonus is added
        /// again.
        /// </summary>
        private int _capacityBorderWidth = 618;
        public int CapacityBorderWidth
        {
            get { return _capacityBorderWidth; }
            set
            {
                _capacityBorderWidth = value;
                this.OnPropertyChanged("CapacityBorderWidth");
            }
        }
        
        private Visibility _upgradeBtnVisible;
        public Visibility UpgradeBtnVisible
        {
            get { return _upgradeBtnVisible; }
            set
            {
                _upgradeBtnVisible = value;
                this.OnPropertyChanged("UpgradeBtnVisible");
            }
        }

        /// <summary>
        /// Serial number of the device currently shown. Its setter raises no change notification,
        /// so bindings to it do not refresh on their own. RemoveDeviceInfo and
        /// HiddenCurrShowMenuContent compare against it.
        /// </summary>
        private string _showSerialNumber="";      
        /// <summary>
        /// 显示在View中的内容
        /// </summary>
        public string ShowSerialNumber
        {
            get { return _showSerialNumber; }
            set { _showSerialNumber = value; }
        }

        private string _tipsMessage="";           
        /// <summary>
        /// Leftview的Title
        /// </summary>
        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                this.OnPropertyChanged("TipsMessage");
            }
        }

        private string _menuContent="";           //菜单按钮的文本内容
        public string MenuContent
        {
            get { return _menuContent; }
            set
            {
                _menuContent = value;
                this.OnPropertyChanged("MenuContent");
            }
        }

        private Visibility _msgVisibility = Visibility.Collapsed;       
        /// <summary>
        /// 通知的Visibility
        /// </summary>
        public Visibility MsgVisibility
        {
            get { return _msgVisibility; }
            set
            {
                _msgVisibility = value;
                this.OnPropertyChanged("MsgVisibility");
            }
        }

        private Visibility _deviceNumVisibility = Visibility.Collapsed;   
        /// <summary>
        /// 设备数量通知
        /// </summary>
        public Visibility DeviceNumVisibility
        {
            get { return _deviceNumVisibility; }
            set
            {
                _deviceNumVisibility = value;
                this.OnPropertyChanged("DeviceNumVisibility");
            }
        }

        private Visibility _refreshTips = Visibility.Collapsed;    
        /// <summary>
        /// 显示菜刷新提示
        /// </summary>
        public Visibility RefreshTips
        {
            get { return _refreshTips; }
            set
            {
                _refreshTips = value;
                this.OnPropertyChanged("RefreshTips");
            }
        }

        private bool _isDeviceBtnEnabled= true;   
        /// <summary>
        /// 菜单按钮是否可用
        /// </summary>
        public bool IsDeviceBtnEnabled
        {
            get { return _isDeviceBtnEnabled; }
            set
            {
                _isDeviceBtnEnabled = value;
                this.OnPropertyChanged("IsDeviceBtnEnabled");
            }
        }

        private bool _isOtherEnabled = true;
        /// <summary>
        /// 检查更新，刷新，设置是否可用
        /// </summary>
        public bool IsOtherEnabled
        {
            get { return _isOtherEnabled; }
            set
            {
                _isOtherEnabled = value;
                this.OnPropertyChanged("IsOtherEnabled");
            }
        }

        private string _deviceBtnImg= "/Resources/Image/DeviceImage/device_button.png";
        /// <summary>
        /// 设置按钮Img
        /// </summary>
        public string DeviceBtnImg
        {
            get { return _deviceBtnImg; }
            set
            {
                _deviceBtnImg = value;
                this.OnPropertyChanged("DeviceBtnImg");
            }
        }

        private string _deviceBtnImgHover= "/Resources/Image/DeviceImage/device_button2.png";
        /// <summary>
        /// 设置按钮Img,光标经过
        /// </summary>
        public string DeviceBtnImgHover
        {
            get { return _deviceBtnImgHover; }
            set
            {
                _deviceBtnImgHover = value;
                this.OnPropertyChanged("DeviceBtnImgHover");
            }
        }

        private string _deviceImage="";        
        /// <summary>
        /// 设备图片
        /// </summary>
        public string DeviceImage
        {
            get { return _deviceImage; }
            set
            {
                _deviceImage = value;
                this.OnPropertyChanged("DeviceImage");
            }
        }

        private Thickness _deviceImgThickness = new Thickness(0);
        /// <summary>
        /// 设备图片Margin
        /// </summary>
        public Thickness DeviceImgThickness
        {
            get { return _deviceImgThickness; }
            set
            {
                _deviceImgThickness = value;
                this.OnPropertyChanged("DeviceImgThickness");
            }
        }

        private double _dimgWidth;               
        /// <summary>
        /// 设备图片的宽度
        /// </summary>
        public double DimgWidth
        {
            get { return _dimgWidth; }
            set
            {
                _dimgWidth = value;
                this.OnPropertyChanged("DimgWidth");
            }
        }

        private double _dimgHeight;              
        /// <summary>
        /// 设备图片的高度
        /// </summary>
        public double DimgHeight
        {
            get { return _dimgHeight; }
            set
            {
                _dimgHeight = value;
                this.OnPropertyChanged("DimgHeight");
            }
        }    

        private string _lastScan="";             
        /// <summary>
        /// 设备最近扫描结果
        /// </summary>
        public string LastScan
        {
            get { return _lastScan; }
            set
            {
                _lastScan = value;
                this.OnPropertyChanged("LastScan");
            }
        }

        private string _lastClean="";            
        /// <summary>
        /// 设备最近清理结果
        /// </summary>
        public string LastClean
        {
            get { return _lastClean; }
            set
            {
                _lastClean = value;
                this.OnPropertyChanged("LastClean");
            }
        }

        private string _lastBackup="";           
        /// <summary>
        /// 设备最近备份结果
        /// </summary>
        public string LastBackup
        {
            get { return _lastBackup; }
            set
            {
                _lastBackup = value;
                this.OnPropertyChanged("LastBackup");
            }
        }

        private bool _isLastScanEnabled=true;    
        /// <summary>
        /// 最近扫描的超链接是否可用
        /// </summary>
        public bool IsLastScanEnabled
        {
            get { return _isLastScanEnabled; }
            set
            {
                _isLastScanEnabled = value;
                this.OnPropertyChanged("IsLastScanEnabled");
            }
        }

        private bool _isLastCleanEnabled=true;   
        /// <summary>
        /// 最近清理的超链接是否可用
        /// </summary>
        public bool IsLastCleanEnabled
        {
            get { return _isLastCleanEnabled; }
            set
            {
                _isLastCleanEnabled = value;
                this.OnPropertyChanged("IsLastCleanEnabled");
            }
        }

        private bool _isLastBackupEnabled=true;  
        /// <summary>
        /// 最近备份的超链接是否可用
        /// </summary>
        public bool IsLastBackupEnabled
        {
            get { return _isLastBackupEnabled; }
            set
            {
                _isLastBackupEnabled = value;
                this.OnPropertyChanged("IsLastBackupEnabled");
            }
        }

        /// <summary>
        /// Spinner created in CreateRevolveControl while a device loads. It is exposed through
        /// DeviceRevolveControl and set back to null when loading finishes.
        /// </summary>
        private RevolveControl revolveControl;  
        /// <summary>
        /// 序列控件
        /// </summary>
        private Control _deviceRevolveControl;
        public Control DeviceRevolveControl
        {
            get { return _deviceRevolveControl; }
            set
            {
                _deviceRevolveControl = value;
                this.OnPropertyChanged("DeviceRevolveControl");
            }
        }

        private string _upgradeOrBuyBtnText="";   
        /// <summary>
        /// 免费版和试用版的升级或购买按钮Text
        /// </summary>
        public string UpgradeOrBuyBtnText
        {
            get { return _upgradeOrBuyBtnText; }
            set
            {
                _upgradeOrBuyBtnText = value;
                this.OnPropertyChanged("UpgradeOrBuyBtnText");
            }
        }

        private int _upgradeOrBuyBtnSize;        
        /// <summary>
        /// 升级或关闭按钮的字体尺寸
        /// </summary>
        public int UpgradeOrBuyBtnSize
        {
            get { return _upgradeOrBuyBtnSize; }
            set
            {
                _upgradeOrBuyBtnSize = value;
                this.OnPropertyChanged("UpgradeOrBuyBtnSize");
            }
        }

        

        private string _deviceImgSource="";      
        /// <summary>
        /// 设备图片源，拔出设备，切换到另外一个显示
        /// </summary>
        public string DeviceImgSource
        {
            get { return _deviceImgSource; }
            set
            {
                _deviceImgSource = value;
                this.OnPropertyChanged("DeviceImgSource");
            }
        }

        private string _deviceName="";           
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
        }

        private string _serialNumber="";         
        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                this.OnPropertyChanged("SerialNumber");
            }
        }

        private long _diskTotalCapacity;         
        /// <summary>
        /// 磁盘总容量
        /// </summary>
        public long DiskTotalCapacity
        {
            get { return _diskTotalCapacity; }
            set
            {
                _diskTotalCapacity = value;
                this.OnPropertyChanged("DiskTotalCapacity");
            }
        }
        private long _deviceFree;               
        /// <summary>
        /// 设备空闲容量
        /// </summary>
        public long DeviceFree
        {
            get { return _deviceFree; }
            set
            {
                _deviceFree = value;
                this.OnPropertyChanged("DeviceFree");
            }
        }

        private long _deviceSystemCapacity;      
        /// <summary>
        /// 设备系统占用容量
        /// </summary>
        public long DeviceSystemCapacity
        {
            get { return _deviceSystemCapacity; }
            set
            {
                _deviceSystemCapacity = value;
                this.OnPropertyChanged("DeviceSystemCapacity");
            }
        }

        private long _deviceOtherUsed;          
        /// <summary>
        /// 设备其它占用容量
        /// </summary>
        public long DeviceOtherUsed
        {
            get { return _deviceOtherUsed; }
            set
            {
                _deviceOtherUsed = value;
                this.OnPropertyChanged("DeviceOtherUsed");
            }
        }

        private ScanOptionsViewModel _scanOptionVM;
        /// <summary>
        /// 扫描方式窗体ViewModel
        /// </summary>
        public ScanOptionsViewModel ScanOptionVM
        {
            get { return _scanOptionVM; }
            set
            {
                _scanOptionVM = value;
                this.OnPropertyChanged("ScanOptionVM");
            }
        }

        private OptionsContentViewModel _optionsContentVM;
        /// <summary>
        /// 扫描方式窗体ViewModel
        /// </summary>
        public OptionsContentViewModel OptionsContentVM
        {
            get { return _optionsContentVM; }
            set
            {
                _optionsContentVM = value;
                this.OnPropertyChanged("OptionsContentVM");
            }
        }

        private ScanControl _scanControlView;     
        /// <summary>
        /// 扫描控件View
        /// </summary>
        public ScanControl ScanControlView
        {
            get { return _scanControlView; }
            set
            {
                _scanControlView = value;
                this.OnPropertyChanged("ScanControlView");
            }
        }

        private RestoreListViewModel _restoreListVM;
        /// <summary>
        /// 备份还原控件ViewModel
        /// </summary>
        public RestoreListViewModel RestoreListVM
        {
            get { return _restoreListVM; }
            set
            {
                _restoreListVM = value;
                this.OnPropertyChanged("RestoreListVM");
            }
        }

        private ToolBoxViewModel _toolBoxView;   
        /// <summary>
        /// 吉祥物的ToolBoxViewModel
        /// </summary>
        public ToolBoxViewModel ToolBoxView
        {
            get { return _toolBoxView; }
            set
            {
                _toolBoxView = value;
                this.OnPropertyChanged("ToolBoxView");
            }
        }

        private ResultViewModel _resultVM;
        /// <summary>
        /// 扫描结果ViewModel
        /// </summary>
        public ResultViewModel ResultVM
        {
            get { return _resultVM; }
            set
            {
                _resultVM = value;
                this.OnPropertyChanged("ResultVM");
            }
        }

        private Visibility _optionsVisible;  
        /// <summary>
        /// 设置扫描方式
        /// </summary>
        public Visibility OptionsVisible
        {
            get { return _optionsVisible; }
            set
            {
                _optionsVisible = value;
                this.OnPropertyChanged("OptionsVisible");
            }
        }

        private Visibility _restoreVisible=Visibility.Collapsed;  
        /// <summary>
        /// 备份文件还原主界面
        /// </summary>
        public Visibility RestoreVisible
        {
            get { return _restoreVisible; }
            set
            {
                _restoreVisible = value;
                this.OnPropertyChanged("RestoreVisible");
            }
        }

        private Visibility _toolBoxVisible=Visibility.Collapsed;   
        /// <summary>
        /// 设置ToolBox界面
        /// </summary>
        public Visibility ToolBoxVisible
        {
            get { return _toolBoxVisible; }
            set
            {
                _toolBoxVisible = value;
                this.OnPropertyChanged("ToolBoxVisible");
            }
        }

        #region 绑定命令
        /// <summary>
        /// Each read of a command property builds a fresh RelayCommand around the matching method.
        /// The setters store into private fields that the getters do not read.
        /// </summary>
        public ICommand UpgradeCommand
        {
            get
            {
                return new RelayCommand(param => this.UpgradeCommandMethod());
            }
            set
            {
                _upgradeCommand = value;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(param => this.RefreshDeviceInfoMethod());
            }
            set
            {
                _refreshCommand = value;
            }
        }

        public ICommand DeviceInfoCommand
        {
            get
            {
                return new RelayCommand(param => this.ShowDeviceInfoMethod());
            }
            set
            {
                _deviceInfoCommand = value;
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                return new RelayCommand(param => this.ExitDeviceMethod());
            }
            set
            {
                _exitCommand = value;
            }
        }

        public ICommand CheckUpdateCommand
        {
            get
            {
                return new RelayCommand(param => this.CheckUpdateMethod());
            }
            set
            {
                _checkUpdateCommand = value;
            }
        }
        
        #endregion 绑定命令

        #endregion 属性

        #region 方法

        /// <summary>
        /// Needs the main window view model only to subscribe to device removal. The device passed
        /// in becomes the current _ipod until a menu click replaces it.
        /// </summary>
        public DeviceFrameViewModel(MainWindowViewModel mainwindowvm, IPod ipod)
        {
            this._ipod = ipod;
            this.MenuContent = "Menu";
            // Unplugging is routed here: the main window raises RemoveDeviceEvent with the serial
            // number and gets back whether any device remains connected.
            mainwindowvm.RemoveDeviceEvent += new MainWindowViewModel.RemoveDeviceHanlder(mainwindowvm_RemoveDeviceEvent);

            DeviceIPodManage manage = DeviceIPodManage.CreateInstence();
            // Takes the manager's dictionary by reference, so this view model and the manager
            // share one device list.
            this.PodDictionary = manage.PodDictionary;

            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            // Records that the device frame is now the visible view. SetDeviceInfoToViewContent
            // and RemoveDeviceInfo branch on this StayView value.
            wob.StayView = CurrentStayView.DeviceFrameView;
            ReadScanCleanAndBackupLastTime();
            
            // ToolBoxView is still null here on a fresh instance, so the toolbox view model is
            // always created once during construction.
            if (this.ToolBoxView == null)
            {
                ToolBoxViewModel tb = new ToolBoxViewModel();
                this.ToolBoxView = tb;
            }

            // The button text and the minimum segment width both depend on language resources, so
            // both are computed before any capacity data is loaded.
            SetUpgradeOrBuyButton();
            SetRectMinWidth();

        }

        /// <summary>
        /// 设置容量条矩形最小宽度
        /// </summary>
        private void SetRectMinWidth()
        {
            // Both segment labels are measured at roughly 10 pixels per character plus 20 pixels
            // of padding. Labels of 10 characters or fewer keep the default 100. Example: labels
            // of 14 and 8 characters give 14 * 10 + 20 = 160.
            string systemText = LanguageResManager.GetResourceValue("text_id_9");
            string otherText = LanguageResManager.GetResourceValue("text_id_73");

            if (systemText.Length > 10 || otherText.Length > 10)
            {
                if (systemText.Length > otherText.Length)
                {
                    this._rectMinWidth = systemText.Length * 10 + 20;
                }
                else
                {
                    this._rectMinWidth = otherText.Length * 10 + 20;
                }
            }
            else
            {
                this._rectMinWidth = 100;
            }
        }

        /// <summary>
        /// 设置升级或购买按钮
        /// </summary>
        public void SetUpgradeOrBuyButton()
        {
            // Demo and Free each get their own resource text. Any other level leaves
            // UpgradeOrBuyBtnText unchanged, which starts as an empty string.
            ConfigDataManage manage = ConfigDataManage.CreateInstence();
            if (manage.UseLevel == UseLevelType.Demo)
            {
                this.UpgradeOrBuyBtnText = LanguageResManager.GetResourceValue("button_id_31");
            }
            else if (manage.UseLevel == UseLevelType.Free)
            {
                this.UpgradeOrBuyBtnText = LanguageResManager.GetResourceValue("button_id_13");
            }

            // Long captions get a smaller font so they fit the button. A 12-character text gets
            // size 14, while an empty or 6-character text gets 18.
            if (this.UpgradeOrBuyBtnText.Length > 10)
            {
                this.UpgradeOrBuyBtnSize = 14;
            }
            else
            {
                this.UpgradeOrBuyBtnSize = 18;
            }
        }

        /// <summary>
        /// 加载显示 设备信息
        /// </summary> 
        public void LoadDeviceInfo()
        {
            //检查设备已经注册，不再显示[升级按钮]
            VerifyIsRegister();
            //加载设备基本信息
            LoadDeviceBaseInfo();
            //加载设备图片
            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            // While the result view is showing, its interior image stays in place and the default
            // device picture is not loaded over it.
            if (wob.StayView != CurrentStayView.ResultView)
            {
                LoadDeviceImage();
            } 
            //加载磁盘容量信息
            LoadCapacityInfo();
            //加载Option控件View
            LoadOptionControlView();
            //读取设备 扫描，清理，备份时间
            ReadScanCleanAndBackupLastTime();
        }

        /// <summary>
        /// 检查设备是否注册
        /// </summary>
        private void VerifyIsRegister()
        {
            // A non-Pro level counts as registered only when the activation manager reports
            // IsActivate. Pro is treated as registered outright. Either way the upgrade button is
            // hidden and its width goes to the capacity bar.
            ConfigDataManage config = ConfigDataManage.CreateInstence();
            if (config.UseLevel != UseLevelType.Pro)
            {
                ActivateManager manage = ActivateManager.CreateInstence();
                if (manage.IsActivate)
                {
                    // Adds to the current width rather than setting it. Calling this twice without
                    // a reset to 618 would add 153 twice.
                    this.CapacityBorderWidth += this._growVal;
                    this.UpgradeBtnVisible = Visibility.Collapsed;
                }
            }
            else
            {
                this.CapacityBorderWidth += this._growVal;
                this.UpgradeBtnVisible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 加载设备图片
        /// </summary>
        private void LoadDeviceImage()
        {
            string drawerPath = "";
            var iPodFamily = _ipod.DeviceInfo.Family;
            // The picture is chosen by the product-type string: the first substring test selects
            // the tablet drawing, the second (on Family) the phone drawing, and anything else
            // falls to the third. A null ProType leaves the image, margin and size untouched.
            if (_ipod != null && _ipod.DeviceInfo.ProType != null)
            {
                if (_ipod.DeviceInfo.ProType.Contains("iPad"))
                {
                    drawerPath = "d_ipad";
                }
                else if (iPodFamily.ToString().Contains("iPhone"))
                {
                    drawerPath = "d_iphone";
                }
                else
                {
                    drawerPath = "d_itouch";
                }

                // Margin and size are set along with the image so they match whichever interior
                // image SetInteriorImage may have shown before.
                this.DeviceImgThickness = GetImageThickness();
                this.DeviceImage =LanguageResManager.GetResourceValue(drawerPath);
                this.DimgWidth = 52;
                this.DimgHeight = 56;

            }
        }

        /// <summary>
        /// 加载设备信息
        /// </summary>
        private void LoadDeviceBaseInfo()
        {
            this.DeviceName = this._ipod.DeviceInfo.DeviceName;
            this.SerialNumber = this._ipod.DeviceInfo.SerialNumber;
        }

        /// <summary>
        /// 给容量条赋值
        /// </summary>
        public void LoadCapacityInfo()
        {
            // Capacity comes straight from the device's reported figures. "Other used" is not
            // reported and is derived by subtraction.
            this.DiskTotalCapacity = this._ipod.DeviceInfo.TotalDiskCapacity;
            this.DeviceFree = this._ipod.DeviceInfo.TotalDataAvailable;
            this.DeviceSystemCapacity = this._ipod.DeviceInfo.TotalSystemCapacity;
            // Everything that is neither free nor system counts as other. Example: total 64 GB,
            // free 40 GB, system 8 GB leaves 16 GB.
            this.DeviceOtherUsed = this.DiskTotalCapacity - this.DeviceFree - this.DeviceSystemCapacity;

            // With a zero total, for example after ClearZearMethod or before the device reports,
            // the width computation is skipped so no ratio is divided by zero. The segment widths
            // stored in RectSliderAnimation keep their previous values.
            if (DiskTotalCapacity == 0)
            {
                return;
            }
            ComputeCapacityRectWidth();
        }

        /// <summary>
        /// 设置容量条宽度
        /// </summary>
        private void ComputeCapacityRectWidth()
        {
            // Three minimum widths are reserved first and only the rest is shared in proportion to
            // capacity. Example: 618 - 3 * 100 = 318 pixels to distribute.
            double notMinWidth = this.CapacityBorderWidth - this._rectMinWidth * 3;    //除去3个最小矩形，剩余的宽度,计算这个宽度的比例

            double systemActulWidth = 0;
            double otherActulWidth = 0;
            double freeActulWidth = 0;

            //计算 系统数据的宽度
            RectSliderAnimation rsa = RectSliderAnimation.CreateInstence();
            // Segments whose capacity is zero or negative are not written, so RectSliderAnimation
            // keeps whatever value it already had for them.
            if (this.DeviceSystemCapacity > 0)
            {
                // Ratio is rounded to four decimals. Example: 8 GB of 64 GB gives 0.125, so the
                // width is 0.125 * 318 + 100 = 139.75.
                double systemRatio = Math.Round(((double)DeviceSystemCapacity / (double)DiskTotalCapacity),4);
                systemActulWidth = systemRatio * notMinWidth + this._rectMinWidth;
                rsa.SystemWidth = systemActulWidth;
            }

            //计算 其它占用数据的宽度
            if (this.DeviceOtherUsed > 0)
            {
                double otherRatio = Math.Round(((double)DeviceOtherUsed / (double)DiskTotalCapacity),4);
                // Continuing the example, 16 GB of 64 GB gives 0.25 * 318 + 100 = 179.5.
                otherActulWidth = otherRatio * notMinWidth + this._rectMinWidth; ;
                rsa.OtherWidth = otherActulWidth;
            }

            if (this.DeviceFree > 0)
            {
                //计算空闲空间数据的宽度
                double freeRatio = Math.Round(((double)DeviceFree / (double)DiskTotalCapacity),4);
                // The free segment is made 2 pixels narrower. Example: 40 GB of 64 GB gives 0.625
                // * 318 + 100 - 2 = 296.75, so the three segments total 616 of the 618 pixels.
                freeActulWidth = freeRatio * notMinWidth + this._rectMinWidth-2;
                rsa.FreeWidth = freeActulWidth ;
            }            
        }
    
        /// <summary>
        /// 设备验证通过后，把设备工具机的信息复制到SyncDevice那边
        /// </summary>
        /// <param name="ipod"></param>
        private void CopyDeviceCapacity(IPod ipod)
        { 
            // Starts a file-system-only AirSync for the device just added. Its asset metrics
            // arrive later through SyncAssetMetricsEvent on whatever thread the sync raises them.
            if (ipod != null)
            {
                this._syncIPod = ipod;
                // The handler is attached before the sync starts so the first metrics event is not
                // missed. The handler detaches itself on that first event.
                this._syncIPod.SyncAssetMetricsEvent += new IPod.SyncAssetMetricsHandler(SyncAssetMetricsEvent);

                //启动线程任务,拷贝过程
                this._refreshAriy = new AirSync(this._syncIPod, SyncCtrType.FileSystemOnly);
                this._refreshAriy.StartAirSync();
            }
        }

        /// <summary>
        /// 拷贝事件响应
        /// </summary>
        /// <param name="assetMetrices"></param>
        private void SyncAssetMetricsEvent(object assetMetrices)
        {
            // Only the first metrics event is handled: the handler unsubscribes and stops the
            // device service. Removal works with a new delegate because delegates compare equal by
            // target and method.
            if (this._refreshAriy != null && this._syncIPod != null)
            {
                this._syncIPod.SyncAssetMetricsEvent -= new IPod.SyncAssetMetricsHandler(SyncAssetMetricsEvent);
                this._syncIPod.ManualStopIOS5Service();
            }

            if (assetMetrices != null &&  this._syncIPod != null)
            {
                // Metrics that are not a non-empty string-keyed dictionary are ignored and nothing
                // is written.
                Dictionary<string,object> dictMain = assetMetrices as Dictionary<string,object>;
                if (dictMain != null && dictMain.Count > 0)
                { 
                    //保存日志
                    string ErrorPath = string.Empty;
                    // Output goes to an ErrorLog folder under the application data path. An empty
                    // data path skips writing entirely.
                    string appCommonAppDataPath = CommonTools.GetAPPDATAPath();
                    if (!string.IsNullOrEmpty(appCommonAppDataPath))
                    {
                        ErrorPath = Path.Combine(appCommonAppDataPath, "ErrorLog");                        
                    }

                    //记录计算外围设备的文件
                    if (!string.IsNullOrEmpty(ErrorPath))
                    {
                        try
                        {
                            // One binary plist per device, named after its serial number. An
                            // existing file is deleted first so writeBinary always starts from a
                            // fresh file. Any I/O or plist error is only logged.
                            string fileName = string.Format("{0}.plist", this._syncIPod.DeviceInfo.SerialNumber);
                            string pListFile = Path.Combine(ErrorPath, fileName);
                            if (File.Exists(pListFile))
                            {
                                File.Delete(pListFile);
                            }

                            PListReadWrite.writeBinary(dictMain, pListFile);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                }
            }
                
        }

        /// <summary>
        /// 设置设备信息到View中
        /// </summary>
        /// <param name="serialnumber">设备序列号</param>
        /// <param name="ipod">设备</param>
        public void SetDeviceInfoToViewContent(string serialnumber, IPod ipod)
        {
            // Called once per newly connected device. The branch depends on whether this is the
            // first device in the shared dictionary, which is checked before the new device is
            // added to it.
            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            // First device: the switcher menu button stays disabled because there is nothing to
            // switch to, and this device becomes the one shown.
            if (this.PodDictionary.Count == 0)
            {
                //第一次插入信息
                this.IsDeviceBtnEnabled = false;
                this.ShowSerialNumber = serialnumber;

                AddDeviceInfoToMenuCollection(serialnumber, ipod);
            }
            else
            {
                // Later devices only reveal the device-count badge and enable the menu button
                // while the device frame is the visible view. From other views just the menu entry
                // is added.
                if (wob.StayView== CurrentStayView.DeviceFrameView)
                {
                    this.DeviceNumVisibility = Visibility.Visible;
                    this.IsDeviceBtnEnabled = true;
                }
                //在menuCollection增加一项
                AddDeviceInfoToMenuCollection(serialnumber, ipod);
            }

            // A serial number already present keeps its existing IPod entry, while a menu item is
            // still appended for it above.
            if (!this.PodDictionary.ContainsKey(serialnumber))
            {
                this.PodDictionary.Add(serialnumber, ipod);
            }

            // Stops the loading spinner, but only when the frame is visible.
            if (wob.StayView == CurrentStayView.DeviceFrameView)
            {
                this.DeviceLoadNoticeToView(DeviceLoadStatus.Finished);
            }
            // Menu button caption shows the number of devices. Example: two menu items give "2".
            this.MenuContent = MenuCollection.Count.ToString();
            // Every added device starts its own metrics sync. _syncIPod and _refreshAriy then
            // refer to the newest one.
            CopyDeviceCapacity(ipod);
        }

        /// <summary>
        /// 设备状态通知
        /// </summary>
        /// <param name="status">Loading或Finished</param>
        public void DeviceLoadNoticeToView(DeviceLoadStatus status)
        {
            // Loading shows the spinner and Finished removes it. Any other status changes nothing.
            switch (status)
            {
                case DeviceLoadStatus.Loading:
                    CreateRevolveControl(true);
                    break;
                case DeviceLoadStatus.Finished:
                    CreateRevolveControl(false);
                    break;
            }
        }

        /// <summary>
        /// 相应MianWindow的委托事件,当用户拔出设备时，主界面控制移除设备信息
        /// </summary>
        /// <param name="serialnumber">从主界面发送过来的序列号</param>
        /// <returns>DeviceViewStatus</returns>
        DeviceViewStatus mainwindowvm_RemoveDeviceEvent(string serialnumber)
        {
            // Pass-through so the main window's delegate gets RemoveDeviceInfo's result.
            return RemoveDeviceInfo(serialnumber);
        }

        /// <summary>
        /// 移除设备信息
        /// </summary>
        /// <param name="serialnumber"></param>
        /// <returns>DeviceViewStatus</returns>
        DeviceViewStatus RemoveDeviceInfo(string serialnumber)
        {
            // Starts as Connections, so a serial number not found in the menu reports that devices
            // remain connected and changes nothing.
            DeviceViewStatus viewstatus = DeviceViewStatus.Connections;

            // Deferred LINQ query. Count() and First() below each re-run it against the
            // collection's current contents.
            var Model =(from m in MenuCollection
                        where m.SerialNumber == serialnumber
                        select m);

            if (Model != null && Model.Count() > 0)
            {
                //1,在菜单中移除被拔出设备记录
                MenuCollection.Remove(Model.First());
                //2，在设备列表移除信息
                if (PodDictionary.ContainsKey(serialnumber))
                {
                    PodDictionary.Remove(serialnumber);
                }

                // With one device left there is nothing to switch to, so the menu button and badge
                // are hidden and an open menu is slid shut.
                if (MenuCollection.Count == 1)
                {
                    this.IsDeviceBtnEnabled = false;        //隐藏菜单按钮
                    this.DeviceNumVisibility = Visibility.Collapsed;      //Visibility="{Binding Path=DeviceNumVisibility}"
                    MenuSliderAnimation msa = MenuSliderAnimation.CreateInstence();
                    msa.CloseMenuAnimation();
                }

                this.MenuContent = MenuCollection.Count().ToString(); ;

                // If devices remain, the status stays Connections. If the removed device was the
                // one displayed, the view switches to the first remaining device.
                if (MenuCollection.Count > 0)
                {
                    viewstatus = DeviceViewStatus.Connections;

                    //把需要显示的设备信息清空
                    if (ShowSerialNumber == serialnumber)
                    {
                        //删除被拔出的设备信息显示
                        var menuvm = MenuCollection.First();
                        // During a scan or clean progress view the switch is delayed by 0.8
                        // seconds through WaitOnTick, so windows still open over the frame can
                        // close before the displayed data is replaced. Otherwise the switch
                        // happens at once.
                        if (menuvm != null)
                        {
                            WindowObjectManage wob = WindowObjectManage.CreateInstence();
                            if (wob.StayView == CurrentStayView.ProgressView)
                            {
                                //进度条已经启动，加载进度条的View
                                DispatcherTimer timer = new DispatcherTimer();
                                timer.Tick += new EventHandler(WaitOnTick);
                                timer.Interval = TimeSpan.FromSeconds(0.8);
                                timer.Start();
                            }
                            else
                            {
                                //进度条未启动，显示未删除的
                                MenuOnClickCommand(menuvm.SerialNumber);
                            }                           
                        }
                    }
                }
                else
                {
                    //无连接设备
                    viewstatus = DeviceViewStatus.NoConnection;
                }
            }

            return viewstatus;
        }

        /// <summary>
        /// 解决RestoreView还没有关闭的时候，主窗体数据已经清除了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaitOnTick(object sender, EventArgs e)
        {
            // The timer is stopped on its first tick so the switch runs only once. The first menu
            // item is read at tick time, not when the timer was started.
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            // Uses whatever device is first after any further removals during the 0.8 second wait.
            MenuViewModel menuvm = MenuCollection.First();
            MenuOnClickCommand(menuvm.SerialNumber);
        }

        /// <summary>
        /// 在菜单的ObservableCollection增加一项
        /// </summary>
        /// <param name="serialnumber"></param>
        /// <param name="ipod"></param>
        private void AddDeviceInfoToMenuCollection(string serialnumber, IPod ipod)
        {
            //把item信息加载到MenuCollection中
            MenuViewModel menuvm = new MenuViewModel();
            // The entry is keyed by the serial number passed in, which RemoveDeviceInfo and the
            // separator logic compare against.
            menuvm.SerialNumber = serialnumber;
            menuvm.DeviceName = ipod.DeviceInfo.DeviceName;
            string drawerPath = "";
            var iPodFamily = ipod.DeviceInfo.Family;
            
            // Icons and the click command are only set when ProType is non-null. Otherwise the
            // entry is added with a name but no icon and no click action.
            if (ipod != null && ipod.DeviceInfo.ProType != null)
            {
                if (ipod.DeviceInfo.ProType.Contains("iPad"))
                {
                    drawerPath = "ipad";
                }
                else if (iPodFamily.ToString().Contains("iPhone"))
                {
                    drawerPath = "iphone";
                }
                else
                {
                    drawerPath = "ipod";
                }

                // Icon resource keys are built from the family word. For example, the tablet case
                // produces menu_ipad_icon, menu_ipad_hover_icon and menu_ipad_pressed_icon.
                menuvm.DeviceIcon = LanguageResManager.GetResourceValue(string.Format("menu_{0}_icon",drawerPath));
                menuvm.DeviceHoverIcon = LanguageResManager.GetResourceValue(string.Format("menu_{0}_hover_icon",drawerPath));
                menuvm.DevicePressedIcon = LanguageResManager.GetResourceValue(string.Format("menu_{0}_pressed_icon",drawerPath));

                
                // The lambda captures this menu item, so a click switches to whichever serial
                // number the item holds at click time.
                menuvm.ClickCommand = new RelayCommand(param => this.MenuOnClickCommand(menuvm.SerialNumber));
            }

            MenuCollection.Add(menuvm);
        }

        /// <summary>
        /// 设置菜单中分隔线
        /// </summary>
        public void SetMenuDeviceSeparateLine()
        {
            // The separator under the last visible entry is hidden, and every other entry, hidden
            // ones included, shows its separator. Visibility comes from IsMenuContent, so the
            // result reflects what HiddenCurrShowMenuContent last set.
            if (this.MenuCollection != null)
            {
                // Matching against lastModel is by serial number, so two entries sharing a serial
                // number would both lose their separator.
                var Model = (from m in this.MenuCollection
                             where m.IsMenuContent == Visibility.Visible
                             select m);
                if (Model != null && Model.Count() > 0)
                {
                    //最后的需要显示信息，其中的分隔线应该隐藏
                    MenuViewModel lastModel = Model.Last();

                    foreach(var m in this.MenuCollection)
                    {
                        if (m.SerialNumber != lastModel.SerialNumber)
                        {
                            m.IsLine = Visibility.Visible;
                        }
                        else
                        {
                            m.IsLine = Visibility.Collapsed;
                        }
                    }
                }
            }   
        }

        /// <summary>
        /// 隐藏当前显示的菜单信息
        /// </summary>
        public void HiddenCurrShowMenuContent()
        {
            // Hides the menu entry of the device being shown, so the menu lists only the other
            // devices. All others are made visible again.
            if (this.MenuCollection != null)
            {
                foreach (MenuViewModel item in this.MenuCollection)
                {
                    if (item.SerialNumber == ShowSerialNumber)
                    {
                        item.IsMenuContent = Visibility.Collapsed;
                    }
                    else
                    {
                        item.IsMenuContent = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// 菜单列切换设备信息命令
        /// </summary>
        /// <param name="serialnumber">设备序列号</param>
        public void MenuOnClickCommand(string serialnumber)
        {
            // Switching is ignored when the serial number is not in the shared dictionary or maps
            // to null.
            if (PodDictionary != null && PodDictionary.ContainsKey(serialnumber))
            {
                IPod ipod = PodDictionary[serialnumber];
                if (ipod != null)
                {
                    // Width goes back to its base before LoadDeviceInfo, so VerifyIsRegister adds
                    // the register bonus exactly once. Example: 618 + 153 = 771 for a registered
                    // copy.
                    this.CapacityBorderWidth = 618;

                    this.ShowSerialNumber = serialnumber;
                    // From here on every load method reads the newly selected device.
                    _ipod = ipod;

                    //清理当前选择设备的信息
                    this.rectslider = this.ClearRectAllStatus();
                
                    //加载切换设置的信息
                    this.LoadDeviceInfo();
                    //关闭菜单
                    MenuSliderAnimation msa = MenuSliderAnimation.CreateInstence();
                    msa.CloseMenuAnimation();
                    // The completion handler is attached before the animation starts. On
                    // completion it detaches itself and lifts the click-blocking overlay.
                    this.rectslider.AnimationCompleteEvent += new RectSliderAnimation.AnimationCompleteHandle(rectslider_AnimationCompleteEvent);
                 
                    // Plays the segment widths that LoadDeviceInfo stored in the animation
                    // singleton.
                    this.rectslider.StartAnimation();

                }
            }
        }

        /// <summary>
        /// 重置设备容量条矩形宽度
        /// </summary>
        public void ResetCapacityRectWidth()
        {
            // Reanimates only when a label needs more room than the current minimum width.
            // Example: a 12-character label needs 12 * 10 + 20 = 140, which exceeds 100, so widths
            // are recomputed.
            string systemText = LanguageResManager.GetResourceValue("text_id_9");
            string otherText = LanguageResManager.GetResourceValue("text_id_73");
            int sminwith = systemText.Length * 10 + 20;
            int ominwith = otherText.Length * 10 + 20;
            if (sminwith > this._rectMinWidth || ominwith > this._rectMinWidth)
            {
                // The shared animation instance is stored in rectslider so the completion handler
                // can detach from the same object.
                this.rectslider = RectSliderAnimation.CreateInstence();
                   //重新设置MinWidth
                SetRectMinWidth();
                //加载容量条度数
                LoadCapacityInfo();
                // The current rectangle sizes are backed up and the width dictionary cleared
                // before the animation starts again.
                this.rectslider.BackUpRectSize();
                this.rectslider.ClearDictionary();
                this.rectslider.AnimationCompleteEvent += new RectSliderAnimation.AnimationCompleteHandle(rectslider_AnimationCompleteEvent);
               
                this.rectslider.StartAnimation();
            }
        }

        /// <summary>
        /// Runs when the capacity-bar animation ends. It detaches itself so later animations do not
        /// call it twice, then removes the overlay set in RefreshDeviceInfoMethod.
        /// </summary>
        private void rectslider_AnimationCompleteEvent()
        {
            this.rectslider.AnimationCompleteEvent -= new RectSliderAnimation.AnimationCompleteHandle(rectslider_AnimationCompleteEvent);
            ShieldManyTimesClick(false);
        }

        /// <summary>
        /// 移除当前显示设备信息中的矩形动画条,返回主界面的clear功能
        /// </summary>
        private RectSliderAnimation ClearRectAllStatus()
        {
            // Backs up the current rectangle sizes, clears the stored widths and zeroes the
            // capacity figures. It returns the shared animation so callers can attach to its
            // completion.
            RectSliderAnimation rsa = RectSliderAnimation.CreateInstence();
            rsa.BackUpRectSize();
            rsa.ClearDictionary();
            // With DiskTotalCapacity at zero, a LoadCapacityInfo call made before the device
            // reports again skips the width computation.
            ClearZearMethod();
            return rsa;
        }

        /// <summary>
        /// 容量数值归0
        /// </summary>
        private void ClearZearMethod()
        {
            // Zeroing goes through the properties so the bound capacity display updates.
            this.DiskTotalCapacity = 0;
            this.DeviceFree = 0;
            this.DeviceSystemCapacity = 0;
            this.DeviceOtherUsed = 0;
        }

        /// <summary>
        /// 创建RevolveControl
        /// </summary>
        private void CreateRevolveControl(bool IsLoading)
        {
            // Fixed 86-pixel spinner with half that as its radius, so it rotates around its
            // centre.
            if (IsLoading)
            {
                this.revolveControl = new RevolveControl();
                this.revolveControl.RevolveWidth = 86;
                this.revolveControl.RevolveHeight = 86;
                this.revolveControl.RevolveRadius = 43;
                this.revolveControl.RevolveImage = "/Resources/device_loadding.png";
            }
            else
            {
                // Setting null removes the spinner from the bound content area.
                this.revolveControl = null;
            }
            // A new spinner instance is created on every Loading call.
            this.DeviceRevolveControl = revolveControl;
        }

        /// <summary>
        /// 加载设备扫描ViewModel
        /// </summary>
        private void LoadOptionControlView()
        {
            // The scan type chosen before the reload is kept across the new options view model. On
            // the first load it is None.
            ScanType scanType = ScanType.None;
            if (this.ScanOptionVM != null)
            {
                scanType = this.ScanOptionVM._scanType;
            }
         
            // A new ScanOptionsViewModel replaces the old one on every device load. The options
            // content is then built from it.
            this.ScanOptionVM = new ScanOptionsViewModel();
            this.ScanOptionVM._scanType=scanType;
            CreateOptionsContentViewModel(scanType);
        }

        /// <summary>
        /// 加载设备扫描ViewModel
        /// </summary>
        public void LoadOptionControlView(ScanType scantype)
        {
            this.ScanOptionVM = new ScanOptionsViewModel();
            this.ScanOptionVM._scanType = scantype;
            CreateOptionsContentViewModel(scantype);
        }

        /// <summary>
        /// Builds the options content for the current ScanOptionVM and links it both to this view
        /// model and back into ScanOptionVM.
        /// </summary>
        private void CreateOptionsContentViewModel(ScanType scantype)
        {
            OptionsContentViewModel optionvm = this.ScanOptionVM.SetOptionsContentView();
            FrameSliderAnimation fsa = FrameSliderAnimation.CreateInstence();
            // Content data and the interior image are only loaded when the frame slider is on view
            // index 1 and a scan type has been chosen. Otherwise the content view model is
            // attached empty.
            if (fsa.CurrViewIndex == 1 && scantype != ScanType.None)
            {                
                if(ScanOptionVM != null)
                {
                    SetInteriorImage(ScanOptionVM._scanType,false);
                }
                optionvm.LoadOptionsContentViewData(scantype);
            }
            // Both references must point to the same instance, since the frame binds
            // OptionsContentVM while ScanOptionVM works through _optionvm.
            this.OptionsContentVM = optionvm;
            this.ScanOptionVM._optionvm = optionvm;
        }

        /// <summary>
        /// 刷新设备信息命令
        /// </summary>
        public void RefreshDeviceInfoMethod()
        {
            // Refresh sequence: block clicks, clear the bar, show the tip and ask the device to
            // refresh. After one second TimerOnTick reselects the device, which reloads all data
            // and lifts the block when the bar animation ends.
            if (this._ipod != null)
            {
                //界面布局参数初始值
                this.CapacityBorderWidth = 618;
                //检查设备已经注册，不再显示[升级按钮]
                SoftwareInfo soft = SoftwareInfo.getInstence();
                // This width is replaced when TimerOnTick calls MenuOnClickCommand, which resets
                // to 618 and lets VerifyIsRegister add the bonus.
                if (soft.IsRegister)
                {
                    this.CapacityBorderWidth += this._growVal;
                }  
                
                // The overlay stays until rectslider_AnimationCompleteEvent runs after the
                // reselection.
                ShieldManyTimesClick(true);
                //清空当前设备信息
                ClearRectAllStatus();
                //显示提示信息
                this.RefreshTips = Visibility.Visible;
                // The device's information is refreshed here, and the later reselection reads the
                // updated values.
                this._ipod.RefreshDeviceInfo();

                //1秒后Hidden提示信息
                DispatcherTimer timer = new DispatcherTimer();
                // One-shot one-second delay. TimerOnTick stops the timer on its first tick.
                timer.Tick += new EventHandler(TimerOnTick);
                timer.Interval = TimeSpan.FromSeconds(1.0);
                timer.Start();
            }
        }

        /// <summary>
        /// Hides the refresh tip and reselects the current device by serial number. That goes
        /// through the full MenuOnClickCommand reload and animation.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            this.RefreshTips = Visibility.Collapsed;

            //刷新信息完成，菜单重新加载
            MenuOnClickCommand(this._ipod.DeviceInfo.SerialNumber);
        }

        /// <summary>
        /// 显示设备信息
        /// </summary>
        private void ShowDeviceInfoMethod()
        {
            if (this._ipod != null)
            {
                // Modal dialog owned by the main window when one is registered, so it stays on top
                // of it and blocks it.
                SettingViewModel svm = new SettingViewModel(this._ipod);
                DeviceSettingWindow dsw = new DeviceSettingWindow();
                dsw.DataContext = svm;
                WindowObjectManage wob = WindowObjectManage.CreateInstence();
                if (wob.MainWindowObject != null)
                {
                    dsw.Owner = wob.MainWindowObject;
                }
                dsw.ShowDialog();
            }
        }
      
        /// <summary>
        /// 退出设备
        /// </summary>
        private void ExitDeviceMethod()
        {
            // Asks the main window to disconnect the displayed device. The request comes back as
            // RemoveDeviceEvent into RemoveDeviceInfo.
            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            if (wob.MainViewModelObject != null)
            {
                MainWindowViewModel mvm = wob.MainViewModelObject;
                // SerialNumber is the displayed device's serial number as set by
                // LoadDeviceBaseInfo.
                mvm.RemoveConnected(SerialNumber);
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void CheckUpdateMethod()
        {
            // The update data is loaded before the modal window opens. After it closes,
            // IsNeedUpdate decides whether the main view model starts the product update.
            UpdateWindow uw = new UpdateWindow();
            UpdateViewModel uvm = new UpdateViewModel(false);
            uvm.InitUpdateData();
            uw.DataContext = uvm;

            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            if (wob.MainWindowObject != null)
            {
                uw.Owner = wob.MainWindowObject;
            }
            uw.ShowDialog();
            if (uvm.IsNeedUpdate)
            {
                if (wob.MainViewModelObject != null)
                {
                    MainWindowViewModel vm = wob.MainViewModelObject;
                    if (vm != null)
                    {
                        vm.NeedUpdateProduct();
                    }
                }
            }
            
        }

        /// <summary>
        /// /屏蔽设备刷新过程中多次点击
        /// </summary>
        /// <param name="isVisible"></param>
        private void ShieldManyTimesClick(bool isVisible)
        {
            // The overlay is changed only when both the main view model and the main window are
            // registered with WindowObjectManage.
            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            if (wob.MainViewModelObject != null)
            {
                MainWindow mw = wob.MainWindowObject;
                if (mw != null)
                {
                    // true shows blockBorder over the main window to swallow clicks, and false
                    // hides it.
                    if (isVisible)
                    {
                        mw.blockBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        mw.blockBorder.Visibility = Visibility.Collapsed;
                    }
                }
            }            
        }

        /// <summary>
        /// 升级命令
        /// </summary>
        private void UpgradeCommandMethod()
        {
            // Modal upgrade dialog. Registration is checked only after the dialog closes.
            UpgradeViewModel uvm = new UpgradeViewModel();
            UpgradeWindow upWindow = new UpgradeWindow();
            upWindow.DataContext = uvm;
            WindowObjectManage wob = WindowObjectManage.CreateInstence();

            if (wob.MainWindowObject != null)
            {
                upWindow.Owner = wob.MainWindowObject;
            }

            upWindow.ShowDialog();

            // On successful registration the upgrade button is hidden and its space goes to the
            // capacity bar. The main window title is then refreshed.
            if (upWindow.IsRegister)
            {
                this.UpgradeBtnVisible = Visibility.Collapsed;
                RegisterSuccessUpdateCapacityLayout();
                //重新绑定菜单
                MainWindow mw = wob.MainWindowObject;
                if (mw != null)
                {
                    mw.SetWindowTitle();
                }
            }           
        }

        /// <summary>
        /// 设置界面布局参数：当前设备界面显示容量条容量
        /// </summary>
        public void RegisterSuccessUpdateCapacityLayout()
        {
            // Adds the bonus to the current width. Example: 618 becomes 771, and the segments are
            // recomputed from the existing capacity figures with 771 - 300 = 471 pixels to share.
            this.CapacityBorderWidth+=this._growVal;
            RectSliderAnimation rsa = RectSliderAnimation.CreateInstence();
            // Stored widths are cleared before recomputing so the animation plays only the new
            // values.
            rsa.ClearDictionary();
            ComputeCapacityRectWidth();
            rsa.StartAnimation();  
        }

        /// <summary>
        /// 读取并加载 最后扫描日期
        /// </summary>
        public void ReadScanCleanAndBackupLastTime()
        {
            // Each label is rebuilt from its resource prefix plus a space, so repeated calls do
            // not append twice. Nothing happens without a current device.
            if (this._ipod != null)
            {
                this.LastScan = LanguageResManager.GetResourceValue("text_id_13") + " ";
                this.LastClean =LanguageResManager.GetResourceValue("text_id_14") + " ";
                this.LastBackup =LanguageResManager.GetResourceValue("text_id_15") + " ";

                string lastrecord =LanguageResManager.GetResourceValue("text_id_425");

                // Per-device record of the last scan, clean and backup, keyed by the names of the
                // RecordType values.
                Dictionary<string, object> CleanRecordData = ToolsHelpeView.ReadRecordLastTimeFile(this._ipod);

                if (CleanRecordData != null && CleanRecordData.Count > 0)
                {

                    // Keys are the enum member names, so renaming a RecordType member would stop
                    // earlier records from matching.
                    string recordScan = RecordType.LastScan.ToString();
                    string recordClean = RecordType.LastClean.ToString();
                    string recordBackup = RecordType.LastBackup.ToString();

                    string value = "";

                    // With any record present, all three links start enabled. A missing key leaves
                    // its label as the bare prefix.
                    this.IsLastScanEnabled = true;
                    this.IsLastCleanEnabled = true;
                    this.IsLastBackupEnabled = true;

                    if (CleanRecordData.ContainsKey(recordScan))
                    {
                        // An entry present with an empty value shows the "no record" text, but its
                        // link stays enabled.
                        value = CleanRecordData[recordScan].ToString();
                        if (string.IsNullOrEmpty(value))
                        {
                            value = lastrecord;
                        }
                        this.LastScan += value;
                    }

                    if (CleanRecordData.ContainsKey(recordClean))
                    {
                        value = CleanRecordData[recordClean].ToString();
                        if (string.IsNullOrEmpty(value))
                        {
                            value = lastrecord;
                        }
                        this.LastClean += value;
                    }

                    if (CleanRecordData.ContainsKey(recordBackup))
                    {
                        value = CleanRecordData[recordBackup].ToString();
                        if (string.IsNullOrEmpty(value))
                        {
                            value = lastrecord;
                        }
                        this.LastBackup += value;
                    }
                }
                else
                {
                    // No record file or an empty one: every label gets the no-record text and its
                    // link is disabled.
                    this.LastScan += lastrecord;
                    this.LastClean += lastrecord;
                    this.LastBackup += lastrecord;

                    this.IsLastScanEnabled = false;
                    this.IsLastCleanEnabled = false;
                    this.IsLastBackupEnabled = false;
                }
            }
        }

        /// <summary>
        /// 检查文件的记录按钮是否可用
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="val"></param>
        private void CheckRecordButtonIsEnabled(RecordType recordType, string val)
        {
          // Disables the link for one record type when its value equals a specific resource text,
          // and enables it otherwise.
          string dateTimeComm = LanguageResManager.GetResourceValue("text_id_17");
            bool isenabled = false;
            if (val == dateTimeComm)
            {
                isenabled = false;
            }
            else
            {
                isenabled = true;
            }
            // Record types other than the three listed change no flag.
            switch (recordType)
            {
                case RecordType.LastScan:
                    this.IsLastScanEnabled = isenabled;
                    break;
                case RecordType.LastClean:
                    this.IsLastCleanEnabled = isenabled;
                    break;
                case RecordType.LastBackup:
                    this.IsLastBackupEnabled = isenabled;
                    break;
            }
        }

        /// <summary>
        /// 检查还原界面是否存在设备
        /// </summary>
        /// <returns></returns>
        public bool VerifyIsRestoreDevice()
        {
            // Reports whether a window named after RestoreWindow is currently owned by the main
            // window.
            bool IsRestore = false;
            // Invoke runs synchronously on the UI thread, so the result is set before the method
            // returns even when called from a worker thread.
            Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        WindowObjectManage wob = WindowObjectManage.CreateInstence();
                        MainWindow MainWindowObject = wob.MainWindowObject;
                        if (MainWindowObject != null)
                        {
                            var OwnerWindows = MainWindowObject.OwnedWindows;
                            if (OwnerWindows != null && OwnerWindows.Count > 0)
                            {
                                foreach (var item in OwnerWindows)
                                {
                                    System.Windows.Window win = item as System.Windows.Window;
                                    // Matches by the window's Name property, so the restore window
                                    // must be given that exact name.
                                    if (win.Name == WindowsNameEnum.RestoreWindow.ToString())
                                    {
                                        IsRestore = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                ));

            return IsRestore;
        }

        /// <summary>
        /// Family word used to build interior image keys. An empty or missing ProType falls back to
        /// the phone key, and any unmatched type gets the third key.
        /// </summary>
        private string GetDeviceName()
        {
            string dname = "";
            string dpro = this._ipod.DeviceInfo.ProType;

            if (!string.IsNullOrEmpty(dpro))
            {
                if (dpro.Contains("iPad"))
                {
                    dname = "ipad";
                }
                else if (dpro.Contains("iPhone"))
                {
                    dname = "iphone";
                }
                else
                {
                    dname = "itouch";
                }
            }
            else
            {
                dname = "iphone";
            }

            return dname;
        }
           
        /// <summary>
        /// Left margin that aligns the device image: 8 pixels for the tablet match, 13 pixels in
        /// every other case including an empty ProType.
        /// </summary>
        private Thickness GetImageThickness()
        {
             Thickness ts=new Thickness(0);
               string dpro = this._ipod.DeviceInfo.ProType;

                if (!string.IsNullOrEmpty(dpro))
                {
                    if (dpro.Contains("iPad"))
                    {
                        ts = new Thickness(8, 0, 0, 0);
                    }
                    else if (dpro.Contains("iPhone"))
                    {
                        ts = new Thickness(13, 0, 0, 0);
                    }
                    else
                    {
                        ts = new Thickness(13, 0, 0, 0);
                    }
                }
                else
                {
                    ts = new Thickness(13, 0, 0, 0);
                }

                return ts;
        }

        /// <summary>
        /// 设置内部界面图片
        /// </summary>
        /// <param name="scanType">快速扫描还是深度扫描</param>
        /// <param name="IsClean">是否清理后设置的图片</param>
        public void SetInteriorImage(ScanType scanType, bool IsClean)
        {
            // Image key is the family word plus a scan suffix: _q_ for quick and _d_ for deep,
            // then 1 before cleaning and 2 after.
            string dname = GetDeviceName();
            string drawerPath = "";

            switch (scanType)
            {
                case ScanType.Quick:
                    if (IsClean)
                    {
                        drawerPath = String.Format("{0}_q_2", dname);
                    }
                    else
                    {
                        drawerPath = String.Format("{0}_q_1",dname);
                    }
                    this.DeviceImgThickness = GetImageThickness();
                    break;
                case ScanType.Deep:
                    if (IsClean)
                    {
                        drawerPath = String.Format("{0}_d_2",dname);
                    }
                    else
                    {
                        drawerPath = String.Format("{0}_d_1",dname);
                    }
                    this.DeviceImgThickness = GetImageThickness();
                    break;
                // Toolbox and backup use fixed images whatever the device type, each with its own
                // margin.
                case ScanType.ToolBox:
                    drawerPath = "interior_tb";
                    this.DeviceImgThickness = new Thickness(1, 0, 0, 0);
                    break;
                case ScanType.BackUp:
                    drawerPath = "interior_backup";
                    this.DeviceImgThickness = new Thickness(0);
                    break;                
            }

            // Every interior image is drawn at 52 by 56 pixels.
            this.DeviceImage = LanguageResManager.GetResourceValue(drawerPath); 
            this.DimgWidth = 52;
            this.DimgHeight = 56;
        }

        /// <summary>
        /// 点击设备菜单信息切换时把设备图片信息复原
        /// </summary>
        public void SetInteriorDeviceImage()
        {
            // Resets margin and width before reloading the plain device picture. LoadDeviceImage
            // sets 52 by 56 again when ProType is set, so 46 remains only when ProType is null.
            this.DeviceImgThickness = new Thickness(0);
            this.DimgWidth = 46;
            this.DimgHeight = 56;
            LoadDeviceImage();
        }

        /// <summary>
        /// 更新PodDictionary中数据
        /// </summary>
        /// <param name="ipod"></param>
        public void UpdateDeviceObjectInfo(IPod ipod)
        {
            // Only replaces an entry that already exists, and unknown serial numbers are ignored.
            // The displayed _ipod is not changed, so a new object reaches the view only through
            // MenuOnClickCommand.
            if (ipod != null)
            {
                string sn = ipod.DeviceInfo.SerialNumber;
                if (this.PodDictionary.ContainsKey(sn))
                { 
                    this.PodDictionary[sn]=ipod;
                }
            }
        }

        /// <summary>
        /// 检查上次清理前备份的易丢失文件是否已还原，未还原则弹出还原窗体
        /// </summary>
        public void VerifyLastBackupEasyLoseFiles()
        {
            // Offers to restore files set aside before the last clean. The restore window opens
            // only when their folder and config file exist and the config holds IsRestore set to
            // false.
            if (this._ipod == null)
            {
                return;
            }

            // Last clean details are read before the dispatch so the restore view model can show
            // the count and size of cleaned files.
            Dictionary<string, object> cleanDict = ToolsHelpeView.GetRecordCleanInfo(this._ipod);
            string hashSerial = this._ipod.DeviceInfo.SerialNumberForHashing;
            // The set-aside folder is located by the device's hashing serial number, not the plain
            // one.
            string loseFilePath = ToolsHelpeView.GetLastLoseFilePath(hashSerial);

            if (Directory.Exists(loseFilePath))
            {
                string configPath = Path.Combine(loseFilePath, "LoseFileConfig.plist");
                if (File.Exists(configPath))
                {
                    object configData = null;
                    try
                    {
                        // A config file that cannot be read is logged and treated as absent, so no
                        // restore window is shown.
                        configData = PListReadWrite.readPlist(configPath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }

                    if (configData != null)
                    {
                        Dictionary<string, object> dict = configData as Dictionary<string, object>;
                        if (dict.ContainsKey("IsRestore"))
                        {
                            // The value is cast straight to bool, so IsRestore must be stored as a
                            // plist boolean.
                            bool isRestore = (bool)dict["IsRestore"];
                            if (!isRestore)
                            {
                                // The window is created and shown on the UI thread. Invoke blocks
                                // the calling thread until the modal dialog closes.
                                Application.Current.Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        WindowObjectManage wob = WindowObjectManage.CreateInstence();
                                        MainWindow mw = wob.MainWindowObject;
                                        RestoreWindow rw = new RestoreWindow();
                                        RestoreViewModel rvm = new RestoreViewModel(this._ipod);
                                        // Count and size default to 0 when the stored values are
                                        // null. Missing keys leave the view model's own defaults.
                                        if (cleanDict != null && cleanDict.Count > 0)
                                        {
                                            if (cleanDict.ContainsKey("LastCleanFile"))
                                            {
                                                rvm.CleanCount = cleanDict["LastCleanFile"] != null ? Convert.ToInt32(cleanDict["LastCleanFile"]) : 0;
                                            }
                                            if (cleanDict.ContainsKey("LastCleanSize"))
                                            {
                                                rvm.CleanSize = cleanDict["LastCleanSize"] != null ? (long)cleanDict["LastCleanSize"] : 0;
                                            }
                                        }
                                        rw.DataContext = rvm;
                                        // Marks the view model as opened after a clean, as opposed
                                        // to a user-started restore.
                                        rvm.IsAfterRestore = true;
                                        if (mw != null)
                                        {
                                            rw.Owner = mw;
                                        }
                                        // Owned by the main window when one is registered, and
                                        // shown modally.
                                        rw.ShowDialog();

                                        //还原成功，记录已还原
                                        if (rw.RestoreResult == RestoreResultType.Success)
                                        {
                                            // Only a successful restore updates the config. The
                                            // file is deleted and rewritten with IsRestore true,
                                            // so later checks skip the window. A write failure is
                                            // only logged, and the window will be offered again.
                                            dict["IsRestore"] = true;
                                            if (File.Exists(configPath))
                                            {
                                                File.Delete(configPath);
                                            }
                                            try
                                            {
                                                PListReadWrite.writeBinary(dict, configPath);
                                            }
                                            catch (Exception ex)
                                            {
                                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                                            }
                                        }
                                    }
                                ));
                            }
                        }
                    }
                }
            }
        }

        #endregion 方法
    }
    
}
