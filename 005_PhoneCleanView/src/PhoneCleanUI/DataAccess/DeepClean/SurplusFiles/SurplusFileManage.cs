using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.SurplusFiles
{
    /// <summary>
    /// Files stored in the device backup folder that no manifest record refers to.
    /// </summary>
    public class SurplusFileManage
    {
        public delegate void NoticeMessageHandler(string msgText);
        public event NoticeMessageHandler NoticeMessageEvent;
        public delegate void ProgressHandler(double progressVal);
        public event ProgressHandler ProgressEvent;
        public delegate void SurplusFileCountHandler(int count);
        public event SurplusFileCountHandler SurplusFileCountEvent;
        public delegate void SurplusFileSizeHandler(long fileSize);
        public event SurplusFileSizeHandler SurplusFileSizeEvent;

        /// <summary>
        /// These are the backup's own files. No record names them, but they are never counted as
        /// surplus.
        /// </summary>
        private static readonly string[] BackupFiles = { "Info.plist", "Manifest.plist", "Status.plist", "Manifest.db", "Manifest.mbdb", "Manifest-backup.mbdb", "Manifest-Duplicate.mbdb" };
        private readonly IPod _ipod;

        public SurplusFileManage(IPod ipod)
        {
            this._ipod = ipod;
        }

        public List<SurplusFileModel> StartDeviceMDBDSurplusFile()
        {
            List<SurplusFileModel> surplusList = new List<SurplusFileModel>();
            ConfigureTool tool = ConfigureTool.CreateInstence();
            if (tool.ManifestData == null || string.IsNullOrEmpty(tool.BackupPath) || !Directory.Exists(tool.BackupPath))
            {
                return surplusList;
            }
            // Files are matched by name only, so a stored name keeps the file in whatever
            // subfolder it sits.
            HashSet<string> storedNames = tool.ManifestData.GetStoredFileNames();
            string[] files = Directory.GetFiles(tool.BackupPath, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                if (ProgressEvent != null)
                {
                    // For example, file 50 of 200 reports 25. An empty folder reports no progress
                    // at all.
                    ProgressEvent((i + 1) * 100.0 / files.Length);
                }
                string fileName = Path.GetFileName(files[i]);
                if (storedNames.Contains(fileName) || BackupFiles.Contains(fileName))
                {
                    continue;
                }
                if (NoticeMessageEvent != null)
                {
                    NoticeMessageEvent(fileName);
                }
                SurplusFileModel surplus = new SurplusFileModel { FileName = fileName, FilePath = files[i], FileSize = new FileInfo(files[i]).Length };
                surplusList.Add(surplus);
                if (SurplusFileCountEvent != null)
                {
                    // Each event counts one file. The size event carries only this file's size.
                    SurplusFileCountEvent(1);
                }
                if (SurplusFileSizeEvent != null)
                {
                    SurplusFileSizeEvent(surplus.FileSize);
                }
            }
            return surplusList;
        }

        public void DeleteMDBDSurplusFiles(List<SurplusFileModel> surplusList)
        {
            if (surplusList == null)
            {
                return;
            }
            foreach (SurplusFileModel surplus in surplusList.Where(s => s.IsChecked))
            {
                try
                {
                    // A file that is already gone doesn't throw while its folder still exists, and
                    // it is still counted as deleted.
                    File.Delete(surplus.FilePath);
                    if (SurplusFileCountEvent != null)
                    {
                        SurplusFileCountEvent(1);
                    }
                    if (SurplusFileSizeEvent != null)
                    {
                        SurplusFileSizeEvent(surplus.FileSize);
                    }
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and skipped, and its count and size aren't
                    // reported.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }
    }
}
