/*
 * Holds the display state of one row in the SMS detail list, where a message and each of its
 * attachment files use this same row type in one flat collection. IsAttachment and ListItemType
 * tell the two kinds of row apart. An attachment row points at its message through PrentId, which
 * holds that message's RowID. IsChecked has three states: true, false, or null when only some of a
 * message's attachment rows are checked. Setters that call OnPropertyChanged pass their own
 * property name; the others only store the value.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using AttachmentModel = PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB.SMSAttachment;
using System.Windows;
using System.Windows.Media.Imaging;




namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class MessageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only on message rows; attachment rows leave it null and carry AttachItem instead.
        /// </summary>
        private MessageModel _msgItem = null;
        /// <summary>
        /// Set only on attachment rows; several rows can share one attachment entity, one row for
        /// each of its detail files.
        /// </summary>
        private AttachmentModel _attachItem = null;
        private int _rowID = 0; //与MsgID或者AttachmentID的值一样
        /// <summary>
        /// Nullable so a message row can show a partial state; attachment rows are only ever given
        /// true or false.
        /// </summary>
        private bool? _isChecked = false;
        private string _msgText = "";
        private string _msgDate = "";
        private long _msgReadDate = 0;
        private long _msgSize = 0;
        private bool _isExpand = true;
        /// <summary>
        /// Stays 0 on message rows, so a lookup by a parent id of 0 also matches every message row.
        /// </summary>
        private int _prentId = 0;
        private bool _isAttachment = false;
        /// <summary>
        /// Starts at Visibility.Visible, the enum's first value, until the row is built.
        /// </summary>
        private Visibility _isPrentCheck;
        private Visibility _isChildCheck = Visibility.Collapsed;
        private BitmapSource _msgIconSource = null;
        private Visibility _attachVisibility = Visibility.Collapsed;
        private ListItemType _listItemType;
        /// <summary>
        /// Also starts at Visibility.Visible, so attachment rows show until
        /// ControlChildListViewShow changes them.
        /// </summary>
        private Visibility _listItemVisibility;
        private string _buttonStyleName = "DetailUpBtnStyle";

        /// <summary>
        /// 消息Item实体
        /// </summary>
        public MessageModel MsgItem
        {
            get { return _msgItem; }
            set { _msgItem = value; }
        }

        /// <summary>
        /// 附件实体
        /// </summary>
        public AttachmentModel AttachItem
        {
            get { return _attachItem; }
            set { _attachItem = value; }
        }

        /// <summary>
        /// 主键ID
        /// </summary>
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            // Only the row changes here; the caller writes the same value to the backing message
            // or attachment entity itself.
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// 显示的信息或者附件名称
        /// </summary>
        public string MsgText
        {
            get { return _msgText; }
            set { _msgText = value; OnPropertyChanged("MsgText"); }
        }

        /// <summary>
        /// 显示的日期文本
        /// </summary>
        public string MsgDate
        {
            get { return _msgDate; }
            set { _msgDate = value; OnPropertyChanged("MsgDate"); }
        }
        /// <summary>
        /// 已读标识数字
        /// </summary>
        public long MsgReadDate
        {
            get { return _msgReadDate; }
            set { _msgReadDate = value; OnPropertyChanged("MsgReadDate"); }
        }

        /// <summary>
        /// 信息大小
        /// </summary>
        public long MsgSize
        {
            get { return _msgSize; }
            // Message rows carry their text size plus the size of all their attachments;
            // attachment rows carry one file's size.
            set { _msgSize = value; OnPropertyChanged("MsgSize"); }
        }

        /// <summary>
        /// 是否已展开
        /// </summary>
        public bool IsExpand
        {
            get { return _isExpand; }
            set { _isExpand = value; }
        }

        /// <summary>
        /// 记录父条目的ID
        /// </summary>
        public int PrentId
        {
            get { return _prentId; }
            set { _prentId = value; }
        }

        /// <summary>
        /// 判断是否为附件
        /// </summary>
        public bool IsAttachment
        {
            get { return _isAttachment; }
            set { _isAttachment = value; }
        }
        /// <summary>
        /// 父条目选项框可见性
        /// </summary>
        public Visibility IsPrentCheck
        {
            get { return _isPrentCheck; }
            set { _isPrentCheck = value; OnPropertyChanged("IsPrentCheck"); }
        }
        /// <summary>
        /// 子条目选项框可见性
        /// </summary>
        public Visibility IsChildCheck
        {
            get { return _isChildCheck; }
            set { _isChildCheck = value; OnPropertyChanged("IsChildCheck"); }
        }
        /// <summary>
        /// 发送状态图标
        /// </summary>
        public BitmapSource MsgIconSource
        {
            get { return _msgIconSource; }
            // Holds one of the two icons shared by the detail view-model, chosen by the message's
            // IsRead flag; attachment rows keep null.
            set { _msgIconSource = value; OnPropertyChanged("MsgIconSource"); }
        }
        /// <summary>
        /// 附件图标可见性
        /// </summary>
        public Visibility AttachVisibility
        {
            get { return _attachVisibility; }
            set { _attachVisibility = value; OnPropertyChanged("AttachVisibility"); }
        }

        /// <summary>
        /// 判断是信息还是附件
        /// </summary>
        public ListItemType ListItemType
        {
            get { return _listItemType; }
            set { _listItemType = value; }
        }
        /// <summary>
        /// 子条目Listview的可见性
        /// </summary>
        public Visibility ListItemVisibility
        {
            get { return _listItemVisibility; }
            set { _listItemVisibility = value; OnPropertyChanged("ListItemVisibility"); }
        }

        /// <summary>
        /// 按钮显示样式
        /// </summary>
        public string ButtonStyleName
        {
            get { return _buttonStyleName; }
            set { _buttonStyleName = value; OnPropertyChanged("ButtonStyleName"); }
        }
    }
}
