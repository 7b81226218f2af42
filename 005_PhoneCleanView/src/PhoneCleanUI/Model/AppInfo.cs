using System.Collections.Generic;
using IPhoneConnector;

namespace PhoneCleanUI.Model
{
    /// <summary>
    /// One app of a scan: PhoneCleanLite's AppInfo (the one the shared AppDetailViewModel wraps)
    /// with its junk files and folders, the counts shown in the detail list.
    /// </summary>
    public class AppInfo : PhoneClean.Model.AppInfo
    {
        public bool IsCheck { get; set; }
        public byte[] AppIcon { get; set; }
        public byte[] AppIconBytes { get; set; }
        public int JunkFileCount { get; set; }
        public long JunkFileSize { get; set; }
        public string ScanFolderName { get; set; }
        public List<AppDetailFile> AppDetailList { get; set; } = new List<AppDetailFile>();
        public List<AppFolderModel> AppFolderList { get; set; } = new List<AppFolderModel>();
        public List<IPhoneFileInfo> AppJunkFilePath { get; set; } = new List<IPhoneFileInfo>();
        public List<IPhoneFileInfo> AppJunkFolderPath { get; set; } = new List<IPhoneFileInfo>();
    }

    public class AppDetailFile
    {
        public bool IsCheck { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string ShamFilePath { get; set; }
        public bool IsSuspect { get; set; }
        public long FileSize { get; set; }
    }

    public class AppFolderModel
    {
        public string FolderPath { get; set; }
    }
}
