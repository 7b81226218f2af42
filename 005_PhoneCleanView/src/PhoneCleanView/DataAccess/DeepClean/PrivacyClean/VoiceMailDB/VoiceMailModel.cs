/*
 * Holds one voicemail database row together with the device file matched to it, plus a selection
 * flag used when deleting. Every property only stores its value. The numeric fields keep 0 and the
 * text fields keep an empty string when the database column was null or empty, or when no file
 * matched.
 */
using PhoneCleanView.ViewModel;
using System;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB
{
    public class VoiceMailModel : ViewModelBase
    {
        public VoiceMailModel()
        {
        }

        /// <summary>
        /// Nullable, but DeleteVoiceMailDBContent reads .Value, so it must be true or false
        /// whenever a delete runs. ChangeFilesCheckStatus only ever assigns true or false.
        /// </summary>
        private bool? _isCheck = false;

        public bool? IsCheck
        {
            get
            {
                return _isCheck;
            }
            set
            {
                _isCheck = value;
            }
        }

        // (ROWID INTEGER PRIMARY KEY AUTOINCREMENT,sender STRING,date INTEGER ,duration INTEGER,expiration INTEGER ,trashed_date INTEGER , callback_num STRING);
        #region   字段 
        private int _rowId = 0;
        /// <summary>
        /// Primary key of the voicemail table, used in the DELETE statement. It is also matched
        /// against device file names without extension, so a RowID of 12 pairs with "12.amr".
        /// </summary>
        public int RowID
        {
            get
            {
                return _rowId;
            }
            set
            {
                _rowId = value;
            }
        }

        private String _sender = "";
        public String Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                _sender = value;
            }
        }

        /// <summary>
        /// Raw value from the date column with no conversion applied. The other Double fields below
        /// are filled the same way.
        /// </summary>
        private Double _date;
        public Double Date
        {
            get { return _date; }
            set { _date = value; }
        }

        private Double _duration;
        public Double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        private Double _expiration;
        public Double Expiration
        {
            get { return _expiration; }
            set { _expiration = value; }
        }

        private Double _trashedDate;
        public Double TrashedDate
        {
            get { return _trashedDate; }
            set { _trashedDate = value; }
        }

        private string _callbackNum = "";
        public string CallbackNum
        {
            get
            {
                return _callbackNum;
            }
            set
            {
                _callbackNum = value;
            }
        }

        private String _token = "";
        public String Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
            }
        }

        private String _flags = "";
        public String Flags
        {
            get
            {
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }

        private String _remoteUid = "";
        public String RemoteUid
        {
            get
            {
                return _remoteUid;
            }
            set
            {
                _remoteUid = value;
            }
        }

        //文件大小
        private long _fileSize;
        /// <summary>
        /// Size reported by the device for the matched .amr file. It is 0 when no file matched, so
        /// such rows add nothing to the totals.
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        private String _fileName = "";
        public String FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        private String _filePath = "";
        /// <summary>
        /// Device path passed to ItemExists and DeleteItem, and recorded as the name in failure
        /// reports. It is empty when no file matched.
        /// </summary>
        public String FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        #endregion

    }
}
