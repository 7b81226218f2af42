/*
 * Estimates whether a backup fits in the device's free space and, based on the result, deletes
 * photo and recording folders on the device and strips matching records from the manifest data so
 * the restore can proceed in one or several passes. InitVerifyData must be called first to bind
 * the device. ExecuteVerify then sets VerifyResult to Ordinary, or leaves it to the helpers to
 * choose OnceRestore, MultiRestore or Invalid, by taking successively larger groups of sizes off
 * the estimate. ExecuteDispose acts on that result, and the two public manifest restore methods
 * put a saved copy of the manifest file back. Backup sizes come from a ManifestDataManage held on
 * the shared ConfigureTool, created lazily by CreateManifestInstence, while device folder sizes
 * are summed into the shared _memorySize field.
 */
using PhoneCleanUI.DataAccess.BackUpRestore;
using CalrivioPodLib;
using IPhoneConnector;
using ToolsHelper.SysLog;
using System;
using System.Collections.Generic;
using System.IO;
using PhoneCleanUI.DataAccess.ManifestMBDB;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Verify backup can restore persistence data
    /// </summary>
    public class RestorePrelude
    {
        /// <summary>
        /// Device handle bound by InitVerifyData; size queries, deletions and manifest creation all
        /// go through it, so ExecuteVerify and ExecuteDispose need that call first.
        /// </summary>
        private IPod _ipod = null;
        /// <summary>
        /// Provider object taken from _ipod's file system, used only to list directory items while
        /// measuring device folders; null when the provider is null.
        /// </summary>
        private IPhone _iphone = null;

        /// <summary>
        /// Chooses which subtraction sequence CompareRemoveSpecifiedDirectorySize uses; set from
        /// the flag passed to InitVerifyData.
        /// </summary>
        private bool _isFromRV = false;

        /// <summary>
        /// 设备中备份还原涉及到的目录的大小
        /// </summary>
        private long _memorySize = 0;
        /// <summary>
        /// 在备份包还原大小基础上添加文件夹大小和交换空间大小的还原估计大小
        /// </summary>
        private long _inventedSize = 0;
        /// <summary>
        /// 交换空间大小
        /// </summary>
        private long _swapSpace = 504800;
        /// <summary>
        /// 需要清除目录的大小
        /// </summary>
        private long _totalCleanSize = 0;

        /// <summary>
        /// The five device folders below are measured during verification and also deleted by
        /// DeleteSpecifiedDirectoryContent, so changing one changes both what is counted and what
        /// is removed.
        /// </summary>
        private string PATH_DCIM = "/DCIM";
        private string PATH_PHOTODATA = "/PhotoData";
        private string PATH_PHOTOS = "/Photos";
        private string PATH_PHOTOSTREAMSDATA = "/PhotoStreamsData";
        private string PATH_RECORDINGS = "/Recordings";

        private VerifyResultEnum _verifyResult = VerifyResultEnum.Ordinary;
        /// <summary>
        /// Filled by RemoveManifestMVARecord with the path of the saved manifest copy and read by
        /// the two public restore methods; while empty, RestoreLocationBackupManifestFile searches
        /// for saved files instead.
        /// </summary>
        private string _multiRestoreMDBDPath = "";// If only domain size more than device free, create a temp file.

        /// <summary>
        /// 需要清除目录的大小
        /// </summary>
        public long TotalCleanSize
        {
            get { return _totalCleanSize; }
            set { _totalCleanSize = value; }
        }

        /// <summary>
        /// 检验备份是否可以恢复结果
        /// </summary>
        public VerifyResultEnum VerifyResult
        {
            get { return _verifyResult; }
            set { _verifyResult = value; }
        }

        /// <summary>
        /// Reset to zero by each ExecuteVerify and raised one at a time by CumulationRestoreCount.
        /// </summary>
        private int _restoreCount = 0;
        /// <summary>
        /// 分次进行备份快照比较次数
        /// </summary>
        public int RestoreCount
        {
            get { return _restoreCount; }
            set { _restoreCount = value; }
        }

        private static RestorePrelude _instence;

        /// <summary>
        /// Lazily created shared instance: the first call constructs it and later calls return the
        /// same object, so the bound device, the sizes and VerifyResult carry over between callers.
        /// </summary>
        public static RestorePrelude CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new RestorePrelude();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// Binds the device and its file-system provider; a later call rebinds the shared instance
        /// to another device.
        /// </summary>
        public void InitVerifyData(IPod ipod, bool IsFromRestoreView)
        {
            this._ipod = ipod;
            this._isFromRV = IsFromRestoreView;
            GetIPhoneObject();
        }

        private void GetIPhoneObject()
        {
            object provider = this._ipod.FileSystem.GetProvider();
            // A non-null provider of a type other than IPhone makes this cast throw.
            this._iphone = provider != null ? (IPhone)provider : null;
        }


        /// <summary>
        /// The estimate is the manifest's backup size, less TotalCleanSize, plus the fixed
        /// _swapSpace allowance. Below free space the result is Ordinary; otherwise the folder
        /// comparison decides among OnceRestore, MultiRestore and Invalid.
        /// </summary>
        public void ExecuteVerify()
        {
            this.RestoreCount = 0;
            this._memorySize = 0;

            long freeSpace = this._ipod.DeviceInfo.TotalDataAvailable;
            LogMessager.WriteInfo("Device Free:" + freeSpace);
            long restoreContentSize = this.ComputeRestoreContentSize();

            // TotalCleanSize is whatever a caller set beforehand; at its default of zero nothing
            // is taken off.
            restoreContentSize = restoreContentSize - TotalCleanSize;

            LogMessager.WriteInfo("Restore Size:" + restoreContentSize);

            // Example: backup 9,000,000, TotalCleanSize 1,000,000 and _swapSpace 504,800 give
            // 8,504,800; with 10,000,000 free the result is Ordinary, with 8,000,000 free the
            // folder comparison runs. The value is kept in _inventedSize because ExecuteDispose
            // compares against it later.
            this._inventedSize = restoreContentSize + _swapSpace;
            LogMessager.WriteInfo("Restore Size*1.1:" + _inventedSize);
            // Equality counts as not fitting, so an estimate exactly equal to free space goes to
            // the folder comparison.
            if (this._inventedSize >= freeSpace)
            {
                this.CompareRemoveSpecifiedDirectorySize(this._inventedSize, freeSpace);
            }
            else
            {
                this.VerifyResult = VerifyResultEnum.Ordinary;
            }
        }

        /// <summary>
        /// 计算还原包大小
        /// </summary>
        /// <returns></returns>
        private long ComputeRestoreContentSize()
        {
            // File sizes in the local plist folder for this device's serial number are summed into
            // realSize, which is only written to the log; the returned size is the manifest's
            // ComputeBackupSize.
            long manifestSize = 0;
            long realSize = 0;
            string serialNumber = this._ipod.DeviceInfo.SerialNumberForHashing;
            string pListDirPath = HelperClass.CreateInfoPlistOutPutPath(serialNumber);
            if (!string.IsNullOrEmpty(pListDirPath) && Directory.Exists(pListDirPath))
            {
                string[] filesPath = Directory.GetFiles(pListDirPath);
                if (filesPath != null && filesPath.Length > 0)
                {
                    foreach (string path in filesPath)
                    {
                        // A file whose length cannot be read is skipped and adds nothing.
                        try
                        {
                            FileInfo fi = new FileInfo(path);
                            realSize += fi.Length;
                            fi = null;
                        }
                        catch
                        { }
                    }
                }
            }

            GC.Collect();
            LogMessager.WriteInfo("Backup Real Size:" + realSize);

            // Makes sure the shared manifest data exists before it is queried.
            this.CreateManifestInstence();

            ConfigureTool tool = ConfigureTool.CreateInstence();

            manifestSize = tool.ManifestData.ComputeBackupSize();

            LogMessager.WriteInfo("Backup - MBDB Size:" + manifestSize);

            return manifestSize;
        }

        /// <summary>
        /// 比较设备中文件的总大小-去掉指定目录
        /// </summary>
        /// <param name="inventedSize"></param>
        /// <param name="deviceFree"></param>
        private void CompareRemoveSpecifiedDirectorySize(long inventedSize, long deviceFree)
        {
            // 设备中还原涉及到的相册图片总大小 = DCIM文件夹大小 + PhotoData文件夹大小 + Photos文件夹大小
            long devDirSize = this.ComputeDevcieSpecifiedDirectorySize();

            // 备份中PhotoStream大小
            long photoStreamSize = this.ComputeDevicePhotoStreamSize();

            // 备份中Recordings大小
            long voiceMemoSize = this.ComputeDeviceVoiceMemoSize();

            // Both branches subtract the device's DCIM, PhotoData and Photos total. The
            // restore-view branch first tries the device's own PhotoStreamsData and Recordings
            // sizes and, if that is not enough, restarts from inventedSize with the backup's
            // camera-roll, photo stream and recordings sizes instead.
            if (this._isFromRV)
            {
                #region 从还原文件保存的路径进行恢复
                // Backup camera-roll size and device PhotoStreamsData and Recordings sizes,
                // computed only on this path.
                long dppSize = this.ComputeDeviceDPPSize();
                long devPSSize = this.ComputeDevciePhotoStreamSize();
                long devRSize = this.ComputeDevcieRecordingsSize();

                // 去掉设备中DCIM文件夹，PhotoData文件夹，Photos文件夹，PhotoStream文件夹和Recordings文件夹剩余的总大小
                long lastSize = inventedSize - devDirSize - devPSSize - devRSize;

                // Example: inventedSize 8,504,800, free 5,000,000, device folders 2,000,000 +
                // 500,000 + 300,000 leave 5,704,800, still above free, so the backup-side sizes
                // are tried next.
                if (lastSize > deviceFree)
                {
                    lastSize = inventedSize - dppSize - photoStreamSize - voiceMemoSize;

                    // The backup-side remainder is passed on, and the app domain check subtracts
                    // further from it.
                    this.ComputeManifestAppDomainSize(lastSize, deviceFree);
                }
                else
                {
                    this.VerifyResult = VerifyResultEnum.OnceRestore;
                }
                #endregion
            }
            else
            {
                #region 从已备份的文件夹直接恢复，针对 DCIM PhotoData文件夹，Photos文件夹
                LogMessager.WriteInfo("DCIM PhotoData Photos Size:" + devDirSize);

                // Example: inventedSize 8,504,800 less folders 2,000,000, photo stream 300,000 and
                // recordings 200,000 leaves 6,004,800; with 6,500,000 free the result is
                // OnceRestore, with 5,000,000 free the app domain check follows.
                long lastSize = inventedSize - devDirSize - photoStreamSize - voiceMemoSize;

                if (lastSize > deviceFree)
                {
                    this.ComputeManifestAppDomainSize(lastSize, deviceFree);
                }
                else
                {
                    this.VerifyResult = VerifyResultEnum.OnceRestore;
                }
                #endregion
            }
        }

        /// <summary>
        /// 计算备份还原时要删除的设备目录的大小
        /// </summary>
        /// <returns></returns>
        private long ComputeDevcieSpecifiedDirectorySize()
        {
            // _memorySize is a shared accumulator: cleared here, then each GetDirectorySize call
            // adds into it, so the three folders are summed together. The next Compute...Size
            // method clears it again, so each return value must be taken before calling another.
            this._memorySize = 0;

            this.GetDirectorySize(this.PATH_DCIM);
            this.GetDirectorySize(this.PATH_PHOTODATA);
            this.GetDirectorySize(this.PATH_PHOTOS);

            LogMessager.WriteInfo("Device DPP Size:" + this._memorySize);

            return this._memorySize;
        }

        /// <summary>
        /// 计算备份还原时要删除的设备PhotoStream目录的大小
        /// </summary>
        /// <returns></returns>
        private long ComputeDevciePhotoStreamSize()
        {
            // Same accumulator pattern, for PhotoStreamsData alone.
            this._memorySize = 0;

            this.GetDirectorySize(this.PATH_PHOTOSTREAMSDATA);

            LogMessager.WriteInfo("Device PS Size:" + this._memorySize);

            return this._memorySize;
        }

        /// <summary>
        /// 计算备份还原时要删除的设备Recordings目录的大小
        /// </summary>
        /// <returns></returns>
        private long ComputeDevcieRecordingsSize()
        {
            // Same accumulator pattern, for Recordings alone.
            this._memorySize = 0;

            this.GetDirectorySize(this.PATH_RECORDINGS);

            LogMessager.WriteInfo("Device Recordings Size:" + this._memorySize);

            return this._memorySize;
        }

        /// <summary>
        /// 获取设备中某个目录的大小
        /// </summary>
        /// <param name="directoryPath"></param>
        private void GetDirectorySize(string directoryPath)
        {
            // A missing folder adds nothing, and a failed top-level listing counts the folder as
            // empty.
            if (this._ipod.FileSystem.FileExists(directoryPath))
            {
                List<IPhoneFileInfo> items = null;

                try
                {
                    items = this._iphone.GetItemsInDirectory(directoryPath, DirectoryItems.FilesAndFolders);
                }
                catch (Exception)
                {
                    items = null;
                }

                if (items != null && items.Count > 0)
                {
                    foreach (IPhoneFileInfo info in items)
                    {
                        if (info.Type == FileType.Folder)
                        {
                            // Subfolders are walked by GetDirectoryFileSize, whose listing calls
                            // are not wrapped in a try, so an exception there reaches the caller.
                            GetDirectoryFileSize(info.Path);
                        }
                        else
                        {
                            this._memorySize += info.Size;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 遍历文件夹下的文件，计算文件夹大小
        /// </summary>
        /// <param name="directoryPath"></param>
        private void GetDirectoryFileSize(string directoryPath)
        {
            // Recursively adds every file size under directoryPath to _memorySize, descending into
            // each subfolder.
            List<IPhoneFileInfo> items = this._iphone.GetItemsInDirectory(directoryPath, DirectoryItems.FilesAndFolders);

            if (items != null && items.Count > 0)
            {
                foreach (IPhoneFileInfo info in items)
                {
                    if (info.Type == FileType.Folder)
                    {
                        GetDirectoryFileSize(info.Path);
                    }
                    else
                    {
                        this._memorySize += info.Size;
                    }
                }
            }
        }

        /// <summary>
        /// Backup camera-roll domain size from the manifest data, used only by the restore-view
        /// branch.
        /// </summary>
        private long ComputeDeviceDPPSize()
        {
            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            long totalSize = tool.ManifestData.ComputeCameraRollDomainSize();

            LogMessager.WriteInfo("DPP Size:" + totalSize);

            return totalSize;
        }

        /// <summary>
        /// Backup photo stream size from the manifest data.
        /// </summary>
        private long ComputeDevicePhotoStreamSize()
        {
            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            long totalSize = tool.ManifestData.ComputePhotoStreamSize();

            LogMessager.WriteInfo("PhotoStream Size:" + totalSize);

            return totalSize;
        }

        /// <summary>
        /// Backup recordings size from the manifest data.
        /// </summary>
        private long ComputeDeviceVoiceMemoSize()
        {
            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            long totalSize = tool.ManifestData.ComputeRecordingsSize();

            LogMessager.WriteInfo("Recording Size:" + totalSize);

            return totalSize;
        }


        /// <summary>
        /// Final check: takes the backup's app domain, message and voicemail sizes off compareVal.
        /// Example: 6,004,800 minus 1,000,000, 200,000 and 100,000 leaves 4,704,800; with 5,000,000
        /// free the result is MultiRestore, with 4,000,000 free it is Invalid.
        /// </summary>
        private void ComputeManifestAppDomainSize(long compareVal, long deviceFree)
        {
            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            long manifestAppDomainSize = tool.ManifestData.ComputeAppDomainSize();

            LogMessager.WriteInfo("AppDomain Size:" + manifestAppDomainSize);

            long messageSize = this.ComputeManifestMessageSize();
            long vMailSize = this.ComputeManifestVoiceMailSize();

            long lastSize = compareVal - manifestAppDomainSize - messageSize - vMailSize;

            if (lastSize > deviceFree)
            {
                this.VerifyResult = VerifyResultEnum.Invalid;
            }
            else
            {
                this.VerifyResult = VerifyResultEnum.MultiRestore;
            }
        }

        /// <summary>
        /// 计算iTunesDb.plist中短信相关xml的大小总和
        /// </summary>
        /// <returns></returns>
        private long ComputeManifestMessageSize()
        {
            CreateManifestInstence();

            ConfigureTool tool = ConfigureTool.CreateInstence();

            long totalSize = tool.ManifestData.ComputeMessageSize();

            LogMessager.WriteInfo("Message Size:" + totalSize);

            return totalSize;
        }

        /// <summary>
        /// 计算iTunesDb.plist中语音邮件相关xml的大小总和
        /// </summary>
        /// <returns></returns>
        private long ComputeManifestVoiceMailSize()
        {
            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            long totalSize = tool.ManifestData.ComputeVoiceMailSize();

            LogMessager.WriteInfo("VoiceMail Size:" + totalSize);

            return totalSize;
        }

        /// <summary>
        /// Creates the manifest data on the shared ConfigureTool only when none exists, so the
        /// device and FileManager paths used at the first creation stay in use until ManifestData
        /// is replaced.
        /// </summary>
        private void CreateManifestInstence()
        {
            var tool = ConfigureTool.CreateInstence();

            if (tool.ManifestData == null)
            {
                string mainfestCPath = FileManager.manifestCPath;
                string iTBPath = FileManager.iTunesBPath;

                tool.ManifestData = new ManifestDataManage(this._ipod, iTBPath, mainfestCPath);
            }
        }

        /// <summary>
        /// 分次进行恢复次数自增1方法
        /// </summary>
        public void CumulationRestoreCount()
        {
            this.RestoreCount++;
        }

        /// <summary>
        /// OnceRestore deletes the device folders and re-checks free space, falling back to the
        /// MultiRestore steps if still short; MultiRestore deletes the folders and strips the
        /// manifest records. Ordinary and Invalid change nothing and return true.
        /// </summary>
        public bool ExecuteDispose()
        {
            bool result = true;
            if (this.VerifyResult == VerifyResultEnum.OnceRestore)
            {
                this.DeleteSpecifiedDirectoryContent();

                // Device info is refreshed before free space is read again, so the check uses a
                // value read after the deletions.
                this._ipod.RefreshDeviceInfo();

                long freeSpace = this._ipod.DeviceInfo.TotalDataAvailable;

                // Compared with the estimate saved by ExecuteVerify, so ExecuteVerify must have
                // run on this instance first.
                if (freeSpace < this._inventedSize)
                {
                    LogMessager.WriteInfo("Remove Files - Device Free Error.");

                    // The result is downgraded so later callers see a multi-pass restore.
                    this.VerifyResult = VerifyResultEnum.MultiRestore;

                    result = this.RemoveManifestMVARecord();
                }
                else
                {
                    result = true;
                    LogMessager.WriteInfo("Dispose - Device Free:" + freeSpace);
                }
            }
            else if (this.VerifyResult == VerifyResultEnum.MultiRestore)
            {
                this.DeleteSpecifiedDirectoryContent();

                result = this.RemoveManifestMVARecord();
            }

            LogMessager.WriteInfo("Execute Dispose Result:" + result);

            return result;
        }

        /// <summary>
        /// 清除相册相关文件文件夹
        /// </summary>
        private void DeleteSpecifiedDirectoryContent()
        {
            // Runs before the deletions; its return value is discarded.
            RestoreTools.GetProcedureIniPath(this._ipod);

            //DCIM
            this._ipod.FileSystem.DeleteItem(this.PATH_DCIM);

            //PhotoData
            this._ipod.FileSystem.DeleteItem(this.PATH_PHOTODATA);

            //Photos
            this._ipod.FileSystem.DeleteItem(this.PATH_PHOTOS);

            //PhotoStreamsData
            this._ipod.FileSystem.DeleteItem(this.PATH_PHOTOSTREAMSDATA);

            //Recordings
            this._ipod.FileSystem.DeleteItem(this.PATH_RECORDINGS);
        }

        /// <summary>
        /// 移除清除数据相关的mvadata及存储空间
        /// </summary>
        /// <returns></returns>
        private bool RemoveManifestMVARecord()
        {
            // Strips recording, photo, message, voicemail and app domain records from the manifest
            // data, then saves a copy of the manifest file and rewrites the manifest only if that
            // copy was made.
            bool result = true;

            this.CreateManifestInstence();

            var tool = ConfigureTool.CreateInstence();

            ManifestDataManage dataMgr = tool.ManifestData;

            //Recordings
            dataMgr.RemoveRecordingsData();
            //MediaDomain CameraRollDomain
            dataMgr.RemoveAllPhotoData();
            //HomeDomain Message
            dataMgr.RemoveMessageData();
            //HomeDomain Voicemail
            dataMgr.RemoveVoiceMailData();
            //AppDomain
            dataMgr.RemoveAppDomainData();

            // The saved copy's path is kept for the two public restore methods; an empty path
            // means no copy, and the method returns false without rewriting.
            this._multiRestoreMDBDPath = dataMgr.BackupDeepManifestMBDBFile();
            bool isBackUpManifestFiles = String.IsNullOrEmpty(this._multiRestoreMDBDPath) ? false : true;
            LogMessager.WriteInfo("Backup Deep Restore manifest.mbdb Result:" + isBackUpManifestFiles);

            if (isBackUpManifestFiles)
            {
                dataMgr.DisposeOpenFindMyDevice();
                result = dataMgr.ResetWriteRemoveDataMBDB();
                LogMessager.WriteInfo("Remove Write Result:" + result);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 一次还原还原数据超过设备剩余空间，恢复最初备份来的manifest.mbdb
        /// </summary>
        /// <returns></returns>
        public bool RestoreLocationBackupManifestFile()
        {
            // Looks first at the path kept from RemoveManifestMVARecord, then for
            // Manifest-backup.mbdb, then Manifest-Duplicate.mbdb, and restores the first that
            // exists; returns false if none does.
            bool result = false;

            var tool = ConfigureTool.CreateInstence();

            // This method does not create the manifest data, so it relies on an earlier call
            // having set ManifestData.
            ManifestDataManage dataMgr = tool.ManifestData;

            if (String.IsNullOrEmpty(this._multiRestoreMDBDPath) == true || File.Exists(this._multiRestoreMDBDPath) == false)
            {
                this._multiRestoreMDBDPath = dataMgr.GetiMobieBackupManifestFiles("Manifest-backup.mbdb");

                if (String.IsNullOrEmpty(this._multiRestoreMDBDPath) || !File.Exists(this._multiRestoreMDBDPath))
                {
                    this._multiRestoreMDBDPath = dataMgr.GetiMobieBackupManifestFiles("Manifest-Duplicate.mbdb");
                }
            }

            if (!String.IsNullOrEmpty(this._multiRestoreMDBDPath) && File.Exists(this._multiRestoreMDBDPath))
            {
                dataMgr.RestoreManifestToiTunesBackup(this._multiRestoreMDBDPath);

                result = true;
            }
            else
            {
                result = false;
                LogMessager.WriteInfo("MultiRestoreMDBDPath Not Exist!");
            }

            return result;
        }

        /// <summary>
        /// 深度还原过程中如果备份出错则恢复已存在的manifest.mbdb
        /// </summary>
        public void RestoreDeepBackupManifestFile()
        {
            // Overwrites Manifest.mbdb with the copy kept in _multiRestoreMDBDPath; if that fails,
            // tries again from Manifest-Duplicate.mbdb. Failures are only logged, and nothing is
            // returned to the caller.
            bool isReplaceFile = false;

            string fileName = "Manifest.mbdb";
            // Assumes the saved path ends with "Manifest-backup.mbdb" or "Manifest-Duplicate.mbdb";
            // otherwise Replace changes nothing and the copy targets the same file.
            string newMultiRestoreMDBDPath = this._multiRestoreMDBDPath.Replace("Manifest-backup.mbdb", fileName).Replace("Manifest-Duplicate.mbdb", fileName);
            try
            {
                // File.Copy does not overwrite by default, so an existing target is deleted first.
                if (File.Exists(newMultiRestoreMDBDPath))
                {
                    File.Delete(newMultiRestoreMDBDPath);
                }
                File.Copy(this._multiRestoreMDBDPath, newMultiRestoreMDBDPath);
                isReplaceFile = true;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ErrorWithMail);
                isReplaceFile = false;
            }

            if (isReplaceFile == false)//如果manifest-backup.mbdb是不可用的
            {
                // Second attempt from the duplicate file; a null or missing path from
                // GetiMobieBackupManifestFiles ends in the catch and is only logged.
                try
                {
                    var tool = ConfigureTool.CreateInstence();

                    ManifestDataManage dataMgr = tool.ManifestData;

                    string sourceFile = dataMgr.GetiMobieBackupManifestFiles("Manifest-Duplicate.mbdb");

                    string mdbdFilePath = sourceFile.Replace("Manifest-Duplicate.mbdb", fileName);

                    if (File.Exists(mdbdFilePath))
                    {
                        File.Delete(mdbdFilePath);
                    }
                    File.Copy(sourceFile, mdbdFilePath);
                    isReplaceFile = true;
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ErrorWithMail);
                    isReplaceFile = false;
                }
            }
        }
    }
}
