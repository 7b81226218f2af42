using System;
using System.Collections.Generic;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean
{
    /// <summary>
    /// Scan-and-clean step for the app notifications kept in the copied notification stores (one
    /// .pushstore file per app); if deleting them throws, the store files are restored.
    /// </summary>
    public class IOSNotificationJunk : AbstractDeviceJunk
    {
        private IPhone _iphone;
        private bool _isScanData;
        private List<String> filesList;

        /// <summary>
        /// When skipped, or when there are no pushstore files, no manager is created,
        /// AppPushStoreList is left unchanged and only completion is reported.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            _isScanData = true;
            if (!IsSkip)
            {
                var configureTool = ConfigureTool.CreateInstence();
                Dictionary<string, string> pushStoreList = configureTool.GetPushStoreFiles();
                // Store file paths are kept so a failed clean can copy each one back.
                filesList = new List<string>(pushStoreList.Values);
                if (filesList.Count > 0)
                {
                    PushStoreManage = new IOSNotificationManage(_iphone, pushStoreList);
                    CurrScanObj = PushStoreManage;
                    PushStoreManage.CallMessageEvent += PushStoreManage_PushStoreMessageEvent;
                    PushStoreManage.ProgressEvent += pushStoreManage_ProgressEvent;
                    PushStoreManage.DeepCleanSizeAndCountEvent += pushStoreManage_PushStoreCountSizeEvent;
                    NoticeTipMessage("Start Scanning...");
                    // IsSkip is read again. A skip set after the handlers are attached stops the
                    // read, but the handlers are still detached.
                    if (!IsSkip)
                    {
                        try
                        {
                            AppPushStoreList = PushStoreManage.ReadAppPushStore();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes CleanJunkFilesData skip deletion and only report
                            // completion.
                            AppPushStoreList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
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

        /// <summary>
        /// During a scan, count and size add up, and the notice carries the running totals.
        /// </summary>
        private void pushStoreManage_PushStoreCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount += fileCount;
            FileSize += fileSize;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// During a clean, the batch is subtracted, and the notice carries only this batch.
        /// </summary>
        private void CleanPushStoreManage_PushStoreCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount -= fileCount;
            FileSize -= fileSize;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(fileCount, 0, fileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// _isScanData must still hold the value it had when the handlers were attached, or the
        /// wrong count handler is removed.
        /// </summary>
        private void CleanEventMethod()
        {
            PushStoreManage.CallMessageEvent -= PushStoreManage_PushStoreMessageEvent;
            PushStoreManage.ProgressEvent -= pushStoreManage_ProgressEvent;
            if (_isScanData)
            {
                PushStoreManage.DeepCleanSizeAndCountEvent -= pushStoreManage_PushStoreCountSizeEvent;
            }
            else
            {
                PushStoreManage.DeepCleanSizeAndCountEvent -= CleanPushStoreManage_PushStoreCountSizeEvent;
                PushStoreManage.CleanFailedInfoEvent -= CleanFailedInfoEvent;
            }
        }

        public override void CleanJunkFilesData()
        {
            if (!IsSkip && PushStoreManage != null && AppPushStoreList != null && AppPushStoreList.Count > 0)
            {
                // Set before subscribing so CleanEventMethod removes the clean handlers and the
                // failure handler.
                _isScanData = false;
                PushStoreManage.CallMessageEvent += PushStoreManage_PushStoreMessageEvent;
                PushStoreManage.ProgressEvent += pushStoreManage_ProgressEvent;
                PushStoreManage.DeepCleanSizeAndCountEvent += CleanPushStoreManage_PushStoreCountSizeEvent;
                PushStoreManage.CleanFailedInfoEvent += CleanFailedInfoEvent;
                if (!IsSkip)
                {
                    try
                    {
                        PushStoreManage.DeletePushStoreFile(AppPushStoreList);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        // After a failure, every store file is copied back, not only the one being
                        // deleted.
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

        /// <summary>
        /// Each failed item is counted and kept for the failure report.
        /// </summary>
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null is treated as true.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            if (AppPushStoreList != null)
            {
                foreach (AppPushStoreModel store in AppPushStoreList)
                {
                    store.IsChecked = newChecked;
                }
            }
        }
    }
}
