/*
 * Code-behind for the main window: it draws the window chrome (shadow, dragging, minimize and
 * close), places popups and tooltips for the navigation and device buttons, and handles the main
 * menu commands. On load it starts a background thread that verifies registration and then updates
 * the upgrade button. It also kills any running SilentCleanServer process and arms a one-shot 500
 * ms timer that reports pending errors and runs the update check once. Shared state lives in the
 * ProgramCaches, SoftwareInfo and RegisterManager singletons, and UI work from the worker thread
 * goes through the application dispatcher. Closing kills the service again, shuts the application
 * down and then kills the current process.
 */
using DllRegSvrLibrary.Register;
using GoogleTracing;
using Microsoft.Win32;
using PhoneCleanView.Controls;
using PhoneCleanView.Properties;
using PhoneCleanView.Utilities;
using PhoneCleanView.Utilities.RegisterTools;
using PhoneCleanView.View.Windows;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Control;
using PhoneCleanView.ViewModel.Windows;
using PhoneCleanView.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace PhoneCleanView
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Recreated on every activation change, so it holds whichever shadow (active or inactive)
        /// is currently applied to MainPanel.
        /// </summary>
        private DropShadowEffect shadowEffect;

        /// <summary>
        /// Optional splash window; Window_Closing closes it when it is set, so it does not outlive
        /// the main window.
        /// </summary>
        public SplashWindow SplashWinInstence;

        /// <summary>
        /// Set to true at the end of the synchronous part of Window_Loaded, after the registration
        /// thread has been started.
        /// </summary>
        public bool IsWinLoaded;

        public bool IsLoadView { get; set; }

        /// <summary>
        /// Keeps the exact delegate passed to AddHook, because RemoveHook in UnRegisterHook must
        /// receive the same instance. WndProc also ignores copy-data messages while this is null.
        /// </summary>
        private HwndSourceHook _hwndSourcehook;
        /// <summary>
        /// Windows message number for WM_COPYDATA, which another process uses to send this window a
        /// short text status.
        /// </summary>
        public const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Last navigation button whose switch was accepted. When the user declines a switch,
        /// NavigationButton_Click re-checks this button.
        /// </summary>
        ImgRaddioBtnControl _cacheRadioButton;
        /// <summary>
        /// Pending delay timer for the hover bubble; null means no delayed opening is scheduled.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// True while an Alt key is held, so Window_PreviewKeyDown can recognise Alt+F4.
        /// </summary>
        private bool AltDown;
        public MainWindow()
        {
            InitializeComponent();
            // Custom placement makes WPF ask PopupCallBack for the menu position instead of using
            // a built-in mode.
            popupMenu.Placement = PlacementMode.Custom;
            popupMenu.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(PopupCallBack);
        }

        /// <summary>
        /// Returns one candidate position for popupMenu relative to its target: top edge on the
        /// target's bottom (Y = target height) and shifted horizontally by a half-width difference.
        /// Example: with target width 100 and popup width 200, left-to-right gives X = (100 - 200)
        /// / 2 = -50, which centres the popup under the target. Right-to-left gives X = (100 + 200)
        /// / -2 = -150.
        /// </summary>
        private CustomPopupPlacement[] PopupCallBack(Size popupSize, Size targetSize, Point offset)
        {
            Point p = new Point(0, 0);
            if (FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                p.X = ((targetSize.Width + popupSize.Width) / -2.0);
                p.Y = targetSize.Height;
            }
            else
            {
                p.X = ((targetSize.Width - popupSize.Width) / 2.0);
                p.Y = targetSize.Height;
            }

            // PopupPrimaryAxis.None tells WPF not to flip the popup along either axis when it
            // would go off-screen.
            CustomPopupPlacement[] cpp = new CustomPopupPlacement[] {
                        new CustomPopupPlacement(p, PopupPrimaryAxis.None)
                    };
            return cpp;
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Asks for confirmation only while a process is running and the current device has a
        /// connected phone object; the prompt embeds that phone's device class. Otherwise the
        /// window closes directly.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainModel = this.DataContext as MainWindowViewModel;
            if (ProgramCaches.CreateInstence().IsProcess)
            {
                if (mainModel.MenuTabControlVM.CurrDeviceData != null && mainModel.MenuTabControlVM.CurrDeviceData._iphone!=null)
                {
                    var iphone = mainModel.MenuTabControlVM.CurrDeviceData._iphone;
                    var deviceName = iphone.DeviceBaseInfo.DeviceClass;
                    bool _isConfirm = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("IMB_CloseWindow_Text"), deviceName), ButtonType.YesNO);
                    if (_isConfirm)
                    {
                        CloseWindow();
                    }
                }
                else
                {
                    CloseWindow();
                }
            }
            else
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// Records the close action with the analytics tracker before calling Close, which in turn
        /// raises Window_Closing.
        /// </summary>
        private void CloseWindow()
        {
            TracingUserAction tracking = TracingUserAction.getInstence();
            tracking.CreateActionToAnayticsLibrary(CategoryEnum.WindowMenu, ActionEnum.CloseApplication, "Close PhoneClean for Windows");
            this.Close();
        }

        /// <summary>
        /// Losing focus closes any open popups without checking the device button, and applies a
        /// softer shadow (blur 15, depth 0, opacity 0.4).
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            ClosePopupMenu(false);
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            MainPanel.Effect = shadowEffect;
        }

        /// <summary>
        /// The active window gets a wider shadow (blur 20, depth 0.2, opacity 0.3) than the
        /// inactive one set in Window_Deactivated.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // After every language change, puts the renew label back on the upgrade button if the
            // subscription is expired, so the language switch does not leave the generic text
            // there.
            RadioNotification.getInstence().UpdateLanguageEvent += delegate()
            {
                RegisterManager registerManager = RegisterManager.CreateInstence();
                if (registerManager.isExpried)
                {
                    UpgradeBtn.ButtonText = LangResManager.GetResourceValue("Button_RenewSubscription");
                }
            };

            // The Japanese proxy build with de-affiliation enabled hides the language menu and the
            // request menu.
            if (LangResManager.GetBoolResourceValue("IsDeAffiliate") && CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
            {
                LangMenu.Visibility = Visibility.Collapsed;
                menu_Request.Visibility = Visibility.Collapsed;
            }

            // Runs asynchronously, so the rest of Loaded continues while registration is still
            // being checked.
            CheckIsRegister();
            this.IsWinLoaded = true;
            ProgramCaches.CreateInstence().MainWindowObject = this;
            // One-shot timer: OnAnimationTick stops it on its first tick, so the error and update
            // checks run once, about 500 ms after load.
            DispatcherTimer dispatcherTimer2 = new DispatcherTimer();
            dispatcherTimer2.Tick += new EventHandler(OnAnimationTick);
            dispatcherTimer2.Interval = TimeSpan.FromMilliseconds(500);
            dispatcherTimer2.Start();
            // Seeds the cached navigation button with the quick-clean button, so a declined first
            // switch can restore it.
            this._cacheRadioButton = (ImgRaddioBtnControl)this.FindName("quickBtn");

            //kill service when init
            ShutdownService();

            // MenuItmes is the drop-down under MenuImg; its position comes from
            // PopupPlacementCallBack.
            MenuItmes.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(PopupPlacementCallBack);
            TracingUserAction tracking = TracingUserAction.getInstence();
            tracking.CreateActionToAnayticsLibrary(CategoryEnum.WindowMenu, ActionEnum.OpenApplication, "Open PhoneClean for Windows");

        }

        /// <summary>
        /// Places the menu popup flush with the target's left edge and 6 px below its bottom edge.
        /// For example, a 30 px high target gives Y = 36. The array element is a struct, so
        /// assigning its Point needs no allocation.
        /// </summary>
        private CustomPopupPlacement[] PopupPlacementCallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] ttInfo = new CustomPopupPlacement[1];
            ttInfo[0].Point = new Point(0, targetSize.Height+6);
            return ttInfo;
        }
        /// <summary>
        /// Stops its own timer first, so this body runs once. It reports queued errors, then runs
        /// VerifyCheckup only while the IsCheckup flag is false, and sets that flag before the call
        /// so the update check cannot repeat.
        /// </summary>
        private void OnAnimationTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            ProgramCaches caches = ProgramCaches.CreateInstence();

            //检查连接状态
            CheckConnectIsFailed();
            if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
            {
                if (!caches.IsCheckup)
                {
                    LogMessager.WriteInfo("-------Connection View [Checkup Data]--------");
                    MainWindow mainWindow = caches.MainWindowVM.MainWindowInstence;
                    caches.IsCheckup = true;
                    mainWindow.VerifyCheckup();
                }
            }
        }
        /// <summary>
        /// 注册窗口
        /// </summary>
        private void OpenRegisterView()
        {
            // Shows the modal register dialog only when not yet registered; it is marshalled to
            // the UI dispatcher so it can be called from any thread.
            SoftwareInfo softInfo = SoftwareInfo.getInstence();
            if (!softInfo.IsRegister)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    RegisterWindow reg = new RegisterWindow(this, 2);
                    RegisterViewModel viewModel = new RegisterViewModel();
                    viewModel.CreatInitData();
                    reg.DataContext = viewModel;
                    reg.Owner = this;
                    reg.ShowDialog();
                }));
            }
        }

        /// <summary>
        /// Opens the main drop-down menu under MenuImg with a fixed width of 218, using custom
        /// placement.
        /// </summary>
        private void MenuImg_Click(object sender, RoutedEventArgs e)
        {
            MenuItmes.IsOpen = true;
            MenuItmes.PlacementTarget = MenuImg;
            MenuItmes.Placement = PlacementMode.Custom;
            MenuItmes.Width = 218;
        }

        /// <summary>
        /// Drains flags that other code sets on ProgramCaches. The load-error and service-error
        /// flags are cleared before their dialogs, so each report shows once. NoiTunesDrivers is
        /// not cleared here. The photo step opens one window per phone queued in
        /// needDeletePhotoIphone.
        /// </summary>
        private void CheckConnectIsFailed()
        {
            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (caches.IsLoadedError)
            {
                caches.IsLoadedError = false;
                ToolsHelperView.OpenConfirmWindow(caches.LoadedMsg, ButtonType.OkCancel);
            }

            MainWindowViewModel mainWindowVM = this.DataContext as MainWindowViewModel;
            if (caches.IsServiceError && mainWindowVM != null)
            {
                caches.IsServiceError = false;
                mainWindowVM.OpenConnectServiceFailed();
            }

            if (caches.NoiTunesDrivers && mainWindowVM != null) 
            {
                mainWindowVM.OpenDriverInstall();
            }

            if (mainWindowVM != null && mainWindowVM.needDeletePhotoIphone!=null && mainWindowVM.needDeletePhotoIphone.Count>0)
            {
                foreach (var iphone in mainWindowVM.needDeletePhotoIphone)
                {
                        mainWindowVM.OpenExistPhoto_1FileWindow(iphone);
                }
            }

        }
        /// <summary>
        /// Routes this window's native messages through WndProc. This needs an existing native
        /// window: before the window has a handle, FromVisual returns null and AddHook would throw.
        /// </summary>
        public void RegisterHook()
        {
            this._hwndSourcehook = new HwndSourceHook(this.WndProc);
            HwndSource hwndSourceTarget = PresentationSource.FromVisual(this) as HwndSource;
            hwndSourceTarget.AddHook(this._hwndSourcehook);
        }
        // Define the structure for the turning target form handle, to make a send
        public struct CopyDataStruct
        {
            public IntPtr dwData;//用来传递整数值。
            public int cbData;//要传递的数据的大小（字节）
            /// <summary>
            /// Marshalled as a null-terminated ANSI string, so the sender must pass ANSI text for
            /// the status keywords to match.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;//要传递的数据，为字符串可以通过设置dwData和cbData来传递更复杂的数据。
        }
        // hook for WM_COPYDATA messages
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_COPYDATA is inspected. lParam points to the sender's CopyDataStruct, which
            // is valid only during this call, so it is copied out at once.
            if (msg == WM_COPYDATA)
            {
                try
                {
                    CopyDataStruct myCds = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                    if (this._hwndSourcehook != null)
                    {
                        // Status keywords from the other process: every one listed removes the
                        // hook, so later messages are ignored, and "install_success" also closes
                        // this window. Any other text is ignored and the hook stays.
                        switch (myCds.lpData)
                        {
                            case "OpenFailed":
                                UnRegisterHook();
                                break;
                            case "install_success":
                                UnRegisterHook();
                                this.Close();
                                break;
                            case "install_failed":
                                UnRegisterHook();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any marshalling or handling exception is logged and swallowed, so a
                    // malformed message cannot break the message loop.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.ERROR);
                }
            }

            return hwnd;
        }

        /// <summary>
        /// Removes the same delegate instance that RegisterHook added.
        /// </summary>
        private void UnRegisterHook()
        {
            HwndSource hwndSourceTarget = PresentationSource.FromVisual(this) as HwndSource;
            hwndSourceTarget.RemoveHook(this._hwndSourcehook);
        }
        /// <summary>
        /// Clicking the header first closes any open popups, then starts a window drag while the
        /// left button is still down; DragMove throws if the button is not pressed.
        /// </summary>
        private void HeadContentPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePopupMenu(false);
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Object orgn = e.OriginalSource;
                if (!(orgn is Border) || !(orgn is Grid))
                {
                    DragMove();
                }
            }
        }

        /// <summary>
        /// Ignores buttons without a Tag and clicks on the mode that is already active. For a new
        /// mode, ConfirmNavBtn gets the mode's tip text and returns a choice: 0 or 1 accepts the
        /// switch, and any other value restores the previous button.
        /// </summary>
        private void NavigationButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainWindow = this.DataContext as MainWindowViewModel;
            ImgRaddioBtnControl rb = sender as ImgRaddioBtnControl;
            if (rb.Tag != null)
            {
                if (mainWindow.ScanEnumType.ToString() != rb.Tag.ToString())
                {
                    string tag = rb.Tag.ToString();
                    string txt = this.getTipsText(tag);
                    int index = mainWindow.ConfirmNavBtn(txt);
                    if (index == 0 || index == 1)
                    {
                        // Called with null event args so FunctionRB_Checked records the analytics
                        // event even though the window is loaded.
                        this.FunctionRB_Checked(rb, null);
                        _cacheRadioButton = rb;
                        ProgramCaches cache = ProgramCaches.CreateInstence();
                        // 回退处理页面数据
                        mainWindow.DiscardViewData();
                        // Tags must be exact ScanEnum names, otherwise Enum.Parse throws.
                        ScanEnum scanEnumType = (ScanEnum)Enum.Parse(typeof(ScanEnum), rb.Tag.ToString());
                        DeviceDataViewModel deviceDataViewModel = mainWindow.MenuTabControlVM.CurrDeviceData;
                        mainWindow.MainControlVM.MainBackgroundVisual = System.Windows.Visibility.Visible;
                        // A disconnected device shows the not-connected panel for the chosen mode.
                        // Restore is excluded and goes through the normal tab change, and Slient
                        // additionally switches to the silent view for the current device.
                        if (deviceDataViewModel != null && deviceDataViewModel.IsDisconnect && scanEnumType != ScanEnum.Restore)
                        {
                            mainWindow.ScanEnumType = scanEnumType;
                            mainWindow.MainControlVM.ChangeNotConnectPanelContent(scanEnumType);
                            mainWindow.ShowBottomPanel("", "",true,false);
                            if (scanEnumType == ScanEnum.Slient)
                            {
                                string selectedKey = mainWindow.MenuTabControlVM.CurrDeviceData.DeviceIdentity;
                                mainWindow.ChangeToSilentView(selectedKey);
                            }
                            else
                                mainWindow.ControlViewModel = mainWindow.MainControlVM;
                        }
                        else if (deviceDataViewModel != null && deviceDataViewModel.IsWifi && scanEnumType != ScanEnum.Slient && scanEnumType != ScanEnum.Restore)
                        {
                            mainWindow.ScanEnumType = scanEnumType;
                            mainWindow.MainControlVM.ChangeNotConnectPanelContent(scanEnumType);
                            mainWindow.ShowBottomPanel("", "",true,false);
                            mainWindow.ControlViewModel = mainWindow.MainControlVM;
                        }
                        else
                        {
                            // Normal path: switch the view to the tag's tab and clear the
                            // running-process flag.
                            mainWindow.ChangeTabToViewControl(rb.Tag.ToString(), "");
                            cache.IsProcess = false;
                        }
                    }
                    else
                    {
                        // Declined switch: re-check and focus the cached button and uncheck the
                        // clicked one, so the selection matches the mode that is still shown.
                        if (_cacheRadioButton != null)
                        {
                            _cacheRadioButton.IsChecked = true;
                            _cacheRadioButton.Focus();
                            rb.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With an expired subscription this opens the renew window instead of the register dialog.
        /// </summary>
        private void registerBtn_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                RegisterManager registerManager = RegisterManager.CreateInstence();
                if (registerManager.isExpried)
                {
                    OpenReNewControl();
                    return;
                }
                RegisterWindow regControl = new RegisterWindow(this, 2);
                RegisterViewModel viewModel = new RegisterViewModel();
                viewModel.CreatInitData();
                regControl.DataContext = viewModel;
                regControl.Owner = this;
                regControl.ShowDialog();
            }));
        }

        /// <summary>
        /// Runs verification and then the button update on a named worker thread; the order matters
        /// because SetUpgradeBtnVisual reads the IsRegister value that StartVerification2 has just
        /// set.
        /// </summary>
        private void CheckIsRegister()
        {
            Thread thread = new Thread(delegate () {
                StartVerification2();
                               SetUpgradeBtnVisual();
               });
            thread.Name = "CheckIsRegisterThread";
            thread.Start();
        }

        /// <summary>
        /// Logs system details, then runs RegisterManager.Verify. Its step callback hides the
        /// upgrade button (and shows the Pro badge in the Japanese proxy build) on the UI thread as
        /// soon as step 1 is reached. On failure, a stored DisplayName key triggers the web check
        /// when online, and an expired subscription relabels the button. On success both
        /// registration flags are set to true.
        /// </summary>
        private bool StartVerification2()
        {
            LogMessager.WriteInfo("=============System info=============");
            int osVersion = System.Environment.Is64BitOperatingSystem ? 64 : 32;
            LogMessager.WriteInfo("System Version:" + osVersion);
            LogMessager.WriteInfo("System OSVersion:" + CommonTools.GetOSInfo("Version"));
            LogMessager.WriteInfo("System UserName:" + System.Environment.UserName);
            LogMessager.WriteInfo("System TotalPhysicalMemory:" + ToolsHelperView.SizeConvert(CommonTools.GetTotalPhysicalMemory()));
            LogMessager.WriteInfo("=============Version info=============");
            LogMessager.WriteInfo("Is Japanese version:" + LangResManager.GetResourceValue("IsAffiliate"));
            SoftwareInfo softInfo = SoftwareInfo.getInstence();
            bool registResult = false;
          
            RegisterManager registerManager = RegisterManager.CreateInstence();
            registResult = registerManager.Verify((step) => {
                    // Current may be null during shutdown, so the null-conditional skips the UI
                    // update instead of throwing.
                    if (step == 1)
                        Application.Current?.Dispatcher.Invoke(new Action(() =>
                        {
                        UpgradeBtn.Visibility = Visibility.Collapsed;
                        if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
                            {
                                ProImg.Visibility = Visibility.Visible;
                            }
                        }));

                });
            if (!registResult)
            {
                LogMessager.WriteInfo("Online verify error:" + registerManager.ResultMessage);

                // Only installs that still hold a key under DisplayName go on to the web
                // registration check.
                if (!String.IsNullOrEmpty(RegisterCFManager.GetInstence("").Get<String>(RegisterInfoEnum.DisplayName)))
                {
                    if (RegisterManage.VerifyInternetConnected())
                    {
                        RegisterManage.VerifyWebSoftwareRegister();
                    }
                    else
                    {
                        LogMessager.WriteInfo("old verify Internet error !");
                    }
                }
                 

                if (!string.IsNullOrEmpty(registerManager.ResultMessage))
                {
                    LogMessager.WriteInfo("Online verify error:" + registerManager.ResultMessage);
                    if (RegisterManager.CreateInstence().isExpried)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            UpgradeBtn.ButtonText = LangResManager.GetResourceValue("Button_RenewSubscription");
                        }));
                    }
                }
                return true;
            }
            else
            {
                // Both the shared CommonInfo flag and SoftwareInfo are updated, because later UI
                // code, such as SetUpgradeBtnVisual, reads SoftwareInfo.IsRegister.
                CommonInfo.GetInstance().IsRegister = true;
                softInfo.IsRegister = registResult;
                return registResult;
            }
        }

        /// <summary>
        /// Logs system and disk details, then picks a check by the IsLifeTimeRegisterOnline
        /// setting: "0" runs the key-based check through ActivityDetection, and any other value
        /// runs the local check. Exceptions, including a null setting value reaching Equals, are
        /// logged and leave IsRegister unchanged.
        /// </summary>
        private void StartVerification()
        {
            LogMessager.WriteInfo("=============System info=============");
            int osVersion = System.Environment.Is64BitOperatingSystem ? 64 : 32;
            LogMessager.WriteInfo("System Version:" + osVersion);
            LogMessager.WriteInfo("System OSVersion:" + System.Environment.OSVersion?.ToString());
            LogMessager.WriteInfo("System UserName:" + System.Environment.UserName);
            LogMessager.WriteInfo("System TotalPhysicalMemory:" + GetTotalPhysicalMemory());
            DiskDriveInfo();
            LogMessager.WriteInfo("=============Version info=============");
            LogMessager.WriteInfo("Is Japanese version:" + LangResManager.GetResourceValue("IsAffiliate"));
            SoftwareInfo softInfo = SoftwareInfo.getInstence();
            string softVer = softInfo.ProgramBaseInfo.AppName.ToString();
            try
            {
                RegisterCFManager manager = RegisterCFManager.GetInstence("");
                string reg = manager.Get<String>(RegisterInfoEnum.IsLifeTimeRegisterOnline);
                if (reg.Equals("0"))   //老的验证方式
                {
                    string regCode = manager.Get<String>(RegisterInfoEnum.DisplayName);//DisplayName
                    LogMessager.WriteInfo("RegisterKey Reg:" + (string.IsNullOrEmpty(regCode) ? "none" : "***"));
                    // The key-based result decides registration first. When the machine is online,
                    // the web check's result then replaces it, and its error message is shown to
                    // the user.
                    bool registResult = ActivityDetection(regCode);
                    LogMessager.WriteInfo("=============Register info=============");
                    LogMessager.WriteInfo("Registed:" + registResult.ToString());
                    if (registResult)
                    {
                        LogMessager.WriteInfo("Duration:Life-Time");
                    }
                    if (!registResult)
                    {
                        softInfo.IsRegister = false;
                        return;
                    }
                    //Google Analyze
                    CommonInfo.GetInstance().IsRegister = true;
                    softInfo.IsRegister = true;
                    if (RegisterManage.VerifyInternetConnected())
                    {
                        bool operationResult = RegisterManage.VerifyWebSoftwareRegister();
                        if (!operationResult) 
                        {
                            if (!String.IsNullOrEmpty(RegisterManage.ResultMessage))
                            {
                                LogMessager.WriteInfo("Online verify error:" + RegisterManage.ResultMessage);
                                ToolsHelperView.OpenConfirmWindow(RegisterManage.ResultMessage, ButtonType.Ok);
                            }
                        }
                        softInfo.IsRegister = operationResult;
                    }
                }
                else  //新的验证方式
                {
                    bool registResult = RegisterManage.VerifyLocalSoftwareRegister();
                    softInfo.IsRegister = registResult;
                    LogMessager.WriteInfo("=============Register info=============");
                    LogMessager.WriteInfo("Registed:" + registResult.ToString());
                    if (registResult)
                    {
                        LogMessager.WriteInfo("Duration:Life-Time");
                    }
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
            }
        }

        /// <summary>
        /// 老的验证方式
        /// </summary>
        private static bool ActivityDetection(string regCode)
        {
            // The stored key is decrypted before checking; an empty stored value, or one that
            // decrypts to empty, is treated as not registered.
            if (!string.IsNullOrEmpty(regCode))
            {
                regCode = Utilities.AESManager.BaseAES.DecryptData(regCode);
            }
            else
            {
                regCode = "";
            }

            if (string.IsNullOrEmpty(regCode))
            {
                return false;
            }
            bool result = true;
            string endTime = "";
            // A valid key may be limited by version, by date, or both. Each limit can only turn
            // the result from true to false, and a key with no date limit is logged as life-time.
            DllRegSvrLibrary.Model.KeyState RegCode = RegisterTools.GetInstence().CheckRegKey(regCode);
            if (RegCode.Valid)
            {
                // A value of 0 means version-limited. The key's three numbers form a version such
                // as 3.2.0. A program version of 3.2.1 is greater, so the result is false, while
                // an equal 3.2.0 passes. Version throws if the resource does not parse.
                if (RegCode.Versiolimitation == 0)
                {
                    //Version Limitation
                    int v1 = RegCode.Version1;
                    int v2 = RegCode.Version2;
                    int v3 = RegCode.Version3;
                    StringBuilder VersionLimitation = new StringBuilder();
                    VersionLimitation.Append(v1.ToString() + "." + v2.ToString() + "." + v3.ToString() + "");
                    Version programVersion = new Version(LangResManager.GetResourceValue("PhoneClean_Version"));
                    Version regVersion = new Version(VersionLimitation.ToString());
                    if (programVersion > regVersion)
                    {   
                        result = false;
                    }
                    LogMessager.WriteInfo("----------Register Code Version limitation:" + VersionLimitation.ToString());
                }

                // A value of 0 means date-limited. The key's year, month and day become midnight
                // of that day, parsed with the current culture, and the key has expired when that
                // moment is earlier than the web time, or the local clock when no site answers.
                if (RegCode.Timelimitation == 0)
                {
                    //Verify Date
                    int time1 = RegCode.Year;
                    int time2 = RegCode.Month;
                    int time3 = RegCode.Day;
                    StringBuilder timeSb = new StringBuilder();
                    timeSb.Append(time1.ToString() + "-" + time2.ToString() + "-" + time3.ToString() + " 00:00:00");
                    DateTime? date = GetHttpWebDate();
                    if (date == null)
                    {
                        date = DateTime.Now;
                    }
                    DateTime tempTime = DateTime.Parse(timeSb.ToString());
                    TimeSpan ts1 = new TimeSpan(tempTime.Ticks);
                    TimeSpan ts2 = new TimeSpan(date.Value.Ticks);
                    if (ts1 < ts2)
                    {
                        result = false;
                    }
                    endTime = timeSb.ToString();
                }
                else
                {
                    endTime = "Life-Time";
                }
            }

            else
            {
                LogMessager.WriteInfo("----------PhoneClean Register Code is Invalid!----------");
                result = false;
            }
            LogMessager.WriteInfo("=============Register info=============");
            LogMessager.WriteInfo("Registed:" + result.ToString());
            LogMessager.WriteInfo("Duration:" + endTime);
            return result;
        }

        /// <summary>
        /// Reads TotalPhysicalMemory from each Win32_ComputerSystem instance; the last one read
        /// wins. Any WMI or conversion failure returns "unknow".
        /// </summary>
        private static string GetTotalPhysicalMemory()
        {
            try
            {
                long mPhysical = 0;
                ManagementClass cimobject = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    mPhysical = Convert.ToInt64(mo["TotalPhysicalMemory"]);
                }
                return ToolsHelperView.SizeConvert(mPhysical);
            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// Logs serial, model and size for each physical drive. The free-size line is the sum over
        /// all logical disks, so it is the same for every drive. Any exception ends the loop and
        /// writes to the console only.
        /// </summary>
        public static void DiskDriveInfo()
        {
            try
            {
                ManagementClass c = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementObject m in c.GetInstances())
                {
                    LogMessager.WriteInfo("Disk SN：" + m.Properties["SerialNumber"].Value?.ToString());
                    LogMessager.WriteInfo("Disk Model：" + m.Properties["Model"].Value?.ToString());
                    LogMessager.WriteInfo("Disk TotalSize：" + ToolsHelperView.SizeConvert(Convert.ToInt64(m.Properties["Size"].Value)));
                    LogMessager.WriteInfo("Disk FreeSize：" + ToolsHelperView.SizeConvert(GetDiskFreeSize()));
                }
            }
            catch
            {
                Console.WriteLine("Erroe");
            }
        }
        /// <summary>
        /// Adds FreeSpace for every logical disk that reports a size above zero, which skips drives
        /// with no size such as empty optical drives. For example, disks with 100 GB and 50 GB free
        /// give 150 GB. A disk whose properties fail to read is skipped silently.
        /// </summary>
        private static long GetDiskFreeSize()
        {
            ManagementClass mc = new ManagementClass("Win32_LogicalDisk");
            ManagementObjectCollection allDir = mc.GetInstances();
            long freeSize = 0;
            foreach (ManagementObject md in allDir)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();
                try
                {
                    //name,describe,total size,free size,used size
                    string DevID = md["Name"].ToString();
                    string describe = md["Description"].ToString();
                    if (Convert.ToInt64(md["Size"]) > 0)
                    {
                        long free = Convert.ToInt64(md["FreeSpace"]);
                        freeSize += free;
                     }
                }
                catch (Exception)
                {
                }
            }
            return freeSize;
        }

        #region GetHttpWebDate
        /// <summary>
        /// Tries four public websites in order and takes the first HTTP Date header.
        /// Convert.ToDateTime turns that header text into local time. Any request or parse failure
        /// moves on to the next site, and null is returned only when all of them fail.
        /// </summary>
        public static DateTime? GetHttpWebDate()
        {
            DateTime? date = null;

            string[] urls = new[] { "http://www.apple.com", "http://www.microsoft.com/", "http://www.bing.com", "http://www.google.com" };
            if (urls != null && urls.Count() > 0)
            {
                for (int i = 0; i < urls.Count(); i++)
                {
                    try
                    {
                        WebHeaderCollection collection = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create(new Uri(urls[i]))).GetResponse()).Headers;
                        if (collection != null && collection.Count > 0)
                        {
                            string t = collection.Get("Date");
                            Debug.WriteLine(t);
                            if (!string.IsNullOrEmpty(t))
                            {
                                date = Convert.ToDateTime(t);
                                break;
                            }
                        }
                    }
                    catch
                    {
                        date = null;
                    }
                }
            }
            return date;
        }
#endregion
        /// <summary>
        /// update button visual
        /// </summary>
        private void SetUpgradeBtnVisual()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SoftwareInfo softInfo = SoftwareInfo.getInstence();
                bool isRegister = softInfo.IsRegister;
                UpgradeBtn.Visibility = isRegister ? Visibility.Collapsed : Visibility.Visible;
                if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
                {
                    ProImg.Visibility = isRegister ? Visibility.Visible : Visibility.Collapsed;
                }
                if (!softInfo.IsRegister)
                {
                    RegisterManager registerManager = RegisterManager.CreateInstence();
                    if (registerManager.isExpried)
                    {
                        OpenReNewControl();
                    }
                    else
                    {
                        FreeGuideWindow guide = new FreeGuideWindow();
                        FreeGuidViewModel guidModel = new FreeGuidViewModel();
                        guide.DataContext = guidModel;
                        guide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        guide.Owner = this;
                        guide.ShowDialog();
                    }
                }
            }));
        }

        /// <summary>
        /// Shows the renew dialog modally. A successful registration hides the upgrade button and
        /// closes the dialog from its success event.
        /// </summary>
        private void OpenReNewControl()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ExpireReNewWindow reNewWindow = new ExpireReNewWindow();
                reNewWindow.RegisterControl.RegistSuccessEvent += delegate ()
                {
                    UpgradeBtn.Visibility = Visibility.Collapsed;
                    reNewWindow.Close();
                };
                reNewWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                reNewWindow.Owner = this;
                reNewWindow.ShowDialog();
            }));

        }


        /// <summary>
        /// True when the two times are at least one whole day apart in either direction. For
        /// example, 23 hours gives Days = 0 and returns false, while 25 hours returns true.
        /// </summary>
        private bool ComparisonTime(DateTime date1, DateTime date2)
        {
            TimeSpan ts1 = new TimeSpan(date1.Ticks);
            TimeSpan ts2 = new TimeSpan(date2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            if (ts.Days < 1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Enabling turns every navigation button back on. Disabling turns off all except the
        /// button tagged with scanEnum, so the active mode stays usable. The device button follows
        /// isEnabled in both cases.
        /// </summary>
        public void ChangeNavBtnIsEnabled(ScanEnum scanEnum ,bool isEnabled)
        {
            deviceBtn.IsEnabled = isEnabled;
            foreach (var item in navWrapPanel.Children)
            {
                if (item is ImgRaddioBtnControl)
                {
                    ImgRaddioBtnControl radioNav = item as ImgRaddioBtnControl;
                    if (isEnabled)
                    {
                        radioNav.IsEnabled = true;
                    }
                    else
                    {
                        if (radioNav.Tag.ToString() != scanEnum.ToString())
                        {
                            radioNav.IsEnabled = isEnabled;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The device button's checked state is set only when popupMenu was actually open. The
        /// hover bubble is closed as well.
        /// </summary>
        public void ClosePopupMenu(bool IsDeviceChecked)
        {
            if (popupMenu != null)
            {
                if (popupMenu.IsOpen)
                {
                    deviceBtn.IsChecked = IsDeviceChecked;
                    popupMenu.IsOpen = false;
                }
            }
            if (popupBubble != null)
            {
                if (popupBubble.IsOpen)
                {
                    popupBubble.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Kills the service again, closes the splash window, and shuts the application down, so
        /// closing the main window ends the whole program.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ShutdownService();
            if (this.SplashWinInstence != null)
            {
                this.SplashWinInstence.Close();
            }

            if (System.Windows.Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (System.Windows.Application.Current == null)
            {
                return;
            }
            // The dispatcher call lets this handler tolerate being raised while the application is
            // shutting down; it returns early when there is no application.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ClosePopupMenu(false);
            }));
        }
        /// <summary>
        /// device list open
        /// </summary>
        private void deviceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the device list when at least one USB device is present and the view model
            // accepts the check. Without USB it opens only if there is a non-USB device and
            // DeviceCount is above zero; for example, 2 total and 0 USB means 2 wireless devices.
            MainWindowViewModel mainWindow = this.DataContext as MainWindowViewModel;
            int totalConnectCount = mainWindow.MenuTabControlVM.DeviceCollection.Count;
            int usbCount = mainWindow.MenuTabControlVM.GetUsbConnectCount();
            if (usbCount >= 1)
            {
                if (mainWindow.CheckDeviceConnectToView())
                {
                    popupMenu.IsOpen = true;
                }
            }
            else if (totalConnectCount - usbCount >= 1 && mainWindow.MenuTabControlVM.DeviceCount > 0)
            {
                popupMenu.IsOpen = true;
            }
        }
        #region Bubble popup
        /// <summary>
        /// Only the top 27 px of the button start the bubble. A new 0.2 s delay is scheduled only
        /// when the bubble is closed and no timer is pending, so moving the mouse does not stack
        /// timers.
        /// </summary>
        private void slientBtn_MouseMove(object sender, MouseEventArgs arg)
        {
            NavigationBtnControl rb = sender as NavigationBtnControl;
            Point postion = arg.GetPosition(rb);
            if ((int)postion.Y <= 27)
            {
                if (!popupBubble.IsOpen && _timer == null)
                {
                    string str = this.getTipsText(rb.Tag.ToString());
                    if (!String.IsNullOrEmpty(str))
                    {
                        txtTips.Text = str;
                        popupBubble.Placement = PlacementMode.Center;
                        this.popupBubble.PlacementTarget = rb;
                        this.popupBubble.PopupAnimation = PopupAnimation.None;
                        _timer = new DispatcherTimer();
                        _timer.Tick += new EventHandler(popupBubbleOnTick);
                        _timer.Interval = TimeSpan.FromSeconds(0.2);
                        _timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Clearing _timer lets the next hover schedule a new delay.
        /// </summary>
        void popupBubbleOnTick(object sender, EventArgs e)
        {
            _timer.Stop();
            _timer = null;
            popupBubble.IsOpen = true;
        }

        /// <summary>
        /// Maps a navigation tag to its localized tip. An unparsable tag is logged and falls back
        /// to Quick, so it gets the daily-clean text. A missing resource falls back to the enum
        /// name.
        /// </summary>
        private string getTipsText(string tabTag)
        {
            string tips = "";
            ScanEnum scanEnum = ScanEnum.Quick;
            try
            {
                scanEnum = (ScanEnum)Enum.Parse(typeof(ScanEnum), tabTag);
            }
            catch
            {
                LogMessager.WriteInfo("Enum parse [" + tabTag + "] Failed.");
            }

            switch (scanEnum)
            {
                case ScanEnum.Slient:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    break;
                case ScanEnum.Quick:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    break;
                case ScanEnum.Internet:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    break;
                case ScanEnum.System:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    break;
                case ScanEnum.Privacy:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    break;
                case ScanEnum.ToolBox:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_ToolBox");
                    break;
                case ScanEnum.Restore:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Restore");
                    break;
                case ScanEnum.Device:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Device");
                    break;
                case ScanEnum.WipeDevice:
                    tips = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                    break;
                default:
                    break;
            }
            if (string.IsNullOrEmpty(tips)) 
            {
                tips = scanEnum.ToString();
            }
            return tips;
        }

        /// <summary>
        /// Leaving the button hides the bubble; a delay timer that is still pending will still open
        /// it when it ticks.
        /// </summary>
        private void slientBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (popupBubble.IsOpen)
            {
                popupBubble.IsOpen = false;
            }
        }
        #endregion
        /// <summary>
        /// While Alt is down, WPF reports the pressed key in SystemKey, so Alt and F4 are read from
        /// there. Marking Alt+F4 handled stops that shortcut from closing the window.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                this.AltDown = true;
                return;
            }
            if (e.SystemKey == System.Windows.Input.Key.F4 && this.AltDown)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releasing either Alt key clears the flag, so a later plain F4 is not swallowed.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                this.AltDown = false;
                return;
            }
        }

        #region MainMenu Event
        /// <summary>
        /// Owner is set only when the cached main window exists; the dialog is modal either way.
        /// </summary>
        private void menu_about_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click about menu.");
            AboutWindow dialog = new AboutWindow();
            ProgramCaches caches = ProgramCaches.CreateInstence();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
            {
                dialog.Owner = caches.MainWindowVM.MainWindowInstence;
            }
            dialog.ShowDialog();
        }
        #endregion

        /// <summary>
        /// 检查下载配置并按需弹出更新窗口
        /// </summary>
        public bool VerifyCheckup()
        {
            bool result = false;
            ToolsHelper.DownloadConfig download = ToolsHelper.DownloadConfig.getInstence();
            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (download.StatueTypeEnum == ToolsHelper.StatueEnum.Success)
            {
                UpdateViewModel vm = new UpdateViewModel(true);
                bool isSkip = vm.VerifyIsSkipVersion();
                LogMessager.WriteInfo("Is Skip Update Version:" + isSkip.ToString());
                if (!isSkip)
                {
                    if (AnalyzeConfig.getInstence().UpdateModel.IsAuto)
                    {
                        // InitUpdateData must run before ShowDialog so the window opens with the
                        // version data filled in, and after windowObject is set, which its thread
                        // stops the spinner of.
                        UpdateWindow updateWindow = new UpdateWindow();
                        updateWindow.DataContext = vm;
                        vm.windowObject = updateWindow;
                        vm.InitUpdateData();
                        if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
                        {
                            updateWindow.Owner = caches.MainWindowVM.MainWindowInstence;
                        }
                        updateWindow.ShowDialog();
                        result = true;
                        LogMessager.WriteInfo("Is Need Update Version:" + vm.IsNeedUpdate.ToString());
                    }
                }
            }
            else if (download.StatueTypeEnum == ToolsHelper.StatueEnum.NoDownLoadDLL)
            {
                result = true;
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("text_id_296"), ButtonType.Ok);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Reads the stored update flag from settings and returns false if reading it throws.
        /// </summary>
        private bool VerifyIsNeedUpdateVal()
        {
            bool result = false;
            try
            {
                result = Settings.Default.IsNeedUpdate;
                LogMessager.WriteInfo("PhoneClean 3.0 NeedUpdate:" + result.ToString());
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
            }
            return result;
        }

        /// <summary>
        /// Manual update check: the view model is built with false here, unlike the automatic path
        /// in VerifyCheckup, and the window is wired up before InitUpdateData runs.
        /// </summary>
        private void checkUpdateMenu_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click update menu.");
            UpdateWindow window = new UpdateWindow();
            UpdateViewModel vm = new UpdateViewModel(false);
            window.DataContext = vm;
            ProgramCaches caches = ProgramCaches.CreateInstence();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
            {
                window.Owner = caches.MainWindowVM.MainWindowInstence; 
            }
            vm.windowObject = window;
            vm.InitUpdateData();
            window.ShowDialog();
        }

        /// <summary>
        /// The window's Tag carries the current device's identity to the language dialog. View
        /// resources are refreshed only when the dialog returns true, but the menu headers are
        /// re-read either way.
        /// </summary>
        private void LangMenu_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click language menu.");
            LanguageWindow window = new LanguageWindow();
            LanguageWindowViewModel vm = new LanguageWindowViewModel(window);
            window.DataContext = vm;
            ProgramCaches caches = ProgramCaches.CreateInstence();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
            {
                if(caches.MainWindowVM.MenuTabControlVM.CurrDeviceData != null)
                {
                    window.Tag = caches.MainWindowVM.MenuTabControlVM.CurrDeviceData.DeviceIdentity;
                }
                window.Owner = caches.MainWindowVM.MainWindowInstence;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            window.ShowDialog();
            if (window.DialogResult == true)
            {
                (this.DataContext as MainWindowViewModel).RefreshViewResources();
            }
            UpdateMenuLanguage();
        }

        /// <summary>
        /// Menu headers are set in code, so they must be re-read from resources after a language
        /// change.
        /// </summary>
        private void UpdateMenuLanguage()
        {
            this.menu_about.Header = LangResManager.GetResourceValue("MainWindow_About");
            this.menu_home.Header = LangResManager.GetResourceValue("MainWindow_Homepage");
            this.checkUpdateMenu.Header = LangResManager.GetResourceValue("MainWindow_CheckUpdate");
            this.LangMenu.Header = LangResManager.GetResourceValue("MainWindow_Language");
            this.menu_SendLog.Header = LangResManager.GetResourceValue("MainWindow_SendLog");
            this.menu_Contact.Header = LangResManager.GetResourceValue("MainWindow_Contact");
            this.menu_Facebook.Header = LangResManager.GetResourceValue("MainWindow_Facebook");
            this.menu_Exit.Header = LangResManager.GetResourceValue("MainWindow_Exit");
        }

        /// <summary>
        /// Starts a drag from the image; DragMove must be called while the left button is pressed.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void menu_SendLog_Click(object sender, RoutedEventArgs e)
        {
            this.SendLogToiMobie();
        }

        private void menu_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the page only when the resource for the current language has a URL.
        /// </summary>
        private void menu_Googleplus_Click(object sender, RoutedEventArgs e)
        {
            string url = LangResManager.GetResourceValue("url_googleplus");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }

        private void menu_Facebook_Click(object sender, RoutedEventArgs e)
        {
            string url = LangResManager.GetResourceValue("url_facebook");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }

        /// <summary>
        /// The contact URL comes from the agent customization, not from the language resources.
        /// </summary>
        private void menu_Contact_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click contact us menu.");
            string url = AgentsCustom.CreateInstence().GetProductAssignUrl("ContactUrl");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }
        /// <summary>
        /// Builds the send-log dialog with the current device name, and puts the phone's serial in
        /// Tag when a phone object exists. The view model gets the dialog's native handle before
        /// the dialog is shown.
        /// </summary>
        public void SendLogToiMobie()
        {
            LogMessager.WriteInfo("Click send log menu.");
            MainWindowViewModel mainVM = this.DataContext as MainWindowViewModel;
            if (mainVM != null)
            {
                string deviceName = null;
                if (mainVM.MenuTabControlVM.CurrDeviceData != null)
                {
                    if (mainVM.MenuTabControlVM.CurrDeviceData.DeviceName != null)
                    {
                        deviceName = mainVM.MenuTabControlVM.CurrDeviceData.DeviceName;
                    }
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SendLogWindow sendWindow = new SendLogWindow(deviceName);
                    if (mainVM.MenuTabControlVM.CurrDeviceData != null && mainVM.MenuTabControlVM.CurrDeviceData._iphone != null)
                    {
                        sendWindow.Tag = mainVM.MenuTabControlVM.CurrDeviceData._iphone.DeviceBaseInfo.SerialNumber;
                    }
                    SendLogWinViewModel sendVM = new SendLogWinViewModel(new WindowInteropHelper(sendWindow).Handle);
                    sendWindow.DataContext = sendVM;
                    sendWindow.Owner = this;
                    sendWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    sendWindow.ShowDialog();
                }));
            }
        }
        /// <summary>
        /// The home page URL is chosen for the current culture by the agent customization.
        /// </summary>
        private void menu_home_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click home menu.");
            AgentsCustom customData = AgentsCustom.CreateInstence();
            string url = customData.GetCulturePageUrl("PhoneCleanUrl");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }
        private void menu_Faq_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click faq menu.");
            AgentsCustom cacheAgent = AgentsCustom.CreateInstence();
            string url = LangResManager.GetResourceValue("faq_url");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }
        /// <summary>
        /// Cultures whose name contains "jp", compared in lower case, use the JP request URL.
        /// </summary>
        private void menu_Request_Click(object sender, RoutedEventArgs e)
        {
            LogMessager.WriteInfo("Click request menu.");
            AgentsCustom cacheAgent = AgentsCustom.CreateInstence();
            string url = cacheAgent.GetCulturePageUrl("request_url");
            string cultureStr = LangResManager.GetCultureValues();
            if (cultureStr != null && cultureStr.ToLower().Contains("jp"))
            {
                url = cacheAgent.GetCulturePageUrl("request_url_JP");
            }
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }
        /// <summary>
        /// Buttons whose left edge is within 100 screen pixels get no tooltip. Others get a fresh
        /// styled tooltip, raised 28 px, each time the mouse enters. Tags without a case leave the
        /// tooltip content empty.
        /// </summary>
        private void slientBtn_MouseEnter(object sender, MouseEventArgs arg)
        {
            if (sender is ImgRaddioBtnControl)
            {
                ImgRaddioBtnControl imgbtn = sender as ImgRaddioBtnControl;
                if (imgbtn.PointToScreen(new Point(0,0)).X < 100)
                {
                    imgbtn.ToolTip = null;
                    return;
                }
                if (imgbtn.Tag != null)
                {
                    Style style = this.TryFindResource("toolTipStyle") as Style;
                    if (style != null)
                    {
                        ToolTip tt = new ToolTip();
                        tt.Style = style;
                        tt.Placement = PlacementMode.Center;
                        tt.SnapsToDevicePixels = true;
						tt.VerticalOffset =  -28;
                        switch (imgbtn.Tag.ToString())
                        {
                            case "Slient":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                                break;
                            case "Quick":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                                break;
                            case "Internet":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                                break;
                            case "Privacy":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                                break;
                            case "System":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_System");
                                break;
                            case "WipeDevice":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                                break;
                            case "ToolBox":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_ToolBox");
                                break;
                            case "Restore":
                                tt.Content = LangResManager.GetResourceValue("IMB_Main_Window_Restore");
                                break;
                            default:
                                break;
                        }
                        tt.PlacementTarget = imgbtn;
                        imgbtn.ToolTip = tt;
                    }
                }

            }
        }
        /// <summary>
        /// Forces the current process to end once the window has closed: of all processes sharing
        /// this name, only the one whose Id matches is killed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            var current = Process.GetCurrentProcess();
            var processes = Process.GetProcessesByName(current.ProcessName);
            foreach (var process in processes)
            {
                if (process.Id == current.Id)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Kills every process named SilentCleanServer; the first failure ends the loop and is
        /// logged. Runs both at load and at close.
        /// </summary>
        private void ShutdownService()
        {
            try
            {
                var processes = Process.GetProcessesByName("SilentCleanServer");
                foreach (var process in processes)
                {
                    process.Kill();
                }

            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Kill service process failed,message: " + ex.Message);
            }
        }
        /// <summary>
        /// Once the window is loaded, real Checked events (non-null args) are ignored, so only the
        /// direct call from NavigationButton_Click, which passes null, records the event. Before
        /// load, events are recorded too.
        /// </summary>
        private void FunctionRB_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded && e != null)
                return;
            string tabTag = (sender as RadioButton)?.Tag?.ToString();
            if (string.IsNullOrEmpty(tabTag)) return;
            switch (tabTag)
            {
                case "Slient":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SilentClean, ActionEnum.OpenWindow, "Silent Clean");
                    break;
                case "Quick":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.DailyClean, ActionEnum.OpenWindow, "Quick Clean");
                    break;
                case "Internet":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.InternetClean, ActionEnum.OpenWindow, "Internet Clean");
                    break;
                case "Privacy":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PrivacyClean, ActionEnum.OpenWindow, "Privacy Clean");
                    break;
                case "System":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SystemClean, ActionEnum.OpenWindow, "System Clean");
                    break;
                case "WipeDevice":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.WipeClean, ActionEnum.OpenWindow, "Erase Clean");
                    break;
                case "ToolBox":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.ToolBox, ActionEnum.OpenWindow, "Toolbox");
                    break;
                case "Restore":
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.RestoreMenu, ActionEnum.OpenWindow, "Restore");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The menu item's Tag selects which social page to open; unknown tags do nothing.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((MenuItem)sender).Tag.ToString();
            switch (tag)
            {
                case "facebook":
                    ToolsHelperView.OpenWebPage(LangResManager.GetResourceValue("URL_SocialPlatform_FaceBook"));
                    break;
                case "twitter":
                    ToolsHelperView.OpenWebPage(LangResManager.GetResourceValue("URL_SocialPlatform_Twitter"));
                    break;
                case "youtube":
                    ToolsHelperView.OpenWebPage(LangResManager.GetResourceValue("URL_SocialPlatform_YouTube"));
                    break;

                default:
                    break;
            }
        }
    }
}
