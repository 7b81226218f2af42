/*
 * Scans the notes database at the configured note path for records that can be safely deleted, and
 * removes them. ScanJunkFilesData builds a NoteManage on that file, attaches the scan handlers,
 * runs QuerySafeDeleteData and detaches the handlers. CleanJunkFilesData needs a scan that left
 * Note set and SafeDeleteNoteList non-empty. It attaches the clean handlers, including the failure
 * handler, and passes the list together with IsCleanDeleteData to the delete.
 * ChangeFilesCheckStatus is what sets IsCleanDeleteData. _isScanData tells CleanEventMethod which
 * phase's handlers to detach.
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
    public class NoteDeleteJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Database path kept from the scan; a failed clean passes it to
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string dbfilePath = "";

        private IPhone _iphone;
        /// <summary>
        /// True while scanning and false while cleaning; it decides which handlers CleanEventMethod
        /// removes.
        /// </summary>
        private bool _isScanData;

        #region Scan Cache Junk Method

        public override void ScanJunkFilesData(IPhone iphone)
        {
            // Set first, so the detach at the end of the scan removes the scan count handler.
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                dbfilePath = config.noteJunkPath;

                // With no path or no file, no NoteManage is built and SafeDeleteNoteList keeps its
                // earlier value.
                if (!string.IsNullOrEmpty(dbfilePath) && File.Exists(dbfilePath))
                {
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
                            SafeDeleteNoteList = Note.QuerySafeDeleteData();
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                            LogMessager.Write(message, LogMessager.LogMessageType.Error);
                            // A failed query leaves the list null, so a later clean deletes
                            // nothing.
                            SafeDeleteNoteList = null;
                        }
                    }
                    CleanEventMethod();
                }
            }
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
        /// Scan-phase handler that accumulates totals. For example, events (100, 1) then (300, 4)
        /// leave FileSize at 400 and FileCount and FileTotalCount at 5.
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
        /// The progress and message handlers are removed in both phases; in the clean phase the
        /// failure handler is removed along with the clean count handler.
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
                Note.CleanFailedInfoEvent -= CleanFailedInfoEvent;
            }
        }

        #endregion

        #region Clean Cache Junk Method

        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // Nothing is deleted unless a scan found at least one record, but clean completion is
            // announced either way.
            if (Note != null && SafeDeleteNoteList != null && SafeDeleteNoteList.Count > 0)
            {
                // Switching to clean mode before attaching makes CleanEventMethod remove the clean
                // handlers afterwards.
                _isScanData = false;
                Note.ProgressEvent += new AbstractDataDB.ProgressHandler(Note_ProgressEvent);
                Note.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanNote_NoteCountEvent);
                Note.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Note_CallMessageEvent);
                Note.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                try
                {
                    // IsCleanDeleteData, last set by ChangeFilesCheckStatus, is passed along with
                    // the list.
                    Note.DeleteSafeDeleteNoteDBContent(SafeDeleteNoteList, IsCleanDeleteData);
                }
                catch(Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // On an exception the error is logged and the path goes to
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
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #endregion

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null and true both give true, and false gives false. Here the flag sets
            // IsCleanDeleteData for the whole list rather than marking single records.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            IsCleanDeleteData = newChecked;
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
