/*
 * Plain data holders for the results of an app junk scan. AppInfo carries one app's key, name,
 * icon bytes and junk totals, together with its list of AppDetailFile entries and folder paths;
 * AppFolderModel holds one such folder path. Only AppDetailFile notifies bindings of a change, and
 * only for IsCheck. Every other property is set and read without any notification.
 */
using System.Collections.Generic;
using PhoneCleanView.ViewModel;

namespace PhoneCleanView.Model
{
    public class AppInfo
    {
        /// <summary>
        /// Nullable, so the check state can hold a third value, null, besides true and false; it
        /// starts unchecked.
        /// </summary>
        private bool? _isCheck = false;

        public bool? IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; }
        }

        private string _appKey = "";

        public string AppKey
        {
            get { return _appKey; }
            set { _appKey = value; }
        }

        private byte[] _appIcon;

        public byte[] AppIcon
        {
            get { return _appIcon; }
            set { _appIcon = value; }
        }

        private string _appName = "";

        public string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        /// <summary>
        /// These four totals are stored values, not computed from AppDetailList. Whoever fills the
        /// list must set them to match, separately for confirmed junk and for files flagged as
        /// suspect.
        /// </summary>
        private int _junkFileCount;

        public int JunkFileCount
        {
            get { return _junkFileCount; }
            set { _junkFileCount = value; }
        }

        private long _junkFileSize;

        public long JunkFileSize
        {
            get { return _junkFileSize; }
            set { _junkFileSize = value; }
        }

        private int _junkSuspectCount;

        public int JunkSuspectCount
        {
            get { return _junkSuspectCount; }
            set { _junkSuspectCount = value; }
        }

        private long _junkSuspectSize;

        public long JunkSuspectSize
        {
            get { return _junkSuspectSize; }
            set { _junkSuspectSize = value; }
        }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add items without a null check
        /// unless a setter replaces a list with null.
        /// </summary>
        private List<AppDetailFile> _appDetailList = new List<AppDetailFile>();

        public List<AppDetailFile> AppDetailList
        {
            get { return _appDetailList; }
            set { _appDetailList = value; }
        }

        private List<AppFolderModel> _appFolderList = new List<AppFolderModel>();

        public List<AppFolderModel> AppFolderList
        {
            get { return _appFolderList; }
            set { _appFolderList = value; }
        }
    }

    /// <summary>
    /// Derives from ViewModelBase so a bound checkbox refreshes when IsCheck changes. The other
    /// properties raise no event, so changing them after binding is not reflected in the view.
    /// </summary>
    public class AppDetailFile : ViewModelBase
    {
        private bool? _isSelected = false;

        public bool? IsCheck
        {
            get { return _isSelected; }
            set
            {
                // The field is assigned before the event is raised, so handlers that read IsCheck
                // see the new value. The event fires even when the value is unchanged.
                _isSelected = value;
                OnPropertyChanged("IsCheck");
            }
        }

        private string _fileName = "";

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private string _filePath = "";

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        private string _shamFilePath = "";

        public string ShamFilePath
        {
            get { return _shamFilePath; }
            set { _shamFilePath = value; }
        }


        private bool _isSuspect;

        public bool IsSuspect
        {
            get { return _isSuspect; }
            set { _isSuspect = value; }
        }

        private long _fileSize;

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
