/*
 * Copies the Voice Memos SQLite database (Recordings.db and any -shm and -wal companions) from a
 * connected device into a local temp folder. It reads the ZRECORDING rows into RecordList and adds
 * entries, marked damaged, for files in /Recordings that no row points to. Checked items are
 * deleted from the local copy and from the device, and the edited copy can then be pushed back.
 * ReadRecordingsItems must run first, because it sets _dbPath and _version, which the delete,
 * copy-back and verify methods read. All database work shares the single _recordConn field, so
 * each method opens it, uses it and closes it before the next call opens it again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using ImobiePodLib;
using IPhoneConnector;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.VoiceMemos
{
    public class RecordingManage
    {
        #region Fileds

        /// <summary>
        /// Device-side paths, resolved by _ipod.FileSystem. The -shm and -wal entries are SQLite's
        /// shared-memory and write-ahead-log files for the same database.
        /// </summary>
        private string _deviceDBPath = "/Recordings/Recordings.db";
        private string _deviceDBSHM = "/Recordings/Recordings.db-shm";
        private string _deviceDBWAL = "/Recordings/Recordings.db-wal";
        /// <summary>
        /// Local path of the copied database. ReadRecordingsItems sets it, and
        /// UpdateSourceDataBaseName later points it at a renamed Recordings1.db copy. It stays ""
        /// when no copy was made.
        /// </summary>
        private string _dbPath = "";
        /// <summary>
        /// Local path of the second, fresh copy taken by VerifyVoiceMemosRecording.
        /// VerifyVoiceMemosDB compares its row count with the one at _dbPath.
        /// </summary>
        private string _newdbPath = "";
        private IPod _ipod;
        /// <summary>
        /// One connection is reused by every query. ConnectionDB replaces it and DisconnectionDB
        /// closes it, but the field is not cleared afterwards.
        /// </summary>
        private SQLiteConnection _recordConn;
        /// <summary>
        /// First digit of the device OS version, stored by CreateSqlString. CreateDeleteRecordSql
        /// reads it, so a read must happen before a delete.
        /// </summary>
        private int _version;

        #endregion

        #region Properties

        /// <summary>
        /// The setter swaps in a whole list, while ReadRecordingsItems clears and refills whatever
        /// list is current. Selection for deletion is read from each item's IsChecked.
        /// </summary>
        public List<RecordingModel> RecordList
        {
            get { return _recordList; }
            set { _recordList = value; }
        }

        private List<RecordingModel> _recordList = new List<RecordingModel>();

        #endregion

        #region Constructor

        public RecordingManage(IPod ipod)
        {
            // Most device calls dereference _ipod. Only some methods check it for null first.
            _ipod = ipod;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Connection DataBase
        /// </summary>
        /// <returns></returns>
        private bool ConnectionDB(string dbpath)
        {
            // Returns true only when the file exists locally and opens. A missing path is logged
            // and returns false. An exception is logged, leaves result false and drops the
            // connection.
            var result = false;
            try
            {
                if ( !String.IsNullOrEmpty(dbpath) && File.Exists(dbpath))
                {
                    // The path is concatenated straight into the connection string. SQLite version
                    // 3 is requested.
                    _recordConn = new SQLiteConnection("Data Source=" + dbpath + ";Version=3;");
                    _recordConn.Open();
                    result = true;
                }
                else
                {
                    LogMessager.WriteInfo("RadioDB Local File Not Exist!");
                    result = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                    LogMessager.LogMessageType.Error);
                _recordConn.Dispose();
                _recordConn = null;
            }
            return result;
        }


        /// <summary>
        /// Disconnection DataBase
        /// </summary>
        private void DisconnectionDB()
        {
            // Closes and disposes but leaves the reference set, so a later ConnectionDB call
            // creates a fresh object.
            if (_recordConn != null)
            {
                _recordConn.Close();
                _recordConn.Dispose();
            }
        }


        /// <summary>
        /// Create Select SqlString
        /// </summary>
        /// <returns></returns>
        private string CreateSqlString()
        {
            // Returns "" for any version outside 5–7. For example, "7.1" gives 7 and the SELECT
            // below, while "10.3" gives 1 and an empty string. An empty string makes
            // ReadRecordingsItems stop before opening the database.
            StringBuilder sbQuery = new StringBuilder();
            _version = GetDeviceIosVersion();
            LogMessager.WriteInfo("Device Ios Version:" + _version);
            switch (_version)
            {
                case 5:
                case 6:
                case 7:
                    // Column order matters, because ReadRecordingsItems reads ZDATE by ordinal 2.
                    sbQuery.Append(
                        "SELECT Z_PK,ZITUNESPERSISTENTID,ZDATE,ZDURATION,ZCUSTOMLABEL,ZPATH FROM ZRECORDING");
                    break;
                case 4:
                    break;
            }

            return sbQuery.ToString();
        }

        /// <summary>
        /// Read Recordings Items
        /// </summary>
        public void ReadRecordingsItems()
        {
            // if RecordList Is not Empty，remove the item.
            if (RecordList.Count > 0)
            {
                // Cleared in place, so anyone holding a reference to the list sees it empty out
                // and refill.
                RecordList.Clear();
            }
            // Copies the device database locally first. If that fails, _dbPath is "" and
            // ConnectionDB returns false, which leaves RecordList empty.
            _dbPath = VoiceMemosDBFromDevice();
            string sqlString = CreateSqlString();
            if (String.IsNullOrEmpty(sqlString))
            {
                // Returning here skips both the database read and the damaged-file scan.
                return;
            }
            if (ConnectionDB(_dbPath))
            {
                using (SQLiteCommand query = new SQLiteCommand(sqlString, _recordConn))
                {
                    using (SQLiteDataReader sdr = query.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            RecordingModel record = new RecordingModel();
                            // SQLite returns DBNull rather than null for NULL columns, so these
                            // checks compare against DBNull.Value.
                            record.Zpk = sdr["Z_PK"] != DBNull.Value ? Convert.ToInt32(sdr["Z_PK"]) : 0;
                            // The persistent id is parsed from its string form, so a value that
                            // does not fit a 64-bit integer throws out of the loop.
                            record.Pid = sdr["ZITUNESPERSISTENTID"] != DBNull.Value ? Int64.Parse(sdr["ZITUNESPERSISTENTID"].ToString()) : 0;
                            decimal cDate = 0;
                            try
                            {
                                // ZDATE is read by position (index 2 in the SELECT). Any read
                                // failure, such as a NULL or non-numeric value, falls back to 0. A
                                // value of 0 later gives an empty fallback label.
                                cDate = sdr.GetDecimal(2);
                            }
                            catch
                            {
                                cDate = 0;
                            }
                            record.Zdate = cDate;
                            // A stored duration of -1 marks a paused memo. Any other value,
                            // including 0 for NULL, counts as not paused.
                            double duration = sdr["ZDURATION"] != DBNull.Value ? Convert.ToDouble(sdr["ZDURATION"].ToString()) : 0;
                            // duration：-1 whether it’s a paused voice
                            if (duration == -1)
                            {
                                record.IsPaused = true;
                            }
                            else
                            {
                                record.IsPaused = false;
                            }
                            record.Duration = duration;
                            // When the label is empty, CorrectCustomLabel substitutes the
                            // recording timestamp formatted as "yyyyMMdd HHmmss".
                            string ComustLabel = sdr["ZCUSTOMLABEL"] != null ? sdr["ZCUSTOMLABEL"].ToString() : "";
                            record.CustomLabel = CorrectCustomLabel(ComustLabel, cDate);
                            string path = sdr["ZPATH"] != null ? sdr["ZPATH"].ToString() : "";
                            // Turns the absolute device path stored in ZPATH into one the device
                            // file system resolves. For example,
                            // "/var/mobile/Media/Recordings/a.m4a" becomes "/Recordings/a.m4a".
                            record.Path = ReplaceRecordingPath(path);
                            // verify Is_Recording
                            var isRecord = VerifyIsRecording(record.Path);
                            if (isRecord)
                            {
                                record.IsPaused = false;
                            }
                            if (!isRecord && !isRecord)
                            {
                                record.FileSize = GetRecordingSize(record.Path);
                            }
                            record.IsRecording = isRecord;
                            RecordList.Add(record);
                        }
                    }
                }
                // The connection is closed before the device scan, which does not use the
                // database.
                DisconnectionDB();
                // Find device recording file(Other Format)
                FindDeviceIsDamageRecordings();
            }
        }

        /// <summary>
        /// Find device recording file(Other Format).
        /// </summary>
        private void FindDeviceIsDamageRecordings()
        {
            // Runs after the database rows are loaded, because it adds only files that none of
            // those rows already cover.
            string currentPath = "/Recordings";
            // Both the phone object and _ipod.FileSystem are used here. Without a phone object, no
            // damaged entries are added.
            var phone = RestoreTools.GetiPhoneObject(_ipod);
            if (phone == null)
            {
                return;
            }
            bool isExist = _ipod.FileSystem.DirectoryExists(currentPath);
            if (isExist)
            {
                List<IPhoneFileInfo> files = phone.GetItemsInDirectory(currentPath, DirectoryItems.Files);
                if (files != null && files.Count > 0)
                {
                    List<IPhoneFileInfo> damageFiles = null;
                    try
                    {
                        //This is a prompt, when the m4a file is damage, but the corresponding. Mov and. Waveform file still exist
                        damageFiles = files.FindAll(f => !String.IsNullOrEmpty(f.Path) && (f.Path.Contains(".m4a") || f.Path.Contains(".mov") || f.Path.Contains(".waveform")));
                    }
                    catch
                    {
                        damageFiles = null;
                    }
                    if (damageFiles != null && damageFiles.Count > 0)
                    {
                        // Remove Duplicates and get new List.
                        string fileName = "";
                        foreach (IPhoneFileInfo file in damageFiles)
                        {
                            try
                            {
                                // Strips every known extension to get a base name. For example,
                                // "memo1.m4a", "memo1.mov" and "memo1.waveform" all become
                                // "memo1". Any record path containing "memo1" then suppresses all
                                // three.
                                fileName = !String.IsNullOrEmpty(file.Name) ? file.Name.Replace(".m4a", "").Replace(".mov", "").Replace(".waveform", "") : "";
                                // Damaged items added earlier in this loop are also searched. Once
                                // "memo1.m4a" is added, its .mov and .waveform siblings match it
                                // and are skipped, so a base name yields at most one damaged
                                // entry.
                                var findF = RecordList.Find(r => !String.IsNullOrEmpty(r.Path) && r.Path.Contains(fileName));
                                if (findF == null)
                                {
                                    RecordingModel damageRm = new RecordingModel();
                                    damageRm.IsDamage = true;
                                    damageRm.Path = file.Path;
                                    // A lone .waveform keeps its full file name as its label.
                                    // Other files use the stripped base name.
                                    if (file.Name.EndsWith(".waveform"))
                                    {
                                        damageRm.CustomLabel = file.Name;
                                    }
                                    else
                                    {
                                        damageRm.CustomLabel = fileName;
                                    }
                                    // The file's last-edited value fills the date slot that
                                    // database rows take from ZDATE.
                                    damageRm.Zdate = (decimal)file.LastEdited;
                                    damageRm.FileSize = file.Size;
                                    RecordList.Add(damageRm);
                                }
                            }
                            catch
                            {
                                // An exception skips only this file, and the loop continues.
                                fileName = "";
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Delete Recordings Items
        /// </summary>
        public bool DeleteRecordingsItems()
        {
            // 0:false
            int resuleNumber = 0;
            // resuleNumber ends up as 1 when damaged files were handled, then is overwritten by
            // the row count if the delete statement runs. For example, one damaged and one normal
            // item with 0 rows deleted gives false.
            if (RecordList != null && RecordList.Count > 0)
            {
                // ischeck true
                List<RecordingModel> checkRecordList = RecordList.FindAll(r => r.IsChecked == true);
                if (checkRecordList != null && checkRecordList.Count > 0)
                {
                    // Damaged items have no database row, so only their files are removed.
                    List<RecordingModel> damageCheckRecordList = checkRecordList.FindAll(c => c.IsDamage == true);
                    if(damageCheckRecordList!=null&&damageCheckRecordList.Count>0)
                    {
                        // is damage Recordings
                        DeleteDeviceFiles(damageCheckRecordList);
                        resuleNumber = 1;
                    }
                    // not damage Recordings
                    List<RecordingModel> notDamageCheckRecordList = checkRecordList.FindAll(c => c.IsDamage == false);
                    if (notDamageCheckRecordList != null && notDamageCheckRecordList.Count > 0)
                    {
                        int deletedRows = 0;
                        // create where sql
                        string subSql = CreateConditionsSql(notDamageCheckRecordList);
                        // create delete db sql
                        string deleteRecordsSql = CreateDeleteRecordSql(subSql);
                        // Connection Database
                        if (!String.IsNullOrEmpty(deleteRecordsSql) && ConnectionDB(_dbPath))
                        {
                            using (SQLiteCommand query = new SQLiteCommand(deleteRecordsSql, _recordConn))
                            {
                                deletedRows = query.ExecuteNonQuery();
                                resuleNumber = deletedRows;
                            }
                            DisconnectionDB();
                        }
                        // Device audio files are removed only after the database delete reported
                        // affected rows, so a failed or empty delete leaves the files in place.
                        if (deletedRows > 0)
                        {
                            // Delete Recordings File
                            DeleteDeviceFiles(notDamageCheckRecordList);
                        }
                    }
                }
            }
           
            //resuleNumber>0 is success ,is -1 false
            if (resuleNumber <= 0)
            {
                // Also reached when nothing was checked or RecordList is empty.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete device file
        /// </summary>
        /// <param name="CheckRecordList">ckeck list</param>
        private void DeleteDeviceFiles(List<RecordingModel> CheckRecordList)
        {
            // Files that no longer exist on the device are skipped silently. An error on one item
            // is logged and the loop goes on.
            foreach (RecordingModel item in CheckRecordList)
            {
                // Recordings
                if (_ipod.FileSystem.FileExists(item.Path))
                {
                    try
                    {
                        _ipod.FileSystem.DeleteFile(item.Path);
                        if (item.Path.EndsWith(".m4a"))
                        {
                            //file name should be Consistent for waveform files.
                            string waveformFile = item.Path.Replace(".m4a", ".waveform");
                            if (_ipod.FileSystem.FileExists(waveformFile))
                            {
                                _ipod.FileSystem.DeleteFile(waveformFile);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Delete File Error." + ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// Create Delete SqlString
        /// </summary>
        /// <returns></returns>
        private string CreateDeleteRecordSql(string whereSql)
        {
            // An empty key list returns "", which makes DeleteRecordingsItems skip the database
            // step.
            if (String.IsNullOrEmpty(whereSql))
            {
                return "";
            }
            StringBuilder sbQuery = new StringBuilder();
            switch (_version)
            {
                case 5:
                case 6:
                case 7:

                    // For versions 5–7 the result is "DELETE FROM ZRECORDING WHERE Z_PK IN
                    // (3,7,12)". For other values of _version, only "(3,7,12)" is built.
                    sbQuery.Append("DELETE FROM ZRECORDING WHERE Z_PK IN ");
                    break;
                case 4:

                    break;
            }
            
            sbQuery.Append("(");
            sbQuery.Append(whereSql);
            sbQuery.Append(")");
            return sbQuery.ToString();
        }

        /// <summary>
        /// Create Conditions Sql Parameters.
        /// </summary>
        /// <param name="CheckRecordList"></param>
        /// <returns></returns>
        private string CreateConditionsSql(List<RecordingModel> CheckRecordList)
        {
            StringBuilder sbSql = new StringBuilder();
            if (CheckRecordList!=null && CheckRecordList.Count > 0)
            {
                foreach (var item in CheckRecordList)
                {
                    // Keys are appended as integers, so only numbers and commas go into the
                    // statement text.
                    sbSql.Append(item.Zpk);
                    sbSql.Append(",");
                }
            }
            string str = sbSql.ToString();
            if (!String.IsNullOrEmpty(str)&&str.EndsWith(","))
            {
                // Drops the trailing comma. For example, "3,7,12," becomes "3,7,12". An empty list
                // stays "".
                str = str.Remove(str.Length - 1, 1);
            }
            return str;
        }

        /// <summary>
        /// Correct CustomLabel
        /// </summary>
        private string CorrectCustomLabel(string customLabel, decimal cdate)
        {
            // A non-empty stored label is kept unchanged.
            if (String.IsNullOrEmpty(customLabel))
            {
                customLabel = ConvertDate(cdate);
            }
            return customLabel;
        }

        /// <summary>
        /// Convert date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string ConvertDate(decimal date)
        {
            string customLabel = "";
            if (date != 0)
            {
                // The decimal is truncated to uint before being passed to the library's 2001-based
                // timestamp helper. The label uses the format "yyyyMMdd HHmmss".
                customLabel = ImobiePodLib.Parsers.Helpers.GetDateTimeFromTimeStamp2001((uint)date).ToString("yyyyMMdd HHmmss");
            }
            else
            {
                customLabel = "";
            }
            return customLabel;
        }

        /// <summary>
        /// Replace Path
        /// </summary>
        /// <param name="RecordPath"></param>
        /// <returns></returns>
        private string ReplaceRecordingPath(string RecordPath)
        {
            string resultStr = "";
            if (!String.IsNullOrEmpty(RecordPath))
            {
                // Only the "/var/mobile/Media" prefix text is removed, and any other path passes
                // through unchanged. An empty or null input gives "".
                resultStr = RecordPath.Replace("/var/mobile/Media", "");
            }
            return resultStr;
        }

        /// <summary>
        /// Verify whether is Recording
        /// </summary>
        /// <param name="recordingPath"></param>
        /// <returns></returns>
        public Boolean VerifyIsRecording(string recordingPath)
        {
            bool isRecording = false;
            if (!String.IsNullOrEmpty(recordingPath))
            {
                try
                {
                    // Looks for the .mov twin of an .m4a path. A path without ".m4a" is checked as
                    // it is.
                    recordingPath = recordingPath.Replace(".m4a", ".mov");
                    if (_ipod.FileSystem.FileExists(recordingPath))
                    {
                        isRecording = true;
                    }
                }
                catch
                {
                    // A device error is treated as not recording.
                    isRecording = false;
                }
            }

            return isRecording;
        }

        /// <summary>
        /// Get Recordings File Length
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        private long GetRecordingSize(string Path)
        {
            long length = 0;
            // Returns 0 when the path is empty, the file is missing or the length call throws.
            if (!String.IsNullOrEmpty(Path) && _ipod.FileSystem.FileExists(Path))
            {
                try
                {
                    length = _ipod.FileSystem.GetFileLength(Path);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Get Recordings File Length Error." + ex.Message);
                }
            }
            return length;
        }

        /// <summary>
        /// Get Device Ios Version
        /// </summary>
        /// <returns></returns>
        private int GetDeviceIosVersion()
        {
            // 0 is false
            int version = 0;
            if (_ipod != null)
            {
                // Only the first character is parsed. For example, "6.1.3" gives 6 and "10.2"
                // gives 1. A null _ipod, or a non-digit first character, gives 0.
                string osVersion = _ipod.DeviceInfo.Version;
                try
                {
                    version = Convert.ToInt32(osVersion[0].ToString());
                }
                catch (Exception)
                {
                    version = 0;
                }
                return version;
            }
            else
            {
                return version;
            }
        }

        /// <summary>
        /// Get Device Temp Directory
        /// </summary>
        /// <returns></returns>
        private string GetTempDirectoryPath()
        {
            // Prefers the application temp folder and falls back to the device session's temp
            // path. The directory is created when missing.
            string tempFilesPath = ToolsHelpeView.GetTempFolderPath();
            if (string.IsNullOrEmpty(tempFilesPath))
            {
                tempFilesPath = _ipod.Session.TempFilesPath;
            }
            if (!Directory.Exists(tempFilesPath))
            {
                Directory.CreateDirectory(tempFilesPath);
            }
            return tempFilesPath;
        }

        /// <summary>
        /// Copy VoiceMemos(Recordings) DB From Device.
        /// </summary>
        private string VoiceMemosDBFromDevice()
        {
            string dbPath = "";
            if (_ipod != null)
            {
                // 获取当前文件夹
                string dirPath = GetTempDirectoryPath();
                // When the device has no Recordings.db, nothing is copied and "" is returned.
                var fileIsExist = _ipod.FileSystem.FileExists(_deviceDBPath);
                if (fileIsExist)
                {
                    dbPath = Path.Combine(dirPath, "Recordings.db");
                    try
                    {
                        if (File.Exists(dbPath))
                        {
                            // The old local copy is deleted before copying. When _dbPath still
                            // points at this file name, its previous contents are lost, which is
                            // why UpdateSourceDataBaseName renames it first.
                            File.Delete(dbPath);
                        }
                        // Local
                        _ipod.FileSystem.CopyFileFromDevice(_deviceDBPath, dbPath);

                        // copy db-shm
                        if (_ipod.FileSystem.FileExists(_deviceDBSHM))
                        {
                            string dbShmPath = Path.Combine(dirPath, "Recordings.db-shm");
                            if (File.Exists(dbShmPath))
                            {
                                File.Delete(dbShmPath);
                            }
                            // Local
                            _ipod.FileSystem.CopyFileFromDevice(_deviceDBSHM, dbShmPath);
                        }

                        // copy db-wal
                        if (_ipod.FileSystem.FileExists(_deviceDBWAL))
                        {
                            string dbWalPath = Path.Combine(dirPath, "Recordings.db-wal");
                            if (File.Exists(dbWalPath))
                            {
                                File.Delete(dbWalPath);
                            }
                            // Local
                            _ipod.FileSystem.CopyFileFromDevice(_deviceDBWAL, dbWalPath);
                        }
                        // Copy Recordings.db File After,Remove The Device Original File.
                        string deviceVersion = _ipod.DeviceInfo.Version;
                        if (!String.IsNullOrEmpty(deviceVersion))
                        {
                            //ios6.2 The local Recordings.db will disappear when repair command..
                            //ios5.1.1 The local Recordings.db will disappear when repair command.
                            if (deviceVersion.StartsWith("6.") || deviceVersion.StartsWith("5."))
                            {
                                if (_ipod.FileSystem.FileExists(_deviceDBPath))
                                {
                                    _ipod.FileSystem.DeleteFile(_deviceDBPath);
                                    _ipod.FileSystem.CopyFileToDevice(dbPath, _deviceDBPath);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any copy failure returns "", so callers find no local database and read
                        // nothing.
                        dbPath = "";
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                            LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Recordings.db File Is Not Exist.");
                }
            }
            else
            {
                LogMessager.WriteInfo("IPod Object Is Null.");
            }
            return dbPath;
        }


        /// <summary>
        /// Verify VoiceMemos DB IS Exist.
        /// </summary>
        /// <returns></returns>
        public bool VerifyVoiceMemosDataBase()
        {
            //false:not;true:exist
            bool result = false;
            if (_ipod == null)
            {
                return result;
            }
            // Checks only that the device file exists, not that it opens as a database.
            if (_ipod.FileSystem.FileExists(_deviceDBPath))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            LogMessager.WriteInfo("Voice Memos DB Exist:" + result);
            return result;
        }

        /// <summary>
        /// Copy VoiceMemos DB from computer.
        /// </summary>
        public void VoiceMemosDBFromComputer()
        {
            // cp local->device memory
            if ( _ipod != null)
            {
                // Requires a prior ReadRecordingsItems or VerifyVoiceMemosRecording, because those
                // set _dbPath. Note that after VerifyVoiceMemosRecording, _dbPath points at
                // Recordings1.db.
                if (!String.IsNullOrEmpty(_dbPath) && File.Exists(_dbPath))
                {
                    try
                    {
                        // The device's -shm and -wal are removed before the replacement goes in,
                        // so a leftover write-ahead log from the old database is not paired with
                        // the new file.
                        if (_ipod.FileSystem.FileExists(_deviceDBSHM))
                        {
                            _ipod.FileSystem.DeleteFile(_deviceDBSHM);
                        }
                        if (_ipod.FileSystem.FileExists(_deviceDBWAL))
                        {
                            _ipod.FileSystem.DeleteFile(_deviceDBWAL);
                        }
                        if (_ipod.FileSystem.FileExists(_deviceDBPath))
                        {
                            _ipod.FileSystem.DeleteFile(_deviceDBPath);
                        }
                        // copy file to device.
                        _ipod.FileSystem.CopyFileToDevice(_dbPath, _deviceDBPath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                            LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Copy dbPath Is Null.");
                    return;
                }
            }
            else
            {
                LogMessager.WriteInfo("IPod Object Is Null.");
            }
        }

        /// <summary>
        /// Update Source DataBase Name
        /// </summary>
        private void UpdateSourceDataBaseName()
        {
            // cp local->local(rename Recordings1.db)
            try
            {
                // Copies the current local database to Recordings1.db and repoints _dbPath there.
                // The next VoiceMemosDBFromDevice call then overwrites Recordings.db without
                // losing this copy.
                if (File.Exists(_dbPath))
                {
                    string copyDBPath = _dbPath.Replace("Recordings.db", "Recordings1.db");
                    if (File.Exists(copyDBPath))
                    {
                        File.Delete(copyDBPath);
                    }
                    File.Copy(_dbPath, copyDBPath);
                    // From here on, every use of _dbPath (VerifyVoiceMemosDB,
                    // VoiceMemosDBFromComputer, DeleteRecordingsItems) reads the renamed copy.
                    _dbPath = copyDBPath;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                      LogMessager.LogMessageType.Error);
            }

        }

        /// <summary>
        /// Verify VoiceMemos Recording Is Exist In VoiceMemos App.
        /// </summary>
        /// <returns></returns>
        public bool VerifyVoiceMemosRecording()
        {
            bool result = false;
            int nagtiveNumber = -1;
            // Preserves the earlier copy before fetching a fresh one into _newdbPath.
            // VerifyVoiceMemosDB relies on having both copies.
            UpdateSourceDataBaseName();
            _newdbPath = VoiceMemosDBFromDevice();
            try
            {
                if (ConnectionDB(_newdbPath))
                {
                    // Negative durations mark memos that are paused or unfinished, as in
                    // ReadRecordingsItems.
                    string querySqlString = "select Count(z_PK) from ZRECORDING WHERE ZDURATION<0";
                    using (SQLiteCommand query = new SQLiteCommand(querySqlString, _recordConn))
                    {
                        object obj = query.ExecuteScalar();
                        if (obj != null)
                        {
                            nagtiveNumber = Convert.ToInt32(obj);
                        }
                    }
                    DisconnectionDB();
                }
            }
            catch (Exception ex)
            {
                nagtiveNumber = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                    LogMessager.LogMessageType.Error);
                
            }
            // A failed open also leaves the count at -1, so both a missing copy and a query error
            // throw instead of returning false.
            if (nagtiveNumber == -1)
            {
                throw new Exception("Sqlite DataBase Exception.");
            }

            // True means at least one recording in the fresh copy has a negative duration.
            if (nagtiveNumber > 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Verify VoiceMemos DB Is
        /// </summary>
        /// <returns></returns>
        public bool VerifyVoiceMemosDB()
        {
            bool result = false;
            //Source db
            int resourceDBNumber = QueryRecordingCount(_dbPath);
            if (resourceDBNumber == -1)
            {
                return false;
            }
            // new db
            int newDBNumber = QueryRecordingCount(_newdbPath);
            if (newDBNumber == -1)
            {
                return false;
            }
            // Equal row counts in the saved copy and the fresh device copy are taken as a match.
            // For example, 5 and 5 give true, and 5 and 4 give false.
            if (resourceDBNumber == newDBNumber)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Query Recording Count
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        private int QueryRecordingCount(string dbPath)
        {
            //0:null;-1:exception
            int resultNumber = 0;
            // A missing file gives -1. A file that exists but fails to open gives 0, because the
            // connect branch is skipped.
            if (!String.IsNullOrEmpty(dbPath) && File.Exists(dbPath))
            {
                //Source db
                if (ConnectionDB(dbPath))
                {
                    try
                    {
                        string querySqlString = "select Count(z_PK) from ZRECORDING";
                        using (SQLiteCommand query = new SQLiteCommand(querySqlString, _recordConn))
                        {
                            object obj = query.ExecuteScalar();
                            if (obj != null)
                            {
                                // ExecuteScalar on COUNT returns the number of rows. Only a thrown
                                // error gives -1.
                                resultNumber = Convert.ToInt32(obj);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        resultNumber = -1;
                        LogMessager.WriteInfo("Query Recording Error.Exception:" + ex.Message);
                    }
                    // The connection is closed after both success and error, so the next call can
                    // reopen the shared field.
                    DisconnectionDB();
                }
            }
            else
            {
                resultNumber = -1;
            }

            return resultNumber;
        }

        #endregion
    }
}
