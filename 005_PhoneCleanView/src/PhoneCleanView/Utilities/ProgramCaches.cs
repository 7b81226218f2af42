/*
 * Holds process-wide UI state in one lazily created instance. It keeps references to the main
 * window and its view model, the large-video detail control and two check boxes, plus flags for
 * processing, restoring, backup, cleaning, loading and service states that other classes set and
 * read. The helper methods act through the stored MainWindowVM, so it must be assigned before they
 * are used; DisableMainNavBtn and CheckBackNotConnect check it for null first.
 * UpdateWifiCleanEnableStatus writes a per-device Wi-Fi setting to an INI file.
 */
using PhoneCleanView.View.Control.Details;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Control;
using System;
using System.Windows;
using System.Windows.Controls;
using ToolsHelperView = PhoneCleanView.Utilities.ToolsHelperView;

namespace PhoneCleanView.Utilities
{
    public class ProgramCaches
    {
        /// <summary>
        /// Single shared instance, created on the first CreateInstence call.
        /// </summary>
        private static ProgramCaches _instence = null;
        private MainWindowViewModel _mainWindowVM;
        private MainWindow _mainWindowObject;
        private LargeVideoDetailControl _largeVideoInstence;
        private bool _isProcess = false;
        private bool _isRestoring = false;
        private bool _isRestoreView = false;
        private bool _isBackup = false;
        private bool _isCleanComplete = false;
        private bool _isCheckup = false;
        private bool _noiTunesDrivers = false;
        private bool _isLoadedError = false;
        private string _loadedMsg = "";
        private bool _isAnimationing = false;
        private string _startupPath = "";
        private bool _isServiceError = false;
        private bool _daemonStartupFailed = false;
        private bool _daemonLose = false;

        public System.Windows.Controls.CheckBox userCacheCheckBox;
        public System.Windows.Controls.CheckBox largeVideoCheckBox;

        /// <summary>
        /// Returns the shared instance, creating it on the first call; every later call returns the
        /// same object, so all flags below are global for the process.
        /// </summary>
        public static ProgramCaches CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new ProgramCaches();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        public MainWindowViewModel MainWindowVM
        {
            get { return _mainWindowVM; }
            set { _mainWindowVM = value; }
        }


        public MainWindow MainWindowObject
        {
            get { return _mainWindowObject; }
            set { _mainWindowObject = value; }
        }

        public LargeVideoDetailControl LargeVideoInstence
        {
            get { return _largeVideoInstence; }
            set { _largeVideoInstence = value; }
        }

        public bool IsProcess
        {
            get { return _isProcess; }
            set { _isProcess = value; }
        }

        public bool IsRestoring
        {
            get { return _isRestoring; }
            set { _isRestoring = value; }
        }

        public bool IsRestoreView
        {
            get { return _isRestoreView; }
            set { _isRestoreView = value; }
        }

        public bool IsBackup
        {
            get { return _isBackup; }
            set { _isBackup = value; }
        }

        public bool IsCleanComplete
        {
            get { return _isCleanComplete; }
            set { _isCleanComplete = value; }
        }

        public bool IsCheckup
        {
            get { return _isCheckup; }
            set { _isCheckup = value; }
        }

        public bool NoiTunesDrivers
        {
            get { return _noiTunesDrivers; }
            set { _noiTunesDrivers = value; }
        }

        public bool IsLoadedError
        {
            get { return _isLoadedError; }
            set { _isLoadedError = value; }
        }

        public string LoadedMsg
        {
            get { return _loadedMsg; }
            set { _loadedMsg = value; }
        }

        public bool IsAnimationing
        {
            get { return _isAnimationing; }
            set { _isAnimationing = value; }
        }

        public string StartupPath
        {
            get { return _startupPath; }
            set { _startupPath = value; }
        }

        public bool IsServiceError
        {
            get { return _isServiceError; }
            set { _isServiceError = value; }
        }
        public bool DaemonStartupFailed
        {
            get { return _daemonStartupFailed; }
            set { _daemonStartupFailed = value; }
        }
        public bool DaemonLose
        {
            get { return _daemonLose; }
            set { _daemonLose = value; }
        }

        /// <summary>
        /// True only when the whole view model chain exists and the main control reports
        /// ViewStatus.NotConnect; any missing link gives false.
        /// </summary>
        public bool CheckBackNotConnect()
        {
            if (MainWindowVM != null && MainWindowVM.MainControlVM != null && MainWindowVM.MainControlVM.VcStatus == ViewStatus.NotConnect)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Enables or disables the navigation button for scanEnum on the main window. The change
        /// runs through Dispatcher.Invoke, so callers on worker threads block until the UI thread
        /// has applied it.
        /// </summary>
        public void DisableMainNavBtn(ScanEnum scanEnum, bool IsNavBtnEnabled)
        {
            if (MainWindowVM == null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("change device: mainwindow viewmodel lost.");
                return;
            }

            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke((System.Action)(() =>
            {
                if (MainWindowVM.MainWindowInstence != null)
                {
                    MainWindowVM.MainWindowInstence.ChangeNavBtnIsEnabled(scanEnum, IsNavBtnEnabled);
                }
            }));
        }

        public void JumpToDeviceSettingView(CleanTypeEnum TagName)
        {
            JumpSettingView(TagName);
        }

        public void JumpToDeviceSettingView()
        {
            JumpSettingView(CleanTypeEnum.Usage);
        }

        /// <summary>
        /// Navigates to the device view for the current device after the user confirms leaving the
        /// current view with the IMB_Main_Window_Device text. Only return codes 0 and 1 from
        /// ConfirmNavBtn proceed; other results leave the view as it is.
        /// </summary>
        private void JumpSettingView(CleanTypeEnum TagName)
        {
            if (MainWindowVM.CheckDeviceConnectToView())
            {
                string configContent = LangResManager.GetResourceValue("IMB_Main_Window_Device");
                int iresult = MainWindowVM.ConfirmNavBtn(configContent);
                if (iresult == 0 || iresult == 1)
                {
                    // The current device is read before DiscardViewData runs, so the identity used
                    // below is the one shown before the discard.
                    DeviceDataViewModel oldDeviceVM = MainWindowVM.MenuTabControlVM.CurrDeviceData;
                    MainWindowVM.DiscardViewData();
                    // No navigation happens for Wi-Fi devices or when no device was selected.
                    if (oldDeviceVM != null && !oldDeviceVM.IsWifi)
                    {
                        // Usage is also what the parameterless overload passes, and it is routed
                        // to the call without a tag.
                        if (TagName != CleanTypeEnum.Usage)
                        {
                            MainWindowVM.ChangeTabToViewControl(ScanEnum.Device.ToString(), oldDeviceVM.DeviceIdentity, TagName);
                        }
                        else
                        {
                            MainWindowVM.ChangeTabToViewControl(ScanEnum.Device.ToString(), oldDeviceVM.DeviceIdentity);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes isWifiEnable=True or False into WifiConfig.ini in the device's settings folder,
        /// under a section named after the program. Nothing is written for an empty serial number
        /// or when the folder does not exist; the folder is not created here.
        /// </summary>
        public void UpdateWifiCleanEnableStatus(bool isWifiEnable, string serialnumber)
        {
            if (string.IsNullOrEmpty(serialnumber))
                return;

            string path = ToolsHelperView.GetSettingConfigPath(serialnumber);
            if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path))
            {
                string wifiCfgPath = System.IO.Path.Combine(path, "WifiConfig.ini");
                ToolsHelper.Tool.Win32API.WritePrivateProfileString(ToolsHelper.RegisterInfo.SoftwareInfo.ProgramAppName, "isWifiEnable", isWifiEnable.ToString(), wifiCfgPath);
            }
        }
    }
}
