/*
 * Quick-clean step for app cache junk. A scan checks each app's "/Library/Caches" through
 * AppScanJunk and forwards the scanner's progress, message, file info and total count events to
 * the base-class notifications. It keeps only apps with junk files in ScanAppResult. Cleaning
 * reuses the same scanner and result list, so ScanJunkFilesData must run before
 * CleanJunkFilesData. Handlers are attached for the length of each operation and detached at its
 * end.
 */
using ImobiePodLib;
using PhoneCleanUI.DataAccess.ScanJunkFile;
using PhoneCleanUI.Model;

namespace PhoneCleanUI.DataAccess.QuickClean
{
    /// <summary>
    /// App缓存
    /// </summary>
    public class AppCachesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// 扫描垃圾文件
        /// </summary>
        public override void ScanJunkFilesData(IPod ipod)
        {
            // A fresh scanner is made on each scan, and the later clean uses this same instance.
            Abstractscan = new AppScanJunk(ipod);
            Abstractscan.ScanProgressEvent += new AbstractScan.ScanProgressHandle(Abstractscan_ScanProgressEvent);
            Abstractscan.ScanMessageEvent += new AbstractScan.ScanMessageHandler(Abstractscan_ScanMessageEvent);
            Abstractscan.ScanFileInfoEvent += new AbstractScan.ScanFileInfoHandler(Abstractscan_ScanFileInfoEvent);
            Abstractscan.ScanFileCountEvent += new AbstractScan.ScanFileCountHandler(Abstractscan_ScanFileCountEvent);

            //扫描缓存垃圾
            string[] typeArray = new string[] { "/Library/Caches" };
            var resultList = Abstractscan.ExecuteScan_AppInfo(typeArray);
            if (resultList!=null && resultList.Count>0)
            {
                // Apps with zero junk files are dropped, and a null or empty scan result leaves
                // ScanAppResult unchanged.
                ScanAppResult = resultList.FindAll(a => a.JunkFileCount > 0);
            }
            // Completion is reported even when no junk was found.
            NoticeScanComplete();

            RemoveRegisterEvent();
        }

        void Abstractscan_ScanProgressEvent(double progressValue)
        {
            NoticeProgressMessage(progressValue);
        }
        void Abstractscan_ScanMessageEvent(string message)
        {
            NoticeTipMessage(message);
        }
        void Abstractscan_ScanFileInfoEvent(int fileCount, int suspectCount, long fileSize)
        {
            NoticeFileCountAndSize(fileCount, suspectCount, fileSize);
        }
        void Abstractscan_ScanFileCountEvent(int fileTotalCount)
        {
            // The total is stored on the base object before it is announced.
            FileTotalCount = fileTotalCount;
            NoticeFileTotalCount();
        }
        /// <summary>
        /// 移除绑定事件
        /// </summary>
        private void RemoveRegisterEvent()
        {
            // Removing with a new delegate works because delegates are equal when their target and
            // method are equal.
            Abstractscan.ScanProgressEvent -= new AbstractScan.ScanProgressHandle(Abstractscan_ScanProgressEvent);
            Abstractscan.ScanMessageEvent -= new AbstractScan.ScanMessageHandler(Abstractscan_ScanMessageEvent);
            Abstractscan.ScanFileInfoEvent -= new AbstractScan.ScanFileInfoHandler(Abstractscan_ScanFileInfoEvent);
            Abstractscan.ScanFileCountEvent -= new AbstractScan.ScanFileCountHandler(Abstractscan_ScanFileCountEvent);
        }
        /// <summary>
        /// 清理垃圾文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Cleaning attaches only three handlers, not the file count one. The later
            // RemoveRegisterEvent still removes that handler too, which does nothing when it is
            // not attached.
            if (ScanAppResult!=null && ScanAppResult.Count>0)
            {
                //注册清理事件处理
                Abstractscan.ScanMessageEvent += new AbstractScan.ScanMessageHandler(Abstractscan_ScanMessageEvent);
                Abstractscan.ScanProgressEvent += new AbstractScan.ScanProgressHandle(Abstractscan_ScanProgressEvent);
                Abstractscan.ScanFileInfoEvent += new AbstractScan.ScanFileInfoHandler(Abstractscan_ScanFileInfoEvent);
                //执行清理操作方法
                var AppInfoList = ScanAppResult.FindAll(a => a.IsCheck == true);
                // Only apps the user left checked are cleaned.
                if (AppInfoList!=null && AppInfoList.Count>0)
                {
                    Abstractscan.ExecuteCleanAppFiles(AppInfoList);
                }
            }
            // Clean completion is reported whether or not anything was cleaned.
            NoticeCleanComplete();
            RemoveRegisterEvent();
        }
    }

}
