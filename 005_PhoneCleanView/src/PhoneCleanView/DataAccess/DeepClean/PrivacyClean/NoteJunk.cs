/*
 * Scans the notes database for note records and deletes them, reporting progress, tips, counts,
 * sizes and failures through the base class's notice methods. ScanJunkFilesData builds a
 * NoteManage on the configured database file, attaches the scan handlers, fills NoteList with
 * QueryData and detaches the handlers. CleanJunkFilesData acts only when that scan left Note set
 * and NoteList non-empty. It attaches the clean handlers, deletes the whole list and detaches
 * them. _isScanData records the phase for CleanEventMethod, and IsChecked is cleared after both
 * scan and clean.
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
    public class NoteJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Database path kept from the scan; a failed clean passes it to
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
            // Set first, so the detach at the end of the scan removes the scan handler.
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                dbfilePath = config.GetNoteDataBaseFile();

                // With no path or no file, no NoteManage is built and NoteList keeps its earlier
                // value.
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
                            NoteList = Note.QueryData();
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                            LogMessager.Write(message, LogMessager.LogMessageType.Error);
                            // A failed query leaves NoteList null, so a later clean deletes
                            // nothing.
                            NoteList = null;
                        }
                    }
                    // Detaches the scan handlers so later events do not add to the scan totals.
                    CleanEventMethod();
                }
            }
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
        /// Scan-phase handler that accumulates totals. For example, events (512, 2) then (512, 2)
        /// leave FileSize at 1024 and FileCount and FileTotalCount at 4.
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
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // Nothing is deleted unless a scan found at least one note, but IsChecked is still
            // cleared and completion is still announced.
            if (Note != null && NoteList != null && NoteList.Count > 0)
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
                    Note.DeleteNoteDBContent(NoteList);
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

            IsChecked = false;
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
            // Null and true give true, and false gives false; only the scan file entries receive
            // the flag, not the notes in NoteList.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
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
