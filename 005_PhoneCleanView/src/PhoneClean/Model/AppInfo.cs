namespace PhoneClean.Model
{
    /// <summary>
    /// One app of the device as a scan row sees it: its key and name, what was found in its
    /// folders, and those folders.
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// -1 until the scan finds the app's first file.
        /// </summary>
        private int _appFileCount = -1;

        public string AppKey { get; set; }
        public string AppName { get; set; }
        public long AppFileSize { get; set; }

        public int AppFileCount
        {
            get { return _appFileCount; }
            set { _appFileCount = value; }
        }

        public string StrAppFileSize { get; set; }
        public string StrAppFileCount { get; set; }
        public string[] ScanFolderPath { get; set; }
    }
}
