/*
 * Builds bindable rows for a note-cleaning detail list. NoteDetailModel wraps a NoteModel and
 * exposes note fields to bindings, and NoteAttachmentModel wraps one NoteAttachment.
 * NoteDetailModel keeps its check state on the wrapped note, so the note object carries the
 * selection. Its id, text and date properties live only in this object and raise change
 * notifications through ViewModelBase. NoteAttachmentModel raises no notifications: most of its
 * getters read straight from the wrapped attachment, and their setters only store into private
 * fields that those getters never read.
 */
using System.Collections.Generic;
using PhoneCleanView.Model;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;


namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// Every notified property passes its own name to OnPropertyChanged as a literal string, so
    /// renaming a property also needs the string changed.
    /// </summary>
    public class NoteDetailModel :ViewModelBase
    {
        /// <summary>
        /// The wrapped note, stored by the constructor without a null check; the IsCheck getter
        /// reads it directly, while the IsCheck setter skips the write when it is null.
        /// </summary>
        private NoteModel _noteModel;
        public NoteDetailModel(NoteModel noteModel)
        {
            this._noteModel = noteModel;
        }

        /// <summary>
        /// _isCheck is only a copy written by the setter; the getter ignores it and returns the
        /// note's own flag, and the nullable type allows an indeterminate (null) state.
        /// </summary>
        private bool? _isCheck = false;        
        public bool? IsCheck
        {
            get
            {
                return _noteModel.IsCheck;
            }
            set
            {
                _isCheck = value;
                // Writing through to the note keeps the selection on the model object, so the
                // getter reports the new value right after a set.
                if (_noteModel != null)
                {
                    _noteModel.IsCheck = _isCheck;
                }
                this.OnPropertyChanged("IsCheck");
            }
        }

        private int _rowId;
        public int RowId
        {
            get
            {
                return _rowId;
            }
            set
            {
                _rowId = value;
                this.OnPropertyChanged("RowId");
            }
        }

        private bool _isDeleteData;
        public bool IsDeleteData
        {
            get { return _isDeleteData; }
            set
            {
                _isDeleteData = value;
                this.OnPropertyChanged("IsDeleteData");
            }
        }
        private string _author = "";
        public string Author
        {
            get
            {
                return _author;
            }
            set
            {
                _author = value;
                this.OnPropertyChanged("Author");
            }
        }

        private string _title = "";
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                this.OnPropertyChanged("Title");
            }
        }

        private string _content = "";
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                this.OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// CreatDate and ModifyDate are plain doubles; their unit and epoch come from whoever
        /// assigns them and are not interpreted here.
        /// </summary>
        private double _creatDate;
        public double CreatDate
        {
            get
            {
                return _creatDate;
            }
            set
            {
                _creatDate = value;
                this.OnPropertyChanged("CreatDate");
            }
        }
        private double _modifyDate;
        public double ModifyDate
        {
            get
            {
                return _modifyDate;
            }
            set
            {
                _modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }
        /// <summary>
        /// NoteSize and AttachmentList raise no change notification, so replacing them after the
        /// view has bound does not refresh the view.
        /// </summary>
        private long _noteSize;
        public long NoteSize
        {
            get { return _noteSize; }
            set
            {
                _noteSize = value;
            }
        }
        /// <summary>
        /// Starts as an empty list rather than null, though the public setter can replace it with
        /// null.
        /// </summary>
        private List<NoteAttachmentModel> _attachmentList = new List<NoteAttachmentModel>();

        public List<NoteAttachmentModel> AttachmentList
        {
            get { return _attachmentList; }
            set { _attachmentList = value; }
        }
        
        /// <summary>
        /// The command is assigned by the owner of the row; this class never creates one.
        /// </summary>
        private ICommand _clickCleanItemCheck;
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                _clickCleanItemCheck = value;
                this.OnPropertyChanged("ClickCleanItemCheck");
            }
        }

    }

    /// <summary>
    /// Holds one NoteAttachment in a public field that every pass-through getter reads, so that
    /// field must be non-null before any of those getters is used.
    /// </summary>
    public class NoteAttachmentModel
    {
        public NoteAttachment noteAttachement;
        public NoteAttachmentModel(NoteAttachment noteAtt)
        {
            noteAttachement = noteAtt;
        }

        private bool _isCheck;
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
            }
        }
        /// <summary>
        /// Pass-through pattern: the getter returns noteAttachement.RowID while the setter writes
        /// _rowID, so assigning RowID does not change what RowID returns. The same holds for
        /// MediaId, ModifyDate, FileName, Identifer, FileSize, BackUpFilePath and both preview
        /// lists.
        /// </summary>
        private int _rowID;
        public int RowID
        {
            get { return noteAttachement.RowID; }
            set
            {
                _rowID = value;
            }
        }

        private int _mediaId;
        public int MediaId
        {
            get { return noteAttachement.MediaId; }
            set
            {
                _mediaId = value;
            }
        }

        private double _modifyDate;
        public double ModifyDate
        {
            get { return noteAttachement.ModifyDate; }
            set
            {
                _modifyDate = value;
            }
        }
        private string _fileName;
        public string FileName
        {
            get { return noteAttachement.FileName; }
            set
            {
                _fileName = value;
            }
        }

        private string _identiferName;
        public string Identifer
        {
            get { return noteAttachement.Identifer; }
            set
            {
                _identiferName = value;
            }
        }
        /// <summary>
        /// Stored locally, unlike the pass-through properties, so it returns exactly what was last
        /// assigned.
        /// </summary>
        private NoteAttachmentTypeEnum _attachmentMenu;
        public NoteAttachmentTypeEnum AttachmentType
        {
            get
            {
                return _attachmentMenu;
            }
            set
            {
                _attachmentMenu = value;
            }
        }

        private long _fileSize;
        public long FileSize
        {
            get { return noteAttachement.FileSize; }
            set
            {
                _fileSize = value;
            }
        }

        private string _backUpFilePath = "";
        public string BackUpFilePath
        {
            get { return noteAttachement.BackUpFilePath; }
            set
            {
                _backUpFilePath = value;
            }
        }

        /// <summary>
        /// This field starts as an empty list but is never read; the getter returns the
        /// attachment's PreviewRowList instead.
        /// </summary>
        private List<int> previewRowList = new List<int>();
        public List<int> PreviewRowList
        {
            get { return noteAttachement.PreviewRowList; }
            set
            {
                previewRowList = value;
            }
        }

        private List<string> previewBackupPathList = new List<string>();
        public List<string> PreviewBackupPathList
        {
            get { return noteAttachement.PreviewBackupPathList; }
            set { previewBackupPathList = value; }
        }
        /// <summary>
        /// The thumbnail image and its ThumbnailData are both set by outside code; nothing here
        /// derives one from the other.
        /// </summary>
        private BitmapSource _attachmentThumbnail;
        public BitmapSource AttachmentThumbnail
        {
            get
            {
                return _attachmentThumbnail;
            }
            set
            {
                _attachmentThumbnail = value;
            }
        }

        private ThumbnailData _attachThumbnailData;
        public ThumbnailData AttachThumbnailData
        {
            get
            {
                return _attachThumbnailData;
            }
            set
            {
                _attachThumbnailData = value;
            }
        }
    }

}
