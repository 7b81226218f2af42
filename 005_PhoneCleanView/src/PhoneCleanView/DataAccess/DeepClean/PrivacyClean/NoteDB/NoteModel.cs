/*
 * Holds one note record for the privacy-clean view: its selection state, row id, delete flag, text
 * fields, two dates stored as doubles, and its attachments. NoteSize combines the note's own
 * stored size with its attachments' sizes.
 */
using System.Collections.Generic;
using System.Linq;
using PhoneCleanView.ViewModel;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
    public class NoteModel : ViewModelBase
    {
        public bool? IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; }
        }

        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }
        public bool IsDeleteData
        {
            get { return _isDeleteData; }
            set { _isDeleteData = value; }
        }
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
        public double CreatDate
        {
            get { return _creatDate; }
            set { _creatDate = value; }
        }
        public double ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value; }
        }
        /// <summary>
        /// A new note starts checked; the nullable type also lets the flag be null.
        /// </summary>
        private bool? _isCheck = true;
        private int _rowId;
        private bool _isDeleteData;
        /// <summary>
        /// The text fields start as empty strings, so they read as "" rather than null until set.
        /// </summary>
        private string _author = "";
        private string _title = "";
        private string _content="";
        private double _creatDate;
        private double _modifyDate;
        private long _noteSize;
        public long NoteSize
        {
            // Adds the stored size to the sum of attachment FileSize values; for example, 100 plus
            // attachments of 20 and 30 gives 150. AttachmentList must be non-null here.
            get { return _noteSize + AttachmentList.Sum(a => a.FileSize); }
            // Stores only the note's own size, so reading NoteSize back can return more than was
            // written.
            set { _noteSize = value; }
        }
        public List<NoteAttachment> AttachmentList
        {
            get { return _attachmentList; }
            set { _attachmentList = value; }
        }
        /// <summary>
        /// Starts as an empty list, so NoteSize equals the stored size until attachments are added.
        /// </summary>
        private List<NoteAttachment> _attachmentList = new List<NoteAttachment>();
    }
}
