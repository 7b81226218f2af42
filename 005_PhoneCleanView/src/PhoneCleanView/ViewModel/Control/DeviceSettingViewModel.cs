/*
 * Drives a per-device settings panel: a side list of seven setting categories, plus one detail
 * view model for whichever category is chosen. InitSettingData copies the device handle, name and
 * image from a DeviceDataViewModel, then fills ItemTypeList on the UI thread. Each row's label,
 * button style and icons come from LangResManager resource keys, and the usage icons depend on the
 * device class. GetCleanTypeData turns a row into a freshly built sub view model stored in
 * ControlViewModel. RefreshViewResource re-reads row labels after a resource change. The exit
 * command asks for confirmation before handing the device to the main window view model for
 * disconnection.
 */
using IPhoneConnector;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Setting;
using PhoneCleanView.ViewModel.Control.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// Holds the category list and the active detail view model for one connected device; the
    /// constructors must run InitSettingData before anything that reads ItemTypeList or _iphone.
    /// </summary>
    public class DeviceSettingViewModel : ViewModelBase
    {
        #region ViewModel

        /// <summary>
        /// Copied from the DeviceDataViewModel only when its handle is non-null; otherwise it stays
        /// null and is passed as null into any sub view model built later.
        /// </summary>
        IPhone _iphone;
        DeviceDataViewModel _deviceDataVM;

        /// <summary>
        /// Whichever sub view model is currently shown; the three typed fields below keep the last
        /// instance created of each kind, so they can outlive a switch to another category.
        /// </summary>
        ViewModelBase _controlViewModel;
        DeviceUsageControlViewModel _deviceControlVM;
        CommonSettingViewModel _commonSettingVM;
        BackUpSettingViewModel _backupSettingVM;

        /// <summary>
        /// Created non-null at construction, so the Count checks elsewhere never hit a null list.
        /// </summary>
        ObservableCollection<TypeListViewModel> _itemTypeList = new ObservableCollection<TypeListViewModel>();
        public ViewModelBase ControlViewModel
        {
            get { return _controlViewModel; }
            set { _controlViewModel = value; OnPropertyChanged("ControlViewModel"); }
        }
        public DeviceUsageControlViewModel DeviceControlVM
        {
            get { return _deviceControlVM; }
            set { _deviceControlVM = value; OnPropertyChanged("DeviceControlVM"); }
        }

        public CommonSettingViewModel CommonSettingVM
        {
            get { return _commonSettingVM; }
            set { _commonSettingVM = value; OnPropertyChanged("CommonSettingVM"); }
        }

        public BackUpSettingViewModel BackupSettingVM
        {
            get { return _backupSettingVM; }
            set { _backupSettingVM = value; OnPropertyChanged("BackupSettingVM"); }
        }


        private BitmapSource _deviceImage;
        public BitmapSource DeviceImage
        {
            get { return _deviceImage; }
            set { _deviceImage = value; OnPropertyChanged("DeviceImage"); }
        }

        private string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        private ICommand _exitDeviceCommand;
        /// <summary>
        /// The getter builds a new RelayCommand on every read and ignores the command parameter;
        /// each instance just runs OnExitDeviceCommandMethod.
        /// </summary>
        public ICommand ExitDeviceCommand
        {
            get
            {
                return new RelayCommand(
               param =>
               {
                   OnExitDeviceCommandMethod();
               });
            }
            set
            {
                _exitDeviceCommand = value;
            }
        }


        public ObservableCollection<TypeListViewModel> ItemTypeList
        {
            get { return _itemTypeList; }
            set
            {
                _itemTypeList = value;
                OnPropertyChanged("ItemTypeList");
            }
        }

        /// <summary>
        /// Filled from DeviceIdentity in InitSettingData, together with the device handle.
        /// </summary>
        string _serialnumber;


        #endregion

        #region Init ViewModel
        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceSettingViewModel(DeviceDataViewModel deviceDataVM)
        {
            // Keeps the source view model first, because SetDeviceUsageImage and the exit command
            // read it later.
            _deviceDataVM = deviceDataVM;

            InitSettingData(deviceDataVM);

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceSettingViewModel(CleanTypeEnum TagName, DeviceDataViewModel deviceDataVM)
        {
            _deviceDataVM = deviceDataVM;
            // Fills the list, which marks the first row (Usage) selected but builds no detail view
            // model.
            InitSettingData(deviceDataVM);
            // Runs after InitSettingData because it searches the filled list. If TagName matches a
            // row, that row is marked selected and its detail view model is built immediately.
            SelectByTagSource(TagName);
        }

        void InitSettingData(DeviceDataViewModel deviceDataVM)
        {
            // With no device handle nothing is initialised: the list stays empty, and DeviceName,
            // DeviceImage and _iphone keep their defaults.
            if (deviceDataVM._iphone != null)
            {
                // Dispatcher.Invoke runs the block synchronously on the UI thread, so the bound
                // collection and the BitmapImage objects are created there. Because Invoke blocks
                // until the block finishes, the Count check below already sees the filled list.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetDeviceImage(deviceDataVM.DeviceClass);
                    DeviceName = deviceDataVM.DeviceName;
                    _iphone = deviceDataVM._iphone;
                    _serialnumber = deviceDataVM.DeviceIdentity;
                    InitDeviceCleanDataInfo();
                }));

                // The list order puts Usage first, so with a device present the Usage row starts
                // selected.
                if (ItemTypeList.Count > 0)
                {
                    ItemTypeList.First().IsSelected = true;
                }
            }
        }

        void SetDeviceImage(string deviceClass)
        {
            // Compares against the enum names as strings. Any other value, including null, falls
            // through to the iPod image; a resource value that is not a valid URI makes the Uri
            // constructor throw.
            if (deviceClass == DeviceTypeEnum.iPhone.ToString())
                DeviceImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingDevice_iPhone")));
            else if (deviceClass == DeviceTypeEnum.iPad.ToString())
                DeviceImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingDevice_iPad")));
            else
                DeviceImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingDevice_iPod")));
        }

        void SetDeviceUsageImage(TypeListViewModel typeItem)
        {
            // Uses the same three-way device-class test as SetDeviceImage, but reads the class
            // from _deviceDataVM, so that field must be set before items are created.
            if (_deviceDataVM.DeviceClass == DeviceTypeEnum.iPhone.ToString())
            {
                typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPhonoe_1")));
                typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPhonoe_2")));
            }
            else if (_deviceDataVM.DeviceClass == DeviceTypeEnum.iPad.ToString())
            {
                typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPad_1")));
                typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPad_2")));
            }
            else
            {
                typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPod_1")));
                typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingUsage_iPod_1")));
            }
        }

        #endregion

        #region Command Method
        void OnExitDeviceCommandMethod()
        {
            // Formats the device name into the localized prompt. It reads through
            // _deviceDataVM._iphone without a null check, so it expects a connected device.
            var message = string.Format(LangResManager.GetResourceValue("IMB_EjectDevice"), _deviceDataVM._iphone.DeviceBaseInfo.DeviceName);

            // A "No" or a closed dialog returns false, and the method stops without touching the
            // connection.
            if (PopNoticeWindow(message, ButtonType.YesNO) == false)
                return;

            // Goes through the shared ProgramCaches instance to reach the main window view model.
            // If that is null, the confirmed exit does nothing further.
            var programCaches = ProgramCaches.CreateInstence();
            var mainWindowVM = programCaches.MainWindowVM;
            if (mainWindowVM != null)
            {
                // View data is discarded before the disconnect call, then the popup menu is
                // closed, all in that order.
                mainWindowVM.DiscardViewData();
                mainWindowVM.ManualDisconnectDevice(_deviceDataVM);
                MainWindow mainWindow = programCaches.MainWindowVM.MainWindowInstence;
                if (mainWindow != null)
                {
                    mainWindow.ClosePopupMenu(false);
                }
            }
        }

        public bool PopNoticeWindow(string message, ButtonType buttonType)
        {
            // Returns true only when the user confirms, and passes that result through unchanged.
            bool isYes = Utilities.ToolsHelperView.OpenConfirmWindow(message, buttonType, false);
            return isYes;
        }
        #endregion

        #region GetDeviceInfo
        /// <summary>
        /// 初始化手机清理项显示信息
        /// </summary>
        void InitDeviceCleanDataInfo()
        {
            // Clears old rows first, so calling this again rebuilds the seven rows instead of
            // appending duplicates.
            if (ItemTypeList != null && ItemTypeList.Count > 0)
                ItemTypeList.Clear();

            // This list, not the order of the switch cases, sets display order: Usage, Silent,
            // Quick, Internet, Privacy, System, Backup.
            List<CleanTypeEnum> cleanTags = new List<CleanTypeEnum>
            {
                CleanTypeEnum.Usage,
                CleanTypeEnum.SilentClean,
                CleanTypeEnum.QuickClean,
                CleanTypeEnum.InternetClean,
                CleanTypeEnum.PrivacyClean,
                CleanTypeEnum.SystemClean,
                CleanTypeEnum.BackupSettings
            };

            foreach (CleanTypeEnum tag in cleanTags)
            {
                var typeItem = new TypeListViewModel();
                // CreateItemByTagSource assigns the tag again. A tag with no matching case is
                // never added to the list.
                typeItem.ItemTagName = tag;
                CreateItemByTagSource(tag, typeItem);
            }
        }

        /// <summary>
        /// 通过tag选中对应的item
        /// </summary>
        void SelectByTagSource(CleanTypeEnum TagName)
        {

            if (ItemTypeList.Count > 0)
            {
                // Find on a snapshot returns the first row with that tag, or null, in which case
                // nothing is selected or built. The Usage row selected earlier keeps its
                // IsSelected flag either way.
                var selectedItem = ItemTypeList.ToList().Find(m => m.ItemTagName == TagName);
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                    GetCleanTypeData(selectedItem);
                }
            }
        }

        void CreateItemByTagSource(CleanTypeEnum TagName, TypeListViewModel typeItem)
        {
            // Every case sets the localized name, a style key, a normal icon and a selected icon
            // (via SetDeviceUsageImage for Usage), then appends the row. The name keys must stay
            // in step with ChangeItemName.
            switch (TagName)
            {
                case CleanTypeEnum.Usage:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Usage");
                    typeItem.ItemTagName = CleanTypeEnum.Usage;
                    typeItem.BtnStyleName = "DeviceSettingBtnStyle";
                    SetDeviceUsageImage(typeItem);
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.SilentClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    typeItem.ItemTagName = CleanTypeEnum.SilentClean;
                    typeItem.BtnStyleName = "SlientSettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingSilent_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingSilent_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.QuickClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    typeItem.ItemTagName = CleanTypeEnum.QuickClean;
                    typeItem.BtnStyleName = "QuickSettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingQuick_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingQuick_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.InternetClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    typeItem.ItemTagName = CleanTypeEnum.InternetClean;
                    typeItem.BtnStyleName = "InternetSettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingInternet_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingInternet_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.BackupSettings:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Restore");
                    typeItem.ItemTagName = CleanTypeEnum.BackupSettings;
                    typeItem.BtnStyleName = "RestoreSettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingRestore_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingRestore_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.SystemClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    typeItem.ItemTagName = CleanTypeEnum.SystemClean;
                    typeItem.BtnStyleName = "SystemSettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingSystem_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingSystem_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                case CleanTypeEnum.PrivacyClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    typeItem.ItemTagName = CleanTypeEnum.PrivacyClean;
                    typeItem.BtnStyleName = "PrivacySettingBtnStyle";
                    typeItem.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingPrivacy_1")));
                    typeItem.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingPrivacy_2")));
                    ItemTypeList.Add(typeItem);
                    break;
                // Unknown tags produce no row, so the list can hold fewer than seven items only if
                // cleanTags grows without a matching case.
                default:
                    break;

            }
        }
        #endregion



        /// <summary>
        /// Builds a new sub view model on every call, so any unsaved state in the previous one is
        /// dropped. Example: a QuickClean row creates a CommonSettingViewModel for the device,
        /// loads its QuickClean settings and makes it ControlViewModel.
        /// </summary>
        public void GetCleanTypeData(TypeListViewModel typeItem)
        {
            var cleanType = typeItem.ItemTagName;
            switch (cleanType)
            {
                case CleanTypeEnum.Usage:
                    DeviceControlVM = new DeviceUsageControlViewModel(_iphone);
                    ControlViewModel = DeviceControlVM;
                    break;
                case CleanTypeEnum.SilentClean:
                // The five clean types share one view model class, told apart by the tag passed to
                // ReadCommonSetting.
                case CleanTypeEnum.QuickClean:
                case CleanTypeEnum.InternetClean:
                case CleanTypeEnum.SystemClean:
                case CleanTypeEnum.PrivacyClean:
                    CommonSettingVM = new CommonSettingViewModel(_iphone);
                    CommonSettingVM.ReadCommonSetting(cleanType);
                    ControlViewModel = CommonSettingVM;
                    break;

                case CleanTypeEnum.BackupSettings:
                    // Unlike the other two kinds, the backup view model is built without the
                    // device handle.
                    BackupSettingVM = new BackUpSettingViewModel();

                    ControlViewModel = BackupSettingVM;
                    break;
                // An unhandled tag leaves ControlViewModel, and so the shown panel, unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Reapplies only the localized label for the row's tag, using the same keys as
        /// CreateItemByTagSource; icons and button styles are not reloaded.
        /// </summary>
        void ChangeItemName(TypeListViewModel typeItem)
        {
            switch (typeItem.ItemTagName)
            {
                case CleanTypeEnum.Usage:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Usage");
                    break;
                case CleanTypeEnum.SilentClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    break;
                case CleanTypeEnum.QuickClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    break;
                case CleanTypeEnum.InternetClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    break;
                case CleanTypeEnum.BackupSettings:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Restore");
                    break;
                case CleanTypeEnum.SystemClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    break;
                case CleanTypeEnum.PrivacyClean:
                    typeItem.ItemName = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    break;
                default:
                    break;

            }
        }




        /// <summary>
        /// Re-reads every row label, then forwards the refresh only to the sub view model now in
        /// ControlViewModel. Instances kept in the typed fields but not shown are not refreshed.
        /// </summary>
        public void RefreshViewResource()
        {
            foreach (TypeListViewModel typeItem in ItemTypeList)
            {
                ChangeItemName(typeItem);
            }

            if (ControlViewModel != null)
            {
                // The type tests pick which RefreshViewResource to call. A ControlViewModel of any
                // other type is left as it is.
                if (ControlViewModel is DeviceUsageControlViewModel)
                {
                    (ControlViewModel as DeviceUsageControlViewModel).RefreshViewResource();
                }
                else if (ControlViewModel is CommonSettingViewModel)
                {
                    (ControlViewModel as CommonSettingViewModel).RefreshViewResource();
                }
                else if (ControlViewModel is BackUpSettingViewModel)
                {
                    (ControlViewModel as BackUpSettingViewModel).RefreshViewResource();
                }
            }
        }
    }

    /// <summary>
    /// 清理类型视图数据
    /// </summary>
    public class TypeListViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds one row's selection flag, label, tag, button style key and two icons. IsSelected
        /// raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        bool _isSelected;
        string _itemName = "";
        CleanTypeEnum _itemTagName;
        /// <summary>
        /// Default style key; each case in CreateItemByTagSource overwrites it with its own.
        /// </summary>
        string _btnStyleName = "QuickSettingBtnStyle";
        BitmapSource _itemIcon;
        /// <summary>
        /// Alternate icon for the row, paired with ItemIcon; both are set from resources when the
        /// row is created.
        /// </summary>
        BitmapSource _itemSelIcon;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; OnPropertyChanged("ItemName"); }
        }
        public CleanTypeEnum ItemTagName
        {
            get { return _itemTagName; }
            set { _itemTagName = value; OnPropertyChanged("ItemTagName"); }
        }
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set { _btnStyleName = value; OnPropertyChanged("BtnStyleName"); }
        }

        public BitmapSource ItemIcon
        {
            get { return _itemIcon; }
            set { _itemIcon = value; OnPropertyChanged("ItemIcon"); }
        }

        public BitmapSource ItemSelIcon
        {
            get { return _itemSelIcon; }
            set { _itemSelIcon = value; OnPropertyChanged("ItemSelIcon"); }
        }

        ICommand _clickCleanItemCheck;
        /// <summary>
        /// Raises a change notification on set, like the other properties; no code here assigns it.
        /// </summary>
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }


    }
}
