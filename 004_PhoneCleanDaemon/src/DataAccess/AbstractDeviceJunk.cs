using System.Collections.Generic;
using IPhoneConnector;
using PhoneCleanDaemon.DataAccess.ScanJunkFile;
using PhoneCleanDaemon.Model;

namespace PhoneCleanDaemon.DataAccess
{
    /// <summary>
    /// Base of the silent cleaners: each one deletes its junk while it walks the device and
    /// reports every deleted file through DeleteJunkEvent.
    /// </summary>
    public abstract class AbstractDeviceJunk
    {
        private string _className = "";
        private List<AppInfo> _scanAppResult;
        private List<ScanFileInfo> _scanFileList;

        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        /// <summary>
        /// Set only by the cleaners that go through the per-app scanner.
        /// </summary>
        public AbstractScan Abstractscan { get; set; }

        public List<AppInfo> ScanAppResult
        {
            get { return _scanAppResult; }
            set { _scanAppResult = value; }
        }

        public List<ScanFileInfo> ScanFileList
        {
            get { return _scanFileList; }
            set { _scanFileList = value; }
        }

        //用户中断标记
        public bool IsSkip = false;

        //是否真删除设备上的文件
        public bool IsRealDelete = true;

        public int CleanTotalCount = 0;
        public long CleanTotalSize = 0;

        public delegate void CompleteHandler();
        public delegate void DeleteJunkHandler(string fileName, long fileSize);
        public event CompleteHandler CompleteEvent;
        public event DeleteJunkHandler DeleteJunkEvent;

        /// <summary>
        ///扫描完成通知
        /// </summary>
        public void NoticeScanComplete()
        {
            if (CompleteEvent != null)
            {
                CompleteEvent();
            }
        }

        /// <summary>
        /// 删除文件通知
        /// </summary>
        public void OnDeleteJunkFile(string fileName, long fileSize)
        {
            CleanTotalCount++;
            CleanTotalSize += fileSize;
            if (DeleteJunkEvent != null)
            {
                DeleteJunkEvent(fileName, fileSize);
            }
        }

        /// <summary>
        /// user trans to scan item stopped
        /// </summary>
        public void SetScanSkip()
        {
            this.IsSkip = true;
            if (Abstractscan != null)
            {
                Abstractscan.IsSkip = true;
            }
        }

        public abstract void ScanJunkFilesData(IPhone iphone);

        public abstract void DisposableCaches();

        public abstract bool DeleteJunkFile(string filePath);
    }
}
