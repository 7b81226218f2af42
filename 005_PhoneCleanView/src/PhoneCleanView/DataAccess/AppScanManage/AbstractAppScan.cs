/*
 * Holds the progress counters, event plumbing and skip/suspend control shared by app scanners and
 * cleaners that run on a worker thread. Subclasses override ExecuteScan_AppInfo and
 * ExecuteCleanAppFiles, set TotalCount and advance CurrCount, update the file totals, then call
 * the Notice methods so listeners can refresh. The base implementations do nothing, the scan
 * returning null. Each Notice method raises its event only when a handler is attached, so with no
 * subscribers it has no effect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PhoneCleanView.Model;

namespace PhoneCleanView.DataAccess.AppScanManage
{
    public abstract class AbstractAppScan
    {
        #region AbstractAppScan Event Define
        public delegate void ScanProgressHandle(double progressVal);
        public delegate void ScanMessageHandler(string Message);
        public delegate void ScanFileInfoHandler(int FileCount, int SuspectCount, long FileSize);
        public delegate void ScanFileCountHandler(int ScanTotalCount);
        public delegate void CleanFailHandler(CleanFailInfo cleanFail);

        public event ScanProgressHandle ScanProgressEvent;
        public event ScanMessageHandler ScanMessageEvent;
        public event ScanFileInfoHandler ScanFileInfoEvent;
        public event ScanFileCountHandler ScanFileCountEvent;
        public event CleanFailHandler CleanFailEvent;
        #endregion

        #region Scan/Clean Progress Property
        /// <summary>
        /// TotalCount and CurrCount together give the percentage reported by NoticeProgress.
        /// </summary>
        private int _totalCount;
        public int TotalCount
        {
            set { _totalCount = value; }
            get { return _totalCount; }
        }

        private int _currCount;
        public int CurrCount
        {
            set { _currCount = value; }
            get { return _currCount; }
        }

        /// <summary>
        /// FileTotalCount, FileCount, FileSuspectCount and FileSize are running totals kept by
        /// subclasses; the base class itself reads only FileTotalCount, in NoticeScanTotalCount.
        /// </summary>
        private int _fileTotalCount = 0;
        public int FileTotalCount
        {
            set { _fileTotalCount = value; }
            get { return _fileTotalCount; }
        }

        private int _fileCount = 0;
        public int FileCount
        {
            set { _fileCount = value; }
            get { return _fileCount; }
        }

        private int _fileSuspectCount = 0;
        public int FileSuspectCount
        {
            set { _fileSuspectCount = value; }
            get { return _fileSuspectCount; }
        }

        private long _fileSize = 0;
        public long FileSize
        {
            set { _fileSize = value; }
            get { return _fileSize; }
        }
        #endregion

        #region Skip/Suspend Operation
        /// <summary>
        /// Worker loops poll IsSkip to stop early; IsSuspend only takes effect when the worker
        /// reaches CheckSuspendThread.
        /// </summary>
        public bool IsSkip = false;
        public bool IsSuspend = false;

        /// <summary>
        /// Starts unsignalled. An AutoResetEvent lets one WaitOne through per Set and then resets,
        /// and a Set with no waiter stays pending so the next wait returns at once.
        /// </summary>
        public AutoResetEvent autoReset = new AutoResetEvent(false); //线程控制
        #endregion

        #region Scan/Clean Interface Function Define
        public virtual List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            return null;
        }

        public virtual void ExecuteCleanAppFiles(List<AppInfo> CleanAppList)
        {

        }
        #endregion

        #region Scan/Clean Progress Event Invoke
        public void NoticeProgress()
        {
            if (ScanProgressEvent != null)
            {
                // Example: CurrCount 3 of TotalCount 12 reports 25. Because the division is in
                // doubles, a TotalCount of zero yields NaN or infinity instead of an exception.
                double progressVal = (double)CurrCount / (double)TotalCount * 100;
                ScanProgressEvent(progressVal);
            }
        }

        public void NoticeMessageTips(string message)
        {
            if (ScanMessageEvent != null)
                ScanMessageEvent(message);
        }

        public void NoticeFilesAndSize(int fileCount, int SuspectCount, long fileSize)
        {
            if (ScanFileInfoEvent != null)
                ScanFileInfoEvent(fileCount, SuspectCount, fileSize);
        }

        public void NoticeCleanFail(CleanFailInfo cleanFail)
        {
            if (CleanFailEvent != null)
                CleanFailEvent(cleanFail);
        }

        public void NoticeScanTotalCount()
        {
            if (ScanFileCountEvent != null)
                ScanFileCountEvent(FileTotalCount);
        }
        #endregion

        #region Skip/Suspend Function Define
        // 唤醒线程
        public void ResetThread()
        {
            if (autoReset != null)
            {
                // Releases one thread waiting in CheckSuspendThread.
                autoReset.Set();
            }
        }

        public void CheckSuspendThread()
        {
            if (IsSuspend && autoReset != null)
            {
                // Blocks the worker until ResetThread signals; if IsSuspend is still true
                // afterwards, the next check blocks again.
                autoReset.WaitOne();
            }
        }
        #endregion

    }
}
