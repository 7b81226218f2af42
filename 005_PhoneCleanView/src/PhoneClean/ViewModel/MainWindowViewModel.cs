using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalrivioPodLib;
using CalrivioPodLib.IPodDevice.FileSystems;
using IPhoneConnector;
using PhoneClean.Command;
using PhoneClean.Utilities;
using PhoneClean.View;
using PhoneClean.View.Windows;
using ToolsHelper.PcCommunicateTool;
using ToolsHelper.RegisterInfo;

namespace PhoneClean.ViewModel
{
    /// <summary>
    /// Main window: checks the sync software's driver, listens for the phone and shows either the
    /// "connect your device" view or the device panel.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        public IntPtr _windowIntPtr;
        private Window _windowOwner;
        private UserControl _loadControl;
        private Visibility _isRegisterBtn = Visibility.Visible;
        private IPhone _iphone;

        public MainWindowViewModel()
        {
            ControlsManage.getInstance().MainViewBase = this;
            SoftwareInfo info = SoftwareInfo.getInstence();
            if (info.IsRegister)
            {
                // The field is set directly because nothing is bound yet during construction.
                // Registered copies start with the register button hidden.
                _isRegisterBtn = Visibility.Hidden;
            }
            LoadControl = new NoConnectView();
        }

        public Window WindowOwner
        {
            get { return _windowOwner; }
            set { _windowOwner = value; }
        }

        /// <summary>
        /// The view shown in the main window's content area.
        /// </summary>
        public UserControl LoadControl
        {
            get { return _loadControl; }
            set
            {
                _loadControl = value;
                OnPropertyChanged("LoadControl");
            }
        }

        public Visibility IsRegisterBtn
        {
            get { return _isRegisterBtn; }
            set
            {
                _isRegisterBtn = value;
                OnPropertyChanged("IsRegisterBtn");
            }
        }

        public string AppVersion
        {
            get { return SoftwareInfo.getInstence().ProgramBaseInfo.AppVersion; }
        }

        public string ReleaseTime
        {
            get { return SoftwareInfo.getInstence().ReleaseTime; }
        }

        public ICommand RegisterCommand
        {
            get { return new RelayCommand(param => OpenRegister()); }
        }

        public ICommand CheckUpdateCommand
        {
            get { return new RelayCommand(param => ManualCheckUpdate()); }
        }

        /// <summary>
        /// Without the driver the download window is shown first; then the phone is listened for
        /// and the automatic update check starts.
        /// </summary>
        public void CheckiTunesAndAddMonitorMethod()
        {
            // An empty or missing version means the sync software isn't installed. The download
            // dialog is modal, so listening for the phone starts only after it closes.
            if (string.IsNullOrEmpty(SoftwareInfo.getInstence().SystemiTunesVersion))
            {
                DownloadiTunes downWindow = new DownloadiTunes(DowniTunesType.NoInstall);
                downWindow.Owner = WindowOwner;
                downWindow.ShowDialog();
            }
            // Calling this method twice would attach each handler twice.
            IPhoneConnectionListener.Connected += IPhoneConnectionListener_Connected;
            IPhoneConnectionListener.Disconnected += IPhoneConnectionListener_Disconnected;
            IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Jbloader);

            new UpdateViewModel().getSoftwareUpdateInfo();
        }

        private void IPhoneConnectionListener_Connected(object sender, EventArgs e)
        {
            IPhone iphone = sender as IPhone;
            // Only one phone is served at a time. Another phone that connects while one is shown
            // is ignored until that one disconnects.
            if (iphone == null || _iphone != null)
            {
                return;
            }
            // The slot is claimed here, before the dispatcher work runs, so a second Connected
            // event arriving in between is already turned away.
            _iphone = iphone;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Find returns null when no IPhoneFileSystem is registered. Setting Phone then
                    // throws, and the catch below frees the slot.
                    IPhoneFileSystem fileSystem = (IPhoneFileSystem)CalrivioPodLib.CalrivioPodLib.RegisteredFileSystems.Find(fs => fs is IPhoneFileSystem);
                    fileSystem.Phone = iphone;
                    IPod ipod = new IPod(fileSystem);
                    DeviceInfoView deviceView = new DeviceInfoView();
                    deviceView.DataContext = new DeviceInfoViewModel(ipod, deviceView);
                    LoadControl = deviceView;
                }
                catch (Exception)
                {
                    // Clearing the slot lets the next Connected event try again. The shown view is
                    // left as it was.
                    _iphone = null;
                }
            }));
        }

        private void IPhoneConnectionListener_Disconnected(object sender, EventArgs e)
        {
            // Only the phone being shown resets the view. Disconnects from any other device are
            // ignored.
            if (sender != null && sender == _iphone)
            {
                _iphone = null;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadControl = new NoConnectView();
                }));
            }
        }

        private void OpenRegister()
        {
            Register registerWindow = new Register();
            registerWindow.DataContext = new RegisterViewModel();
            registerWindow.Owner = WindowOwner;
            registerWindow.ShowDialog();
        }

        private void ManualCheckUpdate()
        {
            UpdateViewModel updateViewModel = new UpdateViewModel();
            updateViewModel.updateFrm = new UpdateFrm();
            updateViewModel.updateFrm.DataContext = updateViewModel;
            updateViewModel.updateFrm.Owner = WindowOwner;
            // Show doesn't block, so the window is already open when ManualUpdateInfo runs.
            updateViewModel.updateFrm.Show();
            updateViewModel.ManualUpdateInfo();
        }
    }
}
