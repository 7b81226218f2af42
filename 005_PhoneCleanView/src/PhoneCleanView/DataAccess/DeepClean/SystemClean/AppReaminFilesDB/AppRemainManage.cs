using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB
{
    /// <summary>
    /// Finds the files that apps no longer on the device left in the backup (their AppDomain,
    /// AppDomainGroup and AppDomainPlugin domains) and removes them from the backup, so the
    /// restore leaves them out.
    /// </summary>
    public class AppRemainManage
    {
        private const string AppDomainPrefix = "AppDomain-";
        private const string GroupDomainPrefix = "AppDomainGroup-";
        private const string PluginDomainPrefix = "AppDomainPlugin-";

        public delegate void NoticeMessageHandler(string msgText);
        public delegate void ProgressHandler(double progressVal);
        public delegate void AppRemainCountHandler(int count);
        public delegate void AppRemainSizeHandler(long size);

        public event NoticeMessageHandler NoticeMessageEvent;
        public event ProgressHandler ProgressEvent;
        public event AppRemainCountHandler AppRemainCountEvent;
        public event AppRemainSizeHandler AppRemainSizeEvent;

        private IPhone _iphone;

        public AppRemainManage(IPhone iphone)
        {
            _iphone = iphone;
        }

        /// <summary>
        /// Returns one model per leftover domain that has at least one file in the backup folder.
        /// The result is empty when the manifest or the device is missing. Count and size events
        /// fire for each kept domain. Progress fires for every domain checked.
        /// </summary>
        public List<AppRemainModel> StartFindAllRemainAppRecord()
        {
            List<AppRemainModel> remainList = new List<AppRemainModel>();
            ManifestDataManage manifest = ConfigureTool.CreateInstence().ManifestData;
            if (manifest == null || _iphone == null)
            {
                return remainList;
            }
            List<string> installedApps = new List<string>();
            // If the springboard connection fails, installedApps stays empty, so every AppDomain,
            // group and plug-in domain counts as leftover.
            if (_iphone.InitAppIconSpringBoard())
            {
                installedApps = _iphone.GetAppKeyAndDisplayName().Keys.ToList();
                _iphone.CloseAppIconconnect();
            }
            List<IGrouping<string, MBFileRecord>> domains = manifest.FindRecords(null, "").GroupBy(r => r.Domain).Where(d => IsRemainDomain(d.Key, installedApps)).ToList();
            int current = 0;
            foreach (IGrouping<string, MBFileRecord> domain in domains)
            {
                AppRemainModel model = new AppRemainModel();
                model.AppDomain = domain.Key;
                foreach (MBFileRecord record in domain)
                {
                    string localPath = manifest.GetBackupFilePathByKey(record.key);
                    // Records with no local file are skipped and not counted.
                    if (!File.Exists(localPath))
                    {
                        continue;
                    }
                    AppRemainFileModel file = new AppRemainFileModel();
                    file.FileName = Path.GetFileName(record.Path);
                    file.FilePath = localPath;
                    file.FileSize = new FileInfo(localPath).Length;
                    model.AppRemainFileList.Add(file);
                }
                model.FileCount = model.AppRemainFileList.Count;
                model.FileSize = model.AppRemainFileList.Sum(f => f.FileSize);
                current++;
                if (model.FileCount > 0)
                {
                    remainList.Add(model);
                    NoticeMessage(model.AppDomain);
                    if (AppRemainCountEvent != null)
                    {
                        AppRemainCountEvent(model.FileCount);
                    }
                    if (AppRemainSizeEvent != null)
                    {
                        AppRemainSizeEvent(model.FileSize);
                    }
                }
                // Percentage of domains checked. For example, 3 of 12 gives 25.
                NoticeProgress((double)current / domains.Count * 100);
            }
            return remainList;
        }

        /// <summary>
        /// An app domain whose app is not installed: for groups and plug-ins, no installed app's
        /// id starts their name.
        /// </summary>
        private static bool IsRemainDomain(string domain, List<string> installedApps)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return false;
            }
            if (domain.StartsWith(GroupDomainPrefix))
            {
                string name = domain.Substring(GroupDomainPrefix.Length);
                // A name like "group.com.a.b.shared" becomes "com.a.b.shared". It is kept only if
                // no installed id such as "com.a.b" starts it, ignoring case.
                if (name.StartsWith("group."))
                {
                    name = name.Substring("group.".Length);
                }
                return !installedApps.Any(app => name.StartsWith(app, StringComparison.OrdinalIgnoreCase));
            }
            if (domain.StartsWith(PluginDomainPrefix))
            {
                string name = domain.Substring(PluginDomainPrefix.Length);
                return !installedApps.Any(app => name.StartsWith(app, StringComparison.OrdinalIgnoreCase));
            }
            if (domain.StartsWith(AppDomainPrefix))
            {
                // App domains need an exact, case-sensitive match with an installed id.
                return !installedApps.Contains(domain.Substring(AppDomainPrefix.Length));
            }
            return false;
        }

        /// <summary>
        /// Only models whose IsChecked is true are handled. Their files are queued for deletion in
        /// the config plist, and then the domain is removed from the manifest. isDB tells
        /// DeleteAppDomain whether the backup has a Manifest.db.
        /// </summary>
        public void DeleteRemainAppRecordFiles(List<AppRemainModel> remainList)
        {
            ConfigureTool config = ConfigureTool.CreateInstence();
            ManifestDataManage manifest = config.ManifestData;
            if (manifest == null || remainList == null)
            {
                return;
            }
            bool isDB = !string.IsNullOrEmpty(config.BackupPath) && File.Exists(Path.Combine(config.BackupPath, "Manifest.db"));
            int current = 0;
            foreach (AppRemainModel model in remainList)
            {
                // Counted before the skip, so progress reflects position in the whole list.
                current++;
                if (model.IsChecked != true)
                {
                    continue;
                }
                NoticeMessage(model.AppDomain);
                // The files go when the changed backup is prepared for the restore
                // (ConfigureTool.UpdateFilesHashMoveDeleteFiles), which first keeps them for a
                // rollback.
                foreach (AppRemainFileModel file in model.AppRemainFileList)
                {
                    ConfigFileModel fileItem = new ConfigFileModel();
                    // FileName is the local backup file's name. RealFullName is the name from the
                    // record's path.
                    fileItem.FileName = Path.GetFileName(file.FilePath);
                    fileItem.DomainName = model.AppDomain;
                    fileItem.RealFullName = file.FileName;
                    fileItem.ExecuteType = Convert.ToInt32(ExecuteType.Delete);
                    config.AddContentToConfigPlist(fileItem);
                }
                manifest.DeleteAppDomain(model.AppDomain, isDB);
                // Count and size events here report what was removed for this domain.
                if (AppRemainCountEvent != null)
                {
                    AppRemainCountEvent(model.FileCount);
                }
                if (AppRemainSizeEvent != null)
                {
                    AppRemainSizeEvent(model.FileSize);
                }
                NoticeProgress((double)current / remainList.Count * 100);
            }
        }

        private void NoticeMessage(string msgText)
        {
            if (NoticeMessageEvent != null)
            {
                NoticeMessageEvent(msgText);
            }
        }

        private void NoticeProgress(double progressVal)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(progressVal);
            }
        }
    }
}
