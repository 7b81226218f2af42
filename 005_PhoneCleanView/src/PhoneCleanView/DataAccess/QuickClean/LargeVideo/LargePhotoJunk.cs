/*
 * Lists large videos recorded in the device's photo library database and deletes the checked ones
 * by removing their database rows. A scan gets a local copy of the photo database from PhotoDBTool
 * and picks the asset table from the iOS major version. For each asset row whose built path exists
 * on the device and passes the large-video size test, it adds an entry with asset IDs, duration
 * and thumbnail. The SQLiteConnection and currentVersion are fields shared with the clean step, so
 * CleanJunkFilesData relies on a prior scan having set _iphone, _localDBPath, currentVersion and
 * ScanFileList. Cleaning deletes rows in batches of 100 inside one transaction and registers the
 * file and thumbnail paths with PhotoDBTool. A separate recursive directory walk from a given
 * start path can add large videos whose paths are not in _videoDBPath, and two public helpers read
 * a device file or thumbnail into bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IPhoneConnector;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using System.Data.SQLite;
using PhoneCleanView.Model;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;

namespace PhoneCleanView.DataAccess.QuickClean.LargeVideo
{
    /// <summary>
    /// 大照片扫描类
    /// </summary>
    public class LargePhotoJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// 手机连接对象
        /// </summary>
        private IPhoneConnector.IPhone _iphone;

        /// <summary>
        /// 数据库中的视频路径列表
        /// </summary>
        private List<string> _videoDBPath;

        /// <summary>
        /// 扫描文件夹路径列表
        /// </summary>
        private string[] _scanPathList = { "/DCIM" };

        /// <summary>
        /// 扫描文件夹路径
        /// </summary>
        private List<string> _folderPath = new List<string>();

        /// <summary>
        /// 照片数据库保存到本地的路径
        /// </summary>
        private string _localDBPath = "";
        /// <summary>
        /// 缩略图文件目
        /// </summary>
        private string _imgFileDirectory = "/PhotoData/Metadata";

        /// <summary>
        /// 资源文件表书书
        /// </summary>
        private string _AssetTable = "ZGENERICASSET";

        /// <summary>
        /// 大照片扫描，根据数据库判断是否是需要的文件
        /// </summary>
        /// <param name="iphone">手机连接对象</param>
        public override void ScanJunkFilesData(IPhoneConnector.IPhone iphone)
        {
            // The device is stored for later calls, including the thumbnail helpers and
            // CleanJunkFilesData.
            _iphone = iphone;
            if (_iphone != null)
            {
                CheckSuspendThread();
                string curSerialNum = _iphone.DeviceBaseInfo.SerialNumber;
                if (ScanFileList == null)
                {
                    ScanFileList = new List<ScanFileInfo>();
                }
                // This list is rebuilt on each scan. It collects the device paths of the videos
                // the database lists, which the directory-walk filter uses to leave them out.
                _videoDBPath = new List<string>();
                // PhotoDBTool supplies a model whose LocalDBPath points at a database file on this
                // computer. A null model skips the query and leaves the list empty.
                DBPathModel locaPhotoDB = PhotoDBTool.CreateInstence().GetPhotoDataBase(iphone);
                if (locaPhotoDB != null)
                {
                    CheckSuspendThread();
                    // currentVersion is kept in a field for MoreThaniOS7 and for the version
                    // number that cleaning passes to DeletePhotos.
                    Version.TryParse(iphone.DeviceBaseInfo.ProductVersion, out currentVersion);
                    // Major version 14 and above use the ZASSET table: "14.2" gives ZASSET, while
                    // "13.4" keeps ZGENERICASSET. The field keeps its last value between scans.
                    if (currentVersion.Major >= 14)
                    {
                        _AssetTable = "ZASSET";
                    }
                    _localDBPath = locaPhotoDB.LocalDBPath;
                    if (!string.IsNullOrEmpty(_localDBPath))
                    {
                        try
                        {
                            // Query failures are logged here, so completion is still signalled.
                            QueryPhotoLargeVideo();
                        }
                        catch (Exception edbex)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Scan photo large video exception:" + edbex.Message);
                        }
                    }
                }
            }
            // IsChecked is set to true when nothing was found and to false otherwise.
            if (ScanFileList == null || ScanFileList.Count == 0)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = false;
            }
            NoticeScanComplete();
        }

        /// <summary>
        /// IOS7之后系统升级生成的新的资源表还使用旧版本iOS的数据库
        /// </summary>
        /// <returns></returns>
        private bool MoreThaniOS7()
        {
            if (_iphone == null)
            {
                return false;
            }
            // Any major version above 7 takes the newer query: "8.0" and "13.4" give true, and
            // "7.1" gives false.
            if (currentVersion.Major > 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查询照片数据库中的大视频数据
        /// </summary>
        private void QueryPhotoLargeVideo()
        {
            // The query runs only if the local database opens and a table whose name contains
            // _AssetTable exists. CloseDBCon is called only inside this branch.
            if (OpenDBCon() && CheckTableExist(_AssetTable))
            {
                try
                {
                    LogMessager.WriteInfo("--------------Query PhotoLargeVideoDB Datas---------------");
                    string sql = "";
                    var flag = MoreThaniOS7();
                    if (flag)
                    {
                        // The newer query reads the version-chosen asset table and adds ZDURATION.
                        // Both queries left-join the additional attributes table, so a missing
                        // attribute row leaves addtionID and ZORIGINALFILESIZE null. Both keep
                        // only rows with a directory and a file name and apply the same ZKIND and
                        // zsavedassettype conditions.
                        sql = "select a.Z_PK as assetID,b.Z_PK as addtionID,b.ZORIGINALFILESIZE,a.ZDIRECTORY,a.ZFILENAME,a.ZDURATION from " + _AssetTable + " as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where a.ZDIRECTORY is not null and ZFILENAME is not null and ZKIND = 1 and zsavedassettype!=4";
                    }
                    else
                    {
                        // The older query names ZGENERICASSET directly and returns no duration
                        // column, which is why ZDURATION is read only when flag is true.
                        sql = "select a.Z_PK as assetID,b.Z_PK as addtionID,b.ZORIGINALFILESIZE,a.ZDIRECTORY,a.ZFILENAME from ZGENERICASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where a.ZDIRECTORY is not null and ZFILENAME is not null and ZKIND = 1 and zsavedassettype!=4";
                    }
                    using (SQLiteCommand command = new SQLiteCommand(sql, dbConnection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // Pause and skip are checked for each row. A skip stops
                                    // reading but keeps the rows already added.
                                    CheckSuspendThread();
                                    if (IsSkip)
                                    {
                                        break;
                                    }
                                    var assetid = reader["assetID"] != null ? Convert.ToInt32(reader["assetID"]) : 0;
                                    // Null join results become 0, both for addtionID and, below,
                                    // for the file size. A 0 size goes to the large-video check as
                                    // is.
                                    var addtionid = reader["addtionID"] != DBNull.Value ? Convert.ToInt32(reader["addtionID"]) : 0;
                                    var filename = reader["ZFILENAME"] != null ? reader["ZFILENAME"].ToString() : "";
                                    var filedir = reader["ZDIRECTORY"] != null ? reader["ZDIRECTORY"].ToString() : "";
                                    double videolen = 0;
                                    if (flag)
                                    {
                                        videolen = reader["ZDURATION"] != DBNull.Value ? double.Parse(reader["ZDURATION"].ToString()) : 0;
                                    }
                                    var filesize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? long.Parse(reader["ZORIGINALFILESIZE"].ToString()) : 0;
                                    // The path is built as "/" + directory + "/" + name. For
                                    // example, "DCIM/100APPLE" and "IMG_0001.MOV" give
                                    // "/DCIM/100APPLE/IMG_0001.MOV".
                                    if (!string.IsNullOrEmpty(filename) && !string.IsNullOrEmpty(filedir))
                                    {
                                        StringBuilder pathBuilder = new StringBuilder();
                                        pathBuilder.Append("/");
                                        pathBuilder.Append(filedir);
                                        pathBuilder.Append("/");
                                        pathBuilder.Append(filename);
                                        var path = pathBuilder.ToString();
                                        // A row counts only if that file is on the device and
                                        // ToolsHelperView judges the name and the database size to
                                        // be a large video.
                                        if (_iphone.ItemExists(path) && ToolsHelperView.VerifyFileIsLargeVideo(filename, filesize))
                                        {
                                            FileCount++;
                                            FileSize += filesize;
                                            FileTotalCount++;
                                            NoticeFileTotalCount();
                                            NoticeFileCountAndSize(FileCount, 0, FileSize);
                                            ScanFileInfo info = new ScanFileInfo();
                                            // Recording the path here lets DetermineIsinvalid keep
                                            // the directory walk from listing the same video
                                            // again.
                                            _videoDBPath.Add(path);
                                            // AssetID and AddAssetID are what cleaning later joins
                                            // into the ID lists passed to DeletePhotos.
                                            info.AssetID = assetid;
                                            info.AddAssetID = addtionid;
                                            info.IsInvaild = false;
                                            info.FileName = filename;
                                            info.FilePath = path;
                                            info.TotalTime = videolen;
                                            info.VideoType = LargeVideoType.PhotoVideo;
                                            info.FileSize = filesize;
                                            pathBuilder.Clear();
                                            // The thumbnail path uses the same directory under
                                            // _imgFileDirectory with the extension replaced by
                                            // .JPG, for example
                                            // "/PhotoData/Metadata/DCIM/100APPLE/IMG_0001.JPG". If
                                            // that file is absent, ImgPath stays unset and no
                                            // thumbnail bytes are read.
                                            var videoname = Path.GetFileNameWithoutExtension(filename);
                                            pathBuilder.Append(videoname);
                                            pathBuilder.Append(".JPG");
                                            videoname = pathBuilder.ToString();
                                            pathBuilder.Clear();
                                            pathBuilder.Append(_imgFileDirectory);
                                            pathBuilder.Append("/");
                                            pathBuilder.Append(filedir);
                                            pathBuilder.Append("/");
                                            pathBuilder.Append(videoname);
                                            var imgpath = pathBuilder.ToString();
                                            if (_iphone.ItemExists(imgpath))
                                            {
                                                info.ImgPath = imgpath;
                                                info.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, imgpath);
                                            }
                                            ScanFileList.Add(info);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Because the try covers the whole loop, one failing row ends the query.
                    // Entries already added stay in ScanFileList.
                    ToolsHelper.SysLog.LogMessager.WriteInfo("read large photo exception:" + exc.Message);
                }
                // The connection is closed whether the query succeeded or failed.
                CloseDBCon();
            }
        }

        #region 扫描 SQLite 数据库
        /// <summary>
        /// 检测表是否存在
        /// <param name="tableName">表名称</param>
        /// </summary>
        protected bool CheckTableExist(string tableName)
        {
            // With no open connection the method returns false without running any SQL.
            if (dbConnection == null)
            {
                return false;
            }
            bool isExist = false;
            // The check uses LIKE with the name between % signs, so any table whose name contains
            // the text counts, and SQLite's LIKE ignores ASCII case.
            StringBuilder builder = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%");
            builder.Append(tableName);
            builder.Append("%'");
            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), dbConnection))
            {
                // ExecuteScalar returns the first matching name, or null when no row matches.
                object obj = command.ExecuteScalar();
                if (obj != null)
                {
                    isExist = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, isExist));
            return isExist;
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <returns></returns>
        protected bool OpenDBCon()
        {
            bool result = false;
            // An empty path or a missing file returns false without touching dbConnection.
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
                // The connection goes into the shared field, and the caller closes it through
                // CloseDBCon once done.
                dbConnection = new SQLiteConnection("Data Source=" + _localDBPath + ";Version=3;");
                dbConnection.Open();
                result = true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + _localDBPath);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                // On failure the connection is disposed and nulled, so CheckTableExist and other
                // callers see no connection.
                dbConnection.Dispose();
                dbConnection = null;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        protected void CloseDBCon()
        {
            var photoDBTool = PhotoDBTool.CreateInstence();
            // The WAL/SHM backup is requested from PhotoDBTool before the connection closes and is
            // handed to its restore only after Dispose, so the close happens between the two. A
            // null backup skips the restore.
            var bakModel = photoDBTool.BackupSqliteWalShmFile(_iphone);
            if (dbConnection != null)
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
            if (bakModel != null)
            {
                photoDBTool.RestoreSqliteWalShmFile(bakModel);
            }
        }
        #endregion
        #region 取消备份
        /// <summary>
        /// 扫描iphone中的独存文件
        /// </summary>
        /// <param name="scanPath">要扫描的起始路径</param>
        private void StartScanLargeVideo(string scanPath)
        {
            // This first pass is non-recursive: top-level files are tested as they are found, and
            // the folders come back as the list to walk.
            List<IPhoneFileInfo> listIPFileInfo = ScanDirectoryInfo(scanPath, false);
            if (listIPFileInfo != null && listIPFileInfo.Count > 0)
            {
                // TotalCount is the number of top-level folders, and SuspectCount is reset before
                // the walk.
                TotalCount = listIPFileInfo.Count;
                CurrCount = 0;
                SuspectCount = 0;
                foreach (var info in listIPFileInfo)
                {
                    if (IsSkip)
                    {
                        break;
                    }
                    // Each folder is scanned with recursion on, which records it in _folderPath
                    // and descends into its subfolders.
                    ScanDirectoryInfo(info.Path, true);
                    CurrCount++;
                    ProgressVal = (double)CurrCount / TotalCount * 100;
                    NoticeProgressMessage(ProgressVal);
                }
            }
        }

        /// <summary>
        /// 根据传入的文件夹路径扫描文件夹下的文件
        /// </summary>
        /// <param name="scanPath">要扫描的文件夹路径</param>
        /// <param name="isRecursion">是否递归遍历，true递归遍历（遍历文件夹下的文件及文件夹），false不递归遍历（只遍历文件夹下的文件夹）</param>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath, bool isRecursion)
        {
            // This stays null when the folder cannot be opened or its listing is empty, and
            // callers treat null as nothing to walk.
            List<IPhoneFileInfo> childFolderInfoList = null;
            String fullPath = _iphone.GetFullPath(scanPath);
            IntPtr searchHandle = _iphone.GetDirectoryHandle(fullPath);
            if (searchHandle != IntPtr.Zero)
            {
                try
                {
                    string tmpFileName = _iphone.GetDirectoryBuffer(fullPath, searchHandle);
                    if (!string.IsNullOrEmpty(tmpFileName))
                    {
                        if (isRecursion)
                        {
                            // With recursion on, every opened folder path is recorded in
                            // _folderPath.
                            _folderPath.Add(scanPath);
                        }
                        childFolderInfoList = new List<IPhoneFileInfo>();
                        while (tmpFileName != null)
                        {
                            if (tmpFileName == "." || tmpFileName == "..")
                            {
                                tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, fullPath);
                                continue;
                            }
                            CheckSuspendThread();
                            if (IsSkip)
                            {
                                break;
                            }
                            IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(fullPath, searchHandle, tmpFileName);
                            if (info != null)
                            {
                                //如果是文件且与数据库中的文件不重复则累加文件大小
                                if (info.Type == FileType.File)
                                {
                                    ScanFileAddUpToList(info);
                                }
                                //如果是文件夹
                                if (info.Type == FileType.Directory)
                                {
                                    childFolderInfoList.Add(info);
                                }
                            }
                            tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, fullPath);
                        }
                    }
                    // Closing the handle before recursing means this call holds no directory
                    // handle open while its subfolders are read.
                    _iphone.CloseDirectory(searchHandle);
                    if (isRecursion)
                    {
                        // Level 0 makes ScanChildDirectoryInfo advance progress once for each
                        // direct child folder.
                        ScanChildDirectoryInfo(childFolderInfoList, 0);
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Path does not exist!");
            }
            return childFolderInfoList;
        }

        /// <summary>
        /// 查询需要过滤的同步文件
        /// </summary>
        /// <param name="syncFilePath">文件路径</param>
        /// <returns>true:需要过滤，false：不过滤</returns>
        private bool DetermineIsinvalid(string syncFilePath)
        {
            bool result = true;
            // An empty path returns false. Otherwise the result is true unless the path exactly
            // equals one of the database video paths; for example, a "/DCIM/100APPLE/IMG_0001.MOV"
            // already found by the query returns false and is not listed twice.
            if (!string.IsNullOrEmpty(syncFilePath))
            {
                if (_videoDBPath != null && _videoDBPath.Count > 0)
                {
                    foreach (var scanInfo in _videoDBPath)
                    {
                        if (object.Equals(syncFilePath, scanInfo.ToString()))
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else
                {
                    // With no database paths, every non-empty path passes.
                    result = true;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 递归扫描文件夹下的文件
        /// </summary>
        /// <param name="FolderFileInfo">文件夹下的文件及文件夹信息</param>
        /// <param name="level">顶层标识（用于计算进度条）</param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (var child in FolderFileInfo)
                {
                    CheckSuspendThread();
                    if (IsSkip)
                    {
                        break;
                    }
                    string childFullpath = _iphone.GetFullPath(child.Path);
                    // A folder that cannot be opened is neither recorded nor descended into, but
                    // it still advances progress at level 0.
                    IntPtr searchHandle = _iphone.GetDirectoryHandle(childFullpath);
                    if (searchHandle != IntPtr.Zero)
                    {
                        _folderPath.Add(child.Path);
                        List<IPhoneFileInfo> subfolderInfo = new List<IPhoneFileInfo>();
                        try
                        {
                            string tmpFileName = _iphone.GetDirectoryBuffer(childFullpath, searchHandle);
                            if (!string.IsNullOrEmpty(tmpFileName))
                            {
                                while (tmpFileName != null)
                                {
                                    if (tmpFileName == "." || tmpFileName == "..")
                                    {
                                        tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, childFullpath);
                                        continue;
                                    }
                                    CheckSuspendThread();
                                    if (IsSkip)
                                    {
                                        break;
                                    }
                                    try
                                    {
                                        IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(childFullpath, searchHandle, tmpFileName);
                                        if (info != null)
                                        {
                                            //如果是文件则累加文件大小
                                            if (info.Type == FileType.File)
                                            {
                                                ScanFileAddUpToList(info);
                                            }
                                            //如果是文件夹
                                            if (info.Type == FileType.Directory)
                                            {
                                                subfolderInfo.Add(info);
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        // A failure while reading one entry sets IsSkip, which
                                        // ends this listing and every loop up the walk that checks
                                        // the flag.
                                        IsSkip = true;
                                    }
                                    tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, childFullpath);
                                }
                            }
                            // The handle is closed before the subfolders are walked, so deeper
                            // recursion does not keep this handle open.
                            _iphone.CloseDirectory(searchHandle);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }
                        if (subfolderInfo != null && subfolderInfo.Count > 0)
                        {
                            // Nested calls pass level 1, so only the top level moves the progress
                            // bar.
                            ScanChildDirectoryInfo(subfolderInfo, 1);
                        }
                    }
                    if (level == 0)
                    {
                        CurrCount++;
                        ProgressVal = (double)CurrCount / TotalCount * 100;
                        NoticeProgressMessage(ProgressVal);
                    }
                }
            }
        }

        /// <summary>
        /// 扫描文件累加文件大小
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            // A tip notice is sent for every file seen, before any filtering.
            NoticeTipMessage(iphoneFileInfo.Name);
            var path = iphoneFileInfo.Path;
            var filesize = iphoneFileInfo.Size;
            // Both tests must pass. The file must be judged a large video by its path and size,
            // and its path must not already be one of the database videos.
            if (ToolsHelperView.VerifyFileIsLargeVideo(path, filesize) && DetermineIsinvalid(path))
            {
                FileCount++;
                FileSize += filesize;
                FileTotalCount++;
                NoticeFileTotalCount();
                NoticeFileCountAndSize(FileCount, 0, FileSize);
                ScanFileInfo scanInfo = new ScanFileInfo();
                // Entries from the walk carry only name, path and size, with no asset IDs or
                // thumbnail.
                scanInfo.FileName = System.IO.Path.GetFileName(path);
                scanInfo.FilePath = path;
                scanInfo.FileSize = filesize;
                ScanFileList.Add(scanInfo);
            }
        }
        #endregion
        #region 清理
        /// <summary>
        /// 清理文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            LogMessager.WriteInfo("----------------------Clean large photo start--------------------------");
            var photoDBTool = PhotoDBTool.CreateInstence();
            // Only checked entries are cleaned, taken from the list a prior scan filled.
            List<ScanFileInfo> checkedFileList = ScanFileList.FindAll(s => s.IsCheck == true);
            if (checkedFileList != null && checkedFileList.Count > 0)
            {
                // Rows are removed from the local database at _localDBPath, the same file the scan
                // read.
                if (OpenDBCon())
                {
                    try
                    {
                        // All batches share one transaction, so a failed batch also rolls back
                        // every earlier batch.
                        using (SQLiteTransaction transaction = dbConnection.BeginTransaction())
                        {
                            bool isSuccess = true;
                            int reqCnt = 0;
                            long totalSize = 0;
                            StringBuilder pkBuilder = new StringBuilder();
                            StringBuilder addpkBuilder = new StringBuilder();
                            for (int i = 0; i < checkedFileList.Count; i++)
                            {
                                // A full batch of 100 is flushed before the next item is appended.
                                // For example, 250 checked items flush at i = 100 and i = 200, and
                                // a final call after the loop handles the last 50.
                                if (reqCnt == 100)
                                {
                                    //批量清理
                                    if (photoDBTool.DeletePhotos(dbConnection, pkBuilder, addpkBuilder, currentVersion.Major) == -1)
                                    {
                                        // A return of -1 marks failure and stops gathering, and
                                        // the transaction is then rolled back.
                                        isSuccess = false;
                                        break;
                                    }
                                    reqCnt = 0;
                                    pkBuilder.Clear();
                                    addpkBuilder.Clear();
                                }
                                totalSize += checkedFileList[i].FileSize;
                                var checkedmodel = checkedFileList[i];
                                // Each ID is appended followed by a comma, so assets 12 and 15
                                // build "12,15,". Addition IDs build the parallel list in the same
                                // order.
                                pkBuilder.Append(checkedmodel.AssetID);
                                pkBuilder.Append(",");
                                addpkBuilder.Append(checkedmodel.AddAssetID);
                                addpkBuilder.Append(",");
                                if (!string.IsNullOrEmpty(checkedmodel.FilePath))
                                {
                                    // The device paths of the video and its thumbnail are
                                    // registered with PhotoDBTool under the LargePhotoVideo name
                                    // as items are gathered, before the transaction's outcome is
                                    // known.
                                    photoDBTool.AddRemovePhotoPath(_iphone, "LargePhotoVideo", checkedmodel.FilePath);
                                }
                                if (!string.IsNullOrEmpty(checkedmodel.ImgPath))
                                {
                                    photoDBTool.AddRemovePhotoPath(_iphone, "LargePhotoVideo", checkedmodel.ImgPath);
                                }
                                reqCnt++;
                            }
                            // This reports the count of all checked entries together with the
                            // total size gathered.
                            NoticeFileCountAndSize(checkedFileList.Count, 0, totalSize);
                            if (isSuccess)
                            {
                                // This flushes the last partial batch, and the commit then applies
                                // every batch together.
                                photoDBTool.DeletePhotos(dbConnection, pkBuilder, addpkBuilder, currentVersion.Major);
                                transaction.Commit();
                            }
                            else
                            {
                                transaction.Rollback();
                            }
                        }
                    }
                    catch (Exception edbex)
                    {
                        // Exceptions are logged, and the connection is still closed below.
                        LogMessager.WriteInfo("clean largephoto exception:" + edbex.Message);
                    }
                    CloseDBCon();
                }
            }
            LogMessager.WriteInfo("----------------------Clean large photo complete--------------------------");
            // Completion is signalled even when nothing was checked or the database did not open.
            NoticeCleanComplete();
        }

        /// <summary>
        /// 文件勾选状态改变时
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument counts as checked: null or true selects every scanned file, and
            // false clears them all.
            bool check = !isChecked.HasValue || isChecked.Value;
            if (ScanFileList != null)
            {
                foreach (var tmpFile in ScanFileList)
                {
                    tmpFile.IsCheck = check;
                }
            }
        }

        /// <summary>
        /// 统计视频数据的版本信息
        /// </summary>
        private Version currentVersion;

        /// <summary>
        /// 数据库数据连接对象
        /// </summary>
        protected SQLiteConnection dbConnection;

        /// <summary>
        /// 读取缩略图
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public byte[] GetPhotoThumbnailData(string filePath)
        {
            // The method returns null when the file is missing, has zero length, or an IOException
            // occurs; other exception types are not caught here.
            byte[] realData = null;
            if (_iphone.ItemExists(filePath))
            {
                try
                {
                    // The device file is opened read-only, and the using block disposes the
                    // stream.
                    Stream handle = new IPhoneFile(_iphone, filePath, OpenMode.OpenRDOnly);
                    using (handle)
                    {
                        if (handle != null && handle.Length > 0)
                        {
                            // The buffer is sized from the stream length and filled by repeated
                            // Read calls, because one Read may return fewer bytes. The loop stops
                            // when the buffer is full or Read returns 0.
                            realData = new byte[handle.Length];
                            int totalRead = 0;
                            int bytesRead;
                            while (totalRead < realData.Length && (bytesRead = handle.Read(realData, totalRead, realData.Length - totalRead)) > 0)
                            {
                                totalRead += bytesRead;
                            }
                        }
                    }
                }
                catch (IOException ioex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("get device file fail" + ioex.ToString());
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("file not exist" + filePath);
            }
            return realData;
        }

        /// <summary>
        /// 读取照片数据
        /// </summary>
        /// <param name="photoPath"></param>
        /// <returns></returns>
        public byte[] ReadPhotoThumbnial(string photoPath)
        {
            // Null or empty paths return null. Other paths go to the same ImageThumbnailTool
            // helper the scan uses, on the connected device.
            if (string.IsNullOrEmpty(photoPath))
            {
                return null;
            }
            return PhotoClean.ImageThumbnailTool.GetPhotoThumbnailData(_iphone, photoPath);
        }
        #endregion
    }
}
