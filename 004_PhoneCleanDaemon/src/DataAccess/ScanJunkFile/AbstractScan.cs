using System.Collections.Generic;
using PhoneCleanDaemon.Model;

namespace PhoneCleanDaemon.DataAccess.ScanJunkFile
{
    /// <summary>
    /// Base of the per-app scanners; files are deleted during the walk and reported through
    /// DeleteAppFileEvent.
    /// </summary>
    public abstract class AbstractScan
    {
        public delegate void DeleteAppFileHandler(string fileName, long fileSize);
        public event DeleteAppFileHandler DeleteAppFileEvent;

        //用户中断标记
        public bool IsSkip;

        //是否真删除设备上的文件
        public bool IsRealAppDelete = true;

        public virtual List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            return null;
        }

        /// <summary>
        /// 删除文件通知
        /// </summary>
        public void OnDeleteAppFile(string fileName, long fileSize)
        {
            if (DeleteAppFileEvent != null)
            {
                DeleteAppFileEvent(fileName, fileSize);
            }
        }
    }
}
