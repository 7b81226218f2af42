/*
 * Finds music files under /iTunes_Control/Music on a connected device that the device's media
 * library database does not list, offers them as junk, and deletes the checked ones.
 * ScanJunkFilesData copies MediaLibrary.sqlitedb with its -wal and -shm files into a local temp
 * folder. QueryMediaDBData then reads each item's folder and file name from that copy into
 * _mediaDBPath, and ScanDirectoryInfo and ScanChildDirectoryInfo walk the device folder tree,
 * passing files to ScanFileAddUpToList. A file enters ScanFileList only when DetermineIsinvalid
 * finds no exact match for its path. CleanJunkFilesData relies on the device stored in _iphone by
 * the scan, so a scan must run first. Files it cannot delete go to CleanFailedList with a reason.
 */
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ToolsHelper.SysLog;
using System.Data.SQLite;
namespace PhoneCleanView.DataAccess.QuickClean.InvalidData
{
    /// <summary>
    /// Media类型无效数据垃圾类
    /// </summary>
    public class MediaInvalidJunk : AbstractDeviceJunk
    {
        private string _scanPath = "";
        private IPhone _iphone;
        /// <summary>
        /// Subfolder paths opened during the child walk are appended here.
        /// </summary>
        private List<string> _folderPath = new List<string>();
        private string _tempPath = "";
        private string _localDBPath = "";
        /// <summary>
        /// Paths built from the database as "/" + folder + "/" + file name. Null means the query
        /// threw, and the folder walk is skipped. An empty list means nothing was loaded, which
        /// makes DetermineIsinvalid report no file.
        /// </summary>
        private List<string> _mediaDBPath;
        /// <summary>
        /// Opened by OpenDBCon on the local copy and closed by CloseDBCon. CloseDBCon leaves the
        /// field pointing at the disposed connection until the next OpenDBCon replaces it.
        /// </summary>
        protected SQLiteConnection dbConnection;

        /// <summary>
        /// Device-relative roots to walk. Each root triggers its own database copy and query in
        /// ScanJunkFilesData.
        /// </summary>
        private string[] _scanPathList = new string[] { 
           "/iTunes_Control/Music",
        };
        private void QueryMediaDBData()
        {
            // The list is replaced on every call, so paths from an earlier scan are dropped. If
            // the connection does not open, the list stays empty rather than null, and the walk
            // still runs.
            _mediaDBPath = new List<string>();
            if (OpenDBCon())
            {
                try
                {
                // Without an item table nothing is read, and the list stays empty.
                if (CheckTableExist("item"))
                {
                    LogMessager.WriteInfo("--------------Query MediaDB Datas---------------");
                    string version  =_iphone.ProductVersion;
                    // Left joins keep every item row. When an item has no matching item_extra or
                    // base_location row, location or path comes back as DBNull.
                    string sql = "select a.media_type, b.file_size, b.location, c.path from item a left join item_extra b on a.item_pid=b.item_pid left join base_location c on a.base_location_id=c.base_location_id";
                    using (SQLiteCommand command = new SQLiteCommand(sql, dbConnection))
                    {
                        using (SQLiteDataReader dr = command.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    // DBNull is not null, but its ToString gives an empty string,
                                    // so such rows fail the IsNullOrEmpty check and are skipped.
                                    string file_name = dr["location"] != null ? dr["location"].ToString() : "";
                                    string file_path = dr["path"] != null ? dr["path"].ToString() : "";
                                    if (!string.IsNullOrEmpty(file_name) && !string.IsNullOrEmpty(file_path))
                                    {
                                        string fileSyncPath = "";
                                        StringBuilder sb = new StringBuilder("");
                                        // Example: path A/B and location c.mp3 give /A/B/c.mp3,
                                        // which must equal the device path reported for the file
                                        // character for character.
                                        sb.Append("/");
                                        sb.Append(file_path.ToString());
                                        sb.Append("/");
                                        sb.Append(file_name.ToString());
                                        fileSyncPath = sb.ToString();
                                        _mediaDBPath.Add(fileSyncPath);
                                    }

                                }
                            }
                        }
                    }
                }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // Null rather than empty tells ScanJunkFilesData to skip the folder walk after
                    // a failed query.
                    _mediaDBPath = null;
                }
                finally
                {
                    CloseDBCon();
                }
            }
            LogMessager.WriteInfo("--------------Query MediaDB Datas End---------------");
        }
        /// <summary>
        /// 检查数据表是否存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected bool CheckTableExist(string tableName)
        {
            if (dbConnection == null)
            {
                return false;
            }
            bool bl = false;
            // LIKE with % on both sides matches any table whose name contains tableName, so a
            // table such as item_extra alone would satisfy a check for item. ExecuteScalar returns
            // null when no row matches, which leaves bl false.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName", dbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                if (cmd.ExecuteScalar() != null)
                {
                    bl = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, bl));
            return bl;
        }
        /// <summary>
        /// 打开数据库连接
        /// </summary>
        /// <returns></returns>
        protected bool OpenDBCon()
        {
            bool isOpen = false;
            // Empty until CheckMediaDB sets the local copy path.
            if (string.IsNullOrEmpty(_localDBPath))
            {
                return false;
            }
            if (!File.Exists(_localDBPath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", _localDBPath));
                return false;
            }
            try
            {
                // The connection targets the local copy, never the file on the device.
                dbConnection = new SQLiteConnection("Data Source=" + _localDBPath + ";Version=3;");
                dbConnection.Open();
                isOpen = true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + _localDBPath);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                dbConnection.Dispose();
                dbConnection = null;
                isOpen = false;
            }
            return isOpen;
        }
        protected void CloseDBCon()
        {
            if (dbConnection != null)
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }
        /// <summary>
        /// 获取绝对路径
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetLocalPath(string name)
        {
            // Any file left at the target by an earlier run is deleted first, so a stale -wal or
            // -shm copy is not left beside a newer database when the device has none. A failed
            // delete is ignored, and the path is still returned.
            string localPath = Path.Combine(_tempPath, name);
            if (File.Exists(localPath))
            {
                try
                {
                    File.Delete(localPath);
                }
                catch
                {
                }
            }
            return localPath;
        }

        /// <summary>
        /// 检查mediaDB文件是否存在及复制到本地
        /// </summary>
        private bool CheckMediaDB()
        {
            bool _ExistsDB = false;
            // Local names keep the -wal and -shm suffixes because SQLite finds those companion
            // files by appending the suffixes to the database path.
            _localDBPath = GetLocalPath("MediaLibrary.sqlitedb");
            string _localWAL = GetLocalPath("MediaLibrary.sqlitedb-wal");
            string _localSHM = GetLocalPath("MediaLibrary.sqlitedb-shm");

            string _sourceDBPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
            string _sourceWAL = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal";
            string _sourceSHM = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm";

            // The database is copied together with its -wal and -shm files when they exist,
            // because committed rows can still sit in the WAL file. If the database is missing or
            // cannot be copied, no list is loaded and the folder is not scanned.
            if (_iphone.ItemExists(_sourceDBPath))
            {
                try
                {
                    // A failed copy of any of the three files makes the whole check return false.
                    _iphone.CopyFileFromDevice(_sourceDBPath, _localDBPath);
                    if (_iphone.ItemExists(_sourceWAL))
                        _iphone.CopyFileFromDevice(_sourceWAL, _localWAL);
                    if (_iphone.ItemExists(_sourceSHM))
                        _iphone.CopyFileFromDevice(_sourceSHM, _localSHM);
                    _ExistsDB = true;
                }
                catch (Exception e)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDB File from Device error!---StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                }
            }
            return _ExistsDB;
        }
        /// <summary>
        /// 扫描Media类型无效数据垃圾文件(iphone or ipad or ipodtouch)
        /// </summary>
        /// <param name="iphone"></param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            // Without a device nothing is scanned, but the completion notice at the end is still
            // raised.
            if (_iphone != null)
            {
                if (ScanFileList == null)
                {
                    ScanFileList = new List<ScanFileInfo>();
                }
                for (int i = 0; i < _scanPathList.Length; i++)
                {
                    _scanPath = _scanPathList[i];
                    // The local copies go into a temp folder obtained for this device's serial
                    // number under InvalidData.
                    string _deviceId = _iphone.DeviceBaseInfo.SerialNumber;
                    _tempPath = ToolsHelperView.CreateLargeDataTempForder(_deviceId, "InvalidData");
                    if (CheckMediaDB())
                    {
                        QueryMediaDBData();
                        if (_mediaDBPath != null)
                        {
                            ScanDirectoryInfo(_scanPath);
                        }
                    }
                }
            }
            NoticeScanComplete();
        }

        private void ScanDirectoryInfo(string scanPath)
        {
            List<IPhoneFileInfo> FolderFileInfo = null;
            string _Fullpath = _iphone.GetFullPath(scanPath);
            // A zero handle leads only to the path-not-exist log entry, and no files are added.
            IntPtr diroHandle = _iphone.GetDirectoryHandle(_Fullpath);
            if (diroHandle != IntPtr.Zero)
            {
                try
                {
                    // Entries are read one at a time: GetDirectoryBuffer gives the first name, and
                    // ReadBuffer gives each following one until it returns null. All entries are
                    // gathered before any is examined.
                    string s = _iphone.GetDirectoryBuffer(_Fullpath, diroHandle);
                    if (!string.IsNullOrEmpty(s))
                    {
                        FolderFileInfo = new List<IPhoneFileInfo>();
                        List<IPhoneFileInfo> _FileInfo = new List<IPhoneFileInfo>();
                        while (s != null)
                        {
                            if (s != "." && s != "..")
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(_Fullpath, diroHandle, s);
                                if (iphoneFileInfo != null)
                                {
                                    _FileInfo.Add(iphoneFileInfo);
                                }
                            }
                            s = _iphone.ReadBuffer(diroHandle, s, _Fullpath);
                        }
                        if (_FileInfo != null && _FileInfo.Count > 0)
                        {
                            // Progress is measured over every top-level entry. Files advance
                            // CurrCount here, and each folder advances it once its whole subtree
                            // has been walked in ScanChildDirectoryInfo. With 2 files and 3
                            // folders, TotalCount is 5, the files bring progress to 40, and each
                            // folder adds 20.
                            CurrCount = 0;
                            TotalCount = _FileInfo.Count;
                            foreach (IPhoneFileInfo info in _FileInfo)
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                // Names containing .sqlitedb are passed over at this level and are
                                // neither listed nor counted toward progress.
                                if (info.Type == FileType.File && !string.IsNullOrEmpty(info.Name) && !info.Name.Contains(".sqlitedb"))
                                {
                                    ScanFileAddUpToList(info);
                                    CurrCount++;
                                    ProgressVal = (CurrCount / (double)TotalCount) * 100;
                                    NoticeProgressMessage(ProgressVal);
                                }
                                if (info.Type == FileType.Directory)
                                {
                                    FolderFileInfo.Add(info);
                                }
                            }
                        }

                    }
                    // The handle is closed before descending, so subfolders are opened one at a
                    // time.
                    _iphone.CloseDirectory(diroHandle);

                    // FolderFileInfo is null when the folder read returned nothing, and
                    // ScanChildDirectoryInfo then does nothing.
                    ScanChildDirectoryInfo(FolderFileInfo, 0);
                }
                catch (Exception error)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", error.StackTrace, error.Message), LogMessager.LogMessageType.Error);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }
        /// <summary>
        /// 把扫描结果,放到对象List中
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            // Only files judged invalid are recorded. FileCount, FileSize and FileTotalCount are
            // running totals, and the count notice carries those totals, not this file's figures.
            string syncFilePath = iphoneFileInfo.Path;
            if (DetermineIsinvalid(syncFilePath))
            {
                NoticeTipMessage(iphoneFileInfo.Name);
                FileCount++;
                FileSize += iphoneFileInfo.Size;
                ScanFileInfo _ScanFileInfo = new ScanFileInfo();
                if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
                {
                    var file_name = iphoneFileInfo.Path;
                    _ScanFileInfo.FileName = file_name;    
                }
                else
                {
                    _ScanFileInfo.FileName = iphoneFileInfo.Name;
                }
                _ScanFileInfo.FilePath = iphoneFileInfo.Path;
                _ScanFileInfo.FileSize = iphoneFileInfo.Size;
                ScanFileList.Add(_ScanFileInfo);
                FileTotalCount += 1;
                NoticeFileTotalCount();// 文件总数
                NoticeFileCountAndSize(FileCount, 0, FileSize);
            }
        }
        /// <summary>
        /// Walks folders depth first. level is 0 for folders found at the root and 1 for everything
        /// below. Only level-0 folders advance progress, each once after its subtree is done.
        /// Unlike the top level, every file found here goes to ScanFileAddUpToList without a name
        /// filter.
        /// </summary>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo iphoneFileInfo in FolderFileInfo)
                {
                    // IsSkip ends the walk at every depth as each recursive call returns.
                    if (IsSkip)
                    {
                        return;
                    }
                    string _Fullpath = _iphone.GetFullPath(iphoneFileInfo.Path);
                    IntPtr diroHandle = _iphone.GetDirectoryHandle(_Fullpath);
                    if (diroHandle != IntPtr.Zero)
                    {
                        _folderPath.Add(iphoneFileInfo.Path);
                        List<IPhoneFileInfo> _FileInfo = new List<IPhoneFileInfo>();
                        try
                        {
                            string s = _iphone.GetDirectoryBuffer(_Fullpath, diroHandle);
                            if (!string.IsNullOrEmpty(s))
                            {
                                while (s != null)
                                {
                                    if (s != "." && s != "..")
                                    {
                                        if (IsSkip)
                                        {
                                            break;
                                        }
                                        IPhoneFileInfo iphoneFileInfoInner = _iphone.GetItemsInDirectoryInfo(_Fullpath, diroHandle, s);
                                        if (iphoneFileInfoInner != null)
                                        {
                                            if (iphoneFileInfoInner.Type == FileType.File)
                                            {
                                                ScanFileAddUpToList(iphoneFileInfoInner);
                                            }
                                            if (iphoneFileInfoInner.Type == FileType.Directory)
                                            {
                                                _FileInfo.Add(iphoneFileInfoInner);
                                            }
                                        }
                                    }
                                    s = _iphone.ReadBuffer(diroHandle, s, _Fullpath);
                                }
                            }
                            // The handle is closed before recursing into the subfolders gathered
                            // in _FileInfo.
                            _iphone.CloseDirectory(diroHandle);
                        }
                        catch (Exception error)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", error.StackTrace, error.Message), LogMessager.LogMessageType.Error);
                        }

                        // Subfolders are still walked when reading this folder threw part-way,
                        // using whatever entries had been collected.
                        if (_FileInfo != null && _FileInfo.Count > 0)
                        {
                            ScanChildDirectoryInfo(_FileInfo, 1);
                        }
                    }

                    if (level == 0)
                    {
                        CurrCount++;
                        ProgressVal = (CurrCount / (double)TotalCount) * 100;
                        NoticeProgressMessage(ProgressVal);
                    }
                }
            }
        }

        /// <summary>
        /// Determine whether "syncFilePath" path is contained in the medialibrary
        /// </summary>
        /// <param name="syncFilePath"></param>
        /// <returns></returns>
        private bool DetermineIsinvalid(string syncFilePath)
        {
            // With no database paths loaded (the database could not be opened or has no item
            // table), no path is reported as invalid; an empty path is never reported.
            bool bl = true;
            if (!string.IsNullOrEmpty(syncFilePath))
            {
                if (_mediaDBPath != null && _mediaDBPath.Count > 0)
                {
                    foreach (string path in _mediaDBPath)
                    {
                        // object.Equals on two strings compares them ordinally and
                        // case-sensitively, so /A/b.mp3 and /a/b.mp3 differ. Example: with
                        // /A/c.mp3 in the list, a file at /A/c.mp3 is kept and one at /A/d.mp3 is
                        // reported. Each file is checked by a linear search over the whole list.
                        if (object.Equals(syncFilePath, path.ToString()))
                        {
                            bl = false;
                            break;
                        }
                    }
                }
                else
                {
                    bl = false;
                }
                
            }
            else
            {
                bl = false;
            }
            return bl;
        }
        /// <summary>
        /// 清理Media类型无效数据垃圾文件(iphone or ipad or ipodtouch)
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Without a prior scan there is no device, and the method returns before
            // NoticeCleanComplete is raised.
            if (_iphone == null)
            {
                return;
            }
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                // Only entries with IsCheck true are deleted, and TotalCount counts just those.
                var scanFileInfoList = ScanFileList.FindAll(delegate(ScanFileInfo f)
                {
                    return f.IsCheck == true;
                });
                if (scanFileInfoList != null && scanFileInfoList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = scanFileInfoList.Count;
                    foreach (ScanFileInfo modelInfo in scanFileInfoList)
                    {
                        // Once IsSkip is set, every remaining checked file is still listed as a
                        // failure with the skip reason, so the failure list covers the whole
                        // selection.
                        if (IsSkip)
                        {
                            CleanFailCount++;
                            CleanFailInfo cleanFailInfo = new CleanFailInfo();
                            cleanFailInfo.FileName = modelInfo.FileName;
                            cleanFailInfo.FileSize = modelInfo.FileSize;
                            cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedList.Add(cleanFailInfo);
                            continue;
                        }
                        try
                        {
                            // Each deletion reports one file and its size, not running totals.
                            // Only successful deletions advance CurrCount, so with 4 checked files
                            // and 1 missing, progress stops at 75.
                            if (_iphone.ItemExists(modelInfo.FilePath))
                            {
                                NoticeTipMessage(modelInfo.FileName);
                                _iphone.DeleteItem(modelInfo.FilePath);
                                CurrCount++;
                                ProgressVal = (CurrCount / (double)TotalCount) * 100;
                                NoticeProgressMessage(ProgressVal);
                                NoticeFileCountAndSize(1, 0, modelInfo.FileSize);
                            }
                            else
                            {
                                // A file already gone from the device is recorded as failed rather
                                // than counted as deleted.
                                CleanFailCount++;
                                CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                cleanFailInfo.FileName = modelInfo.FileName;
                                cleanFailInfo.FileSize = modelInfo.FileSize;
                                cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedList.Add(cleanFailInfo);
                                LogMessager.WriteInfo(string.Format("{0} does not exist!", modelInfo.FilePath));
                                NoticeTipMessage(modelInfo.FilePath + " path does not exist!");
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            // An exception from ItemExists or DeleteItem marks the file failed
                            // with the unknown reason, and the loop goes on to the next file.
                            CleanFailCount++;
                            CleanFailInfo cleanFailInfo = new CleanFailInfo();
                            cleanFailInfo.FileName = modelInfo.FileName;
                            cleanFailInfo.FileSize = modelInfo.FileSize;
                            cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                            CleanFailedList.Add(cleanFailInfo);
                        }
                    }
                    GC.Collect();
                }
            }
            NoticeCleanComplete();
        }

        /// <summary>
        ///  修改所有扫描的垃圾文件对象的复选框状态
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null means checked here, the opposite of InvalidDataJunk.
            bool bl = isChecked == null ? true : (bool)isChecked;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo info in ScanFileList)
                {
                    info.IsCheck = bl;
                }
            }
        }
    }
}
