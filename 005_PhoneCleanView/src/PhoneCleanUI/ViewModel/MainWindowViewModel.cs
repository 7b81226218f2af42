using System;
using System.Collections.Generic;
using System.Windows;
using IPhoneConnector;
using ImobiePodLib;
using ImobiePodLib.CPod;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.ViewControl;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using ToolsHelper.PcCommunicateTool;
using ToolsHelper.SysLog;
using MessageViewModel = PhoneCleanUI.ViewModel.Dialog.MessageViewModel;

namespace PhoneCleanUI.ViewModel
{
    /// <summary>
    /// The main window's view model: listens for phones, shows the connection view while none is
    /// connected and the device frame (one DeviceFrameViewModel for the phones connected) once one
    /// is, and starts the update checks.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised with every phone that connects, whether new or already known.
        /// </summary>
        public delegate void NoticeLoseWindowConnHandler(IPod ipod);
        public event NoticeLoseWindowConnHandler NoticeLoseWindowConnEvent;

        /// <summary>
        /// A multicast delegate returns only the result of its last handler, so that is the status
        /// used.
        /// </summary>
        public delegate DeviceViewStatus RemoveDeviceHanlder(string serialnumber);
        public event RemoveDeviceHanlder RemoveDeviceEvent;

        private MainWindow _mainWindow;
        private SplashWindowViewModel _splashVM;
        private bool _isListening = false;
        private readonly object _lockObj = new object();

        public MainWindowViewModel()
        {
            DeviceIDList = new List<string>();
            ConnMegList = new List<string>();
            ConnectionVM = new NotConnectionViewModel();
        }

        public MainWindowViewModel(MainWindow mainwindow, SplashWindowViewModel splashVM)
            : this()
        {
            _mainWindow = mainwindow;
            _splashVM = splashVM;
        }

        #region 属性

        public List<string> DeviceIDList { get; private set; }

        /// <summary>
        /// Messages recorded while connecting ("splash" once the splash closed without a device).
        /// </summary>
        public List<string> ConnMegList { get; private set; }

        public IntPtr WindowIntPtr { get; set; }

        public bool IsInitConnectedDevice { get; set; }

        public bool IsConnDevice
        {
            get { return DeviceIDList.Count > 0; }
        }

        private NotConnectionViewModel _connectionVM;
        public NotConnectionViewModel ConnectionVM
        {
            get { return _connectionVM; }
            set
            {
                _connectionVM = value;
                OnPropertyChanged("ConnectionVM");
            }
        }

        private DeviceFrameView _deviceVM;
        public DeviceFrameView DeviceVM
        {
            get { return _deviceVM; }
            set
            {
                _deviceVM = value;
                OnPropertyChanged("DeviceVM");
            }
        }

        private ScanProgressViewModel _scanProgressVM;
        public ScanProgressViewModel ScanProgressVM
        {
            get { return _scanProgressVM; }
            set
            {
                _scanProgressVM = value;
                OnPropertyChanged("ScanProgressVM");
            }
        }

        private Visibility _scanProgressVisiblity = Visibility.Collapsed;
        public Visibility ScanProgressVisiblity
        {
            get { return _scanProgressVisiblity; }
            set
            {
                _scanProgressVisiblity = value;
                OnPropertyChanged("ScanProgressVisiblity");
            }
        }

        private Visibility _mainBgVisible = Visibility.Collapsed;
        public Visibility MainBgVisible
        {
            get { return _mainBgVisible; }
            set
            {
                _mainBgVisible = value;
                OnPropertyChanged("MainBgVisible");
            }
        }

        private double _mainBgOpacity = 0;
        public double MainBgOpacity
        {
            get { return _mainBgOpacity; }
            set
            {
                _mainBgOpacity = value;
                OnPropertyChanged("MainBgOpacity");
            }
        }

        private Visibility _homeBgVisible = Visibility.Visible;
        public Visibility HomeBgVisible
        {
            get { return _homeBgVisible; }
            set
            {
                _homeBgVisible = value;
                OnPropertyChanged("HomeBgVisible");
            }
        }

        private bool _isScanView = false;
        public bool IsScanView
        {
            get { return _isScanView; }
            set
            {
                _isScanView = value;
                OnPropertyChanged("IsScanView");
            }
        }

        /// <summary>
        /// Taken from WindowObjectManage when it was not passed in. It stays null until that is
        /// set, so callers check for null.
        /// </summary>
        private MainWindow MainWindowObject
        {
            get
            {
                if (_mainWindow == null)
                {
                    _mainWindow = WindowObjectManage.CreateInstence().MainWindowObject;
                }
                return _mainWindow;
            }
        }

        #endregion

        #region 设备监听

        /// <summary>
        /// Starts listening from the root splash; the splash fades out once the phones already
        /// plugged in are loaded.
        /// </summary>
        public void RegisterDeviceConnectionListen()
        {
            MonitorMethod();
            // True when DeviceIDList already held a phone at the moment MonitorMethod returned.
            IsInitConnectedDevice = DeviceIDList.Count > 0;
            // Queued with BeginInvoke, so it runs after the work already waiting on the
            // dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetInitShowView();
                SplashWindow splash = WindowObjectManage.CreateInstence().SplashWindow;
                if (splash != null)
                {
                    splash.CloseSplashAnimation();
                }
            }));
        }

        public void MonitorMethod()
        {
            // The lock guards only the flag, so the handlers are subscribed once even if two
            // threads call this.
            lock (_lockObj)
            {
                if (_isListening)
                {
                    return;
                }
                _isListening = true;
            }
            LogMessager.WriteInfo("Listen Device Changes!");
            IPhoneConnectionListener.Connecting += IPhoneConnectionListener_Connecting;
            IPhoneConnectionListener.Connected += IPhoneConnectionListener_Connected;
            IPhoneConnectionListener.Disconnected += IPhoneConnectionListener_Disconnected;
            IPhoneConnectionListener.FailToConnect += IPhoneConnectionListener_FailToConnect;
            IPhoneConnectionListener.OpenServiceFaildEvent += IPhoneConnectionListener_OpenServiceFaildEvent;
            IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Jbloader);
        }

        /// <summary>
        /// The connection view while no phone is connected, the device frame otherwise.
        /// </summary>
        public void SetInitShowView()
        {
            MainWindow mainwindow = MainWindowObject;
            if (mainwindow == null)
            {
                return;
            }
            if (DeviceVM == null)
            {
                ConnectionVM.SetConnectionTipsTextContent(ConnectionState.Not);
                mainwindow.ConnectionBorder.Visibility = Visibility.Visible;
                mainwindow.ConnectionBorder.Opacity = 1;
                mainwindow.DeviceBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                mainwindow.ConnectionBorder.Visibility = Visibility.Collapsed;
                mainwindow.DeviceBorder.Visibility = Visibility.Visible;
                mainwindow.DeviceBorder.Opacity = 1;
            }
        }

        private void IPhoneConnectionListener_Connecting(string message)
        {
            LogMessager.WriteInfo("Connecting device...");
            InvokeOnUI(() =>
            {
                if (DeviceVM == null)
                {
                    ConnectionVM.SetConnectionTipsTextContent(ConnectionState.Connecting);
                }
            });
        }

        private void IPhoneConnectionListener_Connected(object sender, EventArgs e)
        {
            IPhone iphone = sender as IPhone;
            // A phone without a serial number cannot be tracked in DeviceIDList, so it is dropped.
            if (iphone == null || string.IsNullOrEmpty(iphone.SerialNumber))
            {
                LogMessager.WriteInfo("Load device data error, serialNumber is null.");
                return;
            }
            string serialNumber = iphone.SerialNumber;
            IPod ipod = CIPodManager.getInstence().GetCIPodByKey(serialNumber);
            if (ipod == null)
            {
                LogMessager.WriteInfo("Load device error:" + serialNumber);
                return;
            }
            LogMessager.WriteInfo("Connected Device Name:" + ipod.DeviceInfo.DeviceName + "       SerialNumber:" + serialNumber);
            // The device list and views are changed only on the UI thread.
            InvokeOnUI(() => AddConnectedDevice(serialNumber, ipod));
        }

        private void AddConnectedDevice(string serialNumber, IPod ipod)
        {
            // A repeated Connected event for the same serial does not add it twice, but the
            // frame's device info is still refreshed.
            if (!DeviceIDList.Contains(serialNumber))
            {
                DeviceIDList.Add(serialNumber);
            }
            OnPropertyChanged("IsConnDevice");

            // Only the first phone creates the frame. Later phones are handed to the frame that
            // exists.
            if (DeviceVM == null)
            {
                ConnectionVM.SetConnectionTipsTextContent(ConnectionState.LoadData);
                DeviceFrameViewModel frameVM = new DeviceFrameViewModel(this, ipod);
                frameVM.SetDeviceInfoToViewContent(serialNumber, ipod);
                DeviceFrameView frameView = new DeviceFrameView(true, true);
                frameView.DataContext = frameVM;
                DeviceVM = frameView;
                MainWindow mainwindow = MainWindowObject;
                if (mainwindow != null)
                {
                    mainwindow.DeviceBorder.Child = frameView;
                    // The fade runs only when the connection view is showing.
                    if (mainwindow.ConnectionBorder.Visibility == Visibility.Visible)
                    {
                        OpacityAnimation animation = new OpacityAnimation(AnimationElement.ConnectionView, this);
                        animation.StartAnimation();
                    }
                }
            }
            else
            {
                DeviceFrameViewModel frameVM = DeviceVM.DataContext as DeviceFrameViewModel;
                if (frameVM != null)
                {
                    frameVM.SetDeviceInfoToViewContent(serialNumber, ipod);
                }
            }

            if (NoticeLoseWindowConnEvent != null)
            {
                NoticeLoseWindowConnEvent(ipod);
            }
        }

        private void IPhoneConnectionListener_Disconnected(object sender, EventArgs e)
        {
            IPhone iphone = sender as IPhone;
            if (iphone == null)
            {
                return;
            }
            string serialNumber = iphone.SerialNumber;
            LogMessager.WriteInfo("Disconnected Device SerialNumber:" + serialNumber);
            InvokeOnUI(() => RemoveConnected(serialNumber));
        }

        private void IPhoneConnectionListener_FailToConnect(string errMsg)
        {
            LogMessager.WriteInfo("Connect failed:" + errMsg);
            InvokeOnUI(() =>
            {
                MainWindow mainwindow = MainWindowObject;
                // Before the main window has loaded, the failure is stored on the window instead
                // of shown in a dialog.
                if (mainwindow != null && !mainwindow.IsLoaded)
                {
                    mainwindow.IsPassCode = true;
                    mainwindow.message = errMsg;
                }
                else
                {
                    ShowFailTipsInfo(errMsg);
                }
            });
        }

        private void IPhoneConnectionListener_OpenServiceFaildEvent()
        {
            LogMessager.WriteInfo("Open Service Failed.");
            InvokeOnUI(() =>
            {
                MainWindow mainwindow = MainWindowObject;
                if (mainwindow != null && !mainwindow.IsLoaded)
                {
                    mainwindow.IsService = true;
                }
                else
                {
                    ShowServiceTips();
                }
            });
        }

        /// <summary>
        /// Takes the phone off the device frame (unplugged, or exited from its menu); with no phone
        /// left the connection view shows again.
        /// </summary>
        public void RemoveConnected(string serialNumber)
        {
            // An empty or unknown serial is ignored, so a second disconnect or eject of the same
            // phone does nothing.
            if (string.IsNullOrEmpty(serialNumber) || !DeviceIDList.Contains(serialNumber))
            {
                return;
            }
            DeviceIDList.Remove(serialNumber);
            OnPropertyChanged("IsConnDevice");

            // With no handler the status stays Connections, and the connection view returns only
            // once the list is empty.
            DeviceViewStatus status = DeviceViewStatus.Connections;
            if (RemoveDeviceEvent != null)
            {
                status = RemoveDeviceEvent(serialNumber);
            }
            if (status == DeviceViewStatus.NoConnection || DeviceIDList.Count == 0)
            {
                ConnectionVM.SetConnectionTipsTextContent(ConnectionState.Not);
                OpacityAnimation animation = new OpacityAnimation(AnimationElement.DeviceView, this);
                // The frame is dropped only when the fade ends. Until then DeviceVM is still set,
                // so a phone that connects during the fade goes to the old frame.
                animation.BreakConnectionViewEvent += () =>
                {
                    MainWindow mainwindow = MainWindowObject;
                    if (mainwindow != null)
                    {
                        mainwindow.DeviceBorder.Child = null;
                    }
                    DeviceVM = null;
                };
                animation.StartAnimation();
            }
        }

        public void EjectDevices(string deviceId)
        {
            LogMessager.WriteInfo("Eject Device:" + deviceId);
            RemoveConnected(deviceId);
        }

        #endregion

        #region 提示

        public void ShowServiceTips()
        {
            ConnectionVM.SetConnectionTipsTextContent(ConnectionState.ConnectedError);
            ShowMessage(LanguageResManager.GetResourceValue("NotConnectionView_Connection_ConnectedError"));
        }

        public void ShowFailTipsInfo(string message)
        {
            ConnectionVM.SetConnectionTipsTextContent(ConnectionState.ConnectedError);
            ShowMessage(message);
        }

        private void ShowMessage(string message)
        {
            MessageViewModel messageVM = new MessageViewModel(message, ButtonType.Ok);
            MessageView messageView = new MessageView();
            messageView.DataContext = messageVM;
            // The owner is set only once the main window has loaded.
            if (MainWindowObject != null && MainWindowObject.IsLoaded)
            {
                messageView.Owner = MainWindowObject;
            }
            messageView.ShowDialog();
        }

        /// <summary>
        /// Shows the driver download window when the start found the phone driver missing or out
        /// of date.
        /// </summary>
        public void EjectDownLoadiTunes()
        {
            MainWindow mainwindow = MainWindowObject;
            // None means the start found nothing to download.
            if (mainwindow == null || mainwindow.downiTunes == DowniTunesType.None)
            {
                return;
            }
            InvokeOnUI(() =>
            {
                DownloadiTunesView downloadView = new DownloadiTunesView(mainwindow.downiTunes);
                downloadView.Owner = mainwindow;
                downloadView.ShowDialog();
            });
        }

        #endregion

        #region 更新

        public void AutoCheckUpdateInfo()
        {
            CheckUpdateViewModel checkUpdateVM = new CheckUpdateViewModel();
            checkUpdateVM.AutoGetSoftwareUpdateInfo(this);
        }

        public void ManualCheckUpdateInfo()
        {
            CheckUpdateViewModel checkUpdateVM = new CheckUpdateViewModel();
            UpdateView updateView = new UpdateView();
            checkUpdateVM.updateFrm = updateView;
            checkUpdateVM.TxtTips = updateView.txtTips;
            updateView.DataContext = checkUpdateVM;
            if (MainWindowObject != null)
            {
                updateView.Owner = MainWindowObject;
            }
            // The update info is requested before the dialog opens, because ShowDialog blocks.
            checkUpdateVM.ManualGetSoftwareUpdateInfo();
            updateView.ShowDialog();
        }

        /// <summary>
        /// The user chose to update: the download page opens and the program ends.
        /// </summary>
        public void NeedUpdateProduct()
        {
            // With an empty address no page opens, but the window still closes.
            string url = Properties.Settings.Default.UpdateNowURL;
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelpeView.OpenURL_shellMethod(url);
            }
            if (MainWindowObject != null)
            {
                MainWindowObject.Close();
            }
        }

        #endregion

        private void InvokeOnUI(Action action)
        {
            if (Application.Current == null)
            {
                return;
            }
            // On the UI thread the action runs at once. From other threads Invoke blocks until it
            // has run. Without an Application the action is dropped.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
