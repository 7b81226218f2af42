using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using CalrivioPodLib;
using CalrivioPodLib.IPodDevice.FileSystems;
using IPhoneConnector;
using PhoneClean.Model.Entity;
using PhoneClean.Model.ModelAccess;
using Xunit;

namespace PhoneCleanLite.Tests
{
    /// <summary>
    /// The media part of the scan and clean (JunkMediaRepository) on a device folder: music files
    /// the device's media library does not list are junk.
    /// </summary>
    public class JunkMediaRepositoryTests : IDisposable
    {
        private readonly string _root;

        public JunkMediaRepositoryTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own device folder
            // under the temp directory and tests cannot see each other's files.
            _root = Path.Combine(Path.GetTempPath(), "lite-device-" + Guid.NewGuid().ToString("N"));
            // Device paths given to Local and AddMediaFile are relative to this Media folder.
            Directory.CreateDirectory(Path.Combine(_root, "Media"));
            File.WriteAllText(Path.Combine(_root, "Device.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>LITE0001</string>"
                + "<key>DeviceName</key><string>Test Phone</string>"
                + "<key>ProductType</key><string>iPhone10,3</string>"
                + "</dict></plist>");
            // Three music files of 10, 20 and 30 bytes. The library made by AddMediaLibrary lists
            // only the first, so the 20- and 30-byte files are the junk.
            AddMediaFile("iTunes_Control/Music/F00/AAAA.mp3", 10);
            AddMediaFile("iTunes_Control/Music/F00/BBBB.mp3", 20);
            AddMediaFile("iTunes_Control/Music/F01/CCCC.m4a", 30);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the library file open, so the pools are cleared
            // before the folder is deleted.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(_root, true);
        }

        private string Local(string devicePath)
        {
            // Turns a device path into a path on disk. For example,
            // "iTunes_Control/Music/F00/AAAA.mp3" becomes
            // <root>/Media/iTunes_Control/Music/F00/AAAA.mp3.
            return Path.Combine(_root, "Media", devicePath.Replace('/', Path.DirectorySeparatorChar));
        }

        private void AddMediaFile(string devicePath, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Local(devicePath)));
            File.WriteAllBytes(Local(devicePath), new byte[size]);
        }

        /// <summary>A media library that lists iTunes_Control/Music/F00/AAAA.mp3 only.</summary>
        private void AddMediaLibrary()
        {
            string dbPath = Local("iTunes_Control/iTunes/MediaLibrary.sqlitedb");
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;"))
            {
                connection.Open();
                // A file is listed when an item row joins base_location (folder) and item_extra
                // (file name) on the item's ids. Only item 1 exists, giving F00/AAAA.mp3.
                using (SQLiteCommand command = new SQLiteCommand(
                    "create table item (item_pid integer, base_location_id integer);"
                    + "create table base_location (base_location_id integer, path text);"
                    + "create table item_extra (item_pid integer, location text);"
                    + "insert into item values (1, 7); insert into base_location values (7, 'iTunes_Control/Music/F00');"
                    + "insert into item_extra values (1, 'AAAA.mp3');", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private IPod OpenDevice()
        {
            return new IPod(new IPhoneFileSystem { Phone = new IPhone(_root) });
        }

        [Fact]
        public void ScanCountsEveryMediaFileAndReportsTheOnesTheLibraryDoesNotList()
        {
            AddMediaLibrary();
            JunkMediaRepository repository = new JunkMediaRepository(OpenDevice());
            int checkedCount = 0;
            List<MediaInfo> junk = new List<MediaInfo>();
            List<int> progressTotals = new List<int>();
            object completedSender = null;
            repository.MessageEvent += m => { if (m.Contains("Checking")) checkedCount++; };
            repository.JunkMediaEvent += m => junk.Add(m);
            repository.ProgressEvent += (total, current) => progressTotals.Add(total);
            repository.CompletedEvent += s => completedSender = s;

            repository.GetJunkMedias();

            // One "Checking" message per media file, the listed one included.
            Assert.Equal(3, checkedCount);
            // The test does not rely on the order in which junk is reported, so the list is sorted
            // before comparing.
            junk.Sort((a, b) => string.CompareOrdinal(a.FileName, b.FileName));
            Assert.Equal(new[] { "BBBB.mp3", "CCCC.m4a" }, junk.ConvertAll(m => m.FileName).ToArray());
            Assert.Equal(new long[] { 20, 30 }, junk.ConvertAll(m => m.MediaFileSize).ToArray());
            // Two progress reports, each with a total of 2, the number of junk files.
            Assert.Equal(new[] { 2, 2 }, progressTotals.ToArray());
            Assert.Same(repository, completedSender);
        }

        [Fact]
        public void CleanDeletesTheJunkFileFromTheDevice()
        {
            AddMediaLibrary();
            JunkMediaRepository repository = new JunkMediaRepository(OpenDevice());
            List<MediaInfo> junk = new List<MediaInfo>();
            repository.JunkMediaEvent += m => junk.Add(m);
            repository.GetJunkMedias();

            foreach (MediaInfo item in junk)
            {
                // Each delete uses a fresh repository, so deleting does not depend on a scan run
                // by the same instance.
                new JunkMediaRepository(OpenDevice()).DeleteFile(item.FilePath);
            }

            Assert.False(File.Exists(Local("iTunes_Control/Music/F00/BBBB.mp3")));
            Assert.False(File.Exists(Local("iTunes_Control/Music/F01/CCCC.m4a")));
            Assert.True(File.Exists(Local("iTunes_Control/Music/F00/AAAA.mp3")));
        }

        [Fact]
        public void WithoutAReadableLibraryNoFileIsJunk()
        {
            // No media library is written here. Without one, the scan must report no junk and
            // still complete.
            JunkMediaRepository repository = new JunkMediaRepository(OpenDevice());
            int junkCount = 0;
            bool completed = false;
            repository.JunkMediaEvent += m => junkCount++;
            repository.CompletedEvent += s => completed = true;

            repository.GetJunkMedias();

            Assert.Equal(0, junkCount);
            Assert.True(completed);
        }

        [Fact]
        public void CancelStopsTheScanWithoutCompleting()
        {
            AddMediaLibrary();
            JunkMediaRepository repository = new JunkMediaRepository(OpenDevice());
            int checkedCount = 0;
            bool completed = false;
            // The first message sets IsCancel, so the scan must stop after one file and never
            // raise CompletedEvent.
            repository.MessageEvent += m => { checkedCount++; repository.IsCancel = true; };
            repository.CompletedEvent += s => completed = true;

            repository.GetJunkMedias();

            Assert.Equal(1, checkedCount);
            Assert.False(completed);
        }
    }
}
