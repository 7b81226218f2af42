/*
 * Copies files lost from a connected device back from a local backup folder, using the backup's
 * Manifest.mbdb index to find them. The constructor works out the backup folder first, and then
 * the manifest path and lost-file path built from it. StartRestoreLoseFiles reads the PD, RC and
 * DC codes in the error string to pick which categories to copy back. It then either restarts the
 * device or deletes the progress ini file. After a restart, the main window's reconnect notice
 * calls back here to swap in the new device, unsubscribe, delete the progress file and close the
 * window. One manifest parser is created on first use and shared by all copy methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window
{
    public class RestoreLoseViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced by the device passed to the reconnect handler, so any later call works on the
        /// reconnected device.
        /// </summary>
        private IPod _ipod;
        /// <summary>
        /// Filled on first call to GetManifestInstence; stays null while either path is empty.
        /// </summary>
        private ManifestDataManage _manifestManage;
        private MainWindowViewModel _mainwindowvm;
        /// <summary>
        /// When set, CleanRecordConfigFile closes this window after deleting the progress file;
        /// when null, nothing is closed.
        /// </summary>
        public RestoreLoseWindow RestoreLoseObject = null;
        public string TitleMsg
        {
            get { return _titleMsg; }
            set
            {
                _titleMsg = value;
                base.OnPropertyChanged("TitleMsg");
            }
        }
        public string RemarkMsg
        {
            get { return _remarkMsg; }
            set
            {
                _remarkMsg = value;
                base.OnPropertyChanged("RemarkMsg");
            }
        }
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                base.OnPropertyChanged("ErrorMsg");
            }
        }

        /// <summary>
        /// Checked only by substring for "PD", "RC" and "DC"; for example "PD,RC" sets the first
        /// two flags and leaves DC false.
        /// </summary>
        private string _errorValue = "";
        private string _backupPath = "";
        private string _mdbdPath = "";
        private string _restoreName = "";
        private string _loseFilePath = "";
        private string _titleMsg = "";
        private string _remarkMsg = "";
        private string _errorMsg = "";
        /// <summary>
        /// The three Get calls must run in this order, because the manifest and lost-file paths are
        /// built only when _backupPath is not empty.
        /// </summary>
        public RestoreLoseViewModel(IPod ipod, string restoreName, string errorValue)
        {
            _ipod = ipod;
            _restoreName = restoreName;
            _errorValue = errorValue;
            GetBackupFolderPath();
            GetManifestFilePath();
            GetDelFileBackupPath();
            TitleMsg = LanguageResManager.GetResourceValue("text_id_88_1");
            RemarkMsg = LanguageResManager.GetResourceValue("text_id_87");
        }
        /// <summary>
        /// Appends the restore name only when the returned path does not already contain it as a
        /// substring; for example "C:\Backup" with "abc" becomes "C:\Backup\abc". An empty result
        /// leaves every derived path empty.
        /// </summary>
        private void GetBackupFolderPath()
        {
            _backupPath = HelperClass.CreateInfoPlistOutPutPath(_restoreName);
            if (string.IsNullOrEmpty(_backupPath)) { return; }
            if (!_backupPath.Contains(_restoreName))
            {
                _backupPath = System.IO.Path.Combine(_backupPath, _restoreName);
            }
            
        }
        private void GetManifestFilePath()
        {
            if (!string.IsNullOrEmpty(_backupPath))
            {
                _mdbdPath = System.IO.Path.Combine(_backupPath, "Manifest.mbdb");
            }
        }
        /// <summary>
        /// The serial number and backup folder locate the lost-file path that RestorePhotoData
        /// later reads; with no backup folder the path stays empty and only a log line is written.
        /// </summary>
        private void GetDelFileBackupPath()
        {
            if (!string.IsNullOrEmpty(_backupPath))
            {
                string deviceSerialNumber = _ipod.DeviceInfo.SerialNumber;
                _loseFilePath = ToolsHelpeView.AccordingiTunesPathGetLastLoseFile(_backupPath, deviceSerialNumber);
                
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Backup Path Is Null."));
            }
        }
        /// <summary>
        /// Trace of the branches: DC copies recordings (if RC), photos (if PD) and DCIM, then
        /// restarts. PD without DC copies recordings (if RC) and starts an asynchronous photo sync
        /// whose completion decides the rest. With neither PD nor DC, recordings are copied if RC
        /// and the progress file is deleted. An empty error string only logs.
        /// </summary>
        public void StartRestoreLoseFiles()
        {
            if (!string.IsNullOrEmpty(_errorValue))
            {
                bool bPD = false;
                bool bRC = false;
                bool bDC = false;
                if (_errorValue.Contains("PD")) { bPD = true; }
                if (_errorValue.Contains("RC")) { bRC = true; }
                if (_errorValue.Contains("DC")) { bDC = true; }
                LogMessager.WriteInfo(string.Format("Verify Result, PD:{0} RC:{1} DC:{2}", bPD, bRC, bDC));
                // Shows the in-progress text before any copying starts.
                RemarkMsg = LanguageResManager.GetResourceValue("text_id_93_1");
                // The DC path always ends in a restart, so the progress file is deleted later by
                // the reconnect handler, not here.
                if (bDC)
                {
                    if (bRC) { RestoreRecordingsData(); }
                    if (bPD) { RestorePhotoDataToDevice(); }
                    RestoreDCIMData();
                    RemarkMsg = LanguageResManager.GetResourceValue("text_id_91");
                    RestartUserDevice();
                }
                else
                {
                    if (bPD)
                    {
                        if (bRC) { RestoreRecordingsData(); }
                        RestorePhotoDataSyncPhotoToDevice();
                    }
                    else
                    {
                        if (bRC) 
                        { 
                            RestoreRecordingsData();
                            CleanRecordConfigFile();
                        }
                        else
                        {
                            CleanRecordConfigFile();
                        }
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Error Value Is Null."));
            }
        }
        /// <summary>
        /// The completion handler is attached before the sync starts, and all follow-up work
        /// happens in that handler.
        /// </summary>
        private void RestorePhotoDataSyncPhotoToDevice()
        {
            RestorePhotoData restorePhotoData = new RestorePhotoData(_ipod, _loseFilePath);
            restorePhotoData.PhotoSyncCompletedEvent += restorePhotoData_PhotoSyncCompletedEvent;
            restorePhotoData.RestorePhotoDataSync();
        }
        /// <summary>
        /// True means a restart is needed and cleanup waits for the reconnect notice; false deletes
        /// the progress file at once.
        /// </summary>
        private void restorePhotoData_PhotoSyncCompletedEvent(bool isRestarting)
        {
            if (isRestarting)
            {
                RemarkMsg = LanguageResManager.GetResourceValue("text_id_91");
                RestartUserDevice();
            }
            else
            {
                CleanRecordConfigFile();
            }
        }

        private void RestoreRecordingsData()
        {
            if (string.IsNullOrEmpty(_backupPath)) { return; }
            CopyRecordingsFileToDevice(_backupPath);
        }
        private void RestorePhotoDataToDevice()
        {
            RestorePhotoData restorePhotoData = new RestorePhotoData(_ipod, _loseFilePath);
            restorePhotoData.CopyIosPhotoToDevice();
        }
        private void RestoreDCIMData()
        {
            if (string.IsNullOrEmpty(_backupPath)) { return; }
            CopyCameraRollFileToDevice(_backupPath);
        }
        private void RestorePhotoStreamsData()
        {
            if (string.IsNullOrEmpty(_backupPath)) { return; }
            CopyPhotoStreamFileToDevice(_backupPath);
        }
        /// <summary>
        /// Drops records with an empty path and thumbnail entries under Media/DCIM/.THMB/ before
        /// copying.
        /// </summary>
        private void CopyCameraRollFileToDevice(string BackupPath)
        {
            ManifestDataManage manifestManage = GetManifestInstence();
            if (manifestManage != null)
            {
                List<mbdbdump.MBFileRecord> cprList = manifestManage.GetCameraRollData();
                if (cprList != null && cprList.Count > 0)
                {
                    List<mbdbdump.MBFileRecord> realyCprRecord = cprList.FindAll(
                        delegate(mbdbdump.MBFileRecord MBFile)
                        {
                            return !string.IsNullOrEmpty(MBFile.Path) && !MBFile.Path.Contains("Media/DCIM/.THMB/");
                        });
                    CommonCopyCPRFileToDevice(realyCprRecord, BackupPath);
                }
            }
        }
        private void CopyPhotoStreamFileToDevice(string BackupPath)
        {
            ManifestDataManage manifestManage = GetManifestInstence();
            if (manifestManage != null)
            {
                List<mbdbdump.MBFileRecord> cprList = manifestManage.GetPhotoStreamData();
                if (cprList != null && cprList.Count > 0)
                {
                    // The target folder is created before copying so files under it have a parent
                    // on the device.
                    if (!_ipod.FileSystem.DirectoryExists("/PhotoStreamsData"))
                    {
                        _ipod.FileSystem.CreateDirectory("/PhotoStreamsData");
                    }

                    CommonCopyCPRFileToDevice(cprList, BackupPath);
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("Not have PhotoStreams!"));
                }
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Manifest Init Class Error!"));
            }
        }
        private void CopyRecordingsFileToDevice(string BackupPath)
        {
            ManifestDataManage manifestManage = GetManifestInstence();
            if (manifestManage != null)
            {
                List<mbdbdump.MBFileRecord> recordingsList = manifestManage.GetRecordingsData();
                if (recordingsList != null && recordingsList.Count > 0)
                {
                    // Same step for recordings: the /Recordings folder must exist before any file
                    // is written into it.
                    if (!_ipod.FileSystem.DirectoryExists("/Recordings"))
                    {
                        _ipod.FileSystem.CreateDirectory("/Recordings");
                    }

                    CommonCopyCPRFileToDevice(recordingsList, BackupPath);
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("Not have Recordings!"));
                }
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Manifest Init Class Error!"));
            }
        }
        /// <summary>
        /// Maps each record to a device path by replacing "Media/" with "/"; for example
        /// "Media/Recordings/a.m4a" becomes "/Recordings/a.m4a". The source is the backup folder
        /// joined with the record's key. When that backup file exists, any existing device file is
        /// deleted and then overwritten by the copy. Otherwise the target path is created as a
        /// device directory.
        /// </summary>
        private void CommonCopyCPRFileToDevice(List<mbdbdump.MBFileRecord> RecordList, string BackupPath)
        {
            foreach (mbdbdump.MBFileRecord MBFile in RecordList)
            {
                string tagetPath = MBFile.Path.Replace("Media/", "/");
                string sourcePath = System.IO.Path.Combine(BackupPath, MBFile.key);
                if (!string.IsNullOrEmpty(sourcePath) && System.IO.File.Exists(sourcePath))
                {
                    if (_ipod.FileSystem.FileExists(tagetPath))
                    {
                        _ipod.FileSystem.DeleteFile(tagetPath);
                    }
                    _ipod.FileSystem.CopyFileToDevice(sourcePath, tagetPath);
                }
                else
                {
                    if (!_ipod.FileSystem.DirectoryExists(tagetPath))
                    {
                        _ipod.FileSystem.CreateDirectory(tagetPath);
                    }
                }

            }
        }

        /// <summary>
        /// The reconnect handler is registered before the reboot so the notice sent after the
        /// device returns reaches this view model. If InitRestartDeviceSpringBoard returns false,
        /// no restart is sent.
        /// </summary>
        private void RestartUserDevice()
        {
            RegisterDeviceConnectionEvent();
            IPhoneConnector.IPhone iphoneCon = RestoreTools.GetiPhoneObject(_ipod);
            if (iphoneCon.InitRestartDeviceSpringBoard(true))
            {
                iphoneCon.RestartUserDevice(true);
                iphoneCon.CloseRestartDeviceconnect();
            }
        }
        /// <summary>
        /// Does nothing when the progress file path is empty or the file is absent, leaving the
        /// window open. The window is closed only after a successful delete, and any exception is
        /// logged instead of thrown.
        /// </summary>
        private void CleanRecordConfigFile()
        {
            string procedureInfoPath = RestoreTools.GetProcedureIniPath(_ipod);

            #region 恢复后删除进度信息配置文件
            if (!string.IsNullOrEmpty(procedureInfoPath) && System.IO.File.Exists(procedureInfoPath))
            {
                try
                {
                    System.IO.File.Delete(procedureInfoPath);
                    if (RestoreLoseObject != null)
                    {
                        // Runs on the restore thread or the reconnect notice, so the window is
                        // closed on its own thread.
                        RestoreLoseObject.Dispatcher.Invoke(new Action(() => RestoreLoseObject.Close()));
                    }
                }
                catch (Exception e)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Clean Record Config File Exception:" + e.Message);
                }
            }
            #endregion
        }
        /// <summary>
        /// Returns null when the backup or manifest path is empty; every caller checks for null
        /// before using it.
        /// </summary>
        private ManifestDataManage GetManifestInstence()
        {
            if (_manifestManage == null && !string.IsNullOrEmpty(_backupPath) && !string.IsNullOrEmpty(_mdbdPath))
            {
                _manifestManage = new ManifestDataManage(_ipod, _backupPath, _mdbdPath);
            }
            return _manifestManage;
        }

        #region Connection Event
        /// <summary>
        /// Looks up the main window view model through WindowObjectManage and subscribes to its
        /// reconnect notice; if there is no main view model, nothing is subscribed.
        /// </summary>
        public void RegisterDeviceConnectionEvent()
        {
            WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
            _mainwindowvm = windowObject.MainViewModelObject;
            if (_mainwindowvm != null)
            {
                _mainwindowvm.NoticeLoseWindowConnEvent += new MainWindowViewModel.NoticeLoseWindowConnHandler(mainwindowvm_NoticeLoseWindowConnEvent);
            }
        }
        /// <summary>
        /// A new delegate for the same method and target removes the earlier subscription, because
        /// delegates with the same target and method compare equal.
        /// </summary>
        public void UnRegisterDeviceConnectionEvent()
        {
            WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
            _mainwindowvm = windowObject.MainViewModelObject;
            if (_mainwindowvm != null)
            {
                _mainwindowvm.NoticeLoseWindowConnEvent -= new MainWindowViewModel.NoticeLoseWindowConnHandler(mainwindowvm_NoticeLoseWindowConnEvent);
            }
        }
        /// <summary>
        /// Switches to the reconnected device and unsubscribes before cleanup, so a later reconnect
        /// does not run this handler again.
        /// </summary>
        void mainwindowvm_NoticeLoseWindowConnEvent(IPod ipod)
        {
            _ipod = ipod;
            UnRegisterDeviceConnectionEvent();
            RemarkMsg = LanguageResManager.GetResourceValue("text_id_423");
            CleanRecordConfigFile();
        }
        #endregion
    }
    
}
