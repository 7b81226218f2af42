using IPhoneConnector;
using PhoneCleanView.Controls;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using ToolsHelper.PcCommunicateTool;
using ToolsHelper.NameTransform;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel
{
    /// <summary>
    /// The main window's view model: watches devices being plugged in and out, keeps the device
    /// list (MenuTabControlVM) and switches the content area (ControlViewModel) between the
    /// per-mode panel (MainControlVM), the silent-clean view and the device settings.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        public delegate void ConnectNoticeHandler(string tipMessage);
        public event ConnectNoticeHandler ConnectNoticeEvent;

        public delegate void ConnectCompleteHandler();
        public event ConnectCompleteHandler ConnectCompleteEvent;

        /// <summary>
        /// Raised when a device connects while a restore is running (the device restarts at the
        /// end of a restore and comes back as a new IPhone object).
        /// </summary>
        public delegate void NoticeDeviceConnectionHandler(IPhone iphone);
        public event NoticeDeviceConnectionHandler NoticeRestoreConnectionEvent;

        public MainWindow MainWindowInstence;

        /// <summary>
        /// The silent-clean switch of the silent view, set when that view loads.
        /// </summary>
        public WifiButton button;

        /// <summary>
        /// Devices that still hold the "_1" photo folders left by an interrupted photo restore.
        /// </summary>
        public List<IPhone> needDeletePhotoIphone = new List<IPhone>();

        private bool _isMonitor;

        private MenuTabControlViewModel _menuTabControlVM = new MenuTabControlViewModel();
        public MenuTabControlViewModel MenuTabControlVM
        {
            get { return _menuTabControlVM; }
            set
            {
                _menuTabControlVM = value;
                OnPropertyChanged("MenuTabControlVM");
            }
        }

        private MainControlViewModel _mainControlVM;
        public MainControlViewModel MainControlVM
        {
            get { return _mainControlVM; }
            set
            {
                _mainControlVM = value;
                OnPropertyChanged("MainControlVM");
            }
        }

        private ViewModelBase _controlViewModel;
        /// <summary>
        /// The view model shown in the content area; its view comes from the data templates in
        /// App.xaml.
        /// </summary>
        public ViewModelBase ControlViewModel
        {
            get { return _controlViewModel; }
            set
            {
                _controlViewModel = value;
                OnPropertyChanged("ControlViewModel");
            }
        }

        private ScanEnum _scanEnumType = ScanEnum.Quick;
        public ScanEnum ScanEnumType
        {
            get { return _scanEnumType; }
            set
            {
                _scanEnumType = value;
                OnPropertyChanged("ScanEnumType");
            }
        }

        private string _bottomDeviceName = "";
        public string BottomDeviceName
        {
            get { return _bottomDeviceName; }
            set
            {
                _bottomDeviceName = value;
                OnPropertyChanged("BottomDeviceName");
            }
        }

        private string _bottomDeviceClass = "";
        public string BottomDeviceClass
        {
            get { return _bottomDeviceClass; }
            set
            {
                _bottomDeviceClass = value;
                OnPropertyChanged("BottomDeviceClass");
            }
        }

        public MainWindowViewModel()
        {
            MainControlVM = new MainControlViewModel();
            // Starts on the not-connected panel of the Quick mode, since no device is known yet.
            MainControlVM.ChangeNotConnectPanelContent(_scanEnumType);
            ControlViewModel = MainControlVM;
        }

        #region device connection
        /// <summary>
        /// Starts listening for devices. A device already plugged in is reported right away.
        /// </summary>
        public void MonitorDeviceConnect()
        {
            // Keeps the listener handlers from being added twice. A second subscription would
            // handle every connect and disconnect twice.
            if (_isMonitor)
            {
                return;
            }
            _isMonitor = true;
            ToolsHelper.RegisterInfo.SoftwareInfo info = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            IPhoneConnectionListener.IsSupportWifi = info.IsSupportWifi;
            IPhoneConnectionListener.IsSupportJailbreak = info.IsSupportJailbreak;
            IPhoneConnectionListener.Connecting += IPhoneConnectionListener_Connecting;
            IPhoneConnectionListener.Connected += IPhoneConnectionListener_Connected;
            IPhoneConnectionListener.Disconnected += IPhoneConnectionListener_Disconnected;
            IPhoneConnectionListener.FailToConnect += IPhoneConnectionListener_FailToConnect;
            IPhoneConnectionListener.OpenServiceFaildEvent += IPhoneConnectionListener_OpenServiceFaildEvent;
            // Set before ListenForEvents, so it already holds when the first device events are
            // handled.
            ProgramCaches.CreateInstence().NoiTunesDrivers = !ToolsHelperView.VerifyIsiTunesDriverInstall();
            IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Jbloader);
        }

        private void IPhoneConnectionListener_Connecting(string message)
        {
            LogMessager.WriteInfo("Connecting device...");
            RadioNotification.getInstence().OnConnectingDeviceEvent();
            if (ConnectNoticeEvent != null)
            {
                ConnectNoticeEvent(message);
            }
            // In Restore and device-settings modes the current view stays while connecting, so no
            // animation is started there.
            if (_scanEnumType != ScanEnum.Restore && _scanEnumType != ScanEnum.Device)
            {
                MainControlVM.StartConnectingAnimation();
            }
        }

        private void IPhoneConnectionListener_FailToConnect(string errMsg)
        {
            LogMessager.WriteInfo("Connect failed:" + errMsg);
            ProgramCaches caches = ProgramCaches.CreateInstence();
            // The failure is stored in ProgramCaches. ConnectCompleteEvent is still raised, so
            // listeners always get a completion.
            caches.IsLoadedError = true;
            caches.LoadedMsg = errMsg;
            NoticeConnectComplete();
        }

        private void IPhoneConnectionListener_OpenServiceFaildEvent()
        {
            LogMessager.WriteInfo("Open Service Failed.");
            ProgramCaches.CreateInstence().IsServiceError = true;
            NoticeConnectComplete();
        }

        private void IPhoneConnectionListener_Connected(object sender, EventArgs e)
        {
            IPhone iphone = sender as IPhone;
            // Without a serial number the device cannot be keyed in the device list. It is
            // dropped, but completion is still signalled.
            if (iphone == null || string.IsNullOrEmpty(iphone.SerialNumber))
            {
                LogMessager.WriteInfo("Load device data error, serialNumber is null.");
                NoticeConnectComplete();
                return;
            }
            LogMessager.WriteInfo("Connected Device SerialNumber:" + iphone.SerialNumber);
            // Tells the silent-clean service that this app holds the phone over USB.
            DataAccess.SocketClient.SocketClientCom.getInstence().SendMessage(iphone.SerialNumber, 0);
            DeviceDataViewModel deviceData = null;
            // The device list is bound to the UI, so it is changed on the dispatcher thread.
            // Invoke waits until the work is done, so deviceData is set for the code below.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                deviceData = CreateDeviceData(iphone);
                MenuTabControlVM.AddDevice(deviceData);
            }));

            // Contains keeps the same IPhone object from being listed twice.
            if (new RenamePhotoAndSync(iphone).VerifyPhotoExist() && !needDeletePhotoIphone.Contains(iphone))
            {
                needDeletePhotoIphone.Add(iphone);
            }

            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (caches.IsRestoring)
            {
                // The restore flow takes the device back itself, the view stays as it is.
                if (NoticeRestoreConnectionEvent != null)
                {
                    NoticeRestoreConnectionEvent(iphone);
                }
            }
            else if (MenuTabControlVM.CurrDeviceData == null || MenuTabControlVM.CurrDeviceData.IsDisconnect || MenuTabControlVM.CurrDeviceData.DeviceIdentity == deviceData.DeviceIdentity)
            {
                // Reached when no device is current, the current one is gone, or this is the same
                // device coming back. Otherwise a further device only joins the list and the
                // user's choice stays.
                MenuTabControlVM.CurrDeviceData = deviceData;
                ShowDeviceView(deviceData, true);
            }
            // Completion is raised on every path, whether a restore is running or not.
            RadioNotification.getInstence().OnLoadDeviceDataCompleteEvent(iphone.SerialNumber);
            NoticeConnectComplete();
        }

        private void IPhoneConnectionListener_Disconnected(object sender, EventArgs e)
        {
            IPhone iphone = sender as IPhone;
            if (iphone == null)
            {
                return;
            }
            LogMessager.WriteInfo("Disconnected Device SerialNumber:" + iphone.SerialNumber);
            // 1 is the counterpart of the 0 sent on connect.
            DataAccess.SocketClient.SocketClientCom.getInstence().SendMessage(iphone.SerialNumber, 1);
            // Removal by reference. It does nothing if the device was never listed.
            needDeletePhotoIphone.Remove(iphone);
            RadioNotification.getInstence().OnDisconnectDeviceEvent(iphone.SerialNumber);
            if (ProgramCaches.CreateInstence().IsRestoring)
            {
                // A device restarting at the end of a restore comes back by itself.
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Only connected entries are found. A device the user already disconnected by hand
                // is therefore not handled a second time.
                DeviceDataViewModel deviceData = MenuTabControlVM.FindDeviceDataVM(iphone.SerialNumber);
                if (deviceData != null)
                {
                    DisconnectDevice(deviceData);
                }
            }));
        }

        private DeviceDataViewModel CreateDeviceData(IPhone iphone)
        {
            DeviceDataViewModel deviceData = new DeviceDataViewModel(iphone);
            // The serial number is the identity every device-list lookup uses.
            deviceData.DeviceIdentity = iphone.SerialNumber;
            deviceData.DeviceName = iphone.DeviceBaseInfo.DeviceName;
            // Devices that arrive through this listener are always marked as USB.
            deviceData.ConnectType = ConnectEnum.UsbConnect;
            deviceData.ClickTabCommand = new RelayCommand(param => SelectDevice(deviceData));
            deviceData.CloseTabCommand = new RelayCommand(param =>
            {
                // Closing a tab drops the view data without the ConfirmNavBtn question.
                DiscardViewData();
                ManualDisconnectDevice(deviceData);
            });
            deviceData.SettingCommand = new RelayCommand(param =>
            {
                MenuTabControlVM.CurrDeviceData = deviceData;
                ProgramCaches.CreateInstence().JumpToDeviceSettingView();
            });
            // Removes the entry only. It is not marked disconnected, and the view is not switched
            // unless RemoveDevice picks a new current device.
            deviceData.DelDeviceCommand = new RelayCommand(param => MenuTabControlVM.RemoveDevice(deviceData));
            return deviceData;
        }

        private void SelectDevice(DeviceDataViewModel deviceData)
        {
            // Clicking the current device, or any device while a restore runs, does nothing.
            if (deviceData == MenuTabControlVM.CurrDeviceData || !CheckDeviceConnectToView())
            {
                return;
            }
            int result = ConfirmNavBtn(deviceData.DeviceName);
            // 0 means nothing is running and 1 means the user agreed to leave. On 2 the current
            // device stays.
            if (result == 0 || result == 1)
            {
                DiscardViewData();
                MenuTabControlVM.CurrDeviceData = deviceData;
                // Device settings belong to one device, so switching devices from there opens
                // Quick instead.
                ScanEnum scanEnum = _scanEnumType == ScanEnum.Device ? ScanEnum.Quick : _scanEnumType;
                ChangeTabToViewControl(scanEnum.ToString(), deviceData.DeviceIdentity);
            }
            // The popup closes even when the user chose to stay.
            if (MainWindowInstence != null)
            {
                MainWindowInstence.ClosePopupMenu(false);
            }
        }

        /// <summary>
        /// Marks the device as gone; the views fall back to their not-connected state when it was
        /// the current one.
        /// </summary>
        private void DisconnectDevice(DeviceDataViewModel deviceData)
        {
            // Set before removal, so anything still holding this object sees it as gone.
            deviceData.IsDisconnect = true;
            MenuTabControlVM.RemoveDevice(deviceData);
            // RemoveDevice has already picked the next connected device. Null means none is left.
            if (MenuTabControlVM.CurrDeviceData == null)
            {
                ProgramCaches caches = ProgramCaches.CreateInstence();
                // Clearing IsProcess means ConfirmNavBtn no longer asks before leaving.
                caches.IsProcess = false;
                caches.DisableMainNavBtn(_scanEnumType, true);
                DiscardViewData();
                ShowBottomPanel("", "", true, false);
                ScanEnum scanEnum = _scanEnumType == ScanEnum.Device ? ScanEnum.Quick : _scanEnumType;
                ChangeTabToViewControl(scanEnum.ToString(), "");
            }
            else
            {
                ChangeTabToViewControl(_scanEnumType == ScanEnum.Device ? ScanEnum.Quick.ToString() : _scanEnumType.ToString(), MenuTabControlVM.CurrDeviceData.DeviceIdentity);
            }
        }

        /// <summary>
        /// Disconnect asked for by the user (eject in the device menu or settings).
        /// </summary>
        public void ManualDisconnectDevice(DeviceDataViewModel deviceData)
        {
            if (deviceData == null)
            {
                return;
            }
            LogMessager.WriteInfo("Manual disconnect device:" + deviceData.DeviceIdentity);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DisconnectDevice(deviceData);
            }));
        }

        private void NoticeConnectComplete()
        {
            if (ConnectCompleteEvent != null)
            {
                ConnectCompleteEvent();
            }
        }
        #endregion

        #region view switching
        /// <summary>
        /// Shows the view of tag (a ScanEnum name) for the device with identity key; with no
        /// connected device the not-connected panel of that mode (Restore opens without one).
        /// </summary>
        public void ChangeTabToViewControl(string tag, string key)
        {
            ChangeTabToViewControl(tag, key, CleanTypeEnum.Usage);
        }

        public void ChangeTabToViewControl(string tag, string key, CleanTypeEnum TagName)
        {
            // Enum.Parse throws for a tag that is not a ScanEnum name. Tags must match the enum
            // names exactly, case included.
            ScanEnum scanEnum = (ScanEnum)Enum.Parse(typeof(ScanEnum), tag);
            // An empty key means the current device.
            DeviceDataViewModel deviceData = string.IsNullOrEmpty(key) ? MenuTabControlVM.CurrDeviceData : MenuTabControlVM.FindDeviceDataViewModel(key);
            // A disconnected entry is treated as no device at all.
            if (deviceData != null && deviceData.IsDisconnect)
            {
                deviceData = null;
            }
            if (deviceData != null)
            {
                MenuTabControlVM.CurrDeviceData = deviceData;
            }
            // The mode is set before the switch, so it changes even when the Device case returns
            // and leaves the content as it was.
            ScanEnumType = scanEnum;
            MainControlVM.ScanEnumType = scanEnum;
            MainControlVM.MainBackgroundVisual = Visibility.Visible;
            switch (scanEnum)
            {
                case ScanEnum.Device:
                    if (deviceData == null)
                    {
                        return;
                    }
                    // A new settings view model is made on every switch. Nothing of the previous
                    // one is kept.
                    ControlViewModel = new DeviceSettingViewModel(TagName, deviceData);
                    ShowBottomPanel("", "", true, false);
                    break;
                case ScanEnum.Slient:
                    if (deviceData == null)
                    {
                        ShowNotConnectView(scanEnum);
                    }
                    else
                    {
                        ChangeToSilentView(deviceData.DeviceIdentity);
                    }
                    break;
                case ScanEnum.Restore:
                    // The restore view opens even when deviceData is null.
                    MainControlVM.ChangeConnectPanelContent(deviceData, scanEnum);
                    ControlViewModel = MainControlVM;
                    ShowBottomPanel("", "", true, false);
                    break;
                default:
                    // A Wi-Fi device gets the not-connected panel in these modes.
                    if (deviceData == null || deviceData.IsWifi)
                    {
                        ShowNotConnectView(scanEnum);
                    }
                    else
                    {
                        MainControlVM.ChangeConnectPanelContent(deviceData, scanEnum);
                        ControlViewModel = MainControlVM;
                        ShowBottomPanel(deviceData.DeviceName, deviceData.DeviceClass, false, true);
                    }
                    break;
            }
        }

        private void ShowNotConnectView(ScanEnum scanEnum)
        {
            MainControlVM.ChangeNotConnectPanelContent(scanEnum);
            ControlViewModel = MainControlVM;
            ShowBottomPanel("", "", true, false);
        }

        /// <summary>
        /// The view of the current mode for a device that just connected, with the connect
        /// animations of the per-mode panel.
        /// </summary>
        private void ShowDeviceView(DeviceDataViewModel deviceData, bool isAnimation)
        {
            // Called from the listener's thread. For the animated scan modes,
            // ChanageCurrPanelContent runs on that thread, and only the content swap goes through
            // the dispatcher.
            switch (_scanEnumType)
            {
                case ScanEnum.Quick:
                case ScanEnum.Internet:
                case ScanEnum.Privacy:
                case ScanEnum.System:
                case ScanEnum.ToolBox:
                    if (isAnimation)
                    {
                        MainControlVM.ChanageCurrPanelContent(deviceData, _scanEnumType);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ControlViewModel = MainControlVM;
                            ShowBottomPanel(deviceData.DeviceName, deviceData.DeviceClass, false, true);
                        }));
                        break;
                    }
                    // Without animation, the scan modes take the same path as the other modes.
                    goto default;
                case ScanEnum.Restore:
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MainControlVM.ChangeConnectPanelContent(deviceData, ScanEnum.Restore);
                        // false: the device is connected.
                        ResponseRestoreView(false, deviceData._iphone);
                    }));
                    break;
                default:
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ChangeTabToViewControl(_scanEnumType.ToString(), deviceData.DeviceIdentity);
                    }));
                    break;
            }
        }

        /// <summary>
        /// The silent (Wi-Fi) clean view of the device with this identity.
        /// </summary>
        public void ChangeToSilentView(string key)
        {
            DeviceDataViewModel deviceData = MenuTabControlVM.FindDeviceDataViewModel(key);
            // An unknown key still opens the view, with an empty device name.
            string deviceName = deviceData != null ? deviceData.DeviceName : "";
            ScanEnumType = ScanEnum.Slient;
            MainControlVM.ScanEnumType = ScanEnum.Slient;
            ControlViewModel = new SilentCleanViewModel(key, deviceName);
            ShowBottomPanel("", "", true, false);
        }

        /// <summary>
        /// Asks before leaving a running scan, clean, backup or restore. 0: nothing is running,
        /// 1: the user agreed to leave, 2: the user stays.
        /// </summary>
        public int ConfirmNavBtn(string navText)
        {
            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (caches.IsRestoring)
            {
                // During a restore, leaving is refused without asking.
                return 2;
            }
            if (!caches.IsProcess && !caches.IsBackup)
            {
                return 0;
            }
            // Scan, clean and backup all use the same confirm text.
            bool isLeave = ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Quick_Clean_Scaning_Confirm"), ButtonType.YesNO, true);
            return isLeave ? 1 : 2;
        }

        /// <summary>
        /// Drops the scan and result data of the view being left.
        /// </summary>
        public void DiscardViewData()
        {
            ProgramCaches caches = ProgramCaches.CreateInstence();
            caches.IsProcess = false;
            caches.IsCleanComplete = false;
            if (MainControlVM != null)
            {
                MainControlVM.DiscardViewData();
            }
        }

        /// <summary>
        /// The device name line under the content: shown with the name and class of the device,
        /// or hidden.
        /// </summary>
        public void ShowBottomPanel(string deviceName, string deviceClass, bool isHide, bool isShow)
        {
            BottomDeviceName = deviceName;
            BottomDeviceClass = deviceClass;
            // Visible only when isHide is false and isShow is true. Any other pair hides it.
            MainControlVM.BottomPanelVisible = (!isHide && isShow) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True when the views may be switched: no restore is running.
        /// </summary>
        public bool CheckDeviceConnectToView()
        {
            return !ProgramCaches.CreateInstence().IsRestoring;
        }

        /// <summary>
        /// Tells the restore view whether its device is connected (false) or gone (true).
        /// </summary>
        public void ResponseRestoreView(bool isDisconnect, IPhone iphone)
        {
            ProgramCaches caches = ProgramCaches.CreateInstence();
            // Records whether the restore view is the one showing.
            caches.IsRestoreView = _scanEnumType == ScanEnum.Restore;
            RestoreDataViewModel restoreVM = MainControlVM.RestoreVM;
            // Only a connected entry with the same serial number is handed to the restore view.
            // With isDisconnect true, the restore view is not touched.
            if (restoreVM != null && !isDisconnect && iphone != null)
            {
                DeviceDataViewModel deviceData = MenuTabControlVM.FindDeviceDataVM(iphone.SerialNumber);
                if (deviceData != null)
                {
                    restoreVM.ResetDeviceObject(deviceData);
                }
            }
        }
        #endregion

        #region start-up checks
        public void OpenConnectServiceFailed()
        {
            ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("error_text_2"), ButtonType.Ok);
        }

        /// <summary>
        /// Starts the driver installer (DriverInstall.exe beside this program) with this window's
        /// handle; it answers by WM_COPYDATA, which the window's hook reads.
        /// </summary>
        public void OpenDriverInstall()
        {
            ProgramCaches caches = ProgramCaches.CreateInstence();
            // Cleared before any check, so it stays cleared even when the installer is missing or
            // fails to start.
            caches.NoiTunesDrivers = false;
            if (MainWindowInstence == null)
            {
                return;
            }
            string driverInstallPath = Path.Combine(ToolsHelperView.GetStartupPath(), "DriverInstall.exe");
            if (!File.Exists(driverInstallPath))
            {
                LogMessager.WriteInfo("DriverInstall is not found:" + driverInstallPath);
                return;
            }
            try
            {
                // The hook is registered before the installer starts, so its WM_COPYDATA reply
                // cannot arrive before the window listens.
                MainWindowInstence.RegisterHook();
                IntPtr handle = new WindowInteropHelper(MainWindowInstence).Handle;
                // The handle is passed as decimal text; for example, a handle of 0x1A2B is passed
                // as "6699".
                Process.Start(driverInstallPath, handle.ToInt64().ToString());
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }
        }

        /// <summary>
        /// Puts back the photo folders an interrupted photo restore left renamed on the device.
        /// </summary>
        public void OpenExistPhoto_1FileWindow(IPhone iphone)
        {
            // Removed before the rename runs, so the device is not offered again.
            needDeletePhotoIphone.Remove(iphone);
            new RenamePhotoAndSync(iphone).ExcuteRenameMethod();
        }

        /// <summary>
        /// Removes the temporary files kept for the device with this serial number.
        /// </summary>
        public void CleanProgramCaches(string sn)
        {
            // An empty serial would make the path point at the folder shared by every device, so
            // it returns here.
            if (string.IsNullOrEmpty(sn))
            {
                return;
            }
            try
            {
                // One folder per serial number, for example <temp>\calriVio\<AppName>\ABC for
                // serial ABC. Deleting it leaves other devices' folders alone.
                string folderPath = Path.Combine(Path.GetTempPath(), "calriVio", ProgramContains.AppName, sn);
                if (Directory.Exists(folderPath))
                {
                    // Delete throws when a file is in use. The error is only logged.
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Clean program caches failed:" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// After a language change: every open view reloads its texts.
        /// </summary>
        public void RefreshViewResources()
        {
            // MainControlVM is kept and reused, so it is always refreshed. The silent and settings
            // view models are recreated on each switch, so only the one showing needs a refresh.
            MainControlVM.RefreshViewResource();
            if (ControlViewModel is SilentCleanViewModel)
            {
                (ControlViewModel as SilentCleanViewModel).RefreshViewResource();
            }
            else if (ControlViewModel is DeviceSettingViewModel)
            {
                (ControlViewModel as DeviceSettingViewModel).RefreshViewResource();
            }
        }
    }
}
