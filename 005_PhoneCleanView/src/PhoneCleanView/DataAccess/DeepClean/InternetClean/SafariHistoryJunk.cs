/*
 * Scans and cleans Safari browsing history. ConfigureTool supplies the history path plus a flag,
 * returned by ref, which is handed on to WebHistoryManage. The scan reads HistoryDataModel entries
 * into HistoryDataList while forwarding message, progress, size/count and failure events. The
 * clean passes that list to RemoveHistoryData with its own handlers. ChangeFilesCheckStatus sets
 * the check flag on the history entries and scan files. _isScanData decides which size/count and
 * failure handlers CleanEventRegister removes, so a scan must run before a clean.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean
{
    class SafariHistoryJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device from the latest scan, passed to the WebHistoryManage it builds.
        /// </summary>
        IPhone iphone;
        /// <summary>
        /// True from the start of a scan until a clean begins; CleanEventRegister branches on it.
        /// </summary>
        bool _isScanData = false;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this.iphone = iphone;
            _isScanData = true;
            if (!IsSkip)
            {
                ConfigureTool cTool = ConfigureTool.CreateInstence();
                // Set by GetWebHistoryPath through ref. If that call throws, the flag stays false
                // and WebHistoryPath keeps the value it held before, which is empty on a first
                // scan.
                bool IsWebHistoryDB = false;
                try
                {
                    WebHistoryPath = cTool.GetWebHistoryPath(ref IsWebHistoryDB);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                // The file must exist; otherwise no manager is built and HistoryDataList is left
                // as it was.
                if (!string.IsNullOrEmpty(WebHistoryPath)
                    && System.IO.File.Exists(WebHistoryPath))
                {
                    Webhistory = new WebHistoryManage(iphone, WebHistoryPath, IsWebHistoryDB);
                    this.CurrScanObj = this.Webhistory;

                    this.Webhistory.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Webhistory_CallMessageEvent);
                    this.Webhistory.ProgressEvent += new AbstractDataDB.ProgressHandler(webhistory_ProgressEvent);
                    this.Webhistory.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(webhistory_WebHistoryCountSizeEvent);
                    // The failure handler is attached during the scan too, and is removed in scan
                    // mode by CleanEventRegister.
                    this.Webhistory.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(this.CleanFailedInfoEvent);
                    if (!IsSkip)
                    {
                        try
                        {
                            HistoryDataList = Webhistory.ReadHistoryData();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes CleanJunkFilesData skip removal.
                            HistoryDataList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    // Detaches the progress, scan-time size/count and scan-time failure handlers;
                    // the message handler stays attached.
                    this.CleanEventRegister();
                }
            }
            this.NoticeScanComplete();
        }

        /// <summary>
        /// Scan-phase failure handler: adds one to CleanFailCount and keeps the details in
        /// CleanFailedList.
        /// </summary>
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }
        void Webhistory_CallMessageEvent(string messageTips)
        {
            this.NoticeTipMessage(messageTips);
        }
        void webhistory_ProgressEvent(double progressVal)
        {
            this.NoticeProgressMessage(progressVal);
        }
        /// <summary>
        /// Scan-time handler that accumulates the base totals. Reports (10, 1) and (30, 2) notify 3
        /// entries and 40 bytes, and FileTotalCount follows FileCount.
        /// </summary>
        void webhistory_WebHistoryCountSizeEvent(long fileSize, int fileCount)
        {
            base.FileSize += fileSize;
            base.FileCount += fileCount;
            this.FileTotalCount = this.FileCount;
            this.NoticeFileCountAndSize(base.FileCount, 0, base.FileSize);
            this.NoticeFileTotalCount();
        }
        /// <summary>
        /// Clean-time handler that forwards each report as is, leaving the totals alone.
        /// </summary>
        void cleanwebhistory_WebHistoryCountSizeEvent(long fileSize, int fileCount)
        {
            this.NoticeFileCountAndSize(fileCount, 0, fileSize);
        }
        /// <summary>
        /// The progress handler is removed in both phases. After a scan it removes
        /// CleanFailedInfoEvent, and after a clean it removes Webhistory_CleanFailedInfoEvent, each
        /// with its size/count handler.
        /// </summary>
        private void CleanEventRegister()
        {
            this.Webhistory.ProgressEvent -= new AbstractDataDB.ProgressHandler(webhistory_ProgressEvent);
            if (_isScanData)
            {
                this.Webhistory.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(webhistory_WebHistoryCountSizeEvent);
                this.Webhistory.CleanFailedInfoEvent -= new AbstractDataDB.CleanFailedInfoHandler(this.CleanFailedInfoEvent);
            }
            else
            {
                this.Webhistory.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(cleanwebhistory_WebHistoryCountSizeEvent);
                this.Webhistory.CleanFailedInfoEvent -= new AbstractDataDB.CleanFailedInfoHandler(Webhistory_CleanFailedInfoEvent);
            }

        }
        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
                CleanFailedList = new List<PhoneCleanView.Model.CleanFailInfo>();
            // Needs at least one history entry. In this file HistoryDataList is only assigned
            // after Webhistory is built.
            if (this.HistoryDataList != null && this.HistoryDataList.Count > 0)
            {
                // Set before attaching so CleanEventRegister removes the clean-time handlers
                // afterwards.
                _isScanData = false;
                this.Webhistory.ProgressEvent += new AbstractDataDB.ProgressHandler(webhistory_ProgressEvent);
                this.Webhistory.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(cleanwebhistory_WebHistoryCountSizeEvent);
                this.Webhistory.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(Webhistory_CleanFailedInfoEvent);
                try
                {
                    Webhistory.RemoveHistoryData(HistoryDataList);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // After logging, the history file path is handed to the base class's
                    // CopyBackFileToUpdateFolder.
                    this.CopyBackFileToUpdateFolder(this.WebHistoryPath);
                }
                this.CleanEventRegister();

            }
            this.NoticeCleanComplete();
        }

        /// <summary>
        /// Clean-phase failure handler doing the same work as CleanFailedInfoEvent. Being a
        /// separate method, it can be removed independently of the scan one.
        /// </summary>
        private void Webhistory_CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null counts as checked; only false clears the flags.
            bool checkResult = (!isChecked.HasValue || isChecked.Value);
            if (this.HistoryDataList != null)
            {
                // Every history entry gets the same flag, then every scanned file.
                foreach (HistoryDataModel history in this.HistoryDataList)
                {
                    history.IsChecked = checkResult;
                }
            }
            if (this.ScanFileList != null)
            {
                foreach (ScanFileInfo item in this.ScanFileList)
                {
                    item.IsCheck = checkResult;
                }
            }
        }
        /// <summary>
        /// History path from the last successful lookup, reused by the clean's error path.
        /// </summary>
        string WebHistoryPath = "";
    }
}
