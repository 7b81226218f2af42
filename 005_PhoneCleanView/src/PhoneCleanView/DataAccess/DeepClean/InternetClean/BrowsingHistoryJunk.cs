/*
 * Scans and cleans browsing data kept in a suspend-state plist on the device. ScanJunkFilesData
 * finds the plist through ConfigureTool and wraps it in a SuspendStateManage. It forwards that
 * manager's message, progress and size/count events to the base notifications, reads the entries
 * into SuspendStateList, then detaches the handlers. CleanJunkFilesData reuses the same manager
 * and list, attaching a size/count handler that reports per-call values instead of running totals.
 * The _isScanData flag records which phase attached handlers, so CleanEvent removes the matching
 * one. A scan has to come first, since clean does nothing without the manager and a non-empty
 * list.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean
{
    public class BrowsingHistoryJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// True after a scan starts and false once a clean starts. CleanEvent reads it to pick
        /// which size/count handler to remove, so it must be set before handlers are attached.
        /// </summary>
        bool _isScanData = false;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Set first so the CleanEvent call at the end of this scan removes the scan-time
            // size/count handler.
            _isScanData = true;
            // A skipped item does no work, but NoticeScanComplete below still fires so listeners
            // see the scan end.
            if (!IsSkip)
            {
                ConfigureTool cTool = ConfigureTool.CreateInstence();
                suspendPath = cTool.GetSuspenStatePlistPath();
                // A missing or empty path leaves SuspendState and SuspendStateList as they were,
                // so a later clean finds nothing to do.
                if (!string.IsNullOrEmpty(suspendPath)
                    && System.IO.File.Exists(suspendPath))
                {
                    SuspendState = new SuspendStateManage(iphone, suspendPath);
                    this.CurrScanObj = this.SuspendState;

                    SuspendState.CallMessageEvent += new AbstractDataDB.CallMessageHandler(SuspendState_NoticeMessageEvent);
                    SuspendState.ProgressEvent += new AbstractDataDB.ProgressHandler(SuspendState_ProgressEvent);
                    SuspendState.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(SuspendState_SuspendPageCountSizeEvent);
                    this.NoticeTipMessage("Start Scanning...");
                    // IsSkip is read again just before the read. The handlers attached above are
                    // detached by CleanEvent whether or not the read runs.
                    if (!IsSkip)
                    {
                        try
                        {
                            SuspendStateList = SuspendState.ReadSuspendStatebplist();
                        }
                        catch (Exception ex)
                        {
                            // A failed read leaves the list null. CleanJunkFilesData then skips
                            // deletion, and ChangeFilesCheckStatus skips the page entries.
                            this.SuspendStateList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    // With _isScanData true, this detaches SuspendState_SuspendPageCountSizeEvent
                    // along with the message and progress handlers.
                    this.CleanEvent();
                }
                
            }
            this.NoticeScanComplete();
        }
        void SuspendState_NoticeMessageEvent(string messageTips)
        {
            this.NoticeTipMessage(messageTips);
        }
        void SuspendState_ProgressEvent(double Progress)
        {
            this.NoticeProgressMessage(Progress);
        }

        /// <summary>
        /// Scan-time handler that adds each report to the base totals. For example, events (100, 2)
        /// then (50, 1) notify 3 files and 150 bytes. FileTotalCount mirrors the running count.
        /// </summary>
        void SuspendState_SuspendPageCountSizeEvent(long fileSize, int fileCount)
        {
            base.FileCount += fileCount;
            base.FileSize += fileSize;
            this.FileTotalCount = this.FileCount;
            this.NoticeFileCountAndSize(base.FileCount, 0, base.FileSize);
            this.NoticeFileTotalCount();
        }
        /// <summary>
        /// Clean-time handler that passes each report straight through without touching FileCount
        /// or FileSize.
        /// </summary>
        void CleanSuspendState_SuspendPageCountSizeEvent(long fileSize, int fileCount)
        {
            this.NoticeFileCountAndSize(fileCount, 0, fileSize);
        }
        /// <summary>
        /// Handlers are removed by passing equal delegates. The message and progress handlers go in
        /// both phases, and _isScanData picks the size/count handler.
        /// </summary>
        private void CleanEvent()
        {
            this.SuspendState.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(SuspendState_NoticeMessageEvent);
            this.SuspendState.ProgressEvent -= new AbstractDataDB.ProgressHandler(SuspendState_ProgressEvent);
            if (_isScanData)
            {
                this.SuspendState.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(SuspendState_SuspendPageCountSizeEvent);
            }
            else
            {
                this.SuspendState.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanSuspendState_SuspendPageCountSizeEvent);
            }
        }
        public override void CleanJunkFilesData()
        {
            // Created on first use so CleanFailedInfoEvent always has a list to add to.
            if (CleanFailedList == null)
                CleanFailedList = new List<PhoneCleanView.Model.CleanFailInfo>();
            // Needs a scan that built the manager and read at least one state; otherwise only the
            // clean-complete notice fires.
            if (this.SuspendState != null && this.SuspendStateList != null && this.SuspendStateList.Count > 0)
            {
                // Switched to clean mode before attaching, so CleanEvent later removes the
                // clean-time size/count handler.
                _isScanData = false;
                this.SuspendState.CallMessageEvent += new AbstractDataDB.CallMessageHandler(SuspendState_NoticeMessageEvent);
                this.SuspendState.ProgressEvent += new AbstractDataDB.ProgressHandler(SuspendState_ProgressEvent);
                this.SuspendState.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanSuspendState_SuspendPageCountSizeEvent);
                this.SuspendState.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                try
                {
                    SuspendState.DeleteBrowsingData(SuspendStateList);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // After logging, the plist path is handed to the base class's
                    // CopyBackFileToUpdateFolder.
                    this.CopyBackFileToUpdateFolder(this.suspendPath);
                }
                this.CleanEvent();
            }
            this.NoticeCleanComplete();
        }
        /// <summary>
        /// Counts each failure the manager reports and keeps its details.
        /// </summary>
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null counts as checked: null and true give true, and false gives false.
            bool checkResult = !isChecked.HasValue || isChecked.Value;
            if (this.SuspendStateList != null)
            {
                // Every page entry of every suspend state gets the same flag, and then each
                // scanned file does too.
                foreach (SuspendStateModel state in this.SuspendStateList)
                {
                    foreach (PageEntriesList entries in state.PageEntriesList)
                    {
                        entries.IsChecked = checkResult;
                    }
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
        /// Plist path found by the last scan, also used by the clean's error path.
        /// </summary>
        string suspendPath = "";
    }
}
