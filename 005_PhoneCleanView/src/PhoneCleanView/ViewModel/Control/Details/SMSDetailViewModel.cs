namespace PhoneCleanView.ViewModel.Control.Details
{
    #region << Using >>

    using DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;
    using global::System.Windows;
    using global::System.Windows.Input;
    using global::System.Windows.Media;
    using global::System.Windows.Media.Imaging;
    using Utilities;
    using ToolsHelper.Tool;
    using global::System;
    using ToolsHelper.SysLog;
    using ViewModel;
    #endregion

    /// <summary>
    /// Model for contacts.
    /// </summary>
    public class SMSContactModel : ViewModelBase
    {
        #region < Variables >

        /// <summary>The SMS chat item
        private SMSChatModel _smsChatItem;

        /// <summary>
        /// Gets or sets the SMS chat item.
        /// </summary>
        /// <value>
        /// The SMS chat item.
        /// </value>
        public SMSChatModel SmsChatItem
        {
            // Setting this raises no change notification. The wrapped properties below read
            // through to whatever item is held here.
            get { return _smsChatItem; }
            set { _smsChatItem = value; }
        }
        /// <summary>The is check
        private bool? _isCheck = false;
        /// <summary>The sort category
        private string _sortCategory = "";
        /// <summary>The date text
        private string _dateText = "";
        /// <summary>The service name
        private string _serviceName = "";
        /// <summary>The is new date
        private bool _isNewDate = true;
        #endregion

        #region < Create Instance >

        /// <summary>
        /// Initializes a new instance of the <see cref="SMSContactModel"/> class.
        /// </summary>
        public SMSContactModel(SMSChatModel smsChatItem)
        {
            // Most properties read straight from this item without a null check, so a null item
            // makes them throw.
            _smsChatItem = smsChatItem;
        }

        #endregion

        #region < Properties >

        /// <summary>
        /// Gets or sets the row identifier.
        /// </summary>
        /// <value>
        /// The row identifier.
        /// </value>
        public int RowId
        {
            get { return _smsChatItem.RowId; }
            set
            {
                // An equal value returns early, so setting the same value raises no change event.
                if (value == _smsChatItem.RowId)
                    return;
                _smsChatItem.RowId = value;
                OnPropertyChanged("RowId");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SMSContactModel" /> is check.
        /// </summary>
        /// <value>
        ///   <c>true</c> if check; otherwise, <c>false</c>.
        /// </value>
        public bool? IsCheck
        {
            get { return _isCheck; }
            set
            {
                // The tri-state value, including null, is copied to the chat item so its checked
                // state follows this row.
                _isCheck = value;

                if (SmsChatItem != null)
                {
                    SmsChatItem.IsChecked = IsCheck;
                }

                OnPropertyChanged("IsCheck");
            }
        }


        /// <summary>
        /// Gets or sets the name of the SMS.
        /// </summary>
        /// <value>
        /// The name of the SMS.
        /// </value>
        public string SMSName
        {
            // The name is stored on the chat item as ContactName; this wrapper holds no copy.
            get { return _smsChatItem.ContactName; }
            set
            {
                 if (value == _smsChatItem.ContactName)
                    return;
                _smsChatItem.ContactName = value;
                OnPropertyChanged("SMSName");
            }
        }
        /// <summary>
        /// Gets or sets the size of the total MSG.
        /// </summary>
        /// <value>
        /// The size of the total MSG.
        /// </value>
        public Int64 TotalMsgSize { get; set; }
        /// <summary>
        /// Gets or sets the total MSG count.
        /// </summary>
        /// <value>
        /// The total MSG count.
        /// </value>
        public Int32 TotalMsgCount { get; set; }
        /// <summary>Category  value</summary>
        private int _categoryVal;
        /// <summary>
        /// Gets or sets the category value.
        /// </summary>
        /// <value>
        /// The category value.
        /// </value>
        public int CategoryVal
        {
            get { return _categoryVal; }
            set
            {
                _categoryVal = value; OnPropertyChanged("CategoryVal");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleteData
        {
            // The value lives on the chat item, and the getter always reads it from there.
            get { return _smsChatItem.IsDeleteData; }
            set
            {
                if (_smsChatItem != null)
                {
                    _smsChatItem.IsDeleteData = value;
                }

                _isDeleteData = value;
                OnPropertyChanged("IsDeleteData");
            }
        }
        /// <summary>bool value to determine if the SMS data model has been deleted.</summary>
        private bool _isDeleteData;
        /// <summary>
        /// Gets or sets the sort category.
        /// </summary>
        /// <value>
        /// The sort category.
        /// </value>
        public string SortCategory
        {
            get { return _sortCategory; }
            set { _sortCategory = value; OnPropertyChanged("SortCategory"); }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        public string PhoneNumber
        {
            // Backed by the chat item's ChatIdentifier.
            get { return _smsChatItem.ChatIdentifier; }
            set
            {
                if (value == _smsChatItem.ChatIdentifier)
                    return;
                _smsChatItem.ChatIdentifier = value;
                OnPropertyChanged("PhoneNumber");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is new date.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is new date; otherwise, <c>false</c>.
        /// </value>
        public bool IsNewDate
        {
            get { return _isNewDate; }
            set
            {

                _isNewDate = value;
            }
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public Int64 Date
        {
            // The raw LastMsgDate timestamp as stored on the chat item, with no conversion here.
            get { return _smsChatItem.LastMsgDate; }
            set
            {
                if (value == _smsChatItem.LastMsgDate)
                    return;
                _smsChatItem.LastMsgDate = value;
                OnPropertyChanged("Date");
            }
        }

        /// <summary>The latest text message</summary>
        private string _lastestTextMessage;
        /// <summary>
        /// Gets or sets the date text.
        /// </summary>
        /// <value>
        /// The date text.
        /// </value>
        public string DateText
        {
            get { return _dateText; }
            set
            {
                _dateText = value; 
                OnPropertyChanged("DateText");
            }
        }

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName
        {
            // Read from the chat item's HandleService.
            get { return _smsChatItem.HandleService; }
            set
            {
                if (value == _smsChatItem.HandleService)
                    return;
                _serviceName = value;
                OnPropertyChanged("ServiceName");
            }
        }


        private byte[] _contactImageData;
        /// <summary>
        /// Gets or sets the contact image.
        /// </summary>
        /// <value>
        /// The contact image.
        /// </value>
        public byte[] ContactImageData
        {
            get {
                    return _contactImageData; 

            }
            // Raw image bytes. Setting them raises no change notification, so they must be in
            // place before the row is bound.
            set { _contactImageData = value;
            
            }

        }
        /// <summary>
        /// Gets or sets the latestet text message.
        /// </summary>
        /// <value>
        /// The latestet text message.
        /// </value>
        public string LastestTextMessage
        {
            get { return _lastestTextMessage; }
            set { _lastestTextMessage = value; OnPropertyChanged("LastestTextMessage"); }
        }
        /// <summary>Check Command</summary>
        private ICommand _clickCleanItemCheck;
  

        /// <summary>
        /// Gets or sets the click clean item check.
        /// </summary>
        /// <value>
        /// The click clean item check.
        /// </value>
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <returns></returns>
        public List<MessageModel> GetMessages(bool isNewDate)
        {
            // Builds time headers for the chat. The caller passes the epoch choice, and the
            // IsNewDate property is not consulted here.
            if (_smsChatItem.MsgModelList != null && _smsChatItem.MsgModelList.Count > 0)
            {
                // Sorting by MsgDate first makes the groups come out in time order, because
                // GroupBy keeps the order in which keys first appear.
                var sortList = _smsChatItem.MsgModelList.OrderBy(m => m.MsgDate).ToList();
                // Messages sharing the same MsgDateText form one group. Only the first message of
                // each group can receive a GroupMsgDate.
                var query = sortList.GroupBy(m => m.MsgDateText);

                // This is the date of the last group that got a header. Later groups are measured
                // against it.
                DateTime? preGroupDate = null;
                foreach (var group in query)
                {
                    var msgModel = group.First();
                    if (msgModel != null)
                    {
                        DateTime? groupDate = null;

                        try
                        {
                            // isNewDate chooses between the 2001-based and the 1970-based
                            // timestamp converter.
                            if (isNewDate)
                            {
                                groupDate = CommonTools.GetDateTimeFromTimeStamp2001(msgModel.MsgDate);
                            }
                            else
                            {
                                groupDate = CommonTools.GetDateTimeFromTimeStamp1970(msgModel.MsgDate);
                            }

                        }
                        catch (Exception)
                        {
                            // A timestamp the converter rejects leaves that group without a
                            // header, and the rest of the list is still processed.
                            groupDate = null;
                        }

                        if (groupDate != null)
                        {
                            if (preGroupDate == null)
                            {
                                preGroupDate = groupDate;
                            }
                            else
                            {
                                // Both dates are turned into spans of ticks so their absolute
                                // difference can be taken whichever comes first.
                                TimeSpan t1 = new TimeSpan(preGroupDate.Value.Ticks);
                                TimeSpan t2 = new TimeSpan(groupDate.Value.Ticks);
                                TimeSpan tsResult = t1.Subtract(t2).Duration();
                                // A group less than two hours from the last header gets no header
                                // of its own. For example, 1h59m gives Days 0 and Hours 1, so it
                                // is skipped, while 2h00m gives Hours 2 and starts a new header.
                                if (tsResult.Days <= 0 && tsResult.Hours <= 1)
                                {
                                    // A skipped group leaves preGroupDate unchanged, so later
                                    // groups are measured from the last shown header, not from the
                                    // group just skipped.
                                    continue;
                                }
                                else
                                {
                                    preGroupDate = groupDate;
                                }
                            }
                            // Only the first message of a headed group is stamped. Other messages
                            // keep their existing GroupMsgDate.
                            msgModel.GroupMsgDate = groupDate;
                        }



                    }
                }

                // The whole sorted list is returned, not just the group heads. The messages are
                // the same objects as in MsgModelList, so the stamped dates are also visible
                // there.
                return sortList;
            }

            // A chat with no messages, or a null list, gives null rather than an empty list, so
            // callers must check for null.
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Message Model
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.ViewModelBase" />
    public class SMSMessageModel : ViewModelBase
    {
        #region < Variables >

        /// <summary>The message
        private string _message = "";
        /// <summary>Message contains attachments</summary>
        private List<SMSAttachmentModel> _attachmentList = new List<SMSAttachmentModel>();
        /// <summary>The is read
        bool _isRead;
        /// <summary>The is send
        bool _isSend;

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        
        /// <summary>The horizontal text
        HorizontalAlignment _horizontalText;
        /// <summary>Service visibility</summary>
        private Visibility _serviceVisible = Visibility.Collapsed;
        /// <summary>Service name</summary>
        private string _serviceName = "";
        /// <summary>Service margin</summary>
        private Thickness _serviceThick = new Thickness(0);
        /// <summary>The date text
        private string _msgDateText = "";

        /// <summary>
        /// Gets or sets the service visible.
        /// </summary>
        /// <value>
        /// The service visible.
        /// </value>
        public Visibility ServiceVisible
        {
            get { return _serviceVisible; }
            set
            {
                _serviceVisible = value;
                OnPropertyChanged("ServiceVisible");
            }
        }
        /// <summary>Background color</summary>
        private string _backgroundColor = LangResManager.GetResourceValue("IMB_ListViewItem_BorderBrush_1");
        /// <summary>Panel visibility</summary>
        private Visibility _panelVisible;
        /// <summary>Panel thickness</summary>
        private Thickness _panelThickness = new Thickness(30, 10, 0, 10);
        /// <summary>Image path</summary>
        private ImageSource _imagePath;
        /// <summary>Group time visible</summary>
        private Visibility _groupTimeVisible;
        /// <summary>Group time margin</summary>
        private Thickness _groupTimeMargin = new Thickness(0);

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName
        {
            get { return _serviceName; }
            set
            {
                _serviceName = value;
                OnPropertyChanged("ServiceName");
            }
        }
        /// <summary>
        /// Gets or sets the service thickness.
        /// </summary>
        /// <value>
        /// The service thick.
        /// </value>
        public Thickness ServiceThick
        {
            get { return _serviceThick; }
            set
            {
                _serviceThick = value;
                OnPropertyChanged("ServiceThick");
            }
        }
        /// <summary>
        /// Gets or sets the message date text.
        /// </summary>
        /// <value>
        /// The message date text.
        /// </value>
        public string MsgDateText
        {
            get { return _msgDateText; }
            set
            {
                _msgDateText = value;
                OnPropertyChanged("MsgDateText");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read; otherwise, <c>false</c>.
        /// </value>
        public bool IsRead
        {
            get { return _isRead; }
            // Raises no change notification, so the value must be set before the item is bound.
            set { _isRead = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is send.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is send; otherwise, <c>false</c>.
        /// </value>
        public bool IsSend
        {
            get { return _isSend; }
            // Raises no change notification, so the value must be set before the item is bound.
            set { _isSend = value; }
        }
        /// <summary>
        /// Gets or sets the horizontal text.
        /// </summary>
        /// <value>
        /// The horizontal text.
        /// </value>
        public HorizontalAlignment HorizontalText
        {
            get { return _horizontalText; }
            set
            {
                _horizontalText = value;
                OnPropertyChanged("HorizontalText");
            }
        }
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// Gets or sets the panel visible.
        /// </summary>
        /// <value>
        /// The panel visible.
        /// </value>
        public Visibility PanelVisible
        {
            get { return _panelVisible; }
            set
            {
                _panelVisible = value;
                OnPropertyChanged("PanelVisible");
            }
        }

        /// <summary>
        /// Gets or sets the panel thickness.
        /// </summary>
        /// <value>
        /// The panel thickness.
        /// </value>
        public Thickness PanelThickness
        {
            get { return _panelThickness; }
            set
            {
                _panelThickness = value;
                OnPropertyChanged("PanelThickness");
            }
        }
        /// <summary>
        /// Gets or sets the image path.
        /// </summary>
        /// <value>
        /// The image path.
        /// </value>
        public ImageSource ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        /// <summary>
        /// Gets or sets the group time visible.
        /// </summary>
        /// <value>
        /// The group time visible.
        /// </value>
        public Visibility GroupTimeVisible
        {
            get { return _groupTimeVisible; }
            set
            {
                _groupTimeVisible = value;
                OnPropertyChanged("GroupTimeVisible");
            }
        }
        /// <summary>
        /// Gets or sets the group time margin.
        /// </summary>
        /// <value>
        /// The group time margin.
        /// </value>
        public Thickness GroupTimeMargin
        {
            get { return _groupTimeMargin; }
            set
            {
                _groupTimeMargin = value;
                OnPropertyChanged("GroupTimeMargin");
            }
        }
        /// <summary>
        /// Gets or sets the attachment list.
        /// </summary>
        /// <value>
        /// The attachment list.
        /// </value>
        public List<SMSAttachmentModel> AttachmentList
        {
            // Replacing the list raises a change. Adding to the existing List does not, because
            // List<T> is not observable.
            get { return _attachmentList; }
            set
            {
                _attachmentList = value;
                OnPropertyChanged("AttachmentList");
            }
        }
        #endregion
    }

    /// <summary>
    /// Message attachment
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.ViewModelBase" />
    public class SMSAttachmentModel : ViewModelBase
    {
        #region < Variables >

        /// <summary>Attachment source</summary>
        BitmapSource _attachmentSource;
        /// <summary>Horizontal position</summary>
        HorizontalAlignment _horizontalImage;
        /// <summary>Image margin</summary>
        private Thickness _imageMargin = new Thickness(0);
        /// <summary>Full file path</summary>
        private string _filePath = "";

        /// <summary>
        /// Gets the attachment source.
        /// </summary>
        /// <value>
        /// The attachment source.
        /// </value>
        public BitmapSource AttachmentSource
        {
            get { return _attachmentSource; }
            set
            {
                _attachmentSource = value;
                OnPropertyChanged("AttachmentSource");
            }
        }

        /// <summary>
        /// Gets the horizontal image.
        /// </summary>
        /// <value>
        /// The horizontal image.
        /// </value>
        public HorizontalAlignment HorizontalImage
        {
            get { return _horizontalImage; }
            set
            {
                _horizontalImage = value;
                OnPropertyChanged("HorizontalImage");
            }
        }

        /// <summary>
        /// Gets or sets the image frame.
        /// </summary>
        /// <value>
        /// The image frame.
        /// </value>
        public Thickness ImageMargin
        {
            get { return _imageMargin; }
            set
            {
                _imageMargin = value;
                OnPropertyChanged("ImageMargin");
            }
        }


        /// <summary>
        /// Gets or sets the full file path.
        /// </summary>
        /// <value>
        /// The full file path.
        /// </value>
        public string FilePath
        {
            get { return _filePath; }
            // Raises no change notification.
            set { _filePath = value; }
        }
        #endregion
    }
}
