/*
 * Runs a device restore through a MobileBackupService made from the phone, and passes its
 * progress, errors and completion on as this class's own events. StartRestoreDevice first checks
 * the connection. It then raises a notice and a Restore step, attaches the service handlers and
 * starts MobileBackup2 in restore mode. On completion the handlers are detached, main navigation
 * is re-enabled when the shared ProgramCaches IsRestoring flag is false, the parent
 * RestoreViewModel switches to its wait view and the device is restarted. The error handlers clear
 * IsRestoring and show a dialog picked by MatchErrorCode from the error code; they forward the
 * error only when that dialog returns true.
 */
using System;
using IPhoneConnector;
using ImobiePodLib.Parsers.Backup;
using PhoneCleanView.Utilities;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Restore
{
    /// <summary>
    /// Created and owned by RestoreViewModel, which subscribes to all four events below; _restoreVM
    /// points back to that owner.
    /// </summary>
    public class RestoreProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// The parent view model: its BackupFolder chooses the restore source, and its
        /// RestoreWaitConnection is called once the restore completes.
        /// </summary>
        private RestoreViewModel _restoreVM;

        private IPhone _iPhone;
        /// <summary>
        /// Made lazily on the first StartRestoreDevice and kept for retries, which is why handlers
        /// must be detached before they are attached again.
        /// </summary>
        private MobileBackupService backupService;
        /// <summary>
        /// When set, CleanRestoreEvent detaches the three DeviceBackUp handlers from it together
        /// with the service handlers.
        /// </summary>
        DeviceBackUp deviceBackupTool;

        public Border AnimationBorder;

        private int _cleanCount;
        public int CleanCount
        {
            get { return _cleanCount; }
            set
            {
                _cleanCount = value;
                this.OnPropertyChanged("CleanCount");
            }
        }

        private long _cleanSize;
        public long CleanSize
        {
            get { return _cleanSize; }
            set
            {
                _cleanSize = value;
                this.OnPropertyChanged("CleanSize");
            }
        }

        /// <summary>
        /// Filled from iphone.DeviceId in the constructor; it stays empty when the phone passed in
        /// is null.
        /// </summary>
        private string _deviceUUID = "";
        public string DeviceUUID
        {
            get { return _deviceUUID; }
            set { _deviceUUID = value; }
        }

        private string _backupProgressVal = "0";
        public string BackupProgressVal
        {
            get
            {
                return _backupProgressVal;
            }
            set
            {
                _backupProgressVal = value;
                this.OnPropertyChanged("BackupProgressVal");
            }
        }
        public double ProgramWidth;
        public double MiniProgressWidth;

        /// <summary>
        /// Written by backupService_ProgressErrorMessageEvent, including the local codes -86 and
        /// -80 that StartRestoreDevice reports itself.
        /// </summary>
        private int _errorCode;
        public int ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        private string _errorMsgID = "";
        public string ErrorMsgID
        {
            get { return _errorMsgID; }
            set { _errorMsgID = value; }
        }

        private bool _isOnceAgainRestore = false;

        public delegate void MessageHandler(string message);
        public delegate void ProgressErrorMessageHandler(int errcode, string errDescription);
        public delegate void ProgressValueHandler(double value);
        public delegate void RestoreStepHandler(RestoreStepEnum step);

        public event ProgressValueHandler ProgressValueEvent;
        public event MessageHandler NoticeMessageEvent;
        public event RestoreStepHandler RestoreStepEvent;
        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;
        /// <summary>
        /// Holds the latest progress value received from the backup service.
        /// </summary>
        double value = 0;

        /// <summary>
        /// A null phone only leaves DeviceUUID empty; the phone is still stored and later handed to
        /// the connection check.
        /// </summary>
        public RestoreProgressViewModel(IPhone iphone, RestoreViewModel restoreVM)
        {
            _iPhone = iphone;
            _restoreVM = restoreVM;
            if (iphone != null)
            {
                DeviceUUID = iphone.DeviceId;
            }
        }

        /// <summary>
        /// 还原设备
        /// </summary>
        public void StartRestoreDevice()
        {
            // The outer catch covers the connection check and logging; when the device is not
            // connected only the log line is written and no event is raised.
            try
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Verify Device Connection");
                bool isConnection = ToolsHelperView.AgainCheckDeviceConnection(_iPhone);
                ToolsHelper.SysLog.LogMessager.WriteInfo("Progress Verify Result:" + isConnection.ToString());
                if (isConnection)
                {
                    try
                    {
                        if (NoticeMessageEvent != null)
                        {
                            // The notice text is a localized format string filled with the device
                            // class.
                            NoticeMessageEvent.Invoke(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Restore_Prompt"),
                                                                    _iPhone.DeviceBaseInfo.DeviceClass));
                        }
                        if (RestoreStepEvent != null)
                        {
                            RestoreStepEvent.Invoke(RestoreStepEnum.Restore);
                        }

                        // The service is created only once; retries reuse the same instance.
                        if (backupService == null && _iPhone != null)
                        {
                            backupService = _iPhone.CreateMobileBackup();
                        }
                        // Handlers are attached on every call; any set left from an earlier run on
                        // the same service is removed first, so each handler is attached once.
                        CleanRestoreEvent();
                        backupService.ProgressValueEvent += new MobileBackupService.ProgressValueHandler(backupService_ProgressValueEvent);
                        backupService.ProgressErrorMessageEvent += new MobileBackupService.ProgressErrorMessageHandler(backupService_ProgressErrorMessageEvent);
                        backupService.RestoreCompleteEvent += new MobileBackupService.RestoreCompeleteHandler(backupService_BackUpCompleteEvent);
                        // When the service is not ready, the error path runs with code -86. That
                        // code matches no case in MatchErrorCode, so the user sees the
                        // unknown-error dialog, and IsRestoring is cleared.
                        if (backupService.ServiceReadyStatus)
                        {
                            string backupfolder = ToolsHelperView.GetBackupPath();
                            // Falls back to the iTunes backup path when the configured path is
                            // empty or names a directory that does not exist.
                            if (string.IsNullOrEmpty(backupfolder) || !System.IO.Directory.Exists(backupfolder))
                            {
                                backupfolder = ToolsHelperView.GetiTunesBackupPath();
                            }
                            // A non-empty BackupFolder on the parent is passed as the third
                            // argument; otherwise null is passed.
                            if (_restoreVM != null && !string.IsNullOrEmpty(_restoreVM.BackupFolder))
                            {
                                backupService.MobileBackup2(ExcuteEnum.EXCUTE_RESTORE, backupfolder, _restoreVM.BackupFolder, true);
                            }
                            else
                            {
                                backupService.MobileBackup2(ExcuteEnum.EXCUTE_RESTORE, backupfolder, null, true);
                            }
                        }
                        else
                        {
                            backupService_ProgressErrorMessageEvent(-86, "UnknowError");
                        }
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Execute EXCUTE_RESTORE Method()");
                    }
                    catch (Exception ex)
                    {
                        // Any exception from creating the service, attaching handlers or starting
                        // MobileBackup2 is reported as code -80, so it follows the same dialog and
                        // forwarding rules as service errors.
                        backupService_ProgressErrorMessageEvent(-80, "UnknowError");
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("Restore Error：StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Fatal);
                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(
                    string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Fatal);
            }
        }
        /// <summary>
        /// Removing a C# event handler that is not attached has no effect. That is why this runs
        /// before every attach and after completion or error without checking what is attached.
        /// </summary>
        private void CleanRestoreEvent()
        {
            if (backupService != null)
            {
                backupService.ProgressValueEvent -= new MobileBackupService.ProgressValueHandler(backupService_ProgressValueEvent);
                backupService.ProgressErrorMessageEvent -= new MobileBackupService.ProgressErrorMessageHandler(backupService_ProgressErrorMessageEvent);
                backupService.RestoreCompleteEvent -= new MobileBackupService.RestoreCompeleteHandler(backupService_BackUpCompleteEvent);
            }
            if (deviceBackupTool != null)
            {
                deviceBackupTool.ProgressValueEvent -= new DeviceBackUp.ProgressValueHandler(sourceDeviceBackupTool_ProgressValueEvent);
                deviceBackupTool.ProgressErrorEvent -= new DeviceBackUp.ProgressErrorHandler(sourceDeviceBackupTool_ProgressErrorEvent);
                deviceBackupTool.ProgressCompleteEvent -= new DeviceBackUp.ProgressCompleteHandler(sourceDeviceBackupTool_ProgressCompleteEvent);
            }
        }

        /// <summary>
        /// A retry just runs StartRestoreDevice again on the same service instance.
        /// </summary>
        public void OnceAgainRestoreDevice()
        {
            StartRestoreDevice();
        }
        /// <summary>
        /// 备份完成并触发完成事件
        /// </summary>
        /// <param name="complete"></param>
        /// <returns></returns>
        void backupService_BackUpCompleteEvent(bool complete)
        {
            // A false completion is ignored: the handlers stay attached and the view does not
            // change.
            if (complete)
            {
                // Detaching first stops later service events from reaching this view model once
                // the restore has finished.
                CleanRestoreEvent();
                ProgramCaches proCaches = ProgramCaches.CreateInstence();
                if (!proCaches.IsRestoring)
                {
                    //启用主导航按钮
                    proCaches.DisableMainNavBtn(proCaches.MainWindowVM.ScanEnumType, true);
                }

                //切换waitview
                _restoreVM.RestoreWaitConnection();
                ToolsHelper.SysLog.LogMessager.WriteInfo("----Manual Restart Device Start----");
                NoticeMessageEvent(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Restart_Prompt"),
                                                 _iPhone.DeviceBaseInfo.DeviceClass));
                RestoreStepEvent(RestoreStepEnum.Restart);
                // The restart request is sent only if InitRestartDeviceSpringBoard succeeds, and
                // the restart connection is closed afterwards.
                if (_iPhone.InitRestartDeviceSpringBoard(true))
                {
                    _iPhone.RestartUserDevice(true);
                    _iPhone.CloseRestartDeviceconnect();
                }
                ToolsHelper.SysLog.LogMessager.WriteInfo("----Manual Restart Device End----");
            }
        }

        /// <summary>
        /// 备份进度事件
        /// </summary>
        /// <param name="provalue"></param>
        void backupService_ProgressValueEvent(double provalue)
        {
            // Stores the value and forwards it unchanged to the subscriber.
            value = provalue;
            ProgressValueEvent(provalue);
        }
        void backupService_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            ErrorCode = errcode;
            ErrorMsgID = errDescription;
            // Clearing the shared flag before the dialog means the rest of the program sees the
            // restore as ended even if the user's answer stops the error from being forwarded.
            ProgramCaches.CreateInstence().IsRestoring = false;
            if (MatchErrorCode(errcode))
            {
                ProgressErrorMessageEvent(errcode, errDescription);
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Restore errorCode:{0},errorDescription:{1}", errcode.ToString(), errDescription));
        }

        /// <summary>
        /// 还原设备后点击重启设置
        /// </summary>
        public void RestartDeviceOrDataInfo()
        {
            // Uses the same restart sequence as the completion handler; the wait view is shown
            // even when the restart could not be initialised.
            if (_iPhone.InitRestartDeviceSpringBoard(true))
            {
                _iPhone.RestartUserDevice(true);
                _iPhone.CloseRestartDeviceconnect();
            }
            if (_restoreVM != null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Switch View To WaitConnection");
                _restoreVM.RestoreWaitConnection();
            }
        }

        #region DeviceBackUp Event
        /// <summary>
        /// Follows backupService_BackUpCompleteEvent step by step, but never asks the device to
        /// restart.
        /// </summary>
        void sourceDeviceBackupTool_ProgressCompleteEvent()
        {
            CleanRestoreEvent();

            ProgramCaches proCaches = ProgramCaches.CreateInstence();
            if (!proCaches.IsRestoring)
            {
                //启用主导航按钮
                proCaches.DisableMainNavBtn(proCaches.MainWindowVM.ScanEnumType, true);
            }

            //切换waitview
            _restoreVM.RestoreWaitConnection();
            ToolsHelper.SysLog.LogMessager.WriteInfo("----Manual Restart Device Start----");
            NoticeMessageEvent(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Restart_Prompt"),
                                             _iPhone.DeviceBaseInfo.DeviceClass));
            RestoreStepEvent(RestoreStepEnum.Restart);
            ToolsHelper.SysLog.LogMessager.WriteInfo("----Manual Restart Device End----");
        }
        /// <summary>
        /// 恢复备份文件进度事件
        /// </summary>
        /// <param name="provalue"></param>
        void sourceDeviceBackupTool_ProgressValueEvent(int provalue)
        {
            // The integer progress is widened to double to match this class's event signature.
            ProgressValueEvent(provalue);
        }
        void sourceDeviceBackupTool_ProgressErrorEvent(string messID, params object[] parms)
        {
            ProgramCaches.CreateInstence().IsRestoring = false;
            // The error code is read as text from the first extra argument and converted to int
            // for both the dialog and the forwarded event.
            string errocode = parms != null ? parms[0].ToString() : "";
            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("sourceDeviceBackupTool_ProgressErrorEvent method.Backup Device Data Eorror:{0},errocode:{1}", messID, errocode));
            bool isTrue = MatchErrorCode(Convert.ToInt32(errocode));
            // The dialog inside MatchErrorCode is shown before the handlers are detached; the
            // error is forwarded afterwards, only on a true result.
            CleanRestoreEvent();
            if (isTrue)
            {
                ProgressErrorMessageEvent(Convert.ToInt32(errocode), messID);
            }
        }
        #endregion

        /// <summary>
        /// 匹配还原
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public bool MatchErrorCode(int errorCode)
        {
            // Each code picks a message resource: -37 and 211 share one text, -10 has its own, -35
            // has its own, -36, -55 and -56 share one, and every other code gets the unknown-error
            // text. The result is whatever the confirm window returns.
            bool result = false;
            if (errorCode == -37 ||
                errorCode == 211)
            {
                result = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_37")),
                ButtonType.Ok, false);
            }
            else if (errorCode == -10)
            {
                // Only this branch passes errorCode to string.Format, so its resource text can
                // include the code; for example -10 fills a {0} placeholder.
                result = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_4"), errorCode),
                ButtonType.Ok, false);
            }
            else if (errorCode == -35)
            {
                result = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_2")),
                ButtonType.Ok, false);
            }
            else if (errorCode == -36 ||
                errorCode == -55 ||
                errorCode == -56)
            {
                result = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_36")),
                ButtonType.Ok, false);
            }
            else
            {
                result = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_unkonw")),
                ButtonType.Ok, false);
            }
            return result;
        }
    }
}
