/*
 * Scans the device's SMS database for chats and deletes them, reporting progress, tip messages,
 * counts, sizes and failures through the base class's notice methods. ScanJunkFilesData reads the
 * database path from the ConfigureTool instance and builds the database object through
 * SMSHelperClass. It then attaches the scan handlers, queries the chat list and detaches the
 * handlers again. CleanJunkFilesData needs an earlier scan that left SmsDataBase set and
 * SmsChatList non-empty. It attaches the clean handlers, deletes that list and detaches them. The
 * _isScanData flag, set at the start of each phase, tells CleanEventRegister which size-and-count
 * handler to remove.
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
    public class DeviceSMSJunk : AbstractDeviceJunk
    {
        private IPhone _iphone;
        /// <summary>
        /// True during a scan and false during a clean; CleanEventRegister reads it to choose which
        /// size-and-count handler to detach.
        /// </summary>
        private bool _isScanData = true;
        /// <summary>
        /// Path read from the configuration at scan time; a failed clean later passes it to
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string SMSDBPath = "";

        #region Scan Chat Junk Method

        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Reset to scan mode first, so the detach at the end removes the scan handler even if
            // an earlier clean left the flag false.
            _isScanData = true;
            _iphone = iphone;
            // When IsSkip is set, nothing is queried, but IsChecked is still cleared and scan
            // completion is still announced.
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                SMSDBPath = config.GetSMSDBPath();
                // With no configured path or no file there, no database object is built and
                // SmsChatList keeps whatever it held before.
                if (!string.IsNullOrEmpty(SMSDBPath) && File.Exists(SMSDBPath))
                {
                    string deviceBackup = _iphone.DeviceBaseInfo.DeviceUuid;
                    SmsDataBase = SMSHelperClass.CreateSMSDBClass(_iphone, deviceBackup, SMSDBPath);
                    // A null result skips the query and the detach, since no handlers were
                    // attached.
                    if (SmsDataBase != null)
                    {
                        // Also stored on the ConfigureTool instance, so code holding that instance
                        // can reach the same database object.
                        config.SmsDataBaseObject = SmsDataBase;
                        CurrScanObj = SmsDataBase;
                        SmsDataBase.ProgressEvent += SmsDataBase_ProgressEvent;
                        SmsDataBase.DeepCleanSizeAndCountEvent += SmsDataBase_DeepCleanSizeAndCountEvent;
                        // The query options are copied onto the database object before the query
                        // runs, so they apply to it.
                        SmsDataBase.IsQueryAtta = isQueryAtta;
                        SmsDataBase.IsQuerydelete = IsQueryDelete;
                        SmsDataBase.CallMessageEvent += SmsDataBase_SMSMessageEvent;
                        NoticeTipMessage("Start Scanning...");

                        // IsSkip is read a second time, so a skip set after the first check still
                        // stops the query.
                        if (!IsSkip)
                        {
                            try
                            {
                                SmsChatList = SmsDataBase.QuerySMSTableContent();
                            }
                            catch (Exception ex)
                            {
                                string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                                LogMessager.Write(message, LogMessager.LogMessageType.Error);
                                // A failed query leaves SmsChatList null, which makes a later
                                // CleanJunkFilesData skip the delete.
                                SmsChatList = null;
                            }
                        }
                        // Detaches the scan handlers so later events from this database object no
                        // longer add to the scan totals.
                        CleanEventRegister();
                    }
                }
            }
            IsChecked = false;
            NoticeScanComplete();
        }

        /// <summary>
        /// Scan-phase handler that adds each batch to the running totals and republishes them. For
        /// example, events (1000, 3) then (500, 2) leave FileSize at 1500 and FileCount and
        /// FileTotalCount at 5.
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

        private void ScanSmsDataBase_MessagSizeEvent(long MsgSize)
        {
            FileSize += MsgSize;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        private void SmsDataBase_SMSMessageEvent(string tipsMessage)
        {
            NoticeTipMessage(tipsMessage);
        }

        #endregion

        #region Clean Chat Junk Method

        /// <summary>
        /// Clean-phase handler that forwards each event's own count and size without changing
        /// FileCount or FileSize; FileTotalCount is set back to the scan's FileCount.
        /// </summary>
        private void CleanSmsDataBase_DeepCleanSizeAndCountEvent(long size, int count)
        {
            FileTotalCount = FileCount;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// The progress and message handlers are removed in both phases; only the size-and-count
        /// handler depends on _isScanData, so the flag must be right before this runs.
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
            // Without a scanned database object and at least one chat, nothing is deleted, but
            // clean completion is still announced.
            if (SmsDataBase != null && SmsChatList != null && SmsChatList.Count > 0)
            {
                // Switching to clean mode before attaching makes CleanEventRegister remove the
                // clean handler instead of the scan one.
                _isScanData = false;
                SmsDataBase.ProgressEvent += SmsDataBase_ProgressEvent;
                SmsDataBase.DeepCleanSizeAndCountEvent += CleanSmsDataBase_DeepCleanSizeAndCountEvent;
                SmsDataBase.CallMessageEvent += SmsDataBase_SMSMessageEvent;
                SmsDataBase.CleanFailedInfoEvent += Webmail_CleanFailedInfoEvent;
                try
                {
                    SmsDataBase.DeleteSelectChatSet(SmsChatList);
                }
                catch(Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // On an exception the error is logged and the database path goes to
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
            // The same flag goes to every scanned chat and every scan file entry; a null list is
            // skipped.
            if (SmsChatList != null)
            {
                foreach (SMSChatModel chat in SmsChatList)
                {
                    chat.IsChecked = newChecked;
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
