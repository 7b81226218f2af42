/*
 * Finds large video items in a connected device's media library and removes the ones the user
 * selects. A scan copies MediaLibrary.sqlitedb and its -wal and -shm companions from the device
 * into a per-device temp folder. It then opens the local copy with SQLite and turns qualifying
 * rows into ScanFileInfo entries with watch state and an optional artwork thumbnail, while
 * counters and notifications report progress. Cleaning reopens that same local copy, deletes the
 * checked items' rows in one transaction, snapshots the -wal and -shm files before closing, writes
 * the database files back to the device and only then deletes the video files there.
 * ScanJunkFilesData must run first: it sets the device, the temp folder and the local database
 * paths that every later step relies on, and the artwork readers use the connection that
 * QueryMediaDBData holds open. A directory walk is also present that counts large videos under a
 * folder tree and skips files already found through the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhoneCleanView.Model;
using System.IO;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using IPhoneConnector;
using System.Data.SQLite;
using System.Data;
using System.Security.Cryptography;
using System.Windows;
using PhoneCleanView.ViewModel;
using Core.Tracing.GA4;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;

namespace PhoneCleanView.DataAccess.QuickClean.LargeVideo
{
    /// <summary>
    /// Works against one device per scan: the fields below carry state from ScanJunkFilesData into
    /// CleanJunkFilesData, so a clean relies on the local database copy and paths left by the last
    /// scan.
    /// </summary>
    public class LargeMediaJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device the last scan ran against; set at the start of ScanJunkFilesData and used by
        /// every device call afterwards, including RestoreMediaSqliteToDevice, which returns false
        /// while it is still null.
        /// </summary>
        private IPhone _iphone = null;
        /// <summary>
        /// Single connection to the local database copy, shared by the scan query, CheckTableExist
        /// and the artwork readers; OpenDBCon opens it and CloseDBCon closes it, leaving the field
        /// pointing at the disposed object.
        /// </summary>
        protected SQLiteConnection dbConnection;
        /// <summary>
        /// Per-device temp folder created during the scan; GetLocalPath places every local database
        /// copy inside it.
        /// </summary>
        private string _tempPath = "";
        /// <summary>
        /// 视频文件保存位置
        /// </summary>
        private string[] _scanPathList = new string[] { 
            "/iTunes_Control/Music"
        };        
        /// <summary>
        /// Local paths for the copied database and its -wal and -shm files, filled by CheckMediaDB;
        /// the two Copy paths stay empty until CopyFileWalSHM makes snapshots, and
        /// RestoreMediaSqliteToDevice pushes only snapshots that exist.
        /// </summary>
        private string _localDBPath = "", _localDBPathWal = "", _localDBPathShm = "", _localDBPathWalCopy = "", _localDBPathShmCopy = "";
        /// <summary>
        /// Collects every directory the recursive walk opens; entries are only ever appended.
        /// </summary>
        private List<string> _folderPath = new List<string>();
        /// <summary>
        /// Maps a track id to its artwork_cache_id for devices before iOS 8; filled by
        /// ReadTrackArtworkInfos and checked by GetMediaArtwork to decide whether its caches need
        /// loading.
        /// </summary>
        Dictionary<long, long> artworkDict = new Dictionary<long, long>();
        /// <summary>
        /// Device paths of videos found through the database in the current scan;
        /// DetermineIsinvalid uses it so the directory walk does not count the same file twice.
        /// </summary>
        private List<string> _videoDBPath;
        /// <summary>
        /// Lock held for a whole clean, so two clean calls on one instance run one after the other
        /// on the shared connection and database files.
        /// </summary>
        private object dblock = new object();
        /// <summary>
        /// Device paths queued for deletion during a clean; cleared when the transaction rolls
        /// back, and its files are deleted only after the database was copied back to the device.
        /// </summary>
        private List<string> RemoveVideoList = new List<string>();

        /// <summary>
        /// Entry point for a scan. Without a device it skips straight to the checked flag and the
        /// completion notice, so listeners hear that the scan finished in every case.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                CheckSuspendThread();

                string SerialNumber = _iphone.DeviceBaseInfo.SerialNumber;
                // Creates or reuses the temp folder named from the serial number; all local
                // database paths below live in it.
                _tempPath = ToolsHelperView.CreateLargeDataTempForder(SerialNumber,"LargeVideo");
                // An existing list is reused as is; only a missing list is created, so results of
                // this scan are added to whatever it already holds.
                if (this.ScanFileList == null)
                {
                    this.ScanFileList = new List<ScanFileInfo>();
                }

                //获取DB数据库中的视频文件
                _videoDBPath = new List<string>();
                // The database query runs only when the main database file was copied; otherwise
                // the freshly reset _videoDBPath and the result list stay as they are.
                if (this.CheckMediaDB())
                {
                    //扫描DB里的视频
                    QueryMediaDBData();
                }
            }

            // An empty result marks this junk group as checked and a non-empty one as unchecked;
            // for example, zero large videos gives IsChecked true.
            if (this.ScanFileList == null || this.ScanFileList.Count == 0)
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }

            NoticeScanComplete();
        }


        /// <summary>
        /// Builds the local path for a database file in the temp folder and deletes any copy left
        /// from an earlier run, so later File.Exists checks see only files copied in this scan. A
        /// failed delete is ignored and the path is returned anyway.
        /// </summary>
        private string GetLocalPath(string name)
        {
            var namePath = System.IO.Path.Combine(_tempPath, name);
            if (File.Exists(namePath))
            {
                try
                {
                    File.Delete(namePath);
                }
                catch { }
            }
            return namePath;
        }
        /// <summary>
        /// 检查是否有MediaLibraryDB文件
        /// </summary>
        /// <returns></returns>
        private bool CheckMediaDB()
        {
            // Copies the -wal and -shm files first and the main file last. Failures on the
            // companions are only logged, and the result is true only when the main file copied
            // without an exception; if the device has no main file, companions may still have been
            // copied but the result is false.
            bool result = false;
            // With earlier copies removed here, a companion that is missing on the device is
            // simply absent beside the new database instead of being replaced by one from a
            // previous run, unless its delete failed.
            _localDBPath = GetLocalPath("MediaLibrary.sqlitedb");
            _localDBPathWal = GetLocalPath("MediaLibrary.sqlitedb-wal");
            _localDBPathShm = GetLocalPath("MediaLibrary.sqlitedb-shm");

            var DevicePath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
            var DevicePathWal = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal";
            var DevicePathShm = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm";

            if (_iphone.ItemExists(DevicePathWal))
            {
                try
                {
                    _iphone.CopyFileFromDevice(DevicePathWal, _localDBPathWal);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDBWal File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            if (_iphone.ItemExists(DevicePathShm))
            {
                try
                {
                    _iphone.CopyFileFromDevice(DevicePathShm, _localDBPathShm);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDBShm File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }

            if (_iphone.ItemExists(DevicePath))//MediaLibraryDB
            {
                //复制手机MediaLibrary数据库文件到本地
                try
                {
                    _iphone.CopyFileFromDevice(DevicePath, _localDBPath);

                    result = true;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("copy MediaLibraryDB File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 获取MediaLibrary.sqlitedb数据库里的视频文件
        /// </summary>
        private void QueryMediaDBData()
        {
            // Reads media rows from the local copy; the connection stays open for the whole loop
            // because GetMediaArtwork and its helpers query the same connection for every row. Any
            // exception ends the loop and is logged, and CloseDBCon runs afterwards in both cases.
            if (OpenDBCon())
            {
                try
                {

                    // CheckTableExist matches by substring, so this passes when any table name
                    // contains item.
                    if (CheckTableExist("item"))
                    {
                        LogMessager.WriteInfo("--------------Query MediaDB Datas---------------");
                        var version = _iphone.ProductVersion;
                        // Left joins item_extra, base_location and item_stats on item_pid and
                        // keeps rows whose media_kind is in a fixed list; because that filter is
                        // on item_extra's column, items with no item_extra row drop out.
                        using (SQLiteCommand command = new SQLiteCommand("select a.item_pid,a.media_type, b.file_size, b.location,b.title, b.total_time_ms,c.path,d.has_been_played,d.bookmark_time_ms from item a left join item_extra b on \r\na.item_pid=b.item_pid left join base_location c on a.base_location_id=c.base_location_id left join item_stats d on b.item_pid=d.item_pid where b.media_kind in (2,6,16,32,1024,33,48,65538)", dbConnection))
                        {
                            using (SQLiteDataReader dbReader = command.ExecuteReader())
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        // IsSkip stops the loop after the rows read so far; items
                                        // already added remain in ScanFileList.
                                        CheckSuspendThread();
                                        if (IsSkip)
                                        {
                                            break;
                                        }

                                        // Every column falls back to 0 or an empty string when
                                        // NULL; sizes and times are parsed from their text form,
                                        // so a non-numeric value throws and ends the whole query
                                        // through the outer catch.
                                        long InodeNumber = dbReader["item_pid"] != DBNull.Value ? (long)dbReader["item_pid"] : 0;
                                        string filename = dbReader["location"] != DBNull.Value ? dbReader["location"].ToString() : "";
                                        string displayName = dbReader["title"] != DBNull.Value ? dbReader["title"].ToString() : "";
                                        string filepath = dbReader["path"] != DBNull.Value ? dbReader["path"].ToString() : "";
                                        long length = dbReader["file_size"] != DBNull.Value ? long.Parse(dbReader["file_size"].ToString()) : 0;
                                        double total_time_ms = dbReader["total_time_ms"] != DBNull.Value ? double.Parse(dbReader["total_time_ms"].ToString()) : 0;
                                        double playTime = dbReader["bookmark_time_ms"] != DBNull.Value ? double.Parse(dbReader["bookmark_time_ms"].ToString()) : 0;
                                        int has_been_played = dbReader["has_been_played"]!=DBNull.Value ?Convert.ToInt32(dbReader["has_been_played"]):0;

                                        // Rows without a file name or directory cannot be located
                                        // on the device and are skipped.
                                        if (!string.IsNullOrEmpty(filename) && !string.IsNullOrEmpty(filepath))
                                        {
                                            // Builds an absolute device path: a row with path
                                            // dir/sub and location clip.m4v becomes
                                            // /dir/sub/clip.m4v.
                                            StringBuilder sbTemp = new StringBuilder();
                                            sbTemp.Append("/");
                                            sbTemp.Append(filepath.ToString());
                                            sbTemp.Append("/");
                                            sbTemp.Append(filename.ToString());

                                            string tempFilePathName = sbTemp.ToString();

                                            // A row counts only when the file still exists on the
                                            // device and VerifyFileIsLargeVideo accepts its name
                                            // and the size recorded in the database, not a size
                                            // read from the device.
                                            if (_iphone.ItemExists(sbTemp.ToString()) && ToolsHelperView.VerifyFileIsLargeVideo(filename, length))
                                            {
                                                // Running totals go to listeners after each accepted
                                                // file, so the counts grow per item rather than at
                                                // the end.
                                                this.FileCount++;
                                                this.FileSize += length;
                                                this.FileTotalCount++;

                                                NoticeFileTotalCount();
                                                NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);

                                                // Recorded so the directory walk can tell that this
                                                // file was already counted.
                                                _videoDBPath.Add(tempFilePathName);

                                                ScanFileInfo videoInfo = new ScanFileInfo();
                                                videoInfo.FileName = displayName;
                                                // DbID keeps item_pid, which CleanJunkFilesData
                                                // later uses to delete this item's rows.
                                                videoInfo.DbID = InodeNumber;
                                                videoInfo.VideoType = LargeVideoType.MediaVideo;
                                                videoInfo.TotalTime = total_time_ms;
                                                videoInfo.PlayTime = playTime;
                                                // Played items are marked watched; when no bookmark
                                                // was stored the play time is set to the full
                                                // length, e.g. total 90000 ms with bookmark 0 gives
                                                // PlayTime 90000. Unplayed items keep the bookmark
                                                // as PlayTime.
                                                if (has_been_played > 0)
                                                {
                                                    //此处写死，如果播放时间为0，播放时间与总时间相等
                                                    if (playTime == 0)
                                                    {
                                                        videoInfo.PlayTime = total_time_ms;
                                                    }
                                                    videoInfo.IsWatched = true;
                                                }
                                                else
                                                {
                                                    videoInfo.IsWatched = false;
                                                }
                                                string artworkPath = "";
                                                // Artwork lookup failures are logged and leave the
                                                // item without a thumbnail rather than dropping it.
                                                try
                                                {
                                                    artworkPath = GetMediaArtwork(InodeNumber);
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogMessager.WriteInfo("Read media artwork exception:"+ex.Message);
                                                }
                                                // The artwork path is used only if it exists on the
                                                // device, which also filters out the last candidate
                                                // that the older-device branch of GetMediaArtwork
                                                // returns when no format matched.
                                                if (!string.IsNullOrEmpty(artworkPath))
                                                {
                                                    if (_iphone.ItemExists(artworkPath))
                                                    {
                                                        videoInfo.ImgPath = artworkPath;
                                                        videoInfo.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, artworkPath);
                                                    }
                                                }
                                                videoInfo.FilePath = tempFilePathName;
                                                videoInfo.FileSize = length;

                                                ScanFileList.Add(videoInfo);

                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Scan media large video exception:" + ex.Message);
                }
                CloseDBCon();
            }
            LogMessager.WriteInfo("--------------Query MediaDB Datas End---------------");
        }

        /// <summary>
        /// Opens dbConnection on the local copy made by CheckMediaDB, returning false without
        /// touching the field when no path was set or the file is missing. SQLite also reads the
        /// -wal and -shm files sitting beside it, which is why CheckMediaDB copies them into the
        /// same folder. On an open failure the connection is disposed and set to null, which makes
        /// CheckTableExist return false.
        /// </summary>
        protected bool OpenDBCon()
        {
            bool openresult = false;
            if (string.IsNullOrEmpty(_localDBPath))
            {
                return false;
            }
            if (!System.IO.File.Exists(_localDBPath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", _localDBPath));
                return false;
            }
            try
            {
                dbConnection = new SQLiteConnection(("Data Source=" + _localDBPath) + ";Version=3;");
                dbConnection.Open();
                openresult = true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + _localDBPath);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                dbConnection.Dispose();
                dbConnection = null;
                openresult = false;
            }
            return openresult;
        }

        /// <summary>
        /// Closes and disposes the connection but keeps the reference, so dbConnection being
        /// non-null does not mean it is open; each user must reopen it through OpenDBCon.
        /// </summary>
        protected void CloseDBCon()
        {
            if (dbConnection != null)
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }

        /// <summary>
        /// Queries sqlite_master with LIKE '%name%', so it is true when any table name contains the
        /// text; for example item also matches a table named item_extra. The name is passed as a
        /// parameter, and the result is logged.
        /// </summary>
        protected bool CheckTableExist(string tableName)
        {
            if (dbConnection == null)
            {
                return false;
            }
            bool flag = false;
            StringBuilder sqlTxt = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");
            using (SQLiteCommand command = new SQLiteCommand(sqlTxt.ToString(), dbConnection))
            {
                command.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                if (command.ExecuteScalar() != null)
                {
                    flag = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, flag));
            return flag;
        }

        /// <summary>
        /// 获取封面图片路径
        /// </summary>
        /// <param name="dbID"></param>
        /// <returns></returns>
        private string GetMediaArtwork(long dbID)
        {
            // Chooses the artwork lookup by iOS version: above 8.2 and below 8.4 uses
            // ReadiOS8ArtworkItems, 8.4 and later ReadiOS9ArtworkItems, 8.0 to 8.2 inclusive
            // ReadNewIosArtworkItems, and anything older the cache-id hash scheme. For example 8.3
            // goes to ReadiOS8ArtworkItems and 8.2 to ReadNewIosArtworkItems. A version string
            // that Version cannot parse throws, which QueryMediaDBData catches per item.
            string artworkPath = "";
            string version = _iphone.DeviceBaseInfo.ProductVersion;
            Version v8_0 = new Version("8.0");
            Version v = new Version(version);
            if (v >= v8_0)
            {
                Version v8_2 = new Version("8.2");
                Version v8_4 = new Version("8.4");
                if (v > v8_2 && v < v8_4)
                {
                    artworkPath = ReadiOS8ArtworkItems(dbID);

                }
                else if (v >= v8_4)
                {
                    artworkPath = ReadiOS9ArtworkItems(dbID);
                }
                else
                {
                    artworkPath = ReadNewIosArtworkItems(dbID);
                }
            }
            else
            {
                    // The older scheme loads the artwork_info format ids and the id-to-cache map
                    // once and reuses them, reloading while the map is empty. With no format ids
                    // it returns an empty path before the map is read.
                    if (formatIDs == null || artworkDict.Count==0)
                    {
                        formatIDs = ReadArtworkFormatIDs();
                        if (formatIDs == null || formatIDs.Count==0)
                        {
                            LogMessager.WriteInfo("Track Artwork formatIDs Is Null.");
                            return "";
                        }
                        ReadTrackArtworkInfos();
                    }

                    // Returns a folder and file stem relative to the Artwork folder, or an empty
                    // value when nothing can be derived.
                    string fileName = ReadTrackArtworkFileName(dbID);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        return "";
                    }
                    // Tries each format id in query order and stops at the first file that exists;
                    // if none exists, the path built from the last format stays in artworkPath, so
                    // callers must check existence themselves.
                    foreach (string format in formatIDs)
                    {
                        artworkPath = string.Format("{0}/{1}_{2}.jpg", "/iTunes_Control/iTunes/Artwork", fileName, format);
                        if (_iphone.ItemExists(artworkPath))
                        {
                            break;
                        }
                    }
            }
            return artworkPath;
        }

        /// <summary>
        /// 扫描遍历文件，并把视频文件添加至List中
        /// </summary>
        /// <param name="scanPath"></param>
        private void StartScanLargeVideo(string scanPath)
        {

            // Lists only the top folder without recursing and collects its subdirectories; files
            // directly inside it are added to ScanFileList during this call.
            List<IPhoneFileInfo> FolderFileInfo = ScanDirectoryInfo(scanPath, false);//第一次只获取包含一级的子层级的数据
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                // ScanDirectoryInfo returns only directories, so TotalCount is the number of
                // subfolders; CurrCount is also raised by the level-0 loop in
                // ScanChildDirectoryInfo for each subfolder's children.
                TotalCount = FolderFileInfo.Count;//同目录下传入进来的文件与文件夹一起计算
                CurrCount = 0;
                SuspectCount = 0;

                foreach (IPhoneFileInfo info in FolderFileInfo)
                {
                    // IsSkip ends the walk at once, leaving progress where it stopped.
                    if (IsSkip)
                    {
                        return;
                    }

                    // Each subfolder is opened with recursion on, which records it in _folderPath
                    // and walks everything below it.
                    ScanDirectoryInfo(info.Path, true);

                    CurrCount++;

                    ProgressVal = (CurrCount / (double)TotalCount) * 100;
                    NoticeProgressMessage(ProgressVal);
                }
            }
        }


        /// <summary>
        /// 遍历文件，并把视频文件加入到List中
        /// </summary>
        /// <param name="scanPath">目标路径</param>
        /// <param name="isRecursion">是否搜索子目录</param>
        /// <returns>子文件夹List</returns>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath, bool isRecursion)
        {

            // Reads one directory through a device handle: GetDirectoryBuffer yields the first
            // entry and ReadBuffer each next one until null. Files go through ScanFileAddUpToList
            // and subdirectories are collected and returned. It returns null when the handle
            // cannot be opened or the first entry is empty.
            List<IPhoneFileInfo> folderFileInfo = null;
            string detailScanPath = _iphone.GetFullPath(scanPath);
            IntPtr fileHandle = _iphone.GetDirectoryHandle(detailScanPath);
            if (fileHandle != IntPtr.Zero)
            {
                try
                {
                    string path = _iphone.GetDirectoryBuffer(detailScanPath, fileHandle);
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (isRecursion)
                        {
                            // Only recursive calls record the folder in _folderPath.
                            this._folderPath.Add(scanPath);
                        }
                        folderFileInfo = new List<IPhoneFileInfo>();
                        while (path != null)
                        {
                            // Skips the . and .. entries so the walk does not revisit the folder
                            // itself or its parent.
                            if ((path != ".") && (path != ".."))
                            {
                                CheckSuspendThread();
                                if (IsSkip)
                                {
                                    break;
                                }


                                IPhoneFileInfo info = this._iphone.GetItemsInDirectoryInfo(detailScanPath, fileHandle, path);
                                if (info != null)
                                {
                                    if (info.Type == IPhoneConnector.FileType.File)
                                    {
                                        ScanFileAddUpToList(info);
                                    }
                                    if (info.Type == IPhoneConnector.FileType.Dir)
                                    {

                                        folderFileInfo.Add(info);
                                    }
                                }
                            }
                            path = _iphone.ReadBuffer(fileHandle, path, detailScanPath);
                        }
                    }
                    // This call's handle is closed before the subfolders are walked, each of which
                    // opens its own handle.
                    this._iphone.CloseDirectory(fileHandle);
                    if (isRecursion)
                    {
                        // Recursion starts at level 0, where each finished child folder advances
                        // the progress count.
                        ScanChildDirectoryInfo(folderFileInfo, 0);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);

                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
            return folderFileInfo;
        }

        /// <summary>
        /// 将视频文件添加至List
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            // Shows the entry name to listeners, then accepts the file only when
            // VerifyFileIsLargeVideo approves its path and device-reported size and
            // DetermineIsinvalid confirms the database query did not already list it.
            NoticeTipMessage(iphoneFileInfo.Name);

            string fullName = iphoneFileInfo.Path;
            long fileSize = iphoneFileInfo.Size;

            if (ToolsHelperView.VerifyFileIsLargeVideo(fullName, fileSize) && DetermineIsinvalid(fullName))
            {
                this.FileCount++;
                this.FileSize += fileSize;
                this.FileTotalCount++;

                NoticeFileTotalCount();
                NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);

                // Items from the walk carry only name, path and size; DbID is not set, unlike
                // items from the database.
                ScanFileInfo videoInfo = new ScanFileInfo();

                videoInfo.FileName = Path.GetFileName(fullName);
                videoInfo.FilePath = fullName;
                videoInfo.FileSize = fileSize;

                ScanFileList.Add(videoInfo);

            }
        }

        /// <summary>
        /// Returns true when the path is not among _videoDBPath, meaning the database query did not
        /// count the file; an empty path gives false and an empty list gives true. The comparison
        /// is an exact, case-sensitive string match, so /a/b.mp4 and /A/b.mp4 count as different
        /// files.
        /// </summary>
        private bool DetermineIsinvalid(string syncFilePath)
        {
            bool isRes = true;
            if (!string.IsNullOrEmpty(syncFilePath))
            {
                if (_videoDBPath != null && _videoDBPath.Count > 0)
                {
                    foreach (string filePath in _videoDBPath)
                    {
                        if (object.Equals(syncFilePath, filePath.ToString()))
                        {
                            isRes = false;
                            break;
                        }
                    }
                }
                else
                {
                    isRes = true;
                }
            }
            else
            {
                isRes = false;
            }
            return isRes;
        }

        /// <summary>
        /// Depth-first walk over a list of folders: each one is opened, its files passed to
        /// ScanFileAddUpToList and its subfolders collected, then the same method runs on those
        /// with level 1. Only the level-0 loop updates CurrCount and progress, once per folder of
        /// the first list.
        /// </summary>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo info2 in FolderFileInfo)
                {
                    CheckSuspendThread();
                    if (IsSkip)
                    {
                        return;
                    }
                    string detailScanPath = this._iphone.GetFullPath(info2.Path);
                    IntPtr fileHandle = this._iphone.GetDirectoryHandle(detailScanPath);
                    // A folder that cannot be opened is skipped but still counts toward progress
                    // at level 0.
                    if (fileHandle != IntPtr.Zero)
                    {
                        this._folderPath.Add(info2.Path);
                        List<IPhoneFileInfo> folderFileInfo = new List<IPhoneFileInfo>();
                        try
                        {
                            string path = this._iphone.GetDirectoryBuffer(detailScanPath, fileHandle);
                            if (!string.IsNullOrEmpty(path))
                            {
                                while (path != null)
                                {
                                    if ((path != ".") && (path != ".."))
                                    {
                                        CheckSuspendThread();
                                        if (IsSkip)
                                        {
                                            break;
                                        }
                                        try
                                        {
                                            IPhoneFileInfo info = this._iphone.GetItemsInDirectoryInfo(detailScanPath, fileHandle, path);
                                            if (info != null)
                                            {
                                                if (info.Type == IPhoneConnector.FileType.File)
                                                {
                                                    this.ScanFileAddUpToList(info);
                                                }
                                                if (info.Type == IPhoneConnector.FileType.Dir)
                                                {
                                                    folderFileInfo.Add(info);
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // An error reading one entry stops the entire walk by
                                            // setting IsSkip, which every loop checks.
                                            this.IsSkip = true;
                                        }
                                    }
                                    path = this._iphone.ReadBuffer(fileHandle, path, detailScanPath);
                                }
                            }
                            this._iphone.CloseDirectory(fileHandle);
                        }
                        catch (Exception exception)
                        {
                            // Errors outside a single entry are logged, and any subfolders already
                            // collected are still walked below.
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Error);
                        }
                        if ((folderFileInfo != null) && (folderFileInfo.Count > 0))
                        {
                            this.ScanChildDirectoryInfo(folderFileInfo, 1);
                        }
                    }
                    if (level == 0)
                    {
                        this.CurrCount++;
                        this.ProgressVal = (((double)this.CurrCount) / ((double)this.TotalCount)) * 100.0;
                        NoticeProgressMessage(this.ProgressVal);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the checked items: their rows are deleted from the local database copy, the copy
        /// is written back to the device, and only then are the video files deleted there. It
        /// relies on the local paths and temp folder from the last scan. The completion notice is
        /// sent even when nothing was checked or the database could not be opened.
        /// </summary>
        public override void CleanJunkFilesData()
        {
            List<ScanFileInfo> cleanVideoFileItems = this.ScanFileList.FindAll((ScanFileInfo s) => s.IsCheck);

            if (cleanVideoFileItems != null && cleanVideoFileItems.Count > 0)
            {
                lock (dblock)
                {
                    if (OpenDBCon())
                    {
                        // The size reported at the end is the sum over all checked items, computed
                        // before any deletion and reported whatever the outcome.
                        long fileSize = cleanVideoFileItems.Sum(c => c.FileSize);

                        try
                        {
                            // All row deletes for all items share one transaction, so a failure on
                            // any item undoes every item's deletes.
                            using (SQLiteTransaction transaction = dbConnection.BeginTransaction())
                            {
                                bool commitstatus = true;
                                foreach (var videoItem in cleanVideoFileItems)
                                {
                                    long dbid = videoItem.DbID;

                                    int executeResult = 0;
                                    // Deletes from item first; item_extra is touched only when
                                    // that removed a row, and item_video only when item_extra
                                    // removed a row and the table exists.
                                    using (SQLiteCommand deletecmd = new SQLiteCommand(dbConnection))
                                    {
                                        try
                                        {
                                            deletecmd.CommandText = "delete from item where item_pid = @item_pid";
                                            deletecmd.Parameters.AddWithValue("@item_pid", dbid);
                                            executeResult = deletecmd.ExecuteNonQuery();
                                            LogMessager.WriteInfo("delete item:" + executeResult.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            executeResult = -1;
                                            commitstatus = false;
                                            LogMessager.WriteInfo("Delete MediaLibrary DB Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                                        }
                                    }
                                    if (executeResult > 0)
                                    {
                                        using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                                        {
                                            try
                                            {
                                                cmd.CommandText = "delete from item_extra where item_pid = @item_pid";
                                                cmd.Parameters.AddWithValue("@item_pid", dbid);
                                                executeResult = cmd.ExecuteNonQuery();   
                                                LogMessager.WriteInfo("delete item_extra:" + executeResult.ToString());
                                            }
                                            catch (Exception ex)
                                            {
                                                executeResult = -1;
                                                commitstatus = false;
                                                LogMessager.WriteInfo("Delete MediaLibrary DB Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                                            }
                                        }
                                    }
                                    // CheckTableExist uses a substring LIKE, so this also passes
                                    // if another table name contains item_video.
                                    if (executeResult > 0 && CheckTableExist("item_video"))
                                    {
                                        using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                                        {
                                            try
                                            {
                                                cmd.CommandText = "delete from item_video where item_pid = @item_pid";
                                                cmd.Parameters.AddWithValue("@item_pid", dbid);
                                                executeResult = cmd.ExecuteNonQuery();
                                                LogMessager.WriteInfo("delete item_video:" + executeResult.ToString());
                                            }
                                            catch (Exception ex)
                                            {
                                                executeResult = -1;
                                                commitstatus = false;
                                                LogMessager.WriteInfo("Delete MediaLibrary DB Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                                            }
                                        }
                                    }
                                    // The file path is queued whatever the delete counts were,
                                    // including an item whose item row was already gone.
                                    RemoveVideoList.Add(videoItem.FilePath);
                                }
                                // On rollback the queue is emptied, so no device file is deleted
                                // while the database still holds the rows.
                                if (commitstatus)
                                {
                                    transaction.Commit();
                                }
                                else
                                {
                                    transaction.Rollback(); 
                                    RemoveVideoList.Clear();
                                }
                            }
                            //复制数据库与别的文件后再关闭数据库
                            CopyFileWalSHM();//复制MediaLibrary.sqlitedb-wal 与MediaLibrary.sqlitedb-shm数据库文件
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("clean large media exception:" + ex.Message);
                        }
                        CloseDBCon();

                        System.Threading.Thread.Sleep(1000); //等待一秒后再继续进行拷贝
                        // Device files are deleted only after the database reached the device, so
                        // a failed upload leaves both the old database and the videos in place.
                        if (RestoreMediaSqliteToDevice())
                        {
                            foreach (var file in RemoveVideoList)
                            {
                                if (_iphone.ItemExists(file))
                                {
                                    _iphone.DeleteFile(file);
                                }
                            }
                        }
                        // Reports the selected count and size even if the transaction rolled back
                        // or the upload failed.
                        NoticeFileCountAndSize(cleanVideoFileItems.Count, 0, fileSize);
                    }
                }
            }

            NoticeCleanComplete();
        }

        /// <summary>
        /// Uploads the local database to the device's iTunes folder, then the -wal and -shm
        /// snapshots if CopyFileWalSHM made them; the live local -wal and -shm files are never
        /// uploaded. The result is true once the main file copied, even without snapshots, and
        /// false when no device is set, the local file is missing or any copy throws.
        /// </summary>
        public bool RestoreMediaSqliteToDevice()
        {
            if (_iphone == null)
            {
                return false;
            }
            var SerialNumber = _iphone.DeviceBaseInfo.SerialNumber;
            bool result = false;
            var devicePath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
            var deviceWalPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal";
            var deviceShmPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm";

            if (!string.IsNullOrEmpty(_localDBPath) && System.IO.File.Exists(_localDBPath))
            {
                //将本地的MediaLibrary数据库文件拷贝回手机
                try
                {

                    if (!string.IsNullOrEmpty(_localDBPath))
                    {
                        _iphone.CopyFileToDevice(_localDBPath, devicePath);

                        // The Copy paths are empty until a clean has made snapshots, and
                        // File.Exists on an empty path is false, so nothing is sent for them then.
                        if (System.IO.File.Exists(_localDBPathWalCopy))
                        {
                            _iphone.CopyFileToDevice(_localDBPathWalCopy, deviceWalPath);
                        }
                        if (System.IO.File.Exists(_localDBPathShmCopy))
                        {
                            _iphone.CopyFileToDevice(_localDBPathShmCopy, deviceShmPath);
                        }
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    LogMessager.WriteDebug(string.Format("copy PhotoDB File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            else
            {
                result = false;
                LogMessager.WriteInfo(string.Format("DataBase Path:{0} Is Not Exist!", devicePath));
            }
            return result;
        }

        /// <summary>
        /// Copies the local -shm and -wal files to siblings ending in -Copy, deleting an earlier
        /// copy first because FileInfo.CopyTo does not overwrite by default. A companion that does
        /// not exist locally gets no copy and its Copy path keeps its previous value; IO errors
        /// propagate to CleanJunkFilesData.
        /// </summary>
        private void CopyFileWalSHM()
        {
            if (System.IO.File.Exists(_localDBPathShm))//MediaLibrary.sqlitedb-shm复制，不管后续操作是否执行成功。
            {
                //数据库减少条目，操作前删除复制文件
                _localDBPathShmCopy = _localDBPathShm + "-Copy";
                if (System.IO.File.Exists(_localDBPathShmCopy))
                {
                    System.IO.File.Delete(_localDBPathShmCopy);
                }

                FileInfo fi = new FileInfo(_localDBPathShm);
                fi.CopyTo(_localDBPathShmCopy);
            }
            if (System.IO.File.Exists(_localDBPathWal))//MediaLibrary.sqlitedb-wal复制，不管后续操作是否执行成功。
            {
                _localDBPathWalCopy = _localDBPathWal + "-Copy";
                if (System.IO.File.Exists(_localDBPathWalCopy))
                {
                    System.IO.File.Delete(_localDBPathWalCopy);
                }

                FileInfo fi = new FileInfo(_localDBPathWal);
                fi.CopyTo(_localDBPathWalCopy);
            }
        }

        /// <summary>
        /// Applies one check state to every scanned item, with null treated as checked: null or
        /// true checks all, false clears all.
        /// </summary>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            bool temp = !isChecked.HasValue || isChecked.Value;

            if (this.ScanFileList != null)
            {
                foreach (var item in this.ScanFileList)
                {
                    item.IsCheck = temp;
                }
            }
        }

        /// <summary>
        /// Artwork format ids cached by GetMediaArtwork for devices before iOS 8; null until first
        /// loaded.
        /// </summary>
        List<string> formatIDs;
        /// <summary>
        /// 根据ID获取封面图片路径
        /// </summary>
        /// <param name="DBId"></param>
        /// <returns></returns>
        public string ReadTrackArtworkFileName(long DBId)
        {
            // Looks up the artwork_cache_id for the id in artworkDict, falling back to 0 when
            // absent, hashes its decimal text with ConvertArtworkCacheID and turns the hash into a
            // folder and file stem. An unknown id therefore still yields the name derived from
            // cache id 0. The map is keyed by sync_id from iOS 6 on, while GetMediaArtwork passes
            // item_pid.
            long ArtworkCacheId = 0;
            if (artworkDict.ContainsKey(DBId))
            {
                ArtworkCacheId = artworkDict[DBId];
            }
            string ArtworkCacheName = ConvertArtworkCacheID(ArtworkCacheId.ToString());
            return GetArtworkFileName(ArtworkCacheName);
        }
        /// <summary>
        /// Turns a hex hash into folder/stem: the lowercased hash gives the folder from its first
        /// two characters, and the stem is 16 characters starting at index 2, since a 40-character
        /// SHA-1 hex string minus 24 leaves 16. CheckFileName then matches that stem on the device;
        /// when it finds nothing, the result is just the folder followed by a slash. A null or
        /// empty hash returns null.
        /// </summary>
        private string GetArtworkFileName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }
            hash = hash.ToLower();
            string detailPath = "";
            string folderName = GetArtworkFolderName(hash);
            if (!string.IsNullOrEmpty(folderName))
            {
                detailPath = hash.Substring(2, hash.Length - 24);
                detailPath = CheckFileName(folderName, detailPath);// 从2开始截取，尾部截取22位
                detailPath = folderName + "/" + detailPath;
            }
            return detailPath;
        }
        /// <summary>
        /// 校验文件名是否正确，不正确则校验去掉0后是否一样
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string CheckFileName(string folderName, string fileName)
        {
            // Lists files in /iTunes_Control/iTunes/Artwork/<folder> and compares each name's part
            // before the first underscore with the expected stem. An exact match returns the stem;
            // otherwise names equal after removing every 0 also match and the device's spelling is
            // returned, e.g. expected 1a20 and file 1a2_x.jpg both reduce to 1a2 and yield 1a2. No
            // folder or no match gives an empty string.
            string filePath = "";
            string folderPath = "/iTunes_Control/iTunes/Artwork/" + folderName;
            if (_iphone.IsDirectory(folderPath))
            {
                List<IPhoneFileInfo> fileItems = _iphone.GetItemsInDirectory(folderPath, DirectoryItems.File);
                if (fileItems != null)
                {
                    foreach (IPhoneFileInfo info in fileItems)
                    {
                        string[] originalName = info.Name.Split('_');
                        if (originalName != null)
                        {
                            string tempFileName = originalName.First();
                            if (tempFileName == fileName)
                            {
                                filePath = fileName;
                                break;
                            }
                            else
                            {
                                string tempFileNameNoZero = tempFileName.Replace("0", "");
                                string fileNameNoZero = fileName.Replace("0", "");

                                if (tempFileNameNoZero == fileNameNoZero)
                                {
                                    filePath = tempFileName;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            return filePath;
        }
        /// <summary>
        /// Resolves artwork from iOS 8.4 on: takes the artwork_token linked to the entity id in
        /// artwork_token and reads relative_path from artwork, joining it under Artwork/Originals.
        /// It uses the open dbConnection, so it works only while QueryMediaDBData holds it open.
        /// With several rows the last non-empty path wins; no row gives an empty string.
        /// </summary>
        public string ReadiOS9ArtworkItems(long dbId)
        {
            string imgPath = "";
            string folderPath = "/iTunes_Control/iTunes/Artwork/Originals";
            using (SQLiteCommand cmd = new SQLiteCommand("select relative_path from artwork where artwork.artwork_token =(\r\nselect artwork_token from artwork_token where entity_pid = @sync_id)", dbConnection))
            {
                cmd.Parameters.AddWithValue("@sync_id", dbId);
                using (SQLiteDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // A NULL column comes back as DBNull, whose text is empty, so the
                        // IsNullOrEmpty check skips it.
                        string relativePath = dbReader["relative_path"] != null ? dbReader["relative_path"].ToString() : "";
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            imgPath = Path.Combine(folderPath, relativePath);
                        }
                    }
                }
            }
            return imgPath;
        }
        /// <summary>
        /// Used above 8.2 and below 8.4: treats the id as an item_store sync_id, maps it to
        /// item_pid, then to that item's sync_artwork_token and finally to artwork.relative_path.
        /// Each scalar subquery uses its first matching row if several exist, and the result rules
        /// match ReadiOS9ArtworkItems.
        /// </summary>
        public string ReadiOS8ArtworkItems(long dbId)
        {
            string imgPath = "";
            string folderPath = "/iTunes_Control/iTunes/Artwork/Originals";
            using (SQLiteCommand cmd = new SQLiteCommand("select relative_path from artwork where artwork.artwork_token =(\r\nselect sync_artwork_token from item_artwork where item_pid = (\r\nselect item_pid from item_store where sync_id =@sync_id))", dbConnection))
            {
                cmd.Parameters.AddWithValue("@sync_id",dbId);
                using (SQLiteDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        string relativePath = dbReader["relative_path"] != null ? dbReader["relative_path"].ToString() : "";
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            imgPath = Path.Combine(folderPath, relativePath);
                        }
                    }
                }
            }
            return imgPath;
        }
        /// <summary>
        /// Used for 8.0 through 8.2: goes straight from item_pid to sync_artwork_token in
        /// item_artwork and then to artwork.relative_path, with the same last-row-wins and
        /// empty-result rules as the other readers.
        /// </summary>
        public string ReadNewIosArtworkItems(long dbId)
        {
            string imgPath = "";
            string folderPath = "/iTunes_Control/iTunes/Artwork/Originals";
            using (SQLiteCommand cmd = new SQLiteCommand(@"select relative_path from artwork where artwork_token = (select sync_artwork_token from item_artwork where item_artwork.item_pid = @item_pid)", dbConnection))
            {
                cmd.Parameters.AddWithValue("@item_pid", dbId);
                using (SQLiteDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        string relativePath = dbReader["relative_path"] != null ? dbReader["relative_path"].ToString() : "";
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            imgPath = Path.Combine(folderPath, relativePath);
                        }
                    }
                }
            }
            return imgPath;
        }
        /// <summary>
        /// Fills artworkDict for the pre-iOS 8 scheme: from iOS 6 the key is item_store.sync_id
        /// joined on item_pid, before that item_extra.item_pid, and the value is artwork_cache_id.
        /// NULL values become 0, and only the first row for each key is kept, so later duplicates
        /// are ignored.
        /// </summary>
        public void ReadTrackArtworkInfos()
        {
            string sqlString = "";
            Version iosv6_0 = new Version("6.0");
            Version v = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            if (v >= iosv6_0)
            {
                sqlString = "SELECT artwork_cache_id,item_store.sync_id as pid FROM item_store,item_extra where item_store.item_pid = item_extra.item_pid";
            }
            else
            {
                sqlString = "SELECT artwork_cache_id,item_pid as pid FROM item_extra";
            }
            using (SQLiteCommand cmd = new SQLiteCommand(sqlString, dbConnection))
            using (SQLiteDataReader dbReader = cmd.ExecuteReader())
            {
                while (dbReader.Read())
                {
                    long cacheID = dbReader["artwork_cache_id"] != DBNull.Value ? (long)dbReader["artwork_cache_id"] : 0;
                    long pid = dbReader["pid"] != DBNull.Value ? (long)dbReader["pid"] : 0;

                    if (!artworkDict.ContainsKey(pid))
                    {
                        artworkDict.Add(pid, cacheID);
                    }
                }
            }
        }
        /// <summary>
        /// Returns each distinct non-empty format_id from artwork_info as text, in the order the
        /// grouped query yields them; GetMediaArtwork tries file names in this order.
        /// </summary>
        public List<string> ReadArtworkFormatIDs()
        {
            string formatID = "";
            List<string> formats = new List<string>();
            using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT format_id FROM artwork_info group by format_id", dbConnection))
            using (SQLiteDataReader dbReader = cmd.ExecuteReader())
            {
                while (dbReader.Read())
                {
                    formatID = dbReader["format_id"] != DBNull.Value ? dbReader["format_id"].ToString() : "";
                    if (!string.IsNullOrEmpty(formatID))
                    {
                        formats.Add(formatID);
                    }
                }
            }
            return formats;
        }
        /// <summary>
        /// Hashes the decimal text of a cache id with SHA-1 over its UTF-8 bytes and returns 40
        /// uppercase hex characters without dashes; empty input or a hashing error gives an empty
        /// string. GetArtworkFileName lowercases the result before slicing it.
        /// </summary>
        private string ConvertArtworkCacheID(string CacheId)
        {
            string key = "";
            if (string.IsNullOrEmpty(CacheId))
            {
                return key;
            }
            try
            {
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                byte[] bytes_sha1_in = Encoding.UTF8.GetBytes(CacheId);
                byte[] bytes_sha1_out = sha1.ComputeHash(bytes_sha1_in);
                sha1.Clear();
                bytes_sha1_in = null;
                sha1.Dispose();
                key = BitConverter.ToString(bytes_sha1_out).Replace("-", "");
            }
            catch (Exception)
            {
                key = "";
            }
            return key;
        }
        /// <summary>
        /// Builds an Originals path from a hash: the folder comes from GetArtworkFolderName and the
        /// file is the hash without its first two characters plus .jpeg, or .jpg when the .jpeg
        /// file is not on the device. The .jpg path is returned without checking that it exists,
        /// and for a 40-character hash the file stem has 38 characters.
        /// </summary>
        private string GetIos8ArtworkFileName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }
            hash = hash.ToLower();
            string detailPath = "";
            string folderName = GetArtworkFolderName(hash);
            if (!string.IsNullOrEmpty(folderName))
            {
                folderName = "/iTunes_Control/iTunes/Artwork/Originals/"+folderName;
                detailPath = hash.Substring(2,hash.Length-2)+".jpeg";
                detailPath = folderName+"/"+detailPath;
                if (!_iphone.ItemExists(detailPath))
                {
                    detailPath = hash.Substring(2, hash.Length-2) + ".jpg";
                    detailPath = folderName + "/" + detailPath;
                }
            }
            return detailPath;
        }
        /// <summary>
        /// Takes the first two hash characters as the folder; below iOS 8 a leading 0 is dropped,
        /// so 0f becomes f while ab stays ab. From 8.0 on both characters are kept.
        /// </summary>
        private string GetArtworkFolderName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }
            string folderName = hash.Substring(0, 2);
            Version v = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            Version v8_0 = new Version("8.0");
            if (v < v8_0&&folderName.StartsWith("0"))//节省字符
            {
                folderName = folderName.Substring(1,1);
            }
            return folderName;
        }
    }
}
