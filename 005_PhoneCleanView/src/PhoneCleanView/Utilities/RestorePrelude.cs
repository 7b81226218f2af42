/*
 * Decides, before a restore from a local device backup, how much photo data must be removed from
 * the device and from the backup manifest for the restore to fit, and then carries that out.
 * ExecuteVerify compares the backup size from the manifest, less TotalCleanSize plus a fixed
 * margin, with the device's free space, and sets VerifyResult to Ordinary, OnceRestore,
 * MultiRestore or Invalid. ExecuteDispose acts on that result by deleting /DCIM and
 * /PhotoStreamsData on the device and, for MultiRestore, stripping photo records from the manifest
 * and writing it back. InitVerifyData, ExecuteVerify and ExecuteDispose must run in that order,
 * since they share the device, the required size and the result held in the instance.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.DataAccess.ManifestMBDB.ManifestEnum;
using PhoneCleanView.Model;
using System;
using System.IO;
using System.Text;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// 系统还原预处理
    /// </summary>
    using System.Resources;
    using ToolsHelper;

    public class RestorePrelude
    {
         /// <summary>
         /// Fixed byte margin added to the restore size in ExecuteVerify before it is compared with
         /// free space.
         /// </summary>
         private long _swapSpace = 504800L;
         private string PATH_DCIM = "/DCIM";
         private string PATH_PHOTOSTREAMSDATA = "/PhotoStreamsData";
        private IPhone _iphone;
        /// <summary>
        /// Set by InitVerifyData; chooses which size formula CompareRemoveSpecifiedDirectorySize
        /// uses.
        /// </summary>
        private bool _isFromRV;
        /// <summary>
        /// 文件夹大小
        /// </summary>
        private long _memorySize;
        /// <summary>
        /// Required space from the last ExecuteVerify; ExecuteDispose checks free space against it
        /// again, so ExecuteVerify must run first.
        /// </summary>
        private long _inventedSize;
        private long _totalCleanSize;
        private VerifyResultEnum _verifyResult;
        private int _restoreCount;
        private static RestorePrelude _instence;
        private string _multiRestoreMDBDPath = "";

        /// <summary>
        /// Bytes subtracted from the backup size in ExecuteVerify; zero unless a caller sets it.
        /// </summary>
        public long TotalCleanSize
        {
            get => this._totalCleanSize;
            set => this._totalCleanSize = value;
        }

        public VerifyResultEnum VerifyResult
        {
            get => this._verifyResult;
            set => this._verifyResult = value;
        }

        /// <summary>
        /// Reset to zero by ExecuteVerify and raised by one in CumulationRestoreCount.
        /// </summary>
        public int RestoreCount
        {
            get => this._restoreCount;
            set => this._restoreCount = value;
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance afterwards,
        /// so its device, sizes and VerifyResult carry over between callers.
        /// </summary>
        public static RestorePrelude CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new RestorePrelude();
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// Must be called before ExecuteVerify or ExecuteDispose, which both use the device stored
        /// here.
        /// </summary>
        public void InitVerifyData(IPhone iphone, bool IsFromRestoreView)
        {
            this._iphone = iphone;
            this._isFromRV = IsFromRestoreView;
        }

        public void ExecuteVerify()
        {
            this.RestoreCount = 0;
            this._memorySize = 0L;
            // Free space is refreshed on the device before it is read, so the comparison uses
            // current figures.
            this._iphone.QueryDeviceDiskCapacityInfo();
            long deviceFree = this._iphone.DeviceBaseInfo.TotalDataAvailable;
            ToolsHelper.SysLog.LogMessager.WriteInfo("Device Free:" + ToolsHelperView.SizeConvert(deviceFree, 2));
            var backupSize = this.ComputeRestoreContentSize();
            // Example: a manifest size of 10,000,000 bytes with TotalCleanSize 2,000,000 gives
            // 8,000,000, and adding the 504,800-byte margin gives a required size of 8,504,800.
            backupSize -= this.TotalCleanSize;
            ToolsHelper.SysLog.LogMessager.WriteInfo("Restore Size:" + ToolsHelperView.SizeConvert(backupSize, 2));

            this._inventedSize = backupSize + this._swapSpace;
            ToolsHelper.SysLog.LogMessager.WriteInfo("Restore Size*1.1:" + ToolsHelperView.SizeConvert(this._inventedSize, 2));

            // Equal sizes count as not fitting; only a required size strictly below free space
            // gives Ordinary, which needs no removal.
            if (this._inventedSize >= deviceFree)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Invent size:{0},device free size:{1}", ToolsHelperView.SizeConvert(this._inventedSize, 2), ToolsHelperView.SizeConvert(deviceFree, 2)));
                this.CompareRemoveSpecifiedDirectorySize(this._inventedSize, deviceFree);
            }
            else
            {
                this.VerifyResult = VerifyResultEnum.Ordinary;
            }
        }

        private long ComputeRestoreContentSize()
        {
            // realSize sums only the files directly in the device's backup folder and is only
            // logged; the returned size comes from the manifest.
            long size = 0L;
            long realSize = 0L;
            var deviceUUID = this._iphone.DeviceBaseInfo.DeviceUuid;

            string backupPath = ToolsHelperView.GetBackupPath();
            if (string.IsNullOrEmpty(backupPath))
            {
                backupPath = ToolsHelperView.GetiTunesBackupPath();
            }
            // The device's backup folder is named by its UUID, under the configured backup path or
            // under the iTunes path when none is configured.
            backupPath = Path.Combine(backupPath, deviceUUID);
            if (!string.IsNullOrEmpty(backupPath))
            {
                if (Directory.Exists(backupPath))
                {
                    var backupFiles = Directory.GetFiles(backupPath);
                    if (backupFiles != null && backupFiles.Length > 0)
                    {
                        foreach (var file in backupFiles)
                        {
                            // A file that cannot be read is skipped silently, so one bad entry
                            // does not stop the total.
                            try
                            {
                                var fileInfo = new FileInfo(file);
                                realSize += fileInfo.Length;
                                fileInfo = null;
                            }
                            catch { }
                        }
                    }
                }
            }
            GC.Collect();
            ToolsHelper.SysLog.LogMessager.WriteInfo("Backup Real Size:" + realSize.ToString());
            this.CreateManifestInstence();
            size = ConfigureTool.CreateInstence().ManifestData.ComputeBackupSize();
            ToolsHelper.SysLog.LogMessager.WriteInfo("Backup - MBDB Size:" + size.ToString());
            return size;
        }
        /// <summary>
        /// 比较删除目录Size
        /// </summary>
        /// <returns></returns>
        private void CompareRemoveSpecifiedDirectorySize(long inventedSize, long deviceFree)
        {
            // Size of /DCIM, walked file by file on the device.
            long DCIMAndPSSize = this.ComputeDevcieSpecifiedDirectorySize();
            // Read from the backup manifest, unlike the device walk above.
            long photoStreamSize = this.ComputeDevicePhotoStreamSize();
            // From the restore view the first test still uses the device DCIM and manifest stream
            // sizes. The value passed on, however, uses the manifest camera-roll size plus the
            // device /PhotoStreamsData size.
            if (this._isFromRV)
            {
                //获取DPP大小
                long dppSize = this.ComputeDeviceDCIMSize();
                //获取PS大小
                long psSize = this.ComputeDevciePhotoStreamSize();
                // Example: required 8,504,800, DCIM 2,000,000 and stream 500,000 give 6,004,800.
                // With 5,000,000 free that is too much, so app data is also counted; had it fit,
                // removing the photo folders once (OnceRestore) would suffice.
                long val1 = inventedSize - DCIMAndPSSize - photoStreamSize;
                if (val1 > deviceFree)
                {
                    long reomveDirectorySize = dppSize + psSize;
                    long val2 = inventedSize - reomveDirectorySize;
                    this.ComputeManifestAppDomainSize(val2, deviceFree);
                }
                else
                {
                    this.VerifyResult = VerifyResultEnum.OnceRestore;
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("DCIM PhotoData Photos Size:" + ToolsHelperView.SizeConvert(DCIMAndPSSize, 2));
                long val1 = inventedSize - DCIMAndPSSize - photoStreamSize;
                if (val1 > deviceFree)
                {
                    this.ComputeManifestAppDomainSize(val1, deviceFree);
                }
                else
                {
                    this.VerifyResult = VerifyResultEnum.OnceRestore;
                }
            }
        }

        private long ComputeDevcieSpecifiedDirectorySize()
        {
            // Both device walks share _memorySize as their accumulator, so each resets it first,
            // and two walks must not run at the same time.
            this._memorySize = 0L;
            this.GetDirectorySize(PATH_DCIM);
            ToolsHelper.SysLog.LogMessager.WriteInfo("Device DCIM Size:" + ToolsHelperView.SizeConvert(this._memorySize, 2));
            return this._memorySize;
        }

        private long ComputeDevciePhotoStreamSize()
        {
            this._memorySize = 0L;
            this.GetDirectorySize(PATH_PHOTOSTREAMSDATA);
            ToolsHelper.SysLog.LogMessager.WriteInfo("Device PS Size:" + ToolsHelperView.SizeConvert(this._memorySize, 2));
            return this._memorySize;
        }

        private void GetDirectorySize(string directoryPath)
        {
            // Only the top listing is guarded: a failure there is logged and counts as zero, while
            // an exception from a nested GetDirectoryFileSize propagates to the caller of
            // ExecuteVerify. A missing directory adds nothing.
            if (this._iphone.IsDirectory(directoryPath))
            {
                System.Collections.Generic.List<IPhoneFileInfo> items = null;
                try
                {
                    items = this._iphone.GetItemsInDirectory(directoryPath, DirectoryItems.All);
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:" + ex.ToString());
                    items = null;
                }
                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        if (item.Type == FileType.Directory)
                        {
                            this.GetDirectoryFileSize(item.Path);
                        }
                        else
                        {
                            this._memorySize += item.Size;
                        }
                    }
                }
            }
        }

        private void GetDirectoryFileSize(string directoryPath)
        {
            // Recurses into every subdirectory and adds each file's size to _memorySize; directory
            // entries themselves add nothing.
            var items = this._iphone.GetItemsInDirectory(directoryPath, DirectoryItems.All);
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.Type == FileType.Directory)
                    {
                        this.GetDirectoryFileSize(item.Path);
                    }
                    else
                    {
                        this._memorySize += item.Size;
                    }
                }
            }
        }
        /// <summary>
        /// 获取DCIM大小
        /// </summary>
        /// <returns></returns>
        private long ComputeDeviceDCIMSize()
        {
            this.CreateManifestInstence();
            //DCIM大小
            long dcimSize = ConfigureTool.CreateInstence().ManifestData.ComputeCameraRollDomainSize();
            ToolsHelper.SysLog.LogMessager.WriteInfo("DPP Size:" + ToolsHelperView.SizeConvert(dcimSize, 2));
            return dcimSize;
        }
        /// <summary>
        /// 获取PS大小
        /// </summary>
        /// <returns></returns>
        private long ComputeDevicePhotoStreamSize()
        {
            this.CreateManifestInstence();
            //PS大小
            long psSize = ConfigureTool.CreateInstence().ManifestData.ComputePhotoStreamSize();
            ToolsHelper.SysLog.LogMessager.WriteInfo("PhotoStream Size:" + ToolsHelperView.SizeConvert(psSize, 2));
            return psSize;
        }

        private void ComputeManifestAppDomainSize(long val1, long deviceFree)
        {
            this.CreateManifestInstence();
            // Continuing the example: 6,004,800 minus an app data size of 1,500,000 gives
            // 4,504,800, which fits in 5,000,000 free, so the result is MultiRestore; a remainder
            // still above free space gives Invalid.
            var appDomainSize = ConfigureTool.CreateInstence().ManifestData.ComputeAppDomainSize();
            ToolsHelper.SysLog.LogMessager.WriteInfo("AppDomain Size:" + ToolsHelperView.SizeConvert(appDomainSize, 2));
            var val2 = val1 - appDomainSize;
            if (val2 > deviceFree)
            {
                this.VerifyResult = VerifyResultEnum.Invalid;
            }
            else
            {
                this.VerifyResult = VerifyResultEnum.MultiRestore;
            }
        }

        /// <summary>
        /// 创建Mdbd实例
        /// </summary>
        private void CreateManifestInstence()
        {
            // The manifest object is built once on the shared ConfigureTool and reused by every
            // later call, bound to whichever device _iphone held at that first call.
            ConfigureTool tool = ConfigureTool.CreateInstence();
            if (tool.ManifestData == null)
            {
                var manifestCPath = FileManager.manifestCPath;
                var iTunBPath = FileManager.iTunesBPath;
                tool.ManifestData = new ManifestDataManage(this._iphone, iTunBPath, manifestCPath);
            }
        }
        /// <summary>
        /// 累积恢复次数
        /// </summary>
        public void CumulationRestoreCount()
        {
            this.RestoreCount += 1;
        }

        /// <summary>
        /// 执行系统清理
        /// </summary>
        public bool ExecuteDispose()
        {
            // Ordinary, Invalid and any other result do nothing and return true.
            bool res = true;
            if (VerifyResult == VerifyResultEnum.OnceRestore)
            {
                // OnceRestore deletes the device photo folders and checks free space again against
                // the size from ExecuteVerify. If space is still short, it falls back to
                // MultiRestore and also strips the manifest photo records.
                DeleteSpecifiedDirectoryContent();
                _iphone.QueryDeviceDiskCapacityInfo();
                long deviceFree = _iphone.DeviceBaseInfo.TotalDataAvailable;
                if (deviceFree < _inventedSize)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Remove Files - Device Free Error.");
                    VerifyResult = VerifyResultEnum.MultiRestore;
                    res = RemoveManifestAllPhotoesRecord();
                }
                else
                {
                    res = true;
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Dispose - Device Free:" + deviceFree.ToString());
                }
            }
            else if (VerifyResult == VerifyResultEnum.MultiRestore)
            {
                this.DeleteSpecifiedDirectoryContent();
                res = this.RemoveManifestAllPhotoesRecord();
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("Execute Dispose Result:" + res.ToString());
            return res;
        }

        private void DeleteSpecifiedDirectoryContent()
        {
            // Both folders are deleted as a whole; both ExecuteDispose branches call this before
            // touching the manifest.
            this._iphone.DeleteItem(PATH_DCIM);
            this._iphone.DeleteItem(PATH_PHOTOSTREAMSDATA);
        }

        private bool RemoveManifestAllPhotoesRecord()
        {
            bool result = true;
            ///创建Manifest.mbdb实例
            this.CreateManifestInstence();

            ManifestDataManage manifestData = ConfigureTool.CreateInstence().ManifestData;
            // Photo records are removed first, then a backup copy of the manifest is made; an
            // empty returned path counts as failure and nothing is written.
            manifestData.RemoveAllPhotoData();
            this._multiRestoreMDBDPath = manifestData.BackupDeepManifestMBDBFile();
            bool val1 = string.IsNullOrEmpty(this._multiRestoreMDBDPath) ? false : true;
            ToolsHelper.SysLog.LogMessager.WriteInfo("Backup Deep Restore manifest.mbdb Result:" + val1.ToString());
            if (val1)
            {
                // DisposeOpenFindMyDevice and the write-back run only after a successful backup
                // copy, and the write's result becomes the return value.
                manifestData.DisposeOpenFindMyDevice();
                result = manifestData.ResetWriteRemoveDataMBDB();
                ToolsHelper.SysLog.LogMessager.WriteInfo("Remove Write Result:" + result.ToString());
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
