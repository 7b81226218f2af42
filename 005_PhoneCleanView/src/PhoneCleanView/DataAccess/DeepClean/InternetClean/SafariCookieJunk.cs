/*
 * Scans and cleans Safari cookies stored in a binary cookie file. The scan locates the file, wraps
 * it in SafariCookieManage, forwards its message, progress and size/count events, and parses it
 * into CookiePageModel; a missing file is only logged. CleanJunkFilesData runs only when the
 * parsed pages hold at least one cookie. It attaches handlers that pass through per-call sizes and
 * collect failures, then calls DeletePageCookie. CleanEventRegister uses _isScanData to detach the
 * handlers of the phase that attached them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPhoneConnector;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean
{
    public class SafariCookieJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Stored by each scan; the cookie manager is built from the path alone and does not take
        /// it.
        /// </summary>
        IPhone _iphone = null;
        /// <summary>
        /// Set true by a scan and false by a clean before handlers are attached; CleanEventRegister
        /// uses it to choose what to detach.
        /// </summary>
        bool _isScanData = false;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            _iphone = iphone;
            if (!IsSkip)
            {
                ConfigureTool cTool = ConfigureTool.CreateInstence();
                cookiePath = cTool.GetSafaricookiePath();
                // Both an empty path and a path with no file on disk lead to the info log below,
                // leaving Safaricookie and CookiePageModel as they were.
                if (!string.IsNullOrEmpty(cookiePath)
                    && System.IO.File.Exists(cookiePath))
                {
                    Safaricookie = new SafariCookieManage(cookiePath);
                    this.CurrScanObj = this.Safaricookie;

                    Safaricookie.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Safaricookie_CookieMessageEvent);
                    Safaricookie.ProgressEvent += new AbstractDataDB.ProgressHandler(this.safaricookie_ProgressEvent);
                    Safaricookie.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(this.safaricookie_CoookieCountSizeEvent);
                    if (!IsSkip)
                    {
                        try
                        {
                            // The parsed model replaces any earlier one; on failure it is set to
                            // null, which makes the clean do nothing.
                            CookiePageModel = Safaricookie.ReadBinaryCookieFile();
                        }
                        catch (Exception ex)
                        {
                            this.CookiePageModel = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                    // In scan mode this removes the message, progress and scan-time size/count
                    // handlers.
                    this.CleanEventRegister();
                }
                else
                {
                    // Only an info entry is written; the scan-complete notice still fires with no
                    // cookie data.
                    LogMessager.WriteInfo("Cookie File Path Not Exist!");
                }
            }
            this.NoticeScanComplete();
        }

        void Safaricookie_CookieMessageEvent(string messageTips)
        {
            this.NoticeTipMessage(messageTips);
        }
        void safaricookie_ProgressEvent(double ProgressVal)
        {
            this.NoticeProgressMessage(ProgressVal);
        }

        /// <summary>
        /// Scan-time handler that adds each report to FileCount and FileSize and republishes the
        /// totals. For example, (200, 5) after (300, 5) gives 10 cookies and 500 bytes.
        /// </summary>
        void safaricookie_CoookieCountSizeEvent(long fileSize, int fileCount)
        {
            base.FileCount += fileCount;
            base.FileSize += fileSize;
            this.FileTotalCount = this.FileCount;
            this.NoticeFileCountAndSize(base.FileCount, 0, base.FileSize);
            this.NoticeFileTotalCount();
        }
        /// <summary>
        /// Clean-time handler that reports each call's values without changing the running totals.
        /// </summary>
        void clean_safaricookie_CoookieCountSizeEvent(long fileSize, int fileCount)
        {
            this.NoticeFileCountAndSize(fileCount, 0, fileSize);
        }
        /// <summary>
        /// Message and progress handlers are removed in both phases. The failure handler is only
        /// attached during a clean, so it is removed only on that path.
        /// </summary>
        private void CleanEventRegister()
        {
            Safaricookie.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(Safaricookie_CookieMessageEvent);
            Safaricookie.ProgressEvent -= new AbstractDataDB.ProgressHandler(safaricookie_ProgressEvent);
            if (_isScanData)
            {
                Safaricookie.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(this.safaricookie_CoookieCountSizeEvent);
            }
            else
            {
                this.Safaricookie.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(this.clean_safaricookie_CoookieCountSizeEvent);
                this.Safaricookie.CleanFailedInfoEvent -= new AbstractDataDB.CleanFailedInfoHandler(this.CleanFailedInfoEvent);
            }
        }
        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
                CleanFailedList = new List<PhoneCleanView.Model.CleanFailInfo>();
            if (this.Safaricookie != null && this.CookiePageModel != null)
            {
                // Sums CookieCount over all pages. Pages with 0 and 3 cookies give 3 and the
                // delete runs; if every page has 0, only the completion notice fires.
                if (this.CookiePageModel.CookiePageList.Sum(c => c.CookieCount) > 0)
                {
                    // Switched to clean mode before attaching, so CleanEventRegister removes the
                    // clean-time handlers.
                    _isScanData = false;
                    Safaricookie.CallMessageEvent += new AbstractDataDB.CallMessageHandler(Safaricookie_CookieMessageEvent);
                    Safaricookie.ProgressEvent += new AbstractDataDB.ProgressHandler(safaricookie_ProgressEvent);
                    Safaricookie.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(this.clean_safaricookie_CoookieCountSizeEvent);
                    this.Safaricookie.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(this.CleanFailedInfoEvent);
                    try
                    {
                        this.Safaricookie.DeletePageCookie(this.CookiePageModel);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        // After logging, the cookie file path is passed to the base class's
                        // CopyBackFileToUpdateFolder.
                        this.CopyBackFileToUpdateFolder(this.cookiePath);
                    }
                    this.CleanEventRegister();
                }
            }
            this.NoticeCleanComplete();
        }
        /// <summary>
        /// Counts each failure the manager reports and stores its details in the list created at
        /// the start of the clean.
        /// </summary>
        private void CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            this.CleanFailCount++;
            this.CleanFailedList.Add(cleanFailInfo);
        }
        /// <summary>
        /// Does nothing: a call leaves CookiePageModel and ScanFileList unchanged.
        /// </summary>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
        }
        /// <summary>
        /// Cookie file path from the last scan, also used by the clean's error path.
        /// </summary>
        string cookiePath = "";
    }
}
