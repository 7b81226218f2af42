/*
 * Builds the call-history screen for one scanned junk item. CreatInitData turns the parent item's
 * contact list into one row per contact, and GetCallHistoryDetailMethod fills CallDetailList with
 * one contact's calls, newest first. Both read ParentItemVM and the contact models it supplies, so
 * the parent must be set before either is called. Each detail row gets one of the three icons
 * loaded in the constructor and a "FaceTime", "Call" or "Unknown" label, and rows are added
 * through the WPF dispatcher so the detail fill can run off the UI thread. ChangeCheckBoxState
 * copies the parent's check state onto the junk item's IsCleanDeleteData flag from a background
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using PhoneCleanView.Utilities;
using System.Threading;
using System.Windows;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control.Details.Privacy
{
    public class CallHistoryDeleteViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Held by the background threads that ChangeCheckBoxState starts, so two of them for this
        /// instance run one after another rather than together.
        /// </summary>
        private object lockParentChecked = new object();

        /// <summary>
        /// The contact last passed to GetCallHistoryDetailMethod; it is overwritten on every call,
        /// null included.
        /// </summary>
        public CallHistoryContactModel _selectedCallHistoryContact;

        #region 字段和属性

        /// <summary>
        /// One row per contact, filled by CreatInitData; it is cleared in place rather than
        /// replaced, so anything bound to it keeps the same collection.
        /// </summary>
        private ObservableCollection<CallHistoryContactModel> _callHistoryContactList = new ObservableCollection<CallHistoryContactModel>();
        public ObservableCollection<CallHistoryContactModel> CallHitoryContactList
        {
            get { return _callHistoryContactList; }
            set { _callHistoryContactList = value; OnPropertyChanged("CallHitoryContactList"); }
        }

        /// <summary>
        /// Source list from the parent's junk item; it is only reassigned when the junk class name
        /// matches, so otherwise it keeps the value from an earlier call, null at first.
        /// </summary>
        private List<CallContactModel> _callContactList;
        /// <summary>
        /// Detail rows of the selected contact, cleared and refilled on the UI thread by
        /// CreateCallHistoryDataCollection.
        /// </summary>
        private ObservableCollection<CallHistoryDetailModel> _callDetailList = new ObservableCollection<CallHistoryDetailModel>();
        public ObservableCollection<CallHistoryDetailModel> CallDetailList
        {
            get { return _callDetailList; }
            set { _callDetailList = value; OnPropertyChanged("CallDetailList"); }
        }

        /// <summary>
        /// Newest-first copy of the selected contact's call records, in the order the detail rows
        /// are built.
        /// </summary>
        private List<CallHistoryModel> _sortDetailFileList;

        private BitmapSource _sendIcon;

        public BitmapSource SendIcon
        {
            get { return _sendIcon; }
            set { _sendIcon = value; OnPropertyChanged("SendIcon"); }
        }

        private BitmapSource _acceptIcon;

        public BitmapSource AcceptIcon
        {
            get { return _acceptIcon; }
            set { _acceptIcon = value; OnPropertyChanged("AcceptIcon"); }
        }

        private BitmapSource _missedIcon;

        public BitmapSource MissedIcon
        {
            get { return _missedIcon; }
            set { _missedIcon = value; OnPropertyChanged("MissedIcon"); }
        }

        #endregion

        public CallHistoryDeleteViewModel()
        {
            // The three icons are made once here and shared by every detail row, since
            // ShowCallTypeImage assigns these same instances.
            SendIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SendPhone")));
            AcceptIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_AcceptPhone")));
            MissedIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_NoPhone")));
        }

        /// <summary>
        /// Rebuilds CallHitoryContactList from the parent item and shows or hides the no-data
        /// border; it does nothing if ParentItemVM is null.
        /// </summary>
        public void CreatInitData()
        {
            if (ParentItemVM == null)
            {
                return;
            }
            if (CallHitoryContactList != null && CallHitoryContactList.Count > 0)
            {
                CallHitoryContactList.Clear();
            }
            if (ParentItemVM.JunkClassName == "CallHistorysDeleteJunk")
            {
                _callContactList = ParentItemVM.DeviceItemJunk.SafeDeleteCallContactList;
            }

            if (_callContactList != null && _callContactList.Count > 0)
            {
                // With data, SetShowNoDataBorder receives true; with a null or empty list it
                // receives false in the else branch.
                SetShowNoDataBorder(ParentItemVM.ScanName, true);

                foreach (CallContactModel item in _callContactList)
                {
                    CallHistoryContactModel callContactModel = new CallHistoryContactModel(item);
                    callContactModel.RowId = item.KeyId;
                    callContactModel.CallHistorySize = item.CallHistorySize;
                    callContactModel.ContactName = item.ContactName;
                    if (item.CallHistoryList != null && item.CallHistoryList.Count > 0)
                    {
                        // The count comes from CallCount, not from the list size, while the last
                        // call date is the largest Date in the list: dates 100, 250 and 180 give
                        // 250.
                        callContactModel.CallHistoryCount = item.CallCount;
                        double callDate = item.CallHistoryList.Max(c => c.Date);
                        callContactModel.LastCallDate = callDate;
                    }
                    else
                    {
                        // A contact with no call records shows zero calls and a date of 0.
                        callContactModel.CallHistoryCount = 0;
                        callContactModel.LastCallDate = 0d;
                    }

                    // When the parent check state is null each contact keeps its own IsChecked
                    // flag; when it is true or false that value overrides every contact.
                    if (ParentItemVM.IsCheck == null)
                    {
                        callContactModel.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        callContactModel.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    // CleanCallCount starts equal to the call count and is the figure
                    // StatisticsCleanCallCount adds up.
                    callContactModel.CleanCallCount = callContactModel.CallHistoryCount;
                    CallHitoryContactList.Add(callContactModel);
                    
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName,false);
            }
        }

        /// <summary>
        /// Sums CleanCallCount over checked contacts into ParentItemVM.CleanFileCount: counts 2, 5
        /// and 4 with only the first two checked give 7. An empty list leaves the previous count
        /// unchanged.
        /// </summary>
        private void StatisticsCleanCallCount()
        {
            if (CallHitoryContactList != null && CallHitoryContactList.Count > 0)
            {
                int result = CallHitoryContactList.Where(c => c.IsCheck == true).Sum(p => p.CleanCallCount);
                ParentItemVM.CleanFileCount = result;
            }
        }

        /// <summary>
        /// Remembers the chosen contact and rebuilds CallDetailList for it; a null contact is
        /// stored but builds nothing.
        /// </summary>
        public void GetCallHistoryDetailMethod(CallHistoryContactModel callItem)
        {
            _selectedCallHistoryContact = callItem;
            if (_selectedCallHistoryContact != null)
            {
                if (_selectedCallHistoryContact.CallContactItem != null && _selectedCallHistoryContact.CallContactItem.CallHistoryList != null)
                {
                    _selectedCallHistoryContact.CallContactItem.CallHistoryList.OrderByDescending(call => call.Date).ToList();
                }

                CreateCallHistoryDataCollection(_selectedCallHistoryContact);
            }
        }

        private void CreateCallHistoryDataCollection(CallHistoryContactModel contactItem)
        {
            // Without a contact record the method returns before clearing, so the previous detail
            // rows stay shown.
            if (contactItem.CallContactItem == null)
            {
                return;
            }
            // Dispatcher.Invoke blocks until the UI thread has cleared the list, so the rows added
            // below never mix with old ones.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (CallDetailList.Count() > 0)
                {
                    CallDetailList.Clear();
                }
            }));
            // A contact with no call list ends with an empty detail list.
            if (contactItem.CallContactItem.CallHistoryList == null)
            {
                return;
            }
            double dateTicks = 0.0;
            // Sorted by Date descending, so the first row is the latest call.
            _sortDetailFileList = contactItem.CallContactItem.CallHistoryList.OrderByDescending(detail => detail.Date).ToList();
            for (int index = 0; index < _sortDetailFileList.Count(); index++)
            {
                CallHistoryDetailModel callhistoryVm = new CallHistoryDetailModel(_sortDetailFileList[index]);
                ShowCallTypeImage(callhistoryVm, _sortDetailFileList[index].CallingType);
                // A null contact check state lets each record keep its own IsChecked; otherwise
                // the contact's state is copied to every row.
                if (contactItem.IsCheck == null)
                {
                    callhistoryVm.IsCheck = _sortDetailFileList[index].IsChecked;
                }
                else
                {
                    callhistoryVm.IsCheck = contactItem.IsCheck;
                }
                callhistoryVm.IsDeletedData = _sortDetailFileList[index].IsDeletedData;
                callhistoryVm.Address = _sortDetailFileList[index].Address;
                callhistoryVm.Duration = _sortDetailFileList[index].Duration;
                callhistoryVm.CallSize = _sortDetailFileList[index].CallHistorySize;
                callhistoryVm.CallDate = _sortDetailFileList[index].Date + dateTicks;
                callhistoryVm.CallingType = ConvertCallingType(_sortDetailFileList[index].CallingType);

                // Each row is added on the UI thread; if Application.Current is null the loop
                // stops and the remaining records are not added.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        CallDetailList.Add(callhistoryVm);
                    }));
                }
                else
                {
                    break;
                }               
            }
        }

        /// <summary>
        /// Outgoing, canceled and unknown calls get the send icon, incoming ones the accept icon
        /// and missed ones the missed icon; a value not listed leaves TypeIcon unchanged.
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
        /// Reduces the flag to a label: the four FaceTime flags give "FaceTime", the four call
        /// flags "Call", Unkonw "Unknown", and any other value an empty string.
        /// </summary>
        private string ConvertCallingType(CallingFlags callingFlag)
        {
            string type = "";
            switch (callingFlag)
            {
                case CallingFlags.OutgoingFaceTime:
                    type = "FaceTime";
                    break;
                case CallingFlags.IncomingFaceTime:
                    type = "FaceTime";
                    break;
                case CallingFlags.MissedFaceTime:
                    type = "FaceTime";
                    break;
                case CallingFlags.CanceledFacetime:
                    type = "FaceTime";
                    break;
                case CallingFlags.OutgoingCall:
                    type = "Call";
                    break;
                case CallingFlags.MissedCall:
                    type = "Call";
                    break;
                case CallingFlags.IncomingCall:
                    type = "Call";
                    break;
                case CallingFlags.CanceledCall:
                    type = "Call";
                    break;
                case CallingFlags.Unkonw:
                    type = "Unknown";
                    break;
            }
            return type;
        }

        /// <summary>
        /// Starts a new thread and returns at once, so the flag is set some time after the call. A
        /// null parent check state counts as true, and only a parent with the same DeviceJunkName
        /// as this view model's parent changes anything; the flag is written on the UI thread
        /// through the dispatcher.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            Thread setSelectAllThread = new Thread(new ThreadStart(() =>
            {
                lock (lockParentChecked)
                {
                    bool checkBoxStatus = parentState.IsCheck == null ? true : parentState.IsCheck.Value;
                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                    {
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ParentItemVM.DeviceItemJunk.IsCleanDeleteData = checkBoxStatus;
                        }));
                    }
                }
            }));
            setSelectAllThread.Start();
        }
    }
}
