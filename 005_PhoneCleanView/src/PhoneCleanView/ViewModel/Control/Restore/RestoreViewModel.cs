/*
 * Coordinates the restore screen. RestoreMain builds a WaitDataViewModel in the Preparing state,
 * which runs RenameEasyLoseFilesForDevice. StartRestoreDevice creates one
 * RestoreProgressViewModel, subscribes to it once and starts the restore. The child's progress,
 * notices, steps and errors are raised again through this class's own events when there are
 * subscribers; an error also makes the BackupPrepareWork singleton reinitialise for the phone.
 * After a restore the child calls RestoreWaitConnection, which reuses or creates the wait view
 * model and registers its device connection events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.Restore
{
    public class RestoreViewModel:ViewModelBase
    {
        public IPhone _iPhone;

        /// <summary>
        /// RestoreProgressViewModel passes this folder to MobileBackup2 as the restore source; an
        /// empty value makes it pass null instead.
        /// </summary>
        private string _backupFolder = "";
        public string BackupFolder
        {
            get { return _backupFolder; }
            set { _backupFolder = value; }
        }

        private bool _isContinue;
        public bool IsContinue
        {
            get
            {
                return _isContinue;
            }
            set
            {
                _isContinue = value;
            }
        }

        private bool _isCloseEnabled = true;
        public bool IsCloseEnabled
        {
            get
            {
                return _isCloseEnabled;
            }
            set
            {
                _isCloseEnabled = value;
                this.OnPropertyChanged("IsCloseEnabled");
            }
        }

        private string _messageTips = "";
        /// <summary>
        /// 消息提示
        /// </summary>
        public string MessageTips
        {
            get { return _messageTips; }
            set
            {
                _messageTips = value;
                this.OnPropertyChanged("MessageTips");
            }
        }

        private string _errorTips = "";
        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorTips
        {
            get { return _errorTips; }
            set
            {
                _errorTips = value;
                this.OnPropertyChanged("ErrorTips");
            }
        }

        /// <summary>
        /// Shared by the preparing, retry and wait-connection paths. It stays null until
        /// RestoreMain, RestoreWaitConnection or OnceAgainWaitView creates it, and CleanData sets
        /// it back to null.
        /// </summary>
        WaitDataViewModel _waitDataVm;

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

        private List<ScanItemClassModel> _scanItemsList;
        public List<ScanItemClassModel> ScanItemsList
        {
            get { return _scanItemsList; }
            set { _scanItemsList = value; }
        }
        /// <summary>
        /// Created once by StartRestoreDevice and reused by later restores and retries.
        /// </summary>
        public RestoreProgressViewModel RestoreProgressObject;

        public delegate void MessageHalder(string message);
        public delegate void ProgressErrorMessageHandler(int errcode, string errDescription);
        public delegate void ProgressValueHanlder(double value);
        public delegate void RestoreStepHandler(RestoreStepEnum step);

        public event ProgressValueHanlder ProgressValueEvent;
        public event MessageHalder NoticeMessageEvent;
        public event RestoreStepHandler RestoreStepEvent;
        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;

        /// <summary>
        /// Passed to the wait view model only by RestoreMain; OnceAgainWaitView always passes false
        /// instead.
        /// </summary>
        private bool _isEraseDevice;

        #region Construction Method
        public RestoreViewModel(IPhone iPhone)
        {
            _iPhone = iPhone;
        }

        /// <summary>
        /// The erase flag defaults to false when omitted.
        /// </summary>
        public RestoreViewModel(IPhone iPhone, string backupFolder, bool isEreaseDevice = false)
        {
            _iPhone = iPhone;
            _backupFolder = backupFolder;
            this._isEraseDevice = isEreaseDevice;
        }
        #endregion

        /// <summary>
        /// Restore Progress step
        /// </summary>
        public void RestoreMain()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Rename EasyLoseFile!");
            if (NoticeMessageEvent != null)
            {
                NoticeMessageEvent(LangResManager.GetResourceValue("IMB_Restore_Prepare"));
            }
            // Every call builds a new wait view model, replacing any earlier one.
            _waitDataVm = new WaitDataViewModel(_iPhone, this, WaitState.Preparing, _isEraseDevice);
            _waitDataVm.RenameEasyLoseFilesForDevice();
        }

        public void StartRestoreDevice()
        {
            // The child is built and subscribed only once, so repeated calls do not stack handlers
            // on it.
            if (RestoreProgressObject == null)
            {
                RestoreProgressObject = new RestoreProgressViewModel(_iPhone, this);
                RestoreProgressObject.ProgressValueEvent += new RestoreProgressViewModel.ProgressValueHandler(RestoreProgressObject_ProgressValueEvent);
                RestoreProgressObject.NoticeMessageEvent += new RestoreProgressViewModel.MessageHandler(RestoreProgressObject_NoticeMessageEvent);
                RestoreProgressObject.RestoreStepEvent += new RestoreProgressViewModel.RestoreStepHandler(RestoreProgressObject_RestoreStepEvent);
                RestoreProgressObject.ProgressErrorMessageEvent += new RestoreProgressViewModel.ProgressErrorMessageHandler(RestoreProgressObject_ProgressErrorMessageEvent);
            }
            RestoreProgressObject.StartRestoreDevice();
        }
        void RestoreProgressObject_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            if (ProgressErrorMessageEvent != null)
            {
                // Subscribers hear about the error before the backup preparation work below runs.
                ProgressErrorMessageEvent(errcode, errDescription);
            }
            //还原失败时
            BackupPrepareWork backupPrepareWork = BackupPrepareWork.CreateInstence();
            //set backupPrepareWork's init with the value
            backupPrepareWork.SetInitData(_iPhone);
            // SetInitData must run first so the singleton works on this phone; the backup name is
            // updated before the info plist is written.
            backupPrepareWork.StartUpdateBackupName();
            backupPrepareWork.CreateInfoPlist();
        }
        void RestoreProgressObject_RestoreStepEvent(RestoreStepEnum step)
        {
            if (RestoreStepEvent != null)
            {
                RestoreStepEvent(step);
            }
        }
        void RestoreProgressObject_NoticeMessageEvent(string message)
        {
            if (NoticeMessageEvent != null)
            {
                NoticeMessageEvent(message);
            }
        }
        void RestoreProgressObject_ProgressValueEvent(double value)
        {
            if (ProgressValueEvent != null)
            {
                ProgressValueEvent(value);
            }
        }

        /// <summary>
        /// once again retry restore device 
        /// </summary>
        public void OnceAgainRetryRestoreDevice(IPhone iphone)
        {
            // A retry runs only when a wait view model exists; after CleanData, or before any view
            // was built, it only logs.
            if (_waitDataVm != null)
            {
                RestoreProgressObject.OnceAgainRestoreDevice();
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Wait view lose!");
            }
        }
        /// <summary>
        /// Move to WaitData
        /// </summary>
        public void RestoreWaitConnection()
        {
            // Reuses the wait view model from RestoreMain if there is one; otherwise a new one
            // starts in the Restarting state.
            if (_waitDataVm == null)
            {
                _waitDataVm = new WaitDataViewModel(_iPhone, this, WaitState.Restarting);
            }
            ResetRegisterDeviceConnectionEvent();
        }
        void _waitDataVm_RestoreStepEvent(RestoreStepEnum step)
        {
            if (RestoreStepEvent != null)
            {
                RestoreStepEvent(step);
            }
        }
        void _waitDataVm_NoticeMessageEvent(string message)
        {
            if (NoticeMessageEvent != null)
            {
                NoticeMessageEvent(message);
            }
        }

        public void ResetRegisterDeviceConnectionEvent()
        {
            // Requires _waitDataVm to be set; RestoreWaitConnection makes sure of that before it
            // calls here.
            _waitDataVm.RegisterDeviceConnectionEvent();
        }

        public void CleanData()
        {
            // After this, OnceAgainWaitView builds a fresh wait view model and
            // OnceAgainRetryRestoreDevice logs instead of retrying.
            _waitDataVm = null;
        }

        public void OnceAgainWaitView()
        {
            // Builds and starts preparing only when no wait view model exists, so repeated calls
            // do not run the rename step twice.
            if (_waitDataVm == null)
            {
                _waitDataVm = new WaitDataViewModel(_iPhone, this, WaitState.Preparing, false);
                _waitDataVm.RenameEasyLoseFilesForDevice();
            }
        }

        /// <summary>
        /// 检测是否设置过加密
        /// </summary>
        public bool IsCheckEncryption()
        {
            BREncryption bREncryption = null;

            bREncryption = new BREncryption(_iPhone);
            bool isOpenEnctyption = false;
            try
            {
                // Only an empty path makes it fall back to the iTunes path here; unlike the
                // restore path, a missing directory does not.
                string backupFolder = ToolsHelperView.GetBackupPath();//备份保存全路径（User/Document/BackupPath/Backup_[DeviceId]）
                if (string.IsNullOrEmpty(backupFolder))
                {
                    backupFolder = ToolsHelperView.GetiTunesBackupPath();
                }
                // The device folder is the backup root joined with the device id.
                string backupDeviceFolder = System.IO.Path.Combine(backupFolder, _iPhone.DeviceId);
                isOpenEnctyption = bREncryption.CheckDeviceRestore(backupDeviceFolder);
            }
            catch (Exception ex)
            {
                // Any failure counts as encryption being set, so the caller errs toward treating
                // the backup as encrypted.
                isOpenEnctyption = true;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Fatal);
            }
            return isOpenEnctyption;
        }
    }
}
