/*
 * Backs the window shown when a feature limit is reached, choosing its texts, images and button
 * labels from the configured use level and the scan type, and carrying out activation or opening a
 * purchase page. The parameterized constructor fills the display properties, then reads a
 * per-device plist record to fill the wasting size, privacy count and speed figures.
 * ActiveSoftware runs a chain of checks before registering the entered key, and on success
 * refreshes configuration and closes the window held in limitWindowObject. GetLicenseCode picks
 * one purchase URL from several sources in a fixed order of precedence and opens it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using ImobiePodLib;

using ToolsHelper.SysLog;
using ToolsHelper.Plist;
using ToolsHelper.Tool;

using PhoneCleanUI.Utilities;
using PhoneCleanUI.Command;
using PhoneCleanUI.View.Window;
using System.IO;
using CommonTools = ToolsHelper.Tool.CommonTools;

namespace PhoneCleanUI.ViewModel.Window
{
    #region 用户期限VM类-LimitViewModel
    /// <summary>
    /// 用户期限VM类-LimitViewModel
    /// </summary>
    public class LimitViewModel : ViewModelBase
    {
        #region 变量定义

        #region 公共变量定义
        /// <summary>
        /// Set from outside after construction; ActiveSoftware and UpdateSoftwareInfo only touch
        /// the window when this is non-null, so a null window just skips the title update and the
        /// close.
        /// </summary>
        public LimitWindow limitWindowObject;//用户期限窗口对象

        /// <summary>
        /// Unlike most properties here, this setter raises no change notification, so bindings are
        /// not refreshed when ActiveSoftware assigns it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }
        /// <summary>
        /// Holds the entered activation key; it starts as a resource text in both constructors, and
        /// ActiveSoftware does nothing at all when it is null or empty.
        /// </summary>
        public string RegVal
        {
            get
            {
                return _regVal;
            }
            set
            {
                _regVal = value;
            }
        }//激活码
        /// <summary>
        /// Only set for the Free and Demo use levels; for any other level it keeps its empty
        /// default.
        /// </summary>
        public string LicenseButtonText
        {
            get
            {
                return _licenseButtonText;
            }
            set
            {
                _licenseButtonText = value;
                this.OnPropertyChanged("LicenseButtonText");
            }
        }//license Button text
        public string KeepButton
        {
            get
            {
                return _keepButton;
            }
            set
            {
                _keepButton = value;
                this.OnPropertyChanged("KeepButton");
            }
        }//Keep Button text
        public int PrivacyFile
        {
            get
            {
                return _privacyFile;
            }
            set
            {
                _privacyFile = value;
                this.OnPropertyChanged("PrivacyFile");
            }
        }//隐私数量
        public string WastingSize
        {
            get
            {
                return _wastingSize;
            }
            set
            {
                _wastingSize = value;
                this.OnPropertyChanged("WastingSize");
            }
        }//浪费空间大小
        public string SpeedUp
        {
            get
            {
                return _speedUp;
            }
            set
            {
                _speedUp = value;
                this.OnPropertyChanged("SpeedUp");
            }
        }//速度提升
        public string SizeUnitChar
        {
            get
            {
                return _sizeUnitChar;
            }
            set
            {
                _sizeUnitChar = value;
                this.OnPropertyChanged("SizeUnitChar");
            }
        }//文件大小
        public string LitmitTips1
        {
            get
            {
                return _litmitTips1;
            }
            set
            {
                _litmitTips1 = value;
                this.OnPropertyChanged("LitmitTips1");
            }
        }//功能提示1
        public string LitmitImage1
        {
            get
            {
                return _litmitImage1;
            }
            set
            {
                _litmitImage1 = value;
                this.OnPropertyChanged("LitmitImage1");
            }
        }//功能提示图片1
        public string LitmitTips2
        {
            get
            {
                return _litmitTips2;
            }
            set
            {
                _litmitTips2 = value;
                this.OnPropertyChanged("LitmitTips2");
            }
        }//功能提示2
        public string LitmitImage2
        {
            get
            {
                return _litmitImage2;
            }
            set
            {
                _litmitImage2 = value;
                this.OnPropertyChanged("LitmitImage2");
            }
        }//功能提示图片2
        public string LitmitTips3
        {
            get
            {
                return _litmitTips3;
            }
            set
            {
                _litmitTips3 = value;
                this.OnPropertyChanged("LitmitTips3");
            }
        }//功能提示3
        public string LitmitImage3
        {
            get
            {
                return _litmitImage3;
            }
            set
            {
                _litmitImage3 = value;
                this.OnPropertyChanged("LitmitImage3");
            }
        }//功能提示图片3
        public string TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                _titleText = value;
                this.OnPropertyChanged("TitleText");
            }
        }//标题
        public string DescribeText
        {
            get
            {
                return _describeText;
            }
            set
            {
                _describeText = value;
                this.OnPropertyChanged("DescribeText");
            }
        }//描述

        #endregion

        #region 私有变量定义

        private IPod _ipod;
        public string DeviceSerialNumber = "";//设备序列号
        private ScanType _scanType = ScanType.None;//扫描类型
        private bool _isActive;
        private string _regVal = "";
        private string _licenseButtonText = "";
        private string _keepButton = "";
        private int _privacyFile = 0;
        private string _wastingSize = "";
        private string _speedUp = "";
        private string _sizeUnitChar = "";
        private string _litmitTips1 = "";
        private string _litmitImage1 = "";
        private string _litmitTips2 = "";
        private string _litmitImage2 = "";
        private string _litmitTips3 = "";
        private string _litmitImage3 = "";
        private string _titleText = "";
        private string _describeText = "";

        #region 命令
        private ICommand _activeCommand;//Active命令
        private ICommand _licenseCommand;//Licence命令

        #endregion

        #endregion

        #endregion

        #region 属性定义

        #region 命令
        /// <summary>
        /// Active Command
        /// </summary>
        public ICommand ActiveCommand
        {
            // Each read builds a fresh RelayCommand bound to ActiveSoftware; the getter does not
            // read _activeCommand.
            get
            {
                return new RelayCommand(param => ActiveSoftware());
            }
            set
            {
                _activeCommand = value;
            }
        }
        /// <summary>
        /// License Command
        /// </summary>
        public ICommand LicenseCommand
        {
            get
            {
                return new RelayCommand(param => GetLicenseCode());
            }
            set
            {
                _licenseCommand = value;
            }
        }

        #endregion

        #endregion

        #region 构造函数


        #region 无参构造函数
        /// <summary>
        /// Sets only the license button text and RegVal; it leaves _ipod null and does not read the
        /// deep-scan record, which would fail without a device.
        /// </summary>
        public LimitViewModel()
        {
            ConfigDataManage configManage = ConfigDataManage.CreateInstence();
            // Free and Demo get different button texts; any other use level leaves
            // LicenseButtonText empty.
            if (configManage.UseLevel == UseLevelType.Free)
            {
                LicenseButtonText = LanguageResManager.GetResourceValue("button_id_30");
            }
            else if (configManage.UseLevel == UseLevelType.Demo)
            {
                LicenseButtonText = LanguageResManager.GetResourceValue("button_id_31");
            }
            RegVal = LanguageResManager.GetResourceValue("text_id_292");
        }

        #endregion

        #region 有参构造函数

        /// <summary>
        /// 构造函数——LimitViewModel
        /// </summary>
        /// <param name="ipod">iPod设备</param>
        /// <param name="scanType">扫描类型</param>
        public LimitViewModel(IPod ipod, ScanType scanType)
        {
            // _ipod must be assigned before ReadRecordDeepScanFile runs at the end, since that
            // method reads the serial number through it; a null ipod throws on the next line.
            _scanType = scanType;
            _ipod = ipod;
            DeviceSerialNumber = _ipod.DeviceInfo.SerialNumber;
            string deviceType = RestoreTools.GetDeviceType(_ipod);
            string deviceName = _ipod.DeviceInfo.DeviceName;
            ConfigDataManage configManage = ConfigDataManage.CreateInstence();

            // A Deep scan gets its own keep-button text; Quick, None and any other scan type share
            // the second one.
            if (_scanType == ScanType.Deep)
            {
                KeepButton = LanguageResManager.GetResourceValue("button_id_34");
            }
            else
            {
                KeepButton = LanguageResManager.GetResourceValue("button_id_33");
            }
            // The Free branch ignores the scan type and always shows the deep-scan images; when
            // LitmitTips3 is assigned twice, the later assignment is the value that stays.
            if (configManage.UseLevel == UseLevelType.Free)
            {
                LicenseButtonText = LanguageResManager.GetResourceValue("button_id_30");
                LitmitTips1 = LanguageResManager.GetResourceValue("free_id_3");
                LitmitTips2 = LanguageResManager.GetResourceValue("free_id_4");
                LitmitTips3 = LanguageResManager.GetResourceValue("free_id_5");
                // The title takes the device type once and the description takes it twice, filling
                // the {0} and {1} placeholders of those resources.
                TitleText = string.Format(LanguageResManager.GetResourceValue("free_id_1"), deviceType);
                DescribeText = string.Format(LanguageResManager.GetResourceValue("free_id_2"), deviceType, deviceType);
                LitmitImage1 = "/Resources/Image/DeepGuideImage/privacy.png";
                LitmitImage2 = "/Resources/Image/DeepGuideImage/deep.png";
                LitmitImage3 = "/Resources/Image/DeepGuideImage/deep-speed.png";
                LitmitTips3 = LanguageResManager.GetResourceValue("demo_id_5_1");
            }
            else if (configManage.UseLevel == UseLevelType.Demo)
            {
                // Within Demo, only Deep and Quick fill tips 1 and 3, the images, the title and
                // the description; any other scan type leaves them empty and sets just tip 2.
                LicenseButtonText = LanguageResManager.GetResourceValue("button_id_31");
                if (_scanType == ScanType.Deep)
                {
                    LitmitTips1 = LanguageResManager.GetResourceValue("demo_id_3_1");
                    LitmitImage1 = "/Resources/Image/DeepGuideImage/privacy.png";
                    LitmitImage2 = "/Resources/Image/DeepGuideImage/deep.png";
                    LitmitImage3 = "/Resources/Image/DeepGuideImage/deep-speed.png";
                    TitleText = string.Format(LanguageResManager.GetResourceValue("demo_id_1_1"), deviceType);
                    DescribeText = string.Format(LanguageResManager.GetResourceValue("demo_id_2_1"), deviceType, deviceType);
                    LitmitTips3 = LanguageResManager.GetResourceValue("demo_id_5_1");
                }
                else if (_scanType == ScanType.Quick)
                {
                    LitmitTips1 = LanguageResManager.GetResourceValue("demo_id_3");
                    LitmitImage1 = "/Resources/Image/DeepGuideImage/trash.png";
                    LitmitImage2 = "/Resources/Image/DeepGuideImage/quick.png";
                    LitmitImage3 = "/Resources/Image/DeepGuideImage/speed.png";
                    TitleText = string.Format(LanguageResManager.GetResourceValue("demo_id_1"), deviceType);
                    DescribeText = string.Format(LanguageResManager.GetResourceValue("demo_id_2"), deviceType, deviceType);
                    LitmitTips3 = LanguageResManager.GetResourceValue("demo_id_5");
                }
                LitmitTips2 = LanguageResManager.GetResourceValue("demo_id_4");
            }
            // Calls the record read last, so the record-driven properties are filled after the
            // texts are already in place.
            RegVal = LanguageResManager.GetResourceValue("text_id_292");
            ReadRecordDeepScanFile();
        }
        #endregion

        #endregion

        #region 方法

        #region 数据处理方法

        /// <summary>
        /// 读取记录Deep扫描计算大小的文件
        /// </summary>
        private void ReadRecordDeepScanFile()
        {
            // The record file path is derived from the device serial number, so each device has
            // its own deep-scan record.
            string deviceUDID = _ipod.DeviceInfo.SerialNumber;
            string pFilePath = ToolsHelpeView.GetDeepScanRecordPlistPath(deviceUDID);
            // A missing or empty path also falls through to the log message; the displayed figures
            // then keep their defaults of an empty size and zero privacy files.
            if (!string.IsNullOrEmpty(pFilePath) && File.Exists(pFilePath))
            {
                Object pObject = PListReadWrite.readPlist(pFilePath);
                // Only a dictionary at the plist root is used; any other root type, or a failed
                // read returning null, is ignored without a log entry.
                if (pObject != null && pObject is Dictionary<string, object>)
                {
                    Dictionary<string, object> recordDict = pObject as Dictionary<string, object>;
                    LoadRecordFileContent(recordDict);
                }
            }
            else
            {
                LogMessager.WriteInfo("Record File Not Exist!");
            }
        }

        /// <summary>
        /// 获取记录Deep扫描的内容
        /// </summary>
        /// <param name="_recordDict">读取到记录的文件夹内容</param>
        private void LoadRecordFileContent(Dictionary<string, object> _recordDict)
        {
            // Each key is optional; a key that is absent leaves its property unchanged, while a
            // key present with a null value gets a fallback.
            if (_recordDict != null && _recordDict.Count > 0)
            {
                if (_recordDict.ContainsKey("Wasting"))
                {
                    // The value is parsed from its string form, so a non-numeric entry throws a
                    // FormatException that is not caught here and reaches the constructor.
                    long wasting = _recordDict["Wasting"] != null ? long.Parse(_recordDict["Wasting"].ToString()) : 0;
                    string tempSize = "";
                    string tempUnit = "";
                    // The byte count is converted into a number text and a unit text returned
                    // through the two ref strings, which feed WastingSize and SizeUnitChar
                    // separately.
                    ToolsHelpeView.FileSizeConvert(wasting, 2, ref tempSize, ref tempUnit);
                    WastingSize = tempSize;
                    SizeUnitChar = tempUnit;
                }

                if (_recordDict.ContainsKey("Privacy"))
                {
                    // A null value gives 0; a value that cannot be converted to a 32-bit integer
                    // throws.
                    PrivacyFile = _recordDict["Privacy"] != null ? Convert.ToInt32(_recordDict["Privacy"]) : 0;
                }

                if (_recordDict.ContainsKey("SpeedUp"))
                {
                    // A null value falls back to the fixed text "20%", while a missing key leaves
                    // SpeedUp as an empty string.
                    SpeedUp = _recordDict["SpeedUp"] != null ? _recordDict["SpeedUp"].ToString() : "20%";
                }
            }
        }

        /// <summary>
        /// 激活软件
        /// </summary>
        private void ActiveSoftware()
        {
            LogMessager.WriteInfo("Activate Software.");
            // An empty key returns without logging beyond the first line and without showing any
            // message.
            if (!string.IsNullOrEmpty(RegVal))
            {
                // Each failed check below sets this flag and logs its own error code (-13 no
                // startup path, -12 DLL missing, -1 signer check failed, -2 registration failed),
                // so the user sees one shared error message whichever step failed.
                bool isActiveError = false;
                string startupPath = ToolsHelpeView.GetStartupPath();
                if (!string.IsNullOrEmpty(startupPath))
                {
                    string filePath = Path.Combine(startupPath, "iActivate.dll");
                    if (File.Exists(filePath))
                    {
                        // Registration is only attempted when the DLL beside the executable exists
                        // and its signer name matches the expected one.
                        bool isSigner = CommonTools.GetNameOfSigner(filePath, "Example Vendor Inc.");
                        if (isSigner)
                        {
                            // The key is upper-cased before registration, so keys typed in
                            // lowercase are accepted the same way.
                            string regKey = RegVal.ToUpper();
                            try
                            {
                                ActivateManager activateManage = ActivateManager.CreateInstence();
                                // An exception during registration is caught and turned into
                                // IsActive = false, which then also takes the -2 branch below.
                                IsActive = activateManage.RegisterActivateSoftware(regKey);
                            }
                            catch
                            {
                                IsActive = false;
                                LogMessager.WriteInfo("Active Is Error.");
                            }
                            if (IsActive)
                            {
                                try
                                {
                                    // A failure while updating configuration is only logged;
                                    // activation still counts as successful, so the success
                                    // message is shown and the window is closed.
                                    UpdateSoftwareInfo();
                                }
                                catch
                                {
                                    LogMessager.WriteInfo("Update Software Ini Is Error.");
                                }
                                string messageValue = LanguageResManager.GetResourceValue("text_id_320");
                                ToolsHelpeView.OpenMessageWindow(messageValue, ButtonType.Ok);
                                // The window closes only after the modal success message has been
                                // dismissed.
                                if (limitWindowObject != null)
                                {
                                    limitWindowObject.Close();
                                }
                            }
                            else
                            {
                                LogMessager.WriteInfo("Active Error Code:-2");
                                isActiveError = true;
                            }
                        }
                        else
                        {
                            LogMessager.WriteInfo("Active Error Code:-1");
                            isActiveError = true;
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Active Error Code:-12");
                        isActiveError = true;
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Active Error Code:-13");
                    isActiveError = true;
                }
                // The error message appears only after all branches have been evaluated, so it is
                // shown at most once per call.
                if (isActiveError)
                {
                    string messageValue = LanguageResManager.GetResourceValue("text_id_321");
                    ToolsHelpeView.OpenMessageWindow(messageValue, ButtonType.Ok);
                }
            }
        }

        /// <summary>
        /// 更新软件信息
        /// </summary>
        private void UpdateSoftwareInfo()
        {
            // Writes the configuration for the activated level first, then refreshes the capacity
            // layout and the window title.
            ConfigDataManage configManage = ConfigDataManage.CreateInstence();
            configManage.CreateProUseConfig();
            ActivateManager activateManage = ActivateManager.CreateInstence();
            activateManage.ControlUpdateCapacityLayout();
            if (limitWindowObject != null)
            {
                limitWindowObject.SetWindowTitle();
            }
        }

        /// <summary>
        /// 获取LicenseCode
        /// </summary>
        private void GetLicenseCode()
        {
            // Stays empty for any use level other than Free and Demo, unless the JP-version
            // override below supplies a URL.
            string buyUrl = "";
            WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
            ConfigDataManage configManage = ConfigDataManage.CreateInstence();

            string phonecleanVersion = LanguageResManager.GetResourceValue("PhoneClean_Version");
            // Free always leads to an upgrade URL, with the affiliate URL preferred when available
            // and the resource URL as fallback.
            switch (configManage.UseLevel)
            {
                case UseLevelType.Free:
                    if (AffiliateManage.IsAffiliate)
                    {
                        buyUrl = AffiliateManage.GetAffiliateReplaceURL(ReplaceEnum.Upgrade);
                        if (String.IsNullOrEmpty(buyUrl))
                        {
                            buyUrl = LanguageResManager.GetResourceValue("url_upgrade");
                        }
                    }
                    else
                    {
                        buyUrl = LanguageResManager.GetResourceValue("url_upgrade");
                    }
                    break;
                case UseLevelType.Demo:
                    // Within Demo, later sources override earlier ones: the affiliate URL is
                    // replaced by the MycommerceManage URL, and both are replaced by the family
                    // URL when IsFamily is set.
                    buyUrl = "";
                    if (AffiliateManage.IsAffiliate)
                    {
                        buyUrl = AffiliateManage.GetAffiliateReplaceURL(ReplaceEnum.Buy);
                    }
                    if (MycommerceManage.IsMycommerce)
                    {
                        buyUrl = MycommerceManage.GetProductBuyUrl();
                    }
                    #region 家用购买
                    bool isfamily = LanguageResManager.GetResourceBoolValue("IsFamily");
                    if (isfamily)
                    {
                        buyUrl = LanguageResManager.GetResourceValue("url_family_buy");
                    }
                    #endregion
                    // The resource buy URL is used only when every earlier source gave an empty
                    // result, including a family flag whose URL resource is empty.
                    if (String.IsNullOrEmpty(buyUrl))
                    {
                        buyUrl = LanguageResManager.GetResourceValue("url_buy");
                    }
                    break;
            }
            // For the JP version a non-empty JP URL replaces whatever was chosen above, for every
            // use level.
            if (windowObjectManage.IsJpVersion)
            {
                string urlLink = LanguageResManager.GetResourceValue("url_jp_buy");
                if (!string.IsNullOrEmpty(urlLink))
                {
                    // Every "|" in the resource text becomes "&", so "a|b" becomes "a&b".
                    buyUrl = urlLink.Replace("|", "&");
                }
            }

            if (!string.IsNullOrEmpty(buyUrl))
            {
                // Only non-JP URLs get the version inserted, and only when they contain the "{0}"
                // placeholder; JP URLs are opened as they are.
                if (!windowObjectManage.IsJpVersion)
                { 
                    if (buyUrl.Contains("{0}"))
                    {
                        buyUrl = String.Format(buyUrl, phonecleanVersion);
                    }
                }
                // Nothing is opened when no source produced a URL.
                ToolsHelpeView.OpenURL_shellMethod(buyUrl);
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
