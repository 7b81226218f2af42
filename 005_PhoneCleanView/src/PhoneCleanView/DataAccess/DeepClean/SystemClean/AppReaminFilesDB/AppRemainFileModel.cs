namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB
{
    /// <summary>
    /// One leftover file of a removed app.
    /// </summary>
    public class AppRemainFileModel
    {
        /// <summary>
        /// Name taken from the backup record's path. FilePath is the local file in the backup
        /// folder.
        /// </summary>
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

        /// <summary>
        /// Length in bytes of the local backup file.
        /// </summary>
        private long _fileSize = 0;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

    }
}
