using Claunia.PropertyList;
using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.ManifestMBDB
{
    /// <summary>
    /// Reads and edits the manifest of a device backup: Manifest.db (SQLite, iOS 10 and later) or
    /// Manifest.mbdb (binary record list, earlier versions). Cleaning edits backed-up files, so
    /// their sizes and hashes are written back here; wiping and restoring drop whole domains or
    /// the photo records before the backup is restored to the device.
    /// </summary>
    public class ManifestDataManage
    {
        private const string CameraRollDomain = "CameraRollDomain";
        private const string MediaDomain = "MediaDomain";

        private IPhone _iphone;
        private string _backupPath = "";
        private string _manifestPath = "";
        private bool _isDB;
        private List<MBFileRecord> _records;

        public ManifestDataManage()
        {
        }

        public ManifestDataManage(string backupPath, string manifestPath)
        {
            _backupPath = backupPath;
            _manifestPath = manifestPath;
            // The format follows the extension alone. Anything not ending in ".db", including an
            // empty path, is read as Manifest.mbdb.
            _isDB = !string.IsNullOrEmpty(manifestPath) && manifestPath.EndsWith(".db", StringComparison.OrdinalIgnoreCase);
        }

        public ManifestDataManage(IPhone iphone, string backupPath, string manifestPath)
            : this(backupPath, manifestPath)
        {
            _iphone = iphone;
        }

        #region records
        /// <summary>
        /// The records are loaded on first use and then kept. Removals and size updates change this
        /// list, and only GetBackupCameraRollData clears it for a reread.
        /// </summary>
        private List<MBFileRecord> Records
        {
            get
            {
                if (_records == null)
                {
                    _records = _isDB ? ReadManifestDB(_manifestPath) : ReadMBDB(_manifestPath);
                }
                return _records;
            }
        }

        /// <summary>
        /// A missing file gives an empty list. Only key, domain, path and flags are read, so
        /// FileLength stays 0 and DataHash stays null for these records.
        /// </summary>
        private static List<MBFileRecord> ReadManifestDB(string manifestPath)
        {
            List<MBFileRecord> records = new List<MBFileRecord>();
            if (string.IsNullOrEmpty(manifestPath) || !File.Exists(manifestPath))
            {
                return records;
            }
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + manifestPath + ";Version=3;"))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT fileID, domain, relativePath, flags FROM Files", conn))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        records.Add(new MBFileRecord()
                        {
                            key = reader["fileID"].ToString(),
                            Domain = reader["domain"].ToString(),
                            Path = reader["relativePath"].ToString(),
                            Flag = Convert.ToByte(reader["flags"])
                        });
                    }
                }
            }
            return records;
        }

        private static List<MBFileRecord> ReadMBDB(string manifestPath)
        {
            List<MBFileRecord> records = new List<MBFileRecord>();
            if (string.IsNullOrEmpty(manifestPath) || !File.Exists(manifestPath))
            {
                return records;
            }
            byte[] data = File.ReadAllBytes(manifestPath);
            // Only the four-byte tag is checked. The two bytes after it are skipped by starting at
            // offset 6.
            if (data.Length < 6 || Encoding.ASCII.GetString(data, 0, 4) != "mbdb")
            {
                LogMessager.WriteInfo("Manifest.mbdb header is invalid:" + manifestPath);
                return records;
            }
            int offset = 6;
            // Records follow one another with no count or index, so parsing runs to the end of the
            // data. A record cut short throws.
            while (offset < data.Length)
            {
                MBFileRecord record = new MBFileRecord();
                record.Domain = ReadString(data, ref offset);
                record.Path = ReadString(data, ref offset);
                record.LinkTarget = ReadString(data, ref offset);
                record.DataHash = ReadBytes(data, ref offset);
                record.EncryptionKey = ReadBytes(data, ref offset);
                // Numbers are big-endian, in this fixed order and width. WriteMBDBToTargetPath
                // must write the same sequence, or the file no longer reads back.
                record.Mode = (ushort)ReadUInt(data, ref offset, 2);
                record.Inode = ReadUInt(data, ref offset, 8);
                record.UserId = (uint)ReadUInt(data, ref offset, 4);
                record.GroupId = (uint)ReadUInt(data, ref offset, 4);
                record.LastModified = (uint)ReadUInt(data, ref offset, 4);
                record.LastAccessed = (uint)ReadUInt(data, ref offset, 4);
                record.Created = (uint)ReadUInt(data, ref offset, 4);
                record.FileLength = (long)ReadUInt(data, ref offset, 8);
                record.Flag = data[offset++];
                // The count is one byte, so a record holds at most 255 name/value pairs.
                int propertyCount = data[offset++];
                record.Properties = new byte[propertyCount * 2][];
                for (int i = 0; i < propertyCount * 2; i++)
                {
                    record.Properties[i] = ReadBytes(data, ref offset);
                }
                // Manifest.mbdb stores no file ID, so the key is derived from domain and path.
                record.key = ComputeFileKey(record.Domain, record.Path);
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// Big-endian, so bytes 0x01 0x02 with length 2 give 0x0102 = 258.
        /// </summary>
        private static ulong ReadUInt(byte[] data, ref int offset, int length)
        {
            ulong value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset++];
            }
            return value;
        }

        private static byte[] ReadBytes(byte[] data, ref int offset)
        {
            int length = (int)ReadUInt(data, ref offset, 2);
            // 0xFFFF stands for a null field, while length 0 gives an empty array. Null and empty
            // therefore stay distinct through a write and a reread.
            if (length == 0xFFFF)
            {
                return null;
            }
            byte[] value = new byte[length];
            Array.Copy(data, offset, value, 0, length);
            offset += length;
            return value;
        }

        private static string ReadString(byte[] data, ref int offset)
        {
            byte[] value = ReadBytes(data, ref offset);
            return value == null ? null : Encoding.UTF8.GetString(value);
        }

        /// <summary>
        /// The highest byte goes first, the inverse of ReadUInt. Bits above length * 8 are dropped,
        /// so 258 with length 1 writes only 0x02.
        /// </summary>
        private static void WriteUInt(Stream stream, ulong value, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                stream.WriteByte((byte)(value >> (8 * i)));
            }
        }

        private static void WriteBytes(Stream stream, byte[] value)
        {
            if (value == null)
            {
                WriteUInt(stream, 0xFFFF, 2);
                return;
            }
            // The length takes two bytes and 0xFFFF means null, so a blob must stay under 65535
            // bytes to read back as written.
            WriteUInt(stream, (ulong)value.Length, 2);
            stream.Write(value, 0, value.Length);
        }

        private static void WriteString(Stream stream, string value)
        {
            WriteBytes(stream, value == null ? null : Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// BitConverter gives "A1-B2-..." in upper case. The dashes are removed and the text
        /// lowered, giving 40 lowercase hex digits. The "-" joining domain and path is part of the
        /// hashed text.
        /// </summary>
        private static string ComputeFileKey(string domain, string path)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + path));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// The key needs at least two characters. The file is looked for first in a subfolder named
        /// by the key's first two characters. Otherwise the flat path is returned, even when it
        /// does not exist.
        /// </summary>
        private string GetBackupFilePath(string key)
        {
            string path = Path.Combine(_backupPath, key.Substring(0, 2), key);
            if (File.Exists(path))
            {
                return path;
            }
            return Path.Combine(_backupPath, key);
        }

        /// <summary>
        /// Manifest.mbdb uses the stored length. Manifest.db measures the file on disk, and a
        /// missing file counts as 0.
        /// </summary>
        private long GetRecordSize(MBFileRecord record)
        {
            if (!_isDB)
            {
                return record.FileLength;
            }
            string path = GetBackupFilePath(record.key);
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }
        #endregion

        /// <summary>
        /// The records of domain (null: of every domain) whose device path ends with pathEnd (""
        /// for the whole domain).
        /// </summary>
        public List<MBFileRecord> FindRecords(string domain, string pathEnd)
        {
            // Records with a null path never match. A null pathEnd matches every path.
            return Records.Where(r => (domain == null || r.Domain == domain) && r.Path != null && r.Path.EndsWith(pathEnd ?? "", StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// The local path of a backed-up file: the folder of the backup plus the file's key.
        /// </summary>
        public string GetBackupFilePathByKey(string key)
        {
            return GetBackupFilePath(key);
        }

        #region hash and size of edited files
        /// <summary>
        /// Size and SHA-1 of a backed-up file that was edited.
        /// </summary>
        public void UpdateManifestDBFile(string filePath, out long fileSize, out byte[] fileHash)
        {
            fileSize = 0;
            fileHash = null;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return;
            }
            fileSize = new FileInfo(filePath).Length;
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                fileHash = sha1.ComputeHash(stream);
            }
        }

        /// <summary>
        /// Writes the new size (and digest, where the entry keeps one) into the archived file
        /// entry of Manifest.db.
        /// </summary>
        public void UpdateManifestDB(string fileKey, long fileSize, byte[] fileHash)
        {
            // Manifest.mbdb instances return here unchanged; their records are updated through
            // FindFileKeyItemRecord.
            if (!_isDB || string.IsNullOrEmpty(fileKey) || !File.Exists(_manifestPath))
            {
                return;
            }
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _manifestPath + ";Version=3;"))
                {
                    conn.Open();
                    byte[] blob = null;
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT file FROM Files WHERE fileID = @fileID", conn))
                    {
                        cmd.Parameters.AddWithValue("@fileID", fileKey);
                        blob = cmd.ExecuteScalar() as byte[];
                    }
                    // A key with no row, or a file column that is not a blob, leaves the database
                    // unchanged.
                    if (blob == null)
                    {
                        return;
                    }
                    NSDictionary root = PropertyListParser.Parse(blob) as NSDictionary;
                    NSArray objects = root == null ? null : root.ObjectForKey("$objects") as NSArray;
                    if (objects == null)
                    {
                        return;
                    }
                    // The blob is an archived object graph whose objects sit in "$objects". Only
                    // the first dictionary holding "Size" is treated as the file entry.
                    foreach (NSObject item in objects)
                    {
                        NSDictionary fileEntry = item as NSDictionary;
                        if (fileEntry != null && fileEntry.ContainsKey("Size"))
                        {
                            fileEntry["Size"] = new NSNumber(fileSize);
                            // Digest is replaced only where the entry already holds one as data,
                            // so entries without a digest do not gain one.
                            if (fileHash != null && fileEntry.ObjectForKey("Digest") is NSData)
                            {
                                fileEntry["Digest"] = new NSData(fileHash);
                            }
                            break;
                        }
                    }
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE Files SET file = @file WHERE fileID = @fileID", conn))
                    {
                        cmd.Parameters.AddWithValue("@file", BinaryPropertyListWriter.WriteToArray(root));
                        cmd.Parameters.AddWithValue("@fileID", fileKey);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error, ends here. The caller is not told, and the
                // row keeps its old value.
                LogMessager.WriteInfo("Update Manifest.db failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Manifest.mbdb: true when the stored hash of the record named fileKey differs from the
        /// file; the record then takes the file's size and hash (written by WriteMBDB).
        /// </summary>
        public bool FindFileKeyItemRecord(string fileKey, string filePath)
        {
            MBFileRecord record = Records.FirstOrDefault(r => r.key == fileKey);
            if (record == null || !File.Exists(filePath))
            {
                return false;
            }
            long fileSize;
            byte[] fileHash;
            UpdateManifestDBFile(filePath, out fileSize, out fileHash);
            // A record without a stored hash is compared by length only. Manifest.db records have
            // FileLength 0, so any non-empty file reports a change for them.
            bool isChanged = record.FileLength != fileSize || (record.DataHash != null && !record.DataHash.SequenceEqual(fileHash));
            // The new size and hash stay in memory until WriteMBDB writes the records out.
            if (isChanged)
            {
                record.FileLength = fileSize;
                if (record.DataHash != null)
                {
                    record.DataHash = fileHash;
                }
            }
            return isChanged;
        }
        #endregion

        #region writing
        /// <summary>
        /// Manifest.db is never written here, so false means either that format or a failed write.
        /// FileMode.Create empties the target first, so a failure partway leaves it partly written.
        /// </summary>
        public bool WriteMBDBToTargetPath(string targetPath)
        {
            if (_isDB)
            {
                return false;
            }
            try
            {
                using (FileStream stream = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] header = Encoding.ASCII.GetBytes("mbdb");
                    stream.Write(header, 0, header.Length);
                    // These two bytes are always written as these values. ReadMBDB skips them
                    // without checking.
                    stream.WriteByte(5);
                    stream.WriteByte(0);
                    foreach (MBFileRecord record in Records)
                    {
                        WriteString(stream, record.Domain);
                        WriteString(stream, record.Path);
                        WriteString(stream, record.LinkTarget);
                        WriteBytes(stream, record.DataHash);
                        WriteBytes(stream, record.EncryptionKey);
                        WriteUInt(stream, record.Mode, 2);
                        WriteUInt(stream, record.Inode, 8);
                        WriteUInt(stream, record.UserId, 4);
                        WriteUInt(stream, record.GroupId, 4);
                        WriteUInt(stream, record.LastModified, 4);
                        WriteUInt(stream, record.LastAccessed, 4);
                        WriteUInt(stream, record.Created, 4);
                        WriteUInt(stream, (ulong)record.FileLength, 8);
                        stream.WriteByte(record.Flag);
                        // Properties must hold an even number of blobs. Every blob is written, but
                        // the count is Length / 2, and ReadMBDB reads exactly twice the count
                        // back.
                        byte[][] properties = record.Properties ?? new byte[0][];
                        stream.WriteByte((byte)(properties.Length / 2));
                        foreach (byte[] property in properties)
                        {
                            WriteBytes(stream, property);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write mbdb failed:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the records back over the manifest (Manifest.mbdb; Manifest.db is edited in
        /// place).
        /// </summary>
        public void WriteMBDB()
        {
            if (!_isDB)
            {
                WriteMBDBToTargetPath(_manifestPath);
            }
        }

        public bool ResetWriteRemoveDataMBDB()
        {
            if (_isDB)
            {
                // Manifest.db removals are already committed by RemoveRecords, so only the file's
                // presence is reported.
                return File.Exists(_manifestPath);
            }
            // Manifest.mbdb removals exist only in memory until this rewrite.
            return WriteMBDBToTargetPath(_manifestPath);
        }

        /// <summary>
        /// Keeps a copy of the manifest as it is before the photo records are removed, for the
        /// second restore pass; returns its path, or "" when there is no manifest.
        /// </summary>
        public string BackupDeepManifestMBDBFile()
        {
            if (string.IsNullOrEmpty(_manifestPath) || !File.Exists(_manifestPath))
            {
                return "";
            }
            string deepPath = _manifestPath + ".deep";
            // An earlier copy with the same name is overwritten.
            File.Copy(_manifestPath, deepPath, true);
            return deepPath;
        }
        #endregion

        #region removing records
        private void RemoveRecords(Func<MBFileRecord, bool> match)
        {
            // ToList takes a snapshot, so Records can be changed below while this list is walked.
            List<MBFileRecord> removeList = Records.Where(match).ToList();
            if (removeList.Count == 0)
            {
                return;
            }
            if (_isDB)
            {
                // All deletes share one transaction. If one throws before Commit, disposing the
                // transaction rolls them back and the in-memory list is left as it was.
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _manifestPath + ";Version=3;"))
                {
                    conn.Open();
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM Files WHERE fileID = @fileID", conn, transaction))
                    {
                        SQLiteParameter parameter = cmd.Parameters.Add("@fileID", System.Data.DbType.String);
                        foreach (MBFileRecord record in removeList)
                        {
                            parameter.Value = record.key;
                            cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }
            }
            foreach (MBFileRecord record in removeList)
            {
                Records.Remove(record);
            }
        }

        /// <summary>
        /// StartsWith without a comparison argument is culture- and case-sensitive, so "media/DCIM"
        /// does not match.
        /// </summary>
        private static bool IsPhotoRecord(MBFileRecord record)
        {
            if (record.Domain == CameraRollDomain)
            {
                return true;
            }
            return record.Domain == MediaDomain && record.Path != null &&
                (record.Path.StartsWith("Media/DCIM") || record.Path.StartsWith("Media/PhotoData") || record.Path.StartsWith("Media/PhotoStreamsData"));
        }

        public void RemoveAllPhotoData()
        {
            RemoveRecords(IsPhotoRecord);
        }

        /// <summary>
        /// Drops the Find My settings from the backup, so the restore is not stopped by it.
        /// </summary>
        public void DisposeOpenFindMyDevice()
        {
            // The text is matched anywhere in the path, in any domain, ignoring case.
            RemoveRecords(r => r.Path != null && r.Path.IndexOf("findmydevice", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Drops the record of one backed-up file (by its key), so the restore leaves the file out.
        /// </summary>
        public void RemoveFileRecord(string fileKey)
        {
            RemoveRecords(r => r.key == fileKey);
        }

        public void RemoveFileRecords(ICollection<string> fileKeys)
        {
            // fileKeys is searched once per record, so a HashSet keeps the removal linear.
            RemoveRecords(r => fileKeys.Contains(r.key));
        }

        public void DeleteAppDomain(string domain, bool isDB)
        {
            // This overrides the format chosen from the extension. Records already loaded are not
            // reread for it.
            _isDB = isDB;
            // The domain itself matches, and so do names that extend it after a dash. "AppDomain"
            // also takes "AppDomain-x" but not "AppDomainGroup-x".
            RemoveRecords(r => r.Domain == domain || (r.Domain != null && r.Domain.StartsWith(domain + "-")));
        }
        #endregion

        #region reading sizes
        public List<MBFileRecord> GetBackupCameraRollData(string manifestPath, bool isIOS10Version)
        {
            // This repoints the instance at another manifest. The backup folder becomes the
            // manifest's folder and the cache is dropped, so later calls work on this manifest.
            _manifestPath = manifestPath;
            _backupPath = Path.GetDirectoryName(manifestPath);
            _isDB = isIOS10Version;
            _records = null;
            return Records.Where(r => IsPhotoRecord(r) && !string.IsNullOrEmpty(r.Path)).ToList();
        }

        /// <summary>
        /// For Manifest.db this reads the size of every backed-up file from disk.
        /// </summary>
        public long ComputeBackupSize()
        {
            return Records.Sum(r => GetRecordSize(r));
        }

        public long ComputeCameraRollDomainSize()
        {
            // Unlike IsPhotoRecord, this leaves out Media/PhotoStreamsData, which
            // ComputePhotoStreamSize counts.
            return Records.Where(r => r.Domain == CameraRollDomain || (r.Domain == MediaDomain && r.Path != null && (r.Path.StartsWith("Media/DCIM") || r.Path.StartsWith("Media/PhotoData")))).Sum(r => GetRecordSize(r));
        }

        public long ComputePhotoStreamSize()
        {
            // There is no domain test, so paths with this prefix count in every domain.
            return Records.Where(r => r.Path != null && r.Path.StartsWith("Media/PhotoStreamsData")).Sum(r => GetRecordSize(r));
        }

        public long ComputeAppDomainSize()
        {
            // The prefix also matches names such as "AppDomainGroup-..." and
            // "AppDomainPlugin-...".
            return Records.Where(r => r.Domain != null && r.Domain.StartsWith("AppDomain")).Sum(r => GetRecordSize(r));
        }
        #endregion
    }
}
