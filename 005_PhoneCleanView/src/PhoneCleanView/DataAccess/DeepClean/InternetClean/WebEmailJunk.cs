/*
 * Scans and cleans web mail data held in a database on the device. The scan finds the database
 * path, wraps it in WebEmailHistory, and forwards message, size/count and progress events. It then
 * keeps the MailModel list that GetWebEmailDataBase returns. The clean passes that list to
 * DeleteMailDataList with handlers that report per-call sizes and record failures. Check status
 * sets one flag on every mail message and scan file. _isScan tells CleanEventRegister which
 * phase's handlers to remove, and a scan must come first.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean
{
    public class WebEmailJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device from the latest scan, given to WebEmailHistory.
        /// </summary>
        IPhone _iphone = null;
        /// <summary>
        /// True during and after a scan, false once a clean starts; set before handlers are
        /// attached so CleanEventRegister removes the right ones.
        /// </summary>
        bool _isScan = false;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            _isScan = true;
            if (!IsSkip)
            {
                ConfigureTool cTool = ConfigureTool.CreateInstence();
                // The path lives only in this local, so the clean keeps no file path; a failed
                // delete there is only logged.
                string _path = cTool.GetWebMailDataBasePath();
                // An empty path or a missing file leads to the info log below, leaving Webmail and
                // MailModelList as they were.
                if (!string.IsNullOrEmpty(_path)
                    && System.IO.File.Exists(_path))
                {
                    Webmail = new WebEmailHistory(_iphone, _path);
                    this.CurrScanObj = this.Webmail;

                    Webmail.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Webmail_NoticeMessageEvent);
                    Webmail.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(Webmail_NoticeMailDataEvent);
                    Webmail.ProgressEvent += new AbstractDataDB.ProgressHandler(Webmail_NoticeProgressEvent);
                    // The tip is sent after the handlers are attached and before the read.
                    this.NoticeTipMessage("Start Scanning...");
                    if (!IsSkip)
                    {
                        try
                        {
                            this.MailModelList = Webmail.GetWebEmailDataBase();
                        }
                        catch (Exception ex)
                        {
                            // A null list makes the clean do nothing and makes
                            // ChangeFilesCheckStatus skip the mail messages.
                            this.MailModelList = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    // In scan mode this removes the message, progress and scan-time size/count
                    // handlers.
                    this.CleanEventRegister();
                }
                else
                {
                    LogMessager.WriteInfo("Get WebEmail DataBase Not Exist!");
                }
            }
            this.NoticeScanComplete();
        }

        void Webmail_NoticeMessageEvent(string messageTips)
        {
            this.NoticeTipMessage(messageTips);
        }
        void Webmail_NoticeProgressEvent(double progressVal)
        {
            this.NoticeProgressMessage(progressVal);
        }
        /// <summary>
        /// Scan-time handler that adds each report to the base totals. For example, (2048, 3) then
        /// (1024, 1) notify 4 items and 3072 bytes.
        /// </summary>
        void Webmail_NoticeMailDataEvent(long size, int count)
        {
            FileSize += size;
            FileCount += count;
            this.FileTotalCount = this.FileCount;
            this.NoticeFileCountAndSize(FileCount, 0, FileSize);
            this.NoticeFileTotalCount();
        }
        /// <summary>
        /// Clean-time handler that forwards each call's values without changing FileCount or
        /// FileSize.
        /// </summary>
        void Webmail_CleanNoticeMailDataEvent(long size, int count)
        {
            this.NoticeFileCountAndSize(count, 0, size);
        }
        /// <summary>
        /// Message and progress handlers are removed in both phases. The failure handler is only
        /// attached by a clean, so it is removed only in that branch.
        /// </summary>
        private void CleanEventRegister()
        {
            Webmail.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(Webmail_NoticeMessageEvent);
            Webmail.ProgressEvent -= new AbstractDataDB.ProgressHandler(Webmail_NoticeProgressEvent);
            if (_isScan)
            {
                Webmail.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(Webmail_NoticeMailDataEvent);
            }
            else
            {
                Webmail.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(Webmail_CleanNoticeMailDataEvent);
                Webmail.CleanFailedInfoEvent -= new AbstractDataDB.CleanFailedInfoHandler(Webmail_CleanFailedInfoEvent);
            }
        }
        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
                CleanFailedList = new List<PhoneCleanView.Model.CleanFailInfo>();
            // Needs a scan that built the manager and found at least one mail entry; otherwise
            // only the clean-complete notice fires.
            if (this.Webmail != null
                    && this.MailModelList != null && MailModelList.Count > 0)
            {
                // Switched to clean mode before attaching, so CleanEventRegister removes the
                // clean-time handlers.
                _isScan = false;
                Webmail.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Webmail_NoticeMessageEvent);
                Webmail.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(Webmail_CleanNoticeMailDataEvent);
                Webmail.ProgressEvent += new AbstractDataDB.ProgressHandler(Webmail_NoticeProgressEvent);
                Webmail.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(Webmail_CleanFailedInfoEvent);
                try
                {
                    Webmail.DeleteMailDataList(this.MailModelList);
                }
                catch (Exception ex)
                {
                    // Unlike the other items, no file is copied back after a failed delete; the
                    // error is logged and completion still fires.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                this.CleanEventRegister();
            }
            this.NoticeCleanComplete();
        }

        /// <summary>
        /// Counts each reported failure and keeps its details in CleanFailedList, created at the
        /// start of the clean.
        /// </summary>
        private void Webmail_CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null counts as checked: null and true give true, and false gives false.
            bool checkResult = !isChecked.HasValue || isChecked.Value;
            if (this.MailModelList != null)
            {
                foreach (MailModel mail in this.MailModelList)
                {
                    // Mails whose message list is null are skipped; every message in the other
                    // mails gets the flag.
                    if (mail.MailMsgList != null)
                    {
                        foreach (MailMessage message in mail.MailMsgList)
                        {
                            message.IsChecked = checkResult;
                        }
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
    }
}
