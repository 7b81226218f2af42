/*
 * Builds the bindable list of app notification rows for one device's scan: one row per app push
 * store, each followed by one row per stored push message. Message rows are tied to their app by
 * ParentFileKey matching the app's FileKey. CreateInitData runs on the calling thread, adds each
 * app row and then its message rows, and finally sets the parent item's clean count to the number
 * of checked app rows. ControlChildListViewShow shows or hides one app's message rows.
 * ChangeCheckBoxState, run from each app row's command, recounts checked apps, moves the clean
 * size and sets both the header box and the parent item's check state. Rows keep their check state
 * in the push store or message model they wrap.
 */
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Shell;

namespace PhoneCleanView.ViewModel.Control.Details.System
{
    public class NotifacationViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Flat list that mixes app rows, whose ParentFileKey is empty, with message rows. Each
        /// app's messages follow it directly.
        /// </summary>
        private ObservableCollection<AppNotificationDetailModel> _appNotificationList = new ObservableCollection<AppNotificationDetailModel>();
        public ObservableCollection<AppNotificationDetailModel> AppNotificationList
        {
            get { return _appNotificationList; }
            set { _appNotificationList = value; OnPropertyChanged("AppNotificationList"); }
        }

        /// <summary>
        /// Scan results taken from ParentItemVM.DeviceItemJunk on each CreateInitData call.
        /// </summary>
        private List<AppPushStoreModel> _appPushStoreList;

        /// <summary>
        /// Header check box, assigned from outside. While it is null, ChangeCheckBoxState still
        /// updates ParentItemVM but leaves the box alone.
        /// </summary>
        public CheckBox _allDetailCheckBox;
        /// <summary>
        /// Rebuilds the rows synchronously on the calling thread. When ParentItemVM is null it
        /// returns at once and leaves the old rows in place.
        /// </summary>
        public void CreateInitData()
        {
            if (ParentItemVM == null) { return; }
            if (AppNotificationList != null && AppNotificationList.Count > 0)
            {
                AppNotificationList.Clear();
            }
            _appPushStoreList = ParentItemVM.DeviceItemJunk.AppPushStoreList;
            if (_appPushStoreList != null && _appPushStoreList.Count > 0)
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, true);
                foreach (AppPushStoreModel item in _appPushStoreList)
                {
                    AppNotificationDetailModel AppNotificationItem = new AppNotificationDetailModel();
                    // AppPushStore must be set before IsCheck, because the setter writes into that
                    // model and the getter then reads from it. Set the other way round, the value
                    // would stay only in the row's own field, and the getter would then return the
                    // model's value.
                    AppNotificationItem.AppPushStore = item;
                    AppNotificationItem.RowHeight = 50;
                    // A null (mixed) parent check keeps each app's saved state. A set parent value
                    // is applied to every app and written into its model.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        AppNotificationItem.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        AppNotificationItem.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    AppNotificationItem.FileKey = item.FileKey;
                    AppNotificationItem.AppName = item.AppTitle;
                    // This row's FileSize is the amount ChangeCheckBoxState later adds to or
                    // subtracts from the parent's CleanFileSize.
                    if (item.FileSize == 0)
                    {
                        ////计算过程中为0
                        AppNotificationItem.FileSize = -1;
                    }
                    else
                    {
                        AppNotificationItem.FileSize = item.FileSize;
                    }
                    AppNotificationItem.MsgCount = item.PushMsgCount;

                    AppNotificationItem.ParentRowsVisible = global::System.Windows.Visibility.Visible;
                    AppNotificationItem.ChildRowsVisible = global::System.Windows.Visibility.Collapsed;
                    ConvertAppIcon(AppNotificationItem, item.AppIcons);
                    // Only app rows get this command. Message rows are never given one.
                    AppNotificationItem.ClickCleanItemCheck = new RelayCommand((parameter) =>
                    {
                        ChangeCheckBoxState(AppNotificationItem);
                    });
                    AppNotificationList.Add(AppNotificationItem);
                    // Called right after the app row is added, so that app's messages land
                    // directly below it.
                    CreateChildAppNotification(AppNotificationItem, item);
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
            // Counts only app rows, meaning those with an empty ParentFileKey. For example, 3 of 5
            // apps checked gives CleanFileCount 3, however many messages there are. CleanFileSize
            // is neither reset nor recomputed here.
            List<AppNotificationDetailModel> selectList = AppNotificationList.ToList().FindAll(itemFile => itemFile.IsCheck.Value && string.IsNullOrEmpty(itemFile.ParentFileKey));
            int selectAppNum = selectList != null ? selectList.Count() : 0;
            ParentItemVM.CleanFileCount = selectAppNum;
        }

        /// <summary>
        /// Decodes the stored icon bytes through ImageHelper when there are any. Null or empty
        /// bytes fall back to the image whose URI the language resources give for
        /// IMG_Message_NormalApp.
        /// </summary>
        private void ConvertAppIcon(AppNotificationDetailModel AppItem, byte[] IconByte)
        {
            if (IconByte != null && IconByte.Length > 0)
            {
                AppItem.AppIcon = ImageHelper.GetUserAppIconBitMap(IconByte); ;
            }
            else
            {
                AppItem.AppIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalApp")));
            }
        }

        /// <summary>
        /// Appends one message row per push message and sets MessageVisible on the app row. With no
        /// messages, nothing is added and MessageVisible stays Collapsed.
        /// </summary>
        private void CreateChildAppNotification(AppNotificationDetailModel appNotificationItem, AppPushStoreModel appPushStroeItem)
        {
            List<PushMessageModel> AppRemainVMList = appPushStroeItem.PushMessageList;
            if (AppRemainVMList != null && AppRemainVMList.Count > 0)
            {
                appNotificationItem.MessageVisible = global::System.Windows.Visibility.Visible;
                foreach (PushMessageModel msgItem in AppRemainVMList)
                {
                    AppNotificationDetailModel childItem = new AppNotificationDetailModel();
                    // Message rows never set IsCheck, so their check state is read straight from
                    // the push message model.
                    childItem.AppPushMessage = msgItem;
                    childItem.RowHeight = 50;
                    childItem.AppName = appNotificationItem.AppName;
                    childItem.MsgText = msgItem.PushMessage;
                    childItem.CreateDate = msgItem.CreateTime;
                    // Links the row back to its app and also marks it as a message row, since app
                    // rows keep an empty ParentFileKey.
                    childItem.ParentFileKey = appNotificationItem.FileKey;
                    childItem.ParentRowsVisible = global::System.Windows.Visibility.Collapsed;
                    childItem.ChildRowsVisible = global::System.Windows.Visibility.Visible;
                    // Message rows start hidden until ControlChildListViewShow is called for their
                    // app.
                    childItem.ContentRowVisible = global::System.Windows.Visibility.Collapsed;
                    AppNotificationList.Add(childItem);
                }
            }
        }
        /// <summary>
        /// Sets ContentRowVisible on each row whose ParentFileKey equals the given row's FileKey.
        /// If that FileKey is empty, app rows match as well, because their ParentFileKey is empty
        /// too.
        /// </summary>
        public void ControlChildListViewShow(AppNotificationDetailModel AppNotificationItem, Visibility visible)
        {
            string filekey = AppNotificationItem.FileKey;
            IEnumerable<AppNotificationDetailModel> childFileItemList = AppNotificationList.Where(a => a.ParentFileKey == filekey);
            if (childFileItemList != null && childFileItemList.Count() > 0)
            {
                foreach (var item in childFileItemList)
                {
                    item.ContentRowVisible = visible;
                }
            }
        }
        /// <summary>
        /// Recomputes CleanFileCount from scratch rather than stepping it up or down. numcount
        /// counts every app row and selectAppNum counts the checked ones, with message rows left
        /// out of both.
        /// </summary>
        public void ChangeCheckBoxState(AppNotificationDetailModel fileItemVM)
        {
            int numcount = AppNotificationList.ToList().FindAll(itemFile => string.IsNullOrEmpty(itemFile.ParentFileKey)).Count;
            List<AppNotificationDetailModel> selectList = AppNotificationList.ToList().FindAll(itemFile => itemFile.IsCheck.Value && string.IsNullOrEmpty(itemFile.ParentFileKey));
            int selectAppNum = selectList != null ? selectList.Count() : 0;
            ParentItemVM.CleanFileCount = selectAppNum;
            // The size moves only by this row's FileSize: unchecked subtracts it, while true or
            // null adds it.
            if (fileItemVM.IsCheck == false)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.FileSize;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.FileSize;
            }
            // The result drives both the header box and ParentItemVM.IsCheck. All apps checked
            // gives true, none gives false, and a mix gives null, so 2 of 4 apps gives null.
            if (selectAppNum == numcount)
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = true;
                ParentItemVM.IsCheck = true;
            }
            else if (selectAppNum == 0)
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = false;
                ParentItemVM.IsCheck = false;
            }
            else if (selectAppNum < numcount && selectAppNum != 0)
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = null;
                ParentItemVM.IsCheck = null;
            }
        }
    }

    /// <summary>
    /// One list row that wraps either an app push store or a push message. Whichever is attached is
    /// where the check state lives.
    /// </summary>
    public class AppNotificationDetailModel : ViewModelBase
    {
        /// <summary>
        /// Setting this raises no change notification. CreateInitData sets it once per app row.
        /// </summary>
        private AppPushStoreModel _appPushStore;
        public AppPushStoreModel AppPushStore
        {
            get { return _appPushStore; }
            set { _appPushStore = value; }
        }

        private PushMessageModel _appPushMessage;
        public PushMessageModel AppPushMessage
        {
            get { return _appPushMessage; }
            set { _appPushMessage = value; }
        }

        private bool? _isCheck = false;
        /// <summary>
        /// The getter prefers the push store's IsChecked, then the push message's, and uses the
        /// local field only when neither is attached. The setter writes the local field and the
        /// same model, so the two agree.
        /// </summary>
        public bool? IsCheck
        {
            get
            {
                if (_appPushStore != null)
                {
                    return _appPushStore.IsChecked;
                }
                else if (AppPushMessage != null)
                {
                    return AppPushMessage.IsChecked;
                }
                else
                {
                    return _isCheck;
                }
            }
            set
            {
                _isCheck = value;
                if (_appPushStore != null)
                {
                    _appPushStore.IsChecked = _isCheck;
                }
                else if (AppPushMessage != null)
                {
                    AppPushMessage.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }

        private string _fileKey = "";
        public string FileKey
        {
            get { return _fileKey; }
            set { _fileKey = value; OnPropertyChanged("FileKey"); }
        }

        private string _appName = "";
        public string AppName
        {
            get { return _appName; }
            set { _appName = value; OnPropertyChanged("AppName"); }
        }

        private BitmapSource _appIcon;
        public BitmapSource AppIcon
        {
            get { return _appIcon; }
            set
            {
                // Skips the notification when the same bitmap reference is assigned again.
                if (value == _appIcon) { return; }
                _appIcon = value; OnPropertyChanged("AppIcon");
            }
        }

        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }

        private int _msgCount;
        public int MsgCount
        {
            get { return _msgCount; }
            set { _msgCount = value; OnPropertyChanged("MsgCount"); }
        }

        private string _parentFileKey = "";
        public string ParentFileKey
        {
            get { return _parentFileKey; }
            set { _parentFileKey = value; OnPropertyChanged("ParentFileKey"); }
        }

        private string _msgText = "";
        public string MsgText
        {
            get { return _msgText; }
            set { _msgText = value; OnPropertyChanged("MsgText"); }
        }

        private double _createDate;
        public double CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }

        /// <summary>
        /// Collapsed by default. CreateChildAppNotification makes it Visible on app rows that have
        /// messages.
        /// </summary>
        private Visibility _messageVisible = Visibility.Collapsed;
        public Visibility MessageVisible
        {
            get { return _messageVisible; }
            set { _messageVisible = value; OnPropertyChanged("MessageVisible"); }
        }

        /// <summary>
        /// Defaults to Visible. CreateInitData sets it Visible on app rows, and message rows set it
        /// Collapsed.
        /// </summary>
        private Visibility _parentRowsVisible;
        public Visibility ParentRowsVisible
        {
            get { return _parentRowsVisible; }
            set { _parentRowsVisible = value; OnPropertyChanged("ParentRowsVisible"); }
        }

        private Visibility _childRowsVisible = Visibility.Collapsed;
        public Visibility ChildRowsVisible
        {
            get { return _childRowsVisible; }
            set { _childRowsVisible = value; OnPropertyChanged("ChildRowsVisible"); }
        }

        /// <summary>
        /// Defaults to 32, but CreateInitData and CreateChildAppNotification set 50 on app and
        /// message rows.
        /// </summary>
        private int _rowHeight = 32;
        public int RowHeight
        {
            get { return _rowHeight; }
            set { _rowHeight = value; OnPropertyChanged("RowHeight"); }
        }

        /// <summary>
        /// Plain flag with no change notification, so bindings do not see later writes to it.
        /// </summary>
        public bool IsExpand { get; set; }

        private Visibility _contentRowVisible;
        public Visibility ContentRowVisible
        {
            get { return _contentRowVisible; }
            set { _contentRowVisible = value; OnPropertyChanged("ContentRowVisible"); }
        }

        private string _btnStyleName = "DetailDownBtnStyle";
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set { _btnStyleName = value; OnPropertyChanged("BtnStyleName"); }
        }

        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        public global::System.Windows.Input.ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }
    }
}
