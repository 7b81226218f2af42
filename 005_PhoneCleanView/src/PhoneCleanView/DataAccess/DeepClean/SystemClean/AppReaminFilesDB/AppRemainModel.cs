using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB
{
    /// <summary>
    /// Leftover files of one app domain, with their totals. FileCount and FileSize are set
    /// separately and are not derived from the list.
    /// </summary>
    public class AppRemainModel
    {
        private bool? _isChecked = true;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private string _appDomain = "";
        public string AppDomain
        {
            get { return _appDomain; }
            set { _appDomain = value; }
        }

        private int _fileCount = 0;
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }

        private long _fileSize = 0;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        private List<AppRemainFileModel> _appRemainFileList = new List<AppRemainFileModel>();
        public List<AppRemainFileModel> AppRemainFileList
        {
            get { return _appRemainFileList; }
            set { _appRemainFileList = value; }
        }

    }
}
