// Stand-in for the media library's device backup: backs the connected device (found by its id) up
// into BackupPath/<device id> through the phone's backup service, reporting progress, error and end.
using System;
using IPhoneConnector;
using ImobiePodLib.Parsers.Backup;
using ToolsHelper.PcCommunicateTool;

namespace CalrivioPodLib.Parsers.Backup
{
    public class DeviceBackUp
    {
        public delegate void ProgressValueHandler(int value);
        /// <summary>The message and, as parms[0], the error code.</summary>
        public delegate void ProgressErrorHandler(string messageId, params object[] parms);
        public delegate void ProgressCompleteHandler();

        public event ProgressValueHandler ProgressValueEvent;
        public event ProgressErrorHandler ProgressErrorEvent;
        public event ProgressCompleteHandler ProgressCompleteEvent;

        private readonly string _deviceId;
        private MobileBackupService _service;

        public DeviceBackUp(string deviceId, PipeType pipeType)
        {
            _deviceId = deviceId;
        }

        public string BackupPath { get; set; }

        public void PrepareBackUp()
        {
            IPhone phone = IPhoneConnectionListener.FindDevice(_deviceId);
            if (phone == null || string.IsNullOrEmpty(this.BackupPath))
            {
                if (ProgressErrorEvent != null)
                    ProgressErrorEvent(phone == null ? "DeviceNotFound" : "NoBackupPath", phone == null ? "-4" : "-1");
                return;
            }
            MobileBackupService service = _service = phone.CreateMobileBackup();
            bool failed = false;
            service.ProgressValueEvent += value =>
            {
                if (ProgressValueEvent != null)
                    ProgressValueEvent((int)value);
            };
            service.ProgressErrorMessageEvent += (code, text) =>
            {
                failed = true;
                if (ProgressErrorEvent != null)
                    ProgressErrorEvent(text, code.ToString());
            };
            service.MobileBackup2(ExcuteEnum.EXCUTE_BACKUP, this.BackupPath, null, false);
            if (!failed && !service.QuitFlag && ProgressCompleteEvent != null)
                ProgressCompleteEvent();
        }

        /// <summary>Stops a backup under way between two files; it then reports no completion.</summary>
        public void KilliMobieBackUp()
        {
            if (_service != null)
                _service.QuitFlag = true;
        }
    }
}
