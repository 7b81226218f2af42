/*
 * Shows the mail messages found for one scanned junk item as checkable rows, and keeps the parent
 * item's count, size and tri-state check in step with them. CreateInitData copies every message of
 * the parent's mail models into _mailMsgList but builds rows for at most the first 301.
 * ChangeWebEmailListData appends the following messages in pages of 300, by index, which relies on
 * the rows and _mailMsgList having the same order. Each row keeps its check state on its
 * MailMessage. A row click goes through the private ChangeCheckBoxState. A parent toggle goes
 * through the threaded override, which also marks messages that have no row yet once 300 or more
 * rows exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using ToolsHelper;
using ToolsHelper.SysLog;
 
using PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    /// <summary>
    /// ParentItemVM must be set before any method here is used. CreateInitData returns at once
    /// without it, and the other methods read it directly.
    /// </summary>
    public class WebEmailDetailViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// The parent's mail models as read by the last CreateInitData call. A parent toggle uses
        /// them again to reach messages beyond the shown rows.
        /// </summary>
        List<MailModel> _mailModelList;
        /// <summary>
        /// Flat list of every message from all mail models, in model order; row i of MailDataList
        /// shows message i.
        /// </summary>
        List<MailMessage> _mailMsgList = new List<MailMessage>();

        /// <summary>
        /// Serialises the parent-toggle worker threads so that two toggles apply one after the
        /// other instead of interleaving their row updates.
        /// </summary>
        object lockParentChecked = new object();
        /// <summary>
        /// Header check box, assigned from outside. Every update checks it for null before use.
        /// </summary>
        public CheckBox _allDetailCheckBox;
        ObservableCollection<MailDetailModel> _mailDataList = new ObservableCollection<MailDetailModel>();
        public ObservableCollection<MailDetailModel> MailDataList
        {
            get { return _mailDataList; }
            set
            {
                _mailDataList = value;
                OnPropertyChanged("MailDataList");
            }
        }

        //共享数据源
        public void CreateInitData()
        {
            if (null == ParentItemVM)
            {
                return;
            }
            // Clearing keeps rows and messages from a previous call from being added twice.
            if (null != MailDataList && MailDataList.Count > 0)
            {
                MailDataList.Clear();
            }
            _mailMsgList.Clear();
            _mailModelList = ParentItemVM.DeviceItemJunk.MailModelList;
            if (_mailModelList != null && _mailModelList.Count > 0)
            {
                int count = 0;
                SetShowNoDataBorder(ParentItemVM.ScanName, true);
                foreach (MailModel mailModelItem in _mailModelList)
                {
                    List<MailMessage> msgList = mailModelItem.MailMsgList ;
                   
                    if (null != msgList && msgList.Count > 0)
                    {
                        foreach (MailMessage mailMsg in msgList)
                        {
                            _mailMsgList.Add(mailMsg);
                        }
                        // Rows are built in a second pass so that the limit below stops only the
                        // rows, while every message still goes into _mailMsgList.
                        foreach (MailMessage mailMsg in msgList)
                        {
                            // count runs across all models, so at most 301 rows are built in total
                            // (count 0 through 300). Once it passes 300, the inner loop of each
                            // later model breaks at its first message.
                            if (count > 300)
                            {
                                break;
                            }
                            MailDetailModel mailvm = new MailDetailModel();
                            mailvm.MailSize = mailMsg.MailSize;
                            // MailMessage must be set before IsCheck, because the IsCheck getter
                            // reads from the message and the setter writes through only when a
                            // message is present.
                            mailvm.MailMessage = mailMsg;
                            mailvm.IsChildData = true;
                            mailvm.RowHeight = 50;
                            // A partly checked parent (null) keeps each message's own state. A
                            // fully checked or fully unchecked parent forces its value onto every
                            // row.
                            if (!ParentItemVM.IsCheck.HasValue)
                            {
                                mailvm.IsCheck = mailMsg.IsChecked;
                            }
                            else
                            {
                                mailvm.IsCheck = ParentItemVM.IsCheck.Value;
                            }
                            if (!string.IsNullOrEmpty(mailMsg.Subject))
                            {
                                mailvm.Subject = mailMsg.Subject;
                            }
                            else
                            {
                                mailvm.Subject = "";
                            }
                           
                            mailvm.FromEmailAddress = mailMsg.FromEmail;
                            if (string.IsNullOrEmpty(mailMsg.ToEmail))
                            {
                                 // Without a ToEmail the recipient is cut from MailTo, from the
                                 // first double quote up to the first colon. For "\"a\":b" that
                                 // gives "\"a\"" (index 0, length 3). If either character is
                                 // missing, or the colon comes first, the whole MailTo is used.
                                 string mailTo = CutMailTo(mailMsg.MailTo);
                                mailvm.ToEmailAddress = mailTo;
                            }
                            else
                            {
                                 mailvm.ToEmailAddress = mailMsg.ToEmail;
                            }
                           
                            mailvm.ReceivedDate = mailMsg.ReceivedDateStr;
                            mailvm.EmailType = mailMsg.EmailDBType;
                            mailvm.ParentContentVisible = Visibility.Collapsed;
                            mailvm.ChildContentVisible = Visibility.Visible;
                            // The command hands this row to the private ChangeCheckBoxState, which
                            // adjusts the parent's totals according to the row's IsCheck value.
                            mailvm.ClickCleanItemCheck = new RelayCommand((parameter) =>
                                {
                                    ChangeCheckBoxState(mailvm);
                                });
                            MailDataList.Add(mailvm);
                            count++;
                        }
                    }
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
            // Counts only the rows built so far (at most 301), not every message in _mailMsgList.
            // CleanFileSize is left unchanged here.
            IEnumerable<MailDetailModel> query = MailDataList.Where(p => p.IsCheck == true);
            ParentItemVM.CleanFileCount = query.Count();
             
        }

        /// <summary>
        ///邮箱的单个checkBx选择
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            // The work runs on a new thread, so this method returns before any row changes. The
            // lock makes parallel toggles run one after another.
            Thread fileThread = new Thread(new ThreadStart(() =>
                {
                    lock (lockParentChecked)
                    {
                        // A parent check that is null or true selects everything; only false
                        // clears. For example, a null parent gives true.
                        bool checkBoxStatus = !parentState.IsCheck.HasValue || parentState.IsCheck.Value;
                        // Toggles that belong to other junk items are ignored by this view.
                        if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                        {
                            List<MailDetailModel> rows = null;
                            // The row list is copied on the UI thread, so the worker loops over a
                            // snapshot rather than the live collection.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    rows = MailDataList.ToList();
                                }));
                            foreach (MailDetailModel mailModel in rows)
                            {
                                mailModel.IsCheck = checkBoxStatus;
                            }
                            //设置数据
                            if (MailDataList.Count >= 300)
                            {
                                foreach (MailModel mailModelItem in _mailModelList)
                                {
                                    List<MailMessage> msgList = mailModelItem.MailMsgList;
                                    if (null != msgList && msgList.Count > 0)
                                    {
                                        foreach (MailMessage mailMsg in msgList)
                                        {
                                            mailMsg.IsChecked = checkBoxStatus;
                                        }
                                    }
                                }
                            }

                            // The header box is a UI element, so it is set through the application
                            // dispatcher.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (null != _allDetailCheckBox)
                                    {
                                        _allDetailCheckBox.IsChecked = checkBoxStatus;
                                    }
                                }));

                        }
                    }
                }));
            fileThread.Start();
        }

        /// <summary>
        /// Adds or subtracts the row's MailSize and one file from the parent's totals, depending on
        /// the row's current state. It then derives the parent's tri-state check from all shown
        /// rows.
        /// </summary>
        private void ChangeCheckBoxState(MailDetailModel fileItemVM)
        {
            if (false == fileItemVM.IsCheck)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.MailSize;
                ParentItemVM.CleanFileCount--;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.MailSize;
                ParentItemVM.CleanFileCount++;
            }
            // Rows must hold true or false here, because casting a null bool? to bool throws
            // InvalidOperationException.
            List<MailDetailModel> items = MailDataList.ToList().FindAll(
               delegate(MailDetailModel itemFile)
               {
                   return (bool)itemFile.IsCheck;
               });

            int checkCount = null != items ? items.Count() : 0;
            // Example with 301 rows: 301 checked gives true, 0 gives false and 150 gives null. An
            // empty list counts as all checked, because 0 equals 0 in this first test.
            if (checkCount == MailDataList.Count())
            {
                ParentItemVM.IsCheck = true;
                if (null != _allDetailCheckBox)
                {
                    _allDetailCheckBox.IsChecked = true;
                }
            }
            else if (checkCount == 0)
            {
                ParentItemVM.IsCheck = false;
                if (null != _allDetailCheckBox)
                {
                    _allDetailCheckBox.IsChecked = false;
                }

            }
            else if (checkCount < MailDataList.Count() && checkCount != 0)
            {
                ParentItemVM.IsCheck = null ;
                if (null != _allDetailCheckBox)
                {
                    _allDetailCheckBox.IsChecked = null;
                }
            }
        }
       
        private static string CutMailTo(string mailTo)
        {
            int quote = mailTo.IndexOf('"');
            int colon = mailTo.IndexOf(':');
            // A missing colon gives -1, which is below any quote that was found, so this single
            // test also covers that case.
            if (quote < 0 || colon < quote)
            {
                return mailTo;
            }
            return mailTo.Substring(quote, colon - quote);
        }

        /// <summary>
        /// Number of rows that each ChangeWebEmailListData call adds.
        /// </summary>
        private int pageSize = 300;
        /// <summary>
        /// Appends the next pageSize messages after the last shown row. Example: with 301 rows and
        /// 1000 messages it adds messages 301 to 600. Once totalCount reaches _mailMsgList.Count,
        /// the remaining iterations add nothing.
        /// </summary>
        public void ChangeWebEmailListData()
        {
            // i is fixed from the row count at entry, so rows added during the loop don't move the
            // end point.
            for (int i = MailDataList.Count + pageSize, totalCount = MailDataList.Count; totalCount < i; totalCount++)
            {
                if (totalCount < _mailMsgList.Count)
                {
                    MailMessage mailMsg = _mailMsgList[totalCount];
                    MailDetailModel itemdata = new MailDetailModel();
                    itemdata.MailMessage = mailMsg;
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = mailMsg.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    itemdata.MailSize = mailMsg.MailSize;
                    itemdata.IsChildData = true;
                    itemdata.RowHeight = 50;
                    if (!string.IsNullOrEmpty(mailMsg.Subject))
                    {
                        itemdata.Subject = mailMsg.Subject;
                    }
                    else
                    {
                        itemdata.Subject = "";
                    }
                    itemdata.FromEmailAddress = mailMsg.FromEmail;

                    if (string.IsNullOrEmpty(mailMsg.ToEmail))
                    {
                        // Same recipient cut as in CreateInitData, with the whole MailTo used when a
                        // quote or colon is missing.
                        string mailTo = CutMailTo(mailMsg.MailTo);
                        itemdata.ToEmailAddress = mailTo;
                    }
                    else
                    {
                        itemdata.ToEmailAddress = mailMsg.ToEmail;
                    }

                    itemdata.ReceivedDate = mailMsg.ReceivedDateStr;
                    itemdata.EmailType = mailMsg.EmailDBType;
                    itemdata.ParentContentVisible = Visibility.Collapsed;
                    itemdata.ChildContentVisible = Visibility.Visible;
                    itemdata.ClickCleanItemCheck = new RelayCommand((parameter) =>
                    {
                        this.ChangeCheckBoxState(itemdata);
                    });
                    // Stops when there is no Application object, because rows can only be added
                    // through its dispatcher.
                    if (Application.Current == null)
                        break;
                    // Each row is added on the UI thread, so this method can be called from a
                    // worker thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.MailDataList.Add(itemdata); ;
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Row model for one message. Its check state lives on the message, not in this object.
    /// </summary>
    public class MailDetailModel : ViewModelBase
    {
        //未选中： false， 选中：true， 部分选中：null
        private bool? _isCheck = false;
        private MailModel _mailModelItem;
        private MailMessage _mailMessage;

        private int _dbGuid;

        private int _parentGuid;

        private long _mailSize;

        private string _origin = "";
        private int _mailCount;

        private string _subject = "";
        private string _fromEmailAddress = "";
        private string _toEmailAddress = "";
        private string _receivedDate = "";
        private EmailDB _emailType;

        private bool isExpand = true;
        private string _btnStyleName = "DetailDownBtnStyle";

        /// <summary>
        /// Default row height; the message rows built above set 50.
        /// </summary>
        private int _rowHeight = 26;

        private Visibility _expandBtnVisible = Visibility.Collapsed;
        private Visibility _parentContentVisible;
        private Visibility _childContentVisible = Visibility.Collapsed;
        private Visibility _contentRowVisible;
        private bool _isChildData;
        private ICommand _clickCleanItemCheck;

        public MailModel MailModelItem
        {
            get { return _mailModelItem; }
            set
            {
                _mailModelItem = value;
            }
        }

        public MailMessage MailMessage
        {
            get { return _mailMessage; }
            set
            {
                _mailMessage = value;
            }
        }

        /// <summary>
        /// MailMessage must be set before IsCheck is read, because the getter returns the message's
        /// IsChecked rather than _isCheck.
        /// </summary>
        public bool? IsCheck
        {
            get { return _mailMessage.IsChecked; }
            set
            {
                _isCheck = value;
                if (null != MailMessage)
                    _mailMessage.IsChecked = _isCheck;
                OnPropertyChanged("IsCheck");
            }
        }

        public int DbGuid
        {
            get { return _dbGuid; }
            set
            {
                _dbGuid = value;
                OnPropertyChanged("DbGuid");
            }
        }

        public int ParentGuid
        {
            get { return _parentGuid; }
            set
            {
                _parentGuid = value;
                OnPropertyChanged("ParentGuid");
            }
        }

        public long MailSize
        {
            get { return _mailSize; }
            set
            {
                _mailSize = value;
                OnPropertyChanged("MailSize");
            }
        }

        public string Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                OnPropertyChanged("Origin");
            }
        }

        public int MailCount
        {
            get { return _mailCount; }
            set
            {
                _mailCount = value;
                OnPropertyChanged("MailCount");
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                OnPropertyChanged("Subject");
            }
        }

        public string FromEmailAddress
        {
            get { return _fromEmailAddress; }
            set
            {
                _fromEmailAddress = value;
                OnPropertyChanged("FromEmailAddress");
            }
        }

        public string ToEmailAddress
        {
            get { return _toEmailAddress; }
            set
            {
                _toEmailAddress = value;
                OnPropertyChanged("ToEmailAddress");
            }
        }

        /// <summary>
        /// ReceivedDate and EmailType raise no change notification, unlike most properties here, so
        /// a later change does not reach a binding that has already read the value.
        /// </summary>
        public string ReceivedDate
        {
            get { return _receivedDate; }
            set
            {
                _receivedDate = value;
            }
        }

        public EmailDB EmailType
        {
            get { return _emailType; }
            set
            {
                _emailType = value;
            }
        }

        public bool IsExpand
        {
            get { return isExpand; }
            set { isExpand = value; }
        }
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set
            {
                _btnStyleName = value;
                OnPropertyChanged("BtnStyleName");
            }
        }

        public int RowHeight
        {
            get { return _rowHeight; }
            set
            {
                _rowHeight = value;
                OnPropertyChanged("RowHeight");
            }
        }

        public Visibility ExpandBtnVisible
        {
            get { return _expandBtnVisible; }
            set
            {
                _expandBtnVisible = value;
                OnPropertyChanged("ExpandBtnVisible");
            }
        }

        public Visibility ParentContentVisible
        {
            get { return _parentContentVisible; }
            set
            {
                _parentContentVisible = value;
                OnPropertyChanged("ParentContentVisible");
            }
        }

        public Visibility ChildContentVisible
        {
            get { return _childContentVisible; }
            set
            {
                _childContentVisible = value;
                OnPropertyChanged("ChildContentVisible");
            }
        }
        public Visibility ContentRowVisible
        {
            get { return _contentRowVisible; }
            set
            {
                _contentRowVisible = value;
                OnPropertyChanged("ContentRowVisible");
            }
        }

        //添加一个属性用于区分是否是childdata还是parent
        public bool IsChildData
        {
            get { return _isChildData; }
            set { _isChildData = value; }
        }

        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }


    }
}
