/*
 * Runs the per-app junk scan against /Library/Cookies. An AppScanJunk opens each installed app's
 * container, removes or merely reports the files under that folder, and raises an event for each
 * file, which this class relays through OnDeleteJunkFile. Apps returned with a nonzero
 * JunkFileCount become ScanAppResult, then completion is announced and the relay is unhooked.
 */
using IPhoneConnector;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.Utilities;
using System.Collections.Generic;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    public class AppCookiesJunk : AbstractDeviceJunk
    {
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this.Abstractscan = new ScanJunkFile.AppScanJunk(iphone);
            this.Abstractscan.DeleteAppFileEvent += Abstractscan_DeleteAppFileEvent;
            string[] scanpath = new string[] { "/Library/Cookies" };
            List<AppInfo> junkfile = this.Abstractscan.ExecuteScan_AppInfo(scanpath);
            if (junkfile != null && junkfile.Count > 0)
            {
                this.ScanAppResult = junkfile.FindAll(a => a.JunkFileCount > 0);
            }
            NoticeScanComplete();
            RemoveRegisterEvent();
        }

        void RemoveRegisterEvent()
        {
            this.Abstractscan.DeleteAppFileEvent -= Abstractscan_DeleteAppFileEvent;
        }

        void Abstractscan_DeleteAppFileEvent(string fileName, long fileSize)
        {
            OnDeleteJunkFile(fileName, fileSize);
        }

        /// <summary>
        /// Empties the stored app list and drops the scanner reference, so the next
        /// ScanJunkFilesData call starts with a new AppScanJunk.
        /// </summary>
        public override void DisposableCaches()
        {
            if (this.ScanAppResult != null)
            {
                this.ScanAppResult.Clear();
            }
            if (this.Abstractscan != null)
            {
                this.Abstractscan = null;
            }
        }

        public override bool DeleteJunkFile(string filePath)
        {
            return true;
        }
    }
}
