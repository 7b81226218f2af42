using System.Collections.Generic;
using System.IO;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.BackUpRestore;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanUI.DataAccess.ManifestMBDB;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The device backup a deep clean works on: its folder, its manifest and the stored copies of
    /// the device files the deep scans read and edit.
    /// </summary>
    public class ConfigureTool
    {
        private static ConfigureTool _instance;
        private static readonly object _lockObj = new object();

        public static ConfigureTool CreateInstence()
        {
            lock (_lockObj)
            {
                if (_instance == null)
                {
                    _instance = new ConfigureTool();
                }
            }
            return _instance;
        }

        /// <summary>
        /// The name of the backup folder under the backup root (device id and backup date).
        /// </summary>
        public string FolderName { get; set; }
        public string BackupPath { get; set; }
        public string RestorePath { get; set; }
        public ManifestDataManage ManifestData { get; set; }
        public SMSDBAbstract SmsDataBaseObject { get; set; }

        /// <summary>
        /// Opens the backup named by FolderName after it was taken.
        /// </summary>
        public void ReadBackupInfoPlistContent()
        {
            if (string.IsNullOrEmpty(FolderName))
            {
                return;
            }
            BackupPath = HelperClass.CreateInfoPlistOutPutPath(FolderName);
            string manifestPath = Path.Combine(BackupPath, "Manifest.db");
            if (!File.Exists(manifestPath))
            {
                manifestPath = Path.Combine(BackupPath, "Manifest.mbdb");
            }
            FileManager.iTunesBPath = BackupPath;
            FileManager.manifestCPath = manifestPath;
            IPod ipod = WindowObjectManage.CreateInstence().GetSelectDevicePodObject();
            ManifestData = new ManifestDataManage(ipod, BackupPath, manifestPath);
            IPhone iphone = ipod != null ? ipod.FileSystem.GetProvider() as IPhone : null;
            SmsDataBaseObject = iphone != null ? SMSHelperClass.CreateSMSDBClass(iphone, iphone.DeviceBaseInfo.DeviceUuid, GetSMSDBPath()) : null;
        }

        private string GetHomeFile(string relativePath)
        {
            return ManifestData != null ? ManifestData.GetLocalFilePath("HomeDomain", relativePath) : "";
        }

        public string GetSMSDBPath()
        {
            return GetHomeFile("Library/SMS/sms.db");
        }

        public string GetContactDataBaseFile()
        {
            return GetHomeFile("Library/AddressBook/AddressBook.sqlitedb");
        }

        public string GetSafaricookiePath()
        {
            return GetHomeFile("Library/Cookies/Cookies.binarycookies");
        }

        public string GetBackgroundRunningAppsFiles()
        {
            return GetHomeFile("Library/Preferences/com.apple.springboard.plist");
        }

        /// <summary>
        /// A file deleted from the backup copy is taken out of the manifest too, so the restore
        /// does not look for it.
        /// </summary>
        public void AddContentToConfigPlist(ConfigFileModel configFile)
        {
            if (ManifestData != null && configFile.ExecuteType == (int)ExecuteType.Delete)
            {
                ManifestData.RemoveStoredFile(configFile.DomainName, configFile.FileName);
            }
        }

        public List<string> GetPushStoreFiles()
        {
            return ManifestData != null ? ManifestData.GetLocalFilePaths("HomeDomain", "Library/SpringBoard/PushStore/", ".pushstore") : new List<string>();
        }
    }
}
