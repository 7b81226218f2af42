/*
 * Scans for background-running apps on a device and later deletes the ones found, reporting
 * progress, messages and counts through the base class's notice methods. A scan looks up a file
 * path from the configuration, builds a RunningAppsManage over the device and that file, wires its
 * three events, reads the app list and unwires the events. Cleaning reuses the manager, list and
 * file path kept by the scan, so ScanJunkFilesData must run first. The _isScanData flag records
 * which count handler is attached, so CleanEventMethod removes the right one.
 */
using System;
using CalrivioPodLib;
using PhoneCleanUI.DataAccess.DeepClean.RunningApps;
using PhoneCleanUI.Utilities;
using System.IO;
using ToolsHelper;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean
{
    public class RunningAppJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Set by the last scan; CleanJunkFilesData passes it on for recovery when deletion fails.
        /// </summary>
        string filePath = "";

        private IPod _ipod;
        /// <summary>
        /// True while scanning and false while cleaning; CleanEventMethod reads it to choose which
        /// count handler to detach.
        /// </summary>
        private bool _isScanData;
        
        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {
            _isScanData = true;
            _ipod = ipod;

            if (!IsSkip)
            {
                ConfigureTool tool = ConfigureTool.CreateInstence();
                filePath = tool.GetBackgroundRunningAppsFiles();
                // With no existing file, no manager is built and no events are wired; the scan
                // only reports completion.
                if (filePath != null && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    RunningApps = new RunningAppsManage(_ipod, filePath);
                    CurrScanObj = RunningApps;
                    RunningApps.ProgressEvent += new RunningAppsManage.ProgressHandler(runningApps_ProgressEvent);
                    RunningApps.RunningAppCountEvent += new RunningAppsManage.RunningAppCountHandler(runningApps_RunningAppCountEvent);
                    RunningApps.RunningAppMessageEvent += new RunningAppsManage.RunningAppMessageHandler(RunningApps_RunningAppMessageEvent);
                    NoticeTipMessage("Start Scanning...");
                    // Skip is checked again after the handlers are attached; if it is set by now,
                    // reading is skipped but the handlers are still removed below.
                    if (!IsSkip)
                    {
                        try
                        {
                            RunningAppList = RunningApps.ReadBackgroundRunningApps();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes a later CleanJunkFilesData skip deletion and only
                            // report completion.
                            RunningAppList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    CleanEventMethod();
                }
            }
            // Reached on every path, including skip and a missing file, so listeners always get a
            // completion notice.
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

        void runningApps_RunningAppCountEvent(int RunningAppCount)
        {
            // Adds to the running total: FileCount 0 and a count of 3 give FileCount 3 and
            // FileTotalCount 3.
            FileCount += RunningAppCount;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, 0);
            NoticeFileTotalCount();
        }

        void cleanRunningApps_RunningAppCountEvent(int RunningAppCount)
        {
            // Subtracts deleted apps: FileCount 5 and a count of 2 leave FileCount and
            // FileTotalCount at 3, while the notice carries 2.
            FileCount -= RunningAppCount;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(RunningAppCount, 0, 0);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// A new delegate over the same target and method equals the one added, so -= removes it;
        /// _isScanData must still hold the value it had when the handlers were attached.
        /// </summary>
        private void CleanEventMethod()
        {
            RunningApps.RunningAppMessageEvent -= new RunningAppsManage.RunningAppMessageHandler(RunningApps_RunningAppMessageEvent);
            RunningApps.ProgressEvent -= new RunningAppsManage.ProgressHandler(runningApps_ProgressEvent);
            if (_isScanData)
            {
                RunningApps.RunningAppCountEvent -= new RunningAppsManage.RunningAppCountHandler(runningApps_RunningAppCountEvent);
            }
            else
            {
                RunningApps.RunningAppCountEvent -= new RunningAppsManage.RunningAppCountHandler(cleanRunningApps_RunningAppCountEvent);
            }
        }

        public override void CleanJunkFilesData()
        {
            if (RunningApps != null && RunningAppList != null)
            {
                _isScanData = false;
                RunningApps.RunningAppMessageEvent += new RunningAppsManage.RunningAppMessageHandler(RunningApps_RunningAppMessageEvent);
                RunningApps.ProgressEvent += new RunningAppsManage.ProgressHandler(runningApps_ProgressEvent);
                RunningApps.RunningAppCountEvent += new RunningAppsManage.RunningAppCountHandler(cleanRunningApps_RunningAppCountEvent);
                try
                {
                    RunningApps.DeleteBackgroundRunningApss(RunningAppList);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    // The config file path found during the scan is passed on after a failed
                    // delete.
                    CopyBackFileToUpdateFolder(filePath);
                }
                CleanEventMethod();
            }
            // Sent even when there was no manager or list and nothing was deleted.
            NoticeCleanComplete();
        }
    }
}
