using System;
using System.Collections.Generic;
using System.IO;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    /// <summary>
    /// Scan-and-clean step for the deleted calls left in the copied call history database; cleaning
    /// compacts the file (IsCleanDeleteData) so their bytes are gone; if that throws, the file is restored.
    /// </summary>
    public class CallHistorysDeleteJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Kept from the scan so that a failed clean restores this same file through
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string dbfilePath = "";

        private IPhone _iphone;
        /// <summary>
        /// Set to true when a scan starts and to false before a clean subscribes. CleanEventMethod
        /// reads it to decide which handlers to unhook, so it must still hold the value it had when
        /// they were added.
        /// </summary>
        private bool _isScanData;

        #region Scan Deleted Call History Method

        /// <summary>
        /// Opens the copied call history database and loads the deleted calls still present in it.
        /// NoticeScanComplete is sent on every path, including skip and a missing file.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                dbfilePath = config.GetCallHistoryDataBaseFile();

                if (!string.IsNullOrEmpty(dbfilePath) && File.Exists(dbfilePath))
                {
                    CallHistory = new CallHistoryManage(dbfilePath, iphone.ProductVersion);
                    CurrScanObj = CallHistory;

                    CallHistory.IsQueryAtta = isQueryAtta;
                    CallHistory.IsQuerydelete = IsQueryDelete;

                    CallHistory.ProgressEvent += new AbstractDataDB.ProgressHandler(CallHistory_ProgressEvent);
                    CallHistory.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CallHistory_CountEvent);
                    CallHistory.CallMessageEvent += new AbstractDataDB.CallMessageHandler(CallHistory_CallMessageEvent);
                    NoticeTipMessage("Scanning...");
                    // Checked again after setup, so a skip raised while the manager was being
                    // built stops the query before it runs.
                    if (!IsSkip)
                    {
                        try
                        {
                            SafeDeleteCallContactList = CallHistory.QuerySafeDeleteData();
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                            LogMessager.Write(message, LogMessager.LogMessageType.Error);
                            // A null list makes CleanJunkFilesData skip deletion for this scan.
                            SafeDeleteCallContactList = null;
                        }
                    }
                    // Reached whether the query succeeded or threw. Unhooking here keeps a
                    // repeated scan from adding a second handler and counting every event twice.
                    CleanEventMethod();
                }
            }
            NoticeScanComplete();
        }

        private void CallHistory_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void CallHistory_CallMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        /// <summary>
        /// Scan counts add up over events. For example, (2048, 1) then (1024, 4) gives FileCount 5
        /// and FileSize 3072. The total count follows FileCount.
        /// </summary>
        private void CallHistory_CountEvent(long size, int count)
        {
            FileCount = FileCount + count;
            FileSize = FileSize + size;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// During a clean, each event's values are passed on as they come, not added up.
        /// </summary>
        private void CleanCallHistory_CountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// CleanFailedInfoEvent is only subscribed during a clean, so it is only removed on that
        /// branch.
        /// </summary>
        private void CleanEventMethod()
        {
            CallHistory.ProgressEvent -= CallHistory_ProgressEvent;
            CallHistory.CallMessageEvent -= CallHistory_CallMessageEvent;

            if (_isScanData == true)
            {
                CallHistory.DeepCleanSizeAndCountEvent -= CallHistory_CountEvent;
            }
            else
            {
                CallHistory.DeepCleanSizeAndCountEvent -= CleanCallHistory_CountEvent;
                CallHistory.CleanFailedInfoEvent -= CleanFailedInfoEvent;
            }
        }

        #endregion

        #region Clean Deleted Call History Method

        /// <summary>
        /// Runs only after a scan that found at least one deleted call. Otherwise only
        /// NoticeCleanComplete is sent.
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Created once and not cleared here, so failures from earlier cleans stay in the list.
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            if (CallHistory != null && SafeDeleteCallContactList != null && SafeDeleteCallContactList.Count > 0)
            {
                // Must flip before the handlers are added, so that CleanEventMethod removes the
                // clean handlers rather than the scan ones.
                _isScanData = false;
                CallHistory.ProgressEvent += new AbstractDataDB.ProgressHandler(CallHistory_ProgressEvent);
                CallHistory.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanCallHistory_CountEvent);
                CallHistory.CallMessageEvent += new AbstractDataDB.CallMessageHandler(CallHistory_CallMessageEvent);
                CallHistory.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                try
                {
                    // IsCleanDeleteData comes from the last ChangeFilesCheckStatus call.
                    CallHistory.DeleteSateDeleteDBContent(SafeDeleteCallContactList, IsCleanDeleteData);
                }
                catch (Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // Deletion threw, so the database file is copied back and the device is not
                    // given a half-edited file.
                    CopyBackFileToUpdateFolder(dbfilePath);
                }
                CleanEventMethod();
            }

            NoticeCleanComplete();
        }

        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #endregion

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // null counts as checked: null gives true, true gives true, false gives false.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            // The check state also decides whether the clean compacts the file.
            IsCleanDeleteData = newChecked;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo fileInfo in ScanFileList)
                {
                    fileInfo.IsCheck = newChecked;
                }
            }
        }
    }
}
