using System;
using System.Collections.Generic;
using System.Linq;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.AppRemainFiles
{
    /// <summary>
    /// Finds in the device backup the data of apps that are no longer installed, and takes it out
    /// of the backup.
    /// </summary>
    public class AppRemainManage
    {
        public delegate void NoticeMessageHandler(string msgText);
        public event NoticeMessageHandler NoticeMessageEvent;
        public delegate void ProgressHandler(double progressVal);
        public event ProgressHandler ProgressEvent;
        public delegate void AppRemainCountHandler(int count);
        public event AppRemainCountHandler AppRemainCountEvent;
        public delegate void AppRemainSizeHandler(long size);
        public event AppRemainSizeHandler AppRemainSizeEvent;

        private const string AppDomainTag = "AppDomain-";
        private readonly IPod _ipod;

        public AppRemainManage(IPod ipod)
        {
            this._ipod = ipod;
        }

        public List<AppRemainModel> StartFindAllRemainAppRecord()
        {
            List<AppRemainModel> remainList = new List<AppRemainModel>();
            ManifestDataManage manifest = ConfigureTool.CreateInstence().ManifestData;
            if (manifest == null)
            {
                // When no manifest is loaded, the result is an empty list and no events are
                // raised.
                return remainList;
            }
            // Domains are matched on the text after the AppDomain- prefix. For example,
            // AppDomain-com.example.app matches the key com.example.app.
            HashSet<string> installedApps = new HashSet<string>(_ipod.ApplicationManager.ParseAppList().Select(a => a.AppKey));
            List<KeyValuePair<string, List<ManifestDataModel>>> appDomains = manifest.ReadManifestDataBase()
                .Where(d => d.Key.StartsWith(AppDomainTag)).ToList();
            int current = 0;
            foreach (KeyValuePair<string, List<ManifestDataModel>> domain in appDomains)
            {
                current++;
                if (ProgressEvent != null)
                {
                    // Progress counts every app domain, installed or not. For example, domain 3 of
                    // 12 reports 25.
                    ProgressEvent(current * 100.0 / appDomains.Count);
                }
                string appKey = domain.Key.Substring(AppDomainTag.Length);
                if (installedApps.Contains(appKey))
                {
                    continue;
                }
                if (NoticeMessageEvent != null)
                {
                    NoticeMessageEvent(appKey);
                }
                AppRemainModel remain = new AppRemainModel();
                remain.IsChecked = true;
                remain.AppDomain = domain.Key;
                // Only files still present in the backup are listed and summed. FileName holds the
                // device path and FilePath holds the backup copy.
                remain.AppRemainFileList = domain.Value.Where(f => f.IsFileExist)
                    .Select(f => new AppRemainFileModel { FileName = f.FilePath, FilePath = f.FileBackUpPath, FileSize = f.FileSize }).ToList();
                remain.FileCount = remain.AppRemainFileList.Count;
                remain.FileSize = remain.AppRemainFileList.Sum(f => f.FileSize);
                remainList.Add(remain);
                if (AppRemainCountEvent != null)
                {
                    // The count and size cover this app only, not a running total. Listeners add
                    // them up.
                    AppRemainCountEvent(remain.FileCount);
                }
                if (AppRemainSizeEvent != null)
                {
                    AppRemainSizeEvent(remain.FileSize);
                }
            }
            return remainList;
        }

        /// <summary>
        /// Takes the checked remains out of the backup manifest.
        /// </summary>
        public void DeleteRemainAppRecordFiles(List<AppRemainModel> remainList)
        {
            ManifestDataManage manifest = ConfigureTool.CreateInstence().ManifestData;
            if (manifest == null || remainList == null)
            {
                return;
            }
            foreach (AppRemainModel remain in remainList.Where(r => r.IsChecked))
            {
                // Domains are removed one by one, and the manifest is written once after the loop.
                // The events fire before that write, so they report even when it fails.
                manifest.RemoveDomainData(remain.AppDomain);
                if (AppRemainCountEvent != null)
                {
                    AppRemainCountEvent(remain.FileCount);
                }
                if (AppRemainSizeEvent != null)
                {
                    AppRemainSizeEvent(remain.FileSize);
                }
            }
            if (!manifest.ResetWriteRemoveDataMBDB())
            {
                LogMessager.WriteInfo("Remove app remain records failed.");
            }
        }
    }
}
