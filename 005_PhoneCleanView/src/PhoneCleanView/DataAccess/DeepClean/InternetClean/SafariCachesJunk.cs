/*
 * Scans and cleans Safari web application cache data. The scan picks the cache database by the
 * device's iOS version and wraps it in a WebAppCacheManage. It forwards that manager's events to
 * the base notifications and stores the cache groups it reads in CacheGroupsList.
 * CleanJunkFilesData reuses the manager and list to delete cache content, collecting failures in
 * CleanFailedList and reporting per-call sizes rather than running totals. _isScanData tells
 * CleanWebAppCacheEvent which size/count handler to detach, so a scan has to precede a clean.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean
{
    public class SafariCachesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device from the latest scan; this file reads its product version and passes it to
        /// WebAppCacheManage.
        /// </summary>
        IPhone _iphone = null;
        /// <summary>
        /// True during and after a scan, false once a clean starts; decides which size/count
        /// handler CleanWebAppCacheEvent removes.
        /// </summary>
        bool _isScanData = false;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            _isScanData = true;
            if (!IsSkip)
            {
                ConfigureTool cTool = ConfigureTool.CreateInstence();
                // Both sides are compared as System.Version values. For example, "7.1.2" is at
                // least 7.0 and selects StorageTracker.db, while "6.1.3" selects
                // ApplicationCache.db.
                var productVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
                var ios7Version = new Version("7.0");
                if (productVersion >= ios7Version)
                {
                    WebAppCachePath = cTool.GetWebAppCachePath("StorageTracker.db", false, true);
                }
                else
                {
                    WebAppCachePath = cTool.GetWebAppCachePath("ApplicationCache.db", false, false);
                }
                // Without the database file no manager is built, CacheGroupsList keeps its
                // previous value, and NoticeScanComplete still fires.
                if (!string.IsNullOrEmpty(WebAppCachePath)
                    && System.IO.File.Exists(WebAppCachePath))
                {
                    WebAppCache = new WebAppCacheManage(_iphone, WebAppCachePath);
                    this.CurrScanObj = this.WebAppCache;

                    WebAppCache.CallMessageEvent += new AbstractDataDB.CallMessageHandler(WebAppCache_CallMessageEvent);
                    WebAppCache.ProgressEvent += new AbstractDataDB.ProgressHandler(this.webAppCache_ProgressEvent);
                    WebAppCache.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(this.webAppCache_AppCacheCountSizeEvent);
                    if (!IsSkip)
                    {
                        try
                        {
                            // IsSkip is checked again before the read; handlers are detached below
                            // either way.
                            CacheGroupsList = WebAppCache.ReadWebCache();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes CleanJunkFilesData skip deletion.
                            this.CacheGroupsList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    // Being in scan mode, this removes the progress handler and the scan-time
                    // size/count handler.
                    this.CleanWebAppCacheEvent();
                }
            }
            this.NoticeScanComplete();
        }

        void WebAppCache_CallMessageEvent(string messageTips)
        {
            this.NoticeTipMessage(messageTips);
        }
        void webAppCache_ProgressEvent(double ProgressVal)
        {
            this.NoticeProgressMessage(ProgressVal);
        }

        /// <summary>
        /// Scan-time handler that accumulates into the base totals. For example, reports (4096, 1)
        /// and (1024, 2) notify 3 files and 5120 bytes.
        /// </summary>
        void webAppCache_AppCacheCountSizeEvent(long fileSize, int fileCount)
        {
            base.FileCount += fileCount;
            base.FileSize += fileSize;
            this.FileTotalCount = this.FileCount;
            this.NoticeFileCountAndSize(base.FileCount, 0, base.FileSize);
            this.NoticeFileTotalCount();
        }
        /// <summary>
        /// Clean-time handler that forwards each report as is and leaves the running totals
        /// unchanged.
        /// </summary>
        void cleanWebAppCache_AppCacheCountSizeEvent(long fileSize, int fileCount)
        {
            this.NoticeFileCountAndSize(fileCount, 0, fileSize);
        }
        /// <summary>
        /// Removes the progress handler in both phases, and the size/count handler of whichever
        /// phase _isScanData names.
        /// </summary>
        private void CleanWebAppCacheEvent()
        {
            WebAppCache.ProgressEvent -= new AbstractDataDB.ProgressHandler(this.webAppCache_ProgressEvent);
            if (_isScanData)
            {
                this.WebAppCache.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(this.webAppCache_AppCacheCountSizeEvent);
            }
            else
            {
                this.WebAppCache.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(this.cleanWebAppCache_AppCacheCountSizeEvent);
            }
        }
        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
                CleanFailedList = new List<PhoneCleanView.Model.CleanFailInfo>();
            // Only null is rejected here, so an empty list still reaches DeleteCacheContent.
            if (this.WebAppCache != null && this.CacheGroupsList != null)
            {
                // Set before attaching so CleanWebAppCacheEvent removes the clean-time handler
                // afterwards.
                _isScanData = false;
                WebAppCache.ProgressEvent += new AbstractDataDB.ProgressHandler(this.webAppCache_ProgressEvent);
                this.WebAppCache.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                this.WebAppCache.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(this.cleanWebAppCache_AppCacheCountSizeEvent);
                try
                {
                    WebAppCache.DeleteCacheContent(this.CacheGroupsList);
                }
                catch (Exception ex)
                {
                    // A failed delete is only logged here, and the clean-complete notice still
                    // fires.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                this.CleanWebAppCacheEvent();
            }
            this.NoticeCleanComplete();
        }
        /// <summary>
        /// Increments the failure count and records the details for each failure the manager
        /// reports.
        /// </summary>
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null counts as checked; only an explicit false clears the flags.
            bool checkResult = !isChecked.HasValue || isChecked.Value;
            // Only ScanFileList entries are toggled by this item.
            if (this.ScanFileList != null)
            {
                foreach (ScanFileInfo item in this.ScanFileList)
                {
                    item.IsCheck = checkResult;
                }
            }
        }
        /// <summary>
        /// Path of the cache database chosen by the last scan.
        /// </summary>
        string WebAppCachePath = "";
    }
}
