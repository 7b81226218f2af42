using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
    /// <summary>
    /// One attachment of a note: the media file(s) in the backup and the preview images shown for
    /// it.
    /// </summary>
    public class NoteAttachment
    {
        /// <summary>
        /// New attachments start selected.
        /// </summary>
        private bool _isCheck = true;
        public bool IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; }
        }

        private int _rowID;
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        private int _noteID;
        public int NoteID
        {
            get { return _noteID; }
            set { _noteID = value; }
        }

        private int _mediaId;
        public int MediaId
        {
            get { return _mediaId; }
            set { _mediaId = value; }
        }

        private int _previewId;
        public int PreviewId
        {
            get { return _previewId; }
            set { _previewId = value; }
        }

        /// <summary>
        /// String fields default to "" rather than null, so they can be compared or concatenated
        /// without a null check.
        /// </summary>
        private string _identifer = "";
        public string Identifer
        {
            get { return _identifer; }
            set { _identifer = value; }
        }

        private string _fileName = "";
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        private double _modifyDate;
        public double ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value; }
        }

        private string _backUpFilePath = "";
        public string BackUpFilePath
        {
            get { return _backUpFilePath; }
            set { _backUpFilePath = value; }
        }

        /// <summary>
        /// The lists start empty so callers can add to them directly. Assigning through the setter
        /// can still leave one null.
        /// </summary>
        private List<string> _mediaFilePath = new List<string>();
        public List<string> MediaFilePath
        {
            get { return _mediaFilePath; }
            set { _mediaFilePath = value; }
        }

        /// <summary>
        /// Row ids of the preview images shown for this attachment.
        /// </summary>
        private List<int> _previewRowList = new List<int>();
        public List<int> PreviewRowList
        {
            get { return _previewRowList; }
            set { _previewRowList = value; }
        }

        /// <summary>
        /// Backup file paths of those preview images.
        /// </summary>
        private List<string> _previewBackupPathList = new List<string>();
        public List<string> PreviewBackupPathList
        {
            get { return _previewBackupPathList; }
            set { _previewBackupPathList = value; }
        }

    }
}
