/*
 * Runs one silent scan-and-clean pass for a single connected device and reports its progress over
 * the socket channel. ScanCleanData builds the enabled options from the device's ini file and iOS
 * version, turns them into ScanItemModels, and for each one loads a junk class by reflection and
 * runs it. Deletion callbacks count files, enforce the 500 MB quota for unregistered copies, send
 * JSON status and record rows to the database. At the end the pass writes status keys to the ini
 * file, sends a complete, stop or failed command, releases caches and raises CleanCompleteEvent.
 * The stop flags are set from outside, while isOverLimitSize is set by the deletion handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using PhoneCleanDaemon.ToolHelper;
using ToolsHelper.Enum;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Threading;
using System.Threading;
using PhoneCleanDaemon.Utilities;
using ToolsHelper.Tool;
using System.Net.Sockets;
using PhoneCleanDaemon.Model;

using PhoneCleanDaemon.DataAccess;
using PhoneCleanDaemon.DataBaseModel;
using PhoneCleanDaemon.QuickCleanModel;
using IPhoneConnector;
using PhoneCleanDaemon.SocketService;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper;

namespace PhoneCleanDaemon.ViewModel
{
    public  class DeviceWindowVM :ViewModelBase
    {
        private Dictionary<string, object> OptionDictionary = new Dictionary<string, object>();
        private MainWindowManage mainManage = MainWindowManage.getInstence();
        private SocketDevicesData socketDevices = SocketDevicesData.CreateInstence();
        private SlientDataModel slientDataModel = new SlientDataModel();
        private string optionConfigPath = "";
        /// <summary>
        /// IsDisconnect suppresses the stop message when it is set. IsStop skips the remaining
        /// items and blocks completion. IsEnable ends the loop and skips the plist record. IsScan
        /// is decided at the start of each ScanCleanData call.
        /// </summary>
        public bool IsDisconnect;
        public bool IsStop = false;
        public bool IsEnable = false;
        public bool IsBackDevice;
        public bool IsStopConn;
        public IPhone _iPhone;
        private CleanDataTool cleanTool;
        public AbstractDeviceJunk deviceJunk;
        private List<AbstractDeviceJunk> DeviceJunkList = new List<AbstractDeviceJunk>();
        private List<CleanDataModel> CleanDataList = new List<CleanDataModel>();
        /// <summary>
        /// cleanCount is read from CleanDataTool.GetCleanTimes at scan start and is stamped on
        /// every RecordCleanModel. totalCount and totalSize count only files that are reported
        /// while under the quota.
        /// </summary>
        private int cleanCount = 0;
        private ScanItemModel currscanitem;
        private int totalCount = 0;
        private Int64 totalSize = 0;
        public bool IsScan = true;
        public bool IsClean = true;
        /// <summary>
        /// Set by deviceJunk_DeleteJunkEvent when the quota is crossed. It ends the item loop and
        /// prevents the completion block from running.
        /// </summary>
        private bool isOverLimitSize = false;
        public DeviceWindow DeviceWinInstence;
        public delegate void CleanCompleteHandler(DeviceWindowVM deviceWindowVM);
        public event CleanCompleteHandler CleanCompleteEvent;
        private string _itemData = "Scan";
        public string ItemData
        {
            get 
            {
                return _itemData;
            }
            set
            {
                _itemData = value;
                OnPropertyChanged("ItemData");
            }
        }
        private string ScanTitle;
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
        private object deviceName;
        private object deviceClass;

        private List<OptionInfoViewModel> _optionVMList = new List<OptionInfoViewModel>();

        public List<OptionInfoViewModel> OptionVMList
        {
            get { return _optionVMList; }
            set { _optionVMList = value; }
        }

        private List<ScanItemModel> _scanItemVMList = new List<ScanItemModel>();

        public List<ScanItemModel> ScanItemVMList
        {
            get { return _scanItemVMList; }
            set { _scanItemVMList = value; }
        }
        private const long compireCleanSize = 524288000;//500MB
        /// <summary>
        /// Bytes counted against the free quota. Each scan starts it from
        /// ToolsHelpeView.GetCleanSize, and RecordFreeDeviceCleanSize writes it back, so usage
        /// carries over between runs.
        /// </summary>
        private Int64 cleanSize;
        private bool isCommonComplete=false;
        /// <summary>
        /// A null device name or class falls back to "unkown Name" or "unkown Class" in the socket
        /// model. DeviceName is set only when a name is present.
        /// </summary>
        public DeviceWindowVM(IPhone iPhone)
        {
            _iPhone = iPhone;
            deviceName = _iPhone.DeviceBaseInfo.DeviceName;
            deviceClass = _iPhone.DeviceBaseInfo.DeviceClass;
            if (deviceName != null)
            {
                DeviceName = deviceName.ToString();
            }
            slientDataModel.SerialNumber = _iPhone.SerialNumber;
            slientDataModel.DeviceName = deviceName != null ? deviceName.ToString() : "unkown Name";
            slientDataModel.DeviceClass = deviceClass != null ? deviceClass.ToString() : "unkown Class";
            cleanTool = new CleanDataTool(_iPhone);
        }
      // bool IsValidate是否校验Silent功能是否被操作
        public void ScanCleanData(bool IsValidate)
        {
            //Silent功能判断：开始扫描前判断是否手机连接Wi-Fi 如果连接了Wi-fi程序强制结束
            if (IsValidate)
            {
                //表示校验
                bool isScan = false;
                bool isClean = false;
                bool isCleanComplete = false;
                // Asks the shared SocketDevicesData for this serial's status flags and writes the
                // result into the three ref locals.
                SocketDevicesData.CreateInstence().ValidateWifiScanStatus(_iPhone.SerialNumber, ref isCleanComplete, ref isScan, ref isClean);
                // The scan runs only when no clean has completed, no scan is flagged, and a clean
                // is requested. For example, false/false/true gives IsScan true, while any case
                // with isScan true skips the pass.
                if (isCleanComplete || isScan || !isClean)
                {
                    IsScan = false;
                } else
                {
                    IsScan = true;
                }
                
            } else
            {
                IsScan = true;
            }
            if (IsScan)
            {
                //获取配额容量大小
                cleanSize = ToolsHelpeView.GetCleanSize(_iPhone.SerialNumber);
                // CleanAllCachesData sets cleanTool to null at the end of every pass, so the tool
                // is rebuilt here before the next pass uses it.
                if (cleanTool == null)
                    cleanTool = new CleanDataTool(_iPhone);
                GetCleanID();
                 // The status keys are reset to "0" first. SilentComplete only becomes "1", and
                 // ReleaseItem and ReleaseSize only get real totals, on the success path.
                 ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "SilentComplete", "0");
                ToolsHelpeView.WriteCDate(this._iPhone.SerialNumber, "SDate", DateTime.Now);
                ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "ReleaseItem", "0");
                ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "ReleaseSize", "0");
                ScanItemVMList.Clear();
                // This path must be set before CreateViewQuickCleanOptions runs, because that
                // method reads each option's on or off state from it.
                optionConfigPath = ToolsHelpeView.GetPhoneCleanItemsConfigPath(this._iPhone.SerialNumber);//获取options.plist目录
                this.CreateViewQuickCleanOptions();
                StringBuilder strLog = new StringBuilder();
                #region "Get Clean Items List"
                if (OptionVMList != null)
                {
                    for (int i = 0; i < OptionVMList.Count; i++)
                    {
                        // The loop index becomes ScanKey. It equals the option's Key, because both
                        // count only the options that were included.
                        ScanItemModel item = CreateScanItemModel(OptionVMList[i], i);
                        strLog.Append(item.ClassName + ",");
                        // Each add runs synchronously on the UI dispatcher, so the list is
                        // complete before the scanning loop below begins.
                        App.Current.Dispatcher.Invoke((Action)(() => {
                            ScanItemVMList.Add(item);
                        }));
                    }
                }
                #endregion 
                if (ScanItemVMList != null && ScanItemVMList.Count > 0)
                {
                    LogMessager.WriteInfo("Scan Data:" + strLog.ToString());
                    strLog.Clear();
                    try
                    {
                        #region "Scan Item Data"
                        foreach (var item in ScanItemVMList)
                        {
                            LogMessager.WriteInfo("start scan:" + item.ClassName);
                            LogMessager.WriteInfo("isStop:" + IsStop.ToString());
                            if (!IsStop)
                            {
                                ItemData = "Scanning " + item.ClassName;
                                currscanitem = item;
                                StartScanCleanDeviceData(currscanitem);
                            }
                            // The deletion handler has already sent ReturnCleanOverPassFromDevice,
                            // so the loop breaks here without sending a stop message.
                            if (isOverLimitSize == true)
                            {
                                break;
                            }
                            // After a stop is requested, ReturnCleanStopFromDevice is sent only
                            // while the device is still connected. The loop ends in every case.
                            if (IsEnable || IsStop)
                            {
                                LogMessager.WriteInfo("stop scan item data.");

                                if (!IsDisconnect)
                                {
                                    this.slientDataModel.CommandName = CommandEnum.ReturnCleanStopFromDevice.ToString();
                                    this.socketDevices.UpdateSlientDataDict(this.slientDataModel);

                                    string json = JsonSerializer.Stringify(this.slientDataModel);
                                    if (string.IsNullOrEmpty(json))
                                    {
                                        break;
                                    }
                                    SocketCommnication.SendMessage(json);
                                }
                                else
                                {
                                    LogMessager.WriteInfo("device disconnect break scan.");
                                }
                                break;
                            }
                        }
                        #endregion
                        if (!IsEnable)
                        {
                            ToolsHelpeView.WriteRecordCleanInfoToPlist(_iPhone);
                        }
                        // Runs after every finished loop, including stopped and over-quota ones,
                        // so the quota usage is saved or cleared.
                        RecordFreeDeviceCleanSize();
                        // The completion branch runs only when the pass was neither stopped nor
                        // cut off by the quota.
                        if (!IsStop && isOverLimitSize == false)
                        {
                            isCommonComplete = true;
                            if (this._iPhone != null)
                            {
                                DeviceAppCaches.getInstence().RemoveAppEntry(this._iPhone.SerialNumber);
                            }
                            if (cleanTool != null)
                            {
                                cleanTool.CloseDBConnection();
                            }
                            LogMessager.WriteInfo("scan data completed!");
                            ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "ReleaseItem", slientDataModel.FileCount.ToString());
                            ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "ReleaseSize", slientDataModel.FileSize.ToString());
                            //Writeing Configure

                            if (this._iPhone != null)
                            {
                                // ItemExists("/") serves as a connection check, so SilentComplete
                                // becomes "1" only if the device still responds after the scan.
                                if (this._iPhone.ItemExists("/"))//检查手机连接
                                {
                                    ToolsHelpeView.WritIniConfigValue(this._iPhone.SerialNumber, "SilentComplete", "1");
                                }

                            }
                            this.slientDataModel.CommandName = CommandEnum.CleanComplete.ToString();
                            this.socketDevices.UpdateSlientDataDict(this.slientDataModel);
                            string cleanCompleteStr = JsonSerializer.Stringify(this.slientDataModel);
                            if (!string.IsNullOrEmpty(cleanCompleteStr))
                            {
                                SocketCommnication.SendMessage(cleanCompleteStr);
                            }                        
                        }
                        // Releases the junk objects and lists, then notifies listeners. This also
                        // happens after stop and over-quota endings, but not when an exception
                        // reaches the catch.
                        CleanAllCachesData();
                        _iPhone.IsQuerySerialNumber = false;
                        if (CleanCompleteEvent != null)
                        {
                            CleanCompleteEvent(this);//设备ViewModel
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure sends CleanFailedFromDevice and logs the exception. The caches
                        // are not released and CleanCompleteEvent is not raised on this path.
                        this.slientDataModel.CommandName = CommandEnum.CleanFailedFromDevice.ToString();
                        this.socketDevices.UpdateSlientDataDict(this.slientDataModel);
                        string str = JsonSerializer.Stringify(this.slientDataModel);
                        if (!string.IsNullOrEmpty(str))
                        {
                            SocketCommnication.SendMessage(str);
                        }
                        LogMessager.WriteInfo("silent clean failed!" + ex.ToString());
                    }
                    if (this._iPhone != null)
                    {
                        // EDate is written after both success and failure, but only when at least
                        // one scan item was built.
                        ToolsHelpeView.WriteCDate(this._iPhone.SerialNumber, "EDate", DateTime.Now);
                    }
                }
            }
        }
        /// <summary>
        /// Scans one item. The method returns quietly when the item has no class name or there is
        /// no WPF Application.
        /// </summary>
        public void StartScanCleanDeviceData(ScanItemModel ScanItem)
        {
            if (ScanItem != null && !string.IsNullOrEmpty(ScanItem.ClassName))
            {
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke((System.Action)(() =>
                {
                    ScanTitle = ScanItem.ScanName; 
                }));
                string assemblyPath = "SilentCleanServer";
                try
                {
                    // Loads the SilentCleanServer assembly and instantiates the item's class by
                    // its full name. An unknown type gives null and is skipped, and a type that is
                    // not an AbstractDeviceJunk throws and is logged below.
                    string fullAssName = GetFullAssemblyName(ScanItem.ClassName);
                    Assembly cleanAssembly = Assembly.Load(assemblyPath);
                    deviceJunk = (AbstractDeviceJunk)cleanAssembly.CreateInstance(fullAssName);
                    if (deviceJunk != null)
                    {
                        deviceJunk.ClassName = ScanItem.ClassName;
                        // The handlers are attached before ScanJunkFilesData runs, so any events
                        // it raises reach this view model. The object is also kept in
                        // DeviceJunkList so that CleanAllCachesData can release its caches later.
                        deviceJunk.CompleteEvent += new AbstractDeviceJunk.CompleteHandler(deviceJunk_CompleteEvent);
                        deviceJunk.DeleteJunkEvent += new AbstractDeviceJunk.DeleteJunkHandler(deviceJunk_DeleteJunkEvent);
                        DeviceJunkList.Add(deviceJunk);
                        deviceJunk.ScanJunkFilesData(_iPhone);
                        LogMessager.WriteInfo(deviceJunk.ClassName + "clean count:" + deviceJunk.CleanTotalCount.ToString());
                        if (cleanTool != null)//只要扫描到文件类型数量>0或大小>0  类型如果不匹配，就异常了
                        {
                            if (deviceJunk.CleanTotalCount > 0 || deviceJunk.CleanTotalSize > 0)
                            {
                                // Totals are written to currscanitem, which ScanCleanData sets to
                                // the same object it passes in as ScanItem.
                                currscanitem.CleanFileCount = deviceJunk.CleanTotalCount;
                                currscanitem.CleanFileSize = deviceJunk.CleanTotalSize;
                                //插入数据到数据库
                                cleanTool.RecordCleanJunk(currscanitem);
                            }
                        }                          
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
        }
        /// <summary>
        /// Builds the type name under the QuickClean namespace. For example, "CrashLogJunk" gives
        /// "PhoneCleanDaemon.DataAccess.QuickClean.CrashLogJunk".
        /// </summary>
        private string GetFullAssemblyName(string ClassName)
        {
            StringBuilder fullClassName = new StringBuilder();
            fullClassName.Append("PhoneCleanDaemon.DataAccess");
            fullClassName.Append("." + "QuickClean");
            fullClassName.Append(".");
            fullClassName.Append(ClassName);
            return fullClassName.ToString();
        }
             public void CreateViewQuickCleanOptions()
        {
            OptionVMList.Clear();
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Version needs at least a major and a minor part, so a bare "9" would throw. "8.2.1"
            // compares below "8.3" and adds the three app items, while "10.0" does not.
            Version v = new Version(_iPhone.DeviceBaseInfo.ProductVersion.ToString());
            Version v2 = new Version("8.3");
            if (v < v2)
            {
                dictionary.Add("App Caches", "AppCachesJunk");
                dictionary.Add("App Cookies", "AppCookiesJunk");
                dictionary.Add("App Temp", "AppTempJunk");
            }
            dictionary.Add("Crash Log", "CrashLogJunk");
            dictionary.Add("Download Temp Files", "DownloadsTempJunk");
            dictionary.Add("Camera Photo Caches", "PhotosJunk");
            dictionary.Add("Artwork Caches", "ArtworkCachesJunk");

            var i = 0;
            foreach (var item in dictionary)
            {
                OptionInfoViewModel option = new OptionInfoViewModel();
                option.Key = i;
                option.KeyName = item.Key;
                option.LoadClassName = item.Value;
                //调整，先获取已经选择的选项清单
                StringBuilder sb = new StringBuilder(500);
                // Reads the option's value from the SilentClean section, up to 500 characters. A
                // missing key gives an empty string and the option stays on. Any other text must
                // parse as a boolean such as "True" or "false", or Convert.ToBoolean throws.
                Win32API.GetPrivateProfileString("SilentClean", item.Key, null, sb, 500,optionConfigPath);
                string ini = sb.ToString();
                bool flag = !string.IsNullOrEmpty(ini) ? Convert.ToBoolean(ini) : true;
                if (flag)
                {
                    OptionVMList.Add(option);
                    // Key increases only for included options, so the keys run 0 to n-1 with no
                    // gaps.
                    i += 1;
                }
            }            
        }
       
        /// <summary>
        /// Create Scan Item data.
        /// </summary>
        private ScanItemModel CreateScanItemModel(OptionInfoViewModel item, int key)
        {
            ScanItemModel model = new ScanItemModel()
                {
                    ScanKey = key
                };
            model.ScanName = item.KeyName;
            
            model.ClassName = item.LoadClassName;
            model.ResourceName = item.ResourceName;
            return model;
        }
        /// <summary>
        /// Called for each deleted file. The method does nothing once IsStop is set.
        /// </summary>
        private void deviceJunk_DeleteJunkEvent(string fileName,long fileSize)
        {
            if (IsStop) return;
            //限制配额功能修改
            if (ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().IsRegister == false)
            {
                // Applies only to unregistered copies. For example, 524,000,000 + 300,000 =
                // 524,300,000, which is at least 524,288,000, so scanning is skipped and cleaning
                // stops. That file is added to cleanSize but is not counted or recorded.
                cleanSize = cleanSize + fileSize;
                if (cleanSize >= compireCleanSize)
                {
                    deviceJunk.SetScanSkip();//取消即时扫描
                    deviceJunk.IsSkip = true;//停止清理
                    isOverLimitSize = true;

                    this.slientDataModel.CommandName = CommandEnum.ReturnCleanOverPassFromDevice.ToString();
                    this.socketDevices.UpdateSlientDataDict(this.slientDataModel);

                    string json = JsonSerializer.Stringify(this.slientDataModel);
                    if (!string.IsNullOrEmpty(json))
                    {
                        SocketCommnication.SendMessage(json);
                    }
                    return;
                }
            }
            
            // The running totals go into the socket model, so every UpdateItemFeature message
            // carries the cumulative count and size along with the current file name.
            ++totalCount;
            totalSize += fileSize;
            RecordCleanModel model = new RecordCleanModel();
            model.ClassName = currscanitem.ClassName;
            model.CleanName = fileName;
            model.FilePath = fileName;
            model.FileSize = fileSize;
            model.CleanTimes = DateTime.Now;
            model.CleanCount = cleanCount;
            slientDataModel.FileCount = totalCount;
            slientDataModel.FileSize = totalSize;
            this.slientDataModel.CommandName = CommandEnum.UpdateItemFeature.ToString();
            this.slientDataModel.MessageName = fileName;
            this.socketDevices.UpdateSlientDataDict(this.slientDataModel);
            string json1 = JsonSerializer.Stringify(this.slientDataModel);
            if (!string.IsNullOrEmpty(json1))
            {
                SocketCommnication.SendMessage(json1);
            }
            string json2 = JsonSerializer.Stringify(this.slientDataModel);
            if (!string.IsNullOrEmpty(json2))
            {
                SocketCommnication.SendMessage(json2);
                // A 50 ms pause follows each file's message.
                Thread.Sleep(50);
            }

            if (cleanTool != null)
            {
                //插入数据到数据库
                cleanTool.RecordCleanData(model);
            }
        }
        /// <summary>
        /// Detaches both handlers from the object currently held in deviceJunk.
        /// </summary>
        private void deviceJunk_CompleteEvent()
        {
            LogMessager.WriteInfo("FileCount: " + currscanitem.ScanFileCount.ToString() + "     FileSize:" + currscanitem.ScanFileSize.ToString());
            if (deviceJunk != null)
            {
                deviceJunk.DeleteJunkEvent -= deviceJunk_DeleteJunkEvent;
                deviceJunk.CompleteEvent -= new AbstractDeviceJunk.CompleteHandler(deviceJunk_CompleteEvent);
            }
        }
        /// <summary>
        /// An unregistered copy saves cleanSize under SilentCleanServer/CleanSize in the device's
        /// size file, so the next scan's GetCleanSize can continue from it. A registered copy
        /// deletes that file instead.
        /// </summary>
        private void RecordFreeDeviceCleanSize()
        {
            //50-2版改修：增加使用品利用数据的清洁容量记录的处理
            SoftwareInfo sfInstence = SoftwareInfo.getInstence();
            string sizeFile = ToolsHelpeView.GetCleanSizeConfigPath(this._iPhone.SerialNumber);
            if (!sfInstence.IsRegister)//没有注册才记录数据
             {
                 ToolsHelper.Tool.Win32API.WritePrivateProfileString("SilentCleanServer", "CleanSize", cleanSize.ToString(), sizeFile);
            }else
            {
                if (File.Exists(sizeFile))
                {
                    File.Delete(sizeFile);
                }
            }
        }
        /// <summary>
        /// Deletes the size file only when the copy is registered and the file exists.
        /// </summary>
        private void DeleteRecordCleanSizeFile()
        {
            SoftwareInfo sfInstence = SoftwareInfo.getInstence();
            string sizeFile = ToolsHelpeView.GetCleanSizeConfigPath(this._iPhone.SerialNumber);
            if (sfInstence.IsRegister && File.Exists(sizeFile))
            {
                File.Delete(sizeFile);
            }
        }
        /// <summary>
        /// If GetCleanTimes throws, the error is logged and cleanCount keeps its previous value,
        /// which is 0 on the first pass.
        /// </summary>
        private void GetCleanID()
        {
            if (cleanTool != null)
            {
                try
                {
                    cleanCount = cleanTool.GetCleanTimes();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace+","+ex.Message.ToString());
                }
            }
        }
        /// <summary>
        /// Calls DisposableCaches on every loaded junk object, empties all lists, and sets the
        /// per-pass references to null. Setting ItemData to null raises PropertyChanged. DeviceName
        /// keeps its value, so the same instance can run ScanCleanData again.
        /// </summary>
        private void CleanAllCachesData()
        {
            if (DeviceJunkList != null && DeviceJunkList.Count > 0)
            {
                foreach (AbstractDeviceJunk junk in DeviceJunkList)
                {
                    junk.DisposableCaches();
                }
                DeviceJunkList.Clear();
            }
            OptionDictionary.Clear();
            CleanDataList.Clear();
            OptionVMList.Clear();
            ScanItemVMList.Clear();
            
            cleanTool = null;
            deviceJunk = null;
            currscanitem = null;
            ItemData = null;
            ScanTitle = null;
            deviceName = null;
            deviceClass = null;
            
            GC.Collect();//make get call Collect method.
           
        }
    }
}
