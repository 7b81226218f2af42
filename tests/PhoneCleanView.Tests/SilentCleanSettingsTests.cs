using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Setting;
using ToolsHelper;
using ToolsHelper.RegisterInfo;
using ToolsHelper.Tool;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// What the silent-clean view reads of the daemon's files, and the settings PhoneClean writes
    /// and reads back.
    /// </summary>
    public class SilentCleanSettingsTests : IDisposable
    {
        private readonly string _serial = "SILENT" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        private readonly string _serverFolder;

        public SilentCleanSettingsTests()
        {
            SoftwareInfo.ProgramAppName = "PhoneClean";
            _serverFolder = Path.Combine(ToolsHelperView.GetSilentCleanDBPath(), _serial);
            Directory.CreateDirectory(_serverFolder);
        }

        public void Dispose()
        {
            Directory.Delete(_serverFolder, true);
            string settings = ToolsHelperView.GetSettingConfigPath(_serial);
            if (Directory.Exists(settings))
                Directory.Delete(settings, true);
        }

        [Fact]
        public void DaemonCleanRecords_ReadAsOneRowPerDayAndMode_AndDeletedByDay()
        {
            string db = Path.Combine(_serverFolder, "CleanData.db");
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                // The tables as the daemon (SilentCleanServer, CleanDataTool) creates and fills them.
                Exec(conn, "CREATE TABLE clean_item (clean_item_id INTEGER primary key autoincrement,clean_id INTEGER,clean_type varchar(50),clean_time DATE, clean_total_size INTEGER, clean_total_count INTEGER,clean_mode BOOLEAN)");
                Exec(conn, "CREATE TABLE clean_content (clean_content_id INTEGER primary key autoincrement,clean_id INTEGER,clean_name varchar(50),clean_time DATE, clean_size INTEGER,clean_path varchar(50),clean_type varchar(50))");
                Exec(conn, " CREATE TRIGGER delete_cleandata_record AFTER DELETE ON clean_item BEGIN DELETE FROM clean_content WHERE old.clean_id = clean_content.clean_id ; END");
                Insert(conn, 1, "AppCachesJunk", new DateTime(2024, 3, 1, 9, 0, 0), 1000, 3, true);
                Insert(conn, 1, "CrashLogJunk", new DateTime(2024, 3, 1, 9, 5, 0), 500, 2, true);
                Insert(conn, 2, "AppTempJunk", new DateTime(2024, 3, 1, 22, 0, 0), 70, 1, false);
                Insert(conn, 3, "AppCachesJunk", new DateTime(2024, 3, 2, 8, 0, 0), 40, 4, true);
                Exec(conn, "INSERT INTO clean_content(clean_id,clean_name,clean_time,clean_size,clean_path,clean_type) VALUES(1,'a','2024-03-01',1,'/a','AppCachesJunk')");
            }

            SilentCleanManage manage = new SilentCleanManage(Path.Combine(ToolsHelperView.GetSilentCleanDBPath(), _serial, "CleanData.db"));
            var rows = manage.ReadiOSSilentDBContent();
            Assert.Equal(new[] { "2024-03-02 WIFI 4 40", "2024-03-01 WIFI 5 1500", "2024-03-01 OTALock 1 70" },
                rows.Select(r => string.Format("{0:yyyy-MM-dd} {1} {2} {3}", r.CleanDate, r.CleanMode, r.CleanCount, r.CleanSize)).OrderByDescending(s => s.Substring(0, 10)).ThenByDescending(s => s.Contains("WIFI")).ToArray());

            manage.DeleteSilentDB(new DateTime(2024, 3, 1), "WIFI");
            Assert.Equal(new[] { "2024-03-02 WIFI", "2024-03-01 OTALock" },
                manage.ReadiOSSilentDBContent().Select(r => string.Format("{0:yyyy-MM-dd} {1}", r.CleanDate, r.CleanMode)).ToArray());
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("select count(*) from clean_content", conn))
                    Assert.Equal(0L, cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void CleanedSizeForTheFreeLimit_IsTheDaemonsCount()
        {
            Assert.Equal(0L, ToolsHelperView.GetCleanSize(_serial));
            // The daemon adds up what it cleaned in its CleanSizeConfig.ini.
            Win32API.WritePrivateProfileString("SilentCleanServer", "CleanSize", (600L * 1024 * 1024).ToString(), Path.Combine(_serverFolder, "CleanSizeConfig.ini"));
            Assert.Equal(600L * 1024 * 1024, ToolsHelperView.GetCleanSize(_serial));
        }

        [Fact]
        public void WifiCleanSwitch_IsReadFromTheDevicesSettingFolder()
        {
            Assert.False(ToolsHelperView.WifiEnable(_serial));
            // Where ProgramCaches.UpdateWifiCleanEnableStatus saves the switch (a WPF class).
            string wifiConfig = Path.Combine(ToolsHelperView.GetSettingConfigPath(_serial), "WifiConfig.ini");
            Win32API.WritePrivateProfileString("PhoneClean", "isWifiEnable", "True", wifiConfig);
            Assert.True(ToolsHelperView.WifiEnable(_serial));
            Win32API.WritePrivateProfileString("PhoneClean", "isWifiEnable", "False", wifiConfig);
            Assert.False(ToolsHelperView.WifiEnable(_serial));
        }

        [Fact]
        public void BackupPathAndCount_AreKeptTogether()
        {
            string config = ToolsHelperView.GetBackupConfigPath();
            string saved = File.Exists(config) ? Convert.ToBase64String(File.ReadAllBytes(config)) : null;
            try
            {
                if (File.Exists(config))
                    File.Delete(config);
                ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupPath, "/backups/one");
                ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupCount, "3");
                ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupPath, "/backups/two");
                Assert.Equal("/backups/two", ToolsHelperView.GetBackupPath());
                Assert.Equal("3", ToolsHelperView.GetTopLimitBackupCount());
                ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupCount, "5");
                Assert.Equal("/backups/two", ToolsHelperView.GetBackupPath());
                Assert.Equal("5", ToolsHelperView.GetTopLimitBackupCount());
            }
            finally
            {
                File.Delete(config);
                if (saved != null)
                    File.WriteAllBytes(config, Convert.FromBase64String(saved));
            }
        }

        private static void Exec(SQLiteConnection conn, string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                cmd.ExecuteNonQuery();
        }

        private static void Insert(SQLiteConnection conn, int cleanId, string type, DateTime time, long size, int count, bool wifi)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO clean_item(clean_id,clean_type,clean_time,clean_total_size,clean_total_count,clean_mode) VALUES(@clean_id,@clean_type,@clean_time,@clean_total_size,@clean_total_count,@clean_mode)", conn))
            {
                cmd.Parameters.AddWithValue("@clean_id", cleanId);
                cmd.Parameters.AddWithValue("@clean_type", type);
                cmd.Parameters.AddWithValue("@clean_time", time);
                cmd.Parameters.AddWithValue("@clean_total_size", size);
                cmd.Parameters.AddWithValue("@clean_total_count", count);
                cmd.Parameters.AddWithValue("@clean_mode", wifi);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
