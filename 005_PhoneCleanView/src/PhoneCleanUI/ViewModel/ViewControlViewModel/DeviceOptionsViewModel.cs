/*
 * View model for the device options screen. It looks up a connected device by serial number
 * through CIPodManager and exposes its name, image and capacity as bound properties. Four
 * scan-category checkboxes are restored from and saved to the ScanItems setting. The scan command
 * saves those choices, builds folder models for the checked categories, replaces any earlier
 * ScanProgressViewModel, slides to the scan view and starts scanning. EJectWindow separately asks,
 * through ConfigReg.ini, whether usage data may be sent. After a No, it asks again only once the
 * application version changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhoneCleanUI.Model;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.Command;
using ImobiePodLib;
using ToolsHelper.SysLog;
using System.Windows.Input;
using PhoneCleanUI.View.ViewControl;
using System.Windows;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.Animation;
using PhoneCleanUI.View;
using System.IO;
using ToolsHelper.Tool;
using System.Diagnostics;
using ToolsHelper.RegisterInfo;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    public class DeviceOptionsViewModel : ViewModelBase
    {
        #region IPod
        /// <summary>
        /// Set by GetIPodObject. The Load methods read it without checking, so they run only after
        /// GetIPodObject has returned true.
        /// </summary>
        IPod ipod;
        #endregion
        #region Save DeviceOptionsViewModel Object To ScanProgressViewModel
        /// <summary>
        /// The scan view model from the last scan. It is disposed and replaced each time the scan
        /// command runs.
        /// </summary>
        ScanProgressViewModel scanProgressvm;
        #endregion

        #region Caches Use Param
        /// <summary>
        /// Free and used shares of the disk, as fractions rounded to two decimals, set by
        /// LoadCapacityInfo.
        /// </summary>
        public double CapacityPercentage;
        public double CapacityUseds;
        #endregion
        /// <summary>
        /// Set from outside. It is used only by the refreshing overload of
        /// LoadDeviceOptionsAllDate, and only when it is not null.
        /// </summary>
        public DeviceOptionsView deviceOptionsView;

        #region fields
        /// <summary>
        /// The key used to look the device up. The separate _serialNumber backs the bound
        /// SerialNumber property, which is read back from the device info.
        /// </summary>
        public string _serialnumber = "";
        private string _deviceImgSource = "";
        private string _deviceName = "";
        private string _serialNumber = "";
        private long _diskTotalCapacity;
        private long _capacity;
        private long _deviceFree;
        private long _deviceUsed;
        /// <summary>
        /// Width in units of the used-space bar: the used fraction times 458.
        /// </summary>
        private double _progressBarWidth;

        /// <summary>
        /// All four scan categories are checked until the saved setting says otherwise.
        /// </summary>
        private bool _isScanTemp = true;
        private bool _isLibraryCaches = true;
        private bool _isLibraryCookies = true;
        private bool _isScanMedia = true;

        private ICommand _scanButtonCommand;
        #endregion




        #region Attributes
        public string DeviceImgSource
        {
            get
            {
                return _deviceImgSource;
            }
            set
            {
                _deviceImgSource = value;
                base.OnPropertyChanged("DeviceImgSource");
            }
        }
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
                base.OnPropertyChanged("DeviceName");
            }
        }
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                base.OnPropertyChanged("SerialNumber");
            }
        }
        public long DiskTotalCapacity
        {
            get
            {
                return _diskTotalCapacity;
            }
            set
            {
                _diskTotalCapacity = value;
                base.OnPropertyChanged("DiskTotalCapacity");
            }
        }

        public long Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                _capacity = value;
                base.OnPropertyChanged("Capacity");
            }
        }
        public long DeviceFree
        {
            get
            {
                return _deviceFree;
            }
            set
            {
                _deviceFree = value;
                base.OnPropertyChanged("DeviceFree");
            }
        }
        public long DeviceUsed
        {
            get
            {
                return _deviceUsed;
            }
            set
            {
                _deviceUsed = value;
                base.OnPropertyChanged("DeviceUsed");
            }
        }
        public double ProgressBarWidth
        {
            get
            {
                return _progressBarWidth;
            }
            set
            {
                _progressBarWidth = value;
                base.OnPropertyChanged("ProgressBarWidth");
            }
        }
        #region CheckBox Attributes
        public bool IsScanTemp
        {
            get
            {
                return _isScanTemp;
            }
            set
            {
                _isScanTemp = value;
                base.OnPropertyChanged("IsScanTemp");
            }
        }

        public bool IsLibraryCaches
        {
            get
            {
                return _isLibraryCaches;
            }
            set
            {
                _isLibraryCaches = value;
                base.OnPropertyChanged("IsLibraryCaches");
            }
        }

        public bool IsLibraryCookies
        {
            get
            {
                return _isLibraryCookies;
            }
            set
            {
                _isLibraryCookies = value;
                base.OnPropertyChanged("IsLibraryCookies");
            }
        }

        public bool IsScanMedia
        {
            get
            {
                return _isScanMedia;
            }
            set
            {
                _isScanMedia = value;
                base.OnPropertyChanged("IsScanMedia");
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Checkbox state is restored before any device data loads. The setting format is four
        /// booleans separated by "|" in the order Temp, Caches, Cookies, Media, as RecordCheckItem
        /// writes them.
        /// </summary>
        public DeviceOptionsViewModel(string serialnumber)
        {
            this._serialnumber = serialnumber;
#region  load check junkfiles setting
            string junkCheckSetting = Properties.Settings.Default.ScanItems;
            if (!string.IsNullOrEmpty(junkCheckSetting))
            {
                string[] scanSettingArr = junkCheckSetting.Split('|');
                // A setting with a different number of parts is ignored and the defaults stay. A
                // part that is not boolean text makes Convert.ToBoolean throw.
                if (scanSettingArr != null && scanSettingArr.Length == 4)
                {
                    this.IsScanTemp = Convert.ToBoolean(scanSettingArr[0]);
                    this.IsLibraryCaches = Convert.ToBoolean(scanSettingArr[1]);
                    this.IsLibraryCookies = Convert.ToBoolean(scanSettingArr[2]);
                    this.IsScanMedia = Convert.ToBoolean(scanSettingArr[3]);
                }
            }
            else 
            {
                this.IsScanMedia = true;
                this.IsLibraryCookies = true;
                this.IsLibraryCaches = true;
                this.IsScanTemp = true;
            }
#endregion
            LoadDeviceOptionsAllDate(serialnumber);
        }
        #endregion

        #region Commands
        public ICommand ScanButtonCommand
        {
            get
            {
                // Each read returns a new RelayCommand that ignores its parameter and runs
                // ScanButtonCommandEvent.
                return new RelayCommand((param) =>
                {
                    ScanButtonCommandEvent();
                });
            }
            set
            {
                _scanButtonCommand = value;
                base.OnPropertyChanged("ScanButtonCommand");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reloads device data and resets the checkboxes to Temp and Media on and Caches off.
        /// Cookies keeps its current value, and nothing is saved to settings.
        /// </summary>
        public void RestructureDeviceOptionsViewData()
        {
            this.LoadDeviceOptionsAllDate(this._serialnumber);
            this.IsScanTemp = true;
            this.IsLibraryCaches = false;
            this.IsScanMedia = true;
        }
       
        #region Data Send Button Event
        /// <summary>
        /// Prompts when the ini file is missing or holds no values. When the first stored value is
        /// "yes" in any case, no prompt appears. Otherwise a prompt appears only if no stored value
        /// equals the current version. For example, ["No", current version] shows no prompt, while
        /// ["No", older version] does.
        /// </summary>
        public void EJectWindow()
        {
            LogMessager.WriteInfo("Prepare EJect Send data Window!");
            string configPath = System.IO.Path.Combine(PhoneCleanUI.Utilities.CommonTools.GetRoamingCatalogue(), "AppVendorConfig\\ConfigReg.ini");
            if (System.IO.File.Exists(configPath))
            {
                List<string> ConfigList = GetConfigInfo(configPath);
                if (ConfigList != null && ConfigList.Count > 0)
                {
                    try
                    {
                        // Index 0 is SendUsagedata when that key exists. If only PhoneClean_V is
                        // stored, index 0 is the version instead.
                        string isSendUsagedata = ConfigList[0];
                        if (isSendUsagedata.ToLower() != "yes")
                        {
                            SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
                            string hasTipsVersion = ConfigList.Find(c => c == softwareInfo.ProgramBaseInfo.AppVersion) as string;
                            if (string.IsNullOrEmpty(hasTipsVersion))
                            {
                                TipsMessageAndEjectWindow(ConfigList, configPath);
                            }
                        }
                        else
                        {
                            LogMessager.WriteInfo("The user to choose to send data, no longer a pop-up window!");
                        }

                    }
                    catch (Exception error)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",error.StackTrace,error.Message),LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    TipsMessageAndEjectWindow(null, configPath);
                }
                // IsInitRun is cleared and saved only on paths where the ini file exists.
                Properties.Settings.Default.IsInitRun = false;
                Properties.Settings.Default.Save();
            }
            else
            {
                LogMessager.WriteDebug("File Config Path Does not exist!");
                TipsMessageAndEjectWindow(null,configPath);
            }
        }

        /// <summary>
        /// Shows a modal Yes/No question. Yes writes SendUsagedata=Yes, which stops future prompts.
        /// No writes SendUsagedata=No and records the current version in PhoneClean_V, so
        /// EJectWindow stays quiet until the version changes.
        /// </summary>
        private void TipsMessageAndEjectWindow(List<string> ConfigList,string configPath)
        {
            SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
            string section = softwareInfo.ProgramBaseInfo.AppName.ToString();
            string write2fileString = LanguageResManager.GetResourceValue("DeviceOptions_InitRun_TipsText");
            MessageViewModel messagevm = new MessageViewModel(write2fileString, ButtonType.YesNO);
            MessageView messageview = new MessageView();
            messageview.DataContext = messagevm;
            if (MainWindowManager.CreateInstence().MainWindowObject != null)
            {
                messageview.Owner = MainWindowManager.CreateInstence().MainWindowObject;
            }
            messageview.ShowDialog();
            //update ConfigReg.ini
            StringBuilder sb = new StringBuilder();
            if (messagevm.DiaResult.Value)
            {
                Win32API.WritePrivateProfileString(section, "SendUsagedata", "Yes", configPath);
            }
            else
            {
                Win32API.WritePrivateProfileString(section, "SendUsagedata", "No", configPath);
                Win32API.WritePrivateProfileString(section, "PhoneClean_V", softwareInfo.ProgramBaseInfo.AppVersion, configPath);
            }
        }
     
        /// <summary>
        /// Deletes any existing file first, so a null ContentList leaves no file behind. Otherwise
        /// it writes one line per entry, and an empty list gives an empty file.
        /// </summary>
        private void WriteInFile(string writePath, List<string> ContentList)
        {
            try
            {
                if (System.IO.File.Exists(writePath))
                {
                    System.IO.File.Delete(writePath);
                }
                if (ContentList != null  && !string.IsNullOrEmpty(writePath))
                {
                    if (System.IO.File.Exists(writePath))
                    {
                        System.IO.File.Delete(writePath);
                    }
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(writePath, false);
                    if (ContentList != null && ContentList.Count > 0)
                        foreach (string str in ContentList)
                        {
                            sw.WriteLine(str);
                        }
                    sw.Close();
                }
            }
            catch (Exception error )
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",error.StackTrace,error.Message),LogMessager.LogMessageType.Error);
            }
        }
        /// <summary>
        /// Returns at most two values, SendUsagedata then PhoneClean_V, and skips keys that are
        /// missing. It returns an empty list when the file is missing or reading throws.
        /// </summary>
        private List<string> GetConfigInfo(string configPath)
        {
            List<string> ConfigList = new List<string>();
            try
            {
                if (System.IO.File.Exists(configPath))
                {
                    SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
                    string section = softwareInfo.ProgramBaseInfo.AppName.ToString();
                    StringBuilder sb = new StringBuilder(300);
                    Win32API.GetPrivateProfileString(section, "SendUsagedata", null, sb, 300, configPath);
                    if (sb != null && !string.IsNullOrEmpty(sb.ToString()))
                    {
                        ConfigList.Add(sb.ToString());
                    }
                    // The same buffer is reused. The call overwrites it, and the null default
                    // empties it when the key is missing.
                    Win32API.GetPrivateProfileString(section, "PhoneClean_V", null, sb, 300, configPath);
                    if (sb != null && !string.IsNullOrEmpty(sb.ToString()))
                    {
                        ConfigList.Add(sb.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            return ConfigList;
        }
        #endregion
        /// <summary>
        /// When the device is not found, only DeviceName changes. Image and capacity keep their
        /// previous values.
        /// </summary>
        public void LoadDeviceOptionsAllDate(string serialnumber)
        {
            if (GetIPodObject(serialnumber))
            {
                this.LoadDeviceImage();
                this.LoadDeviceBaseInfo();
                this.LoadCapacityInfo();
            }
            else
            {
                this.DeviceName = "Not Connection Device";
            }
        }

        public void LoadDeviceOptionsAllDate(string serialnumber,bool isRefresh)
        {
            LogMessager.WriteDebug("Excute LoadDeviceOptionsAllDate method start.");
            if (GetIPodObject(serialnumber))
            {
                if (isRefresh)
                {
                    // Refreshing first makes the following loads read current device values.
                    ipod.RefreshDeviceInfo();
                }
                this.LoadDeviceImage();
                this.LoadDeviceBaseInfo();
                this.LoadCapacityInfo();

                if (isRefresh)
                {
                    if (this.deviceOptionsView != null)
                    {
                        this.deviceOptionsView.LoadRemarkInfo(this);
                    }
                }
            }
            else
            {
                this.DeviceName = "Not Connection Device";
            }
            LogMessager.WriteDebug("Excute LoadDeviceOptionsAllDate method start.");
        }
        /// <summary>
        /// A non-empty serial always overwrites ipod with the lookup result, including null when no
        /// device matches. An empty serial leaves ipod unchanged.
        /// </summary>
        private bool GetIPodObject(string Serialnumber)
        {
            if (!string.IsNullOrEmpty(Serialnumber))
            {
                this.ipod = ImobiePodLib.CPod.CIPodManager.getInstence().GetCIPodByKey(Serialnumber);
                if (this.ipod != null)
                {
                    return true;
                }
                else 
                {
                    return false;
                }
            }
            else 
            {
                return false;
            }
        }
        /// <summary>
        /// Example: total 64 and free 16 give used 48. Then 48/64 = 0.75, so ProgressBarWidth is
        /// 343.5, CapacityUseds is 0.75 and CapacityPercentage is 0.25. Capacity simply mirrors
        /// DiskTotalCapacity.
        /// </summary>
        public void LoadCapacityInfo()
        {
            this.DiskTotalCapacity = ipod.DeviceInfo.TotalDiskCapacity;
            this.Capacity = DiskTotalCapacity;
            this.DeviceFree = ipod.DeviceInfo.TotalDataAvailable;
            this.DeviceUsed = this.Capacity - this.DeviceFree;
            if (this.DeviceUsed != 0)
            {
                double s = Math.Round((double)this.DeviceUsed / (double)this.DiskTotalCapacity, 2);
                this.ProgressBarWidth = s * 458;
                this.CapacityUseds = s;

            }
            else
            {
                this.ProgressBarWidth = 0;
                this.CapacityUseds = 0;
            }

            if (this.DeviceFree != 0)
            {
                this.CapacityPercentage = Math.Round((double)this.DeviceFree / (double)this.DiskTotalCapacity, 2);
            }
            else
            {
                this.CapacityPercentage = 0;
            }  
            LogMessager.WriteDebug("Load Complete Device Capacity Info!");
        }
        private void LoadDeviceImage()
        {
            string imgResKey = "";
            IPodFamily IpodFamily = ipod.DeviceInfo.Family;
            // ProType is checked for "iPad" first, then the family name for "iPhone". Anything
            // else gets the iPod image, and an empty resource falls back to the iPhone image.
            if (ipod.DeviceInfo.ProType.Contains("iPad"))
            {
                imgResKey = "Image_ipad";
            }
            else if (IpodFamily.ToString().Contains("iPhone"))
            {
                imgResKey = "Image_iphone";
            }
            else
            {
                imgResKey = "Image_ipod";
            }
            string imgSourcePath = LanguageResManager.GetResourceValue(imgResKey);
            if (!string.IsNullOrEmpty(imgSourcePath))
            {
                this.DeviceImgSource = imgSourcePath;
            }
            else
            {
                this.DeviceImgSource = LanguageResManager.GetResourceValue("Image_iphone");
            }
            LogMessager.WriteInfo("Load Complete Device Image!");
        }
        private void LoadDeviceBaseInfo()
        {
            this.DeviceName = ipod.DeviceInfo.DeviceName;
            this.SerialNumber = ipod.DeviceInfo.SerialNumber;
            LogMessager.WriteDebug("Load Complete Device BaseInfo!");
        }
        /// <summary>
        /// Builds one folder model per checked category in the fixed order Temp, Caches, Cookies,
        /// Media. The StringBuilder only collects names for the log line. For example, with Caches
        /// and Media checked, two models are returned and "Caches,Music" is logged.
        /// </summary>
        private List<ScanFolderModel> GetScanFilePathModel()
        {            
            StringBuilder sb = new StringBuilder();
            List<ScanFolderModel> scanFolderModelList = new List<ScanFolderModel>();
            if (this.IsScanTemp)
            {
                ScanFolderModel scanModel = new ScanFolderModel();
                // The Temp category covers five device folder paths in a single model.
                scanModel.FolderPath = new string[] { "/tmp", "/Library/tmp", "/Library/Tmp", "/Library/temp", "/Library/Temp" };
                scanModel.IsScan = this.IsScanTemp;
                scanModel.ScanFileType = ScanFileType.Tmp;
                scanModel.ImgPath = LanguageResManager.GetResourceValue("Image_TempIcon");
                scanFolderModelList.Add(scanModel);
            }
            if (this.IsLibraryCaches)
            {
                ScanFolderModel scanModel = new ScanFolderModel();
                scanModel.FolderPath = new string[] { "/Library/Caches" };
                scanModel.IsScan = this.IsLibraryCaches;
                scanModel.ScanFileType = ScanFileType.Caches;
                scanModel.ImgPath = LanguageResManager.GetResourceValue("Image_CachesIcon");
                scanFolderModelList.Add(scanModel);
                if (sb.Length > 0)
                {
                    sb.Append(",Caches");
                }
                else
                {
                    sb.Append("Caches");
                }
            }
            if (this.IsLibraryCookies)
            {
                ScanFolderModel scanModel = new ScanFolderModel();
                scanModel.FolderPath = new string[] { "/Library/Cookies" };
                scanModel.IsScan = this.IsLibraryCookies;
                scanModel.ScanFileType = ScanFileType.Cookies;
                scanModel.ImgPath = LanguageResManager.GetResourceValue("Image_CookiesIcon");
                scanFolderModelList.Add(scanModel);
                if (sb.Length > 0)
                {
                    sb.Append(",Cookies");
                }
                else
                {
                    sb.Append("Cookies");
                }
            }
            if (this.IsScanMedia)
            {
                ScanFolderModel scanModel = new ScanFolderModel();
                scanModel.FolderPath = new string[] { "/iTunes_Control/Music" };
                scanModel.IsScan = this.IsScanMedia;
                scanModel.ScanFileType = ScanFileType.Media;
                scanModel.ImgPath = LanguageResManager.GetResourceValue("Image_MediaIcon");
                scanFolderModelList.Add(scanModel);
                if (sb.Length > 0)
                {
                    sb.Append(",Music");
                }
                else
                {
                    sb.Append("Music");
                }
            }
            LogMessager.WriteInfo(string.Format("Checked {0} Scan Items", new object[] { sb.ToString() }));
            return scanFolderModelList;
        }
        private bool CheckBoxStatus()
        {
            // The choices are saved before validation, so even an all-unchecked state is stored.
            this.RecordCheckItem();
            if(this.IsScanMedia || this.IsLibraryCookies || this.IsLibraryCaches || this.IsScanTemp)return true;
            return false;
        }
        private void RecordCheckItem()
        {
            StringBuilder scanItemSetting = new StringBuilder();
            // bool.ToString writes "True" or "False", which Convert.ToBoolean in the constructor
            // reads back. A typical value is "True|False|True|True".
            scanItemSetting.Append(this.IsScanTemp);scanItemSetting.Append("|");
            scanItemSetting.Append(this.IsLibraryCaches); scanItemSetting.Append("|");
            scanItemSetting.Append(this.IsLibraryCookies); scanItemSetting.Append("|");
            scanItemSetting.Append(this.IsScanMedia);
            Properties.Settings.Default.ScanItems = scanItemSetting.ToString();
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// The order is: save and validate checkboxes, build the folder list, show the scan panel,
        /// dispose the old scan model, look up the device again, create the new model, slide views,
        /// then register events to start scanning. If the device is gone, the view still slides but
        /// no scan starts.
        /// </summary>
        private void ScanButtonCommandEvent()
        {
            if (this.CheckBoxStatus())
            {
                List<ScanFolderModel> checkFolderList = GetScanFilePathModel();
                MainWindowViewModel mainwindowVM = MainWindowManager.CreateInstence().MainWindowVm;
                MainWindow mainWindow = MainWindowManager.CreateInstence().MainWindowObject;
                if (mainwindowVM.ScanProgressVisiblity == Visibility.Collapsed)
                {
                    mainwindowVM.ScanProgressVisiblity = Visibility.Visible;
                }
                if (scanProgressvm != null)
                {
                    scanProgressvm.Dispose();
                    scanProgressvm = null;
                    // The previous scan model is disposed and collected before a new one takes its
                    // place, so two scans never hold the device at once.
                    GC.Collect();
                }
                LogMessager.WriteInfo("Load Scan View...");
                if (GetIPodObject(_serialnumber))
                {
                    scanProgressvm = new ScanProgressViewModel(checkFolderList, ipod);
                    mainwindowVM.ScanProgressVM = scanProgressvm;                   
                }                
    
                SliderAnimation.CreateInstence().SliderToView(SliderToView.ScanProgress, SliderToView.DeviceOptions);
                if (scanProgressvm != null)
                {
                    LogMessager.WriteInfo("Register Scan JunkFiles Event,Start Scanning!");
                    scanProgressvm.RegisterJunkFilesEvent();
                }
            }
            else
            {
                // With no category checked, an OK-only message explains why nothing starts.
                string tipsText = LanguageResManager.GetResourceValue("DeviceOptions_DeviceBaseInfo_NoCheckBoxTips");
                MessageViewModel messagevm = new MessageViewModel(tipsText, ButtonType.Ok);
                MessageView messageview = new MessageView();
                messageview.DataContext = messagevm;
                if (MainWindowManager.CreateInstence().MainWindowObject != null)
                {
                    messageview.Owner = MainWindowManager.CreateInstence().MainWindowObject;
                }
                messageview.ShowDialog();
            }
            
        }
        #endregion
    }
}
