using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using IPhoneConnector;
using PhoneCleanView.DataAccess;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// A phone (device folder, iOS 14.2) for the quick clean: files under Media and an app
    /// container, small Radio, media-library and photo databases, and the scan of a list of quick
    /// items run as the program runs it (ScanDeviceData creating each item by name).
    /// </summary>
    internal sealed class QuickCleanDevice : IDisposable
    {
        public QuickCleanDevice()
        {
            // Each device gets a fresh folder, so tests never see each other's files. The folder
            // is created by the first file written into it.
            this.Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            // Each phone has its own serial: the photo database tool keeps its copies per serial.
            File("Device.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>SN-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "</string>"
                + "<key>ProductVersion</key><string>14.2</string>"
                + "<key>Applications</key><dict><key>com.example.notes</key><dict><key>CFBundleDisplayName</key><string>Notes</string></dict></dict>"
                + "</dict></plist>");
            this.Phone = new IPhone(this.Root);
        }

        public string Root { get; private set; }

        public IPhone Phone { get; private set; }

        public string Path(string relative)
        {
            // Callers pass '/' separators, which are converted here. Parent folders are created,
            // so Sql and Count also create the folder of a database that does not exist yet.
            string path = System.IO.Path.Combine(this.Root, relative.Replace('/', System.IO.Path.DirectorySeparatorChar));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            return path;
        }

        public void File(string relative, string content)
        {
            System.IO.File.WriteAllText(Path(relative), content);
        }

        public bool Exists(string relative)
        {
            // No folders are created here, so checking a path leaves the tree as it was.
            return System.IO.File.Exists(System.IO.Path.Combine(this.Root, relative));
        }

        public string Read(string relative)
        {
            return System.IO.File.ReadAllText(System.IO.Path.Combine(this.Root, relative));
        }

        public void Sql(string relative, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path(relative)))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        public long Count(string relative, string table)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path(relative)))
            {
                conn.Open();
                // table is pasted into the SQL as it stands, so a caller may append a filter, e.g.
                // "ZASSET WHERE Z_PK = 6".
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM " + table, conn))
                    return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        public void Radio()
        {
            // Skip history row 7 points at station 1; the radio item reports it as one entry of 0
            // bytes.
            Sql("Media/Radio/Radio.db", "CREATE TABLE ZSTATION(Z_PK INTEGER PRIMARY KEY, ZCORE_SEED_NAME TEXT, ZNAME TEXT, ZSTATION_DESCRIPTION TEXT);"
                + "CREATE TABLE ZSKIPHISTORY(Z_PK INTEGER PRIMARY KEY, ZSTATION_ID INTEGER);"
                + "INSERT INTO ZSTATION VALUES(1,'Seed','Station','Description'); INSERT INTO ZSKIPHISTORY VALUES(7,1);");
        }

        /// <summary>The media library (with its -wal and -shm) listing song.mp3 and movie.m4v.</summary>
        public void MediaLibrary()
        {
            // Items reach their folder through base_location_id: 11 is F00/song.mp3 (4 bytes) and
            // 12 is F01/movie.m4v (9 bytes). Only 12 has an item_video row, and each file_size
            // matches the content written below.
            Sql("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb",
                "CREATE TABLE base_location(base_location_id INTEGER PRIMARY KEY, path TEXT);"
                + "CREATE TABLE item(item_pid INTEGER PRIMARY KEY, media_type INTEGER, base_location_id INTEGER);"
                + "CREATE TABLE item_extra(item_pid INTEGER PRIMARY KEY, file_size INTEGER, location TEXT, title TEXT, total_time_ms REAL, media_kind INTEGER);"
                + "CREATE TABLE item_stats(item_pid INTEGER PRIMARY KEY, has_been_played INTEGER, bookmark_time_ms REAL);"
                + "CREATE TABLE item_video(item_pid INTEGER PRIMARY KEY);"
                + "INSERT INTO base_location VALUES(1,'iTunes_Control/Music/F00'),(2,'iTunes_Control/Music/F01');"
                + "INSERT INTO item VALUES(11,1,1),(12,2,2);"
                + "INSERT INTO item_extra VALUES(11,4,'song.mp3','Song',1000,1),(12,9,'movie.m4v','Movie',5000,2);"
                + "INSERT INTO item_video VALUES(12);");
            // Empty -wal and -shm files sit beside the library, as they do on the phone.
            File("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal", "");
            File("Media/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm", "");
            File("Media/iTunes_Control/Music/F00/song.mp3", "song");
            File("Media/iTunes_Control/Music/F01/movie.m4v", "moviedata");
        }

        /// <summary>
        /// The photo library (iOS 14 tables): 1 camera photo, 2 a saved picture, 3 a screenshot,
        /// 4 a photo in the trash, 5 a video, 6 an edited photo; each file is on the device.
        /// </summary>
        public void Photos()
        {
            // The phone keeps its photo library in WAL mode.
            Sql("Media/PhotoData/Photos.sqlite",
                "PRAGMA journal_mode=WAL; CREATE TABLE ZASSET(Z_PK INTEGER PRIMARY KEY, ZADDITIONALATTRIBUTES INTEGER, ZDIRECTORY TEXT, ZFILENAME TEXT, ZTRASHEDSTATE INTEGER DEFAULT 0,"
                + " ZSAVEDASSETTYPE INTEGER DEFAULT 0, ZKIND INTEGER DEFAULT 0, ZKINDSUBTYPE INTEGER DEFAULT 0, ZUNIFORMTYPEIDENTIFIER TEXT, ZDURATION REAL,"
                + " ZAVALANCHEUUID TEXT, ZAVALANCHEPICKTYPE INTEGER, ZDATECREATED REAL, ZMODIFICATIONDATE REAL, ZUUID TEXT, ZORIENTATION INTEGER,"
                + " ZHEIGHT INTEGER, ZWIDTH INTEGER, ZHASADJUSTMENTS INTEGER);"
                + "CREATE TABLE ZADDITIONALASSETATTRIBUTES(Z_PK INTEGER PRIMARY KEY, ZASSET INTEGER, ZORIGINALFILESIZE INTEGER, ZORIGINALORIENTATION INTEGER,"
                + " ZORIGINALFILENAME TEXT, ZORIGINALHEIGHT INTEGER, ZORIGINALWIDTH INTEGER, ZEMBEDDEDTHUMBNAILOFFSET INTEGER, ZEMBEDDEDTHUMBNAILHEIGHT INTEGER,"
                + " ZEMBEDDEDTHUMBNAILLENGTH INTEGER, ZEMBEDDEDTHUMBNAILWIDTH INTEGER, ZEXIFTIMESTAMPSTRING TEXT, ZUNMANAGEDADJUSTMENT INTEGER, ZEDITORBUNDLEID TEXT);"
                + "CREATE TABLE Z_28ASSETS(Z_28ALBUMS INTEGER, Z_3ASSETS INTEGER);"
                + "CREATE TABLE ZUNMANAGEDADJUSTMENT(Z_PK INTEGER PRIMARY KEY, ZASSETATTRIBUTES INTEGER);"
                + "INSERT INTO ZASSET(Z_PK,ZADDITIONALATTRIBUTES,ZDIRECTORY,ZFILENAME,ZSAVEDASSETTYPE,ZKIND,ZKINDSUBTYPE,ZTRASHEDSTATE) VALUES"
                + " (1,101,'DCIM/100APPLE','IMG_0001.JPG',3,0,0,0),(2,102,'DCIM/100APPLE','IMG_0002.JPG',3,0,0,0),(3,103,'DCIM/100APPLE','IMG_0003.PNG',0,0,10,0),"
                + " (4,104,'DCIM/100APPLE','IMG_0004.JPG',0,0,0,1),(5,105,'DCIM/100APPLE','IMG_0005.MOV',0,1,0,0),(6,106,'DCIM/100APPLE','IMG_0006.JPG',0,0,0,0);"
                + "INSERT INTO ZADDITIONALASSETATTRIBUTES(Z_PK,ZASSET,ZORIGINALFILESIZE) VALUES(101,1,300),(102,2,200),(103,3,100),(104,4,400),(105,5,900),(106,6,600);"
                + "INSERT INTO Z_28ASSETS VALUES(1,2),(1,4);"
                + "INSERT INTO ZUNMANAGEDADJUSTMENT VALUES(1,106);");
            // A camera photo names its maker in its header; a saved picture does not.
            File("Media/DCIM/100APPLE/IMG_0001.JPG", new string('x', 152) + "Apple iPhone" + new string('x', 100));
            File("Media/DCIM/100APPLE/IMG_0002.JPG", new string('x', 300));
            File("Media/DCIM/100APPLE/IMG_0003.PNG", new string('x', 300));
            // Reported sizes come from ZORIGINALFILESIZE, not from these file lengths, so this
            // 7-byte file is reported as 400.
            File("Media/DCIM/100APPLE/IMG_0004.JPG", "trashed");
            File("Media/DCIM/100APPLE/IMG_0005.MOV", "video");
            File("Media/DCIM/100APPLE/IMG_0006.JPG", "original");
            // This is the edit of asset 6, whose ZUNMANAGEDADJUSTMENT row points at its attribute
            // row 106. Assets 2 and 4 are the ones linked in Z_28ASSETS.
            File("Media/PhotoData/Mutations/DCIM/100APPLE/IMG_0006/Adjustments/FullSizeRender.jpg", "edited");
        }

        /// <summary>Scans the items (class paths under DataAccess.QuickClean) and returns them in order.</summary>
        public List<AbstractDeviceJunk> Scan(params string[] items)
        {
            // AssemblyPath is the full type name under DataAccess.QuickClean, while ClassName
            // keeps the short form.
            List<ScanItemModel> list = new List<ScanItemModel>();
            foreach (string item in items)
                list.Add(new ScanItemModel { ClassName = item, AssemblyPath = "PhoneCleanView.DataAccess.QuickClean." + item });
            List<AbstractDeviceJunk> scanned = new List<AbstractDeviceJunk>();
            bool complete = false;
            ScanDeviceData scan = new ScanDeviceData(list, this.Phone);
            scan.ScanItemCompleteEvent += (model, junk) => scanned.Add(junk);
            scan.ScanCompleteEvnet += () => complete = true;
            // The checks below rely on LoopScan having raised all its events by the time it
            // returns.
            scan.LoopScan();
            // An item that cannot be created raises no item event. A short list throws here, so
            // tests never index into a shifted list.
            if (!complete || scanned.Count != items.Length)
                throw new InvalidOperationException("The scan did not complete every item.");
            return scanned;
        }

        public void Dispose()
        {
            // As the end of a clean does: the device's temp copies go.
            PhotoDBTool.CreateInstence().CleanDataCaches(this.Phone.SerialNumber);
            // Root may not exist, since a test that writes no file never creates it.
            if (Directory.Exists(this.Root))
                Directory.Delete(this.Root, true);
        }
    }
}
