/*
 * Builds the checkable list of scan items for one clean type and keeps each item's checked state
 * in a per-device INI file, one section per clean type. ReadCommonSetting must run first: it sets
 * _scanEnum, fills _itemDictionary, computes configPath and the large-video path, then adds one
 * SettingItemModel per dictionary entry. Later writes from SetScanItem, SetScanItemDefaultData and
 * RecordBackupSettingContent go to those paths. INI keys are the localized ItemName strings, not
 * Scankey. RefreshViewResource re-resolves item text after a language change, and
 * LargeVideoConvert turns a byte count into a rounded value and a unit.
 */
using IPhoneConnector;
using PhoneCleanView.Utilities;
using ToolsHelper;
using ToolsHelper.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;

namespace PhoneCleanView.ViewModel.Control.Setting
{
    /// <summary>
    /// Common Setting view model.
    /// </summary>
    public class CommonSettingViewModel : ViewModelBase
    {
        private string detailImgPath = "/Resources/Image/Setting/{0}.png";

        /// <summary>
        /// Set only by the one-argument constructor; ReadCommonSetting reads its ProductVersion and
        /// SerialNumber, so it must not be null by then.
        /// </summary>
        private IPhone _iphone;
        /// <summary>
        /// Maps a ScanChildItem name to its default checked state, which is used only when no INI
        /// file exists yet; GetItemListData clears and refills it.
        /// </summary>
        private Dictionary<string, bool> _itemDictionary = new Dictionary<string, bool>();

        /// <summary>
        /// Chooses both which items GetItemListData lists and the INI section name that reads and
        /// writes use.
        /// </summary>
        public CleanTypeEnum _scanEnum = CleanTypeEnum.SilentClean;

        //构造路径
        private string configPath;
        /// <summary>
        /// The per-device directory comes from the serial number, and configPath (declared above)
        /// joins it with "&lt;CleanType&gt;.ini".
        /// </summary>
        private string _configDirPath = "";
        private string _largeVideoSizePath = "";
        /// <summary>
        /// Starts as the IMB_Unit_3 resource, the same unit LargeVideoConvert picks for the MB
        /// range.
        /// </summary>
        private string _sizeUnitChar = LangResManager.GetResourceValue("IMB_Unit_3");
        public string SizeUnitChar
        {
            get { return _sizeUnitChar; }
            set
            {
                _sizeUnitChar = value;
                this.OnPropertyChanged("SizeUnitChar");
            }
        }
        /// <summary>
        /// Output of LargeVideoConvert; as a plain field it raises no change notification.
        /// </summary>
        public double largeVideoSizeResult = 0.0;

        /// <summary>
        /// IsChange
        /// Save change data
        /// </summary>
        private bool _isChange = false;
        /// <summary>
        /// Plain flag with no notification; while it is true, each read of SetMaxSizeOfLargeVideo
        /// also writes the value to the large-video INI file.
        /// </summary>
        public bool IsChange
        {
            get { return _isChange; }
            set
            {
                _isChange = value;
            }
        }

        private double _setMaxSizeOfLargeVideo;
        /// <summary>
        /// SetMaxSizeOfLargeVideo
        /// Max size of large video in MB
        /// </summary>
        public double SetMaxSizeOfLargeVideo
        {
            // The getter has a side effect: every read while IsChange is true calls
            // RecordBackupSettingContent, so a binding that re-reads the value rewrites the file
            // each time.
            get
            {
                if (IsChange)
                {
                    RecordBackupSettingContent();
                }
                return _setMaxSizeOfLargeVideo;
            }

            set
            {
                // The equality check skips the notification when the same value is assigned again.
                if (this._setMaxSizeOfLargeVideo != value)
                {
                    this._setMaxSizeOfLargeVideo = value;

                    base.OnPropertyChanged("SetMaxSizeOfLargeVideo");
                }
            }
        }

        /// <summary>
        /// Starts collapsed; nothing in this class assigns it.
        /// </summary>
        private Visibility _setMaxSizeVisual = Visibility.Collapsed;
        /// <summary>
        /// Set Max Size Of LargeVideo Visibility
        /// </summary>
        public Visibility SetMaxSizeVisual
        {
            get { return _setMaxSizeVisual; }
            set
            {
                _setMaxSizeVisual = value;
                this.OnPropertyChanged("SetMaxSizeVisual");
            }
        }

        /// <summary>
        /// ReadCommonSetting appends to this collection without clearing it, so each call adds
        /// another full set of items.
        /// </summary>
        private ObservableCollection<SettingItemModel> _settingItemCollection = new ObservableCollection<SettingItemModel>();
        /// <summary>
        /// Setting Item Model Collection.
        /// </summary>
        public ObservableCollection<SettingItemModel> SettingItemCollection
        {
            get { return _settingItemCollection; }
            set
            {
                this._settingItemCollection = value;

                base.OnPropertyChanged("SettingItemCollection");
            }
        }

        private ICommand _revertSetting;
        /// <summary>
        /// Revert to defalut setting.
        /// </summary>
        public ICommand RevertSetting
        {
            // Each read builds a new command that checks every item and writes "true" for each
            // one.
            get
            {
                return new RelayCommand(param =>
                {
                    SetScanItemDefaultData();
                });
            }
            set
            {
                _revertSetting = value;
                this.OnPropertyChanged("RevertSetting");
            }
        }

        public delegate void NoticeLangUpdateHandler();
        /// <summary>
        /// Raised by RefreshViewResource after the item names and descriptions have been
        /// re-resolved.
        /// </summary>
        public event NoticeLangUpdateHandler NoticeLangUpdateEvent;
        /// <summary>
        /// Leaves _iphone null, so ReadCommonSetting cannot be used on an instance built this way.
        /// </summary>
        public CommonSettingViewModel()
        {
        }


        public CommonSettingViewModel(IPhone iPhone)
        {
            _iphone = iPhone;
        }

        private void GetItemListData()
        {
            _itemDictionary.Clear();
            bool isLocked = false;
            // Devices below 8.3 get isLocked true, which makes the three App items default to
            // checked; e.g. "8.2.1" gives true and "9.0" gives false. A version string without a
            // minor part makes the Version constructor throw.
            Version ver = (new Version("8.3"));
            if ((new Version(_iphone.ProductVersion)) < ver)
            {
                isLocked = true;
            }
            // Each case adds distinct keys, since a duplicate would make Add throw; a clean type
            // with no case leaves the dictionary empty and the collection unchanged.
            switch (_scanEnum)
            {
                case CleanTypeEnum.QuickClean:
                    _itemDictionary.Add(ScanChildItem.AppTempJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.AppCachesJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.AppCookiesJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.DownloadTempJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.CrashLogJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.StorageJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.RadioTempJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.InvalidDataJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.PhotoCachesJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.FilterPhotoJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.ArtworkCachesJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.OtherPhotoJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.PhotosTrashJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.LargePhotoJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.LargeMediaJunk.ToString(), true);
                    break;
                case CleanTypeEnum.InternetClean:
                    _itemDictionary.Add(ScanChildItem.SafariCookieJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.SafariHistoryJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.SafariCachesJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.BrowsingHistoryJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.WebEmailJunk.ToString(), true);
                    break;
                case CleanTypeEnum.PrivacyClean:
                    _itemDictionary.Add(ScanChildItem.CallHistoryJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.DeviceSMSJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.NoteJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.SMSDeleteJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.SMSAttachmentsJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.CallHistorysDeleteJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.NoteDeleteJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.NoteAttachmentsJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.VoiceMailJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.ContactJunk.ToString(), true);
                    break;
                case CleanTypeEnum.SystemClean:
                    _itemDictionary.Add(ScanChildItem.IOSNotificationJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.AppRemainFilesJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.RunningAppJunk.ToString(), true);
                    break;
                case CleanTypeEnum.SilentClean:
                    _itemDictionary.Add(ScanChildItem.AppTempJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.AppCachesJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.AppCookiesJunk.ToString(), isLocked);
                    _itemDictionary.Add(ScanChildItem.DownloadTempJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.CrashLogJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.PhotoCachesJunk.ToString(), true);
                    _itemDictionary.Add(ScanChildItem.ArtworkCachesJunk.ToString(), true);
                    break;
            }
        }

        /// <summary>
        /// 读取扫描项设置。
        /// </summary>
        /// <param name="scanEnum">清理类型</param>
        public void ReadCommonSetting(CleanTypeEnum scanEnum)
        {
            // _scanEnum and the dictionary have to be set before any path is built or any item is
            // created.
            _scanEnum = scanEnum;
            GetItemListData();
            _configDirPath = ToolsHelperView.GetSettingConfigPath(_iphone.SerialNumber);
            _largeVideoSizePath = ToolsHelperView.GetLargeVideoSizeConfigPath();
            // For QuickClean this gives "<dir>\QuickClean.ini", read and written under the section
            // "QuickClean".
            configPath = Path.Combine(_configDirPath, string.Format("{0}.ini", scanEnum.ToString()));

            if (File.Exists(configPath))
            {
                // The counter is incremented before it is assigned, so Ids start at 2; the 15
                // QuickClean items get 2 to 16.
                int count = 1;
                foreach (KeyValuePair<string, bool> item in _itemDictionary)
                {
                    SettingItemModel settingItem = new SettingItemModel();
                    settingItem.Scankey = item.Key;
                    StringBuilder temp = new StringBuilder(500);
                    // Must run before the lookup, because the localized ItemName it sets is the
                    // INI key.
                    MatchingItemContent(settingItem, item.Key);
                    // A missing key returns the null default, which leaves the buffer empty, so
                    // the item shows unchecked; any value other than true or false makes
                    // Convert.ToBoolean throw.
                    Win32API.GetPrivateProfileString(scanEnum.ToString(), settingItem.ItemName, null, temp, 500, configPath);
                    string tempStr = temp.ToString();
                    settingItem.IsChecked = !string.IsNullOrEmpty(tempStr) ? Convert.ToBoolean(tempStr) : false;
                    // The closure captures this item, so the command writes that item's IsChecked
                    // as it stands when the command runs.
                    settingItem.SettingCommand = new RelayCommand(param =>
                      {
                          SetScanItem(settingItem);
                      });
                    count++;
                    settingItem.Id = count;
                    SettingItemCollection.Add(settingItem);
                }
            }
            else
            {
                // No file exists yet, so each item takes its dictionary default.
                int count = 1;
                foreach (KeyValuePair<string, bool> item in _itemDictionary)
                {
                    SettingItemModel settingItem = new SettingItemModel();
                    settingItem.Scankey = item.Key;
                    MatchingItemContent(settingItem, item.Key);
                    settingItem.IsChecked = item.Value;
                    // A new file is seeded with the dictionary default for every item, matching
                    // the on-screen state.
                    Win32API.WritePrivateProfileString(scanEnum.ToString(), settingItem.ItemName, item.Value.ToString().ToLower(), configPath);
                    settingItem.SettingCommand = new RelayCommand(param =>
                    {
                        SetScanItem(settingItem);
                    });
                    count++;
                    settingItem.Id = count;
                    SettingItemCollection.Add(settingItem);
                }
            }
        }

        /// <summary>
        /// A size of zero or less leaves largeVideoSizeResult and SizeUnitChar unchanged.
        /// decimalPoints is raised by one, so the rounding keeps one more digit than the caller
        /// passed. For example, 5,242,880 bytes with 1 decimal gives ss = 5120 and ps = 5, which
        /// lands in the MB branch and rounds to 5 at 2 digits. Exactly 1,048,576 bytes gives ss =
        /// 1024, which is not greater, so it shows as 1024 KB. A digit count Math.Round rejects
        /// (above 15, or below 0 after the increment) falls into the catch, which sets 0 and an
        /// empty unit.
        /// </summary>
        public void LargeVideoConvert(long fileSize, int decimalPoints)
        {
            if (fileSize > 0)
            {
                try
                {
                    decimalPoints++;
                    double ps = ((double)fileSize) / 1048576;
                    double ss = ((double)fileSize) / 1024;
                    
                    //当总容量小于1k，用B作单位,；当总容量大于1k，没有达到1M，用KB作单位；大于1M没有达到1G，用M作单位，否则用G作单位
                    if (fileSize < 1024)
                    {
                        this.largeVideoSizeResult = fileSize;
                        SizeUnitChar = " " + LangResManager.GetResourceValue("IMB_Unit_1");
                    }
                    else if (ps > 1024)
                    {
                        double gs = ((double)fileSize) / (1073741824);
                        this.largeVideoSizeResult = Math.Round(gs, decimalPoints);
                        SizeUnitChar = " " + LangResManager.GetResourceValue("IMB_Unit_4");
                    }
                    else if (ss > 1024)
                    {
                        this.largeVideoSizeResult = Math.Round(ps, decimalPoints);
                        SizeUnitChar = " " + LangResManager.GetResourceValue("IMB_Unit_3");
                    }
                    else
                    {
                        this.largeVideoSizeResult = Math.Round(ss, decimalPoints);
                        SizeUnitChar = " " + LangResManager.GetResourceValue("IMB_Unit_2");
                    }
                }
                catch
                {
                    this.largeVideoSizeResult = 0.0;
                    SizeUnitChar = "";
                }
            }
        }

        public void RecordBackupSettingContent()
        {
            // Rounds the MB value to a whole number, then converts it to bytes; e.g. 500.4 becomes
            // 500 × 1,048,576 = 524,288,000, stored under the key LargeVideoSize.
            long tempValue = ((long)Math.Round(_setMaxSizeOfLargeVideo)) * ((long)Math.Pow(2, 20));
            Win32API.WritePrivateProfileString(ToolsHelper.RegisterInfo.SoftwareInfo.ProgramAppName, "LargeVideoSize", tempValue.ToString(), _largeVideoSizePath);
        }

        /// <summary>
        /// An empty key leaves the item untouched. A name that Enum.Parse rejects is logged and
        /// falls back to AppCachesJunk, so the item shows that entry's text. Resource keys come
        /// from the lowercase enum name, e.g. "scan_appcachesjunk" and
        /// "scan_appcachesjunk_description".
        /// </summary>
        private void MatchingItemContent(SettingItemModel settingItem, string DictKeyName)
        {
            if (string.IsNullOrEmpty(DictKeyName))
            {
                return;
            }
            ScanChildItem scanChildItem = ScanChildItem.AppCachesJunk;
            try
            {
                scanChildItem = (ScanChildItem)Enum.Parse(typeof(ScanChildItem), DictKeyName);
            }
            catch
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Enum parse [" + DictKeyName + "] Failed.");
            }
            string temStr_img = string.Format("IMG_Setting_{0}", scanChildItem.ToString().ToLower());
            settingItem.ItemImgPath = LangResManager.GetResourceValue(temStr_img);
            string temStr = string.Format("scan_{0}", scanChildItem.ToString().ToLower());
            settingItem.ItemName = LangResManager.GetResourceValue(temStr);
            string temStr1 = string.Format("scan_{0}_description", scanChildItem.ToString().ToLower());
            settingItem.Description = LangResManager.GetResourceValue(temStr1);
        }

        private void SetScanItem(SettingItemModel settingItem)
        {
            // Writes lowercase "true" or "false", which Convert.ToBoolean reads back in
            // ReadCommonSetting.
            Win32API.WritePrivateProfileString(_scanEnum.ToString(), settingItem.ItemName, settingItem.IsChecked.ToString().ToLower(), configPath);
        }

        /// <summary>
        /// Set default scan item setting
        /// Select all scanning item.
        /// </summary>
        private void SetScanItemDefaultData()
        {
            // The _itemDictionary defaults play no part here, so even items that default to
            // unchecked become checked.
            foreach (SettingItemModel item in SettingItemCollection)
            {
                item.IsChecked = true;
                Win32API.WritePrivateProfileString(_scanEnum.ToString(), item.ItemName, "true", configPath);
            }
        }

        /// <summary>
        /// 修改位置的显示、方式提示等语言的刷新。
        /// </summary>
        public void RefreshViewResource()
        {
            // Only the name and description are refreshed; ItemImgPath keeps its earlier value.
            foreach (SettingItemModel item in SettingItemCollection)
            {
                ChangeItemName(item);
            }
            // The null check lets this run when nothing has subscribed.
            if (NoticeLangUpdateEvent != null)
            {
                NoticeLangUpdateEvent();
            }
        }

        /// <summary>
        /// Uses the same parse-with-fallback as MatchingItemContent. Because ItemName changes here,
        /// later SetScanItem writes use the new-language name as the INI key.
        /// </summary>
        private void ChangeItemName(SettingItemModel settingItem)
        {
            if (string.IsNullOrEmpty(settingItem.Scankey))
            {
                return;
            }
            ScanChildItem scanChildItem = ScanChildItem.AppCachesJunk;
            try
            {
                scanChildItem = (ScanChildItem)Enum.Parse(typeof(ScanChildItem), settingItem.Scankey);
            }
            catch
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Enum parse [" + settingItem.Scankey + "] Failed.");
            }
            string temStr = string.Format("scan_{0}", scanChildItem.ToString().ToLower());
            settingItem.ItemName = LangResManager.GetResourceValue(temStr);
            string temStr1 = string.Format("scan_{0}_description", scanChildItem.ToString().ToLower());
            settingItem.Description = LangResManager.GetResourceValue(temStr1);
        }
    }

    /// <summary>
    /// Setting item model.
    /// </summary>
    public class SettingItemModel : ViewModelBase
    {
        private string _itemImgPath = "";

        /// <summary>
        /// Assigned by ReadCommonSetting from 2 upward, in dictionary order.
        /// </summary>
        public int Id { get; set; }

        private bool _isChecked = false;

        /// <summary>
        /// Raises a notification on every assignment, even when the value does not change.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;

                base.OnPropertyChanged("IsChecked");
            }
        }

        public string ItemImgPath
        {
            get { return _itemImgPath; }
            set
            {
                _itemImgPath = value;

                base.OnPropertyChanged("ItemImgPath");
            }
        }

        private string _itemName = "";
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;

                base.OnPropertyChanged("ItemName");
            }
        }

        private string _description = "";
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;

                base.OnPropertyChanged("Description");
            }
        }

        private string _scankey = "";
        /// <summary>
        /// Holds the ScanChildItem name, which stays the same across languages; ChangeItemName
        /// parses it to re-resolve the localized text.
        /// </summary>
        public string Scankey
        {
            get { return _scankey; }
            set
            {
                _scankey = value;
                base.OnPropertyChanged("Scankey");
            }
        }

        private ICommand _settingCommand;
        /// <summary>
        /// Set by ReadCommonSetting to a command that saves this item's checked state to the INI
        /// file.
        /// </summary>
        public ICommand SettingCommand
        {
            get { return _settingCommand; }
            set
            {
                _settingCommand = value;
                this.OnPropertyChanged("SettingCommand");
            }
        }

        public SettingItemModel()
        { }
    }
}
