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
}
