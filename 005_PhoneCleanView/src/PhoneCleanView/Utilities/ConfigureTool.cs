using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// The working state of a deep clean. Deep cleaning edits the files of the device backup just
    /// made (BackupPath): this class finds a backed-up file by its domain and device path through
    /// the manifest, keeps the original in the program's "Backup" folder for the device so the
    /// clean can be rolled back, and lists every file it hands out in dictionaryPlist (key: the
    /// backup file name; ExecuteType Update or Delete). After the clean the manifest takes the new
    /// sizes and hashes and the list is written to the "Restore" folder, from which the backup is
    /// restored to the device.
    /// </summary>
    public class ConfigureTool
    {
        public const string ConfigPlistFileName = "ConfigFile.plist";

        private const string HomeDomain = "HomeDomain";
        private const string SafariDomain = "AppDomain-com.apple.mobilesafari";
        private const string NotesDomain = "AppDomainGroup-group.com.apple.notes";

        private static ConfigureTool _instence;
        private static readonly object _lockObj = new object();

        private string _modifyBackupPath = "";
        private string _modifyRestorePath = "";
        private bool _isManifestDB;

        public static ConfigureTool CreateInstence()
        {
            lock (_lockObj)
            {
                if (_instence == null)
                {
                    _instence = new ConfigureTool();
                }
                return _instence;
            }
        }

        /// <summary>
        /// The folder of the device backup the clean works on.
        /// </summary>
        public string BackupPath { get; set; }

        /// <summary>
        /// The name the last backup folder was given (device id and backup date).
        /// </summary>
        public string FolderName { get; set; }

        public ManifestDataManage ManifestData { get; set; }

        public SMSDBAbstract SmsDataBaseObject { get; set; }

        public string smsJunkPath = "";

        public string noteJunkPath = "";

        public Dictionary<string, object> dictionaryPlist = new Dictionary<string, object>();

        #region backup folders
        /// <summary>
        /// Points the tool at the backup of iphone (the custom backup folder, else the iTunes one)
        /// and at the program's Backup/Restore folders for it; the list of changed files starts
        /// empty.
        /// </summary>
        public void GetBackupModifyPath(IPhone iphone)
        {
            string backupRoot = ToolsHelperView.GetBackupPath();
            if (string.IsNullOrEmpty(backupRoot))
            {
                backupRoot = ToolsHelperView.GetiTunesBackupPath();
            }
            string deviceId = iphone.DeviceId;
            BackupPath = Path.Combine(backupRoot, deviceId);
            // The program's folders of the current backup carry the device id, as its backup
            // folder does; BackupPrepareWork renames both together (FolderName) when it dates them.
            _modifyBackupPath = ToolsHelperView.GetMobieBackupPath(deviceId, "Backup");
            _modifyRestorePath = ToolsHelperView.GetMobieBackupPath(deviceId, "Restore");
            dictionaryPlist = new Dictionary<string, object>();
            smsJunkPath = "";
            noteJunkPath = "";
            string manifestPath = Path.Combine(BackupPath, "Manifest.db");
            _isManifestDB = File.Exists(manifestPath);
            if (!_isManifestDB)
            {
                manifestPath = Path.Combine(BackupPath, "Manifest.mbdb");
            }
            ManifestData = new ManifestDataManage(iphone, BackupPath, manifestPath);
            LogMessager.WriteInfo("Deep clean backup path:" + BackupPath);
        }

        /// <summary>
        /// Keeps the manifest files of the backup in the program's Backup folder.
        /// </summary>
        public void CopyManifestFileToDestPath()
        {
            if (string.IsNullOrEmpty(BackupPath) || !Directory.Exists(BackupPath))
            {
                return;
            }
            foreach (string name in new string[] { "Manifest.db", "Manifest.mbdb", "Manifest.plist", "Info.plist", "Status.plist" })
            {
                string source = Path.Combine(BackupPath, name);
                if (File.Exists(source))
                {
                    File.Copy(source, Path.Combine(_modifyBackupPath, name), true);
                }
            }
        }

        /// <summary>
        /// Keeps the original of a backed-up file (by its backup file name) in the Backup folder
        /// before it is changed or deleted.
        /// </summary>
        public void CopyFileToDevicesDirectory(string backFileName, string backupPath, bool isOverWrite)
        {
            if (string.IsNullOrEmpty(backFileName) || string.IsNullOrEmpty(backupPath))
            {
                return;
            }
            string source = Path.Combine(backupPath, backFileName);
            if (!File.Exists(source) && backFileName.Length > 2)
            {
                source = Path.Combine(backupPath, backFileName.Substring(0, 2), backFileName);
            }
            string target = Path.Combine(_modifyBackupPath, Path.GetFileName(backFileName));
            if (File.Exists(source) && (isOverWrite || !File.Exists(target)))
            {
                File.Copy(source, target, true);
            }
        }
        #endregion

        #region files of the backup
        /// <summary>
        /// The local path of the first backed-up file of domain whose device path ends with
        /// pathEnd, listed as changed; "" when the backup has none.
        /// </summary>
        private string GetBackupFile(string domain, string pathEnd)
        {
            if (ManifestData == null)
            {
                return "";
            }
            MBFileRecord record = ManifestData.FindRecords(domain, pathEnd).FirstOrDefault();
            if (record == null)
            {
                return "";
            }
            return RegisterBackupFile(record);
        }

        private string RegisterBackupFile(MBFileRecord record)
        {
            string localPath = ManifestData.GetBackupFilePathByKey(record.key);
            if (!File.Exists(localPath))
            {
                return "";
            }
            if (!dictionaryPlist.ContainsKey(record.key))
            {
                CopyFileToDevicesDirectory(record.key, BackupPath, false);
                ConfigFileModel model = new ConfigFileModel();
                model.FileName = record.key;
                model.DomainName = record.Domain;
                model.RealFullName = record.Path;
                model.ExecuteType = Convert.ToInt32(ExecuteType.Update);
                AddContentToConfigPlist(model);
            }
            return localPath;
        }

        public string GetSMSDBPath()
        {
            smsJunkPath = GetBackupFile(HomeDomain, "Library/SMS/sms.db");
            return smsJunkPath;
        }

        public string GetContactDataBaseFile()
        {
            return GetBackupFile(HomeDomain, "Library/AddressBook/AddressBook.sqlitedb");
        }

        public string GetContactImageDataBaseFile()
        {
            return GetBackupFile(HomeDomain, "Library/AddressBook/AddressBookImages.sqlitedb");
        }

        public string GetNoteDataBaseFile()
        {
            noteJunkPath = GetBackupFile(NotesDomain, "NoteStore.sqlite");
            if (string.IsNullOrEmpty(noteJunkPath))
            {
                noteJunkPath = GetBackupFile(HomeDomain, "Library/Notes/notes.sqlite");
            }
            return noteJunkPath;
        }

        /// <summary>
        /// A preview image of a note attachment, by its file name.
        /// </summary>
        public string GetNoteChildDBPath(string fileName, out long fileSize)
        {
            fileSize = 0;
            string path = GetBackupFile(NotesDomain, "/" + fileName);
            if (!string.IsNullOrEmpty(path))
            {
                fileSize = new FileInfo(path).Length;
            }
            return path;
        }

        /// <summary>
        /// The files of a note attachment's media folder.
        /// </summary>
        public List<string> GetNoteMediaChildDBPath(string mediaName, out long fileSize)
        {
            fileSize = 0;
            List<string> paths = new List<string>();
            if (ManifestData == null || string.IsNullOrEmpty(mediaName))
            {
                return paths;
            }
            foreach (MBFileRecord record in ManifestData.FindRecords(NotesDomain, ""))
            {
                if (record.Path.IndexOf("Media/" + mediaName + "/", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string path = RegisterBackupFile(record);
                    if (!string.IsNullOrEmpty(path))
                    {
                        fileSize += new FileInfo(path).Length;
                        paths.Add(path);
                    }
                }
            }
            return paths;
        }

        public string GetCallHistoryDataBaseFile()
        {
            string path = GetBackupFile(HomeDomain, "Library/CallHistoryDB/CallHistory.storedata");
            if (string.IsNullOrEmpty(path))
            {
                path = GetBackupFile(HomeDomain, "Library/CallHistory/call_history.db");
            }
            return path;
        }

        /// <summary>
        /// The springboard settings, which list the apps running in the background.
        /// </summary>
        public string GetBackgroundRunningAppsFiles()
        {
            return GetBackupFile(HomeDomain, "Library/Preferences/com.apple.springboard.plist");
        }

        /// <summary>
        /// The notification stores of the apps (one .pushstore file per app), by app: the file
        /// name without ".pushstore".
        /// </summary>
        public Dictionary<string, string> GetPushStoreFiles()
        {
            Dictionary<string, string> paths = new Dictionary<string, string>();
            if (ManifestData == null)
            {
                return paths;
            }
            foreach (MBFileRecord record in ManifestData.FindRecords(HomeDomain, ".pushstore"))
            {
                string path = RegisterBackupFile(record);
                if (!string.IsNullOrEmpty(path))
                {
                    paths[Path.GetFileNameWithoutExtension(record.Path)] = path;
                }
            }
            return paths;
        }

        public string GetVoiceMailDataBaseFile()
        {
            return GetBackupFile(HomeDomain, "Library/Voicemail/voicemail.db");
        }

        public string GetVoiceMailFile(string fileName)
        {
            return GetBackupFile(HomeDomain, "Library/Voicemail/" + fileName);
        }

        public string GetSafaricookiePath()
        {
            return GetBackupFile(HomeDomain, "Library/Cookies/Cookies.binarycookies");
        }

        public string GetSuspenStatePlistPath()
        {
            string path = GetBackupFile(SafariDomain, "Library/Safari/BrowserState.db");
            if (string.IsNullOrEmpty(path))
            {
                path = GetBackupFile(HomeDomain, "Library/Safari/SuspendState.plist");
            }
            return path;
        }

        /// <summary>
        /// Safari history: History.db (isDB true) or, on older versions, History.plist.
        /// </summary>
        public string GetWebHistoryPath(ref bool isDB)
        {
            string path = GetBackupFile(SafariDomain, "Library/Safari/History.db");
            isDB = !string.IsNullOrEmpty(path);
            if (!isDB)
            {
                path = GetBackupFile(HomeDomain, "Library/Safari/History.plist");
            }
            return path;
        }

        /// <summary>
        /// A web-app cache database: name is a file of the local storage (isStorage) or of the
        /// application cache; isChild marks a database listed by the tracker (its own path).
        /// </summary>
        public string GetWebAppCachePath(string name, bool isChild, bool isStorage)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            string fileName = isChild ? Path.GetFileName(name.Replace('\\', '/')) : name;
            string folder = isStorage ? "Library/WebKit/LocalStorage/" : "Library/Caches/com.apple.WebAppCache/";
            string path = GetBackupFile(HomeDomain, folder + fileName);
            if (string.IsNullOrEmpty(path))
            {
                path = GetBackupFile(SafariDomain, folder + fileName);
            }
            return path;
        }

        public string GetWebMailDataBasePath()
        {
            return GetBackupFile(HomeDomain, "Library/WebKit/Databases/Databases.db");
        }

        public string GetWebMailChildDBPath(string childPath)
        {
            if (string.IsNullOrEmpty(childPath))
            {
                return "";
            }
            return GetBackupFile(HomeDomain, "Library/WebKit/Databases/" + childPath.Replace('\\', '/').TrimStart('/'));
        }
        #endregion

        #region list of changed files
        public void AddContentToConfigPlist(ConfigFileModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.FileName))
            {
                return;
            }
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("FileName", model.FileName);
            item.Add("DomainName", model.DomainName ?? "");
            item.Add("RealFullName", model.RealFullName ?? "");
            item.Add("ParentName", model.ParentName ?? "");
            item.Add("ExecuteType", model.ExecuteType);
            dictionaryPlist[model.FileName] = item;
        }

        /// <summary>
        /// Marks the listed file whose device path ends with path (a web-app cache database).
        /// </summary>
        public void UpdateWebAppCacheExecuteType(string path, ExecuteType executeType)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            string devicePath = path.Replace('\\', '/');
            foreach (object value in dictionaryPlist.Values)
            {
                Dictionary<string, object> item = value as Dictionary<string, object>;
                string realFullName = item == null ? null : item["RealFullName"] as string;
                if (!string.IsNullOrEmpty(realFullName) && (devicePath.EndsWith(realFullName, StringComparison.OrdinalIgnoreCase) || realFullName.EndsWith(devicePath, StringComparison.OrdinalIgnoreCase)))
                {
                    item["ExecuteType"] = Convert.ToInt32(executeType);
                }
            }
        }

        /// <summary>
        /// Writes the new size and hash of every changed file into the manifest, and removes the
        /// files marked Delete from the backup.
        /// </summary>
        public void UpdateFilesHashMoveDeleteFiles()
        {
            if (ManifestData == null)
            {
                return;
            }
            foreach (var entry in dictionaryPlist)
            {
                Dictionary<string, object> item = entry.Value as Dictionary<string, object>;
                if (item == null)
                {
                    continue;
                }
                string localPath = ManifestData.GetBackupFilePathByKey(entry.Key);
                if (Convert.ToInt32(item["ExecuteType"]) == Convert.ToInt32(ExecuteType.Delete))
                {
                    if (File.Exists(localPath))
                    {
                        File.Copy(localPath, Path.Combine(_modifyBackupPath, entry.Key), true);
                        File.Delete(localPath);
                    }
                    ManifestData.RemoveFileRecord(entry.Key);
                    continue;
                }
                if (!File.Exists(localPath))
                {
                    continue;
                }
                if (_isManifestDB)
                {
                    long fileSize;
                    byte[] fileHash;
                    ManifestData.UpdateManifestDBFile(localPath, out fileSize, out fileHash);
                    ManifestData.UpdateManifestDB(entry.Key, fileSize, fileHash);
                }
                else
                {
                    ManifestData.FindFileKeyItemRecord(entry.Key, localPath);
                }
            }
            ManifestData.WriteMBDB();
        }

        /// <summary>
        /// Copies the changed files to the Restore folder; true when there is anything to
        /// restore to the device.
        /// </summary>
        public bool CopyBackupChangedFileToiMobie()
        {
            if (dictionaryPlist.Count == 0 || ManifestData == null)
            {
                return false;
            }
            foreach (string key in dictionaryPlist.Keys)
            {
                string localPath = ManifestData.GetBackupFilePathByKey(key);
                if (File.Exists(localPath))
                {
                    File.Copy(localPath, Path.Combine(_modifyRestorePath, key), true);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the list of changed files to ConfigFile.plist in the Restore folder.
        /// </summary>
        public bool WriteBackupInfoPlist()
        {
            if (string.IsNullOrEmpty(_modifyRestorePath))
            {
                return false;
            }
            try
            {
                string plistPath = Path.Combine(_modifyRestorePath, ConfigPlistFileName);
                File.WriteAllText(plistPath, PListReadWrite.writeXml(dictionaryPlist));
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write config plist failed:" + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
