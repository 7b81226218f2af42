using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// An app of the junk file list with its counts.
    /// </summary>
    public class ScanAppFileViewModel : ViewModelBase
    {
        private bool _isCheck;
        public bool IsCheck
        {
            get { return _isCheck; }
            // The check is written to AppInfo before the notice, so a handler of the notice
            // already sees the model updated. Without an AppInfo the check stays on the row only.
            set { _isCheck = value; if (AppInfo != null) AppInfo.IsCheck = value; OnPropertyChanged("IsCheck"); }
        }
        public PhoneCleanUI.Model.AppInfo AppInfo { get; set; }
        private string _appKey;
        public string AppKey
        {
            get { return _appKey; }
            set { _appKey = value; OnPropertyChanged("AppKey"); }
        }
        private string _appName;
        public string AppName
        {
            get { return _appName; }
            set { _appName = value; OnPropertyChanged("AppName"); }
        }
        private int _fileCount;
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; OnPropertyChanged("FileCount"); }
        }
        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }
        private int _junkFileCount;
        public int JunkFileCount
        {
            get { return _junkFileCount; }
            set { _junkFileCount = value; OnPropertyChanged("JunkFileCount"); }
        }
        private long _junkFileSize;
        public long JunkFileSize
        {
            get { return _junkFileSize; }
            set { _junkFileSize = value; OnPropertyChanged("JunkFileSize"); }
        }
        private int _cleanFileCount;
        public int CleanFileCount
        {
            get { return _cleanFileCount; }
            set { _cleanFileCount = value; OnPropertyChanged("CleanFileCount"); }
        }
        private long _cleanFileSize;
        public long CleanFileSize
        {
            get { return _cleanFileSize; }
            set { _cleanFileSize = value; OnPropertyChanged("CleanFileSize"); }
        }
    }
}
