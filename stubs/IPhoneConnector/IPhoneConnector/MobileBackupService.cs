// Stand-in for the phone library's backup service (mobilebackup2): backup writes the device folder's
// files into <backup folder>/<device id> in the layout of a phone backup (Info.plist, Manifest.plist,
// Status.plist, Manifest.db or Manifest.mbdb and the hashed files); restore writes them back.
using System;
using System.IO;
using ImobiePodLib.Parsers.Backup;

namespace IPhoneConnector
{
    public class MobileBackupService
    {
        public delegate void ProgressValueHandler(double value);
        public delegate void ProgressErrorMessageHandler(int errorCode, string errorDescription);
        public delegate void BackUpCompeleteHandler(bool complete);
        public delegate void RestoreCompeleteHandler(bool complete);
        public delegate void StopBackUpHandler();

        public event ProgressValueHandler ProgressValueEvent;
        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;
        public event BackUpCompeleteHandler BackUpCompleteEvent;
        public event RestoreCompeleteHandler RestoreCompleteEvent;
        public event StopBackUpHandler StopBackUpEvent;

        private readonly IPhone _phone;

        internal MobileBackupService(IPhone phone)
        {
            _phone = phone;
        }

        /// <summary>Whether the device can be reached (its folder is still there).</summary>
        public bool ServiceReadyStatus
        {
            get { return _phone.Folder.Present; }
        }

        /// <summary>Stops a running backup or restore between two files.</summary>
        public bool QuitFlag { get; set; }

        /// <summary>
        /// Runs a backup into (or a restore from) backupFolder. sourceFolder names the backup to restore
        /// (a folder name under backupFolder or a full path); null takes the device's own.
        /// </summary>
        public void MobileBackup2(ExcuteEnum excute, string backupFolder, string sourceFolder, bool encrypt)
        {
            QuitFlag = false;
            try
            {
                string deviceBackup = Path.Combine(backupFolder, string.IsNullOrEmpty(sourceFolder) ? _phone.DeviceId : sourceFolder);
                if (excute == ExcuteEnum.EXCUTE_RESTORE)
                {
                    if (!Directory.Exists(deviceBackup))
                        throw new DirectoryNotFoundException(deviceBackup);
                    DeviceBackupWriter.Restore(_phone, deviceBackup, OnProgress, () => QuitFlag);
                }
                else
                {
                    DeviceBackupWriter.Backup(_phone, Path.Combine(backupFolder, _phone.DeviceId), OnProgress, () => QuitFlag);
                }
            }
            catch (Exception ex)
            {
                if (ProgressErrorMessageEvent != null)
                    ProgressErrorMessageEvent(-1, ex.Message);
                Complete(excute, false);
                return;
            }
            if (QuitFlag && StopBackUpEvent != null)
                StopBackUpEvent();
            Complete(excute, !QuitFlag);
        }

        private void Complete(ExcuteEnum excute, bool complete)
        {
            if (excute == ExcuteEnum.EXCUTE_RESTORE)
            {
                if (RestoreCompleteEvent != null)
                    RestoreCompleteEvent(complete);
            }
            else if (BackUpCompleteEvent != null)
            {
                BackUpCompleteEvent(complete);
            }
        }

        private void OnProgress(double value)
        {
            if (ProgressValueEvent != null)
                ProgressValueEvent(value);
        }
    }
}
