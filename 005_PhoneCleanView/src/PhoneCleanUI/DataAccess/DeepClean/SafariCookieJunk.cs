/*
 * Finds the Safari cookie file through ConfigureTool, reads its pages through a SafaricookieManage
 * instance, and can later delete those cookies. ScanJunkFilesData must run first, because it
 * creates Safaricookie and CookiePageModel, and CleanJunkFilesData does nothing while either of
 * them is null. Both phases attach handlers that forward messages, progress and count/size events,
 * then call CleanEventRegister to remove them again. The _isScanData flag tells that method which
 * count handler to remove: the scan handler adds to FileCount and FileSize, and the clean handler
 * subtracts from them.
 */
using CalrivioPodLib;
using PhoneCleanUI.DataAccess.DeepClean.SafariCookie;
using PhoneCleanUI.Utilities;
using System.Linq;
namespace PhoneCleanUI.DataAccess.DeepClean
{
    /// <summary>
    /// The cookies of Safari browser
    /// </summary>
    public class SafariCookieJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Stays empty until a scan reads the path, and clean passes it on if deletion fails.
        /// </summary>
        string cookiePath = "";
        IPod _ipod;
        /// <summary>
        /// Chooses which count/size handler CleanEventRegister removes, so it must match the
        /// handler that was attached.
        /// </summary>
        bool _isScanData;
        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {
            _isScanData = true;
            _ipod = ipod;
            if (!IsSkip)
            {
                ConfigureTool configurTool = ConfigureTool.CreateInstence();
                cookiePath = configurTool.GetSafaricookiePath();
                if (!string.IsNullOrEmpty(cookiePath) && System.IO.File.Exists(cookiePath))
                {
                    Safaricookie = new SafaricookieManage(cookiePath);
                    CurrScanObj = Safaricookie;
                    Safaricookie.CookieMessageEvent += new SafaricookieManage.CookieMessageHandler(Safaricookie_CookieMessageEvent);
                    Safaricookie.ProgressEvent += new SafaricookieManage.ProgressHandler(safaricookie_ProgressEvent);
                    Safaricookie.CookieCountSizeEvent += new SafaricookieManage.CoookieCountSizeHandler(safaricookie_CoookieCountSizeEvent);
                    NoticeTipMessage(("Start Scanning..."));
                    // IsSkip is checked again before the read, so the file is not read if IsSkip
                    // has become true since the first check; the handlers are still removed below.
                    if (!IsSkip)
                    {
                        try
                        {
                            CookiePageModel = Safaricookie.ReadBinaryCookieFile();
                        }
                        catch (System.Exception ex)
                        {
                            // A failed read leaves the model null, so a later CleanJunkFilesData
                            // skips deletion.
                            CookiePageModel = null;
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    // Removing the handlers stops a rescan on the same manager from stacking
                    // handlers and counting each event twice; new delegates still match, because
                    // delegate equality compares target and method.
                    CleanEventRegister();
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Cookie File Path Not Exist!");
                }
            }
            // Completion is reported on every path, including skip and a missing file.
            NoticeScanComplete();
        }
        void Safaricookie_CookieMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }
        void safaricookie_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }
        /// <summary>
        /// Adds each event to the running totals; for example, events (100, 2) then (50, 1) give
        /// FileCount 3 and FileSize 150.
        /// </summary>
        void safaricookie_CoookieCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount += fileCount;
            FileSize += fileSize;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
            NoticeFileTotalCount();
        }
        /// <summary>
        /// Subtracts from the totals but reports only this event's amounts; after the totals above,
        /// an event (50, 1) leaves 2 files and 100 bytes and reports 1 and 50.
        /// </summary>
        void clean_safaricookie_CoookieCountSizeEvent(long fileSize, int fileCount)
        {
            FileCount -= fileCount;
            FileSize -= fileSize;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(fileCount, 0, fileSize);
            NoticeFileTotalCount();
        }
        void CleanEventRegister()
        {
            Safaricookie.CookieMessageEvent -= new SafaricookieManage.CookieMessageHandler(Safaricookie_CookieMessageEvent);
            Safaricookie.ProgressEvent -= new SafaricookieManage.ProgressHandler(safaricookie_ProgressEvent);
            if (_isScanData)
            {
                Safaricookie.CookieCountSizeEvent -= new SafaricookieManage.CoookieCountSizeHandler(safaricookie_CoookieCountSizeEvent);
            }
            else
            {
                Safaricookie.CookieCountSizeEvent -= new SafaricookieManage.CoookieCountSizeHandler(clean_safaricookie_CoookieCountSizeEvent);
            }
        }
        public override void CleanJunkFilesData()
        {
            if (Safaricookie != null && CookiePageModel != null)
            {
                // Adds up the cookies across all pages; when the total is zero, no handlers are
                // attached and nothing is deleted, but completion is still reported.
                int cookieCount = CookiePageModel.CookiePageList.Sum(c => c.CookieCount);
                if (cookieCount > 0)
                {
                    // Setting this before attaching makes CleanEventRegister remove the clean
                    // handler rather than the scan handler.
                    _isScanData = false;
                    Safaricookie.CookieMessageEvent += new SafaricookieManage.CookieMessageHandler(Safaricookie_CookieMessageEvent);
                    Safaricookie.ProgressEvent += new SafaricookieManage.ProgressHandler(safaricookie_ProgressEvent);
                    Safaricookie.CookieCountSizeEvent += new SafaricookieManage.CoookieCountSizeHandler(clean_safaricookie_CoookieCountSizeEvent);
                    try
                    {
                        Safaricookie.DeletePageCookie(CookiePageModel);
                    }
                    catch (System.Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        // On failure, the cookie file's path is passed to
                        // CopyBackFileToUpdateFolder, and the handlers are still removed below.
                        CopyBackFileToUpdateFolder(cookiePath);
                    }
                    CleanEventRegister();
                }
            }
            NoticeCleanComplete();
        }
    }
}
