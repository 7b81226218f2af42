/*
 * Builds the detail list for one chat and keeps its check state: a flat collection in which each
 * message row is followed by one row per attachment detail file. The constructor copies the chat's
 * check state onto the messages, fills the collection and sets the header state. The public check
 * methods update rows and their backing entities, then recompute counts and size through
 * UpdateCheckedItemStatisticsInfo. That method writes the totals back to the chat record and asks
 * the parent SMSViewModel to refresh its own check state. The per-item check methods also
 * recompute the header through ControlAllCheckBox.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using AttachmentModel = PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB.SMSAttachment;
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PhoneCleanUI.Command;
using System.Threading;
using System.Windows.Threading;




namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class SMSDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The source messages, kept as given; they are read directly only for the first
        /// statistics.
        /// </summary>
        private List<MessageModel> _msgList = null;
        private ObservableCollection<MessageViewModel> _msgVMCollection = new ObservableCollection<MessageViewModel>();
        /// <summary>
        /// Either this or the chat record may be null, and every write-back to them checks for that
        /// first.
        /// </summary>
        private SMSViewModel _smsVM = null;
        private SMSDataModel _smsDataItem = null;
        private int _messageCount = 0;  //信息数
        private int _attachmentCount = 0; //附件数
        private long _totalSize = 0;    //总大小
        private bool _allChecked = false;   //是否存在选中项
        /// <summary>
        /// Copied from the chat record at construction and applied to every message unless it is
        /// null.
        /// </summary>
        private bool? _isChatCheck = false; //控制全局状态使用
        private Visibility _attTextVisible;
        private BitmapSource _sendIcon;
        private BitmapSource _readIcon;
        /// <summary>
        /// Scratch outputs for the ref parameters of FileSizeConvert, copied into SizeResult and
        /// SizeUnitChar.
        /// </summary>
        private string sizeresult = "";
        private string sizechar = "";
        private string _sizeResult = "0";
        private string _sizeUnitChar = "";
        private string _contactName = "";
        private ICommand _backCommand = null;

        /// <summary>
        /// 信息数
        /// </summary>
        public int MessageCount
        {
            get { return _messageCount; }
            set { _messageCount = value; OnPropertyChanged("MessageCount"); }
        }
        /// <summary>
        /// 附件数
        /// </summary>
        public int AttachmentCount
        {
            get { return _attachmentCount; }
            set { _attachmentCount = value; OnPropertyChanged("AttachmentCount"); }
        }
        /// <summary>
        /// 总大小
        /// </summary>
        public long TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; OnPropertyChanged("TotalSize"); }
        }
        public string SizeResult
        {
            get { return _sizeResult; }
            set { _sizeResult = value; OnPropertyChanged("SizeResult"); }
        }
        public string SizeUnitChar
        {
            get { return _sizeUnitChar; }
            set { _sizeUnitChar = value; OnPropertyChanged("SizeUnitChar"); }
        }
        /// <summary>
        /// 全选标识
        /// </summary>
        public bool AllChecked
        {
            get { return _allChecked; }
            set { _allChecked = value; OnPropertyChanged("AllChecked"); }
        }
        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; OnPropertyChanged("ContactName"); }
        }
        /// <summary>
        /// 附件文字的可见性
        /// </summary>
        public Visibility AttTextVisible
        {
            get { return _attTextVisible; }
            set { _attTextVisible = value; OnPropertyChanged("AttTextVisible"); }
        }
        public BitmapSource SendIcon
        {
            get { return _sendIcon; }
            set { _sendIcon = value; OnPropertyChanged("SendIcon"); }
        }
        public BitmapSource ReadIcon
        {
            get { return _readIcon; }
            set { _readIcon = value; OnPropertyChanged("ReadIcon"); }
        }
        /// <summary>
        /// 存放聊天记录实体集合
        /// </summary>
        public ObservableCollection<MessageViewModel> MsgVMCollection
        {
            get { return _msgVMCollection; }
            set { _msgVMCollection = value; OnPropertyChanged("MsgVMCollection"); }
        }



        public SMSDetailViewModel(List<MessageModel> MessageList, SMSViewModel smsVM, SMSDataModel SmsDataItem)
        {
            _msgList = MessageList;
            _smsVM = smsVM;
            _smsDataItem = SmsDataItem;
            // The unit is set before any statistics, so an empty list still shows a unit next to
            // the starting "0".
            SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");

            if (_smsDataItem != null)
            {
                _isChatCheck = _smsDataItem.IsChecked;
                ContactName = _smsDataItem.ContactName;

                // Icons are loaded only when there is a chat record; without one, every message
                // row gets a null icon.
                SendIcon = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/OtherImage/message_send.png"));
                ReadIcon = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/OtherImage/message_accept.png"));
            }

            CreateMsgViewModelCollection();
        }

        /// <summary>
        /// 创建显示界面的聊天内容集合
        /// </summary>
        private void CreateMsgViewModelCollection()
        {
            // A null or empty list leaves the collection empty and skips the statistics and the
            // header update.
            if (_msgList != null && _msgList.Count > 0)
            {
                // Counts come from the source list before any row exists, so AttachmentCount is
                // already set when IsShowAttchment reads it.
                StatisticsMessageInfo();
                IsShowAttchment();

                foreach (MessageModel msgItem in _msgList)
                {
                    MessageViewModel messageVM = new MessageViewModel();
                    messageVM.MsgItem = msgItem;
                    messageVM.RowID = msgItem.RowId;
                    // An indeterminate (null) chat state keeps each message's own tick.
                    messageVM.IsChecked = _isChatCheck ?? msgItem.IsChecked;
                    // Writes the resolved state back so the entity and the row agree from the
                    // start.
                    msgItem.IsChecked = messageVM.IsChecked;
                    messageVM.MsgText = msgItem.MsgText;
                    messageVM.MsgDate = msgItem.MsgDateText;
                    messageVM.MsgReadDate = msgItem.MsgReadDate;
                    messageVM.IsChildCheck = Visibility.Collapsed;
                    messageVM.IsPrentCheck = Visibility.Visible;
                    messageVM.IsAttachment = false;

                    if (msgItem.IsRead)
                        messageVM.MsgIconSource = this.ReadIcon;
                    else
                        messageVM.MsgIconSource = this.SendIcon;

                    if (msgItem.IsAttachments)
                        messageVM.AttachVisibility = Visibility.Visible;
                    else
                        messageVM.AttachVisibility = Visibility.Collapsed;

                    messageVM.ListItemType = ListItemType.Message;
                    // For example, 200 bytes of text and 3000 bytes of attachments give a row size
                    // of 3200.
                    messageVM.MsgSize = msgItem.TextMsgSize + msgItem.AttachmentSize;

                    _msgVMCollection.Add(messageVM);

                    // Attachment rows are added right after their message, so each message is
                    // followed by its children in the collection.
                    CreateAttachmentViewModel(msgItem, messageVM.IsChecked);
                }

                // The header state is worked out only after every row, children included, has been
                // added.
                ControlAllCheckBox();
            }

        }
        /// <summary>
        /// Adds one row for each detail file of each attachment, all tied to the message through
        /// PrentId; an attachment with no details adds no row. All rows for one attachment share
        /// its RowID and its entity.
        /// </summary>
        private void CreateAttachmentViewModel(MessageModel MessageItem, bool? IsChecked)
        {
            if (MessageItem.AttachmentList != null && MessageItem.AttachmentList.Count > 0)
            {
                foreach (AttachmentModel attachItem in MessageItem.AttachmentList)
                {
                    if (attachItem.AttachDetailList.Count > 0)
                    {
                        foreach (AttachDetailModel item in attachItem.AttachDetailList)
                        {
                            MessageViewModel messageVM = new MessageViewModel();
                            messageVM.AttachItem = attachItem;
                            messageVM.IsAttachment = true;
                            //项的选中状态受消息项选中状态的控制
                            if (IsChecked.HasValue)
                                messageVM.IsChecked = IsChecked.Value;
                            else
                                messageVM.IsChecked = false;
                            // A null (partial) message state becomes false for its children, and
                            // the attachment entity takes the same value.
                            attachItem.IsChecked = messageVM.IsChecked.Value;

                            messageVM.IsPrentCheck = Visibility.Collapsed;
                            messageVM.IsChildCheck = Visibility.Visible;
                            messageVM.RowID = attachItem.RowID;
                            messageVM.ListItemType = ListItemType.Attachment;
                            messageVM.MsgText = item.FileName;
                            messageVM.MsgSize = item.FileSize;
                            messageVM.PrentId = MessageItem.RowId;

                            _msgVMCollection.Add(messageVM);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 控制附件是否显示
        /// </summary>
        private void IsShowAttchment()
        {
            if (AttachmentCount > 0)
                AttTextVisible = Visibility.Visible;
            else
                AttTextVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// 根据选中项的情况计算并更新信息统计
        /// </summary>
        private void UpdateCheckedItemStatisticsInfo()
        {
            // Selects message rows that are checked or partial (null); a partial message counts as
            // a whole message and adds its whole MsgSize to the total.
            IEnumerable<MessageViewModel> listItemVMList = from m in _msgVMCollection where m.IsAttachment == false && (m.IsChecked.HasValue && m.IsChecked.Value == true || !m.IsChecked.HasValue) select m;

            if (listItemVMList != null && listItemVMList.Count() > 0)
            {
                MessageCount = listItemVMList.Count();

                int attCount = 0;
                // Attachments are counted only under selected messages that show the attachment
                // icon, and only child rows whose IsChecked is true. Example: message A checked
                // with 2 checked files and message B partial with 1 of 3 files checked give
                // MessageCount 2 and AttachmentCount 3.
                IEnumerable<MessageViewModel> AttList = from ls in listItemVMList where ls.AttachVisibility == Visibility.Visible select ls;
                if (AttList != null && AttList.Count() > 0)
                {
                    foreach (MessageViewModel item in AttList)
                    {
                        IEnumerable<MessageViewModel> childCount = from p in _msgVMCollection where p.PrentId == item.RowID && p.IsChecked.HasValue && p.IsChecked.Value == true select p;
                        if (childCount != null)
                            attCount += childCount.Count();
                    }
                }
                AttachmentCount = attCount;

                TotalSize = listItemVMList.Sum(m => m.MsgSize);
                ConvertMessageSize(TotalSize);

            }
            else
            {
                MessageCount = 0;
                AttachmentCount = 0;
                TotalSize = 0;
                ConvertMessageSize(TotalSize);
            }

            //在此控制附件显示
            IsShowAttchment();   //附件显示状态
            // The totals go to both the clean fields and the display fields of the chat record,
            // then the parent refreshes; nothing is written when either one is null.
            if (_smsDataItem != null && _smsVM != null)
            {
                _smsDataItem.CleanMsgSize = TotalSize;
                _smsDataItem.CleanMsgCount = MessageCount;
                _smsDataItem.MessageCount = MessageCount;
                _smsDataItem.MessageSize = TotalSize;

                _smsVM.ControlAllCheckState();
            }
        }

        /// <summary>
        /// 统计聊天信息
        /// </summary>
        private void StatisticsMessageInfo()
        {
            // Counts every message in the source list, whatever its check state; later updates
            // count only the selected rows.
            MessageCount = _msgList.Count;

            AttachmentCount = _msgList.Sum(m => m.AttachmentCount);

            TotalSize = _msgList.Sum(m => m.TotalSize);
            ConvertMessageSize(TotalSize);
        }

        /// <summary>
        /// 转换大小为友好文本
        /// </summary>
        /// <param name="totalSize"></param>
        private void ConvertMessageSize(long totalSize)
        {
            // A size of zero or less shows "0" with the default unit and does not call the
            // converter.
            if (totalSize > 0)
            {
                ToolsHelpeView.FileSizeConvert(totalSize, 2, ref sizeresult, ref sizechar);
                SizeResult = sizeresult;
                SizeUnitChar = sizechar;
            }
            else
            {
                SizeResult = "0";
                SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");
            }
        }

        /// <summary>
        /// 控制所有的选项
        /// </summary>
        /// <param name="isChecked"></param>
        public void ControlListViewCheckedState(bool isChecked)
        {
            // Sets every row and its entity to one value. AllChecked changes only when there are
            // rows, but the statistics and the chat record are updated either way.
            if (_msgVMCollection != null && _msgVMCollection.Count > 0)
            {
                foreach (MessageViewModel item in _msgVMCollection)
                {
                    if (item.ListItemType == ListItemType.Message)
                        item.MsgItem.IsChecked = isChecked;
                    else if (item.ListItemType == ListItemType.Attachment)
                        item.AttachItem.IsChecked = isChecked;

                    item.IsChecked = isChecked;
                }
                AllChecked = isChecked;
            }

            UpdateCheckedItemStatisticsInfo();   //统计及大小计算

            //设置评定类控件的状态
            if (_smsVM != null && _smsDataItem != null)
            {
                _smsDataItem.IsChecked = isChecked;
                _smsVM.ControlAllCheckState();
            }
        }

        /// <summary>
        /// 控制头条目选项框
        /// </summary>
        private void ControlAllCheckBox()
        {
            // Counts rows of both kinds whose IsChecked is true; a partial (null) message is not
            // counted. The query is deferred, so each Count() walks the collection again. Example:
            // 4 rows with 3 true and 1 null give the partial chat state.
            IEnumerable<MessageViewModel> ItemVMList = from m in _msgVMCollection where m.IsChecked.HasValue && m.IsChecked.Value == true select m;
            if (ItemVMList != null && ItemVMList.Count() > 0)
            {
                // When every row is checked, the header and the chat record become true, and the
                // method returns before AllChecked is reset below.
                if (ItemVMList.Count() == _msgVMCollection.Count)
                {
                    AllChecked = true;
                    // The chat record and the list view are updated only when they are present.
                    if (_smsDataItem != null)
                        _smsDataItem.IsChecked = true;
                    if (_smsVM != null)
                        _smsVM.ControlAllCheckState();
                    return;
                }
                else if (ItemVMList.Count() > 0)//不是全部选中，则要取消全选框
                {
                    // When only some rows are checked, the chat record is set to null, its partial
                    // state.
                    if (_smsDataItem != null)
                        _smsDataItem.IsChecked = null;
                    if (_smsVM != null)
                        _smsVM.ControlAllCheckState();
                }
                else//表示全没选中
                {
                    if (_smsVM != null)
                        _smsVM.IsAllCheck = false;
                    if (_smsDataItem != null)
                        _smsDataItem.IsChecked = false;
                }
                AllChecked = false;
            }
            else
            {
                // When no row is checked, the parent's select-all flag and the chat record are
                // both cleared.
                if (_smsVM != null)
                    _smsVM.IsAllCheck = false;
                if (_smsDataItem != null)
                    _smsDataItem.IsChecked = false;
                AllChecked = false;
            }
        }

        /// <summary>
        /// 控制子条目Listview的展现
        /// </summary>
        /// <param name="PrentID"></param>
        public void ControlChildListViewShow(int PrentID, Visibility visibility)
        {
            // Rows match by PrentId, so only attachment rows of that message are affected, unless
            // the id is 0, which every message row also holds.
            IEnumerable<MessageViewModel> ItemVMList = from m in _msgVMCollection where m.PrentId == PrentID select m;
            if (ItemVMList != null && ItemVMList.Count() > 0)
            {
                foreach (MessageViewModel item in ItemVMList)
                {
                    item.ListItemVisibility = visibility;
                }
            }
        }

        /// <summary>
        /// 控制子条目选项
        /// </summary>
        /// <param name="PrentID"></param>
        public void ControlChildCheckBox(int PrentID, bool IsCheck)
        {
            // Sets each child row and its attachment entity. The parent message row's own
            // three-way state is left to ControlPrentCheckBox.
            IEnumerable<MessageViewModel> ItemVMList = from m in _msgVMCollection where m.PrentId == PrentID select m;
            if (ItemVMList != null && ItemVMList.Count() > 0)
            {
                foreach (MessageViewModel item in ItemVMList)
                {
                    item.AttachItem.IsChecked = IsCheck;
                    item.IsChecked = IsCheck;
                }
            }
            ControlAllCheckBox();

            UpdateCheckedItemStatisticsInfo();   //统计及大小计算
        }

        /// <summary>
        /// 控制父条目选项
        /// </summary>
        /// <param name="PrentID"></param>
        public void ControlPrentCheckBox(int PrentID)
        {
            // The parent is found by RowID, and the first match in collection order is used.
            IEnumerable<MessageViewModel> ItemVMList = from m in _msgVMCollection where m.RowID == PrentID select m;
            IEnumerable<MessageViewModel> childItems = from m in _msgVMCollection where m.PrentId == PrentID select m;

            // With no children the parent row is left as it is, but the header and the statistics
            // are still recomputed.
            if (childItems != null && childItems.Count() > 0)
            {
                MessageViewModel prentVM = ItemVMList.First();
                IEnumerable<MessageViewModel> checkedItems = from c in childItems where c.IsChecked.HasValue && c.IsChecked.Value == true select c;
                // Example: 3 of 3 children checked gives true, 1 of 3 gives null, and 0 gives
                // false.
                if (checkedItems.Count() == childItems.Count())
                    prentVM.IsChecked = true;
                else if (checkedItems.Count() > 0)
                    prentVM.IsChecked = null;
                else
                    prentVM.IsChecked = false;

                prentVM.MsgItem.IsChecked = prentVM.IsChecked;
            }

            ControlAllCheckBox();

            UpdateCheckedItemStatisticsInfo();   //统计及大小计算
        }

        public ICommand BackCommand
        {
            get
            {
                // A new RelayCommand that calls BackPageUp is built on each read of the property.
                return new RelayCommand((param) =>
                {
                    BackPageUp();
                });
            }
            set
            {
                _backCommand = value;
            }
        }

        private void BackPageUp()
        {
            if (_smsVM != null)
            {
                // The chat info is recounted on a new thread, and the view goes back at once
                // without waiting for that thread.
                Thread childThread = new Thread(() =>
                {
                    _smsVM.ComputeChatMessageInfo();
                });
                childThread.Start();
                _smsVM.BackToCurrentView();
            }
        }
    }
}
