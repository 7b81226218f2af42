using System.IO;
using ImobiePodLib;
using IPhoneConnector;

namespace PhoneCleanUI.DataAccess.BackUpRestore
{
    /// <summary>
    /// Checks before a backup that the device does not encrypt its backups (an encrypted backup
    /// can't be cleaned), and before a restore that the backup to restore is there.
    /// </summary>
    public class BREncryption
    {
        private readonly IPod _ipod;
        private readonly string _deviceUUID;
        private readonly bool _isAppointRestore;
        private readonly string _restorePath;

        public BREncryption(IPod ipod)
            : this(ipod, "", false, "")
        {
        }

        public BREncryption(IPod ipod, string deviceUUID)
            : this(ipod, deviceUUID, false, "")
        {
        }

        public BREncryption(IPod ipod, string deviceUUID, bool isAppointRestore, string restorePath)
        {
            this._ipod = ipod;
            this._deviceUUID = deviceUUID;
            this._isAppointRestore = isAppointRestore;
            this._restorePath = restorePath;
        }

        public bool CheckDeviceBackUpEncryption()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            return phone != null && phone.GetDeviceBackUpEncryption();
        }

        /// <summary>
        /// True when the restore can't start: the device encrypts its backups or the backup to
        /// restore is missing.
        /// </summary>
        public bool CheckDeviceRestore()
        {
            string backupPath = _isAppointRestore && !string.IsNullOrEmpty(_restorePath)
                ? HelperClass.CreateInfoPlistOutPutPath(_restorePath) : HelperClass.CreateInfoPlistOutPutPath(Utilities.ConfigureTool.CreateInstence().FolderName ?? _deviceUUID);
            return CheckDeviceBackUpEncryption() || !Directory.Exists(backupPath);
        }
    }
}
