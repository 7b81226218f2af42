using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ImobiePodLib;
using mbdbdump;
using ToolsHelper.SysLog;
using BackupManifest = PhoneCleanView.DataAccess.ManifestMBDB.ManifestDataManage;

namespace PhoneCleanUI.DataAccess.ManifestMBDB
{
    /// <summary>
    /// Reads and edits the manifest of a device backup (Manifest.db, or Manifest.mbdb before iOS 10):
    /// which files of which domain the backup holds and where each is stored. Removing data takes
    /// its records out of the manifest, so a restore of the backup leaves it off the device. The
    /// manifest file is read and written by PhoneCleanView's ManifestDataManage; the records to remove
    /// are only marked until ResetWriteRemoveDataMBDB, so a copy kept before then is the whole manifest.
    /// </summary>
    public class ManifestDataManage
    {
        private readonly IPod _ipod;
        private readonly string _backupPath;
        private readonly string _manifestPath;
        private BackupManifest _manifest;
        private List<ManifestDataModel> _records;
        private readonly HashSet<string> _removeKeys = new HashSet<string>();

        public ManifestDataManage(IPod ipod, string backupPath, string manifestPath)
        {
            this._ipod = ipod;
            this._backupPath = backupPath;
            this._manifestPath = manifestPath;
            this._manifest = new BackupManifest(backupPath, manifestPath);
        }

        private bool IsManifestDb
        {
            get { return _manifestPath.EndsWith(".db", StringComparison.OrdinalIgnoreCase); }
        }

        private List<ManifestDataModel> Records
        {
            get
            {
                if (_records == null)
                {
                    _records = _manifest.FindRecords(null, "").Select(r => CreateRecord(r.key, r.Domain, r.Path, IsManifestDb ? r.Flag == 2 : (r.Mode & 0xF000) == 0x4000)).ToList();
                }
                return _records;
            }
        }

        #region 读取

        private ManifestDataModel CreateRecord(string fileKey, string domain, string relativePath, bool isFolder)
        {
            ManifestDataModel model = new ManifestDataModel();
            model.Filekey = fileKey;
            model.Domain = domain;
            model.FilePath = relativePath ?? "";
            string stored = IsManifestDb ? Path.Combine(_backupPath, fileKey.Substring(0, 2), fileKey) : Path.Combine(_backupPath, fileKey);
            model.FileBackUpPath = stored;
            model.IsFileExist = !isFolder && File.Exists(stored);
            model.FileSize = model.IsFileExist ? new FileInfo(stored).Length : 0;
            return model;
        }

        /// <summary>
        /// The files of the backup by domain.
        /// </summary>
        public Dictionary<string, List<ManifestDataModel>> ReadManifestDataBase()
        {
            return Records.GroupBy(r => r.Domain).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// The stored copy of one file of the backup, or "" when the backup does not hold it.
        /// </summary>
        public string GetLocalFilePath(string domain, string relativePath)
        {
            ManifestDataModel record = Records.FirstOrDefault(r => r.Domain == domain && r.FilePath == relativePath && r.IsFileExist);
            return record != null ? record.FileBackUpPath : "";
        }

        public List<string> GetLocalFilePaths(string domain, string folderPath, string extension)
        {
            return Records.Where(r => r.Domain == domain && r.FilePath.StartsWith(folderPath) && r.FilePath.EndsWith(extension) && r.IsFileExist)
                .Select(r => r.FileBackUpPath).ToList();
        }

        public string GetVoicemailDataBase()
        {
            return GetLocalFilePath("HomeDomain", "Library/Voicemail/voicemail.db");
        }

        private List<MBFileRecord> ToFileRecords(IEnumerable<ManifestDataModel> records)
        {
            return records.Where(r => r.IsFileExist).Select(r => new MBFileRecord { Domain = r.Domain, Path = r.FilePath, key = r.Filekey, FileLength = r.FileSize }).ToList();
        }

        private IEnumerable<ManifestDataModel> CameraRollRecords
        {
            get { return Records.Where(r => r.Domain == "CameraRollDomain"); }
        }

        private IEnumerable<ManifestDataModel> PhotoStreamRecords
        {
            get { return Records.Where(r => r.Domain == "MediaDomain" && r.FilePath.StartsWith("Media/PhotoStreamsData")); }
        }

        private IEnumerable<ManifestDataModel> RecordingRecords
        {
            get { return Records.Where(r => r.Domain == "MediaDomain" && r.FilePath.StartsWith("Media/Recordings")); }
        }

        private IEnumerable<ManifestDataModel> MessageRecords
        {
            get { return Records.Where(r => (r.Domain == "HomeDomain" || r.Domain == "MediaDomain") && r.FilePath.StartsWith("Library/SMS")); }
        }

        private IEnumerable<ManifestDataModel> VoiceMailRecords
        {
            get { return Records.Where(r => r.Domain == "HomeDomain" && r.FilePath.StartsWith("Library/Voicemail")); }
        }

        private IEnumerable<ManifestDataModel> AppDomainRecords
        {
            get { return Records.Where(r => r.Domain.StartsWith("AppDomain-")); }
        }

        public List<MBFileRecord> GetCameraRollData()
        {
            return ToFileRecords(CameraRollRecords);
        }

        public List<MBFileRecord> GetPhotoStreamData()
        {
            return ToFileRecords(PhotoStreamRecords);
        }

        public List<MBFileRecord> GetRecordingsData()
        {
            return ToFileRecords(RecordingRecords);
        }

        public long ComputeBackupSize() { return Records.Sum(r => r.FileSize); }
        public long ComputeCameraRollDomainSize() { return CameraRollRecords.Sum(r => r.FileSize); }
        public long ComputePhotoStreamSize() { return PhotoStreamRecords.Sum(r => r.FileSize); }
        public long ComputeRecordingsSize() { return RecordingRecords.Sum(r => r.FileSize); }
        public long ComputeMessageSize() { return MessageRecords.Sum(r => r.FileSize); }
        public long ComputeVoiceMailSize() { return VoiceMailRecords.Sum(r => r.FileSize); }
        public long ComputeAppDomainSize() { return AppDomainRecords.Sum(r => r.FileSize); }

        #endregion

        #region 移除

        private void MarkRemove(IEnumerable<ManifestDataModel> records)
        {
            foreach (ManifestDataModel record in records)
            {
                _removeKeys.Add(record.Filekey);
            }
        }

        public void RemoveAllPhotoData() { MarkRemove(CameraRollRecords.Concat(PhotoStreamRecords)); }
        public void RemoveRecordingsData() { MarkRemove(RecordingRecords); }
        public void RemoveMessageData() { MarkRemove(MessageRecords); }
        public void RemoveVoiceMailData() { MarkRemove(VoiceMailRecords); }
        public void RemoveAppDomainData() { MarkRemove(AppDomainRecords); }
        public void RemoveDomainData(string domain) { MarkRemove(Records.Where(r => r.Domain == domain)); }
        public void RemoveStoredFile(string domain, string storedName) { MarkRemove(Records.Where(r => r.Domain == domain && Path.GetFileName(r.FileBackUpPath) == storedName)); }

        /// <summary>
        /// The stored file names of all records, to tell the files of the backup folder that no
        /// record uses.
        /// </summary>
        public HashSet<string> GetStoredFileNames()
        {
            return new HashSet<string>(Records.Select(r => Path.GetFileName(r.FileBackUpPath)));
        }

        /// <summary>
        /// Keeps the Find My settings out of the restore: a backup that turns Find My on again makes
        /// the restore fail.
        /// </summary>
        public void DisposeOpenFindMyDevice()
        {
            MarkRemove(Records.Where(r => r.Domain == "HomeDomain" && r.FilePath.StartsWith("Library/Preferences/com.apple.mobileme.fmip")));
        }

        /// <summary>
        /// Writes the manifest without the records marked for removal.
        /// </summary>
        public bool ResetWriteRemoveDataMBDB()
        {
            if (_removeKeys.Count == 0 || !File.Exists(_manifestPath))
            {
                return true;
            }
            try
            {
                _manifest.RemoveFileRecords(_removeKeys);
                if (!_manifest.ResetWriteRemoveDataMBDB())
                {
                    return false;
                }
                _records = null;
                _removeKeys.Clear();
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                return false;
            }
        }

        #endregion

        #region 清单副本

        /// <summary>
        /// Keeps a copy of the manifest before it is edited, to restore the whole backup later.
        /// </summary>
        public string BackupDeepManifestMBDBFile()
        {
            string copyPath = Path.Combine(_backupPath, "Manifest-backup.mbdb");
            File.Copy(_manifestPath, copyPath, true);
            return copyPath;
        }

        /// <summary>
        /// A kept copy of the manifest in the backup folder, "" when there is none.
        /// </summary>
        public string GetiMobieBackupManifestFiles(string fileName)
        {
            string copyPath = Path.Combine(_backupPath, fileName);
            return File.Exists(copyPath) ? copyPath : "";
        }

        public void RestoreManifestToiTunesBackup(string manifestCopyPath)
        {
            if (!string.IsNullOrEmpty(manifestCopyPath) && File.Exists(manifestCopyPath))
            {
                SQLiteConnection.ClearAllPools();
                File.Copy(manifestCopyPath, _manifestPath, true);
                _manifest = new BackupManifest(_backupPath, _manifestPath);
                _records = null;
            }
        }

        #endregion
    }
}
