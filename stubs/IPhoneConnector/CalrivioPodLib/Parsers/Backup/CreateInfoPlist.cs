// Stand-in for the media library's Info.plist writer: writes the device's Info.plist (and the
// Manifest.plist and Status.plist beside it) into the device's backup folder.
using System.IO;
using System.Reflection;
using IPhoneConnector;

namespace CalrivioPodLib.Parsers.Backup
{
    public class CreateInfoPlist
    {
        public delegate void ProgressMessageHandler(string messageId, params object[] parms);

        public event ProgressMessageHandler ProgressMessageEvent;

        private readonly IPhone _phone;
        private readonly string _backupFolder;

        public CreateInfoPlist(IPhone phone, string backupFolder)
        {
            _phone = phone;
            _backupFolder = backupFolder;
        }

        public void CreateInfoPlistToBackUpFolder()
        {
            Directory.CreateDirectory(_backupFolder);
            DeviceBackupWriter.WriteInfo(_phone, _backupFolder, Assembly.GetEntryAssembly().GetName().Version.ToString());
            if (ProgressMessageEvent != null)
                ProgressMessageEvent("Complete", _backupFolder);
        }
    }
}
