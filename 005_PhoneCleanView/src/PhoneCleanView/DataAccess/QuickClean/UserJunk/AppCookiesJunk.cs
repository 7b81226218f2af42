/*
 * Finds and removes per-app cookie junk under "/Library/Cookies" on a connected device by driving
 * an AppScanJunk scanner. Scanning subscribes to the scanner's events, forwards progress, messages
 * and running counts to the base class Notice methods, and stores the apps that have junk in
 * ScanAppResult. ChangeFilesCheckStatus marks those apps, and CleanJunkFilesData sends only the
 * checked ones to the same scanner while recording each failure in CleanFailedList. Cleaning
 * depends on the scanner and result list left by the scan, so the scan must come first.
 */
using System.Collections.Generic;
using IPhoneConnector;
using PhoneCleanView.DataAccess.AppScanManage;
using PhoneCleanView.Model;

namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    /// <summary>
    /// 应用程序Cookies
    /// </summary>
    public class AppCookiesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// 扫描应用程序Cookies垃圾
        /// </summary>
        /// <param name="iphone">设备连接对象</param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Cleaning later uses this same scanner, so a clean only acts on what the latest scan
            // on this object produced.
            Abstractscan = new AppScanJunk(iphone);
            //注册事件
            Abstractscan.ScanProgressEvent += Abstractscan_ScanProgressEvent;
            Abstractscan.ScanMessageEvent += Abstractscan_ScanMessageEvent;
            Abstractscan.ScanFileInfoEvent += Abstractscan_ScanFileInfoEvent;
            Abstractscan.ScanFileCountEvent += Abstractscan_ScanFileCountEvent;

            //执行扫描垃圾文件
            string[] appCachesPath = { "/Library/Cookies" }; //具体的文件夹路径
            // The single cookies folder is passed as a one-element array; the scanner returns one
            // entry per app.
            var appcachResult = Abstractscan.ExecuteScan_AppInfo(appCachesPath);

            //扫描结果存储
            if (appcachResult != null && appcachResult.Count > 0)
            {
                //先筛选出不为0的应用程序
                this.ScanAppResult = appcachResult.FindAll(a => a.JunkFileCount > 0);
            }
            // Reported even when the scan found no app with junk, before the handlers are
            // unsubscribed.
            NoticeScanComplete();

            //移除事件注册
            RemoveRegisterEvent();
        }

        //实时扫描进度
        void Abstractscan_ScanProgressEvent(double progressValue)
        {
            NoticeProgressMessage(progressValue);
        }

        //实时扫描提示
        void Abstractscan_ScanMessageEvent(string message)
        {
            NoticeTipMessage(message);
        }

        //实时扫描获取信息
        void Abstractscan_ScanFileInfoEvent(int fileCount, int suspectCount, long fileSize)
        {
            // CleanFailCount follows the number of files recorded as failed to clean, during
            // scanning as well as cleaning.
            this.CleanFailCount = CleanFailedList != null ? CleanFailedList.Count : 0;
            // Only the latest file count and size are kept; suspectCount is passed on to the
            // notice but not stored.
            FileCount = fileCount;
            FileSize = fileSize;
            NoticeFileCountAndSize(fileCount, suspectCount, fileSize);
        }

        //获取认为所有的垃圾文件数目
        void Abstractscan_ScanFileCountEvent(int fileTotalCount)
        {
            FileTotalCount = fileTotalCount;
            NoticeFileTotalCount();
        }

        //移除事件注册
        private void RemoveRegisterEvent()
        {
            Abstractscan.ScanProgressEvent -= Abstractscan_ScanProgressEvent;
            Abstractscan.ScanMessageEvent -= Abstractscan_ScanMessageEvent;
            Abstractscan.ScanFileInfoEvent -= Abstractscan_ScanFileInfoEvent;
            Abstractscan.ScanFileCountEvent -= Abstractscan_ScanFileCountEvent;
            Abstractscan.CleanFailEvent -= Abstractscan_CleanFailEvent;
        }

        #region 【清理垃圾文件】

        /// <summary>
        /// 清理垃圾文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Made before any clean step so the failure handler always has a list to add to;
            // failures from earlier cleans stay in it.
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }

            //执行清理
            if (ScanAppResult != null && ScanAppResult.Count > 0)
            {
                //注册事件
                Abstractscan.ScanMessageEvent += Abstractscan_ScanMessageEvent;
                // Only the message, progress and file-info handlers are attached for cleaning; the
                // file-count handler is not.
                Abstractscan.ScanProgressEvent += Abstractscan_ScanProgressEvent;
                Abstractscan.ScanFileInfoEvent += Abstractscan_ScanFileInfoEvent;

                Abstractscan.CleanFailEvent += Abstractscan_CleanFailEvent;

                //执行清理
                var allcheckApps = this.ScanAppResult.FindAll(a => a.IsCheck == true);
                // An app with IsCheck false is skipped; with none checked, nothing is cleaned but
                // completion is still reported.
                if (allcheckApps != null && allcheckApps.Count > 0)
                {
                    Abstractscan.ExecuteCleanAppFiles(allcheckApps);
                }
            }

            NoticeCleanComplete();

            //移除事件注册
            RemoveRegisterEvent();
        }

        //清理失败的文件
        void Abstractscan_CleanFailEvent(CleanFailInfo cleanFail)
        {
            // Called by the scanner for each file it failed to clean during ExecuteCleanAppFiles.
            CleanFailedList.Add(cleanFail);
        }

        #endregion

        /// <summary>
        /// 切换文件选中状态
        /// </summary>
        /// <param name="isChecked">选中状态（null视为选中）</param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // null counts as checked, so passing null or true selects every app and false clears
            // every app.
            bool checkStatus = (isChecked == null || isChecked.Value == true) ? true : false;

            if (this.ScanAppResult != null)
            {
                foreach (var app in this.ScanAppResult)
                {
                    app.IsCheck = checkStatus;
                }
            }
        }
    }
}
