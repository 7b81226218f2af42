/*
 * Plain data holder for one message chat read from a device message database. It carries row and
 * handle identifiers, contact and room names, chat style and group flag, totals for text size,
 * message count and attachment count, and the list of MessageModel entries. Each property only
 * reads or writes its backing field, so every total stays whatever the filling code sets.
 */
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    ///  每一个Chart对应一个Conversation, 没有识别出来的的对话的chart的rowid为填0,滑动看到到这个对话会问你新建Chat还是Merge
    /// </summary>
    public class SMSChatModel
    {
        /// <summary>
        /// Nullable, so besides checked and unchecked it can hold null as a third value; it starts
        /// checked.
        /// </summary>
        private bool? _isChecked = true;
        private int _rowId = 0;
        private string _contactName = "";
        private string _chatGuid = "";
        private string _handleId = "";
        private string _handleService = "";
        /// <summary>
        /// Unlike the other string fields, this one has no initializer and stays null until set.
        /// </summary>
        private string _chatIdentifier;
        /// <summary>
        /// The three totals below are set independently; nothing here sums them from MsgModelList.
        /// </summary>
        private long _totalMsgSize = 0;
        private int _totalMsgCount = 0;
        private int _totalAttCount = 0;
        /// <summary>
        /// Starts null, so code reading MsgModelList must check for null before iterating;
        /// AddressList, by contrast, starts as an empty list.
        /// </summary>
        private List<MessageModel> _msgModelList;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// 数据库中的Guid
        /// </summary>
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }

        /// <summary>
        /// 通讯录中的ContactName
        /// </summary>
        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }
        public string ChatGuid
        {
            get { return _chatGuid; }
            set { _chatGuid = value; }
        }
        public string HandleId
        {
            get { return _handleId; }
            set { _handleId = value; }
        }
        public string HandleService
        {
            get { return _handleService; }
            set { _handleService = value; }
        }

        /// <summary>
        /// ABPersonFullName:chatIdentifier  直接对应通讯录中的ContactName
        /// </summary>
        public string ChatIdentifier
        {
            get { return _chatIdentifier; }
            set { _chatIdentifier = value; }
        }

        /// <summary>
        /// 当前Chat的文本信息占用大小
        /// </summary>
        public long TotalMsgSize
        {
            get { return _totalMsgSize; }
            set { _totalMsgSize = value; }
        }

        /// <summary>
        /// 当前Chat的文本信息数
        /// </summary>
        public int TotalMsgCount
        {
            get { return _totalMsgCount; }
            set { _totalMsgCount = value; }
        }

        /// <summary>
        /// 当前Chat包含的附件的数目
        /// </summary>
        public int TotalAttCount
        {
            get { return _totalAttCount; }
            set { _totalAttCount = value; }
        }
        public List<MessageModel> MsgModelList
        {
            get { return _msgModelList; }
            set { _msgModelList = value; }
        }

        /// <summary>
        /// Defaults to 0 like RowId; the class does not tie the two values together.
        /// </summary>
        private int _iMessageRowRowId = 0;
        public int iMessageRowRowId
        {
            get { return _iMessageRowRowId; }
            set { _iMessageRowRowId = value; }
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

        /// <summary>
        /// ChatStyle is a raw int with default 0; no values are defined or checked here.
        /// </summary>
        private int _chatStyle = 0;
        public int ChatStyle
        {
            get { return _chatStyle; }
            set { _chatStyle = value; }
        }

        /// <summary>
        /// IsGroupMsg is set on its own and is not derived from AddressList or ChatStyle.
        /// </summary>
        private bool _isGroupMsg;
        public bool IsGroupMsg
        {
            get { return _isGroupMsg; }
            set { _isGroupMsg = value; }
        }

        /// <summary>
        /// Starts as an empty list, so addresses can be added at once.
        /// </summary>
        private List<string> _addressList = new List<string>();
        public List<string> AddressList
        {
            get { return _addressList; }
            set { _addressList = value; }
        }

        /// <summary>
        /// Null until image data is assigned.
        /// </summary>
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

        /// <summary>
        /// Stored as a raw long; the class does no date conversion.
        /// </summary>
        private long _lastMsgDate;
        public long LastMsgDate
        {
            get { return _lastMsgDate; }
            set { _lastMsgDate = value; }
        }
    }
}
