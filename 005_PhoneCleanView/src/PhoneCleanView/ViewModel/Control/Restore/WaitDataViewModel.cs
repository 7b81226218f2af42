/*
 * Coordinates the waiting stage of a device restore. It settles which connected phone to use,
 * prepares photo folders and the restore prelude, then hands off to the restore view model on a
 * background thread. When the phone reconnects after restarting, a main-window event brings
 * control back here. The new device object is swapped into the related view models and the
 * progress view for the current ScanEnumType starts its detect animation. Backed-up photos are
 * then pushed back with AirSync, whose completion event ends the flow in RestoreComplete. The
 * reconnect path runs only if RegisterDeviceConnectionEvent was called before the restore restarts
 * the phone.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using IPhoneConnector;
using IPhoneConnector.SyncDevices;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities.PhotoTool;
using GoogleTracing;
namespace PhoneCleanView.ViewModel.Control.Restore
{
    /// <summary>
    /// View model for the wait screen; each constructor picks which transfer border shows,
    /// device-to-PC or PC-to-device.
    /// </summary>
    public class WaitDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Derived from the device UUID and serial number in the first constructor, or from the
        /// restore path and serial number in the second.
        /// </summary>
        string _destFolderPath = "";
        string _restorePath = "";
        /// <summary>
        /// Set to the device UUID by the first constructor and to the backup's parent directory by
        /// the second.
        /// </summary>
        string _restoreName = "";
        /// <summary>
        /// Device-side folders that RenameEasyLoseFile renames before a restore; it holds one entry
        /// here.
        /// </summary>
        string[] _photoFolderList = new string[] { "/PhotoData" };
        /// <summary>
        /// Holds the folder currently being processed by the rename loop.
        /// </summary>
        string _photoPath = "";

        /// <summary>
        /// The phone being worked on; ResetApplicaitonIpodObject replaces it on reconnect so later
        /// steps use the new connection.
        /// </summary>
        private IPhone _iphone;
        RestoreViewModel _restorevm;
        /// <summary>
        /// Fetched lazily from ProgramCaches by each method that needs it and kept for later calls.
        /// </summary>
        MainWindowViewModel _mainwindowvm;
        /// <summary>
        /// When true, the photo-folder rename step is skipped before the restore starts.
        /// </summary>
        bool _isEraseDevice;

        /// <summary>
        /// Both constructors pass it to InitWaitData while it still holds its default of false.
        /// </summary>
        bool _isAfterRestore;

        /// <summary>
        /// Kept as a field so the completion handler can unsubscribe from the same AirSync
        /// instance.
        /// </summary>
        AirSync _airSync;

        private Visibility _pcToDeviceBorder = Visibility.Collapsed;
        public Visibility PcToDeviceBorder
        {
            get { return _pcToDeviceBorder;}
            set
            {
                _pcToDeviceBorder = value;
                this.OnPropertyChanged("PcToDeviceBorder");
            }
        }
        private Visibility _deviceToPcBorder;
        public Visibility DeviceToPcBorder
        {
            get { return _deviceToPcBorder;}
            set
            {
                _deviceToPcBorder = value;
                this.OnPropertyChanged("DeviceToPcBorder");
            }
        }
        private String _messageTips = "";
        public string MessageTips
        {
            get { return _messageTips; }
            set
            {
                _messageTips = value;
                this.OnPropertyChanged("MessageTips");
            }
        }
        private String _fromDeviceImage = "";
        public string FromDeviceImage
        {
            get { return _fromDeviceImage; }
            set
            {
                _fromDeviceImage = value;
                this.OnPropertyChanged("FromDeviceImage");
            }
        }
        private String _mainTips = "";
        public string MainTips
        {
            get { return _mainTips; }
            set
            {
                _mainTips = value;
                this.OnPropertyChanged("MainTips");
            }
        }
        private Visibility _tipsVisible;
        public Visibility TipsVisible
        {
            get { return _tipsVisible; }
            set
            {
                _tipsVisible = value;
                this.OnPropertyChanged("TipsVisible");
            }
        }
        private Visibility _progressVisible = System.Windows.Visibility.Collapsed;
        public Visibility ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                this.OnPropertyChanged("ProgressVisible");
            }
        }

        /// <summary>
        /// Device-to-PC constructor. If the given phone fails the connection recheck, the main
        /// window's current device replaces it when one is cached; otherwise the original object is
        /// kept. When the resulting phone is null, nothing beyond the border visibility is set.
        /// </summary>
        public WaitDataViewModel(IPhone iphone, RestoreViewModel restorevm,WaitState waitState, bool isEraseDevice=false)
        {
            _isEraseDevice = isEraseDevice;

                DeviceToPcBorder = Visibility.Visible;
                PcToDeviceBorder = Visibility.Collapsed;

                //check device connection.
                if (!ToolsHelperView.AgainCheckDeviceConnection(iphone))
                {
                    if (_mainwindowvm == null)
                    {
                        _mainwindowvm = ProgramCaches.CreateInstence().MainWindowVM;
                    }
                    if (_mainwindowvm != null && _mainwindowvm.MenuTabControlVM!=null && _mainwindowvm.MenuTabControlVM.CurrDeviceData!=null)
                    {
                        iphone = _mainwindowvm.MenuTabControlVM.CurrDeviceData._iphone;
                    }
                }
                if (iphone != null)
                {
                    // InitWaitData already stores the phone in _iphone, so the assignment below
                    // only repeats it; _iphone is set even when DeviceBaseInfo is null.
                    InitWaitData(iphone, restorevm, _isAfterRestore);

                    var serialNumber = iphone.SerialNumber;
                    if (iphone.DeviceBaseInfo != null)
                    {
                        var uuid = iphone.DeviceBaseInfo.DeviceUuid;
                        _restoreName = uuid;
                        // The loss-files folder is keyed by both the UUID and the serial number.
                        _destFolderPath = ToolsHelperView.GetLoseFilesPath(uuid, serialNumber);
                        _iphone = iphone;

                    }
                }
        }
        /// <summary>
        /// PC-to-device constructor for restoring from the backup at restorePath. InitWaitData runs
        /// before the null check, so a null phone is still stored while the path fields stay empty.
        /// </summary>
        public WaitDataViewModel(IPhone iphone, RestoreViewModel restorevm, string restorePath)
        {
            _restorePath = restorePath;

            DeviceToPcBorder = Visibility.Collapsed;
            PcToDeviceBorder = Visibility.Visible;

            InitWaitData(iphone, restorevm, _isAfterRestore);
            if (iphone != null)
            {
                var serialNumber = iphone.SerialNumber;
                _iphone = iphone;
                // Finds the last loss-files folder from the iTunes-style backup path and the
                // device serial number.
                _destFolderPath = ToolsHelperView.AccordingiTunesPathGetLastLoseFile(restorePath, serialNumber);
                try
                {
                    // GetDirectoryName returns the full parent path, not a bare name:
                    // "D:\Backups\abc\Info.plist" gives "D:\Backups\abc". If it throws, the name
                    // falls back to empty and the error is logged.
                    _restoreName = System.IO.Path.GetDirectoryName(restorePath);
                }
                catch (Exception ex)
                {
                    _restoreName = "";
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
        }

        /// <summary>
        /// Stores the state both constructors share; it must run before any method that reads
        /// _restorevm or _iphone.
        /// </summary>
        private void InitWaitData(IPhone iphone, RestoreViewModel restorevm, bool IsAfterRestore)
        {
            _isAfterRestore = IsAfterRestore;

            _restorevm = restorevm;

            _iphone = iphone;
        }
        /// <summary>
        /// Starts the restore on a new thread named RestoreThread_1 and returns at once. The thread
        /// rechecks that the main window's current device is still connected. If so, it handles
        /// photos, runs the rename and the restore prelude, then calls StartRestoreDevice. If not,
        /// it closes the flow through RestoreComplete and returns to the home view.
        /// </summary>
        public void RenameEasyLoseFilesForDevice()
        {
            new Thread(() =>
            {
                var bExist = false;
                if (_mainwindowvm == null)
                {
                    ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
                    _mainwindowvm = windowVMCaches.MainWindowVM;
                }
                // The check uses the main window's current device rather than _iphone, so it
                // reflects whichever phone is connected now.
                bExist = _mainwindowvm != null && _mainwindowvm.MenuTabControlVM != null && _mainwindowvm.MenuTabControlVM.CurrDeviceData != null
                    && ToolsHelperView.AgainCheckDeviceConnection(_mainwindowvm.MenuTabControlVM.CurrDeviceData._iphone);
                LogMessager.WriteInfo("WaitData Check Device Connection Result:" + bExist);
                if (bExist)
                {
                    LogMessager.WriteInfo("--------------------Excute Restore----------------------------- !");
                    ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();

                    // Device photos are handled first; ExcuteRestorePhotos runs only when
                    // VerifyPhotoExist reports that photos exist.
                    PhotoLibraryHelper photosHIp = new PhotoLibraryHelper(_mainwindowvm.MenuTabControlVM.CurrDeviceData._iphone);
                    if (photosHIp.VerifyPhotoExist())
                    {
                        LogMessager.WriteInfo("ExcuteRenameMethod before restore.");
                        photosHIp.ExcuteRestorePhotos();
                    }
                    
                    bool isrenameed = false;
                    // An erase-device run skips the folder rename.
                    if (!_isEraseDevice)
                    { 
                        isrenameed = RenameEasyLoseFile();
                    }
                    // The prelude's result overwrites the rename result, so whether the restore
                    // starts depends only on ExecuteDispose.
                    isrenameed = RestorePrelude.CreateInstence().ExecuteDispose();
                    if (isrenameed)
                    {
                        if (_restorevm != null & isrenameed)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("--------------------Excute Restore----------------------------- !");
                            // Starts the actual restore; the reconnect that follows is handled by
                            // mainwindowvm_NoticeDeviceConnectionEvent once
                            // RegisterDeviceConnectionEvent has subscribed it.
                            _restorevm.StartRestoreDevice();
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("RenameEasyLoseFile failed!");
                    }
                }
                else
                {
                    // Device not detected: the UI is closed out and sent home from this background
                    // thread, with RestoreComplete's dispatcher calls moving the control updates
                    // to the UI thread.
                    ProgramCaches windowCaches = ProgramCaches.CreateInstence();
                    if (_mainwindowvm == null)
                    {
                        _mainwindowvm = windowCaches.MainWindowVM;
                    }
                    if (_mainwindowvm != null)
                    {
                        // RestoreComplete clears IsProcess only when it finds its target view, so
                        // setting it false right after covers the cases where no branch did.
                        RestoreComplete();
                        windowCaches.IsProcess = false;
                        _mainwindowvm.MainControlVM.StartOvertToHomeView();
                    }
                    LogMessager.WriteInfo("Didn't Detect your device");
                }
            }) { Name = "RestoreThread_1" }.Start();
        }

        /// <summary>
        /// Renames each listed device folder that exists to its name with "_1" appended. A failure
        /// is logged per folder and the loop moves on to the next. The returned value is true in
        /// every case.
        /// </summary>
        private bool RenameEasyLoseFile()
        {
            bool result = true;
            for (int i = 0; i < _photoFolderList.Length; i++)
            {
                try
                {
                    _photoPath = _photoFolderList[i];
                    if (_iphone.IsDirectory(_photoPath))
                    {
                        // Both arguments drop the leading slash:
                        // GetFileNameWithoutExtension("/PhotoData") is "PhotoData", so the device
                        // folder is renamed from "PhotoData" to "PhotoData_1".
                        _iphone.Rename(System.IO.Path.GetFileNameWithoutExtension(_photoPath), string.Format("{0}_1", Path.GetFileNameWithoutExtension(_photoPath)));
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Rename photo caches exception:" + ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Subscribes the reconnect handler to the main window's restore connection event. Each
        /// call adds another subscription, so calling it twice makes the handler run twice per
        /// event.
        /// </summary>
        public void RegisterDeviceConnectionEvent()
        {
            if (_mainwindowvm == null)
            {
                ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
                _mainwindowvm = windowVMCaches.MainWindowVM;
            }
            if (_mainwindowvm != null)
            {
                _mainwindowvm.NoticeRestoreConnectionEvent += new MainWindowViewModel.NoticeDeviceConnectionHandler(mainwindowvm_NoticeDeviceConnectionEvent);
            }
        }
        public void UnRegisterDeviceConnectionEvent()
        {
            if (_mainwindowvm == null)
            {
                ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
                _mainwindowvm = windowVMCaches.MainWindowVM;
            }
            if (_mainwindowvm != null)
            {
                // Removing a freshly built delegate works because delegates compare equal when
                // they wrap the same method on the same target.
                _mainwindowvm.NoticeRestoreConnectionEvent -= new MainWindowViewModel.NoticeDeviceConnectionHandler(mainwindowvm_NoticeDeviceConnectionEvent);
            }
        }
        /// <summary>
        /// Runs when a phone reconnects after the restore restart, and only a phone whose UUID
        /// matches the stored one goes on. For that phone, the device object is swapped in and the
        /// restore count is increased. The progress view for the current mode then shows the detect
        /// prompt, and the photo sync starts.
        /// </summary>
        void mainwindowvm_NoticeDeviceConnectionEvent(IPhone iphone)
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("after restore restarting, reconnect device.");
            // _iphone is still the pre-restart object here; the comparison reads its
            // DeviceBaseInfo, so it must be set.
            bool isSame = CompareSerialNumberForHashing(_iphone, iphone);
            ProgramCaches caches = ProgramCaches.CreateInstence();
            LogMessager.WriteInfo("Compare SerialNumber UUID Result:" + isSame);
            if (isSame)
                {
                    // The swap has to come before RestoreBackupPhotos, which builds AirSync from
                    // _iphone.
                    ResetApplicaitonIpodObject(iphone);
                    RestorePrelude.CreateInstence().CumulationRestoreCount();
                    MainWindowViewModel mainwindowVM = caches.MainWindowVM;
                    if (mainwindowVM == null)
                    {
                        LogMessager.WriteInfo("MainWindow viewmodel object lost.");
                        return;
                    }

                    MainControlViewModel mainCtrviewmodel = mainwindowVM.MainControlVM;
                    // Each branch finds the view that shows restore progress for the current mode
                    // and starts its detect animation with a prompt formatted with the device
                    // class.
                    if (mainwindowVM.ScanEnumType == ScanEnum.Restore)
                    {
                        if (mainCtrviewmodel.ToolboxRestoreVM != null)
                        {
                            if (mainCtrviewmodel.ToolboxRestoreVM is RestoreDataViewModel)
                            {
                                RestoreDataViewModel rdvm = mainCtrviewmodel.ToolboxRestoreVM as RestoreDataViewModel;
                                if (rdvm != null)
                                {
                                    // Dispatcher.Invoke blocks until the block has run on the UI
                                    // thread, where the control's DataContext is read.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        RestoreBackupControl rbctrl = rdvm.ControlViewModel as RestoreBackupControl;
                                        // Kept in restoreBackup so the AirSync completion handler
                                        // can move its progress to 100.
                                        restoreBackup = rbctrl.DataContext as RestoreBackupViewModel;
                                        restoreBackup.RestoreTips = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Prompt_1"), _iphone.DeviceBaseInfo.DeviceClass);
                                        restoreBackup.StartDetectAnimation();
                                    }));
                                }
                            }
                        }
                    }
                    else if (mainwindowVM.ScanEnumType == ScanEnum.WipeDevice)
                    {
                        if (mainCtrviewmodel.WipeCleanVM != null)
                        {
                            if (mainCtrviewmodel.WipeCleanVM != null)
                            {
                                WipeCleanViewModel wpvm = mainCtrviewmodel.WipeCleanVM;
                                if (wpvm != null)
                                {
                                    if (Application.Current == null)
                                    {
                                        return;
                                    }
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        if (wpvm.WipeCleanProcess != null)
                                        {
                                            WipeCleanProgressControl wpctrl = wpvm.WipeCleanProcess;
                                            if (wpctrl != null)
                                            {
                                                // Stored in _wipeCleanVM; RestoreComplete later
                                                // reads the same control again and reassigns it.
                                                _wipeCleanVM = wpctrl.DataContext as WipeCleanProgressViewModel;
                                                if (_wipeCleanVM != null)
                                                {
                                                    if (_wipeCleanVM.EraseRestoreControl != null)
                                                    {
                                                        RestoreAnimationControl racontrol = _wipeCleanVM.EraseRestoreControl;
                                                        if (racontrol != null)
                                                        {
                                                            if (racontrol.DataContext is RestoreAnimationControlViewModel)
                                                            {
                                                                RestoreAnimationControlViewModel racvm = racontrol.DataContext as RestoreAnimationControlViewModel;
                                                                if (racvm != null)
                                                                {
                                                                    if (_iphone != null)
                                                                    {
                                                                        // The prompt is set only when _iphone is present,
                                                                        // while the animation starts either way.
                                                                        racvm.RestoreTips = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Prompt_1"), _iphone.DeviceBaseInfo.DeviceClass);
                                                                    }
                                                                    racvm.StartDetectAnimation();
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Application.Current == null)
                        {
                            return;
                        }
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (mainCtrviewmodel.ScanCompleteControl != null)
                            {
                                ScanCompleteViewModel scanctrl = mainCtrviewmodel.ScanCompleteControl.DataContext as ScanCompleteViewModel;
                                if (scanctrl.RestoreBackupVM != null)
                                {
                                    // The scan-complete path also fills restoreBackup for the
                                    // later progress update.
                                    restoreBackup = scanctrl.RestoreBackupVM as RestoreBackupViewModel;
                                    restoreBackup.RestoreTips = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Prompt_1"), _iphone.DeviceBaseInfo.DeviceClass);
                                    restoreBackup.StartDetectAnimation();
                                }
                            }
                        }));
                    }

                    // Reached for every mode once the UUIDs match, unless one of the early returns
                    // above was taken.
                    RestoreBackupPhotos();
                }
        }

        /// <summary>
        /// Ends the flow by clearing IsRestoring, calling DisableMainNavBtn for the current mode,
        /// then closing out that mode's progress view. Restore mode brings back the data view,
        /// switches the main window to its main control, clears IsProcess and sends an analytics
        /// event. Wipe mode calls WipeCleanComplete. Other modes hand the restore view model's
        /// clean size, count and item list to the scan-complete view.
        /// </summary>
        private void RestoreComplete()
        {
            ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
            // The phone is back with the restored data: scans and the device views take it again.
            windowVMCaches.IsRestoring = false;
            MainWindowViewModel mainwindowVM = windowVMCaches.MainWindowVM;
            MainControlViewModel mainCtrviewmodel = mainwindowVM.MainControlVM;
            windowVMCaches.DisableMainNavBtn(windowVMCaches.MainWindowVM.ScanEnumType, true);
            if (mainwindowVM.ScanEnumType == ScanEnum.Restore)
            {
                if (mainCtrviewmodel.ToolboxRestoreVM != null)
                {
                    if (mainCtrviewmodel.ToolboxRestoreVM is RestoreDataViewModel)
                    {
                        RestoreDataViewModel rdvm = mainCtrviewmodel.ToolboxRestoreVM as RestoreDataViewModel;
                        if (rdvm != null)
                        {
                            rdvm.RestoreDataVisual = System.Windows.Visibility.Visible;
                            rdvm.RestoreProressVisual = System.Windows.Visibility.Collapsed;
                            var app = Application.Current;
                            // Clearing ControlViewModel goes through the dispatcher, unlike the
                            // two visibility assignments above.
                            Application.Current.Dispatcher.Invoke(
                                  new Action(() =>
                                  {
                                      rdvm.ControlViewModel = null;
                                  })
                                  );
                        }
                    }
                    // IsProcess and the analytics event below depend only on ToolboxRestoreVM
                    // being non-null, not on it being a RestoreDataViewModel.
                    mainwindowVM.ControlViewModel = mainwindowVM.MainControlVM;
                    windowVMCaches.IsProcess = false;
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.RestoreBackup, "Restore Restore Finish", "0");
                }
            }
            else if (mainwindowVM.ScanEnumType == ScanEnum.WipeDevice)
            {
                if (mainCtrviewmodel.WipeCleanVM != null)
                {
                    WipeCleanViewModel wpvm = mainCtrviewmodel.WipeCleanVM;
                    if (wpvm != null)
                    {
                        if (Application.Current == null)
                        {
                            return;
                        }
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            WipeCleanProgressControl wpctrl = wpvm.WipeCleanProcess;
                            if (wpctrl != null)
                            {
                                _wipeCleanVM = wpctrl.DataContext as WipeCleanProgressViewModel;
                                if (_wipeCleanVM != null)
                                {
                                    if (_wipeCleanVM.EraseRestoreControl != null)
                                    {
                                        RestoreAnimationControl racontrol = _wipeCleanVM.EraseRestoreControl;
                                        if (racontrol != null)
                                        {
                                            if (racontrol.DataContext is RestoreAnimationControlViewModel)
                                            {
                                                RestoreAnimationControlViewModel racvm = racontrol.DataContext as RestoreAnimationControlViewModel;
                                                if (racvm != null)
                                                {
                                                    // IsProcess is cleared only after WipeCleanComplete
                                                    // runs on the animation view model.
                                                    racvm.WipeCleanComplete();
                                                    windowVMCaches.IsProcess = false;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }));
                        // Wipe mode returns once the dispatched block has finished.
                        return;
                    }
                }
            }
            else
            {
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (mainCtrviewmodel.ScanCompleteControl != null)
                    {
                        ScanCompleteViewModel scctrl = mainCtrviewmodel.ScanCompleteControl.DataContext as ScanCompleteViewModel;
                        if (scctrl != null && _restorevm != null)
                        {
                            // Reports the totals the RestoreViewModel collected during the clean.
                            scctrl.CleanCompleteMethod(_restorevm.CleanSize, _restorevm.CleanCount, _restorevm.ScanItemsList);
                        }
                        windowVMCaches.IsProcess = false;
                    }
                }));
            }
        }
        /// <summary>
        /// Compares the two devices by DeviceUuid; the serial number is not read. A null connIphone
        /// is compared as an empty string, while a null iphone cannot be handled. The same UUID
        /// before and after a restart returns true.
        /// </summary>
        public static bool CompareSerialNumberForHashing(IPhone iphone, IPhone connIphone)
        {
            string uuid = iphone.DeviceBaseInfo.DeviceUuid;
            string compareUUid = connIphone != null ? connIphone.DeviceBaseInfo.DeviceUuid : "";
            if (uuid == compareUUid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set by the reconnect handler in the restore and scan-complete paths; it stays unset in
        /// wipe mode, which the completion handler checks for.
        /// </summary>
        RestoreBackupViewModel restoreBackup;
        private WipeCleanProgressViewModel _wipeCleanVM;
        /// <summary>
        /// 还原备份照片
        /// </summary>
        private void RestoreBackupPhotos()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Start airsyc photo.");
            _airSync = new AirSync(_iphone, SyncCtrType.Restore);
            _airSync.FileProgressCompleteEvent += new AirSync.FileProgressCompleteHandle(OnAirSync_FileProgressCompleteEvent);
            _airSync.StartAirSync();
        }
        /// <summary>
        /// Runs when AirSync reports completion; messID and parms are not read. Progress is set to
        /// 100 when a restore view is known. The handler detaches from this AirSync, then
        /// RestoreComplete closes the flow.
        /// </summary>
        private void OnAirSync_FileProgressCompleteEvent(string messID, params object[] parms)
        {
            if (restoreBackup != null)
            {
                restoreBackup.MovingProgress(100);
            }
            _airSync.FileProgressCompleteEvent -= new AirSync.FileProgressCompleteHandle(OnAirSync_FileProgressCompleteEvent);

            ToolsHelper.SysLog.LogMessager.WriteInfo("SyncPhoto Complete!");
            RestoreComplete();
        }

        /// <summary>
        /// Points each view model that holds the device at the reconnected phone: this one, the
        /// toolbox RestoreDataViewModel, the RestoreViewModel and a WipeCleanViewModel found in
        /// ToolboxRestoreVM. Without _restorevm only _iphone is updated and the gap is logged.
        /// </summary>
        void ResetApplicaitonIpodObject(IPhone iphone)
        {
            //重置重新生成函数对应的参数值
            _iphone = iphone;

            if (_restorevm != null)
            {
                MainControlViewModel mainviewmodel = ProgramCaches.CreateInstence().MainWindowVM.MainControlVM;
                RestoreDataViewModel rstdata = mainviewmodel.ToolboxRestoreVM as RestoreDataViewModel;
                if (rstdata != null)
                {
                    rstdata._iPhone = iphone;
                }

                _restorevm._iPhone = iphone;//IPhone object

                WipeCleanViewModel wipevm = mainviewmodel.ToolboxRestoreVM as WipeCleanViewModel;
                if (wipevm != null)
                {
                    wipevm._deviceObject = iphone;
                }
            }
            else
            {
                LogMessager.WriteInfo("Unable to reset the ipod object");
            }
            
        }
    }
}
