/*
 * Shows a connected device's name, phone number and serial number and, for devices that report
 * AirSync support, a storage breakdown by category. A worker thread starts an AirSync
 * content-and-storage query. The device answers through SyncAssetMetricsEvent, and its nested
 * metrics dictionary is parsed into DeviceCapacityData rows (audio, video, photo, application,
 * book, user data), which are added to DeviceCapacityList through the UI dispatcher. After
 * parsing, totals are read from the device info, an Others row takes the used space not covered by
 * the rows, and each row gets a bar width proportional to its share of capacity. Refresh clears
 * the list and runs the whole sequence again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Collections.ObjectModel;

using ImobiePodLib;
using PhoneCleanUI.Command;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using ImobiePodLib.Transfer.MediaTrans;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// Bound view model for the device info view; the size fields hold -1 until the first metrics
    /// callback fills them.
    /// </summary>
    public class DeviceInfoViewModel : ViewModelBase
    {
        #region 私有成员

        /// <summary>
        /// Bar width that a row taking 100% of DeviceCapacity would get; ComputeRectWidth scales
        /// each row's share against it.
        /// </summary>
        private double _borderWidth = 448;
        private IPod _ipod;
        /// <summary>
        /// AirSync session started by ReadDeviceCapacity; the metrics callback only detaches itself
        /// and stops the device service once this has been set.
        /// </summary>
        private AirSync _refreshAriy;
        private string _loadImagePath = "";


        #endregion
        #region 构造函数
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoViewModel"/> class.
        /// </summary>
        public DeviceInfoViewModel()
        {
            // The device shown is the one the shared window manager reports as selected at
            // construction; _ipod is assigned nowhere else in this class.
            WindowObjectManage windowsManage = WindowObjectManage.CreateInstence();
            _ipod = windowsManage.GetSelectDevicePodObject();
            InitDeviceDataInfo();
        }
        #endregion
        #region 方法
        /// <summary>
        /// Resets the loading image and base info, then either starts the capacity query on a new
        /// thread or, for devices without AirSync, switches the view to the not-supported tip.
        /// </summary>
        private void InitDeviceDataInfo()
        {
           
            LoadImagePath = "/Resources/Image/ToolBoxImage/loadding.gif";
            LoadDeviceBaseInfo();
            if (_ipod.DeviceInfo.IsAirSync)
            {
                // ReadDeviceCapacity runs off the UI thread and its callback may arrive off it
                // too, which is why every DeviceCapacityList.Add below goes through
                // Application.Current.Dispatcher.Invoke.
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    ReadDeviceCapacity();
                }));
                thread.Start();
            }
            else
            {
                //隐藏Loading图片，显示不支持提示图片
                RefreshVisible = Visibility.Collapsed;
                ImageVisible = Visibility.Collapsed;
                TipsVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 设置设备的基本信息
        /// </summary>
        private void LoadDeviceBaseInfo()
        {
            // Copied on the calling thread, so these values are set before any capacity data
            // arrives.
            DeviceName = _ipod.DeviceInfo.DeviceName;
            PhoneNumber = _ipod.DeviceInfo.PhoneNumber;
            SerialNumber = _ipod.DeviceInfo.SerialNumber;
        }

        /// <summary>
        /// 读取设备容量信息
        /// </summary>
        private void ReadDeviceCapacity()
        {
            if (_ipod != null)
            {
                // Refresh stays disabled until the callback receives a non-null metrics object; a
                // null answer leaves it disabled.
                IsRefreshEnabled = false;
                // Subscribing before StartAirSync means an answer raised during the start is not
                // missed; each call adds one handler and the callback removes it again.
                _ipod.SyncAssetMetricsEvent += new IPod.SyncAssetMetricsHandler(SyncAssetMetricsEvent);
                _refreshAriy = new AirSync(_ipod, SyncCtrType.AsContentAndStorageInfo);
                _refreshAriy.StartAirSync();
            }
        }

        /// <summary>
        /// Handles the device's answer: it detaches itself, stops the service, parses category
        /// sizes when an answer is present, then derives totals, the Others row and bar widths, and
        /// hides the loading indicator. Totals and Others are computed even when assetMetrices is
        /// null.
        /// </summary>
        private void SyncAssetMetricsEvent(object assetMetrices)
        {
            //只有在刷新时才调用下面的代码
            if (_refreshAriy != null && _ipod != null)
            {
                // A fresh delegate with the same target and method compares equal, so this removes
                // the subscription made in ReadDeviceCapacity and a later refresh does not receive
                // the answer twice.
                _ipod.SyncAssetMetricsEvent -= new IPod.SyncAssetMetricsHandler(SyncAssetMetricsEvent);
                _ipod.ManualStopIOS5Service();
            }
            if (assetMetrices != null)
            {
                IsRefreshEnabled = true;
                // Expected shape: a dictionary whose "Params" entry is itself a dictionary of
                // categories; any other shape is skipped without error and only the totals below
                // are filled.
                Dictionary<string, object> dictionary = assetMetrices as Dictionary<string, object>;
                if (dictionary != null && dictionary.Count > 0 && dictionary.ContainsKey("Params"))
                {
                    Dictionary<string, object> paramDict = dictionary["Params"] as Dictionary<string, object>;
                    if (paramDict != null && paramDict.Count > 0)
                        AnalyseDictionary(paramDict);
                    
                }
            }
            // Example: disk 64 GB and system 4 GB give DeviceCapacity 60 GB; with 25 GB available,
            // UsedSize is 35 GB. System space is excluded from the capacity that every bar width
            // is measured against.
            SystemSize = _ipod.DeviceInfo.TotalSystemCapacity;
            DeviceCapacity = _ipod.DeviceInfo.TotalDiskCapacity - _ipod.DeviceInfo.TotalSystemCapacity;
            long totalCapacity = _ipod.DeviceInfo.TotalDataCapacity;
            FreeSize = _ipod.DeviceInfo.TotalDataAvailable;
            UsedSize = DeviceCapacity - FreeSize;
            // Others must be computed after all category rows are in the list and before bar
            // widths, so it is sized from the other rows and also gets its own bar.
            ComputeOtherSize();
            ComputeRectWidth();
            //刷新完成，隐藏Loading图标
            LoadVisible = Visibility.Collapsed;
            // Nulls the loading image path; InitDeviceDataInfo sets it again on the next refresh.
            LoadImagePath = null;
        }

        /// <summary>
        /// Others is the used space the category rows do not explain: UsedSize 35 GB minus rows
        /// summing to 30 GB gives 5 GB. The sum is taken before the Others row is added, so it
        /// never counts itself; if the rows exceed UsedSize the result is negative and
        /// ComputeRectWidth hides its bar.
        /// </summary>
        private void ComputeOtherSize()
        {
            if (_deviceCapacityList != null)
            {
                long sum = _deviceCapacityList.Sum(d => d.ItemPhysicalSize);
                OthersSize = UsedSize - sum;
                
            }
            DeviceCapacityData OthersCapacity = new DeviceCapacityData();
            OthersCapacity.ItemName = LanguageResManager.GetResourceValue("text_id_318");// "其他";
            OthersCapacity.VerifyName = "Others";
            OthersCapacity.ItemCount = 0;
            OthersCapacity.ItemPhysicalSize = OthersSize;
            // Others has no item count, so its count label is hidden.
            OthersCapacity.ItemCountVisible = Visibility.Collapsed;
            ChooseCapacityImage(OthersCapacity);
            // Invoke waits until the UI thread has added the row, so ComputeRectWidth, which runs
            // next, already sees it.
            Application.Current.Dispatcher.Invoke(new Action(() =>{DeviceCapacityList.Add(OthersCapacity); }));
        }

        /// <summary>
        /// Width is the row's share of DeviceCapacity, rounded to four decimals, times 448.
        /// Example: 15 GB of 60 GB gives 0.25 and 112; 0.5 GB of 60 GB gives 0.0083 and 3.72, which
        /// is raised to 10 so small categories stay visible. Rows of zero or negative size are
        /// collapsed instead.
        /// </summary>
        private void ComputeRectWidth()
        {
            if (DeviceCapacityList != null && DeviceCapacityList.Count > 0)
            {
                foreach (DeviceCapacityData capacityData in DeviceCapacityList)
                {
                    //如果为0，则不显示
                    if (capacityData.ItemPhysicalSize > 0)
                    {
                        capacityData.RectVisible = Visibility.Visible;

                        double percent =(double) capacityData.ItemPhysicalSize / (double)DeviceCapacity;
                        capacityData.RectWidth = Math.Round(percent, 4) * _borderWidth;
                        if (capacityData.RectWidth > 0 && capacityData.RectWidth < 10)
                            capacityData.RectWidth = 10;
                        
                    }
                    else
                    {
                        capacityData.RectVisible = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive match against the four Media keys treated as video; every other Media
        /// key, known or not, is counted as audio by AnalyseDictionary.
        /// </summary>
        private bool VerifyIsVideo(string keyName)
        {
            bool isVideo = false;
            if (keyName.ToLower() == "musicvideo" || keyName.ToLower() == "tvepisode" ||
                keyName.ToLower() == "itunesuvideo" || keyName.ToLower() == "movie")
            {
                isVideo = true;
            }
            else
            {
                isVideo = false;
            }
            return isVideo;
        }

        /// <summary>
        /// Turns the Params dictionary into rows. Media sub-entries are merged into one audio row
        /// and one video row, and Ringtone and VoiceMemo go into that same audio row. Photo
        /// sub-entries are summed into one dictionary first. Application, Book and UserData each
        /// map to one row, and a category missing from the dictionary produces no row.
        /// </summary>
        private void AnalyseDictionary(Dictionary<string, object> paramsDict)
        {
            string itemName = "";
            //Media
            if (paramsDict.ContainsKey("Media"))
            {
                Dictionary<string, object> MediaDict = paramsDict["Media"] as Dictionary<string, object>;
                if (MediaDict != null && MediaDict.Count > 0)
                {
                    foreach (KeyValuePair<string, object> keyValue in MediaDict)
                    {
                        Dictionary<string, object> contentDict = keyValue.Value as Dictionary<string, object>;
                        if (contentDict != null && contentDict.Count > 0)
                        {
                            if (!VerifyIsVideo(keyValue.Key))
                            {
                                GetAudioDataInfo(contentDict);
                            }
                            else
                            {
                                GetVideoDataInfo(contentDict);
                            }
                        }
                    }
                }
            }
            //Photo
            if (paramsDict.ContainsKey("Photo"))
            {
                Dictionary<string, object> photoDict = paramsDict["Photo"] as Dictionary<string, object>;
                if (photoDict != null && photoDict.Count > 0)
                {
                    Dictionary<string, object> finalPhotoDict = new Dictionary<string, object>();
                    // Seeding both keys makes the dictionary non-empty, so GetItemDataInfo still
                    // adds a Photo row when every album totals zero.
                    finalPhotoDict.Add("_Count", 0);
                    finalPhotoDict.Add("_PhysicalSize", 0);
                    int photoCount = 0;
                    long photoPhysicalSize = 0;
                    foreach (KeyValuePair<string, object> keyValue in photoDict)
                    {
                        Dictionary<string, object> contentDict = keyValue.Value as Dictionary<string, object>;
                        if (contentDict != null && contentDict.Count > 0)
                        {
                            // Each photo sub-dictionary must contain both _Count and
                            // _PhysicalSize, because they are read by indexer without ContainsKey.
                            // _PhysicalSize must be a boxed long, because the (long) unboxing
                            // fails for any other numeric type.
                            photoCount += contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                            photoPhysicalSize += contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                        }
                    }
                    finalPhotoDict["_Count"] = photoCount;
                    finalPhotoDict["_PhysicalSize"] = photoPhysicalSize;
                    itemName = LanguageResManager.GetResourceValue("text_id_314");
                    GetItemDataInfo(finalPhotoDict, itemName, "Photo");
                    finalPhotoDict.Clear();
                    finalPhotoDict = null;
                }
            }
            //APP
            if (paramsDict.ContainsKey("Application"))
            {
                Dictionary<string, object> applicationDict = paramsDict["Application"] as Dictionary<string, object>;
                itemName = LanguageResManager.GetResourceValue("text_id_315");
                // Passed through unchecked; a missing or non-dictionary value becomes null and
                // GetItemDataInfo then adds nothing.
                GetItemDataInfo(applicationDict, itemName, "Application");
            }
            //Book
            if (paramsDict.ContainsKey("Book"))
            {
                Dictionary<string, object> BookDict = paramsDict["Book"] as Dictionary<string, object>;
                itemName = LanguageResManager.GetResourceValue("text_id_316");
                GetItemDataInfo(BookDict, itemName, "Book");
            }

            //Audio
            if (paramsDict.ContainsKey("Ringtone"))
            {
                Dictionary<string, object> RingToneDict = paramsDict["Ringtone"] as Dictionary<string, object>;
                // Media is processed first, so if it produced an audio row these sizes are added
                // to it; otherwise this call creates the row.
                GetAudioDataInfo(RingToneDict);
            }
            //VoiceMemo 音频备忘录
            if (paramsDict.ContainsKey("VoiceMemo"))
            {
                Dictionary<string, object> voiceMemoDict = paramsDict["VoiceMemo"] as Dictionary<string, object>;
                GetAudioDataInfo(voiceMemoDict);
            }
            //UserData
            if (paramsDict.ContainsKey("UserData"))
            {
                Dictionary<string, object> UserDataDict = paramsDict["UserData"] as Dictionary<string, object>;
                itemName = LanguageResManager.GetResourceValue("text_id_317");
                GetItemDataInfo(UserDataDict, itemName, "UserData");
            }
        }

        /// <summary>
        /// 获取容量数据项
        /// </summary>
        /// <param name="contentDict">结果字典</param>
        /// <param name="itemName">项目标题</param>
        /// <param name="verifyName">项目标记</param>
        /// <returns></returns>
        private void GetItemDataInfo(Dictionary<string, object> contentDict, string itemName, string verifyName)
        {
            DeviceCapacityData deviceCapacity = null;

            // Null or empty input adds no row; a missing _Count or _PhysicalSize leaves that field
            // at 0.
            if (contentDict != null && contentDict.Count > 0)
            {
                deviceCapacity = new DeviceCapacityData();
                deviceCapacity.ItemName = itemName;
                deviceCapacity.VerifyName = verifyName;
                if (contentDict.ContainsKey("_Count"))
                {
                    deviceCapacity.ItemCount = contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                }
                if (contentDict.ContainsKey("_PhysicalSize"))
                {
                    deviceCapacity.ItemPhysicalSize = contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                }
                ChooseCapacityImage(deviceCapacity);
                // Invoke waits for the add, so the audio and video lookups that follow in the same
                // parse find rows added earlier.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceCapacityList.Add(deviceCapacity);
                }));
            }
        }

        /// <summary>
        /// 获取视频数据
        /// </summary>
        /// <param name="contentDict">结果字典</param>
        private void GetVideoDataInfo(Dictionary<string, object> contentDict)
        {
            DeviceCapacityData deviceCapacity = null;
            // Deferred query, evaluated against the list's current contents at Count() and
            // First(), so a row added by an earlier call in this parse is found.
            var setDataInfo = from d in DeviceCapacityList
                              where d.VerifyName.ToLower() == "video"
                              select d;
            // The first video source creates the row and each later one adds its count and size to
            // it. Example: movies at 2 GB, then music videos at 0.5 GB, give one video row of 2.5
            // GB.
            if (setDataInfo == null || setDataInfo.Count() == 0)
            {
                deviceCapacity = new DeviceCapacityData();
                deviceCapacity.VerifyName = "video";
                deviceCapacity.ItemName = LanguageResManager.GetResourceValue("text_id_313");
                if (contentDict.ContainsKey("_Count"))
                {
                    deviceCapacity.ItemCount = contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                }
                if (contentDict.ContainsKey("_PhysicalSize"))
                {
                    deviceCapacity.ItemPhysicalSize = contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                }
                ChooseCapacityImage(deviceCapacity);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceCapacityList.Add(deviceCapacity);
                }));
            }
            else
            {
                deviceCapacity = setDataInfo.First();
                if (deviceCapacity != null)
                {
                    if (contentDict.ContainsKey("_Count"))
                    {
                        deviceCapacity.ItemCount += contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                    }
                    if (contentDict.ContainsKey("_PhysicalSize"))
                    {
                        deviceCapacity.ItemPhysicalSize += contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                    }
                }
            }
        }

        /// <summary>
        /// 获取音频数据
        /// </summary>
        /// <param name="contentDict"></param>
        private void GetAudioDataInfo(Dictionary<string, object> contentDict)
        {
            DeviceCapacityData deviceCapacity = null;
            // Same create-or-accumulate rule as GetVideoDataInfo, keyed on the audio tag; it is
            // fed by Media audio keys, Ringtone and VoiceMemo.
            var setDataInfo = from d in DeviceCapacityList
                              where d.VerifyName.ToLower() == "audio"
                              select d;
            if (setDataInfo == null || setDataInfo.Count() == 0)
            {
                deviceCapacity = new DeviceCapacityData();
                deviceCapacity.VerifyName = "audio";
                deviceCapacity.ItemName = LanguageResManager.GetResourceValue("text_id_312");
                if (contentDict.ContainsKey("_Count"))
                {
                    deviceCapacity.ItemCount = contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                }
                if (contentDict.ContainsKey("_PhysicalSize"))
                {
                    deviceCapacity.ItemPhysicalSize = contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                }
                ChooseCapacityImage(deviceCapacity);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceCapacityList.Add(deviceCapacity);
                }));
            }
            else
            {
                deviceCapacity = setDataInfo.First();
                if (deviceCapacity != null)
                {
                    if (contentDict.ContainsKey("_Count"))
                    {
                        deviceCapacity.ItemCount += contentDict["_Count"] != null ? Convert.ToInt32(contentDict["_Count"]) : 0;
                    }
                    if (contentDict.ContainsKey("_PhysicalSize"))
                    {
                        // Accumulating changes properties of a row already in the list, so the
                        // row's own change notifications update the view without touching the
                        // collection.
                        deviceCapacity.ItemPhysicalSize += contentDict["_PhysicalSize"] != null ? (long)contentDict["_PhysicalSize"] : 0;
                    }
                }
            }
        }

        /// <summary>
        /// 根据项目的标记，设置显示的图片和文字颜色
        /// </summary>
        /// <param name="deviceCapacity">容量对象</param>
        private void ChooseCapacityImage(DeviceCapacityData deviceCapacity)
        {
            // Tags are lowercased before matching, so "Photo" and "Others" match their cases here;
            // an unknown tag leaves the icon and color at their empty defaults.
            string verifyName = deviceCapacity.VerifyName.ToLower();
            switch (verifyName)
            {
                case "application":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/app_icon.png";
                    deviceCapacity.ColorText = "#79a74f";
                    break;
                case "book":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/book_icon.png";
                    deviceCapacity.ColorText = "#13ced3";
                    break;
                case "userdata":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/userdate_icon.png";
                    deviceCapacity.ColorText = "#2a9179";
                    break;
                case "audio":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/audio_icon.png";
                    deviceCapacity.ColorText = "#60a5e2";
                    break;
                case "video":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/video_icon.png";
                    deviceCapacity.ColorText = "#a57ab2";
                    break;
                case "photo":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/photo_icon.png";
                    deviceCapacity.ColorText = "#ea7e38";
                    break;
                case "others":
                    deviceCapacity.RectBigImage = "/Resources/Image/Setting/Capacity/other_icon.png";
                    deviceCapacity.ColorText = "#ecb32f";
                    break;
            }
        }

        /// <summary>
        /// Clearing first matters: without it the audio and video lookups would keep adding to the
        /// old rows and a second Others row would be appended.
        /// </summary>
        private void RefreshCommandMethod()
        {
            // Shows the loading indicator again; the metrics callback collapses it once the new
            // answer is in.
            LoadVisible = Visibility.Visible;
            //先清除之前的记录
            if (_deviceCapacityList != null)
                _deviceCapacityList.Clear();
            InitDeviceDataInfo();
        }

        #endregion
        #region 绑定属性

        /// <summary>
        /// 预加载图片
        /// </summary>
        public string LoadImagePath
        {
            get { return _loadImagePath; }
            set
            {
                _loadImagePath = value;
                OnPropertyChanged("LoadImagePath");
            }
        }

        private Visibility _loadVisible = Visibility.Visible;
        /// <summary>
        /// 预加载控件可见性
        /// </summary>
        public Visibility LoadVisible
        {
            get { return _loadVisible; }
            set
            {
                _loadVisible = value;
                OnPropertyChanged("LoadVisible");
            }
        }

        private Visibility _tipsVisible = Visibility.Collapsed;
        /// <summary>
        /// 不支持提示控件可见性
        /// </summary>
        public Visibility TipsVisible
        {
            get { return _tipsVisible; }
            set
            {
                _tipsVisible = value;
                OnPropertyChanged("TipsVisible");
            }
        }

        private Visibility _imageVisible;
        /// <summary>
        /// 图片可见性
        /// </summary>
        public Visibility ImageVisible
        {
            get { return _imageVisible; }
            set
            {
                _imageVisible = value;
                OnPropertyChanged("ImageVisible");
            }
        }

        private Visibility _refreshVisible;
        /// <summary>
        /// 刷新图标可见性
        /// </summary>
        public Visibility RefreshVisible
        {
            get { return _refreshVisible; }
            set
            {
                _refreshVisible = value;
                OnPropertyChanged("RefreshVisible");
            }
        }

        private string _serialNumber;
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        private string _deviceName;
        /// <summary>
        /// 设备名称 
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        private string _deviceImg;
        /// <summary>
        /// 设备照片img
        /// </summary>
        public string DeviceImg
        {
            get { return _deviceImg; }
            set
            {
                _deviceImg = value;
                OnPropertyChanged("DeviceImg");
            }
        }

        private string _familyName;
        /// <summary>
        /// 设备类别
        /// </summary>
        public string FamilyName
        {
            get { return _familyName; }
            set
            {
                _familyName = value;
                OnPropertyChanged("FamilyName");
            }
        }

        private string _deviceType;
        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        private string _battery;
        /// <summary>
        /// 电池
        /// </summary>
        public string Battery
        {
            get { return _battery; }
            set
            {
                _battery = value;
                OnPropertyChanged("Battery");
            }
        }

        private string _version;
        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
            }
        }

        private string _phoneNumber;
        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// -1 means not measured yet; ComputeOtherSize replaces it.
        /// </summary>
        private long _othersSize = -1;
        /// <summary>
        /// 其他大小
        /// </summary>
        public long OthersSize
        {
            get { return _othersSize; }
            set
            {
                _othersSize = value;
                OnPropertyChanged("OthersSize");
            }
        }

        private long _systemSize = -1;
        /// <summary>
        /// 系统大小
        /// </summary>
        public long SystemSize
        {
            get { return _systemSize; }
            set
            {
                _systemSize = value;
                OnPropertyChanged("SystemSize");
            }
        }

        /// <summary>
        /// Disk capacity minus system capacity; it is the denominator of every bar width, so it
        /// must be set before ComputeRectWidth runs.
        /// </summary>
        private long _deviceCapacity = -1;
        /// <summary>
        /// 磁盘容量
        /// </summary>
        public long DeviceCapacity
        {
            get { return _deviceCapacity; }
            set
            {
                _deviceCapacity = value;
                OnPropertyChanged("DeviceCapacity");
            }
        }

        /// <summary>
        /// DeviceCapacity minus FreeSize; Others is derived from it.
        /// </summary>
        private long _usedSize;
        /// <summary>
        /// 已用空间
        /// </summary>
        public long UsedSize
        {
            get { return _usedSize; }
            set
            {
                _usedSize = value;
                OnPropertyChanged("UsedSize");
            }
        }

        private long _freeSize = -1;
        /// <summary>
        /// 可用空间
        /// </summary>
        public long FreeSize
        {
            get { return _freeSize; }
            set
            {
                _freeSize = value;
                OnPropertyChanged("FreeSize");
            }
        }

        /// <summary>
        /// Set false by ReadDeviceCapacity and true again only when a non-null answer arrives.
        /// </summary>
        private bool _isRefreshEnabled;
        /// <summary>
        /// 刷新是否可用
        /// </summary>
        public bool IsRefreshEnabled
        {
            get { return _isRefreshEnabled; }
            set
            {
                _isRefreshEnabled = value;
                OnPropertyChanged("IsRefreshEnabled");
            }
        }
        /// <summary>
        /// 命令
        /// </summary>
        private ICommand _refreshCommand;
        /// <summary>
        /// 刷新按钮命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Each read builds a new RelayCommand that runs RefreshCommandMethod.
                return new RelayCommand(param =>
                {
                    RefreshCommandMethod();
                });
            }
            set { _refreshCommand = value; }
        }

        /// <summary>
        /// Created here so the null checks in ComputeOtherSize and RefreshCommandMethod pass unless
        /// the setter is given null.
        /// </summary>
        private ObservableCollection<DeviceCapacityData> _deviceCapacityList = new ObservableCollection<DeviceCapacityData>();
        /// <summary>
        /// 获取或设置设备的容量集
        /// </summary>
        public ObservableCollection<DeviceCapacityData> DeviceCapacityList
        {
            get { return _deviceCapacityList; }
            set
            {
                _deviceCapacityList = value;
                OnPropertyChanged("DeviceCapacityList");
            }
        }

        #endregion
    }

    #region 容量数据信息管理器
    /// <summary>
    /// One bar of the capacity breakdown: a localized name, a tag that is matched in lowercase to
    /// find and style the row, the item count and size, and the derived bar width, visibility,
    /// color and icon.
    /// </summary>
    public class DeviceCapacityData : ViewModelBase
    {
        private string _itemName = "";
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        private string _verifyName = "";
        /// <summary>
        /// 项目标记
        /// </summary>
        public string VerifyName
        {
            get { return _verifyName; }
            set
            {
                _verifyName = value;
                OnPropertyChanged("VerifyName");
            }
        }

        private int _itemCount = 0;
        /// <summary>
        /// 项目数量
        /// </summary>
        public int ItemCount
        {
            get { return _itemCount; }
            set
            {
                _itemCount = value;
                OnPropertyChanged("ItemCount");
            }
        }

        /// <summary>
        /// Summed in place when several sources share one row.
        /// </summary>
        private long _itemPhysicalSize = 0;
        /// <summary>
        /// 项目占用大小
        /// </summary>
        public long ItemPhysicalSize
        {
            get { return _itemPhysicalSize; }
            set
            {
                _itemPhysicalSize = value;
                OnPropertyChanged("ItemPhysicalSize");
            }
        }

        private double _rectWidth;
        /// <summary>
        /// 矩形长度
        /// </summary>
        public double RectWidth
        {
            // Set by ComputeRectWidth; at least 10 whenever the size is positive.
            get { return _rectWidth; }
            set
            {
                _rectWidth = value;
                OnPropertyChanged("RectWidth");
            }
        }

        private Visibility _rectVisible;
        /// <summary>
        /// 矩形可见性
        /// </summary>
        public Visibility RectVisible
        {
            get { return _rectVisible; }
            set
            {
                _rectVisible = value;
                OnPropertyChanged("RectVisible");
            }
        }

        private string _colorText = "";
        /// <summary>
        /// 项目字体颜色
        /// </summary>
        public string ColorText
        {
            get { return _colorText; }
            set
            {
                // Hex color string chosen by ChooseCapacityImage from the tag.
                _colorText = value;
                OnPropertyChanged("ColorText");
            }
        }

        private string _rectBigImage = "";
        /// <summary>
        /// 矩形大图图标
        /// </summary>
        public string RectBigImage
        {
            get { return _rectBigImage; }
            set
            {
                _rectBigImage = value;
                OnPropertyChanged("RectBigImage");
            }
        }

        private Visibility _itemCountVisible;
        /// <summary>
        /// 项目数量可见性
        /// </summary>
        public Visibility ItemCountVisible
        {
            // Left at its default for every row except Others, which collapses it.
            get { return _itemCountVisible; }
            set
            {
                _itemCountVisible = value;
                OnPropertyChanged("ItemCountVisible");
            }
        }
    }
    #endregion
}
