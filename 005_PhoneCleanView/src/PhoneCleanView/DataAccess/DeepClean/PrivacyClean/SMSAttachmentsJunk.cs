/*
 * Scans the SMS database at the configured SMS junk path for message attachments and deletes them,
 * reporting progress, tips, counts, sizes and failures through the base class's notice methods.
 * ScanJunkFilesData builds the database object through SMSHelperClass, attaches the scan handlers,
 * fills SmsAttachmentList and detaches the handlers. CleanJunkFilesData needs a scan that left
 * SmsDataBase set and the list non-empty. It attaches the clean handlers, deletes the whole list
 * and detaches them. _isScanData, set at the start of each phase, decides which size-and-count
 * handler CleanEventRegister removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    public class SMSAttachmentsJunk : AbstractDeviceJunk
    {
        private IPhone _iphone;
        /// <summary>
        /// True during a scan and false during a clean; CleanEventRegister reads it to choose the
        /// handler to detach.
        /// </summary>
        private bool _isScanData = true;
        /// <summary>
        /// Path read from the configuration at scan time; a failed clean passes it to
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string SMSDBPath = "";

        #region Scan Chat Junk Method

        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Reset to scan mode first, so the detach at the end removes the scan handler even
            // after an earlier clean.
            _isScanData = true;
            _iphone = iphone;
            // When IsSkip is set, nothing is queried, but IsChecked is still cleared and
            // completion is still announced.
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                SMSDBPath = config.smsJunkPath;
                // With no path or no file, no database object is built and SmsAttachmentList keeps
                // its earlier value.
                if (!string.IsNullOrEmpty(SMSDBPath) && File.Exists(SMSDBPath))
                {
                    string deviceBackup = _iphone.DeviceBaseInfo.DeviceUuid;
                    SmsDataBase = SMSHelperClass.CreateSMSDBClass(_iphone, deviceBackup, SMSDBPath);
                    // A null result skips the query and the detach, since no handlers were
                    // attached.
                    if (SmsDataBase != null)
                    {
                        CurrScanObj = SmsDataBase;
                        SmsDataBase.ProgressEvent += SmsDataBase_ProgressEvent;
                        SmsDataBase.DeepCleanSizeAndCountEvent += SmsDataBase_DeepCleanSizeAndCountEvent;
                        SmsDataBase.CallMessageEvent += SmsDataBase_SMSMessageEvent;
                        NoticeTipMessage("Start Scanning...");

                        // IsSkip is read again, so a skip set after the first check still stops
                        // the query.
                        if (!IsSkip)
                        {
                            try
                            {
                                if(SmsAttachmentList == null)
                                 SmsAttachmentList = new List<SMSAttachment>();

                                // The list is replaced by whatever the query returns.
                                SmsAttachmentList = SmsDataBase.QuerySMSAttachmentContent();
                            }
                            catch (Exception ex)
                            {
                                string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                                LogMessager.Write(message, LogMessager.LogMessageType.Error);
                                // A failed query leaves the list null, so a later clean deletes
                                // nothing.
                                SmsAttachmentList = null;
                            }
                        }
                        // Detaches the scan handlers so later events do not add to the scan
                        // totals.
                        CleanEventRegister();
                    }
                }
            }
            IsChecked = false;
            NoticeScanComplete();
        }

        /// <summary>
        /// Scan-phase handler that accumulates totals. For example, events (700, 1) then (300, 1)
        /// leave FileSize at 1000 and FileCount and FileTotalCount at 2.
        /// </summary>
        private void SmsDataBase_DeepCleanSizeAndCountEvent(long size, int count)
        {
            FileSize += size;
            FileCount += count;
            FileTotalCount = FileCount;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        private void SmsDataBase_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void SmsDataBase_SMSMessageEvent(string tipsMessage)
        {
            NoticeTipMessage(tipsMessage);
        }

        #endregion

        #region Clean Chat Junk Method

        private void CleanSmsDataBase_MessageSizeEvent(long MsgSize)
        {
            FileSize -= MsgSize;
            NoticeFileCountAndSize(0, 0, MsgSize);
        }

        private void CleanSmsDataBase_MessageCountEvent(int MsgCount)
        {
            FileCount -= MsgCount;
            FileTotalCount = FileCount;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(MsgCount, 0, 0);
        }

        /// <summary>
        /// Clean-phase handler that forwards each event's count and size as given and leaves the
        /// scan totals unchanged.
        /// </summary>
        private void CleanSmsDataBase_DeepCleanSizeAndCountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// The progress and message handlers are removed in both phases; only the size-and-count
        /// handler depends on _isScanData, so the flag must be set before this runs.
        /// </summary>
        private void CleanEventRegister()
        {
            SmsDataBase.ProgressEvent -= SmsDataBase_ProgressEvent;
            SmsDataBase.CallMessageEvent -= SmsDataBase_SMSMessageEvent;

            if (_isScanData == true)
            {
                SmsDataBase.DeepCleanSizeAndCountEvent -= SmsDataBase_DeepCleanSizeAndCountEvent;
            }
            else
            {
                SmsDataBase.DeepCleanSizeAndCountEvent -= CleanSmsDataBase_DeepCleanSizeAndCountEvent;
            }
        }

        public override void CleanJunkFilesData()
        {
            // Created on demand so the failure handler always has a list to add to.
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // Nothing is deleted unless a scan found at least one attachment, but clean completion
            // is announced either way.
            if (SmsDataBase != null && SmsAttachmentList != null && SmsAttachmentList.Count > 0)
            {
                // Switching to clean mode before attaching makes CleanEventRegister remove the
                // clean handler afterwards.
                _isScanData = false;
                SmsDataBase.ProgressEvent += SmsDataBase_ProgressEvent;
                SmsDataBase.DeepCleanSizeAndCountEvent += CleanSmsDataBase_DeepCleanSizeAndCountEvent;
                SmsDataBase.CallMessageEvent += SmsDataBase_SMSMessageEvent;
                SmsDataBase.CleanFailedInfoEvent += Webmail_CleanFailedInfoEvent;
                try
                {
                    // The full scanned list is passed, carrying the per-item IsChecked flags set
                    // by ChangeFilesCheckStatus.
                    SmsDataBase.DeleteAttachment(SmsAttachmentList);
                }
                catch(Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // On an exception the error is logged and the path goes to
                    // CopyBackFileToUpdateFolder; the handlers are detached in either case.
                    CopyBackFileToUpdateFolder(SMSDBPath);
                }
                CleanEventRegister();
            }
            NoticeCleanComplete();
        }

        /// <summary>
        /// Each reported failure raises CleanFailCount by one and is kept in CleanFailedList.
        /// </summary>
        private void Webmail_CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #endregion

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument counts as checked: null and true give true, and false gives false.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            // The same flag goes to every attachment and every scan file entry; a null list is
            // skipped.
            if (SmsAttachmentList != null)
            {
                foreach (SMSAttachment attachment in SmsAttachmentList)
                {
                    attachment.IsChecked = newChecked;
                }
            }
            if(ScanFileList != null)
            {
                foreach (ScanFileInfo fileInfo in ScanFileList)
                {
                    fileInfo.IsCheck = newChecked;
                }
            }
        }
    }
}
