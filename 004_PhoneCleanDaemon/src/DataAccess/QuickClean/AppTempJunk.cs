/*
 * Scans each installed app for temporary files by giving AppScanJunk three candidate folders:
 * /tmp, /Library/tmp and /Library/Tmp. For every app all three are tried in turn, and a missing
 * one is only logged. File events from the scanner are forwarded through OnDeleteJunkFile during
 * the scan, and the apps that ended with junk files are stored in ScanAppResult.
 */
using IPhoneConnector;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.Utilities;
using System.Collections.Generic;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    public class AppTempJunk : AbstractDeviceJunk
    {
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this.Abstractscan = new ScanJunkFile.AppScanJunk(iphone);
            this.Abstractscan.DeleteAppFileEvent += Abstractscan_DeleteAppFileEvent;
            string[] scanpath = new string[] { "/tmp", "/Library/tmp", "/Library/Tmp" };
            List<AppInfo> junkfile = this.Abstractscan.ExecuteScan_AppInfo(scanpath);
            if (junkfile != null && junkfile.Count > 0)
            {
                this.ScanAppResult = junkfile.FindAll(a => a.JunkFileCount > 0);
            }
            NoticeScanComplete();
            RemoveRegisterEvent();
        }

        void Abstractscan_DeleteAppFileEvent(string fileName, long fileSize)
        {
            OnDeleteJunkFile(fileName, fileSize);
        }

        void RemoveRegisterEvent()
        {
            this.Abstractscan.DeleteAppFileEvent -= Abstractscan_DeleteAppFileEvent;
        }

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

        /// <summary>
        /// Always succeeds, because any deletion for this category is done by AppScanJunk during
        /// the scan.
        /// </summary>
        public override bool DeleteJunkFile(string filePath)
        {
            return true;
        }
    }
}
