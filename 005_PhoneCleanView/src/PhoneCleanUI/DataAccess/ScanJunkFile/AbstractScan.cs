/*
 * Base class for junk-file scanners that keeps running counters and reports them to listeners
 * through four events. A derived scanner updates the counters, such as TotalCount and CurrCount,
 * then calls the matching Notice method, which raises its event only when a handler is attached.
 * The two virtual methods give do-nothing defaults unless a subclass overrides them. IsSkip is a
 * public field a caller can set; nothing in this class reads it.
 */
using System.Collections.Generic;
using System.Management;
using System.Windows;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.DataAccess.ScanJunkFile
{
    public abstract class AbstractScan
    {
        #region 公开字段
        public delegate void ScanProgressHandle(double progressVal);
        public delegate void ScanMessageHandler(string Message);
        public delegate void ScanFileInfoHandler(int FileCount, int SuspectCount, long FileSize);
        public delegate void ScanFileCountHandler(int ScanTotalCount);
        #endregion
        #region 公开属性
        /// <summary>
        ///  扫描文件的总量 
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        /// <summary>
        /// 扫描文件的当前位置
        /// </summary>
        public int CurrCount
        {
            get { return _currCount; }
            set { _currCount = value; }
        }
        /// <summary>
        /// 记录扫描文件的数量
        /// </summary>
        public int FileTotalCount
        {
            get { return _fileTotalCount; }
            set { _fileTotalCount = value; }
        }
        /// <summary>
        /// 系统垃圾的文件个数
        /// </summary>
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }
        /// <summary>
        /// 可疑文件的数量
        /// </summary>
        public int FileSuspectCount
        {
            get { return _fileSuspectCount; }
            set { _fileSuspectCount = value; }
        }
        /// <summary>
        /// 系统垃圾文件总大小
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        //用户中断标记
        public bool IsSkip;
        #endregion

        #region 私有字段
        private int _totalCount; // 扫描文件的总量
        private int _currCount; // 扫描的进度
        private int _fileTotalCount; // 统计扫描出文件的数量
        private int _fileCount; // 系统垃圾的个数
        private int _fileSuspectCount; // 可疑文件的数量
        private long _fileSize; // 系统垃圾文件大小
        #endregion

        #region 公开事件
        public event ScanProgressHandle ScanProgressEvent;
        public event ScanMessageHandler ScanMessageEvent;
        public event ScanFileInfoHandler ScanFileInfoEvent;
        public event ScanFileCountHandler ScanFileCountEvent;
        #endregion
        #region 虚拟方法
        /// <summary>
        /// The base version returns null, so code calling it through this type must handle null
        /// when the concrete scanner does not override it.
        /// </summary>
        public virtual List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            return null;
        }

        public virtual void ExecuteCleanAppFiles(List<AppInfo> CleanAppList)
        {

        }
        #endregion

        #region 通知进度
        /// <summary>
        /// 通知扫描的进度
        /// </summary>
        public void NoticeProgress()
        {
            if (this.ScanProgressEvent != null)
            {
                // Percentage of work done: CurrCount 25 of TotalCount 200 gives 25 / 200 * 100 =
                // 12.5. Both are cast to double first, so the fraction is kept, and with
                // TotalCount 0 the division yields NaN or infinity instead of throwing.
                double progressVal = (double)this.CurrCount / (double)this.TotalCount * 100;
                this.ScanProgressEvent(progressVal);
            }
        }
        /// <summary>
        /// 通知状态提示信息
        /// </summary>
        /// <param name="message">提示文字</param>
        public void NoticeMessageTips(string message)
        {
            // Handlers run synchronously on whatever thread calls this method, as with every
            // Notice method here.
            if (this.ScanMessageEvent != null)
            {
                this.ScanMessageEvent(message);
            }
        }
        /// <summary>
        /// 通知文件的数量和大小
        /// </summary>
        /// <param name="fileCount">文件个数</param>
        /// <param name="SuspectCount">可疑文件的数量</param>
        /// <param name="fileSize">大小</param>
        public void NoticeFilesAndSize(int fileCount, int SuspectCount, long fileSize)
        {
            if (this.ScanFileInfoEvent != null)
            {
                // Forwards the arguments exactly as passed; the FileCount, FileSuspectCount and
                // FileSize properties are not read here, so callers choose which values are
                // reported.
                this.ScanFileInfoEvent(fileCount, SuspectCount, fileSize);
            }
        }
        /// <summary>
        /// 通知扫描总数
        /// </summary>
        public void NoticeScanTotalCount()
        {
            if (this.ScanFileCountEvent != null)
            {
                // Reports FileTotalCount, the count of files found, not TotalCount, which is the
                // denominator NoticeProgress uses.
                this.ScanFileCountEvent(this.FileTotalCount);
            }
        }
        #endregion
    }
}
