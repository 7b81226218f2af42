using System;
using System.Collections.Generic;
using System.IO;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    /// <summary>
    /// Scan-and-clean step for the deleted contacts left in the copied address book; cleaning
    /// compacts the file (IsCleanDeleteData) so their bytes are gone; if that throws, the file is restored.
    /// </summary>
    public class ContactJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Kept from the scan so that a failed clean restores this same file through
        /// CopyBackFileToUpdateFolder.
        /// </summary>
        private string dbfilePath = "";

        private IPhone _iphone;
        /// <summary>
        /// Set to true when a scan starts and to false before a clean subscribes. CleanEventMethod
        /// reads it to decide which handlers to unhook, so it must still hold the value it had when
        /// they were added.
        /// </summary>
        private bool _isScanData;

        #region Scan Deleted Contact Method

        /// <summary>
        /// Opens the copied address book together with its image database and loads the contacts.
        /// NoticeScanComplete is sent on every path, including skip and a missing file.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool config = ConfigureTool.CreateInstence();
                dbfilePath = config.GetContactDataBaseFile();

                if (!string.IsNullOrEmpty(dbfilePath) && File.Exists(dbfilePath))
                {
                    Contact = new ContactManage(dbfilePath, config.GetContactImageDataBaseFile());
                    CurrScanObj = Contact;

                    Contact.ProgressEvent += new AbstractDataDB.ProgressHandler(Contact_ProgressEvent);
                    Contact.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(Contact_CountEvent);
                    Contact.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Contact_CallMessageEvent);
                    NoticeTipMessage("Scanning...");
                    // Checked again after setup, so a skip raised while the manager was being
                    // built stops the query before it runs.
                    if (!IsSkip)
                    {
                        try
                        {
                            ContactList = Contact.QueryData();
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                            LogMessager.Write(message, LogMessager.LogMessageType.Error);
                            // A null list makes CleanJunkFilesData skip deletion for this scan.
                            ContactList = null;
                        }
                    }
                    // Reached whether the query succeeded or threw. Unhooking here keeps a
                    // repeated scan from adding a second handler and counting every event twice.
                    CleanEventMethod();
                }
            }
            NoticeScanComplete();
        }

        private void Contact_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }

        private void Contact_CallMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        /// <summary>
        /// Scan counts add up over events. For example, (400, 2) then (600, 1) gives FileCount 3
        /// and FileSize 1000.
        /// </summary>
        private void Contact_CountEvent(long size, int count)
        {
            FileCount = FileCount + count;
            FileSize = FileSize + size;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }

        /// <summary>
        /// During a clean, each event's values are passed on as they come, not added up.
        /// </summary>
        private void CleanContact_CountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// CleanFailedInfoEvent is only subscribed during a clean, so it is only removed on that
        /// branch.
        /// </summary>
        private void CleanEventMethod()
        {
            Contact.ProgressEvent -= Contact_ProgressEvent;
            Contact.CallMessageEvent -= Contact_CallMessageEvent;

            if (_isScanData == true)
            {
                Contact.DeepCleanSizeAndCountEvent -= Contact_CountEvent;
            }
            else
            {
                Contact.DeepCleanSizeAndCountEvent -= CleanContact_CountEvent;
                Contact.CleanFailedInfoEvent -= CleanFailedInfoEvent;
            }
        }

        #endregion

        #region Clean Deleted Contact Method

        /// <summary>
        /// Runs only after a scan that returned at least one contact. Otherwise only
        /// NoticeCleanComplete is sent.
        /// </summary>
        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            if (Contact != null && ContactList != null && ContactList.Count > 0)
            {
                // Must flip before the handlers are added, so that CleanEventMethod removes the
                // clean handlers rather than the scan ones.
                _isScanData = false;
                Contact.ProgressEvent += new AbstractDataDB.ProgressHandler(Contact_ProgressEvent);
                Contact.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanContact_CountEvent);
                Contact.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Contact_CallMessageEvent);
                Contact.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(CleanFailedInfoEvent);
                try
                {
                    // IsCleanDeleteData comes from the last ChangeFilesCheckStatus call.
                    Contact.DeleteSafeContactContent(ContactList, IsCleanDeleteData);
                }
                catch (Exception ex)
                {
                    string message = string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message);
                    LogMessager.Write(message, LogMessager.LogMessageType.Error);
                    // Deletion threw, so the address book file is copied back and the device is
                    // not given a half-edited file.
                    CopyBackFileToUpdateFolder(dbfilePath);
                }
                CleanEventMethod();
            }

            NoticeCleanComplete();
        }

        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #endregion

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // null counts as checked: null gives true, true gives true, false gives false.
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            IsCleanDeleteData = newChecked;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo fileInfo in ScanFileList)
                {
                    fileInfo.IsCheck = newChecked;
                }
            }
        }
    }
}
