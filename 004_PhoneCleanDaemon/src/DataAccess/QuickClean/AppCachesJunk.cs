/*
 * Finds cache junk for every installed app by handing the path /Library/Caches to an AppScanJunk,
 * which visits each app's container. Each file the scanner reports is passed on through
 * OnDeleteJunkFile while the scan runs. Afterwards only apps with at least one junk file are kept
 * in ScanAppResult.
 */
using System.Collections.Generic;

using IPhoneConnector;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.Utilities;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    public class AppCachesJunk : AbstractDeviceJunk
    {
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this.Abstractscan = new ScanJunkFile.AppScanJunk(iphone);
            this.Abstractscan.DeleteAppFileEvent += Abstractscan_DeleteAppFileEvent;
            string[] scanpath = new string[] { "/Library/Caches" };
            List<AppInfo> junkfile = this.Abstractscan.ExecuteScan_AppInfo(scanpath);
            if (junkfile != null && junkfile.Count > 0)
            {
                // If the scan returns null or no apps, ScanAppResult keeps whatever it held
                // before; DisposableCaches is what empties it.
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
        /// Files are removed inside AppScanJunk during the scan, so this override has nothing to
        /// delete and reports success.
        /// </summary>
        public override bool DeleteJunkFile(string filePath)
        {
            return true;
        }
    }
}
