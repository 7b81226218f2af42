/*
 * Lists and removes the radio play history on a connected device. It copies Radio.db and its -shm
 * and -wal companions from /Radio to a local temp folder and works on that copy, then writes the
 * files back. ScanJunkFilesData copies the files and picks a query by the device's major iOS
 * version: version 7 and up reads ZSKIPHISTORY joined to ZSTATION, and lower versions read
 * ZTRACKHISTORY joined to ZTRACK. Each row becomes a RadioHistoryModel in the inherited
 * RadioHistoryList. CleanJunkFilesData relies on that earlier scan for _ipod, the local paths and
 * the list. It deletes the checked rows, copies the files back and removes the local copies. Each
 * query opens and closes its own connection through ConnDatabase and CloseDataBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ImobiePodLib;
using System.IO;
using ToolsHelper.SysLog;
using System.Data.SQLite;

namespace PhoneCleanUI.DataAccess.QuickClean
{
    /// <summary>
    /// The progress counters and Notice methods used here are inherited from AbstractDeviceJunk.
    /// </summary>
    public class RadioTempJunk : AbstractDeviceJunk
    {
        #region 私有变量
        /// <summary>
        /// Set only by ScanJunkFilesData. The clean step and the copy helpers reuse it, so a scan
        /// must come first.
        /// </summary>
        private IPod _ipod;

        /// <summary>
        /// 电台历史记录数据库路径
        /// </summary>
        private string _localDBPath = "";
        /// <summary>
        /// Set in CopyRadioDBToPC even when the device lacks these files. Later steps therefore
        /// check File.Exists before using them.
        /// </summary>
        private string _localSHMPath = "";
        private string _localWALPath = "";

        /// <summary>
        /// 电台历史记录数据库连接对象
        /// </summary>
        private SQLiteConnection _radioConnection;
        #endregion

        #region 继承基类方法属性
        /// <summary>
        /// 扫描垃圾文件
        /// </summary>
        public override void ScanJunkFilesData(IPod ipod)
        {
            // Stored first, because the copy, version and delete helpers all read the field rather
            // than a parameter.
            _ipod = ipod;
            if (_ipod != null)
            {
                CopyRadioDBToPC();  //拷贝电台历史记录数据库文件

                QueryRadioDataBase();
            }
            // Sent even when no device was given, so listeners always get a completion notice.
            NoticeScanComplete();  //完成扫描
        }
        #endregion

        #region 连接及关闭数据库方法
        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <returns></returns>
        public bool ConnDatabase()
        {
            // Stays false when an exception is caught below, so callers skip their queries.
            bool result = false;
            try
            {
                // An empty path means there was no temp folder or a copy failed, and nothing is
                // queried.
                if (!string.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
                {
                    // Opens the local copy only. The device is not changed until CopyFileToDevice
                    // runs.
                    _radioConnection = new SQLiteConnection("Data Source=" + _localDBPath + ";Version=3;");
                    _radioConnection.Open();
                    result = true;
                }
                else
                {
                    LogMessager.WriteInfo("RadioDB Local File Not Exist!");
                    result = false;
                }
            }
            catch (Exception ee)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ee.StackTrace, ee.Message), LogMessager.LogMessageType.Warn);
                _radioConnection.Dispose();
                _radioConnection = null;
            }
            return result;
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void CloseDataBase()
        {
            // Disposes but leaves the field set. The next successful ConnDatabase replaces it with
            // a new connection.
            if (_radioConnection != null)
            {
                _radioConnection.Close();
                _radioConnection.Dispose();
            }
        }
        #endregion

        #region 获取垃圾文件数据
        /// <summary>
        /// 获取手机系统版本
        /// </summary>
        /// <returns></returns>
        private int GetDeviceiOSVersion()
        {
            // A dotted version string is expected, for example "6.1.3".
            string ver = _ipod.DeviceInfo.Version;

            int iOSVersion = 0;
            try
            { 
                // "7.0.4" splits to "7" and gives 7, and "10.3" gives 10. A null, empty or
                // non-numeric first part throws, and the catch turns that into 0.
                iOSVersion = Convert.ToInt32(ver.Split('.')[0]);
            }
            catch
            {
                iOSVersion = 0;
            }
            return iOSVersion;
        }

        /// <summary>
        /// 从历史记录数据库中获取历史记录
        /// </summary>
        private void QueryRadioDataBase()
        {
            int iOSVersion = GetDeviceiOSVersion();
            // A failed parse gives 0, which takes the older-version path.
            if (iOSVersion >= 7)
            {
                // Read errors on the iOS 7+ path are logged here, so the scan still reaches its
                // completion notice.
                try
                {
                    QueryRadioiOSHightDataBase();
                }
                catch (Exception ee)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ee.StackTrace, ee.Message), LogMessager.LogMessageType.Warn);
                }
            }
            else  //lower iOS7
            {
                QueryRadioiOSLowDataBase();
            }
            
        }
        
        /// <summary>
        /// 获取历史记录个数
        /// </summary>
        /// <returns></returns>
        private int QueryHistoryCount()
        {
            int result = 0;
            StringBuilder sqlStr = new StringBuilder();
            // Only supplies the progress denominator. Its connection is closed before the row
            // query opens a new one.
            sqlStr.Append(@"SELECT COUNT(Z_PK) FROM ZTRACKHISTORY ");
            if (ConnDatabase())
            {
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    object obj = objCommand.ExecuteScalar();
                    if (obj != null)
                    {
                        result = obj != null ? Convert.ToInt32(obj) : 0;
                    }
                }
                // Closed here so the next query can reopen _radioConnection without holding two
                // connections.
                CloseDataBase();
            }
            return result;
        }

        /// <summary>
        /// 获取历史记录个数（高版本iOS）
        /// </summary>
        /// <returns></returns>
        private int QueryiOSHightHistoryCount()
        {
            int result = 0;
            StringBuilder sqlStr = new StringBuilder();
            // Counts every skip-history row, including rows the later join may drop.
            sqlStr.Append(@"SELECT COUNT(Z_PK) FROM ZSKIPHISTORY");
            if (ConnDatabase())
            {
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    object obj = objCommand.ExecuteScalar();
                    if (obj != null)
                    {
                        result = obj != null ? Convert.ToInt32(obj) : 0;
                    }
                }
                CloseDataBase();
            }
            return result;
        }

        /// <summary>
        /// Two phases: count rows for TotalCount, then read the joined rows and report progress
        /// after each one.
        /// </summary>
        private void QueryRadioiOSHightDataBase()
        {
            // Reset so progress starts at 0 for every scan.
            CurrCount = 0;
            try
            {
                // A failed count is logged, and TotalCount keeps whatever value it held before.
                TotalCount = QueryiOSHightHistoryCount();
            }
            catch (Exception ee)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ee.StackTrace, ee.Message), LogMessager.LogMessageType.Warn);
            }
            // With nothing to count, no list is created and no connection is opened.
            if (TotalCount == 0)
            {
                return;
            }
            // The list is created once and then appended to, not cleared. Scanning twice on one
            // instance adds the rows again.
            if (RadioHistoryList == null)
            {
                RadioHistoryList = new List<RadioHistoryModel>();
            }
            StringBuilder sqlStr = new StringBuilder();
            // A history row is listed only when its ZSTATION_ID matches a station. b.Z_PK is the
            // station key.
            sqlStr.Append(@"Select a.Z_PK as historyPk,b.Z_PK,b.ZCORE_SEED_NAME,b.ZNAME,b.ZSTATION_DESCRIPTION FROM ZSKIPHISTORY AS a,ZSTATION as b WHERE b.Z_PK = a.ZSTATION_ID;");
            if (ConnDatabase())
            {
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    using (SQLiteDataReader objDataReader = objCommand.ExecuteReader())
                    {
                        if (objDataReader.HasRows)
                        {
                            while (objDataReader.Read())
                            {
                                RadioHistoryModel item = new RadioHistoryModel();
                                item.HistoryPK = objDataReader["historyPk"] != null ? Convert.ToInt32(objDataReader["historyPk"]) : 0;
                                item.IsiOSHight = true;

                                // This station key is later passed to the ZSTATION delete.
                                item.TrackID = objDataReader["Z_PK"] != null ? Convert.ToInt32(objDataReader["Z_PK"]) : 0;
                                // The seed name fills ArtistText and the station name fills
                                // TitleText. This path sets no album, store id or date.
                                item.ArtistText = objDataReader["ZCORE_SEED_NAME"] != null ? objDataReader["ZCORE_SEED_NAME"].ToString() : "";
                                item.TitleText = objDataReader["ZNAME"] != null ? objDataReader["ZNAME"].ToString() : "";
                                NoticeTipMessage(item.TitleText);
                                item.StationName = objDataReader["ZSTATION_DESCRIPTION"] != null ? objDataReader["ZSTATION_DESCRIPTION"].ToString() : "";
                                RadioHistoryList.Add(item);

                                // Example: with TotalCount 4, the third row gives 3 / 4 * 100 =
                                // 75. Rows dropped by the join are still counted, so the value can
                                // finish below 100.
                                CurrCount++;
                                //通知当前扫描进度
                                ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                                FileCount = CurrCount;
                                NoticeProgressMessage(ProgressVal);
                                // Set equal to the rows read so far, so the displayed total grows
                                // row by row.
                                FileTotalCount = FileCount;
                                NoticeFileTotalCount();
                                // History rows carry no file size, so both size arguments are 0.
                                NoticeFileCountAndSize(FileCount, 0, 0);
                                // 100 ms per row, so 50 rows take at least 5 seconds.
                                System.Threading.Thread.Sleep(100);//延缓扫描菜单进度 
                            }
                        }
                    }
                }
                // Runs after the reader and command are disposed.
                CloseDataBase();
            }
        }

        /// <summary>
        /// Same two-phase flow as the iOS 7+ path, but against the track tables and without an
        /// outer try here.
        /// </summary>
        private void QueryRadioiOSLowDataBase()
        {
            CurrCount = 0;
            try
            {
                // Only the count is guarded. An error in the row query below goes to the caller.
                TotalCount = QueryHistoryCount();
            }
            catch (Exception ee)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ee.StackTrace, ee.Message), LogMessager.LogMessageType.Warn);
            }
            if (TotalCount == 0)
            {
                return;
            }
            if (RadioHistoryList == null)
            {
                RadioHistoryList = new List<RadioHistoryModel>();
            }
            StringBuilder sqlStr = new StringBuilder();
            // The join matches on store id. b.Z_PK is the ZTRACK key, and history rows without a
            // matching track are skipped.
            sqlStr.Append(@"Select a.Z_PK as historyPk,a.ZTRACK_STORE_ID,b.Z_PK,b.ZALBUM,b.ZARTIST,b.ZTITLE,a.ZDATE,a.ZSTATION_NAME FROM ZTRACKHISTORY AS a,ZTRACK as b WHERE a.ZTRACK_STORE_ID = b.ZSTORE_ID");
            if (ConnDatabase())
            {
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    using (SQLiteDataReader objDataReader = objCommand.ExecuteReader())
                    {
                        if (objDataReader.HasRows)
                        {
                            while (objDataReader.Read())
                            {
                                RadioHistoryModel item = new RadioHistoryModel();
                                item.IsiOSHight = false;
                                item.HistoryPK = objDataReader["historyPk"] != null ? Convert.ToInt32(objDataReader["historyPk"]) : 0;
                                // The store id is read as a double to match the model's StoreId
                                // type.
                                item.StoreId = objDataReader["ZTRACK_STORE_ID"] != null ? Convert.ToDouble(objDataReader["ZTRACK_STORE_ID"]) : 0;
                                item.TrackID = objDataReader["Z_PK"] != null ? Convert.ToInt32(objDataReader["Z_PK"]) : 0;
                                item.AlbumText = objDataReader["ZALBUM"] != null ? objDataReader["ZALBUM"].ToString() : "";
                                item.ArtistText = objDataReader["ZARTIST"] != null ? objDataReader["ZARTIST"].ToString() : "";
                                item.TitleText = objDataReader["ZTITLE"] != null ? objDataReader["ZTITLE"].ToString() : "";
                                NoticeTipMessage(item.TitleText);
                                // Column 6 is ZDATE in this SELECT's order, so reordering the
                                // columns breaks this read. A NULL date is read as 0.
                                item.HistoryDate = objDataReader.IsDBNull(6) ? 0 : objDataReader.GetDouble(6);
                                item.StationName = objDataReader["ZSTATION_NAME"] != null ? objDataReader["ZSTATION_NAME"].ToString() : "";
                                RadioHistoryList.Add(item);

                                CurrCount++;
                                //通知当前扫描进度
                                ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                                FileCount = CurrCount;
                                NoticeProgressMessage(ProgressVal);
                                FileTotalCount = FileCount;
                                NoticeFileTotalCount();
                                NoticeFileCountAndSize(FileCount, 0, 0);
                                System.Threading.Thread.Sleep(100);//延缓扫描菜单进度 
                            }
                        }
                    }
                }
                CloseDataBase();
            }
        }
        #endregion

        #region 清理垃圾文件
        /// <summary>
        /// 清理垃圾
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Works only on rows gathered by a previous scan.
            if (RadioHistoryList != null && RadioHistoryList.Count > 0)
            {
                // FindAll returns a new list, possibly empty, and never null.
                List<RadioHistoryModel> removeList = RadioHistoryList.FindAll(r => r.IsChecked == true);
                if (removeList != null && removeList.Count > 0)
                {
                    CurrCount = 0;
                    // TotalCount is reset to the number of selected rows for clean-step progress.
                    TotalCount = removeList.Count;
                    // One connection serves all deletes. If it cannot open, nothing is deleted or
                    // copied back, but NoticeCleanComplete still fires.
                    if (ConnDatabase())
                    {
                        foreach (RadioHistoryModel item in removeList)
                        {
                            NoticeTipMessage(item.TitleText);
                            // Uses the flag set during the scan to pick the matching pair of
                            // tables.
                            if (item.IsiOSHight)
                            {
                                DeleteiOSHightRadioHistoryOrTrack(item);
                            }
                            else
                            {
                                DeleteRadioHistoryOrTrack(item);
                            }
                            
                            CurrCount++;
                            // Example: after 2 of 5 selected rows, progress is 40.
                            ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                            NoticeProgressMessage(ProgressVal);
                        }
                        // Closing first releases the local files before they are sent back to the
                        // device.
                        CloseDataBase();
                        // Copying back happens before the local copies are deleted, since it reads
                        // those copies.
                        CopyFileToDevice();
                        DeleteLocalFiles();
                    }
                }
            }
            // Fires even when nothing was selected or the database could not be opened.
            NoticeCleanComplete();
        }

        /// <summary>
        /// 删除播放历史记录和播放记录
        /// </summary>
        /// <param name="RadioHistoryItem"></param>
        private void DeleteRadioHistoryOrTrack(RadioHistoryModel RadioHistoryItem)
        {
            // Deletes the history row by HistoryPK, then the ZTRACK row by TrackID. Both use a
            // bound parameter.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append(@"DELETE FROM ZTRACKHISTORY WHERE Z_PK = @pk");
            int result = 0;
            using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
            {
                objCommand.Parameters.AddWithValue("@pk", RadioHistoryItem.HistoryPK);
                result = objCommand.ExecuteNonQuery();
            }
            // When no history row was removed, the track row is left in place.
            if (result > 0)
            {
                sqlStr.Clear();
                sqlStr.Append(@"DELETE FROM ZTRACK WHERE Z_PK = @pk");
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    objCommand.Parameters.AddWithValue("@pk", RadioHistoryItem.TrackID);
                    result = objCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 删除iOS7播放历史记录和播放记录
        /// </summary>
        /// <param name="RadioHistoryItem"></param>
        private void DeleteiOSHightRadioHistoryOrTrack(RadioHistoryModel RadioHistoryItem)
        {
            // Same two-step delete, with ZSKIPHISTORY and ZSTATION in place of the track tables.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append(@"DELETE FROM ZSKIPHISTORY WHERE Z_PK = @pk");
            int result = 0;
            using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
            {
                objCommand.Parameters.AddWithValue("@pk", RadioHistoryItem.HistoryPK);
                result = objCommand.ExecuteNonQuery();
            }
            // The station is removed only when the skip-history row was actually deleted.
            if (result > 0)
            {
                sqlStr.Clear();
                sqlStr.Append(@"DELETE FROM ZSTATION WHERE Z_PK = @pk");
                using (SQLiteCommand objCommand = new SQLiteCommand(sqlStr.ToString(), _radioConnection))
                {
                    objCommand.Parameters.AddWithValue("@pk", RadioHistoryItem.TrackID);
                    result = objCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 拷贝历史记录数据库
        /// </summary>
        private void CopyRadioDBToPC()
        {
            // The three files are copied in order: the database, then shm, then wal.
            string tempDirPath = Utilities.ToolsHelpeView.GetTempFolderPath();
            // Without a temp folder the database path stays empty, so ConnDatabase refuses to
            // open.
            if (string.IsNullOrEmpty(tempDirPath))
            {
                _localDBPath = "";
                return;
            }
            if (!System.IO.Directory.Exists(tempDirPath))
            {
                System.IO.Directory.CreateDirectory(tempDirPath);
            }
            //历史记录数据库
            string devicePath = "/Radio/Radio.db";
            // Fixed file names in the temp folder, which DeleteLocalFiles removes after a clean.
            _localDBPath = Path.Combine(tempDirPath, "Radio.db");
            CopyFileMethod(devicePath, _localDBPath);

            string deviceSHMPath = "/Radio/Radio.db-shm";
            _localSHMPath = Path.Combine(tempDirPath, "Radio.db-shm");
            // The shm and wal files are copied with the database, so SQLite reading the copy also
            // sees changes still held in the write-ahead log.
            CopyFileMethod(deviceSHMPath, _localSHMPath);

            string deviceWALPath = "/Radio/Radio.db-wal";
            _localWALPath = Path.Combine(tempDirPath, "Radio.db-wal");
            CopyFileMethod(deviceWALPath, _localWALPath);
        }

        /// <summary>
        /// 拷贝请求的文件
        /// </summary>
        /// <param name="sourcePath">手机源路径</param>
        /// <param name="targetPath">PC目标路径</param>
        private void CopyFileMethod(string sourcePath, string targetPath)
        {
            try
            {
                if (_ipod.FileSystem.FileExists(sourcePath))
                {
                    // A missing file is skipped. A failed copy clears the database path, so no
                    // partial set of files is used or written back.
                    _ipod.FileSystem.CopyFileFromDevice(sourcePath, targetPath);
                }
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Copy RadioDB Error!");
                _localDBPath = "";
            }
        }

        /// <summary>
        /// 将文件拷贝回设备
        /// </summary>
        private void CopyFileToDevice()
        {
            // Runs after the local database was edited and closed.
            string devicePath = "/Radio/Radio.db";
            string deviceSHMPath = "/Radio/Radio.db-shm";
            string deviceWALPath = "/Radio/Radio.db-wal";

            // The device database is deleted and replaced only when the local copy still exists.
            if (!string.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
            {
                if (_ipod.FileSystem.FileExists(devicePath))
                {
                    _ipod.FileSystem.DeleteFile(devicePath);
                }
                _ipod.FileSystem.CopyFileToDevice(_localDBPath, devicePath);
            }

            // The device shm and wal files are removed whatever happened locally. They come back
            // only from local copies that exist.
            if (_ipod.FileSystem.FileExists(deviceSHMPath))
            {
                _ipod.FileSystem.DeleteFile(deviceSHMPath);
            }

            if (_ipod.FileSystem.FileExists(deviceWALPath))
            {
                _ipod.FileSystem.DeleteFile(deviceWALPath);
            }

            if (!string.IsNullOrEmpty(_localSHMPath) && File.Exists(_localSHMPath))
            {
                _ipod.FileSystem.CopyFileToDevice(_localSHMPath, deviceSHMPath);
            }

            if (!string.IsNullOrEmpty(_localWALPath) && File.Exists(_localWALPath))
            {
                _ipod.FileSystem.CopyFileToDevice(_localWALPath, deviceWALPath);
            }
        }

        /// <summary>
        /// 删除本地数据库文件副本
        /// </summary>
        private void DeleteLocalFiles()
        {
            // Each local copy is removed only if its path is set and the file is present.
            if (!string.IsNullOrEmpty(_localDBPath) && File.Exists(_localDBPath))
            {
                File.Delete(_localDBPath);
            }

            if (!string.IsNullOrEmpty(_localSHMPath) && File.Exists(_localSHMPath))
            {
                File.Delete(_localSHMPath);
            }

            if (!string.IsNullOrEmpty(_localWALPath) && File.Exists(_localWALPath))
            {
                File.Delete(_localWALPath);
            }
        }
        #endregion

    }
}
