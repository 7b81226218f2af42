using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// One attachment row of the message database and the backed-up files that belong to it.
    /// </summary>
    public class SMSAttachment
    {
        /// <summary>
        /// New attachments start selected.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private int _rowID;
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        private int _msgID;
        public int MsgID
        {
            get { return _msgID; }
            set { _msgID = value; }
        }

        /// <summary>
        /// Matched as a substring against backup paths. An empty GUID means no files are looked up
        /// for this attachment.
        /// </summary>
        private string _attGUID = "";
        public string AttGUID
        {
            get { return _attGUID; }
            set { _attGUID = value; }
        }

        private string _fileName = "";
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private long _createDate;
        public long CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        private string _createDateText = "";
        public string CreateDateText
        {
            get { return _createDateText; }
            set { _createDateText = value; }
        }

        private long _startDate;
        public long StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        private int _attachmentCount;
        public int AttachmentCount
        {
            get { return _attachmentCount; }
            set { _attachmentCount = value; }
        }

        private long _attachmentSize;
        public long AttachmentSize
        {
            get { return _attachmentSize; }
            set { _attachmentSize = value; }
        }

        /// <summary>
        /// Starts empty, never null, until MatchAttachmentFile replaces it. A setter can still
        /// assign null.
        /// </summary>
        private List<AttachDetailModel> _attachDetailList = new List<AttachDetailModel>();
        public List<AttachDetailModel> AttachDetailList
        {
            get { return _attachDetailList; }
            set { _attachDetailList = value; }
        }

    }
}
