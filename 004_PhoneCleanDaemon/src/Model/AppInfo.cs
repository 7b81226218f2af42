/*
 * Holds the scan result for one installed app: a selection flag, key, icon bytes and name, counts
 * and sizes of junk and suspect files, and the lists of file details and folders behind them.
 * Nothing here derives the counts from the lists, so whoever fills AppDetailList must also set
 * JunkFileCount, JunkFileSize and the suspect figures. AppDetailFile describes one file in such a
 * list, and AppFolderModel holds one folder path.
 */
using System.Collections.Generic;

namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// app应用
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// Apps start unselected.
        /// </summary>
        private bool _isCheck = false;
        private string _appKey = "";
        /// <summary>
        /// Unlike the strings, the icon has no default and is null until set.
        /// </summary>
        private byte[] _appIcon;
        private string _appName = "";
        /// <summary>
        /// Counts are int while sizes are long, so size totals can pass 2,147,483,647 without
        /// overflow.
        /// </summary>
        private int _junkFileCount = 0;
        private long _junkFileSize = 0;
        private int _junkSuspectCount = 0;
        private long _junkSuspectSize = 0;
        /// <summary>
        /// Both lists start empty so callers can Add at once, but the setters accept null and would
        /// then return it as is.
        /// </summary>
        private List<AppDetailFile> _appDetailList = new List<AppDetailFile>();
        private List<AppFolderModel> _appFolderList = new List<AppFolderModel>();
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; }
        }

        public string AppKey
        {
            get { return _appKey; }
            set { _appKey = value; }
        }

        public byte[] AppIcon
        {
            get { return _appIcon; }
            set { _appIcon = value; }
        }

        public string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        public int JunkFileCount
        {
            get { return _junkFileCount; }
            set { _junkFileCount = value; }
        }

        public long JunkFileSize
        {
            get { return _junkFileSize; }
            set { _junkFileSize = value; }
        }

        public int JunkSuspectCount
        {
            get { return _junkSuspectCount; }
            set { _junkSuspectCount = value; }
        }

        public long JunkSuspectSize
        {
            get { return _junkSuspectSize; }
            set { _junkSuspectSize = value; }
        }

        public List<AppDetailFile> AppDetailList
        {
            get { return _appDetailList; }
            set { _appDetailList = value; }
        }

        public List<AppFolderModel> AppFolderList
        {
            get { return _appFolderList; }
            set { _appFolderList = value; }
        }
    }

    public class AppDetailFile
    {
        /// <summary>
        /// Detail files start unselected, unlike ScanFileInfo results, which start checked.
        /// </summary>
        private bool _IsCheck = false;
        private string _fileName = "";
        private string _filePath = "";
        /// <summary>
        /// Kept as a separate string beside FilePath; nothing here links the two.
        /// </summary>
        private string _shamFilePath = "";
        private bool _isSuspect = false;
        /// <summary>
        /// Has no initializer, so the size is 0 until set.
        /// </summary>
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

        public string ShamFilePath
        {
            get { return _shamFilePath; }
            set { _shamFilePath = value; }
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

    public class AppFolderModel
    {
        private string _folderPath = "";
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
    }
}
