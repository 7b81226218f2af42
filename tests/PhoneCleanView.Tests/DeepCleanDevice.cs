using System;
using System.Data.SQLite;
using System.IO;
using IPhoneConnector;
using ImobiePodLib.Parsers.Backup;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// A phone (device folder) whose Library the tests fill with small databases and plists, its
    /// backup through the phone's backup service, and the deep-clean tool pointed at that backup.
    /// </summary>
    internal sealed class DeepCleanDevice : IDisposable
    {
        public DeepCleanDevice(string productVersion = "14.2")
        {
            // Id and Root use separate GUIDs. Id also names the backup folders that Dispose
            // removes.
            this.Id = "udid-deep-" + Guid.NewGuid().ToString("N");
            this.Root = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.Root, "Media"));
            // One installed app, com.example.chat.
            File.WriteAllText(Path.Combine(this.Root, "Device.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>SN-DEEP</string>"
                + "<key>UniqueDeviceID</key><string>" + this.Id + "</string>"
                + "<key>DeviceName</key><string>Test Phone</string>"
                + "<key>ProductType</key><string>iPhone10,3</string>"
                + "<key>ProductVersion</key><string>" + productVersion + "</string>"
                + "<key>Applications</key><dict><key>com.example.chat</key><dict><key>CFBundleDisplayName</key><string>Chat</string></dict></dict>"
                + "</dict></plist>");
        }

        public string Id { get; private set; }

        public string Root { get; private set; }

        private IPhone _phone;

        public IPhone Phone
        {
            // Created on first use. Backup replaces it with a new IPhone.
            get { return _phone ?? (_phone = new IPhone(this.Root)); }
        }

        public string Library(string relative)
        {
            string path = Path.Combine(this.Root, "Library", relative.Replace('/', Path.DirectorySeparatorChar));
            // Creates the parent folders, so callers can write to the returned path at once.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>Runs the statements on a new SQLite file at Library/relative.</summary>
        public string Database(string relative, string sql)
        {
            // Opening the connection creates the database file if it is missing.
            string path = Library(relative);
            Execute(path, sql);
            return path;
        }

        public static void Execute(string path, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        public static long Count(string path, string table)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM " + table, conn))
                    return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        /// <summary>Backs the phone up and points the deep-clean tool at that backup.</summary>
        public ConfigureTool Backup()
        {
            // A new IPhone is opened over the folder before backing up, and the steps below use
            // that same instance.
            _phone = new IPhone(this.Root);
            MobileBackupService service = this.Phone.CreateMobileBackup();
            service.MobileBackup2(ExcuteEnum.EXCUTE_BACKUP, BackupRoot, null, false);
            ConfigureTool tool = ConfigureTool.CreateInstence();
            // The backup path is taken from the phone before the manifest is copied, since the
            // copy follows that path.
            tool.GetBackupModifyPath(this.Phone);
            tool.CopyManifestFileToDestPath();
            return tool;
        }

        /// <summary>Restores the changed backup to the phone, as the Restore step does.</summary>
        public bool Restore()
        {
            bool done = false;
            MobileBackupService service = this.Phone.CreateMobileBackup();
            // Returns true only if RestoreCompleteEvent reports completion before MobileBackup2
            // returns. Otherwise done stays false.
            service.RestoreCompleteEvent += complete => done = complete;
            service.MobileBackup2(ExcuteEnum.EXCUTE_RESTORE, BackupRoot, null, true);
            return done;
        }

        public static string BackupRoot
        {
            get
            {
                string path = ToolsHelperView.GetBackupPath();
                // Falls back to the iTunes backup folder when no backup path is configured (null
                // or empty).
                return string.IsNullOrEmpty(path) ? ToolsHelperView.GetiTunesBackupPath() : path;
            }
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            // Removes the device folder, the backup under BackupRoot, and the backup and restore
            // working folders. Each is removed only if it exists, so a test that never backed up
            // does not fail here.
            foreach (string path in new string[] { this.Root, Path.Combine(BackupRoot, this.Id), ToolsHelperView.GetMobieBackupPath(this.Id, "Backup"), ToolsHelperView.GetMobieBackupPath(this.Id, "Restore") })
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
        }
    }
}
