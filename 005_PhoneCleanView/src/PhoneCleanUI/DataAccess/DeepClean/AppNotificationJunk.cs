/*
 * Scans and deletes push-store notification data on a device by driving a PushStoreManage built
 * from the file list that ConfigureTool supplies. ScanJunkFilesData reads the app push-store list
 * into AppPushStoreList and adds the reported counts and sizes to the running totals.
 * CleanJunkFilesData later deletes that list and subtracts what is reported. Each phase attaches
 * the manager's three events on entry, and CleanEventMethod detaches them at the end, with
 * _isScanData selecting which count handler to remove, so a scan must come before a clean. Both
 * methods always send their completion notice, even when skipped or empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.DeepClean.PushStore;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean
{
    public class AppNotificationJunk : AbstractDeviceJunk
    {
        private ImobiePodLib.IPod _ipod;
        /// <summary>
        /// True during a scan and false during a clean; CleanEventMethod reads it to detach the
        /// count handler for the current phase, so none stays attached between runs.
        /// </summary>
        private bool _isScanData;
        private List<String> filesList;
        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {
            _ipod = ipod;
            _isScanData = true;
            if (!IsSkip)
            {
                var configureTool = ConfigureTool.CreateInstence();
                filesList = configureTool.GetPushStoreFiles();
                if (filesList != null && filesList.Count > 0)
                {
                    PushStoreManage = new PushStoreManage(_ipod,filesList);
                    CurrScanObj = PushStoreManage;
                    PushStoreManage.PushStoreMessageEvent +=PushStoreManage_PushStoreMessageEvent;
                    PushStoreManage.ProgressEvent +=pushStoreManage_ProgressEvent;
                    PushStoreManage.PushStoreCountSizeEvent +=pushStoreManage_PushStoreCountSizeEvent;
                    NoticeTipMessage("Start Scanning...");
                    // IsSkip is read again after setup, so a skip set in the meantime bypasses the
                    // read, while the events are still detached below.
                    if (!IsSkip)
                    {
                        try
                        {
                            AppPushStoreList = PushStoreManage.ReadAppPushStore();
                        }
                        catch (Exception ex)
                        {
                            AppPushStoreList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",ex.StackTrace,ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    CleanEventMethod();
                }
            }
            NoticeScanComplete();
        }

        private void pushStoreManage_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void PushStoreManage_PushStoreMessageEvent(String messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        private void pushStoreManage_PushStoreCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount += fileCount;
            FileSize += fileSize;
            FileTotalCount = FileCount;
            // Reports the running totals; for example, events of (100 bytes, 1 file) and (50
            // bytes, 2 files) end up reporting 3 files and 150 bytes.
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }

        private void CleanPushStoreManage_PushStoreCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount -= fileCount;
            FileSize -= fileSize;
            FileTotalCount = FileCount;
            // Unlike the scan handler, this passes the event's own count and size rather than the
            // reduced totals.
            NoticeFileCountAndSize(fileCount, 0, fileSize);
            NoticeFileTotalCount();
        }

        private void CleanEventMethod()
        {
            PushStoreManage.PushStoreMessageEvent-=PushStoreManage_PushStoreMessageEvent;
            PushStoreManage.ProgressEvent-=pushStoreManage_ProgressEvent;
            if (_isScanData)
            {
                PushStoreManage.PushStoreCountSizeEvent-=pushStoreManage_PushStoreCountSizeEvent;
            }
            else
            {
                PushStoreManage.PushStoreCountSizeEvent-=CleanPushStoreManage_PushStoreCountSizeEvent;
            }
        }

        public override void CleanJunkFilesData()
        {
            if (!IsSkip && PushStoreManage != null && AppPushStoreList != null && AppPushStoreList.Count > 0)
            {
                // Set before subscribing so that CleanEventMethod detaches the clean count handler
                // rather than the scan one.
                _isScanData = false;
                PushStoreManage.PushStoreMessageEvent += PushStoreManage_PushStoreMessageEvent;
                PushStoreManage.ProgressEvent += pushStoreManage_ProgressEvent;
                PushStoreManage.PushStoreCountSizeEvent += CleanPushStoreManage_PushStoreCountSizeEvent;
                if (!IsSkip)
                {
                    try
                    {
                        PushStoreManage.DeletePushStoreFile(AppPushStoreList);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        // After a failed delete, each configured push-store file name is passed to
                        // CopyBackFileToUpdateFolder.
                        if (filesList != null && filesList.Count > 0)
                        {
                            foreach (string fileName in filesList)
                            {
                                CopyBackFileToUpdateFolder(fileName);
                            }
                        }
                    }
                }
                CleanEventMethod();
            }
            NoticeCleanComplete();
        }
    }
}
