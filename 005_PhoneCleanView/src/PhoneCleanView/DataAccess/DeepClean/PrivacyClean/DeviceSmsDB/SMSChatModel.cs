using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// One conversation (chat) of the message database with its messages and totals.
    /// </summary>
    public class SMSChatModel
    {
        private bool? _isChecked = true;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private int _rowId = 0;
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }

        private int _iMessageRowRowId = 0;
        public int iMessageRowRowId
        {
            get { return _iMessageRowRowId; }
            set { _iMessageRowRowId = value; }
        }

        private string _contactName = "";
        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }

        private string _chatGuid = "";
        public string ChatGuid
        {
            get { return _chatGuid; }
            set { _chatGuid = value; }
        }

        private string _handleId = "";
        public string HandleId
        {
            get { return _handleId; }
            set { _handleId = value; }
        }

        private string _handleService = "";
        public string HandleService
        {
            get { return _handleService; }
            set { _handleService = value; }
        }

        private string _chatIdentifier;
        public string ChatIdentifier
        {
            get { return _chatIdentifier; }
            set { _chatIdentifier = value; }
        }

        private string _accountLogin = "";
        public string AccountLogin
        {
            get { return _accountLogin; }
            set { _accountLogin = value; }
        }

        private string _cacheRoomNames = "";
        public string CacheRoomNames
        {
            get { return _cacheRoomNames; }
            set { _cacheRoomNames = value; }
        }

        private int _chatStyle = 0;
        public int ChatStyle
        {
            get { return _chatStyle; }
            set { _chatStyle = value; }
        }

        private bool _isGroupMsg;
        public bool IsGroupMsg
        {
            get { return _isGroupMsg; }
            set { _isGroupMsg = value; }
        }

        private List<string> _addressList = new List<string>();
        public List<string> AddressList
        {
            get { return _addressList; }
            set { _addressList = value; }
        }

        private byte[] _imageBytes;
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }

        private bool _isDeleteData;
        public bool IsDeleteData
        {
            get { return _isDeleteData; }
            set { _isDeleteData = value; }
        }

        private long _lastMsgDate;
        public long LastMsgDate
        {
            get { return _lastMsgDate; }
            set { _lastMsgDate = value; }
        }

        private long _totalMsgSize = 0;
        public long TotalMsgSize
        {
            get { return _totalMsgSize; }
            set { _totalMsgSize = value; }
        }

        private int _totalMsgCount = 0;
        public int TotalMsgCount
        {
            get { return _totalMsgCount; }
            set { _totalMsgCount = value; }
        }

        private int _totalAttCount = 0;
        public int TotalAttCount
        {
            get { return _totalAttCount; }
            set { _totalAttCount = value; }
        }

        private List<MessageModel> _msgModelList;
        public List<MessageModel> MsgModelList
        {
            get { return _msgModelList; }
            set { _msgModelList = value; }
        }

    }
}
