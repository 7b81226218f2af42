using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Claunia.PropertyList;
using PhoneCleanView.DataAccess.ManifestMBDB;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// The manifest of a device backup: deep clean writes the new size and hash of the files it
    /// edited into it, erase and restore drop whole domains or the photos from it.
    /// </summary>
    public class ManifestDataManageTests : IDisposable
    {
        /// <summary>
        /// Every test gets its own folder, because xUnit builds a new instance per test and calls
        /// Dispose after it. The manifests are written straight into this folder.
        /// </summary>
        private readonly string _backupPath;

        public ManifestDataManageTests()
        {
            _backupPath = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_backupPath);
        }

        public void Dispose()
        {
            // Recursive, since backed-up files and the two-character subfolders of the Manifest.db
            // tests are left inside.
            Directory.Delete(_backupPath, true);
        }

        private static string Key(string domain, string path)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // A backed-up file is named by the lowercase hex SHA-1 of "domain-path", 40
                // characters; e.g. the hash of "HomeDomain-Library/SMS/sms.db".
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + path))).Replace("-", "").ToLower();
            }
        }

        private static void WriteString(Stream s, string value)
        {
            // A null string is written as the two bytes 0xFF 0xFF in place of a length.
            if (value == null)
            {
                s.WriteByte(0xFF); s.WriteByte(0xFF);
                return;
            }
            byte[] b = Encoding.UTF8.GetBytes(value);
            // The length is a big-endian 16-bit byte count, so a value must stay shorter than
            // 0xFFFF bytes to read back as itself.
            s.WriteByte((byte)(b.Length >> 8)); s.WriteByte((byte)b.Length);
            s.Write(b, 0, b.Length);
        }

        private static void WriteNumber(Stream s, ulong value, int length)
        {
            // Most significant byte first: 501 in 4 bytes is 00 00 01 F5.
            for (int i = length - 1; i >= 0; i--)
            {
                s.WriteByte((byte)(value >> (8 * i)));
            }
        }

        /// <summary>Manifest.mbdb (iOS 9 and earlier) with one record per (domain, path, length).</summary>
        private string WriteMbdb(params Tuple<string, string, long>[] records)
        {
            string path = Path.Combine(_backupPath, "Manifest.mbdb");
            using (FileStream s = File.Create(path))
            {
                // The magic and two version bytes come first. The header holds no record count, so
                // records simply run to the end of the file.
                s.Write(Encoding.ASCII.GetBytes("mbdb"), 0, 4);
                s.WriteByte(5); s.WriteByte(0);
                foreach (var r in records)
                {
                    WriteString(s, r.Item1);
                    WriteString(s, r.Item2);
                    // The empty strings and fixed numbers below only give each record its full
                    // shape. The 8-byte length near the end is the one field the tests check.
                    WriteString(s, null);
                    WriteString(s, null);
                    WriteString(s, null);
                    WriteNumber(s, 0x81A4, 2);
                    WriteNumber(s, 1, 8);
                    WriteNumber(s, 501, 4);
                    WriteNumber(s, 501, 4);
                    WriteNumber(s, 0, 4);
                    WriteNumber(s, 0, 4);
                    WriteNumber(s, 0, 4);
                    WriteNumber(s, (ulong)r.Item3, 8);
                    s.WriteByte(4);
                    s.WriteByte(0);
                }
            }
            return path;
        }

        /// <summary>Manifest.db (iOS 10 and later); every file blob an archived MBFile of the given size.</summary>
        private string WriteManifestDb(params Tuple<string, string, long>[] records)
        {
            string path = Path.Combine(_backupPath, "Manifest.db");
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + path + ";Version=3;"))
            {
                conn.Open();
                // fileID is the primary key and also the name of the file on disk.
                new SQLiteCommand("CREATE TABLE Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB)", conn).ExecuteNonQuery();
                foreach (var r in records)
                {
                    NSDictionary entry = new NSDictionary();
                    entry.Add("Size", new NSNumber(r.Item3));
                    entry.Add("RelativePath", new NSString(r.Item2));
                    NSDictionary root = new NSDictionary();
                    // The blob is a keyed archive: "$objects" starts with "$null", and the entry
                    // sits at index 1, where the test reads Size back.
                    root.Add("$objects", new NSArray(new NSString("$null"), entry));
                    SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Files VALUES (@id, @domain, @path, 1, @file)", conn);
                    cmd.Parameters.AddWithValue("@id", Key(r.Item1, r.Item2));
                    cmd.Parameters.AddWithValue("@domain", r.Item1);
                    cmd.Parameters.AddWithValue("@path", r.Item2);
                    cmd.Parameters.AddWithValue("@file", BinaryPropertyListWriter.WriteToArray(root));
                    cmd.ExecuteNonQuery();
                }
            }
            return path;
        }

        [Fact]
        public void EditedFileOfAnOldBackup_GetsItsNewLengthIntoManifestMbdb()
        {
            // sms.db is recorded as 10 bytes and notes as 7; the file on disk now holds "cleaned",
            // which is 7 bytes.
            string manifest = WriteMbdb(Tuple.Create("HomeDomain", "Library/SMS/sms.db", 10L), Tuple.Create("HomeDomain", "Library/Notes/notes.sqlite", 7L));
            string smsKey = Key("HomeDomain", "Library/SMS/sms.db");
            string smsFile = Path.Combine(_backupPath, smsKey);
            File.WriteAllText(smsFile, "cleaned");

            ManifestDataManage manage = new ManifestDataManage(_backupPath, manifest);
            // True, because the recorded length differs from the file's.
            Assert.True(manage.FindFileKeyItemRecord(smsKey, smsFile));
            manage.WriteMBDB();

            ManifestDataManage reread = new ManifestDataManage(_backupPath, manifest);
            // Reread from disk: 7 for the new sms.db plus 7 for the notes gives 14.
            Assert.Equal(7L + 7L, reread.ComputeBackupSize());
            // Once the stored length equals the file's, no change is reported for that key.
            Assert.False(reread.FindFileKeyItemRecord(smsKey, smsFile));
        }

        [Fact]
        public void EditedFileOfANewBackup_GetsItsNewSizeIntoManifestDb()
        {
            string manifest = WriteManifestDb(Tuple.Create("HomeDomain", "Library/SMS/sms.db", 4096L));
            string key = Key("HomeDomain", "Library/SMS/sms.db");
            // Newer backups keep each file in a subfolder named by the first two hex characters of
            // its key.
            string file = Path.Combine(_backupPath, key.Substring(0, 2), key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[1000]);

            ManifestDataManage manage = new ManifestDataManage(_backupPath, manifest);
            long size;
            byte[] hash;
            // Size and hash are taken from the file first, then written into that key's row.
            manage.UpdateManifestDBFile(file, out size, out hash);
            manage.UpdateManifestDB(key, size, hash);

            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + manifest + ";Version=3;"))
            {
                conn.Open();
                byte[] blob = (byte[])new SQLiteCommand("SELECT file FROM Files", conn).ExecuteScalar();
                NSDictionary entry = (NSDictionary)((NSArray)((NSDictionary)PropertyListParser.Parse(blob)).ObjectForKey("$objects"))[1];
                // The 4096 is replaced by the 1000 bytes now on disk.
                Assert.Equal(1000L, ((NSNumber)entry.ObjectForKey("Size")).ToLong());
            }
        }

        [Fact]
        public void ErasingAnAppAndRestoringWithoutPhotos_DropTheirRecords()
        {
            string manifest = WriteManifestDb(
                Tuple.Create("AppDomain-com.example.game", "Documents/save.dat", 10L),
                Tuple.Create("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0001.JPG", 10L),
                Tuple.Create("MediaDomain", "Media/PhotoData/Photos.sqlite", 10L),
                Tuple.Create("HomeDomain", "Library/SMS/sms.db", 10L));

            ManifestDataManage manage = new ManifestDataManage(_backupPath, manifest);
            // Exactly one record lies under /DCIM/ before the removal.
            Assert.Single(manage.GetBackupCameraRollData(manifest, true), r => r.Path.Contains("/DCIM/"));
            manage.DeleteAppDomain("AppDomain-com.example.game", true);
            manage.RemoveAllPhotoData();

            ManifestDataManage reread = new ManifestDataManage(_backupPath, manifest);
            // A fresh manager reads the database again, so the deletions must have been written,
            // not only kept in memory.
            Assert.Empty(reread.FindRecords("AppDomain-com.example.game", ""));
            Assert.Empty(reread.GetBackupCameraRollData(manifest, true));
            // Other domains stay, and a file name alone finds the record.
            Assert.Single(reread.FindRecords("HomeDomain", "sms.db"));
        }
    }
}
