/*
 * Copies an iPhone's photo library database (Photos.sqlite with its -wal and -shm files) to a
 * per-device local temp folder, and first makes an on-device backup under /PhotoData. It then
 * writes the edited copy back and applies queued file operations on the device. GetPhotoDataBase
 * builds the temp folder, registers a DBPathModel per serial number in _localDBDict and fills it
 * from CopyPhotoDBToTemp through the three path fields. The Add* methods queue moves, replacements
 * and removals per serial number. UpdateDevicePhotoContent runs those queues in order, clears each
 * one and then deletes the local database copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPhoneConnector;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.IO;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {
        #region 字段属性

        /// <summary>
        /// Local target paths written by CopyPhotoDBToTemp and read by its callers right after it
        /// returns, which copy them into the DBPathModel; each new copy overwrites them.
        /// </summary>
        private string localDBPath = null;
        private string localDBPathWal = null;
        private string localDBPathShm = null;

        /// <summary>
        /// Single shared instance handed out by CreateInstence.
        /// </summary>
        private static PhotoDBTool _instence = null;
        #endregion


        #region 数据库操作

        /// <summary>
        /// 拷贝数据库文件到本机
        /// </summary>
        private bool CopyPhotoDBToTemp(IPhone iphone, DBPathModel dbPathItem)
        {           
            // The result becomes true only when the main database copies, and a failed WAL or SHM
            // copy turns it back to false. A WAL or SHM file missing on the device is only logged,
            // so the result can still be true.
            bool performStatus = false;
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            // GetLocalPath needs dbPathItem.TempFolderPath, so CreatePhotoDataTempForder must run
            // first; otherwise these paths are empty strings. It also deletes any stale local file
            // of the same name.
            localDBPath = GetLocalPath(serialNumber, "Photos.sqlite", dbPathItem);
            localDBPathWal = GetLocalPath(serialNumber, "Photos.sqlite-wal", dbPathItem);
            localDBPathShm = GetLocalPath(serialNumber, "Photos.sqlite-shm", dbPathItem);

            string devicePhotoDBPathOld = "/PhotoData/Photos.sqlite";
            string devicePhotoDBPathWal = "/PhotoData/Photos.sqlite-wal";
            string devicePhotoDBPathShm = "/PhotoData/Photos.sqlite-shm";

            // The device-side backup runs before anything is copied, even when the main database
            // turns out to be missing.
            BackupPhotoSqlite(iphone);

            if (iphone.ItemExists(devicePhotoDBPathOld))
            {
                try
                {
                    iphone.CopyFileFromDevice(devicePhotoDBPathOld, localDBPath);
                    performStatus = true;
                }
                catch (Exception ex)
                {
                    performStatus = false;
                    LogMessager.WriteDebug(String.Format("copy {0} PhotoDB File from Device error!---StackTrace:{1}---Message:{2}", serialNumber, ex.StackTrace, ex.Message));
                }
                // WAL and SHM are fetched only after the main file copied; a WAL or SHM without
                // its database is not copied.
                if (performStatus)
                {
                    if (iphone.ItemExists(devicePhotoDBPathWal))
                    {
                        try
                        {
                            iphone.CopyFileFromDevice(devicePhotoDBPathWal, localDBPathWal);
                            performStatus = true;
                        }
                        catch (Exception ex)
                        {
                            performStatus = false;
                            LogMessager.WriteDebug(String.Format("copy {0} PhotoDB WAL File from Device error!---StackTrace:{1}---Message:{2}", serialNumber, ex.StackTrace, ex.Message));
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo(String.Format("{0}: DataBase Path \"{1}\" Is Not Exist!", serialNumber, devicePhotoDBPathWal));
                    }

                    if (iphone.ItemExists(devicePhotoDBPathShm))
                    {
                        try
                        {
                            // A successful SHM copy leaves the status as it was, so an earlier WAL
                            // failure still makes the method return false.
                            iphone.CopyFileFromDevice(devicePhotoDBPathShm, localDBPathShm);
                        }
                        catch (Exception ex)
                        {
                            performStatus = false;
                            LogMessager.WriteDebug(String.Format("copy {0} PhotoDB SHM File from Device error!---StackTrace:{1}---Message:{2}", serialNumber, ex.StackTrace, ex.Message));
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo(String.Format("{0}: DataBase Path \"{1}\" Is Not Exist!", serialNumber, devicePhotoDBPathShm));
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo(String.Format("DataBase Path:{0} Is Not Exist!", devicePhotoDBPathOld));
            }

            return performStatus;
        }

        /// <summary>
        /// 备份照片的数据库
        /// </summary>
        /// <param name="iphone"></param>
        private void BackupPhotoSqlite(IPhone iphone)
        {
            // Backups go to BackupDatabse/<yyyyMMdd>/<n> on the device, so each day has its own
            // set of numbered folders.
            string basePath = "/PhotoData/BackupDatabse";

            #region 创建文件夹

            if (!iphone.ItemExists(basePath))
            {
                iphone.CreateDirectory(basePath);
            }

            string nowTimePath = Path.Combine(basePath, DateTime.Now.ToString("yyyyMMdd"));
            if (!iphone.ItemExists(nowTimePath))
            {
                iphone.CreateDirectory(nowTimePath);
            }

            string currentPath = "";
            int count = 0;
            // Takes the first free folder number starting at 0. When folders 0 through 5 already
            // exist, count reaches 5, the count > 4 test breaks, and the files are copied into the
            // existing folder 5, overwriting that backup.
            while (true)
            {
                currentPath = Path.Combine(nowTimePath, count + "");
                if (!iphone.ItemExists(currentPath))
                {
                    iphone.CreateDirectory(currentPath);
                    break;
                }
                else
                {
                    if (count > 4)//重复备份次数超过5次则停止备份
                    {
                        break;
                    }
                }
                count++;
            }
            if (string.IsNullOrEmpty(currentPath))
            {
                return;
            }
            #endregion   

            string photoDBPath = "/PhotoData/Photos.sqlite";
            string photoDBWalPath = "/PhotoData/Photos.sqlite-wal";
            string photoDBShmPath = "/PhotoData/Photos.sqlite-shm";
            // Each of the three files is copied only if present on the device; a missing WAL or
            // SHM is skipped without logging.
            if (iphone.ItemExists(photoDBPath))
            {
                string backupDBPath = Path.Combine(currentPath, "Photos.sqlite");
                iphone.CopyFile(photoDBPath, backupDBPath);
            }

            if (iphone.ItemExists(photoDBWalPath))
            {
                string backupWalDBPath = Path.Combine(currentPath, "Photos.sqlite-wal");
                iphone.CopyFile(photoDBWalPath, backupWalDBPath);
            }

            if (iphone.ItemExists(photoDBShmPath))
            {
                string backupShmDBPath = Path.Combine(currentPath, "Photos.sqlite-shm");
                iphone.CopyFile(photoDBShmPath, backupShmDBPath);
            }

        }

        

        /// <summary>
        /// 创建照片的临时数据库文件夹
        /// </summary>        
        private void CreatePhotoDataTempForder(DBPathModel dbPathItem, string serialNumber)
        {
            // With no serial number, TempFolderPath stays unset and later local paths come out
            // empty.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }
            string tempPath1 = Path.GetTempPath();
            // The folder chain is <temp>/calriVio/PhoneClean/<serial>/PhotoDataBase, and each
            // level is created when missing.
            string tempPath2 = Path.Combine(tempPath1, "calriVio");            
            string tempPath3 = "";

            try
            {
                if (!Directory.Exists(tempPath2))
                {
                    Directory.CreateDirectory(tempPath2);
                }
                tempPath3 = Path.Combine(tempPath2, "PhoneClean");
                //如果之前文件夹中没有该文件夹，则创建
                if (!Directory.Exists(tempPath3))
                {
                    Directory.CreateDirectory(tempPath3);
                }

                tempPath3 = Path.Combine(tempPath3, serialNumber);
                if (!Directory.Exists(tempPath3))
                {
                    Directory.CreateDirectory(tempPath3);
                }
                tempPath3 = Path.Combine(tempPath3, "PhotoDataBase");
                // Only this device's photo folder is emptied: the other quick items keep their
                // copies (Radio.db, MediaLibrary.sqlitedb) beside it until they have cleaned.
                //如果之前文件夹中已经存在该文件夹，则删除掉之前存在的文件夹
                if (Directory.Exists(tempPath3))
                {
                    // Deleting and recreating the folder leaves it empty before each new copy from
                    // the device.
                    CommonTools.DeleteFolder(tempPath3);
                }
                if (!Directory.Exists(tempPath3))
                {
                    Directory.CreateDirectory(tempPath3);
                }

            }
            catch (UnauthorizedAccessException)
            {
                // If the temp location is not writable, the folder goes under the application's
                // base directory as <base>/<serial>/PhotoDataBase. This fallback folder is not
                // emptied first, so older files there remain.
                tempPath2 = AppDomain.CurrentDomain.BaseDirectory;
                tempPath3 = Path.Combine(tempPath2, serialNumber);
                if (!Directory.Exists(tempPath3))
                {
                    Directory.CreateDirectory(tempPath3);
                }
                tempPath3 = Path.Combine(tempPath3, "PhotoDataBase");
                if (!Directory.Exists(tempPath3))
                {
                    Directory.CreateDirectory(tempPath3);
                }
            }
            // Callers read this value through GetLocalPath to build the local database file paths.
            dbPathItem.TempFolderPath = tempPath3;
        }

        /// <summary>
        /// 获取本地的临时的文件
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="name"></param>
        /// <param name="dbPathItem"></param>
        /// <returns></returns>
        private string GetLocalPath(string serialNumber, string name, DBPathModel dbPathItem)
        {
            // An empty string is returned when there is no model or no temp folder, and
            // CopyFileFromDevice then receives that empty target.
            string path = dbPathItem != null ? dbPathItem.TempFolderPath : "";
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            string filePath = Path.Combine(path, name);

            if (File.Exists(filePath))
            {
                try
                {
                    // Removes a leftover file so the following copy from the device starts clean.
                    // A failed delete is ignored and the path is still returned.
                    File.Delete(filePath);
                }
                catch
                {

                }
            }
            return filePath;
        }



        #endregion

       /// <summary>
       /// 删除sqlite文件
       /// </summary>
       /// <param name="serialNumber"></param>
        public void RemovePhotoDB(string serialNumber)
        {
            try
            {
                // Deletes the three local copies recorded for this device and then drops its
                // dictionary entry. If a delete throws, the exception is logged and the entry is
                // kept.
                if (_localDBDict.ContainsKey(serialNumber))
                {
                    DBPathModel dbPathItemExist = _localDBDict[serialNumber];
                    if (dbPathItemExist != null)
                    {
                        if (System.IO.File.Exists(dbPathItemExist.LocalDBPath))
                        {
                            System.IO.File.Delete(dbPathItemExist.LocalDBPath);
                        }
                        if (System.IO.File.Exists(dbPathItemExist.LocalDBWalPath))
                        {
                            System.IO.File.Delete(dbPathItemExist.LocalDBWalPath);
                        }
                        if (System.IO.File.Exists(dbPathItemExist.LocalDBShmPath))
                        {
                            System.IO.File.Delete(dbPathItemExist.LocalDBShmPath);
                        }
                    }
                    _localDBDict.Remove(serialNumber);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Collect sqlite wal and shm file failed. \r\n StackTrace:" + ex.StackTrace + "\r\n Exception Message:" + ex.Message);
            }
        }


        #region 文件操作

        
        /// <summary>
        /// 保存要移除的文件
        /// </summary>
        /// <param name="fileType"></param>
        /// <param name="PhotoPath"></param>
        public void AddRemovePhotoPath(IPhone iphone, string fileType, string PhotoPath)
        {
            // Queues a device path for deletion under the device's serial number. The list is
            // created on first use, and duplicates are appended again.
            if (iphone == null)
            {
                return;
            }
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            //根据设备名称，构建照片转移类，进行存储相应的文件
            if (_removePhotoPath.ContainsKey(serialNumber))
            {
                List<RemoveFileModel> removePhotoItemList = _removePhotoPath[serialNumber];
                RemoveFileModel movePhotoItem = new RemoveFileModel();
                movePhotoItem.RemoveFileType = fileType;
                movePhotoItem.RemoveFilePath = PhotoPath;
                removePhotoItemList.Add(movePhotoItem);
            }
            else
            {
                List<RemoveFileModel> removePhotoItemList = new List<RemoveFileModel>();
                RemoveFileModel movePhotoItem = new RemoveFileModel();
                movePhotoItem.RemoveFileType = fileType;
                movePhotoItem.RemoveFilePath = PhotoPath;
                removePhotoItemList.Add(movePhotoItem);
                _removePhotoPath.Add(serialNumber, removePhotoItemList);
            }
        }

        /// <summary>
        /// 保存要转移的照片信息
        /// </summary>
        /// <param name="fileType"></param>
        /// <param name="PhotoPath"></param>
        public void AddMovePhotoPath(IPhone iphone, string fileType, string PhotoPath, string SourcePhotoPath)
        {
            if (iphone == null)
            {
                return;
            }
            // The queued item is applied in MoveFileToDevice, which deletes the file at
            // SourcePhotoPath on the device and copies PhotoPath over it. SourcePhotoPath is
            // therefore the destination of the copy.
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            //根据设备名称，构建照片转移类，进行存储相应的文件
            if (_movePhotoPath.ContainsKey(serialNumber))
            {
                List<MoveFileModel> movePhotoItemList = _movePhotoPath[serialNumber];
                MoveFileModel movePhotoItem = new MoveFileModel();
                movePhotoItem.MoveFileType = fileType;
                movePhotoItem.MoveFilePath = PhotoPath;
                movePhotoItem.MoveFileSourcePath = SourcePhotoPath;
                movePhotoItemList.Add(movePhotoItem);
            }
            else
            {
                List<MoveFileModel> movePhotoItemList = new List<MoveFileModel>();
                MoveFileModel movePhotoItem = new MoveFileModel();
                movePhotoItem.MoveFileType = fileType;
                movePhotoItem.MoveFilePath = PhotoPath;
                movePhotoItem.MoveFileSourcePath = SourcePhotoPath;
                movePhotoItemList.Add(movePhotoItem);
                _movePhotoPath.Add(serialNumber, movePhotoItemList);
            }
        }

        /// <summary>
        /// 保存要转移的照片信息
        /// </summary>
        /// <param name="fileType"></param>
        public void AddMovePhotoPath(IPhone iphone, string fileType, byte[] replacePhoto, string targetPath)
        {
            if (iphone == null)
            {
                return;
            }
            // Despite the shared name, this overload queues raw image bytes in _replacePhoto;
            // ReplaceFileToDevice later writes them to targetPath.
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            //根据设备名称，构建照片转移类，进行存储相应的文件
            if (_replacePhoto.ContainsKey(serialNumber))
            {
                List<ReplaceFileModel> replacePhotoItemList = _replacePhoto[serialNumber];
                ReplaceFileModel replacePhotoItem = new ReplaceFileModel();
                replacePhotoItem.MoveFileType = fileType;
                replacePhotoItem.ReplaceFileByte = replacePhoto;
                replacePhotoItem.TargetPath = targetPath;
                replacePhotoItemList.Add(replacePhotoItem);
            }
            else
            {
                List<ReplaceFileModel> replacePhotoItemList = new List<ReplaceFileModel>();
                ReplaceFileModel replacePhotoItem = new ReplaceFileModel();
                replacePhotoItem.MoveFileType = fileType;
                replacePhotoItem.ReplaceFileByte = replacePhoto;
                replacePhotoItem.TargetPath = targetPath;
                replacePhotoItemList.Add(replacePhotoItem);
                _replacePhoto.Add(serialNumber, replacePhotoItemList);
            }
        }

        /// <summary>
        /// Returns the device path of the first plain file found in folderPath, skipping "." and
        /// "..". Returns null for a null device or empty folder, and an empty string when the
        /// handle cannot be opened, no file is found or enumeration throws.
        /// </summary>
        public string GetThumbnailsFile(IPhone iphone, string folderPath)
        {
            if (iphone == null) return null;
            if (string.IsNullOrEmpty(folderPath))
            {
                return null;
            }
            //设置文件的路径
            string path = string.Empty;

            string dcimpath = iphone.GetFullPath(folderPath);

            IntPtr folderptr = iphone.GetDirectoryHandle(dcimpath);
            if (folderptr != IntPtr.Zero)
            {
                try
                {
                    // GetDirectoryBuffer yields the first entry name, and each ReadBuffer call
                    // yields the next; a null name ends the loop.
                    string filename = iphone.GetDirectoryBuffer(dcimpath, folderptr);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        while (filename != null)
                        {
                            if ((filename != ".") && (filename != ".."))
                            {
                                IPhoneFileInfo info = iphone.GetItemsInDirectoryInfo(dcimpath, folderptr, filename);
                                if (info != null && info.Type == FileType.File)
                                {
                                    path = info.Path;
                                    break;
                                }
                            }
                            filename = iphone.ReadBuffer(folderptr, filename, dcimpath);
                        }
                    }

                    // The directory handle is closed here only when enumeration completes without
                    // throwing.
                    iphone.CloseDirectory(folderptr);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Exception);
                }
            }
            return path;
        }

        /// <summary>
        /// 拷贝sqlite文件
        /// </summary>
        public DBPathModel BackupSqliteWalShmFile(IPhone iphone)
        {
            // Makes "_1" copies of the local WAL and SHM beside the originals so
            // RestoreSqliteWalShmFile can put them back. For example, Photos.sqlite-wal is copied
            // to Photos.sqlite-wal_1. Returns null when the device has no registered database.
            if (iphone == null)
            {
                return null;
            }
            DBPathModel dbPathItem = null;
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            if (_localDBDict.ContainsKey(serialNumber))
            {
                dbPathItem = _localDBDict[serialNumber];
            }
            if (dbPathItem == null)
            {
                return null;
            }
            string walLocalePath = "";
            string shmLocalePath = "";
            if (dbPathItem != null)
            {
                walLocalePath = dbPathItem.LocalDBWalPath;
                shmLocalePath = dbPathItem.LocalDBShmPath;
            }
            else
            {
                walLocalePath = "";
                shmLocalePath = "";
            }

            // A file that does not exist locally is skipped, and its Update path keeps its earlier
            // value.
            if (File.Exists(walLocalePath))
            {
                dbPathItem.UpdateLocalDBWalPath = walLocalePath + "_1";
                if (File.Exists(dbPathItem.UpdateLocalDBWalPath))
                {
                    try
                    {
                        File.Delete(dbPathItem.UpdateLocalDBWalPath);
                    }
                    catch
                    {
                        LogMessager.WriteInfo("Copy sqlite wal file failed.");
                    }
                }
                try
                {
                    File.Copy(walLocalePath, dbPathItem.UpdateLocalDBWalPath);
                }
                catch
                {
                    LogMessager.WriteInfo("Copy sqlite wal file failed.");
                }
            }

            if (File.Exists(shmLocalePath))
            {
                dbPathItem.UpdateLocalDBShmPath = shmLocalePath + "_1";
                if (File.Exists(dbPathItem.UpdateLocalDBShmPath))
                {
                    try
                    {
                        File.Delete(dbPathItem.UpdateLocalDBShmPath);
                    }
                    catch
                    {
                        LogMessager.WriteInfo("Copy sqlite shm file failed.");
                    }
                }
                try
                {
                    File.Copy(shmLocalePath, dbPathItem.UpdateLocalDBShmPath);
                }
                catch
                {
                    LogMessager.WriteInfo("Copy sqlite shm file failed.");
                }
            }
            return dbPathItem;
        }
        /// <summary>
        /// 还原sqlite文件
        /// </summary>
        public void RestoreSqliteWalShmFile(DBPathModel dbPathModel)
        {
            // Moves each "_1" copy back only when the original file is gone. If the original is
            // still there, it is kept and the "_1" copy is left in place. dbPathModel must not be
            // null.
            if (File.Exists(dbPathModel.UpdateLocalDBWalPath))
            {
                try
                {
                    if (!File.Exists(dbPathModel.LocalDBWalPath))
                    {
                        FileInfo fileinfo = new FileInfo(dbPathModel.UpdateLocalDBWalPath);
                        fileinfo.MoveTo(dbPathModel.LocalDBWalPath);
                    }
                }
                catch
                {
                    LogMessager.WriteInfo("restore sqlite wal file failed.");
                }
            }
            if (File.Exists(dbPathModel.UpdateLocalDBShmPath))
            {
                try
                {
                    if (!File.Exists(dbPathModel.LocalDBShmPath))
                    {
                        FileInfo fileinfo = new FileInfo(dbPathModel.UpdateLocalDBShmPath);
                        fileinfo.MoveTo(dbPathModel.LocalDBShmPath);
                    }
                }
                catch
                {
                    LogMessager.WriteInfo("restore sqlite shm file failed.");
                }
            }
        }
        /// <summary>
        /// 将sqlite copy回设备中
        /// </summary>
        /// <param name="iphone"></param>
        /// <returns></returns>
        public bool RestorePhotoSqliteToDevice(IPhone iphone)
        {
            if (iphone == null)
            {
                return false;
            }
            DBPathModel dbPathItem = null;
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            if (_localDBDict.ContainsKey(serialNumber))
            {
                dbPathItem = _localDBDict[serialNumber];
            }
            if (dbPathItem == null)
            {
                return false;
            }

            bool copySuccess = false;
            // dblock is held for the whole upload, so uploads that take this lock run one at a
            // time.
            lock (dblock)
            {
                string photoPath = "/PhotoData/Photos.sqlite";
                string walPath = "/PhotoData/Photos.sqlite-wal";
                string shmPath = "/PhotoData/Photos.sqlite-shm";
                if (!string.IsNullOrEmpty(dbPathItem.LocalDBPath) && File.Exists(dbPathItem.LocalDBPath))
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(dbPathItem.LocalDBPath))
                        {
                            // The main database is uploaded first. Failing here throws into the
                            // catch before any WAL or SHM is sent.
                            iphone.CopyFileToDevice(dbPathItem.LocalDBPath, photoPath);
                            if (string.IsNullOrEmpty(dbPathItem.LocalDBWalPath))
                            {
                                // A blank WAL path falls back to the database path plus "-wal".
                                // For example, C:\...\PhotoDataBase\Photos.sqlite becomes
                                // C:\...\PhotoDataBase\Photos.sqlite-wal.
                                dbPathItem.LocalDBWalPath = dbPathItem.LocalDBPath + "-wal";
                            }
                            if (File.Exists(dbPathItem.LocalDBWalPath))
                            {
                                iphone.CopyFileToDevice(dbPathItem.LocalDBWalPath, walPath);
                            }
                            else
                            {
                                // When the regular local WAL is missing, the "_1" copy from
                                // BackupSqliteWalShmFile is sent instead; if neither exists, no
                                // WAL is uploaded.
                                if (string.IsNullOrEmpty(dbPathItem.UpdateLocalDBWalPath))
                                {
                                    dbPathItem.UpdateLocalDBWalPath = dbPathItem.LocalDBPath + "-wal";
                                }
                                if (File.Exists(dbPathItem.UpdateLocalDBWalPath))
                                {
                                    iphone.CopyFileToDevice(dbPathItem.UpdateLocalDBWalPath, walPath);
                                }
                            }
                            if (string.IsNullOrEmpty(dbPathItem.LocalDBShmPath))
                            {
                                dbPathItem.LocalDBShmPath = dbPathItem.LocalDBPath + "-shm";
                            }
                            if (File.Exists(dbPathItem.LocalDBShmPath))
                            {
                                iphone.CopyFileToDevice(dbPathItem.LocalDBShmPath, shmPath);
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(dbPathItem.UpdateLocalDBShmPath))
                                {
                                    dbPathItem.UpdateLocalDBShmPath = dbPathItem.LocalDBPath + "-shm";
                                }
                                if (File.Exists(dbPathItem.UpdateLocalDBShmPath))
                                {
                                    iphone.CopyFileToDevice(dbPathItem.UpdateLocalDBShmPath, shmPath);
                                }
                            }
                            // Success means the main database was uploaded without an exception. A
                            // missing WAL or SHM does not make it fail.
                            copySuccess = true;
                        }
                        else
                        {
                            copySuccess = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception after the main file was sent still reports failure, even
                        // though the device may already hold the new Photos.sqlite.
                        copySuccess = false;
                        LogMessager.WriteDebug(String.Format("copy PhotoDB File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                    }
                }
                else
                {
                    copySuccess = false;
                    LogMessager.WriteInfo(String.Format("DataBase Path:{0} Is Not Exist!", photoPath));
                }
            }
            return copySuccess;
        }

        /// <summary>
        /// 擦除设备垃圾照片
        /// </summary>
        public void UpdateDevicePhotoContent(IPhone iphone)
        {
            if (iphone == null)
            {
                return;
            }
            if (iphone.DeviceBaseInfo == null)
            {
                return;
            }
            #region 转移照片

            // The order is moves, then replacements, then removals. Each queue is cleared after
            // its stage so a later call does not replay it, and the local database copies are
            // deleted last.
            MoveFileToDevice(iphone);

            string serialNumber = "";
            try
            {
                // If reading the serial number throws, serialNumber stays empty. The clearing
                // steps below then find no entry, so the queues are kept.
                serialNumber = iphone.DeviceBaseInfo.SerialNumber;
                if (_movePhotoPath.ContainsKey(serialNumber))
                {
                    _movePhotoPath.Remove(serialNumber);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("move photo path exception:" + ex.Message);
            }
            #endregion

            #region 替换文件

            try
            {
                ReplaceFileToDevice(iphone);
                if (_replacePhoto.ContainsKey(serialNumber))
                {
                    _replacePhoto.Remove(serialNumber);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("replace photo path exception:" + ex.Message);
            }
            #endregion

            #region 移除掉相应的文件

            try
            {
                RemoveDeviceFiles(iphone);
                if (_removePhotoPath.ContainsKey(serialNumber))
                {
                    _removePhotoPath.Remove(serialNumber);
                }
                // Local database files are deleted only after device removals ran, and
                // RemovePhotoDB also drops the device's _localDBDict entry.
                RemovePhotoDB(serialNumber);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("remove photo path exception:" + ex.Message);
            }
            #endregion

            GC.Collect();

        }

        /// <summary>
        /// 转移文件
        /// </summary>
        private void MoveFileToDevice(IPhone iphone)
        {
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            List<MoveFileModel> movePhotoItemList = null;
            if (_movePhotoPath.ContainsKey(serialNumber))
            {
                movePhotoItemList = _movePhotoPath[serialNumber];
            }
            if (movePhotoItemList == null)
            {
                return;
            }
            // Each item is handled on its own, so one failure is logged and the loop moves on.
            // Items with an empty MoveFilePath are skipped.
            for (int i = 0; i < movePhotoItemList.Count; i++)
            {
                MoveFileModel removePhotoItem = movePhotoItemList[i];
                if (!string.IsNullOrEmpty(removePhotoItem.MoveFilePath))
                {
                    try
                    {
                        // The target is deleted first so the following CopyFile lands on a free
                        // path.
                        if (iphone.ItemExists(removePhotoItem.MoveFileSourcePath))
                        {
                            iphone.DeleteFile(removePhotoItem.MoveFileSourcePath);
                        }
                        iphone.CopyFile(removePhotoItem.MoveFilePath, removePhotoItem.MoveFileSourcePath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Replace File Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// 替换文件
        /// </summary>
        private void ReplaceFileToDevice(IPhone iphone)
        {
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            List<ReplaceFileModel> movePhotoItemList = null;
            if (_replacePhoto.ContainsKey(serialNumber))
            {
                movePhotoItemList = _replacePhoto[serialNumber];
            }
            if (movePhotoItemList == null)
            {
                return;
            }
            for (int i = 0; i < movePhotoItemList.Count; i++)
            {
                ReplaceFileModel removePhotoItem = movePhotoItemList[i];
                // Items are written only when they have both a target path and bytes; others are
                // skipped silently.
                if (!string.IsNullOrEmpty(removePhotoItem.TargetPath) && removePhotoItem.ReplaceFileByte != null)
                {
                    try
                    {
                        if (iphone.ItemExists(removePhotoItem.TargetPath))
                        {
                            iphone.DeleteFile(removePhotoItem.TargetPath);
                        }
                        iphone.CopyPhotoDataToDevice(removePhotoItem.ReplaceFileByte, removePhotoItem.TargetPath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Replace File Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// 删除设备中的文件
        /// </summary>
        private void RemoveDeviceFiles(IPhone iphone)
        {
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            List<RemoveFileModel> removePhotoItemList = null;
            if (_removePhotoPath.ContainsKey(serialNumber))
            {
                removePhotoItemList = _removePhotoPath[serialNumber];
            }
            if (removePhotoItemList == null)
            {
                return;
            }

            for (int i = 0; i < removePhotoItemList.Count; i++)
            {
                RemoveFileModel removePhotoItem = removePhotoItemList[i];
                if (!string.IsNullOrEmpty(removePhotoItem.RemoveFilePath))
                {
                    try
                    {
                        // A directory is deleted as a folder. A file is deleted only if it still
                        // exists, so already-gone paths cause no error.
                        if (iphone.IsDirectory(removePhotoItem.RemoveFilePath))
                        {
                            iphone.DeleteFolder(removePhotoItem.RemoveFilePath);
                        }
                        else
                        {
                            if (iphone.ItemExists(removePhotoItem.RemoveFilePath))
                            {
                                iphone.DeleteFile(removePhotoItem.RemoveFilePath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Replace File Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                    }
                }
            }
        }

        #endregion


        #region 基础操作

        /// <summary>
        /// 创建一个单例
        /// </summary>
        /// <returns></returns>
        public static PhotoDBTool CreateInstence()
        {
            // The first call creates the instance, and every later call returns that same object.
            if (_instence == null)
            {
                _instence = new PhotoDBTool();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 获取图片数据库类实例
        /// </summary>
        /// <param name="iphone"></param>
        /// <returns></returns>
        public DBPathModel GetPhotoDataBase(IPhone iphone)
        {
            if (iphone == null)
            {
                return null;
            }
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            if (string.IsNullOrEmpty(serialNumber))
            {
                return null;
            }
            // A DBPathModel is built with a fresh temp folder on every call. When the device is
            // already registered, this new model is dropped and the stored one is used, keeping
            // its own TempFolderPath.
            DBPathModel dbPathItem = new DBPathModel();
            bool copyFile = false;
            // The temp folder is rebuilt before the dictionary lookup. Since that empties the
            // device's PhotoDataBase folder, an earlier local copy there no longer exists and the
            // File.Exists check below triggers a fresh copy.
            CreatePhotoDataTempForder(dbPathItem, serialNumber);
            // A copy is needed when the device is not registered yet, or when its recorded local
            // database file no longer exists.
            if (!_localDBDict.ContainsKey(serialNumber))
            {
                copyFile = true;
                _localDBDict.Add(serialNumber, dbPathItem);
            }
            else
            {
                dbPathItem = _localDBDict[serialNumber];
                if (!File.Exists(dbPathItem.LocalDBPath))
                {
                    copyFile = true;
                }
            }
            if (copyFile)
            {
                //从设备中拷贝数据库文件到本地
                
                if (CopyPhotoDBToTemp(iphone, dbPathItem))
                {
                    dbPathItem.LocalDBPath = localDBPath;
                    dbPathItem.LocalDBWalPath = localDBPathWal;
                    dbPathItem.LocalDBShmPath = localDBPathShm;                    
                    return dbPathItem;
                }
                else
                {
                    // On a failed copy the entry is removed, so the next call registers the device
                    // anew and retries.
                    _localDBDict.Remove(serialNumber);
                    dbPathItem = null;
                    return null;
                }
            }
            return dbPathItem;
        }

        /// <summary>
        /// Always builds and copies a fresh database, without reading or updating _localDBDict.
        /// iphone and its DeviceBaseInfo must be non-null.
        /// </summary>
        public DBPathModel GetDataBaseObject(IPhone iphone)
        {
            string serialNumber = iphone.DeviceBaseInfo.SerialNumber;
            if (string.IsNullOrEmpty(serialNumber))
            {
                return null;
            }
            DBPathModel dbPathItem = new DBPathModel();
            CreatePhotoDataTempForder(dbPathItem, serialNumber);
            if (CopyPhotoDBToTemp(iphone, dbPathItem))
            {
                dbPathItem.LocalDBPath = localDBPath;
                dbPathItem.LocalDBWalPath = localDBPathWal;
                dbPathItem.LocalDBShmPath = localDBPathShm;
                return dbPathItem;
            }
            // The model is returned even when the copy failed. In that case only TempFolderPath is
            // set and the local paths are empty.
            return dbPathItem;            
        }

        /// <summary>
        /// 获取设备的版本号
        /// </summary>
        /// <param name="iphone"></param>
        /// <returns></returns>
        public int GetDeviceVersion(IPhone iphone)
        {
            // Returns -1 for a null device and -2 for an empty version; otherwise it returns the
            // major part, so "12.4.1" gives 12. A version string without a dot, such as "12",
            // makes the Version constructor throw.
            if (iphone == null)
            {
                return -1;
            }
            if (!string.IsNullOrEmpty(iphone.ProductVersion))
            {
                return new Version(iphone.ProductVersion).Major;
            }
            else
            {
                return -2;
            }
        }

        #endregion
    }
}
