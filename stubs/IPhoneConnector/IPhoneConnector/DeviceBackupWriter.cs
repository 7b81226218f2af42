// Stand-in for the phone's backup agent: writes a device folder as a phone backup and restores it.
// Layout (as the programs' backup readers expect): <backup>/Info.plist, Manifest.plist, Status.plist,
// and for product version 10 and later Manifest.db (table Files: fileID, domain, relativePath, flags,
// file) with each file stored as <fileID[0..2]>/<fileID>; before 10 Manifest.mbdb with each file stored
// as <fileID>. fileID = SHA-1 of "domain-relativePath". Domains: MediaDomain (Media/), CameraRollDomain
// (Media/DCIM, Media/PhotoData), HomeDomain (Library/), AppDomain-<bundle id> (the app's container).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Claunia.PropertyList;

namespace IPhoneConnector
{
    internal static class DeviceBackupWriter
    {
        private class Entry
        {
            public string Domain;
            public string RelativePath;
            public string Local;
            public bool IsDirectory;
        }

        public static string FileId(string domain, string relativePath)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + relativePath));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public static bool UsesManifestDb(IPhone phone)
        {
            Version version;
            return !Version.TryParse(phone.ProductVersion ?? "", out version) || version.Major >= 10;
        }

        public static void Backup(IPhone phone, string backupPath, Action<double> progress, Func<bool> quit)
        {
            Directory.CreateDirectory(backupPath);
            List<Entry> entries = Collect(phone);
            bool db = UsesManifestDb(phone);
            string manifest = Path.Combine(backupPath, db ? "Manifest.db" : "Manifest.mbdb");
            if (File.Exists(manifest))
                File.Delete(manifest);
            WriteInfo(phone, backupPath);
            if (db)
                WriteManifestDb(manifest, entries, backupPath, progress, quit);
            else
                WriteMbdb(manifest, entries, backupPath, progress, quit);
        }

        public static void Restore(IPhone phone, string backupPath, Action<double> progress, Func<bool> quit)
        {
            List<Entry> entries = File.Exists(Path.Combine(backupPath, "Manifest.db"))
                ? ReadManifestDb(Path.Combine(backupPath, "Manifest.db"))
                : ReadMbdb(Path.Combine(backupPath, "Manifest.mbdb"));
            HashSet<string> kept = new HashSet<string>(StringComparer.Ordinal);
            int done = 0;
            foreach (Entry e in entries)
            {
                if (quit())
                    return;
                string local = ToDevice(phone, e.Domain, e.RelativePath);
                if (local == null)
                    continue;
                kept.Add(Path.GetFullPath(local));
                if (e.IsDirectory)
                {
                    Directory.CreateDirectory(local);
                }
                else
                {
                    string id = FileId(e.Domain, e.RelativePath);
                    string stored = Path.Combine(backupPath, id.Substring(0, 2), id);
                    if (!File.Exists(stored))
                        stored = Path.Combine(backupPath, id);
                    if (File.Exists(stored))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(local));
                        File.Copy(stored, local, true);
                    }
                }
                progress(++done * 100.0 / entries.Count);
            }
            // The device keeps only what the backup holds.
            foreach (Entry e in Collect(phone).Where(x => !x.IsDirectory))
                if (!kept.Contains(Path.GetFullPath(e.Local)))
                    File.Delete(e.Local);
        }

        private static List<Entry> Collect(IPhone phone)
        {
            DeviceFolder folder = phone.Folder;
            List<Entry> entries = new List<Entry>();
            string media = folder.MediaPath;
            AddTree(entries, media, "Media", p => p.StartsWith("Media/DCIM") || p.StartsWith("Media/PhotoData") ? "CameraRollDomain" : "MediaDomain");
            AddTree(entries, Path.Combine(folder.Root, "Library"), "Library", p => "HomeDomain");
            foreach (string appKey in folder.Applications.Keys)
                AddTree(entries, folder.GetAppContainer(appKey), "", p => "AppDomain-" + appKey);
            return entries;
        }

        private static void AddTree(List<Entry> entries, string local, string prefix, Func<string, string> domainOf)
        {
            if (local == null || !Directory.Exists(local))
                return;
            foreach (string item in Directory.GetFileSystemEntries(local, "*", SearchOption.AllDirectories).OrderBy(i => i, StringComparer.Ordinal))
            {
                string rel = item.Substring(local.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                string relativePath = prefix.Length == 0 ? rel : prefix + "/" + rel;
                entries.Add(new Entry { Domain = domainOf(relativePath), RelativePath = relativePath, Local = item, IsDirectory = Directory.Exists(item) });
            }
        }

        private static string ToDevice(IPhone phone, string domain, string relativePath)
        {
            string rel = relativePath.Replace('/', Path.DirectorySeparatorChar);
            if (domain == "MediaDomain" || domain == "CameraRollDomain" || domain == "HomeDomain")
                return Path.Combine(phone.Folder.Root, rel);
            if (domain.StartsWith("AppDomain-"))
            {
                string container = phone.Folder.GetAppContainer(domain.Substring("AppDomain-".Length));
                return container == null ? null : Path.Combine(container, rel);
            }
            return null;
        }

        internal static void WriteInfo(IPhone phone, string backupPath, string programVersion = null)
        {
            DeviceFolder f = phone.Folder;
            DateTime now = DateTime.UtcNow;
            Dictionary<string, object> lockdown = new Dictionary<string, object>
            {
                { "DeviceName", f.Get("DeviceName", "") },
                { "ProductType", f.Get("ProductType", "") },
                { "ProductVersion", f.Get("ProductVersion", "") },
                { "SerialNumber", phone.SerialNumber ?? "" },
                { "UniqueDeviceID", phone.DeviceId ?? "" }
            };
            Dictionary<string, object> info = new Dictionary<string, object>
            {
                { "Device Name", f.Get("DeviceName", "") },
                { "Display Name", f.Get("DeviceName", "") },
                { "Product Name", f.Get("DeviceClass", "iPhone") },
                { "Product Type", f.Get("ProductType", "") },
                { "Product Version", f.Get("ProductVersion", "") },
                { "Serial Number", phone.SerialNumber ?? "" },
                { "Unique Identifier", phone.DeviceId ?? "" },
                { "Target Identifier", phone.DeviceId ?? "" },
                { "Target Type", "Device" },
                { "Phone Number", f.Get("PhoneNumber", "") },
                { "Last Backup Date", now },
                { "GUID", Guid.NewGuid().ToString("N").ToUpperInvariant() },
                { "Installed Applications", f.Applications.Keys.Cast<object>().ToList() }
            };
            if (programVersion != null)
                info.Add("PhoneClean Version", programVersion);
            PlistData.WriteXmlFile(Path.Combine(backupPath, "Info.plist"), info);
            // Manifest.plist always says IsEncrypted false, and no file is ever written encrypted.
            // The phone's own backup agent encrypts the files when a backup password is set.
            PlistData.WriteXmlFile(Path.Combine(backupPath, "Manifest.plist"), new Dictionary<string, object>
            {
                { "IsEncrypted", false },
                { "Version", "10.0" },
                { "Date", now },
                { "WasPasscodeSet", PlistData.GetBool(f.Identity, "PasscodeProtected") },
                { "Lockdown", lockdown },
                { "Applications", f.Applications.ToDictionary(a => a.Key, a => (object)new Dictionary<string, object> { { "CFBundleIdentifier", a.Key } }) }
            });
            PlistData.WriteXmlFile(Path.Combine(backupPath, "Status.plist"), new Dictionary<string, object>
            {
                { "IsFullBackup", false },
                { "Version", "3.3" },
                { "BackupState", "new" },
                { "SnapshotState", "finished" },
                { "Date", now },
                { "UUID", Guid.NewGuid().ToString().ToUpperInvariant() }
            });
        }

        private static void WriteManifestDb(string manifest, List<Entry> entries, string backupPath, Action<double> progress, Func<bool> quit)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + manifest))
            {
                conn.Open();
                using (SQLiteCommand create = new SQLiteCommand("CREATE TABLE Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB); CREATE TABLE Properties (key TEXT PRIMARY KEY, value BLOB);", conn))
                    create.ExecuteNonQuery();
                using (SQLiteTransaction tx = conn.BeginTransaction())
                using (SQLiteCommand insert = new SQLiteCommand("INSERT OR REPLACE INTO Files (fileID, domain, relativePath, flags, file) VALUES (@id, @domain, @path, @flags, @file)", conn, tx))
                {
                    int done = 0;
                    foreach (Entry e in entries)
                    {
                        if (quit())
                            break;
                        string id = FileId(e.Domain, e.RelativePath);
                        if (!e.IsDirectory)
                        {
                            string dir = Path.Combine(backupPath, id.Substring(0, 2));
                            Directory.CreateDirectory(dir);
                            File.Copy(e.Local, Path.Combine(dir, id), true);
                        }
                        insert.Parameters.Clear();
                        insert.Parameters.AddWithValue("@id", id);
                        insert.Parameters.AddWithValue("@domain", e.Domain);
                        insert.Parameters.AddWithValue("@path", e.RelativePath);
                        insert.Parameters.AddWithValue("@flags", e.IsDirectory ? 2 : 1);
                        insert.Parameters.AddWithValue("@file", FileBlob(e));
                        insert.ExecuteNonQuery();
                        progress(++done * 100.0 / entries.Count);
                    }
                    tx.Commit();
                }
            }
            SQLiteConnection.ClearAllPools();
        }

        /// <summary>The file record of Manifest.db: a keyed archive of an MBFile.</summary>
        private static byte[] FileBlob(Entry e)
        {
            FileSystemInfo info = e.IsDirectory ? (FileSystemInfo)new DirectoryInfo(e.Local) : new FileInfo(e.Local);
            long time = (long)(info.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            NSDictionary file = new NSDictionary();
            file.Add("$class", new UID((ulong)2));
            file.Add("RelativePath", new UID((ulong)3));
            file.Add("Size", e.IsDirectory ? 0 : ((FileInfo)info).Length);
            file.Add("LastModified", time);
            file.Add("LastStatusChange", time);
            file.Add("Birth", time);
            file.Add("Mode", e.IsDirectory ? 0x41ED : 0x81A4);
            file.Add("UserID", 501);
            file.Add("GroupID", 501);
            file.Add("Flags", 0);
            file.Add("ProtectionClass", 3);
            NSDictionary cls = new NSDictionary();
            cls.Add("$classname", "MBFile");
            cls.Add("$classes", new NSArray(new NSString("MBFile"), new NSString("NSObject")));
            NSDictionary top = new NSDictionary();
            top.Add("root", new UID((ulong)1));
            NSDictionary root = new NSDictionary();
            root.Add("$version", 100000);
            root.Add("$archiver", "NSKeyedArchiver");
            root.Add("$top", top);
            root.Add("$objects", new NSArray(new NSString("$null"), file, cls, new NSString(e.RelativePath)));
            return BinaryPropertyListWriter.WriteToArray(root);
        }

        private static List<Entry> ReadManifestDb(string manifest)
        {
            List<Entry> entries = new List<Entry>();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + manifest))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT domain, relativePath, flags FROM Files", conn))
                using (SQLiteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        entries.Add(new Entry { Domain = r.GetString(0), RelativePath = r.GetString(1), IsDirectory = Convert.ToInt64(r.GetValue(2)) == 2 });
            }
            SQLiteConnection.ClearAllPools();
            return entries.OrderBy(e => e.RelativePath.Length).ToList();
        }

        private static void WriteMbdb(string manifest, List<Entry> entries, string backupPath, Action<double> progress, Func<bool> quit)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(manifest)))
            {
                w.Write(Encoding.ASCII.GetBytes("mbdb"));
                w.Write(new byte[] { 5, 0 });
                int done = 0;
                foreach (Entry e in entries)
                {
                    if (quit())
                        break;
                    long size = 0;
                    uint time = (uint)(File.GetLastWriteTimeUtc(e.Local) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    if (!e.IsDirectory)
                    {
                        size = new FileInfo(e.Local).Length;
                        File.Copy(e.Local, Path.Combine(backupPath, FileId(e.Domain, e.RelativePath)), true);
                    }
                    WriteString(w, e.Domain);
                    WriteString(w, e.RelativePath);
                    WriteString(w, null);
                    WriteString(w, null);
                    WriteString(w, null);
                    WriteBigEndian(w, e.IsDirectory ? 0x41ED : 0x81A4, 2);
                    WriteBigEndian(w, done, 8);
                    WriteBigEndian(w, 501, 4);
                    WriteBigEndian(w, 501, 4);
                    WriteBigEndian(w, time, 4);
                    WriteBigEndian(w, time, 4);
                    WriteBigEndian(w, time, 4);
                    WriteBigEndian(w, size, 8);
                    w.Write((byte)3);
                    w.Write((byte)0);
                    progress(++done * 100.0 / entries.Count);
                }
            }
        }

        private static List<Entry> ReadMbdb(string manifest)
        {
            List<Entry> entries = new List<Entry>();
            byte[] data = File.ReadAllBytes(manifest);
            int pos = 6;
            while (pos < data.Length)
            {
                string domain = ReadString(data, ref pos);
                string path = ReadString(data, ref pos);
                ReadString(data, ref pos);
                ReadString(data, ref pos);
                ReadString(data, ref pos);
                int mode = (data[pos] << 8) | data[pos + 1];
                pos += 2 + 8 + 4 + 4 + 4 + 4 + 4 + 8 + 1;
                int properties = data[pos++];
                for (int i = 0; i < properties; i++)
                {
                    ReadString(data, ref pos);
                    ReadString(data, ref pos);
                }
                entries.Add(new Entry { Domain = domain, RelativePath = path, IsDirectory = (mode & 0xF000) == 0x4000 });
            }
            return entries;
        }

        private static void WriteString(BinaryWriter w, string s)
        {
            if (s == null)
            {
                w.Write(new byte[] { 0xFF, 0xFF });
                return;
            }
            byte[] b = Encoding.UTF8.GetBytes(s);
            WriteBigEndian(w, b.Length, 2);
            w.Write(b);
        }

        private static string ReadString(byte[] data, ref int pos)
        {
            int length = (data[pos] << 8) | data[pos + 1];
            pos += 2;
            if (length == 0xFFFF)
                return null;
            string s = Encoding.UTF8.GetString(data, pos, length);
            pos += length;
            return s;
        }

        private static void WriteBigEndian(BinaryWriter w, long value, int bytes)
        {
            for (int i = bytes - 1; i >= 0; i--)
                w.Write((byte)(value >> (8 * i)));
        }
    }
}
