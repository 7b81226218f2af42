/*
 * Builds the WPF view state for a call-history clean detail pane. It keeps a contact list built
 * from the parent item's CallContactList and, for the selected contact, a list of its calls sorted
 * newest first, and it appends more rows a page at a time on request. Check state runs on three
 * levels: parent item, contact and call. A change at one level is pushed down to the level below,
 * and the level above is recomputed as true, false or null (partial). Each contact's
 * CleanCallCount and the parent's CleanFileCount and CleanFileSize are updated along the way.
 * CallHistoryContactModel wraps a CallContactModel and reads and writes its check flag through
 * that object, so the rows and the scan data share one check state.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Details;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel.DataAnnotations;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using System.Security.Permissions;

namespace PhoneCleanView.ViewModel.Control.Details
{
    public class CallHitoryDetailViewModel : BaseDetailViewModel
    {
        #region 参数设置


        /// <summary>
        /// Lock shared by the worker threads that the parent-level ChangeCheckBoxState starts, so
        /// two quick parent toggles are applied one after the other and their row updates do not
        /// interleave.
        /// </summary>
        private object lockParentChecked = new object();

        /// <summary>
        /// Header check box of the call list, assigned from outside; it mirrors the selected
        /// contact's state, and null means none is attached.
        /// </summary>
        public CheckBox _allDetailCheckBox = null;
        /// <summary>
        /// Header check box of the contact list; it mirrors ParentItemVM.IsCheck, including null
        /// for a partial selection.
        /// </summary>
        public CheckBox _allCheckBox = null;


        private ObservableCollection<CallHistoryContactModel> _callHistoryContactList =
            new ObservableCollection<CallHistoryContactModel>();

        public ObservableCollection<CallHistoryContactModel> CallHitoryContactList
        {
            get
            {
                return _callHistoryContactList;
            }
            set
            {
                _callHistoryContactList = value;
                OnPropertyChanged("CallHitoryContactList");
            }
        }

        /// <summary>
        /// Scan results for the parent item, taken from ParentItemVM.DeviceItemJunk in
        /// CreatInitData. Paging reads from it, and ChangeDetailCheckBoxState uses it to decide the
        /// parent's tri-state.
        /// </summary>
        private List<CallContactModel> _callContactList;

        /// <summary>
        /// Contact whose calls are shown in CallDetailList; ChangeDetailCheckBoxState adjusts its
        /// size and CleanCallCount when a call row is toggled.
        /// </summary>
        public CallHistoryContactModel _selectedCallHistoryContact;

        private ObservableCollection<CallHistoryDetailModel> _callDetailList =
            new ObservableCollection<CallHistoryDetailModel>();

        public ObservableCollection<CallHistoryDetailModel> CallDetailList
        {
            get
            {
                return _callDetailList;
            }
            set
            {
                _callDetailList = value;
                OnPropertyChanged("CallDetailList");
            }
        }

        /// <summary>
        /// View control for this pane; it is used only to reset the scroll offsets when a list is
        /// rebuilt, so new data starts at the top.
        /// </summary>
        public CallHistoryControl DetailInstance;

        /// <summary>
        /// 分类后的删除文件列表
        /// </summary>
        private List<CallHistoryModel> _sortDetailFileList;

        /// <summary>
        /// Number of rows that one paging call can append. For example, with 300 rows shown, the
        /// next call adds rows 300 to 599.
        /// </summary>
        private int pageSize = 300;

        public BitmapSource SendIcon
        {
            get
            {
                return _sendIcon;
            }
            set
            {
                _sendIcon = value;
                OnPropertyChanged("SendIcon");
            }
        }

        private BitmapSource _sendIcon = null;

        public BitmapSource AcceptIcon
        {
            get
            {
                return _acceptIcon;
            }
            set
            {
                _acceptIcon = value;
                OnPropertyChanged("AcceptIcon");
            }
        }

        private BitmapSource _acceptIcon = null;

        public BitmapSource MissedIcon
        {
            get
            {
                return _missedIcon;
            }
            set
            {
                _missedIcon = value;
                OnPropertyChanged("MissedIcon");
            }
        }

        private BitmapSource _missedIcon = null;

        #endregion


        /// <summary>
        /// Loads the three call-type icons once, from URIs held in the language resources;
        /// ShowCallTypeImage hands the same instances to every call row.
        /// </summary>
        public CallHitoryDetailViewModel()
        {
            SendIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SendPhone")));
            AcceptIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_AcceptPhone")));
            MissedIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_NoPhone")));
        }

        #region  call methods

        /// <summary>
        /// Rebuilds the contact rows from the parent item's scan data. It does nothing if there is
        /// no parent. _callContactList is replaced only when JunkClassName is "CallHistoryJunk";
        /// for any other name it keeps whatever value it held before. Rows are added directly on
        /// the calling thread, and only the header check box is set through the dispatcher. The
        /// method ends by recomputing the parent's clean count.
        /// </summary>
        public void CreatInitData()
        {
            if (ParentItemVM == null)
            {
                return;
            }
            if (CallHitoryContactList!=null&&CallHitoryContactList.Count>0)
            {
                CallHitoryContactList.Clear();
            }
            // Only the call-history junk class supplies CallContactList. The string must match the
            // class name exactly.
            if (ParentItemVM.JunkClassName == "CallHistoryJunk")
            {
                _callContactList = ParentItemVM.DeviceItemJunk.CallContactList;
            }

            // The scroll position is reset before rows are added again, so a long list that was
            // scrolled earlier does not open part-way down.
            if (DetailInstance != null)
            {
                DetailInstance.ResetCallContactVerticalOffset();
            }
            if (_callContactList != null && _callContactList.Count > 0)
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, true);
                foreach (var callContactItem in _callContactList)
                {
                    CallHistoryContactModel callHistroyDataItem = new CallHistoryContactModel(callContactItem);
                    callHistroyDataItem.RowId = callContactItem.KeyId;
                    callHistroyDataItem.CallHistorySize = callContactItem.CallHistorySize;
                    callHistroyDataItem.ContactName = callContactItem.ContactName;

                    // Max throws on an empty sequence, so the last-call date is only taken when
                    // there are calls. For example, dates 100, 250 and 180 give 250. The count
                    // comes from the contact's CallCount, not from the list length.
                    if(callContactItem.CallHistoryList!=null&& callContactItem.CallHistoryList.Count>0)
                    {
                        callHistroyDataItem.CallHistoryCount = callContactItem.CallCount;
                        double time = callContactItem.CallHistoryList.Max(c => c.Date);
                        callHistroyDataItem.LastCallDate = time;
                    }
                    else
                    {
                        callHistroyDataItem.CallHistoryCount = 0;
                        callHistroyDataItem.LastCallDate = 0;
                    }
                    
                    // A definite parent state overrides every contact. A partial parent (null)
                    // keeps each contact's saved flag. For example, with the parent false, every
                    // contact starts unchecked whatever it held before.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        callHistroyDataItem.IsCheck = callContactItem.IsChecked;
                    }
                    else
                    {
                        callHistroyDataItem.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    // A checked contact starts with all its calls marked for cleaning, a partial
                    // contact with its checked calls, and an unchecked contact at 0.
                    callHistroyDataItem.CleanCallCount = callHistroyDataItem.IsCheck == true
                        ? callHistroyDataItem.CallHistoryCount
                        : callHistroyDataItem.IsCheck == null && callContactItem.CallHistoryList != null
                            ? callContactItem.CallHistoryList.Count(c => c.IsChecked == true)
                            : 0;
                    // Each row's command captures its own row object, so a click toggles that
                    // contact and then recomputes the header and parent state.
                    callHistroyDataItem.ClickCleanItemCheck = new RelayCommand(
                        parameter => { ChangeCheckBoxState(callHistroyDataItem); });
                    CallHitoryContactList.Add(callHistroyDataItem);
                }
                // The header box is a UI element, so it is set on the dispatcher thread. It takes
                // the parent's value, including null for partial.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_allCheckBox != null)
                    {
                        _allCheckBox.IsChecked = ParentItemVM.IsCheck;
                    }
                });
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
            // This runs after the rows are rebuilt so that the parent's CleanFileCount matches the
            // new rows.
            StatisticsCleanCallCount();
        }

        /// <summary>
        /// Sums the clean calls of the contact rows into ParentItemVM.CleanFileCount. With no rows,
        /// the method leaves the previous count unchanged rather than setting it to zero.
        /// </summary>
        private void StatisticsCleanCallCount()
        {
            if (CallHitoryContactList != null && CallHitoryContactList.Count > 0)
            {
                // Checked and partial contacts add to the count. For example, a checked contact
                // with 5 clean calls and a partial contact with 2 gives 7. Unchecked contacts are
                // left out.
                int count = CallHitoryContactList.Where(c => c.IsCheck != false).Sum(p => p.CleanCallCount);
                ParentItemVM.CleanFileCount = count;
            }
        }

        /// <summary>
        /// Makes callItem the selected contact and shows its calls. A null argument clears the
        /// selection but leaves the current call rows in place.
        /// </summary>
        public void GetCallHistoryDetailMethod(CallHistoryContactModel callItem)
        {
            _selectedCallHistoryContact = callItem;
            if (_selectedCallHistoryContact != null)
            {
                //储存元数据源（只能一次性转成链表，否则修改元数据列表时，由于改变了_sortDetailFileList 将影响清理时设置item预删除状态时标志位对应条目找不到）
                _sortDetailFileList =
                    _selectedCallHistoryContact.CallContactItem.CallHistoryList.OrderByDescending(
                        call => call.Date).ToList();
                CreateCallHistoryDataCollection(_selectedCallHistoryContact);
            }
        }

        /// <summary>
        /// Rebuilds the call rows for a contact, newest call first. The list is cleared on the UI
        /// thread, and each row is then added through its own Dispatcher.Invoke, so the method can
        /// run off the UI thread. A contact with no CallContactItem leaves the old rows in place.
        /// </summary>
        private void CreateCallHistoryDataCollection(CallHistoryContactModel contactItem)
        {
            if (contactItem.CallContactItem == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (CallDetailList.Count() > 0)
                {
                    CallDetailList.Clear();
                }
            });          

            if (DetailInstance != null)
            {
                DetailInstance.ResetVerticalOffset();
            }
            double timeSpan = 0;
            // The sorted list is taken again here, so _sortDetailFileList always holds the same
            // order as the rows built from it. ChangeCallHistoryDetailListData and
            // ChangeDetailCheckBoxState both index or count it.
            _sortDetailFileList = contactItem.CallContactItem.CallHistoryList.OrderByDescending(
                        detail => detail.Date).ToList();
            for (int pos = 0; pos < _sortDetailFileList.Count(); pos++)
            {       
                CallHistoryDetailModel callhistoryVm = new CallHistoryDetailModel(_sortDetailFileList[pos]);              
                ShowCallTypeImage(callhistoryVm, _sortDetailFileList[pos].CallingType);
                // A definite contact state overrides each call. A partial contact keeps each
                // call's own IsChecked flag.
                callhistoryVm.IsCheck = !contactItem.IsCheck.HasValue
                    ? _sortDetailFileList[pos].IsChecked
                    : new Nullable<bool>(contactItem.IsCheck.Value);
                callhistoryVm.Address = _sortDetailFileList[pos].Address;
                callhistoryVm.Duration = _sortDetailFileList[pos].Duration;
                callhistoryVm.CallSize = _sortDetailFileList[pos].CallHistorySize;
                callhistoryVm.CallDate = _sortDetailFileList[pos].Date + timeSpan;
                callhistoryVm.CallingType = ConvertCallingType(_sortDetailFileList[pos].CallingType);
                callhistoryVm.ClickCleanItemCheck = new RelayCommand(
                         parameter => { ChangeDetailCheckBoxState(callhistoryVm); });
                // Stops adding rows once there is no current Application, so the Dispatcher below
                // is never reached through a null reference.
                if (Application.Current == null)
                {
                    break;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CallDetailList.Add(callhistoryVm);
                });
            }

            // After the loop, the header box of the call list mirrors the contact's state,
            // including null for partial.
            if (_allDetailCheckBox != null)
            {
                _allDetailCheckBox.IsChecked = contactItem.IsCheck;
            }
        }

        /// <summary>
        /// Chooses the icon for a call row by direction. Outgoing, cancelled and unknown calls
        /// share the send icon, incoming calls get the accept icon and missed calls get the missed
        /// icon. Any flag not listed leaves TypeIcon as it was.
        /// </summary>
        private void ShowCallTypeImage(CallHistoryDetailModel callHistroyData, CallingFlags callingFlag)
        {
            switch (callingFlag)
            {
                case CallingFlags.OutgoingFaceTime:
                    callHistroyData.TypeIcon = SendIcon;
                    break;
                case CallingFlags.IncomingFaceTime:
                    callHistroyData.TypeIcon = AcceptIcon;
                    break;
                case CallingFlags.MissedFaceTime:
                    callHistroyData.TypeIcon = MissedIcon;
                    break;
                case CallingFlags.CanceledFacetime:
                    callHistroyData.TypeIcon = SendIcon;
                    break;
                case CallingFlags.OutgoingCall:
                    callHistroyData.TypeIcon = SendIcon;
                    break;
                case CallingFlags.MissedCall:
                    callHistroyData.TypeIcon = MissedIcon;
                    break;
                case CallingFlags.IncomingCall:
                    callHistroyData.TypeIcon = AcceptIcon;
                    break;
                case CallingFlags.CanceledCall:
                    callHistroyData.TypeIcon = SendIcon;
                    break;
                case CallingFlags.Unkonw:

                    callHistroyData.TypeIcon = SendIcon;
                    break;
            }
        }

        /// <summary>
        /// Maps a calling flag to a label from the language resources. All four FaceTime flags
        /// share one label, all four ordinary call flags share another, and Unkonw has a third. Any
        /// flag not listed returns an empty string.
        /// </summary>
        private string ConvertCallingType(CallingFlags callingFlag)
        {
            string callType = "";
            switch (callingFlag)
            {
                case CallingFlags.OutgoingFaceTime:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_13");
                    break;
                case CallingFlags.IncomingFaceTime:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_13");
                    break;
                case CallingFlags.MissedFaceTime:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_13");
                    break;
                case CallingFlags.CanceledFacetime:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_13");
                    break;
                case CallingFlags.OutgoingCall:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_12");
                    break;
                case CallingFlags.MissedCall:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_12");
                    break;
                case CallingFlags.IncomingCall:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_12");
                    break;
                case CallingFlags.CanceledCall:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_12");
                    break;
                case CallingFlags.Unkonw:
                    callType = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                    break;
            }
            return callType;
        }

        #endregion


        #region 修改选中状态        

        /// <summary>
        /// Parent-level toggle, run on a new thread under lockParentChecked. A null parent state
        /// counts as checked. Rows change only when the event's DeviceJunkName matches this pane's
        /// parent. For example, a parent set to true marks every contact and call checked, and each
        /// contact's CleanCallCount becomes its CallHistoryCount. Both header boxes are updated
        /// either way, and the parent's count is then recomputed.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)//根节点状态改变时，所有子节点随之改变
        {
            Thread childThread = new Thread(new ThreadStart(
                delegate
                {
                    lock (lockParentChecked)
                    {
                        bool checkBoxStatus = !parentState.IsCheck.HasValue ? true : parentState.IsCheck.Value;
                        if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                        {
                            // The collection is copied on the UI thread and the copy is walked
                            // here. The worker then changes row properties, not the collection
                            // itself.
                            foreach (var callContactItem in Application.Current.Dispatcher.Invoke(() => CallHitoryContactList.ToList()))
                            {
                                callContactItem.IsCheck = checkBoxStatus;
                                callContactItem.CleanCallCount = checkBoxStatus
                                    ? callContactItem.CallHistoryCount
                                    : 0;
                            }
                            foreach (var detailItem in Application.Current.Dispatcher.Invoke(() => CallDetailList.ToList()))
                            {
                                detailItem.IsCheck = checkBoxStatus;
                            }
                        }

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Both header boxes take the new state on the UI thread, because the
                            // worker thread cannot touch controls directly.
                            _allCheckBox.IsChecked = checkBoxStatus;
                            if (_allDetailCheckBox != null)
                            {
                                _allDetailCheckBox.IsChecked = checkBoxStatus;
                            }
                        });
                        StatisticsCleanCallCount();
                    }
                }));
            childThread.Start();
        }

        /// <summary>
        /// Runs after a contact row's check box has changed its IsCheck. False unchecks every shown
        /// call and takes the contact's size off the parent. True or null checks every shown call
        /// and adds the size. The parent and header state is then recomputed from the checked
        /// contacts.
        /// </summary>
        public void ChangeCheckBoxState(CallHistoryContactModel fileItemVM)
        {
            if (fileItemVM.IsCheck == false)//若为已选中状态，先取消选中状态,相应的减少选中文件个数和大小
            {
                if (CallDetailList != null)
                {
                    //改变list子model 选中状态
                    foreach (CallHistoryDetailModel detailFile in CallDetailList)
                    {
                        detailFile.IsCheck = false;
                    }
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = false;
                    }
                }
                // The whole contact size moves at once, because every call of the contact changes
                // state together.
                ParentItemVM.CleanFileSize -= fileItemVM.CallHistorySize;
                fileItemVM.CleanCallCount = 0;
            }
            else//若未选中状态
            {
                //改变list子model 选中状态
                if (CallDetailList != null)
                {
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = true;
                    }
                    foreach (CallHistoryDetailModel detailFile in CallDetailList)
                    {
                        detailFile.IsCheck = true;
                    }
                }
                ParentItemVM.CleanFileSize += fileItemVM.CallHistorySize;
                fileItemVM.CleanCallCount = fileItemVM.CallHistoryCount;
            }

            // Only contacts that are fully checked count here, so a partial contact counts as
            // unchecked. For example, with 10 contacts, 10 checked gives true, none checked gives
            // false and 4 checked gives null.
            List<CallHistoryContactModel> subCheckList = CallHitoryContactList.ToList().FindAll(
                itemFile => itemFile.IsCheck == true);
            int checkOrDisCheckCount = subCheckList != null ? subCheckList.Count() : 0;
            if (checkOrDisCheckCount == CallHitoryContactList.Count())
            {
                if (_allCheckBox != null)
                {
                    _allCheckBox.IsChecked = true;
                }
                ParentItemVM.IsCheck = true;
            }
            else if (checkOrDisCheckCount == 0)
            {
                if (_allCheckBox != null)
                {
                    _allCheckBox.IsChecked = false;
                }
                ParentItemVM.IsCheck = false;
            }
            else if (checkOrDisCheckCount < CallHitoryContactList.Count() && checkOrDisCheckCount != 0)
            {
                if (_allCheckBox != null)
                {
                    _allCheckBox.IsChecked = null;
                }
                ParentItemVM.IsCheck = null;
            }

            // Recomputes the parent's clean count after the contact's CleanCallCount has changed.
            StatisticsCleanCallCount();
        }

        /// <summary>
        /// Runs after a call row's check box has changed. True adds the call's size and one call to
        /// both the contact and the parent. Null and false both take them away. The checked calls
        /// in _sortDetailFileList are then counted to set the header, the contact and the parent to
        /// true, false or partial. Nothing happens without a selected contact.
        /// </summary>
        public void ChangeDetailCheckBoxState(CallHistoryDetailModel detailFileVm)
        {
            if (_selectedCallHistoryContact != null && detailFileVm != null)
            {
                if (detailFileVm.IsCheck == null)//若为已选中状态，先取消选中状态,相应的减少选中文件个数和大小
                {
                    _selectedCallHistoryContact.CallHistorySize -= (detailFileVm.CallSize);
                    ParentItemVM.CleanFileSize -= (detailFileVm.CallSize);
                    ParentItemVM.CleanFileCount--;
                    _selectedCallHistoryContact.CleanCallCount--;
                }
                else if (detailFileVm.IsCheck == true)
                {
                    _selectedCallHistoryContact.CallHistorySize += (detailFileVm.CallSize);
                    ParentItemVM.CleanFileSize += (detailFileVm.CallSize);
                    ParentItemVM.CleanFileCount++;
                    _selectedCallHistoryContact.CleanCallCount++;
                }
                else
                {
                    _selectedCallHistoryContact.CallHistorySize -= (detailFileVm.CallSize);
                    ParentItemVM.CleanFileSize -= (detailFileVm.CallSize);
                    ParentItemVM.CleanFileCount--;
                    _selectedCallHistoryContact.CleanCallCount--;
                }

                //判断是否改变根节点状态和子节点状态
                var count = _sortDetailFileList.Where(appFile =>
                              (bool)appFile.IsChecked).Count();

                // With every call checked, the contact becomes checked. Setting it writes through
                // to its CallContactModel, so the All test below already sees this contact. The
                // parent becomes true only if every contact in _callContactList is checked, and
                // null otherwise.
                if (count == _sortDetailFileList.Count())
                {
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = true;
                    }
                    _selectedCallHistoryContact.IsCheck = true;
                    ParentItemVM.IsCheck = _callContactList.All(c => c.IsChecked == true) ? true : (bool?)null;
                }
                else if (count == 0)
                {
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = false;
                    }
                    // With no call checked, the contact becomes unchecked. The parent becomes
                    // false only if no contact anywhere is still checked or partial, and null
                    // otherwise.
                    _selectedCallHistoryContact.IsCheck = false;
                    ParentItemVM.IsCheck = _callContactList.All(c => c.IsChecked == false) ? false : (bool?)null;
                }
                else if (count < _sortDetailFileList.Count() && count != 0)
                {
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = null;
                    }
                    // With some calls checked, the contact is partial, and so the parent must be
                    // partial too.
                    _selectedCallHistoryContact.IsCheck = null;
                    ParentItemVM.IsCheck = null;
                }
            }
        }

        #endregion

        #region 滚动条获取数据，解决一次性加载大量数据，导致卡死问题

        /// <summary>
        /// Appends up to one page of contact rows, starting after the last row shown. For example,
        /// with 300 of 750 contacts shown, it adds indexes 300 to 599, and the next call adds 600
        /// to 749. The loop runs to the page end, but the index check skips positions past the
        /// list. The row setup matches CreatInitData, so changes to one belong in the other.
        /// </summary>
        public void ChangeCallContactListData()
        {
            if (CallHitoryContactList.Count >= _callContactList.Count)
            {
                return;
            }
            for (int start = CallHitoryContactList.Count, end = start + pageSize; start < end; start++)
            {
                if (start < _callContactList.Count)
                {
                    CallContactModel contactItem = _callContactList[start];
                    CallHistoryContactModel itemdata = new CallHistoryContactModel(contactItem);
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = contactItem.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    itemdata.RowId = contactItem.KeyId;
                    itemdata.CallHistorySize = contactItem.CallHistorySize;
                    itemdata.ContactName = contactItem.ContactName;

                    if (contactItem.CallHistoryList != null && contactItem.CallHistoryList.Count > 0)
                    {
                        itemdata.CallHistoryCount = contactItem.CallCount;
                        double time = contactItem.CallHistoryList.Max(c => c.Date);
                        itemdata.LastCallDate = time;
                    }
                    else
                    {
                        itemdata.CallHistoryCount = 0;
                        itemdata.LastCallDate = 0;
                    }
                    itemdata.CleanCallCount = itemdata.IsCheck == true
                        ? itemdata.CallHistoryCount
                        : itemdata.IsCheck == null && contactItem.CallHistoryList != null
                            ? contactItem.CallHistoryList.Count(c => c.IsChecked == true)
                            : 0;
                    itemdata.ClickCleanItemCheck = new RelayCommand(
                        parameter => { ChangeCheckBoxState(itemdata); });
                    if (Application.Current == null)
                    {
                        break;
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CallHitoryContactList.Add(itemdata);
                    });

                }
            }
        }
        /// <summary>
        /// Appends up to one page of call rows from _sortDetailFileList, starting after the last
        /// row shown and returning early once every call is shown. GetCallHistoryDetailMethod or
        /// CreateCallHistoryDataCollection must have filled _sortDetailFileList first.
        /// </summary>
        public void ChangeCallHistoryDetailListData()
        {
            if (CallDetailList.Count >= _sortDetailFileList.Count)
            {
                return;
            }
            for (int start = CallDetailList.Count, end = start + pageSize; start < end; start++)
            {
                if (start < _sortDetailFileList.Count)
                {
                    CallHistoryModel callHistroyVm = _sortDetailFileList[start];
                    CallHistoryDetailModel itemdata = new CallHistoryDetailModel(callHistroyVm);
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = callHistroyVm.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    ShowCallTypeImage(itemdata, _sortDetailFileList[start].CallingType);                 
                    // The row finishes with the call's own IsChecked flag.
                    itemdata.IsCheck = _sortDetailFileList[start].IsChecked;
                    itemdata.Address = _sortDetailFileList[start].Address;
                    itemdata.Duration = _sortDetailFileList[start].Duration;
                    itemdata.CallSize = _sortDetailFileList[start].CallHistorySize;
                    itemdata.CallDate = _sortDetailFileList[start].Date;
                    itemdata.CallingType = ConvertCallingType(_sortDetailFileList[start].CallingType);
                    itemdata.ClickCleanItemCheck = new RelayCommand(
                        parameter => { ChangeDetailCheckBoxState(itemdata); });
                    // Stops once there is no current Application, as in
                    // CreateCallHistoryDataCollection.
                    if (Application.Current == null)
                    {
                        break;
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CallDetailList.Add(itemdata);
                    });
                }
            }
        }
    
        #endregion
    }

    #region class CallHistoryContactViewModel

    /// <summary>
    /// One contact row in the call-history list. It holds display fields plus the scan's
    /// CallContactModel, which stores the contact's check state.
    /// </summary>
    public class CallHistoryContactModel : ViewModelBase
    {
        private CallContactModel _callContactItem;

        public CallContactModel CallContactItem {
            get
            {
                return _callContactItem;
            }
            set
            {
                _callContactItem = value;
            }
        }

        private Nullable<bool> _isCheck = false;

        private int _rowId;

        private string _contactName = "";

        private int _callHistoryCount;

        private long _callHistorySize;

        private double _lastCallDate;

        private int _cleanCallCount;

        private ICommand _clickCleanItemCheck;

        public CallHistoryContactModel(CallContactModel callContactItem)
        {
            _callContactItem = callContactItem;
        }

        /// <summary>
        /// The getter reads the wrapped contact's IsChecked, so it needs a non-null
        /// CallContactItem. The setter writes through to it, so the scan data and later reads
        /// always see the last value set on the row.
        /// </summary>
        public Nullable<bool> IsCheck
        {
            get
            {
                return CallContactItem.IsChecked;
            }
            set
            {
                _isCheck = value;
                if (CallContactItem != null)
                {
                    CallContactItem.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }

        public int RowId
        {
            get
            {
                return _rowId;
            }
            set
            {
                _rowId = value;
                OnPropertyChanged("RowId");
            }
        }

        public string ContactName
        {
            get
            {
                return _contactName;
            }
            set
            {
                _contactName = value;
                OnPropertyChanged("ContactName");
            }
        }

        public int CallHistoryCount
        {
            get
            {
                return _callHistoryCount;
            }
            set
            {
                _callHistoryCount = value;
                OnPropertyChanged("CallHistoryCount");
            }
        }

        public long CallHistorySize
        {
            get
            {
                return _callHistorySize;
            }
            set
            {
                _callHistorySize = value;
                OnPropertyChanged("CallHistorySize");
            }
        }

        public double LastCallDate
        {
            get
            {
                return _lastCallDate;
            }
            set
            {
                _lastCallDate = value;
                OnPropertyChanged("LastCallDate");
            }
        }


        /// <summary>
        /// 清理的通话记录个数
        /// </summary>
        public int CleanCallCount
        {
            get
            {
                return _cleanCallCount;
            }
            set
            {
                _cleanCallCount = value;
                OnPropertyChanged("CleanCallCount");
            }
        }

        /// <summary>
        /// Command bound to the row's check box; the view model sets it to call ChangeCheckBoxState
        /// for this row.
        /// </summary>
        public ICommand ClickCleanItemCheck
        {
            get
            {
                return _clickCleanItemCheck;
            }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }

    }

    #endregion

}
