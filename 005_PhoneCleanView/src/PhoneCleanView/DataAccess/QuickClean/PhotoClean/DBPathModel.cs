/*
 * Holds a set of path strings as plain get/set properties, with no checks or derived values.
 * LocalDBPath and TempFolderPath start as empty strings, while the wal, shm and update paths start
 * as null until a caller assigns them.
 */
namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public class DBPathModel
    {
        private string _localDBPath = "";
        public string LocalDBPath
        {
            get { return _localDBPath; }
            set { _localDBPath = value; }
        }
        /// <summary>
        /// This path and the three below it have no initial value, so readers should expect null
        /// until the path is set.
        /// </summary>
        private string _localDBWalPath;
        public string LocalDBWalPath
        {
            get { return _localDBWalPath; }
            set { _localDBWalPath = value; }
        }

        private string _localDBShmPath;
        public string LocalDBShmPath
        {
            get { return _localDBShmPath; }
            set { _localDBShmPath = value; }
        }

        private string _updateLocalDBWalPath;
        public string UpdateLocalDBWalPath
        {
            get { return _updateLocalDBWalPath; }
            set { _updateLocalDBWalPath = value; }
        }
        private string _updateLocalDBShmPath;
        public string UpdateLocalDBShmPath
        {
            get { return _updateLocalDBShmPath; }
            set { _updateLocalDBShmPath = value; }
        }
        private string _tempFolderPath = "";
        public string TempFolderPath
        {
            get { return _tempFolderPath; }
            set { _tempFolderPath = value; }
        }
    }
}
