/*
 * Finds radio listening history on a connected device and deletes the entries that are checked. A
 * scan copies Radio.db and its -wal and -shm side files into a per-device temp folder, then reads
 * history rows from that local copy into RadioHistoryList, picking the table pair by the device's
 * major version. The clean step runs DELETE statements against the same local copy, closes it,
 * uploads the database and side files over the device copies and removes the local files. Scanning
 * has to come first, because cleaning relies on the local paths and the list that the scan fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.IO;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    public class RadioTempJunk : AbstractDeviceJunk
    {
        #region 全局变量
        /// <summary>
        /// Every query and delete uses this connection. ConnDatabase replaces it and CloseDataBase
        /// disposes it, so each count or load opens and closes its own connection, while the clean
        /// step keeps one open across all of its deletes.
        /// </summary>
        private SQLiteConnection _radioConnection;//打开数据库连接
        private IPhone _iphone = null;
        /// <summary>
        /// Local copy paths set by CopyRadioDBToPC. An empty _localDBPath marks the copy as
        /// unusable and makes ConnDatabase return false.
        /// </summary>
        private string _localDBPath = "";
        private string _localSHMPath = "";
        private string _localWALPath = "";
        /// <summary>
        /// Per-device folder for the local copies, created from the device serial number.
        /// </summary>
        string _tempPath = "";
        #endregion
        /// <summary>
        /// With no device, this only reports completion. If no temp folder could be made, it
        /// returns before NoticeScanComplete is reached.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                string imdeviceId = _iphone.DeviceBaseInfo.SerialNumber;
                _tempPath = ToolsHelperView.CreateLargeDataTempForder(imdeviceId, "Radio");
                if (string.IsNullOrEmpty(_tempPath))
                {
                    return;
                }
                CheckSuspendThread();
                // The copy has to happen before querying, because every query reads only the local
                // file and never the device.
                CopyRadioDBToPC();
                QueryRadioDataBase();
            }
            NoticeScanComplete();
        }

        #region 打开，关闭数据库
        /// <summary>
        /// Opens the local copy, so SQL never runs against the device file. Returns false when the
        /// path is empty or the file is gone, which is the case after a side-file copy failure in
        /// CopyRadioDBToPC. An exception while opening is logged and also gives false.
        /// </summary>
        public bool ConnDatabase()
        {
            bool bRes = false;
            try
            {
                if (!String.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
                {
                    _radioConnection = new SQLiteConnection("Data Source=" + _localDBPath + ";Version=3;");
                    _radioConnection.Open();
                    bRes = true;
                }
                else
                {
                    LogMessager.WriteInfo("RadioDB Local File Not Exist!");
                    bRes = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                _radioConnection.Dispose();
                _radioConnection = null;
            }
            return bRes;
        }
        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseDataBase()
        {
            // Does nothing when no connection was ever created.
            if (_radioConnection != null)
            {
                _radioConnection.Close();
                _radioConnection.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Chooses the schema by major version. For example, "7.1.2" gives Major 7 and the
        /// ZSKIPHISTORY/ZSTATION path, while "6.1.3" gives 6 and the ZTRACKHISTORY/ZTRACK path.
        /// </summary>
        private void QueryRadioDataBase()
        {
            if (_iphone != null)
            {
                Version version = new Version(_iphone.ProductVersion);
                // Errors on the newer path are logged here. The older path has no catch, so its
                // exceptions reach whoever called ScanJunkFilesData.
                if (version.Major >= 7)
                {
                    try
                    {
                        QueryRadioiOSHightDataBase();
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    QueryRadioiOSLowDataBase();
                }
            }
        }

        /// <summary>
        /// 查询历史数量
        /// </summary>
        /// <returns></returns>
        private int QueryHistoryCount()
        {
            // Counts ZTRACKHISTORY rows to use as the progress denominator on the older schema.
            // Returns 0 when the local copy cannot be opened.
            int historyCount = 0;
            StringBuilder stb = new StringBuilder();
            stb.Append("SELECT COUNT(Z_PK) FROM ZTRACKHISTORY ");
            if (ConnDatabase())
            {
                using (var selectCmd = new SQLiteCommand(stb.ToString(), _radioConnection))
                {
                    object countObj = selectCmd.ExecuteScalar();
                    if (countObj != null)
                    {
                        historyCount = countObj != null ? Convert.ToInt32(countObj) : 0;
                    }
                }
                CloseDataBase();
            }
            return historyCount;
        }

        /// <summary>
        /// 查询历史数量
        /// </summary>
        /// <returns></returns>
        private int QueryiOSHightHistoryCount()
        {
            // The same count, taken against ZSKIPHISTORY for the newer schema.
            int historyCount = 0;
            StringBuilder stb = new StringBuilder();
            stb.Append("SELECT COUNT(Z_PK) FROM ZSKIPHISTORY");
            if (ConnDatabase())
            {
                using (var selectCmd = new SQLiteCommand(stb.ToString(), _radioConnection))
                {
                    object countObj = selectCmd.ExecuteScalar();
                    if (countObj != null)
                    {
                        historyCount = countObj != null ? Convert.ToInt32(countObj) : 0;
                    }
                }
                CloseDataBase();
            }
            return historyCount;
        }

        private void QueryRadioiOSHightDataBase()
        {
            // Loads newer-schema history. For each ZSKIPHISTORY row joined to its ZSTATION row,
            // the seed name becomes the artist, the station name the title and the station
            // description the station name.
            CurrCount = 0;
            try
            {
                // If counting throws, the error is only logged and TotalCount keeps whatever value
                // it held before.
                TotalCount = QueryiOSHightHistoryCount();
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            // Zero means there is nothing to load, and it also keeps the progress ratio below from
            // using a zero denominator.
            if (TotalCount == 0)
            {
                return;
            }

            // An existing list is kept, so rows are added to whatever it already holds.
            if (RadioHistoryList == null)
            {
                RadioHistoryList = new List<RadioHistoryModel>();
            }
            //获取数据 			
            StringBuilder strSql = new StringBuilder();
            // This is an inner join on a.ZSTATION_ID, so history rows with no matching station are
            // not returned and TotalCount can be larger than the number of rows read.
            strSql.Append("Select a.Z_PK as historyPk,b.Z_PK,b.ZCORE_SEED_NAME,b.ZNAME,b.ZSTATION_DESCRIPTION FROM ZSKIPHISTORY AS a,ZSTATION as b WHERE b.Z_PK = a.ZSTATION_ID;");

            if (ConnDatabase())
            {
                using (SQLiteCommand selectCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
                {
                    using (SQLiteDataReader reader = selectCmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                RadioHistoryModel rhm = new RadioHistoryModel();
                                rhm.HistoryPK = reader["historyPk"] != null ? Convert.ToInt32(reader["historyPk"]) : 0;
                                // Marks the entry so that CleanJunkFilesData deletes it from
                                // ZSKIPHISTORY and ZSTATION.
                                rhm.IsiOSHight = true;
                                // On this schema TrackID carries the station's Z_PK, and the
                                // delete step removes that ZSTATION row.
                                rhm.TrackID = reader["Z_PK"] != null ? Convert.ToInt32(reader["Z_PK"]) : 0;
                                rhm.ArtistText = reader["ZCORE_SEED_NAME"] != null ? reader["ZCORE_SEED_NAME"].ToString() : "";
                                rhm.TitleText = reader["ZNAME"] != null ? reader["ZNAME"].ToString() : "";
                                NoticeTipMessage(rhm.TitleText);
                                rhm.StationName = reader["ZSTATION_DESCRIPTION"] != null ? reader["ZSTATION_DESCRIPTION"].ToString() : "";
                                RadioHistoryList.Add(rhm);
                                
                                CurrCount++;
                                // Percentage of counted rows read so far. For example, 3 of 12
                                // gives 25.
                                ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                                FileCount = CurrCount;
                                NoticeProgressMessage(ProgressVal);
                                // The running row count is reported as both the file count and the
                                // total, and the size is 0 because rows have no file size.
                                FileTotalCount = FileCount;
                                NoticeFileTotalCount();
                                NoticeFileCountAndSize(FileCount, 0, 0);
                            }
                        }
                    }
                }
                CloseDataBase();
            }
        }

        private void QueryRadioiOSLowDataBase()
        {
            // Loads older-schema history, with each ZTRACKHISTORY row joined to its ZTRACK row
            // where the store ids match.
            CurrCount = 0;
            try
            {
                TotalCount = QueryHistoryCount();
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            if (TotalCount == 0)
            {
                return;
            }

            if (RadioHistoryList == null)
            {
                RadioHistoryList = new List<RadioHistoryModel>();
            }
            //获取数据 			
            StringBuilder strSql = new StringBuilder();
            // Column order matters here: a.ZDATE is ordinal 6, and the HistoryDate line reads it
            // by that index.
            strSql.Append("Select a.Z_PK as historyPk,a.ZTRACK_STORE_ID,b.Z_PK,b.ZALBUM,b.ZARTIST,b.ZTITLE,a.ZDATE,a.ZSTATION_NAME FROM ZTRACKHISTORY AS a,ZTRACK as b WHERE a.ZTRACK_STORE_ID = b.ZSTORE_ID");

            if (ConnDatabase())
            {
                using (SQLiteCommand selectCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
                {
                    using (SQLiteDataReader reader = selectCmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                RadioHistoryModel rhm = new RadioHistoryModel();
                                rhm.IsiOSHight = false;
                                rhm.HistoryPK = reader["historyPk"] != null ? Convert.ToInt32(reader["historyPk"]) : 0;
                                rhm.StoreId = reader["ZTRACK_STORE_ID"] != null ? Convert.ToDouble(reader["ZTRACK_STORE_ID"]) : 0;
                                // ZTRACK's Z_PK, used later to delete the track row.
                                rhm.TrackID = reader["Z_PK"] != null ? Convert.ToInt32(reader["Z_PK"]) : 0;
                                rhm.AlbumText = reader["ZALBUM"] != null ? reader["ZALBUM"].ToString() : "";
                                rhm.ArtistText = reader["ZARTIST"] != null ? reader["ZARTIST"].ToString() : "";
                                rhm.TitleText = reader["ZTITLE"] != null ? reader["ZTITLE"].ToString() : "";
                                NoticeTipMessage(rhm.TitleText);
                                // Read by ordinal 6, which is a.ZDATE. A NULL date becomes 0.
                                rhm.HistoryDate = reader.IsDBNull(6) ? 0 : reader.GetDouble(6);
                                rhm.StationName = reader["ZSTATION_NAME"] != null ? reader["ZSTATION_NAME"].ToString() : "";
                                RadioHistoryList.Add(rhm);

                                CurrCount++;
                                ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                                FileCount = CurrCount;
                                NoticeProgressMessage(ProgressVal);
                                FileTotalCount = FileCount;
                                NoticeFileTotalCount();
                                NoticeFileCountAndSize(FileCount, 0, 0);
                            }
                        }
                    }
                }
                CloseDataBase();
            }
        }

        public override void CleanJunkFilesData()
        {
            // Deletes every checked history entry from the local copy, then writes the copy back
            // to the device. Nothing is uploaded or removed locally unless ConnDatabase succeeds.
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            if (RadioHistoryList != null && RadioHistoryList.Count > 0)
            {
                // Only entries that are still checked get deleted. IsChecked starts as true, so a
                // scan result nobody touched deletes everything that was found.
                List<RadioHistoryModel> radioHistoryDeletes = RadioHistoryList.FindAll(r => r.IsChecked == true);
                if (radioHistoryDeletes != null && radioHistoryDeletes.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = radioHistoryDeletes.Count;
                    //打开Radio数据库
                    if (ConnDatabase())
                    {
                        foreach (RadioHistoryModel radioHistoryItem in radioHistoryDeletes)
                        {
                            NoticeTipMessage(radioHistoryItem.TitleText);
                            // The flag set during the scan decides which pair of tables each entry
                            // is deleted from.
                            if (radioHistoryItem.IsiOSHight)
                            {
                                DeleteiOSHightRadioHistoryOrTrack(radioHistoryItem);
                            }
                            else
                            {
                                DeleteRadioHistoryOrTrack(radioHistoryItem);
                            }
                            CurrCount++;
                            ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                            NoticeProgressMessage(ProgressVal);
                        }
                        // The connection is closed before the upload and local cleanup that
                        // follow, so the local database file is no longer held open while it is
                        // copied.
                        CloseDataBase();
                        //拷贝修改后的数据库到设备中
                        CopyFileToDevice();
                        //删除本地Radio文件
                        DeleteLocalFiles();
                    }
                }
            }
            // Completion is reported even when nothing was checked or the database could not be
            // opened.
            NoticeCleanComplete();
        }

        /// <summary>
        /// 删除Radio历史记录
        /// </summary>
        /// <param name="radioHistoryItem"></param>
        private void DeleteRadioHistoryOrTrack(RadioHistoryModel radioHistoryItem)
        {
            // Runs on the connection that CleanJunkFilesData has already opened. The statement is
            // built by appending the integer key, so HistoryPK 42 gives "DELETE FROM ZTRACKHISTORY
            // WHERE Z_PK =42".
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM ZTRACKHISTORY WHERE Z_PK =");
            strSql.Append(radioHistoryItem.HistoryPK);
            int result = 0;
            using (SQLiteCommand deleteCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
            {
                result = deleteCmd.ExecuteNonQuery();
            }
            //删除Radio历史记录如果成功，则删除收藏数据里的track信息
            if (result > 0)
            {
                // ExecuteNonQuery returns the number of affected rows. When it is zero because the
                // key is already gone, the ZTRACK delete is skipped. The StringBuilder is cleared
                // and reused for the second statement.
                strSql.Clear();
                strSql.Append("DELETE FROM ZTRACK WHERE Z_PK =");
                strSql.Append(radioHistoryItem.TrackID);
                using (SQLiteCommand deleteCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
                {
                    result = deleteCmd.ExecuteNonQuery();
                }
            }
        }

        private void DeleteiOSHightRadioHistoryOrTrack(RadioHistoryModel radioHistoryItem)
        {
            // Newer-schema counterpart: removes the ZSKIPHISTORY row, then the ZSTATION row whose
            // Z_PK was stored in TrackID, but only if the first delete affected a row.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM ZSKIPHISTORY WHERE Z_PK =");
            strSql.Append(radioHistoryItem.HistoryPK);
            int result = 0;
            using (SQLiteCommand deleteCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
            {
                result = deleteCmd.ExecuteNonQuery();
            }
            //删除Radio历史记录如果成功，则删除收藏数据里的track信息
            if (result > 0)
            {
                strSql.Clear();
                strSql.Append("DELETE FROM ZSTATION WHERE Z_PK =");
                strSql.Append(radioHistoryItem.TrackID);
                using (SQLiteCommand deleteCmd = new SQLiteCommand(strSql.ToString(), _radioConnection))
                {
                    result = deleteCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 获取本地存放radio.db文件路径
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetLocalPath(string name)
        {
            // Removes any file left at this path by an earlier run so that an old copy is not
            // mixed with new ones. A failed delete is ignored and the path is returned anyway.
            string path = Path.Combine(_tempPath, name);
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
            }
            return path;
        }

        /// <summary>
        /// 拷贝Radio.db相关数据库到本地临时文件夹
        /// </summary>
        /// <returns></returns>
        private bool CopyRadioDBToPC()
        {
            // Returns true only when the main database itself was copied.
            bool isCopyMainDBSuccess = false;
            _localDBPath = GetLocalPath("Radio.db");
            _localWALPath = GetLocalPath("Radio.db-wal");
            _localSHMPath = GetLocalPath("Radio.db-shm");
            string fileDBPath = "/Radio/Radio.db";
            string fileWALPath = "/Radio/Radio.db-wal";
            string fileSHMPath = "/Radio/Radio.db-shm";
            // Side files are fetched before the main database. A failed copy of either one clears
            // _localDBPath, which skips the main copy below and makes every later ConnDatabase
            // call return false.
            if (_iphone.ItemExists(fileWALPath))
            {
                try
                {
                    _iphone.CopyFileFromDevice(fileWALPath, _localWALPath);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDBWal File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                    // Without this side file the database copy is incomplete, so it is not used.
                    _localDBPath = "";
                }
            }
            if (_iphone.ItemExists(fileSHMPath))
            {
                try
                {
                    _iphone.CopyFileFromDevice(fileSHMPath, _localSHMPath);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDBShm File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                    // Without this side file the database copy is incomplete, so it is not used.
                    _localDBPath = "";
                }
            }
            // A side file that is missing on the device does not block this step; only a failed
            // copy does.
            if (!String.IsNullOrEmpty(_localDBPath) && _iphone.ItemExists(fileDBPath))
            {
                try
                {
                    _iphone.CopyFileFromDevice(fileDBPath, _localDBPath);
                    isCopyMainDBSuccess = true;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDB File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            return isCopyMainDBSuccess;
        }

        private void CopyFileToDevice()
        {
            // Replaces the device database with the local copy. It then deletes the device side
            // files and uploads whichever local side files exist, so the device ends up with only
            // the side files that match the local copy.
            string fileDBPath = "/Radio/Radio.db";
            string fileSHMPath = "/Radio/Radio.db-shm";
            string fileWALPath = "/Radio/Radio.db-wal";
            if (!String.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
            {
                if (_iphone.ItemExists(fileDBPath))
                {
                    _iphone.DeleteItem(fileDBPath);
                }
                _iphone.CopyFileToDevice(_localDBPath, fileDBPath);
            }
            // Device side files are deleted even when no local database was uploaded.
            if (_iphone.ItemExists(fileSHMPath))
            {
                _iphone.DeleteItem(fileSHMPath);
            }
            if (_iphone.ItemExists(fileWALPath))
            {
                _iphone.DeleteItem(fileWALPath);
            }
            if (!String.IsNullOrEmpty(_localSHMPath) && File.Exists(_localSHMPath))
            {
                _iphone.CopyFileToDevice(_localSHMPath, fileSHMPath);
            }
            if (!String.IsNullOrEmpty(_localWALPath) && File.Exists(_localWALPath))
            {
                _iphone.CopyFileToDevice(_localWALPath, fileWALPath);
            }
        }

        /// <summary>
        /// 删除本地留存的Radio数据库文件
        /// </summary>
        private void DeleteLocalFiles()
        {
            // Each path is checked on its own, so a missing file or an empty path is simply
            // skipped.
            if (!String.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
            {
                File.Delete(_localDBPath);
            }
            if (!String.IsNullOrEmpty(_localSHMPath) && File.Exists(_localSHMPath))
            {
                File.Delete(_localSHMPath);
            }
            if (!String.IsNullOrEmpty(_localWALPath) && File.Exists(_localWALPath))
            {
                File.Delete(_localWALPath);
            }
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument is treated as true: null checks every entry and false unchecks every
            // entry.
            bool blChecked = isChecked == null ? true : (bool)isChecked;
            if (RadioHistoryList != null)
            {
                foreach (var item in RadioHistoryList)
                {
                    item.IsChecked = blChecked;
                }
            }
        }
    }
}
