using System;
using System.IO;
using ImobiePodLib;
using IPhoneConnector;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.BackUpRestore
{
    /// <summary>
    /// Writes the Info.plist of the device into its backup folder once the backup is complete.
    /// </summary>
    public class CreateInfoPlist
    {
        private readonly IPod _ipod;
        private readonly string _deviceUUID;

        public CreateInfoPlist(IPod ipod, string deviceUUID)
        {
            this._ipod = ipod;
            this._deviceUUID = deviceUUID;
        }

        public bool CreateInfoPlistToBackUpFolder()
        {
            string backupPath = HelperClass.CreateInfoPlistOutPutPath(_deviceUUID);
            // Returns false without writing anything when the device's backup folder is missing.
            if (!Directory.Exists(backupPath))
            {
                return false;
            }
            CalrivioPodLib.Parsers.Backup.CreateInfoPlist writer = new CalrivioPodLib.Parsers.Backup.CreateInfoPlist((IPhone)_ipod.FileSystem.GetProvider(), backupPath);
            writer.CreateInfoPlistToBackUpFolder();
            // Success is judged by the file existing afterwards, so an Info.plist left from
            // earlier also counts.
            return File.Exists(Path.Combine(backupPath, "Info.plist"));
        }
    }
}
