/*
 * Scans the notes database for note attachments and deletes them, reporting progress, tips,
 * counts, sizes and failures through the base class's notice methods. ScanJunkFilesData clears the
 * attachment list and reads the database path from the ConfigureTool instance. It then builds a
 * NoteManage on that file, attaches the scan handlers, queries the attachments and detaches the
 * handlers. CleanJunkFilesData acts only when that scan left Note set and the list non-empty. It
 * attaches the clean handlers, deletes the list and detaches them. _isScanData records the phase
 * so CleanEventMethod removes the matching count handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    public class NoteAttachmentsJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Database file path kept from the scan; a failed clean passes it to
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string dbfilePath = "";

        private IPhone _iphone;
        /// <summary>
        /// True while scanning and false while cleaning; CleanEventMethod reads it to pick the
        /// count handler to detach.
        /// </summary>
        private bool _isScanData;

        #region Scan Cache Junk Method

        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Set before anything else, so the detach at the end of the scan removes the scan
            // handler.
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                dbfilePath = config.GetNoteDataBaseFile();
                // Cleared before the path check, so attachments from an earlier scan never carry
                // into this one.
                NoteAttachmentList = null;

                // With no path or no file, no NoteManage is built and NoteAttachmentList stays
                // null.
                if (!string.IsNullOrEmpty(dbfilePath) && File.Exists(dbfilePath))
                {
                    // A new NoteManage is built on every scan that finds the file, and the query
                    // options below are copied onto it before the query.
                    Note = new NoteManage(iphone, dbfilePath);
                    CurrScanObj = Note;

                    Note.IsQueryAtta = isQueryAtta;
                    Note.IsQuerydelete = IsQueryDelete;

                    Note.ProgressEvent += new AbstractDataDB.ProgressHandler(Note_ProgressEvent);
                    Note.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(Note_CountEvent);
                    Note.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Note_CallMessageEvent);
                    NoticeTipMessage("Scanning...");
                    // IsSkip is read again, so a skip set after the first check still stops the
                    // query.
                    if (!IsSkip)
                    {
                        try
                        {
                            // An unparsable version string throws here and lands in the catch,
                            // leaving the list null. For example, "12.4" gives Major 12 and the
                            // query runs, while "8.4.1" gives 8 and it does not.
                            System.Version vser = new Version(iphone.DeviceBaseInfo.ProductVersion);
                            // Attachments are queried only on major version 9 or later; on older
                            // versions the list stays null.
                            if (vser.Major >= 9)
                            {
                                NoteAttachmentList = Note.QueryNoteAttachmentContent();
                            }
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                            LogMessager.Write(message, LogMessager.LogMessageType.Error);
                            NoteAttachmentList = null;
                        }
                    }
                    // Detaches the scan handlers so later events do not add to the scan totals.
                    CleanEventMethod();
                }
            }
            // Cleared after every scan, whether or not anything was found or skipped.
            IsChecked = false;
            NoticeScanComplete();
        }

        private void Note_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void Note_CallMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        /// <summary>
        /// Scan-phase handler that accumulates the totals. For example, events (2048, 1) then
        /// (4096, 2) leave FileSize at 6144 and FileCount and FileTotalCount at 3.
        /// </summary>
        private void Note_CountEvent(long size, int count)
        {
            FileCount = FileCount + count;
            FileSize = FileSize + size;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// Clean-phase handler that forwards each event's count and size as given and leaves the
        /// scan totals unchanged.
        /// </summary>
        private void CleanNote_NoteCountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// The progress and message handlers are removed in both phases; only the count handler
        /// depends on _isScanData.
        /// </summary>
        private void CleanEventMethod()
        {
            Note.ProgressEvent -= Note_ProgressEvent;
            Note.CallMessageEvent -= Note_CallMessageEvent;

            if (_isScanData == true)
            {
                Note.DeepCleanSizeAndCountEvent -= Note_CountEvent;
            }
            else
            {
                Note.DeepCleanSizeAndCountEvent -= CleanNote_NoteCountEvent;
            }
        }

        #endregion

        #region Clean Cache Junk Method

        public override void CleanJunkFilesData()
        {
            // Created on demand so the failure handler always has a list to add to.
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // Nothing is deleted unless a scan found at least one attachment, but clean completion
            // is announced either way.
            if (Note != null && NoteAttachmentList != null && NoteAttachmentList.Count > 0)
            {
                // Switching to clean mode before attaching makes CleanEventMethod remove the clean
                // handler afterwards.
                _isScanData = false;
                Note.ProgressEvent += new AbstractDataDB.ProgressHandler(Note_ProgressEvent);
                Note.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanNote_NoteCountEvent);
                Note.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Note_CallMessageEvent);
                Note.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(Webmail_CleanFailedInfoEvent);
                try
                {
                    Note.DeleteAttachment(NoteAttachmentList);
                }
                catch(Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // On an exception the error is logged and the database path goes to
                    // CopyBackFileToUpdateFolder; the handlers are detached in either case.
                    CopyBackFileToUpdateFolder(dbfilePath);
                }
                CleanEventMethod();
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
            if (NoteAttachmentList != null)
            {
                foreach (NoteAttachment attachment in NoteAttachmentList)
                {
                    attachment.IsCheck = newChecked;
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
