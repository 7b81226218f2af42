/*
 * Drives the voicemail scan and clean for the deep-clean flow. Each scan builds a new
 * VoiceMailManage from the database path that ConfigureTool supplies. It hooks progress,
 * size/count and message handlers, stores the rows in VoiceMailList and unhooks the handlers.
 * Cleaning hooks clean-phase handlers, collects failures, and passes the list to
 * DeleteVoiceMailDBContent. That call deletes only models whose IsCheck is true, so
 * ChangeFilesCheckStatus decides what is removed. If the delete call itself throws, the database
 * file is copied back through CopyBackFileToUpdateFolder.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;
using System;
using System.Collections.Generic;
using System.IO;


namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    public class VoiceMailJunk : AbstractDeviceJunk
    {
        #region 变量
        string dbfilePath = "";
        private IPhone _iphone = null;
        /// <summary>
        /// Set to true when a scan starts and to false when a clean starts. CleanEventMethod relies
        /// on it to remove the size/count handler that is actually attached.
        /// </summary>
        private bool _isScanData = false;
        #endregion

        public VoiceMailJunk() : base()
        {
        }


        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            this._iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool configureTool = ConfigureTool.CreateInstence();
                dbfilePath = configureTool.GetVoiceMailDataBaseFile();
                if (!string.IsNullOrEmpty(dbfilePath) && File.Exists(dbfilePath))
                {
                    // A new manager is created on every scan, so handlers are never attached twice
                    // to the same instance.
                    VoiceMail = new VoiceMailManage(dbfilePath);
                    CurrScanObj = VoiceMail;
                    VoiceMail.ProgressEvent += new AbstractDataDB.ProgressHandler(VoiceMail_ProgressEvent);
                    VoiceMail.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(VoiceMail_CountEvent);
                    VoiceMail.CallMessageEvent += new AbstractDataDB.CallMessageHandler(VoiceMail_CallMessageEvent);
                    if (!IsSkip)
                    {
                        try
                        {
                            // A read exception leaves VoiceMailList null, which makes
                            // CleanJunkFilesData skip deletion.
                            VoiceMailList = VoiceMail.ReadVoiceMailDBContent(_iphone);
                        }
                        catch (Exception ex)
                        {
                            VoiceMailList = null;
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    
                    // Unhooking here stops clean-phase events from being added into the scan
                    // totals.
                    CleanEventMethod();
                }
            }
            // IsChecked is reset to false after every scan, including skipped scans and scans with
            // no database file.
            IsChecked = false;
            NoticeScanComplete();
        }

        private void VoiceMail_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void VoiceMail_CallMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        /// <summary>
        /// Running totals across rows. For example, files of 300 and 200 bytes give FileCount 2 and
        /// FileSize 500, and FileTotalCount follows FileCount.
        /// </summary>
        private void VoiceMail_CountEvent(long size, int count)
        {
            FileCount += count;
            FileSize += size;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// During cleaning, forwards each deleted item's own size and count rather than running
        /// totals.
        /// </summary>
        private void CleanVoiceMail_CountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        private void CleanEventMethod()
        {
            VoiceMail.ProgressEvent -= new AbstractDataDB.ProgressHandler(VoiceMail_ProgressEvent);
            VoiceMail.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(VoiceMail_CallMessageEvent);
            if (_isScanData)
            {
                VoiceMail.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(VoiceMail_CountEvent);
            }
            else
            {
                VoiceMail.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanVoiceMail_CountEvent);
            }
        }

        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // Cleaning requires a scanned, non-empty list. CleanFailedList is created before this
            // check so the failure handler always has a list.
            if (VoiceMail != null && VoiceMailList != null && VoiceMailList.Count > 0)
            {
                _isScanData = false;
                VoiceMail.ProgressEvent += new AbstractDataDB.ProgressHandler(VoiceMail_ProgressEvent);
                VoiceMail.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanVoiceMail_CountEvent);
                VoiceMail.CallMessageEvent += new AbstractDataDB.CallMessageHandler(VoiceMail_CallMessageEvent);
                VoiceMail.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(Webmail_CleanFailedInfoEvent);
                try
                {
                    VoiceMail.DeleteVoiceMailDBContent(VoiceMailList);
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    // Runs only for exceptions that escape DeleteVoiceMailDBContent. Per-item
                    // exceptions are caught inside that method and reported as failures instead.
                    CopyBackFileToUpdateFolder(dbfilePath);
                }
                CleanEventMethod();
            }
            NoticeCleanComplete();
        }

        /// <summary>
        /// Counts each reported failure and keeps its details for the caller.
        /// </summary>
        private void Webmail_CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #region Check List
        /// <summary>
        /// 修改Check状态
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null is treated as checked. The same value is applied to every voicemail model and
            // every ScanFileList item, so the selection is all or nothing.
            bool checkStatus = (isChecked == null || isChecked == true) ? true : false;
            if (VoiceMailList != null)
            {
                foreach (VoiceMailModel voiceMail in VoiceMailList)
                {
                    voiceMail.IsCheck = checkStatus;
                }
            }
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo appScanFile in ScanFileList)
                {
                    appScanFile.IsCheck = checkStatus;
                }
            }
        }
        #endregion
    }
}
