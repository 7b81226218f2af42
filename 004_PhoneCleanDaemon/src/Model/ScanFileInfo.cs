/*
 * Carries one scanned file for the result list: its name, path and size, a suspect flag and a
 * selection flag.
 */
namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// 扫描结果数据结构
    /// </summary>
    public class ScanFileInfo
    {
        /// <summary>
        /// Results start selected, so a file stays included unless it is unchecked; suspect files
        /// start unmarked.
        /// </summary>
        private bool _IsCheck = true;
        private string _fileName = "";
        private string _filePath = "";
        private bool _isSuspect = false;
        private long _fileSize;

        public bool IsCheck
        {
            get { return _IsCheck; }
            set { _IsCheck = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public bool IsSuspect
        {
            get { return _isSuspect; }
            set { _isSuspect = value; }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
    }
}
