using System.IO;
using PhoneCleanUI.Utilities;
using ToolsHelper.Tool;

namespace PhoneCleanUI.DataAccess.BackUpRestore
{
    /// <summary>
    /// Where the device backups taken before a clean are kept.
    /// </summary>
    public static class HelperClass
    {
        /// <summary>
        /// &lt;app data&gt;\DeviceBackup, created when missing.
        /// </summary>
        public static string GetiTunesBackupDirectory()
        {
            string backupRoot = Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), PathContains.DeviceBackupFolderName);
            if (!Directory.Exists(backupRoot))
            {
                Directory.CreateDirectory(backupRoot);
            }
            return backupRoot;
        }

        /// <summary>
        /// The backup folder of one device (or named backup) under the backup root.
        /// </summary>
        public static string CreateInfoPlistOutPutPath(string folderName)
        {
            return Path.Combine(GetiTunesBackupDirectory(), folderName ?? "");
        }
    }
}
