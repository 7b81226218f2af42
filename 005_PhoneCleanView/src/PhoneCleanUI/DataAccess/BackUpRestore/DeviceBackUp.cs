using System;
using System.Threading;
using ImobiePodLib.Parsers.Backup;
using IPhoneConnector;
using ToolsHelper.PcCommunicateTool;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.BackUpRestore
{
    /// <summary>
    /// Backs the device up into the backup folder, or restores a backup to it, through the
    /// device's backup service, reporting progress, errors and the end.
    /// </summary>
    public class DeviceBackUp
    {
        public delegate void ProgressMessageHandler(string messID, params object[] parms);
        public event ProgressMessageHandler ProgressMessageEvent;
        public delegate void ProgressValueHandler(int progressval);
        public event ProgressValueHandler ProgressValueEvent;
        public delegate void ProgressErrorHandler(string messID, params object[] parms);
        public event ProgressErrorHandler ProgressErrorEvent;
        public delegate void ProgressCompleteHandler();
        public event ProgressCompleteHandler ProgressCompleteEvent;

        private readonly string _deviceUUID;
        private readonly PipeType _pipeType;
        private readonly bool _isAppointRestore;
        private readonly string _restorePath;
        private MobileBackupService _service;

        public DeviceBackUp(string deviceUUID, PipeType pipeType)
            : this(deviceUUID, pipeType, false, "")
        {
        }

        public DeviceBackUp(string deviceUUID, PipeType pipeType, bool isAppointRestore, string restorePath)
        {
            this._deviceUUID = deviceUUID;
            this._pipeType = pipeType;
            this._isAppointRestore = isAppointRestore;
            this._restorePath = restorePath;
        }

        /// <summary>
        /// Starts the backup (or restore) on a worker thread.
        /// </summary>
        public void PrepareBackUp()
        {
            IPhone phone = IPhoneConnectionListener.FindDevice(_deviceUUID);
            if (phone == null)
            {
                // Code -4 means the device wasn't found. It is raised on the caller's thread, and
                // no worker is started.
                RaiseError("-4");
                return;
            }
            // Each call replaces _service, so KilliMobieBackUp reaches only the latest service.
            _service = phone.CreateMobileBackup();
            _service.ProgressValueEvent += value =>
            {
                if (ProgressValueEvent != null)
                {
                    // The progress value is truncated to an int.
                    ProgressValueEvent((int)value);
                }
            };
            _service.ProgressErrorMessageEvent += (code, text) => RaiseError(code.ToString(), text);
            _service.BackUpCompleteEvent += complete => OnComplete(complete);
            // Both kinds of completion go through OnComplete. A false completion raises no event.
            _service.RestoreCompleteEvent += complete => OnComplete(complete);
            Thread thread = new Thread(() =>
            {
                try
                {
                    if (_pipeType == PipeType.Restore)
                    {
                        // The restore source is the named backup when one was given, otherwise the
                        // configured folder.
                        string source = _isAppointRestore && !string.IsNullOrEmpty(_restorePath)
                            ? _restorePath : Utilities.ConfigureTool.CreateInstence().FolderName;
                        _service.MobileBackup2(ExcuteEnum.EXCUTE_RESTORE, HelperClass.GetiTunesBackupDirectory(), source, false);
                    }
                    else
                    {
                        _service.MobileBackup2(ExcuteEnum.EXCUTE_BACKUP, HelperClass.GetiTunesBackupDirectory(), null, false);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // Code -1 marks an exception from the service. Events raised here run on the
                    // worker thread, so UI handlers must dispatch themselves.
                    RaiseError("-1", ex.Message);
                }
            });
            // This is a background thread, so an unfinished backup doesn't keep the process alive
            // on exit.
            thread.IsBackground = true;
            thread.Start();
        }

        private void OnComplete(bool complete)
        {
            if (complete && ProgressCompleteEvent != null)
            {
                ProgressCompleteEvent();
            }
        }

        private void RaiseError(string code, params object[] parms)
        {
            if (ProgressErrorEvent != null)
            {
                ProgressErrorEvent(code, parms);
            }
        }

        /// <summary>
        /// Stops a backup or restore under way.
        /// </summary>
        public void KilliMobieBackUp()
        {
            if (_service != null)
            {
                // This only sets a flag. The call doesn't wait for the worker to end.
                _service.QuitFlag = true;
            }
        }
    }
}
