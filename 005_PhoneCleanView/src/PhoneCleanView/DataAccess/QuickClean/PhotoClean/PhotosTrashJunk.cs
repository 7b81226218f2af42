/*
 * Finds photos in the phone's trash by querying a local copy of the photo library database, then
 * deletes the ones the user selects. A scan stores the device, its version and the database path
 * in fields, and the clean step reads them, so a scan must run first. Each returned row becomes a
 * ScanFileInfo with thumbnail bytes and adds to the running count, size and progress. Cleaning
 * removes the selected rows in batches of 100 inside one transaction and queues their files for
 * removal through PhotoDBTool. Each operation opens its own connection and closes it through
 * CloseDBCon.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;
using PhoneCleanView.Model;
using IPhoneConnector;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// 已删除照片垃圾清理
    /// </summary>
    public class PhotosTrashJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device set at the start of a scan; the clean step and CloseDBCon reuse it.
        /// </summary>
        IPhone _iphone = null;
        /// <summary>
        /// Device version from GetDeviceVersion; 14 or above selects the ZASSET table, anything
        /// lower selects ZGENERICASSET, and zero or less stops the scan.
        /// </summary>
        int _version = 0;
        /// <summary>
        /// Set by the scan; its LocalDBPath is the file OpenDBCon opens, and null makes OpenDBCon
        /// return false.
        /// </summary>
        DBPathModel _dbPathItem = null;
        /// <summary>
        /// Opened by OpenDBCon and released by CloseDBCon within each scan or clean.
        /// </summary>
        SQLiteConnection _dbConnection;
        /// <summary>
        /// 正在删除的照片列表
        /// </summary>
        private List<string> _removePhotos = new List<string>();
        /// <summary>
        /// 扫描手机中可以清理的垃圾文件
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            // A null device returns before NoticeScanComplete, so no completion notice is sent.
            if (_iphone == null)
                return;
            var photoDBTool = PhotoDBTool.CreateInstence();
            _version = photoDBTool.GetDeviceVersion(iphone);
            // A bad version also returns before NoticeScanComplete.
            if (_version <= 0)
            {
                LogMessager.WriteInfo("Photo in Trash get device version error. error:" + _version);
                return;
            }
            this._removePhotos.Clear();
            //检查扫描暂停线程
            CheckSuspendThread();
            // The list is created only when null; an existing list is kept and new rows are
            // appended to it.
            ScanFileList = ScanFileList ?? new List<ScanFileInfo>();
            LogMessager.WriteInfo("--------------Query Photo in Trash---------------");
            _dbPathItem = photoDBTool.GetPhotoDataBase(iphone);
            // If the database cannot be opened, IsChecked stays unchanged, but completion is still
            // reported below.
            if (OpenDBCon())
            {
                try
                {
                    // Puts the local database copy into WAL journal mode before any query runs on
                    // it.
                    using (SQLiteCommand cmd = new SQLiteCommand("PRAGMA journal_mode=WAL;", this._dbConnection))
                    {
                        cmd.ExecuteScalar();
                    }
                    // The trashed queries name ZTRASHEDSTATE, so they run only after that column
                    // is confirmed to exist.
                    if (CheckSupportTrashedPhoto())
                    {
                        // TotalCount is the denominator for the progress percentage.
                        TotalCount = QueryPhotoTranshedCount();
                        string sql = "";
                        // Both queries join the asset table to ZADDITIONALASSETATTRIBUTES through
                        // ZADDITIONALATTRIBUTES and keep rows with ZTRASHEDSTATE=1; the ASSETkEY
                        // and ADDKEY aliases are the names the row reader looks up.
                        if (_version >= 14)
                        {
                            sql = "SELECT A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZFILENAME,ZDIRECTORY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH FROM  ZASSET AS A, ZADDITIONALASSETATTRIBUTES AS B \r\nwhere A.ZADDITIONALATTRIBUTES=B.Z_PK AND A.ZTRASHEDSTATE=1";
                        }
                        else
                        {
                            sql = "SELECT A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZFILENAME,ZDIRECTORY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B \r\nwhere A.ZADDITIONALATTRIBUTES=B.Z_PK AND A.ZTRASHEDSTATE=1";
                        }
                        // A failure while reading rows is logged here, and the rows already added
                        // stay in ScanFileList.
                        try
                        {
                            AssignmentConfusedPhotoData(sql);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Query Photo in Trans Exception:" + ex.Message + "\r\n StackTrace:" + ex.StackTrace);
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Device not support trashed photo.");
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("read phototrans exception:" + ex.Message);
                }
                // Runs after success and after any caught exception, so the connection is always
                // released once it has been opened.
                CloseDBCon();
                IsChecked = true;
            }
            NoticeScanComplete();
        }

        /// <summary>
        /// 获取已删除照片数量
        /// </summary>
        private int QueryPhotoTranshedCount()
        {
            int count = 0;
            string sql = "";
            //iOS 14
            if (_version >= 14)
            {
                // Counts the same joined trashed rows but also excludes ZSAVEDASSETTYPE 256.
                sql = "SELECT Count(A.Z_PK) FROM  ZASSET AS A, ZADDITIONALASSETATTRIBUTES AS B \r\nwhere A.ZADDITIONALATTRIBUTES=B.Z_PK AND A.ZTRASHEDSTATE=1 AND ZSAVEDASSETTYPE!=256";
            }
            else
            {
                sql = "SELECT Count(A.Z_PK) FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B \r\nwhere A.ZADDITIONALATTRIBUTES=B.Z_PK AND A.ZTRASHEDSTATE=1 AND ZSAVEDASSETTYPE!=256";
            }
            using (SQLiteCommand cmd = new SQLiteCommand(sql, _dbConnection))
            {
                object ops = cmd.ExecuteScalar();
                // A null scalar gives a count of 0.
                count = ops != null ? Convert.ToInt32(ops) : 0;
            }
            return count;
        }

        /// <summary>
        /// 判断设备是否支持查看已删除的照片
        /// </summary>
        private bool CheckSupportTrashedPhoto()
        {
            string sql = "";
            if (_version >= 14)
            {
                // Looks up the table's CREATE statement in sqlite_master and matches only if its
                // text contains ZTRASHEDSTATE; when there is no row, ExecuteScalar returns null
                // and the method returns false.
                sql = "select name from sqlite_master where name = 'ZASSET' and sql like '%ZTRASHEDSTATE%'";
            }
            else
            {
                sql = "select name from sqlite_master where name = 'ZGENERICASSET' and sql like '%ZTRASHEDSTATE%'";
            }
            using (SQLiteCommand cmd = new SQLiteCommand(_dbConnection))
            {
                cmd.CommandText = sql;
                if (cmd.ExecuteScalar() == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads each row into a ScanFileInfo, loads thumbnail bytes from the device, appends the
        /// item and updates progress.
        /// </summary>
        private void AssignmentConfusedPhotoData(string querySql)
        {
            var photoDBTool = PhotoDBTool.CreateInstence();
            // Filled with ZDIRECTORY then ZFILENAME; for example, "DCIM/100APPLE" and
            // "IMG_0001.JPG" give "/PhotoData/Thumbnails/V2/DCIM/100APPLE/IMG_0001.JPG".
            string sourceThumbnailsPath = "/PhotoData/Thumbnails/V2/{0}/{1}";
            using (SQLiteCommand cmd = new SQLiteCommand(this._dbConnection))
            {
                cmd.CommandText = querySql;
                using (var sr = cmd.ExecuteReader())
                {
                    while (sr.Read())
                    {
                        // A NULL column becomes an empty string, or 0 for numbers, so every row
                        // still produces an item.
                        string FileName = sr["ZFILENAME"] != DBNull.Value ? sr["ZFILENAME"].ToString() : "";
                        string ZDIRECTORY = sr["ZDIRECTORY"] != DBNull.Value ? sr["ZDIRECTORY"].ToString() : "";
                        string imgPath = System.IO.Path.Combine(ZDIRECTORY, FileName);
                        int AssetID = sr["ASSETkEY"] != DBNull.Value ? Convert.ToInt32(sr["ASSETkEY"]) : 0;
                        int AddAssetID = sr["ADDKEY"] != DBNull.Value ? Convert.ToInt32(sr["ADDKEY"]) : 0;
                        long fileSize = sr["ZORIGINALFILESIZE"] != DBNull.Value ? Convert.ToInt64(sr["ZORIGINALFILESIZE"]) : 0L;
     
                        int ZORIGINALORIENTATION = sr["ZORIGINALORIENTATION"] != DBNull.Value ? Convert.ToInt32(sr["ZORIGINALORIENTATION"]) : 0;
                        int ZORIGINALHEIGHT = sr["ZORIGINALHEIGHT"] != DBNull.Value ? Convert.ToInt32(sr["ZORIGINALHEIGHT"]) : 0;
                        int ZORIGINALWIDTH = sr["ZORIGINALWIDTH"] != DBNull.Value ? Convert.ToInt32(sr["ZORIGINALWIDTH"]) : 0;
                        ScanFileInfo scanFileInfo = new ScanFileInfo();
                        scanFileInfo.AssetID = AssetID;
                        scanFileInfo.AddAssetID = AddAssetID;
                        scanFileInfo.FileName = FileName;
                        scanFileInfo.FileSize = fileSize;
                        scanFileInfo.ImgPath = imgPath;
                        //构建缩略图目录
                        string sourceThumbnailPath = string.Format(sourceThumbnailsPath, ZDIRECTORY, FileName);
                        //如果是目录
                        if (_iphone.IsDirectory(sourceThumbnailPath))
                        {
                            scanFileInfo.ThumbnailsPath = photoDBTool.GetThumbnailsFile(_iphone, sourceThumbnailPath);
                            scanFileInfo.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, scanFileInfo.ThumbnailsPath);
                        }
                        else
                        {
                            var originalPath = _iphone.GetFullPath(scanFileInfo.ImgPath);
                            scanFileInfo.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, originalPath);
                        }
                        ScanFileAddUpToList(scanFileInfo);
                        CurrCount++;
                        // Percentage of the counted total; for example, 3 rows read out of 12
                        // gives 25.
                        ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                        NoticeProgressMessage(ProgressVal);
                    }
                }
            }
        }

        private void ScanFileAddUpToList(ScanFileInfo scanFileInfo)
        {
            // Each file adds one to both FileCount and FileTotalCount, adds its size to FileSize
            // and notifies the listeners.
            NoticeTipMessage(scanFileInfo.FileName);
            FileCount++;
            FileSize += scanFileInfo.FileSize;
            ScanFileList.Add(scanFileInfo);
            FileTotalCount++;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        /// <summary>
        /// 清理垃圾文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            LogMessager.WriteInfo("----------------------Clean photo in trash photo start--------------------------");
            var photoDBTool = PhotoDBTool.CreateInstence();
            // Only items the user has checked are cleaned.
            List<ScanFileInfo> checkedFiles = ScanFileList.FindAll(s => s.IsCheck == true);
            if (checkedFiles != null && checkedFiles.Count > 0)
            {
                LogMessager.WriteInfo("Photos Trash selected count:" + checkedFiles.Count);
                if (OpenDBCon())
                {
                    try
                    {
                        // A single transaction covers every batch, so a failure in any batch
                        // undoes all of them.
                        using (SQLiteTransaction trans = _dbConnection.BeginTransaction())
                        {
                            bool isSucceed = true;
                            int k = 0;
                            long cleanFileSize = 0;

                            StringBuilder assetsBuilder = new StringBuilder();
                            StringBuilder addAssetsBuilder = new StringBuilder();
                            for (int i = 0; i < checkedFiles.Count; i++)
                            {
                                //每100条记录删除照片
                                if (k == 100)
                                {
                                    // A result of -1 from DeletePhotos ends the loop and leads to
                                    // a rollback.
                                    if (photoDBTool.DeletePhotos(_dbConnection, assetsBuilder, addAssetsBuilder, this._version) == -1)
                                    {
                                        isSucceed = false;
                                        break;
                                    }
                                    k = 0;
                                    assetsBuilder.Clear();
                                    addAssetsBuilder.Clear();
                                }
                                cleanFileSize += checkedFiles[i].FileSize;
                                ScanFileInfo imageItem = checkedFiles[i];
                                // IDs are joined with a trailing comma, for example "12,15,", and
                                // the builders are handed to DeletePhotos in that form.
                                assetsBuilder.Append(imageItem.AssetID);
                                assetsBuilder.Append(",");

                                addAssetsBuilder.Append(imageItem.AddAssetID);
                                addAssetsBuilder.Append(",");

                                //删除缩略图
                                if (!string.IsNullOrEmpty(imageItem.ThumbnailsPath))
                                {
                                    // Queues the thumbnail and the original image on the device
                                    // under the "PhotoTrsh" tag as each item is batched.
                                    photoDBTool.AddRemovePhotoPath(this._iphone, "PhotoTrsh", imageItem.ThumbnailsPath);
                                }
                                //删除原图
                                if (!string.IsNullOrEmpty(imageItem.ImgPath))
                                {
                                    photoDBTool.AddRemovePhotoPath(this._iphone, "PhotoTrsh", imageItem.ImgPath);
                                }
                                k++;
                            }
                            // Reports the selected count and summed size before the commit or
                            // rollback happens.
                            NoticeFileCountAndSize(checkedFiles.Count, 0, cleanFileSize);
                            if (isSucceed)
                            {
                                // This deletes the last partial batch. A result of -1 rolls the
                                // transaction back instead of committing it.
                                if (photoDBTool.DeletePhotos(_dbConnection, assetsBuilder, addAssetsBuilder, this._version) == -1)
                                    trans.Rollback();
                                else
                                    trans.Commit();
                            }
                            else
                            {
                                trans.Rollback();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged, and the connection is still closed below.
                        LogMessager.WriteInfo("clean phototrans exception:" + ex.Message);
                    }
                    CloseDBCon();
                }
            }
            else
            {
                LogMessager.WriteInfo("PhotosTrash selected count:0");
            }
            LogMessager.WriteInfo("----------------------Clean photo in trash photo complete--------------------------");
            // Sent on every path, including when nothing was selected.
            NoticeCleanComplete();
        }

        /// <summary>
        /// 更改文件的checked状态
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null value is treated as true, so every item becomes checked.
            bool isTrue = isChecked == null ? true : (bool)isChecked;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo item in ScanFileList)
                {
                    item.IsCheck = isTrue;
                }
            }
        }
        /// <summary>
        /// 打开照片库数据库
        /// </summary>
        /// <returns></returns>
        protected bool OpenDBCon()
        {
            bool state = false;
            String dbPath = _dbPathItem != null ? _dbPathItem.LocalDBPath : "";
            // A missing path model or an empty path fails without writing a log.
            if (string.IsNullOrEmpty(dbPath))
            {
                return false;
            }
            if (!File.Exists(dbPath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", dbPath));
                return false;
            }
            try
            {
                this._dbConnection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
                this._dbConnection.Open();
                state = true;
            }
            catch
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + dbPath);
                // On an open failure, the half-made connection is disposed and cleared so
                // CloseDBCon skips it.
                this._dbConnection.Dispose();
                this._dbConnection = null;
                state = false;
            }
            return state;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        protected void CloseDBCon()
        {
            var photoDBTool = PhotoDBTool.CreateInstence();
            // WAL and SHM files are backed up before the connection closes and restored afterwards
            // from the returned model, if one is returned.
            DBPathModel _dbPath = photoDBTool.BackupSqliteWalShmFile(_iphone);
            if (this._dbConnection != null)
            {
                this._dbConnection.Close();
                this._dbConnection.Dispose();
            }

            if (_dbPath != null)
            {
                photoDBTool.RestoreSqliteWalShmFile(_dbPath);
            }
        }
    }
}
