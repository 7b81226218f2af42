/*
 * Builds the storage-usage breakdown for a connected device and exposes it to a WPF view as
 * bindable properties plus an ObservableCollection of DeviceCapacityData rows. InitDeviceDataInfo
 * clears the rows on the UI thread. A worker thread then reads the disk totals, prepares a temp
 * folder and starts an AirSync asset sync, whose metrics callback drives LoadMediaUsage. That
 * method copies the media and photo SQLite databases from the device and sums the files that still
 * exist there. It adds rows for audio, video, books (only when any are reported), photos and apps,
 * then an "others" row for the rest of the used space, and turns each row's share of capacity into
 * a bar width for RectSliderAnimation. The database helpers share the _localDBPath and
 * dbConnection fields, so each copy-then-query pair must finish before the next one starts.
 */
using IPhoneConnector;
using IPhoneConnector.Applications;
using IPhoneConnector.SyncDevices;
using PhoneCleanView.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control;
using PhoneCleanView.View.Control.Setting;
using PhoneCleanView.ViewModel.Control.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control.Setting
{
    /// <summary>
    /// 设备基本配置视图模型类
    /// </summary>
    public class DeviceUsageControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Device handle used for every disk query, file existence check and file copy; it stays
        /// null when the constructor receives null.
        /// </summary>
        private IPhone _iphone;
        public String LoadImagePath { get { return _loadImagePath; } set { _loadImagePath = value; OnPropertyChanged("LoadImagePath"); } }
        /// <summary>
        /// Connection opened by OpenDBCon on whichever local database copy _localDBPath names at
        /// that moment, then used by CheckTableExist and the query methods until CloseDBCon runs.
        /// </summary>
        protected SQLiteConnection dbConnection;
        /// <summary>
        /// Set by CreateUsageDataTempForder; GetLocalPath combines file names with it, so the
        /// folder must be prepared before any copy from the device.
        /// </summary>
        private string _tempPath = "";
        /// <summary>
        /// Holds the local media database copy after CheckMediaDB and is then overwritten by
        /// CheckPhotoDB, so OpenDBCon always opens whichever copy was prepared last.
        /// </summary>
        private string _localDBPath = "";
        private string _localPlistPath = "";
        /// <summary>
        /// Running totals per category, filled by QueryMediaDBData, QueryPhotoDBData and
        /// GetBookDataInfo, then copied into the rows by the matching Get methods.
        /// </summary>
        private long _audioSize;
        private int _audioCount;
        private long _videoSize;
        private int _videoCount;
        private long _bookSize;
        private int _bookCount;
        private long _photoSize;
        private int _photoCount;
        /// <summary>
        /// Width shared out among the bars in ComputeRectWidth; it shrinks each time a small bar is
        /// raised to the minimum width of 10.
        /// </summary>
        private double _borderWidth = 606;
        /// <summary>
        /// Assigned from outside this class; LoadMediaUsage calls StopRenderTransform on it when
        /// loading ends and skips that call while it is null.
        /// </summary>
        public DeviceUsageControl deviceUsageControl;
        /// <summary>
        /// Kept in a field so the metrics handler can unsubscribe from the same instance that
        /// raised the event.
        /// </summary>
        private AirSync _airSync;
        /// <summary>
        /// Parsed from the device product version in the constructor; stays null when parsing
        /// fails.
        /// </summary>
        private Version _currentVersion;
        /// <summary>
        /// Asset table queried by QueryPhotoDBData; the constructor switches it to ZASSET when the
        /// major version is 14 or more.
        /// </summary>
        private string _assetTable = "ZGENERICASSET";
        private string _loadImagePath = "";
        /// <summary>
        /// Filled in ComputeRectWidth on the UI thread with the instance whose animation is
        /// started.
        /// </summary>
        private RectSliderAnimation rectslider;
        private Visibility _loadingText;
        /// <summary>
        /// Made visible when InitDeviceDataInfo begins and collapsed at the end of LoadMediaUsage.
        /// </summary>
        public Visibility LoadingText { get { return _loadingText; } set { _loadingText = value; OnPropertyChanged("LoadingText"); } }
        private Visibility _loadVisible;
        public Visibility LoadVisible { get { return _loadVisible; } set { _loadVisible = value; OnPropertyChanged("LoadVisible"); } }
        private Visibility _tipsVisible = Visibility.Collapsed;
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
        public Visibility RefreshVisible
        {
            get { return _refreshVisible; }
            set
            {
                _refreshVisible = value;
                OnPropertyChanged("RefreshVisible");
            }
        }
        private String _serialNumber = "";
        public String SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }
        private string _deviceName;
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }

            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }
        private string _deviceImg;
        /// <summary> 
        /// 设备图片
        /// </summary>
        public string DeviceImg
        {
            get
            {
                return _deviceImg;
            }

            set
            {
                _deviceImg = value;
                this.OnPropertyChanged("DeviceImg");
            }
        }
        private string _familyName;
        public string FamilyName
        {
            get
            {
                return _familyName;
            }

            set
            {
                _familyName = value;
                this.OnPropertyChanged("FamilyName");
            }
        }
        private string _deviceType;
        public string DeviceType
        {
            get
            {
                return _deviceType;
            }

            set
            {
                _deviceType = value;
                this.OnPropertyChanged("DeviceType");
            }
        }
        private string _battery;
        public string Battery
        {
            get
            {
                return _battery;
            }

            set
            {
                _battery = value;
                this.OnPropertyChanged("Battery");
            }
        }
        private string _version;
        /// <summary> 
        /// 当前系统版本号
        /// </summary>
        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value;
            }
        }
        private string _phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }

            set
            {
                _phoneNumber = value;
                this.OnPropertyChanged("PhoneNumber");
            }
        }
        /// <summary>
        /// Starts at -1 and is set by ComputeOtherSize to the used space minus the sum of the
        /// category rows.
        /// </summary>
        private long _othersSize = -1;
        public long OthersSize
        {
            get
            {
                return _othersSize;
            }

            set
            {
                _othersSize = value;
                this.OnPropertyChanged("OthersSize");
            }
        }
        /// <summary>
        /// Starts at -1; InitDeviceDataInfo copies the device's total system capacity into it.
        /// </summary>
        private long _systemSize = -1;
        /// <summary> 
        /// 系统使用量
        /// </summary>
        public long SystemSize
        {
            get
            {
                return _systemSize;
            }

            set
            {
                _systemSize = value;
                this.OnPropertyChanged("SystemSize");
            }
        }
        /// <summary>
        /// Starts at -1; InitDeviceDataInfo sets it equal to DataTotalCapacity, so it covers data
        /// capacity only, not system capacity.
        /// </summary>
        private long _deviceCapacity = -1;
        /// <summary> 
        /// 机身容量
        /// </summary>
        public long DeviceCapacity
        {
            get
            {
                return _deviceCapacity;
            }

            set
            {
                _deviceCapacity = value;
                this.OnPropertyChanged("DeviceCapacity");
            }
        }
        /// <summary>
        /// Derived in InitDeviceDataInfo as DeviceCapacity minus FreeSize; for example,
        /// 64,000,000,000 total and 20,000,000,000 free give 44,000,000,000 used.
        /// </summary>
        private long _usedSize = -1;
        public long UsedSize
        {
            get { return _usedSize; }
            set { _usedSize = value; this.OnPropertyChanged("UsedSize"); }
        }
        private long _freeSize = -1;
        public long FreeSize
        {
            get { return _freeSize; }
            set { _freeSize = value; this.OnPropertyChanged("FreeSize"); }
        }

        /// <summary>
        /// Denominator for every bar share computed in ComputeRectWidth.
        /// </summary>
        long _dataTotalCapacity;
        public long DataTotalCapacity
        {
            get { return _dataTotalCapacity; }
            set { _dataTotalCapacity = value; }
        }

        /// <summary>
        /// Rows shown by the view; the collection itself is only cleared or added to inside
        /// Dispatcher.Invoke, because WPF rejects changes to a bound ObservableCollection made from
        /// other threads.
        /// </summary>
        private ObservableCollection<DeviceCapacityData> _deviceCapacityList = new ObservableCollection<DeviceCapacityData>();
        public ObservableCollection<DeviceCapacityData> DeviceCapacityList
        {
            get { return _deviceCapacityList; }
            set { _deviceCapacityList = value; this.OnPropertyChanged("DeviceCapacityList"); }
        }
        /// <summary>
        /// Picks the photo table from the device version: "14.2" parses to Major 14 and selects
        /// ZASSET, "13.7" keeps ZGENERICASSET, and an unparsable string leaves _currentVersion null
        /// and the default table.
        /// </summary>
        public DeviceUsageControlViewModel(IPhone iphone)
        {
            if (iphone != null)
            {
                this._iphone = iphone;
                System.Version.TryParse(_iphone.DeviceBaseInfo.ProductVersion, out _currentVersion);
                if (_currentVersion != null && _currentVersion.Major >= 14)
                {
                    _assetTable = "ZASSET";
                }
            }

        }

        #region 数据赋值
        /// <summary>
        /// 打开数据同步
        /// </summary>
        private void OpenAirSycnData()
        {
            // Only asset metrics are requested; the counts come back through
            // SyncAssetMetricsEvent.
            _airSync = new AirSync(this._iphone, SyncCtrType.Sync_Asset);
            // Subscribed before StartAirSync so a metrics event raised during the sync is not
            // missed.
            _airSync.SyncAssetMetricsEvent += new AirSync.SyncAssetMetricsHandler(airSync_SyncAssetMetricsEvent);
            _airSync.StartAirSync();
        }
        /// <summary>
        /// 资源详情
        /// </summary>
        void airSync_SyncAssetMetricsEvent(Object assetMetrices)
        {
            // Unsubscribes before doing the work so a second metrics event does not run
            // LoadMediaUsage again; removing a new delegate instance works because delegates
            // compare equal by target and method.
            _airSync.SyncAssetMetricsEvent -= new AirSync.SyncAssetMetricsHandler(airSync_SyncAssetMetricsEvent);
            // LoadMediaUsage sends its UI changes through the dispatcher itself, so it does not
            // depend on the thread that raises this event.
            LoadMediaUsage(assetMetrices);
        }
        /// <summary>
        /// 初始化设备信息
        /// </summary>
        public void InitDeviceDataInfo()
        {
            // Invoke is synchronous, so the list is empty and the loading text visible before the
            // worker thread starts.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LoadingText = Visibility.Visible;
                DeviceCapacityList.Clear();
            }));
            // Device queries and file copies block, so they run off the UI thread; the totals
            // below are read only after QueryDeviceDiskCapacityInfo has refreshed DeviceBaseInfo.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                #region//获取设备信息
                // Must come first, because GetLocalPath, used by every later copy, relies on the
                // folder path this sets.
                CreateUsageDataTempForder();
                this._iphone.QueryDeviceDiskCapacityInfo();
                SystemSize = _iphone.DeviceBaseInfo.TotalSystemCapacity;
                DataTotalCapacity = _iphone.DeviceBaseInfo.TotalDataCapacity;
                // DeviceCapacity mirrors the data partition, so UsedSize below excludes system
                // space.
                this.DeviceCapacity = DataTotalCapacity;
                FreeSize = _iphone.DeviceBaseInfo.TotalDataAvailable;
                UsedSize = DeviceCapacity - FreeSize;
                // Ends this thread's own work; the rest of the load continues in the metrics
                // callback.
                OpenAirSycnData();
                #endregion
            }));
            thread.Name = "DeviceUsageThread";
            thread.Start();
        }
        void LoadMediaUsage(Object assetMetrices)
        {
            // Order matters here: each database is copied and queried before the next copy
            // overwrites _localDBPath. A failed copy skips its query and leaves that category's
            // totals as they were, which is zero on the first load.
            if (CheckMediaDB())
            {
                this.QueryMediaDBData();
            }
            if (CheckPhotoDB())
            {
                this.QueryPhotoDBData();
            }
            this.GetAudioDataInfo();
            this.GetVideoDataInfo();
            this.GetBookDataInfo(assetMetrices);
            this.GetPhotoDataInfo();
            this.GetAppDataInfo();
            // Needs the category rows already in the list; the Dispatcher.Invoke calls in the Get
            // methods are synchronous, so the rows are present by now whenever an application is
            // running.
            this.ComputeOtherSize();
            // Runs after the others row is added, so every bar, including others, gets a width.
            this.ComputeRectWidth();
            // Without a running application there is no dispatcher to hide the loading text on, so
            // the method ends here.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.LoadingText = Visibility.Collapsed;
                if (deviceUsageControl != null)
                {
                    deviceUsageControl.StopRenderTransform();
                }
            }));
        }

        /// <summary>
        /// 在TempPath目录建立临时目录UsageData
        /// </summary>
        private void CreateUsageDataTempForder()
        {
            // Builds <temp>/calriVio/PhoneClean/UsageData one level at a time. The result is kept
            // in _tempPath for GetLocalPath.
            this._tempPath = System.IO.Path.GetTempPath();
            this._tempPath = System.IO.Path.Combine(this._tempPath, "calriVio");
            if (!Directory.Exists(this._tempPath))
            {
                Directory.CreateDirectory(this._tempPath);
            }
            this._tempPath = System.IO.Path.Combine(this._tempPath, "PhoneClean");
            if (!Directory.Exists(this._tempPath))
            {
                Directory.CreateDirectory(this._tempPath);
            }
            // Files copied into this folder replace earlier ones on each load, because
            // GetLocalPath deletes any previous copy first.
            this._tempPath = System.IO.Path.Combine(this._tempPath, "UsageData");
            if (!Directory.Exists(this._tempPath))
            {
                Directory.CreateDirectory(this._tempPath);
            }
        }

        /// <summary>
        /// 查询媒体数据信息
        /// </summary>
        private void QueryMediaDBData()
        {
            // Totals are reset only here, so they reflect just the most recent successful media
            // query.
            _audioCount = 0;
            _audioSize = 0;
            _videoCount = 0;
            _videoSize = 0;
            // Opens whichever file _localDBPath names; LoadMediaUsage calls this only right after
            // CheckMediaDB has set it.
            bool flag = OpenDBCon();
            if (flag)
            {
                // CheckTableExist matches by substring, so this is true when any table name
                // contains "item".
                bool tableExist = this.CheckTableExist("item");
                if (tableExist)
                {
                    LogMessager.WriteInfo("--------------Query MediaDB Datas---------------");
                    string productVersion = _iphone.ProductVersion;
                    // The left joins keep items without extra or location data; those yield empty
                    // strings or zero and are filtered below.
                    string commandText = "select a.media_type, b.file_size, b.location, c.path " +
                                         "from item a left join item_extra b on a.item_pid=b.item_pid left join base_location c on a.base_location_id=c.base_location_id";
                    try
                    {
                    using (SQLiteCommand cmd = new SQLiteCommand(commandText, dbConnection))
                    {
                        using (SQLiteDataReader sqlDataReader = cmd.ExecuteReader())
                        {
                            if (sqlDataReader.HasRows)
                            {
                                while (sqlDataReader.Read())
                                {
                                    #region 读数据
                                    string fileName = sqlDataReader["location"] != DBNull.Value ? sqlDataReader["location"].ToString() : "";
                                    string fileDirectory = sqlDataReader["path"] != DBNull.Value ? sqlDataReader["path"].ToString() : "";
                                    // A non-numeric file_size throws here; the catch below ends
                                    // the whole read and keeps the totals gathered so far.
                                    long fileSize = sqlDataReader["file_size"] != DBNull.Value ? Int64.Parse(sqlDataReader["file_size"].ToString()) : 0;
                                    int fileType = sqlDataReader["media_type"] != DBNull.Value ? Convert.ToInt32(sqlDataReader["media_type"]) : 0;
                                    // Rows without both a file name and a folder cannot be checked
                                    // on the device and are skipped.
                                    if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(fileDirectory))
                                    {
                                        continue;
                                    }
                                    // The device path is "/" + path + "/" + location; for example,
                                    // path "Music/F01" and location "a.m4a" give
                                    // "/Music/F01/a.m4a".
                                    StringBuilder pathBuilder = new StringBuilder();
                                    pathBuilder.Append("/");
                                    pathBuilder.Append(fileDirectory.ToString());
                                    pathBuilder.Append("/");
                                    pathBuilder.Append(fileName.ToString());
                                    // Only files still present on the device are counted, so rows
                                    // whose file is missing add nothing to count or size.
                                    if (!_iphone.ItemExists(pathBuilder.ToString()))
                                    {
                                        continue;
                                    }
                                    // The listed media_type values count as audio; every other
                                    // value, including 0 from a null column, counts as video.
                                    switch (fileType)
                                    {
                                        case 2:
                                        case 4://4: Media_Type_Tone
                                        case 8://8: Media_Type_Ringtone
                                        case 32://32: Media_Type_Voice_Memo
                                            _audioCount++;
                                            _audioSize += fileSize;
                                            continue;
                                        default:
                                            _videoCount++;
                                            _videoSize += fileSize;
                                            break;
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                    }
                    catch (Exception ep)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message), LogMessager.LogMessageType.Error);
                    }
                }
                // Runs whenever the open succeeded, even after a caught query error, because the
                // catch sits inside this block.
                this.CloseDBCon();
            }
            LogMessager.WriteInfo("--------------Query MediaDB Datas End---------------");
        }

        /// <summary>
        /// 获取语音及音乐信息
        /// </summary>
        private void GetAudioDataInfo()
        {
            // Builds the audio row from the totals left by QueryMediaDBData; VerifyName is the key
            // that ChooseCapacityImage, ComputeRectWidth and ChangeItemName switch on, while
            // ItemName holds the localized label.
            DeviceCapacityData deviceCapacity = new DeviceCapacityData();
            deviceCapacity.VerifyName = "audio";
            deviceCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_13");
            deviceCapacity.ItemPhysicalSize = this._audioSize;
            deviceCapacity.ItemCount = this._audioCount;
            deviceCapacity.ItemCountVisible = Visibility.Visible;
            // Called off the UI thread; ChooseCapacityImage creates the images through the
            // dispatcher itself.
            ChooseCapacityImage(deviceCapacity);
            // Without an application the row is not added, which also keeps it out of the sum in
            // ComputeOtherSize.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DeviceCapacityList.Add(deviceCapacity);
            }));
        }

        /// <summary>
        /// 获取视频信息
        /// </summary>
        private void GetVideoDataInfo()
        {
            // Same pattern as the audio row, using the video totals; the row is added even when
            // the count is zero.
            DeviceCapacityData deviceCapacity = new DeviceCapacityData();
            deviceCapacity.VerifyName = "video";
            deviceCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_14");
            deviceCapacity.ItemCount = this._videoCount;
            deviceCapacity.ItemCountVisible = Visibility.Visible;
            deviceCapacity.ItemPhysicalSize = this._videoSize;
            ChooseCapacityImage(deviceCapacity);
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceCapacityList.Add(deviceCapacity);
                }));
            }
        }

        private bool CheckMediaDB()
        {
            // Copies the media database and, when present, its -wal and -shm companions under the
            // same base name, so SQLite finds the write-ahead log beside the copy when it opens
            // it. Returns true only if the main file was copied; failures on the companions are
            // only logged.
            bool result = false;
            // GetLocalPath deletes any earlier copy, so a failed copy now cannot leave a stale
            // database behind.
            this._localDBPath = this.GetLocalPath("MediaLibrary.sqlitedb");
            string localTempDBWalPath = this.GetLocalPath("MediaLibrary.sqlitedb-wal");
            string localTempDBShmPath = this.GetLocalPath("MediaLibrary.sqlitedb-shm");
            string deviceDBPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
            string deviceDBWalPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal";
            string deviceDBShmPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm";
            if (this._iphone.ItemExists(deviceDBWalPath))
            {
                try { this._iphone.CopyFileFromDevice(deviceDBWalPath, localTempDBWalPath); }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy MediaLibraryDBWal File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }

            }
            if (this._iphone.ItemExists(deviceDBShmPath))
            {
                try { this._iphone.CopyFileFromDevice(deviceDBShmPath, localTempDBShmPath); }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy MediaLibraryDBShm File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }
            }
            if (this._iphone.ItemExists(deviceDBPath))
            {
                try
                {
                    this._iphone.CopyFileFromDevice(deviceDBPath, _localDBPath);
                    result = true;
                }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy MediaLibraryDB File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }
            }
            return result;
        }

        /// <summary>
        /// 装备读取Books.Plist文件
        /// </summary>
        private bool CheckBookPlist()
        {
            // Returns true only when the plist exists on the device and the copy succeeds; the
            // local path is kept in _localPlistPath.
            bool result = false;
            this._localPlistPath = this.GetLocalPath("Books.plist");
            string deviceBookPlistPath = "/Books/Books.plist";
            if (_iphone.ItemExists(deviceBookPlistPath))
            {
                try
                {
                    _iphone.CopyFileFromDevice(deviceBookPlistPath, _localPlistPath);
                    result = true;
                }
                catch (Exception ep)
                {
                    result = false;
                    LogMessager.WriteDebug(string.Format("copy BookDB File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message));
                }
            }
            else
            {
                LogMessager.WriteInfo("Book Plist Is Not Exist!");
            }
            return result;
        }

        /// <summary>
        /// 读取电子书数据
        /// </summary>
        private void QueryBookPlistData(String plistPath)
        {
            // Counts entries of the top-level "Books" array that carry a non-empty "Path";
            // _bookSize is reset here but never increased, so only the count comes from the plist.
            _bookCount = 0;
            _bookSize = 0;
            LogMessager.WriteInfo("--------------Query Book Plist Datas---------------");
            Dictionary<string, object> revc_plist = null;
            try
            {
                // A read failure, or a root that cannot be cast to this dictionary type, is caught
                // and leaves revc_plist null and the count at zero.
                revc_plist = (Dictionary<string, object>)ToolsHelper.Plist.PListReadWrite.readPlist(plistPath);
            }
            catch (Exception ep)
            {
                revc_plist = null;
                LogMessager.WriteInfo("Read Book Plist is Failed:" + ep.ToString());
            }
            if (revc_plist != null && revc_plist.ContainsKey("Books"))
            {
                List<Object> bookDatas = (List<Object>)revc_plist["Books"];
                if (bookDatas != null)
                {

                    foreach (Dictionary<string, object> item in bookDatas)
                    {
                        if (item != null && item.Count > 0 && item.ContainsKey("Path") && !string.IsNullOrEmpty(item["Path"].ToString()))
                        {
                            this._bookCount++;
                        }
                    }
                }
            }
            LogMessager.WriteInfo("--------------Query Book Plist Datas End---------------");
        }

        /// <summary>
        /// 获取书籍数据信息
        /// </summary>
        private void GetBookDataInfo(Object assetMetrices)
        {
            // Reads the book totals from the metrics object's "Params" → "Book" dictionary, using
            // its "_Count" and "_PhysicalSize" entries.
            if (assetMetrices != null && assetMetrices is Dictionary<string, object>)
            {
                Dictionary<string, object> dic = assetMetrices as Dictionary<string, object>;
                if (dic != null && dic.ContainsKey("Params"))
                {
                    try
                    {
                        Dictionary<string, object> segmentDataDic = dic["Params"] as Dictionary<string, object>;
                        if (segmentDataDic != null && segmentDataDic.Count > 0)
                        {
                            if (segmentDataDic.ContainsKey("Book"))
                            {
                                Dictionary<string, object> audioDataDic = segmentDataDic["Book"] as Dictionary<string, object>;
                                // A missing key, a null "Book" entry or an unparsable size throws,
                                // and the catch sets both totals to zero.
                                this._bookCount = audioDataDic["_Count"] != null ? Convert.ToInt32(audioDataDic["_Count"]) : 0;
                                this._bookSize = audioDataDic["_PhysicalSize"] != null ? Int64.Parse(audioDataDic["_PhysicalSize"].ToString()) : 0;
                            }
                        }
                    }
                    catch
                    {
                        this._bookCount = 0;
                        this._bookSize = 0;
                    }

                }
            }
            // Unlike the other categories, the book row is added only when at least one book is
            // reported.
            if (_bookCount > 0)
            {
                DeviceCapacityData deviceCapacity = new DeviceCapacityData();
                deviceCapacity.VerifyName = "book";
                deviceCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_15");
                deviceCapacity.ItemPhysicalSize = this._bookSize;
                deviceCapacity.ItemCount = this._bookCount;
                deviceCapacity.ItemCountVisible = Visibility.Visible;
                ChooseCapacityImage(deviceCapacity);
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceCapacityList.Add(deviceCapacity);
                }));
            }
        }

        /// <summary>
        /// 读取照片媒体数据库
        /// </summary>
        private bool CheckPhotoDB()
        {
            // Mirrors CheckMediaDB for the photo database. It overwrites _localDBPath, so
            // QueryMediaDBData must finish before this runs.
            bool result = false;
            this._localDBPath = this.GetLocalPath("Photos.sqlite");
            string localTempDBWalPath = this.GetLocalPath("Photos.sqlite-wal");
            string localTempDBShmPath = this.GetLocalPath("Photos.sqlite-shm");
            string deviceDBPath = "/PhotoData/Photos.sqlite";
            string deviceDBWalPath = "/PhotoData/Photos.sqlite-wal";
            string deviceDBShmPath = "/PhotoData/Photos.sqlite-shm";
            if (this._iphone.ItemExists(deviceDBWalPath))
            {
                try { this._iphone.CopyFileFromDevice(deviceDBWalPath, localTempDBWalPath); }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy PhotoDBWal File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }
            }
            if (this._iphone.ItemExists(deviceDBShmPath))
            {
                try { this._iphone.CopyFileFromDevice(deviceDBShmPath, localTempDBShmPath); }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy PhotoDBShm File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }
            }
            if (this._iphone.ItemExists(deviceDBPath))
            {
                try
                {
                    this._iphone.CopyFileFromDevice(deviceDBPath, _localDBPath);
                    result = true;
                }
                catch (Exception ep) { LogMessager.WriteDebug(string.Format("copy PhotoDB File from Device error!---StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message)); }
            }
            return result;
        }

        /// <summary>
        /// 查询照片媒体数据
        /// </summary>
        private void QueryPhotoDBData()
        {
            _photoCount = 0;
            _photoSize = 0;
            bool flag = OpenDBCon();
            if (flag)
            {
                // The table checked and queried is the one chosen in the constructor from the
                // device version.
                bool ZGeneric = this.CheckTableExist(_assetTable);
                if (ZGeneric)
                {
                    LogMessager.WriteInfo("--------------Query PhotoDB Datas---------------");
                    // The left join supplies each asset's original size; an asset with no
                    // attribute row still counts when its file exists, with size zero.
                    string commandText = "select b.Z_PK,b.ZORIGINALFILESIZE,a.ZDIRECTORY,a.ZFILENAME from " + _assetTable + " as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where " +
                                           "a.ZDIRECTORY is not null and ZFILENAME is not null";
                    try
                    {
                    using (SQLiteCommand cmd = new SQLiteCommand(commandText, dbConnection))
                    {
                        using (SQLiteDataReader sqlDataReader = cmd.ExecuteReader())
                        {
                            if (sqlDataReader.HasRows)
                            {
                                while (sqlDataReader.Read())
                                {
                                    string fileName = sqlDataReader["ZFILENAME"] != DBNull.Value ? sqlDataReader["ZFILENAME"].ToString() : "";
                                    string fileDirectory = sqlDataReader["ZDIRECTORY"] != DBNull.Value ? sqlDataReader["ZDIRECTORY"].ToString() : "";
                                    long fileSize = sqlDataReader["ZORIGINALFILESIZE"] != DBNull.Value ? Int64.Parse(sqlDataReader["ZORIGINALFILESIZE"].ToString()) : 0;
                                    if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(fileDirectory))
                                    {
                                        continue;
                                    }

                                    // For example, directory "DCIM/100" and file "IMG_1.JPG" give
                                    // "/DCIM/100/IMG_1.JPG", which must exist on the device to be
                                    // counted.
                                    string devicePath = "/" + fileDirectory + "/" + fileName;
                                    if (_iphone.ItemExists(devicePath))
                                    {
                                        this._photoCount++;
                                        this._photoSize += fileSize;
                                    }
                                }
                            }
                        }
                    }
                    }
                    catch (Exception ep)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message), LogMessager.LogMessageType.Error);
                    }
                }
                // Closes the photo database copy whenever it was opened, including after a caught
                // query error.
                this.CloseDBCon();
            }
            LogMessager.WriteInfo("--------------Query PhotoDB Datas End---------------");
        }

        /// <summary>
        /// 获取照片数据信息
        /// </summary>
        private void GetPhotoDataInfo()
        {
            // Builds the photo row from the totals left by QueryPhotoDBData; the row is added even
            // when no photos were counted.
            DeviceCapacityData deviceCapacity = new DeviceCapacityData();
            deviceCapacity.VerifyName = "photo";
            deviceCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_16");
            deviceCapacity.ItemPhysicalSize = this._photoSize;
            deviceCapacity.ItemCount = this._photoCount;
            deviceCapacity.ItemCountVisible = Visibility.Visible;
            ChooseCapacityImage(deviceCapacity);
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DeviceCapacityList.Add(deviceCapacity);
            }));
        }

        /// <summary>
        /// 选择设置对应图片
        /// </summary>
        private void ChooseCapacityImage(DeviceCapacityData deviceCapacity)
        {
            // Lower-cases the key so the switch matches regardless of case; an unknown key leaves
            // both images unset.
            String chooseName = deviceCapacity.VerifyName.ToLower();
            // With no application running, the row gets no images.
            if (Application.Current == null)
            {
                return;
            }
            // BitmapImage objects belong to the thread that creates them, so they are built on the
            // UI thread where the view reads them.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                switch (chooseName)
                {
                    case "application":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceApp")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityApp_String")));
                        break;
                    case "book":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceBook")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityBook_String")));
                        break;
                    case "audio":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceAudio")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityAudio_String")));
                        break;
                    case "video":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceVideo")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityVideo_String")));
                        break;
                    case "photo":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DevicePhoto")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityPhoto_String")));
                        break;
                    case "others":
                        deviceCapacity.RectBigImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingOther")));
                        deviceCapacity.ColorText = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_SettingCapacityOther_String")));
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// 获取应用信息
        /// </summary>
        private void GetAppDataInfo()
        {
            // The size comes from the device's reported application usage, not from the parsed
            // list, which supplies only the count.
            long appSize = _iphone.DeviceBaseInfo.MobileApplicationUsage;
            IPhoneConnector.Applications.ApplicationManager appManager = new ApplicationManager(_iphone);
            List<ApplicationEntry> appLists = null;
            try
            {
                appLists = appManager.ParseAppList();
                LogMessager.WriteInfo("Get Device Appliction Info List End");
            }
            catch (Exception ep)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message), LogMessager.LogMessageType.Error);
            }
            DeviceCapacityData deviceCapacity = new DeviceCapacityData();
            deviceCapacity.VerifyName = "application";
            deviceCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_17");
            deviceCapacity.ItemPhysicalSize = appSize;
            // If ParseAppList threw, ItemCount is left unset and the row is still added with the
            // reported size.
            if (appLists != null)
            {
                deviceCapacity.ItemCount = appLists.Count();
            }
            deviceCapacity.ItemCountVisible = Visibility.Visible;
            ChooseCapacityImage(deviceCapacity);
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DeviceCapacityList.Add(deviceCapacity);
            }));
        }
        private void ComputeOtherSize()
        {
            if (this._deviceCapacityList != null)
            {
                // Sums every row added so far (audio, video, book when present, photo,
                // application); for example, 44,000,000,000 used minus 30,000,000,000 in rows
                // leaves 14,000,000,000 for others. The result is not clamped, and a negative
                // value makes ComputeRectWidth hide the bar.
                long capacity = this._deviceCapacityList.Sum(d => d.ItemPhysicalSize);
                OthersSize = UsedSize - capacity;
            }
            DeviceCapacityData OthersCapacity = new DeviceCapacityData();
            OthersCapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_18");
            OthersCapacity.VerifyName = "others";
            OthersCapacity.ItemCount = 0;
            OthersCapacity.ItemPhysicalSize = OthersSize;
            // The count is hidden because this row is a remainder of space and has no item count
            // of its own.
            OthersCapacity.ItemCountVisible = Visibility.Collapsed;
            ChooseCapacityImage(OthersCapacity);
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DeviceCapacityList.Add(OthersCapacity);
            }));
        }
        private void ComputeRectWidth()
        {
            if (DeviceCapacityList != null && DeviceCapacityList.Count > 0)
            {
                foreach (DeviceCapacityData item in DeviceCapacityList)
                {
                    // Rows of zero or negative size get no bar and no width entry on the
                    // animation.
                    if (item.ItemPhysicalSize > 0)
                    {
                        item.RectVisible = Visibility.Visible;
                        //验证占比过小，导致图片无法显示问题
                        double dateSpan = (double)item.ItemPhysicalSize / (double)DataTotalCapacity;
                        item.RectWidth = Math.Round(dateSpan, 4) * this._borderWidth;
                        // A bar narrower than 10 is widened to 10 and the difference is taken from
                        // _borderWidth: 500,000,000 of 64,000,000,000 rounds to 0.0078 and gives
                        // 4.7268, so _borderWidth drops to about 600.73 and later rows are scaled
                        // against that smaller width.
                        if (item.RectWidth > 0 && item.RectWidth < 10)
                        {
                            _borderWidth -= (10 - item.RectWidth);
                            item.RectWidth = 10;
                        }
                        // Each width is also stored on the RectSliderAnimation instance under the
                        // property matching VerifyName; names not listed here are not stored.
                        RectSliderAnimation rectAnimation = RectSliderAnimation.CreateInstence();
                        switch (item.VerifyName)
                        {
                            case "application":
                                rectAnimation.AppWidth = item.RectWidth;
                                break;
                            case "audio":
                                rectAnimation.AudioWidth = item.RectWidth;
                                break;
                            case "book":
                                rectAnimation.BookWidth = item.RectWidth;
                                break;
                            case "photo":
                                rectAnimation.PhotoWidth = item.RectWidth;
                                break;
                            case "video":
                                rectAnimation.VideoWidth = item.RectWidth;
                                break;
                            case "others":
                                rectAnimation.OtherWidth = item.RectWidth;
                                break;
                        }
                    }
                    else
                    {
                        item.RectVisible = Visibility.Collapsed;
                    }
                }
                if (Application.Current != null)
                {
                    // The animation is started on the UI thread only after every width has been
                    // stored.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        rectslider = RectSliderAnimation.CreateInstence();
                        rectslider.BackUpRectSize();
                        rectslider.ClearDictionary();
                        rectslider.StartAnimation();
                    }));
                }
            }
        }

        /// <summary>
        /// 判断设备是否为ios7版本
        /// </summary>
        private bool CheckDeviceIos7Above(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }
            // Checks only the first character: "9.3.5" returns true, "10.0" returns false because
            // it starts with "1", and null or empty returns false.
            if (version.StartsWith("7") || version.StartsWith("8") || version.StartsWith("9"))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 数据库操作
        /// <summary>
        /// 判断数据中是否存在某张表
        /// </summary>
        protected bool CheckTableExist(string tableName)
        {
            // Without an open connection the answer is false.
            if (this.dbConnection == null) { return false; }
            bool result = false;
            // LIKE with the name wrapped in % matches any table whose name contains it, and
            // SQLite's LIKE ignores ASCII case by default; the parameter keeps the name out of the
            // SQL text.
            string commandText = "SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName";
            using (SQLiteCommand cmd = new SQLiteCommand(commandText, this.dbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                // ExecuteScalar returns null when no row matches, so any matching table makes the
                // result true.
                object obj = cmd.ExecuteScalar();
                if (obj != null)
                {
                    result = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, result));
            return result;
        }

        /// <summary>
        /// 打开数据库连接
        /// </summary>
        protected bool OpenDBCon()
        {
            bool result = false;
            // Returns false at once when no copy was prepared or the copy is missing, as happens
            // after a failed device copy.
            if (string.IsNullOrEmpty(this._localDBPath))
            {
                return false;
            }
            if (!File.Exists(this._localDBPath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", this._localDBPath));
                return false;
            }
            try
            {
                // A new connection replaces the field on each call, so callers pair every
                // successful open with CloseDBCon.
                dbConnection = new SQLiteConnection("Data Source=" + this._localDBPath + ";" + "Version=3;");
                this.dbConnection.Open();
                result = true;
            }
            catch (Exception ep)
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + this._localDBPath);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ep.StackTrace, ep.Message), LogMessager.LogMessageType.Error);
                this.dbConnection.Dispose();
                this.dbConnection = null;
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 断开数据库连接
        /// </summary>
        protected void CloseDBCon()
        {
            // The field keeps pointing at the disposed connection; the next OpenDBCon replaces it.
            if (this.dbConnection != null)
            {
                this.dbConnection.Close();
                this.dbConnection.Dispose();
            }
        }
        private string GetLocalPath(string name)
        {
            // Deletes any earlier file of that name so a failed copy cannot leave an old file
            // behind; a failed delete is ignored and the path is still returned. If _tempPath is
            // still empty, Path.Combine returns the bare name, a path relative to the working
            // directory.
            string path = Path.Combine(_tempPath, name);
            if (File.Exists(path))
            {
                try { File.Delete(path); }
                catch { }
            }
            return path;
        }
        #endregion

        #region 切换语言
        /// <summary>
        /// Raised by RefreshViewResource after the row labels have been updated.
        /// </summary>
        public delegate void NoticeLangUpdateHandler();
        public event NoticeLangUpdateHandler NoticeLangUpdateEvent;
        /// <summary>
        /// Re-reads each row's localized label from its VerifyName, then notifies any subscribers.
        /// </summary>
        public void RefreshViewResource()
        {
            foreach (DeviceCapacityData item in this.DeviceCapacityList)
            {
                this.ChangeItemName(item);
            }
            if (this.NoticeLangUpdateEvent != null)
            {
                this.NoticeLangUpdateEvent();
            }
        }
        private void ChangeItemName(DeviceCapacityData devicecapacity)
        {
            // Compares VerifyName exactly, which matches because every VerifyName set in this
            // class is lower case; an unknown name keeps its old label.
            if (devicecapacity.VerifyName=="others")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_18");
                return;
            }
            if (devicecapacity.VerifyName=="application")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_17");
                return;
            }
            if (devicecapacity.VerifyName=="video")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_14");
                return;
            }
            if (devicecapacity.VerifyName=="audio")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_13");
                return;
            }
            if (devicecapacity.VerifyName=="book")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_15");
                return;
            }
            if (devicecapacity.VerifyName=="photo")
            {
                devicecapacity.ItemName = LangResManager.GetResourceValue("IMB_CommonSetting_txt_16");
                return;
            }
        }
        #endregion

    }
}
