using System;
using System.IO;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean
{
    /// <summary>
    /// Scan-and-clean step for the apps the copied springboard settings list as running in the
    /// background; if removing them throws, the settings file is restored.
    /// </summary>
    public class RunningAppJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Kept after the scan so that a failed clean can copy this file back.
        /// </summary>
        string filePath = "";

        private IPhone _iphone;
        private bool _isScanData;

        /// <summary>
        /// NoticeScanComplete is always sent, even when the scan is skipped or the file is missing.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            _iphone = iphone;

            if (!IsSkip)
            {
                ConfigureTool tool = ConfigureTool.CreateInstence();
                filePath = tool.GetBackgroundRunningAppsFiles();
                // Without an existing file, nothing is subscribed and RunningAppList is left
                // unchanged.
                if (filePath != null && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    RunningApps = new RunningAppsManage(_iphone, filePath);
                    CurrScanObj = RunningApps;
                    RunningApps.ProgressEvent += new AbstractDataDB.ProgressHandler(runningApps_ProgressEvent);
                    RunningApps.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(runningApps_RunningAppCountEvent);
                    RunningApps.CallMessageEvent += new AbstractDataDB.CallMessageHandler(RunningApps_RunningAppMessageEvent);
                    NoticeTipMessage("Start Scanning...");
                    // IsSkip is read again. A skip set after subscribing stops the read, but the
                    // handlers are still detached.
                    if (!IsSkip)
                    {
                        try
                        {
                            RunningAppList = RunningApps.ReadBackgroundRunningApps();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes CleanJunkFilesData skip deletion and only report
                            // completion.
                            RunningAppList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    CleanEventMethod();
                }
            }
            NoticeScanComplete();
        }

        void RunningApps_RunningAppMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        void runningApps_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        /// <summary>
        /// During a scan, counts are added and the total follows the running count.
        /// </summary>
        void runningApps_RunningAppCountEvent(long size, int RunningAppCount)
        {
            FileCount += RunningAppCount;
            FileTotalCount = FileCount;
            // Only apps are counted here, so size is always sent as 0.
            NoticeFileCountAndSize(FileCount, 0, 0);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// During a clean, the removed count is subtracted, and the number just removed is
        /// reported.
        /// </summary>
        void cleanRunningApps_RunningAppCountEvent(long size, int RunningAppCount)
        {
            FileCount -= RunningAppCount;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(RunningAppCount, 0, 0);
            NoticeFileTotalCount();
        }

        private void CleanEventMethod()
        {
            RunningApps.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(RunningApps_RunningAppMessageEvent);
            RunningApps.ProgressEvent -= new AbstractDataDB.ProgressHandler(runningApps_ProgressEvent);
            if (_isScanData)
            {
                RunningApps.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(runningApps_RunningAppCountEvent);
            }
            else
            {
                RunningApps.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(cleanRunningApps_RunningAppCountEvent);
                RunningApps.CleanFailedInfoEvent -= new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
            }
        }

        /// <summary>
        /// Uses the manager and list from the last scan. An empty list is still passed to the
        /// delete call. Only a null list or manager skips it.
        /// </summary>
        public override void CleanJunkFilesData()
        {
            if (RunningApps != null && RunningAppList != null)
            {
                _isScanData = false;
                RunningApps.CallMessageEvent += new AbstractDataDB.CallMessageHandler(RunningApps_RunningAppMessageEvent);
                RunningApps.ProgressEvent += new AbstractDataDB.ProgressHandler(runningApps_ProgressEvent);
                RunningApps.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(cleanRunningApps_RunningAppCountEvent);
                RunningApps.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                try
                {
                    RunningApps.DeleteBackgroundRunningApss(RunningAppList);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // Copies back the settings file found by the last scan.
                    CopyBackFileToUpdateFolder(filePath);
                }
                CleanEventMethod();
            }
            NoticeCleanComplete();
        }

        private void CleanFailedInfoEvent(Model.CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        /// <summary>
        /// Check status changes are ignored for this step.
        /// </summary>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
        }
    }
}
