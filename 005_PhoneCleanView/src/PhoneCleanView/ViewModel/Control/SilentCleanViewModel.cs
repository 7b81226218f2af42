/*
 * Drives the silent (Wi-Fi) cleaning panel for one device. It turns device state, the per-device
 * INI settings and the stored clean-history database into bound texts, images, styles and a
 * history list. ChangeDeviceWifiCleanData and UpdateSilentCleanStatus each pick a display state
 * and set the same group of properties: title and detail with their resource keys, image, style,
 * animation flag and count/size panel. The constructor loads the history list on a background
 * thread, and later edits go through the application dispatcher. Each text is stored with its
 * resource key, so RefreshViewResource can look the strings up again after a language switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using ToolsHelper.Tool;
using System.IO;
using ToolsHelper;
using ToolsHelper.Enum;
using ToolsHelper.RegisterInfo;
using PhoneCleanView.Controls;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// View model for one device's silent-clean panel. The text properties come in pairs: one
    /// notifying display string and one non-notifying key, and the key is what RefreshViewResource
    /// uses to look the text up again.
    /// </summary>
    public class SilentCleanViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only on the background read thread in CreateSilentCleanDataList. Until that thread
        /// has run, DeleteCleanData removes entries from the list but not from the database.
        /// </summary>
        private SilentCleanManage silentManage;
        /// <summary>
        /// Device identity used to build every per-device path. UpdateSilentCleanStatus fills it
        /// from the currently selected device when it is empty.
        /// </summary>
        public string _serialnumber = "";
        public string _deviceName = "";
        public string _deviceClass = "";
        /// <summary>
        /// Full path of the device's history database, set by the constructor to the silent-clean
        /// DB root plus the serial number plus CleanData.db. It stays empty when the parameterless
        /// constructor is used.
        /// </summary>
        private string _cleanPath = "";

        /// <summary>
        /// Free-use byte limit checked by CheckWifiScanIsLimit: 500 × 1024 × 1024 = 524,288,000
        /// bytes.
        /// </summary>
        private const long limitSize = 500 * 1024 * 1024;
        /// <summary>
        /// Toggle button whose image and margin SwitchAnimation updates. It is assigned from
        /// outside, and SwitchAnimation does nothing while it is null.
        /// </summary>
        public PhoneCleanView.Controls.WifiButton _button;

        /// <summary>
        /// 递归锁
        /// </summary>
        private object lockMsg = new object();

        /// <summary>
        /// 静默清理标题key
        /// </summary>
        private string _silentCleanTitleKey = "";

        /// <summary>
        /// 静默清理描述key
        /// </summary>
        private string _silentCleanDetailKey = "";

        /// <summary>
        /// 当前静默清理标题
        /// </summary>
        private string _silentCleanTitle;
        /// <summary>
        /// Displayed title. SilentCleanTitleKey holds the resource key it was resolved from.
        /// </summary>
        public string SilentCleanTitle
        {
            get { return _silentCleanTitle; }
            set
            {
                _silentCleanTitle = value;
                OnPropertyChanged("SilentCleanTitle");
            }
        }

        /// <summary>
        /// Raises no change notification. It only records which resource key produced
        /// SilentCleanTitle, for later re-lookup.
        /// </summary>
        public string SilentCleanTitleKey
        {
            get { return _silentCleanTitleKey; }
            set
            {
                _silentCleanTitleKey = value;
            }
        }

        /// <summary>
        /// 当前静默清理文字描述
        /// </summary>
        private string _silentCleanDetail;
        public string SilentCleanDetail
        {
            get
            {
                return _silentCleanDetail;
            }
            set
            {
                _silentCleanDetail = value;
                OnPropertyChanged("SilentCleanDetail");
            }
        }

        /// <summary>
        /// 当前静默清理文字描述Key
        /// </summary>
        public string SilentCleanDetailKey
        {
            get { return _silentCleanDetailKey; }
            set { _silentCleanDetailKey = value; }
        }

        /// <summary>
        /// 总清理大小和条数布局显示状态
        /// </summary>
        private Visibility _silentCountSizeVisibility;
        public Visibility SilentCountSizeVisibility
        {
            get { return _silentCountSizeVisibility; }
            set
            {
                _silentCountSizeVisibility = value;
                OnPropertyChanged("SilentCountSizeVisibility");
            }
        }

        /// <summary>
        /// 静默清理是否启用
        /// </summary>
        private Boolean _silentCleanIsEnable;
        public bool SilentCleanIsEnable
        {
            get { return _silentCleanIsEnable; }
            set
            {
                _silentCleanIsEnable = value;
                OnPropertyChanged("SilentCleanIsEnable");
            }
        }

        /// <summary>
        ///静默清理总大小
        /// </summary>
        private long _silentCleanSize = 0;
        /// <summary>
        /// Setting the byte total also runs SizeConvert, which rewrites SilentSizeResult and the
        /// unit text before SilentCleanSize itself is announced.
        /// </summary>
        public long SilentCleanSize
        {
            get { return _silentCleanSize; }
            set
            {
                _silentCleanSize = value;
                SizeConvert(_silentCleanSize, 2);
                OnPropertyChanged("SilentCleanSize");
            }
        }

        /// <summary>
        /// Formatted number for the size panel, produced by SizeConvert. It is "0" until a size is
        /// set.
        /// </summary>
        private string _silentSizeResult = "0";
        public string SilentSizeResult
        {
            get { return _silentSizeResult; }
            set
            {
                _silentSizeResult = value;
                OnPropertyChanged("SilentSizeResult");
            }
        }

        /// <summary>
        /// 静默大小单位Key
        /// </summary>
        private string _silentUnitCharKey = "";
        public string SilentUnitCharKey
        {
            get { return _silentUnitCharKey; }
            set { _silentUnitCharKey = value; }
        }

        /// <summary>
        /// 静默大小单位
        /// </summary>
        private string _silentUnitChar = "";
        public string SilentUnitChar
        {
            get { return _silentUnitChar; }
            set
            {
                _silentUnitChar = value;
                OnPropertyChanged("SilentUnitChar");
            }
        }

        /// <summary>
        /// 静默清理总数目
        /// </summary>
        private int _silentCleanCount = 0;
        /// <summary>
        /// Setting the count also runs ItemConvert, which picks the unit text for the count.
        /// </summary>
        public int SilentCleanCount
        {
            get { return _silentCleanCount; }
            set
            {
                _silentCleanCount = value;
                ItemConvert(_silentCleanCount);
                OnPropertyChanged("SilentCleanCount");
            }
        }

        /// <summary>
        /// 静默清理数目Key
        /// </summary>
        private string _silentCleanCountKey = "";
        public string SilentCleanCountKey
        {
            get { return _silentCleanCountKey; }
            set { _silentCleanCountKey = value; }
        }

        private string _silentCleanCountChar = "";
        public string SilentCleanCountChar
        {
            get { return _silentCleanCountChar; }
            set
            {
                _silentCleanCountChar = value;
                OnPropertyChanged("SilentCleanCountChar");
            }
        }

        /// <summary>
        /// 设备是否可connect
        /// </summary>
        private bool _isConnectSilent;
        /// <summary>
        /// Plain flag with no change notification. Nothing in this class reads or writes it.
        /// </summary>
        public bool IsConnectSilent
        {
            get { return _isConnectSilent; }
            set { _isConnectSilent = value; }
        }

        /// <summary>
        /// Style
        /// </summary>
        private string _styleName = "";
        public string StyleName
        {
            get { return _styleName; }
            set
            {
                _styleName = value;
                OnPropertyChanged("StyleName");
            }
        }

        /// <summary>
        /// Bound flag that turns the cleaning animation on. Every display state in this class sets
        /// it: true while cleaning or waiting for a scan, false otherwise.
        /// </summary>
        private bool _isStartAnimation = false;
        /// <summary>
        /// 是否开启动画
        /// </summary>
        public bool IsStartAnimation
        {
            get { return _isStartAnimation; }
            set
            {
                _isStartAnimation = value;
                OnPropertyChanged("IsStartAnimation");
            }
        }

        string _checkedImage;
        public string CheckedImage
        {
            get { return _checkedImage; }
            set
            {
                _checkedImage = value;
                OnPropertyChanged("CheckedImage");
            }
        }

        /// <summary>
        /// 清理图标是否可见状态
        /// </summary>
        private Visibility _cleaningImageVisual = Visibility.Collapsed;
        public Visibility CleaningImageVisual
        {
            get { return _cleaningImageVisual; }
            set
            {
                _cleaningImageVisual = value;
                OnPropertyChanged("CleaningImageVisual");
            }
        }

        /// <summary>
        /// 文字框长度
        /// </summary>
        private double _textMaxLength = 700;
        /// <summary>
        /// Maximum width of the text block. SetTextPanelSize switches it between 700 and 440.
        /// </summary>
        public double TextMaxLength
        {
            get { return _textMaxLength; }
            set
            {
                _textMaxLength = value;
                OnPropertyChanged("TextMaxLength");
            }
        }

        private List<SilentCleanRecord> _slientCleanRecords = new List<SilentCleanRecord>();
        public List<SilentCleanRecord> SlientCleanRecords
        {
            get { return _slientCleanRecords; }
            set { _slientCleanRecords = value; }
        }

        /// <summary>
        /// History rows shown in the list. It is edited through Application.Current.Dispatcher
        /// because rows are added from the background read thread, and a bound ObservableCollection
        /// must be changed on the UI thread.
        /// </summary>
        private ObservableCollection<SilentCleanModel> _silentCleanDataVMList = new ObservableCollection<SilentCleanModel>();
        public ObservableCollection<SilentCleanModel> SilentCleanDataVMList
        {
            get
            {
                return _silentCleanDataVMList;
            }
            set
            {
                this._silentCleanDataVMList = value;
                base.OnPropertyChanged("SilentCleanDataVMList");
            }
        }

        /// <summary>
        /// Leaves the serial number and _cleanPath empty, so no history is loaded.
        /// </summary>
        public SilentCleanViewModel()
        {
            
        }

        /// <summary>
        /// Builds the device's history database path and starts loading it. Loading is
        /// asynchronous: SilentCleanDataVMList is still empty when the constructor returns.
        /// </summary>
        public SilentCleanViewModel(string serialnumber, string deviceName)
        {
            this._deviceName = deviceName;
            this._serialnumber = serialnumber;
            
            string silentCleanRootPath = ToolsHelperView.GetSilentCleanDBPath();
            // Example: a root of R and serial S give R\S\CleanData.db.
            _cleanPath = System.IO.Path.Combine(silentCleanRootPath, _serialnumber);
            _cleanPath = System.IO.Path.Combine(_cleanPath, "CleanData.db");
            LogMessager.WriteInfo(string.Format("Get SilentCleanData path:{0}", _cleanPath));
            CreateSilentCleanDataList();
        }

        /// <summary>
        /// 切换设备刷新展示控件数据
        /// </summary>
        public void ChangeDeviceWifiCleanData(string serialnumber)
        {
            // Resolves the state pushed for a device (SocketDevicesData.SlientDatas) into one of
            // several display states. With no entry, the panel shows the never-cleaned prompt only
            // when the device has no history file. Otherwise the existing display is left
            // untouched.
            lock (lockMsg)
            {
                SocketDevicesData daviceData = SocketDevicesData.CreateInstence();
                if (!daviceData.SlientDatas.ContainsKey(serialnumber))
                {
                    // When there is no live entry, IsNeverCleaned decides: a missing CleanData.db
                    // means never cleaned, so the prompt 4 texts are shown.
                    bool isNeverClean = this.IsNeverCleaned();
                    if (isNeverClean)
                    {
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_4";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_4";
                        SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                        return;
                    }
                    else
                    {
                        // An entry is missing but history exists: keep whatever the panel shows
                        // now.
                        return;
                    }
                }
                SlientDataModel slientModel = daviceData.SlientDatas[serialnumber];
                if (slientModel != null)
                {
                    // Starts with the wide 700 text layout. Only the final else branch narrows it
                    // to 440, because that branch also shows the count/size panel.
                    this.SetTextPanelSize(true);

                    // Still or Start: cleaning is in progress. The detail is the message carried
                    // by the pushed model rather than a resource string, so SilentCleanDetailKey
                    // is not updated here.
                    if (slientModel.CommandName == CommandEnum.Still.ToString()
                        || slientModel.CommandName == CommandEnum.Start.ToString())
                    {
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_1";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        SilentCleanDetail = slientModel.MessageName;
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentClean_1");
                        StyleName = "SilentCleanStyle";
                        IsStartAnimation = true;
                        CleaningImageVisual = Visibility.Visible;
                    }
                    else if (slientModel.CommandName == CommandEnum.Completed.ToString()
                        || slientModel.CommandName == CommandEnum.FinishedByUser.ToString())
                    {
                        // Completed and FinishedByUser both show the finished state.
                        // SetSilentCompleteStatus treats them differently: only Completed records
                        // the result and adds it to the history list.
                        SetSilentCompleteStatus(serialnumber, slientModel);
                    }
                    else if (slientModel.CommandName == CommandEnum.ImproWifiScanIsLimit.ToString())
                    {
                        // Free-size limit reached: same texts and style as the -2 case in
                        // UpdateSilentCleanStatus.
                        LogMessager.WriteInfo("wifi scan size limit.");
                        SetTextPanelSize(true);
                        StyleName = "CantFreeSilentCleanStyle";
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_6";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_6_1";
                        SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        CleaningImageVisual = Visibility.Collapsed;
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentUser");
                        IsStartAnimation = false;
                    }
                    else if (slientModel.CommandName == CommandEnum.Terminate.ToString())
                    {
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_5";
                        SilentCleanTitle = LangResManager.GetResourceValue("IMB_Silent_Cleaning_Prompt_5");
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_5";
                        SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentTerminate");
                        IsStartAnimation = false;
                        StyleName = "SilentCleanStyle";
                        CleaningImageVisual = Visibility.Collapsed;
                    }
                    else if (slientModel.CommandName == CommandEnum.UserPause.ToString())
                    {
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_3";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_3";
                        SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentUser");
                        IsStartAnimation = false;
                        StyleName = "SilentCleanStyle";
                        CleaningImageVisual = Visibility.Collapsed;
                    }
                    else
                    {
                        // Any other command name is treated as running progress with live counts.
                        // This sets size and count from the model, which also formats their unit
                        // texts, and shows them next to the narrower 440 text block.
                        this.SetTextPanelSize(false);
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_1";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCleanSize = slientModel.FileSize;
                        SilentCleanCount = slientModel.FileCount;
                        SilentCountSizeVisibility = Visibility.Visible;
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentClean_1");
                        SilentCleanDetail = slientModel.MessageName;
                        IsStartAnimation = true;
                        StyleName = "SilentCleanStyle";
                        CleaningImageVisual = Visibility.Visible;
                    }
                    
                }
            }
        }

        /// <summary>
        /// 静默清理文本框高度
        /// </summary>
        public void SetTextPanelSize(bool isMaxLength)
        {
            // true selects the wide 700 layout. false selects 440, which is used when the
            // count/size panel sits beside the text.
            if (isMaxLength)
            {
                TextMaxLength = 700;
            }
            else
            {
                TextMaxLength = 440;
            }
        }

        /// <summary>
        /// 刷新静默清理信息
        /// </summary>
        public void RefreshCleanData()
        {
            // Merges the current SilentCleanSize/SilentCleanCount into today's history row. Dates
            // are compared as yyyy-MM-dd strings, so the time of day is ignored. If today already
            // has a row, the totals are added to it in place; otherwise a new WIFI row is put at
            // the top of the list.
            SilentCleanModel silentCleanDataVm = SilentCleanDataVMList.ToList().Find((SilentCleanModel silentModel) =>
            {
                return silentModel.CleanDate.ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd");
            });

            if (silentCleanDataVm != null)
            {
                // Adds to the existing totals. Calling this twice for one clean counts it twice.
                silentCleanDataVm.CleanCount += SilentCleanCount;
                silentCleanDataVm.CleanSize += SilentCleanSize;
            }
            else
            {
                silentCleanDataVm = new SilentCleanModel();
                if (SilentCleanDataVMList != null && SilentCleanDataVMList.Count > 0)
                {
                    silentCleanDataVm.RowId = SilentCleanDataVMList.Max(s => s.RowId);
                }
                else
                {
                    silentCleanDataVm.RowId = 0;
                }
                silentCleanDataVm.CleanSize = SilentCleanSize;
                silentCleanDataVm.CleanCount = SilentCleanCount;
                silentCleanDataVm.CleanDate = DateTime.Now;
                silentCleanDataVm.CleanMode = "WIFI";
                // The delete command captures this row, so pressing it removes exactly this model
                // from both the database and the list.
                silentCleanDataVm.RemoveCleanData = new RelayCommand((param) => DeleteCleanData(silentCleanDataVm));
                //操作UI线程集合
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Index 0 puts the newest row first. Invoke is synchronous, so the row is in
                    // the list when the method returns.
                    SilentCleanDataVMList.Insert(0, silentCleanDataVm);
                }));
            }

        }
        /// <summary>
        /// Updates the toggle button on the UI thread to match SilentCleanIsEnable: the close image
        /// and margin when disabled, the open image and margin when enabled. It does nothing when
        /// _button is null.
        /// </summary>
        public void SwitchAnimation()
        {
            //操作UI线程集合
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                
            if (_button != null)
            {
                if (SilentCleanIsEnable == false)
                {
                    _button.ButtonImage = LangResManager.GetResourceValue("IMG_Device_SilentClose");
                    Thickness closeImageThickness = new Thickness(0, 2, 23, 0);
                    _button.CloseImageThickness = closeImageThickness;
                }
                else if (SilentCleanIsEnable == true)
                {
                    _button.ButtonImage = LangResManager.GetResourceValue("IMG_Device_SilentOpen");
                    Thickness closeImageThickness = new Thickness(22, 2, -1, 0);
                    _button.CloseImageThickness = closeImageThickness;
                }
            }
             }));
        }
        /// <summary>
        /// 创建静默清理数据
        /// </summary>
        private void CreateSilentCleanDataList()
        {
            //清空列表数据
            if (SilentCleanDataVMList != null && SilentCleanDataVMList.Count > 0)
            {
                //操作UI线程集合
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Emptying the list first means a reload does not duplicate rows.
                    SilentCleanDataVMList.Clear();
                }));
            }
            //读取静默清理路径数据
            if (!string.IsNullOrEmpty(this._cleanPath) && File.Exists(_cleanPath))
            {
                // Reads the database off the UI thread. As a background thread, it does not keep
                // the process alive at exit.
                Thread readThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        silentManage = new SilentCleanManage(_cleanPath);
                        // Application.Current is null during shutdown. The read is abandoned then,
                        // because each row is handed to its dispatcher.
                        if (System.Windows.Application.Current == null)
                        {
                            return;
                        }
                        List<SilentCleanData> fileResult = silentManage.ReadiOSSilentDBContent();
                        if (fileResult != null && fileResult.Count > 0)
                        {
                            foreach (SilentCleanData record in fileResult)
                            {
                                SilentCleanModel silentCleanDataVm = new SilentCleanModel();
                                silentCleanDataVm.RowId = record.RowId;
                                // RowIds starts with this record's own id. The list keeps each
                                // database row as its own model.
                                silentCleanDataVm.RowIds.Add(record.RowId);
                                silentCleanDataVm.CleanDate = record.CleanDate;
                                silentCleanDataVm.CleanCount = record.CleanCount;
                                silentCleanDataVm.CleanSize = record.CleanSize;
                                silentCleanDataVm.CleanMode = record.CleanMode;
                                silentCleanDataVm.RemoveCleanData = new RelayCommand((param) => DeleteCleanData(silentCleanDataVm));
                                //操作UI线程集合
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    SilentCleanDataVMList.Add(silentCleanDataVm);
                                }));
                                // Checked again after each row, so a shutdown during a long read
                                // stops the loop.
                                if (System.Windows.Application.Current == null)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Read device silent clean data is null.");
                        }
                    }
                    catch (Exception e)
                    {
                        // Any read or parse failure is logged and ends the load. Rows added before
                        // the failure stay in the list.
                        ToolsHelper.SysLog.LogMessager.WriteInfo(e.ToString());
                    }
                }));
                readThread.Name = "SilentDataReadThread";
                readThread.IsBackground = true;
                readThread.Start();
            }
        }
        /// <summary>
        /// Wifi清理是否从未清理过
        /// </summary>
        /// <returns></returns>
        private bool IsNeverCleaned()
        {
            // Decides whether the device has a history database on the server side. Both a missing
            // device folder and a missing CleanData.db in it count as never cleaned, and an
            // existing file counts as cleaned.
            bool noClean = false;
            // Starts from the roaming folder plus the serial number. Unlike _cleanPath, it is not
            // built from GetSilentCleanDBPath.
            string cleanPath = Path.Combine(ToolsHelperView.GetRoamingCatalogue(), this._serialnumber);
            // The server keeps its CleanData.db under its own data folder: the same path with
            // "SilentCleanServer" in place of "PhoneClean".
            cleanPath = cleanPath.Replace("PhoneClean", "SilentCleanServer");
            //若文件不存在则说明从未清理过
            if (!string.IsNullOrEmpty(cleanPath) && System.IO.Directory.Exists(cleanPath))
            {
                if (File.Exists(Path.Combine(cleanPath, "CleanData.db")))
                {
                    noClean = false;
                }
                else { noClean = true; }
            }
            else
            {
                noClean = true;
            }
            return noClean;
        }
        /// <summary>
        /// 删除静默清理的静默清理记录
        /// </summary>
        /// <param name="restoreDataVm"></param>
        private void DeleteCleanData(SilentCleanModel restoreDataVm)
        {
            // Without silentManage (the load never ran or has not finished) or without a row, only
            // the list entry is removed.
            if (silentManage != null && restoreDataVm != null)
            {
                //删除静默清理记录
                this.silentManage.DeleteSilentDB(restoreDataVm.CleanDate, restoreDataVm.CleanMode);
            }
            //操作UI线程集合
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Remove matches by reference. A null or already-removed model leaves the list
                // unchanged.
                SilentCleanDataVMList.Remove(restoreDataVm);
            }));
        }



        /// <summary>
        /// 将数量进行转化展示
        /// </summary>
        /// <param name="item"></param>
        private void ItemConvert(Int32 item)
        {
            // Counts of 2 or more use key IMB_Item_2. 0, 1 and negative counts use IMB_Item_1. The
            // key is kept so RefreshViewResource can look the text up again.
            if (item > 1)
            {
                SilentCleanCountKey = "IMB_Item_2";
                SilentCleanCountChar = LangResManager.GetResourceValue(SilentCleanCountKey);
            }
            else
            {
                SilentCleanCountKey = "IMB_Item_1";
                SilentCleanCountChar = LangResManager.GetResourceValue(SilentCleanCountKey);
            }

        }

        /// <summary>
        /// 大小转化方法
        /// </summary>
        /// <param name="fileSize">文件大小Bytes</param>
        /// <param name="decimalPoints">保留小数位数</param>
        private void SizeConvert(long fileSize, int decimalPoints)
        {
            // Chooses bytes, KB, MB or GB by magnitude and formats with two decimals. Zero and
            // negative sizes show "0" with the IMB_Unit_1 unit.
            if (fileSize > 0)
            {
                // Rounding keeps one digit more than requested (3 when called with 2), and the
                // {0:F2} format then shows two decimals.
                decimalPoints = decimalPoints + 1;
                double msize = fileSize / 1024.0 / 1024.0;
                double ksize = fileSize / 1024.0;
                // Below 1024 bytes the raw integer is shown without decimals, e.g. 512 gives
                // "512".
                if (fileSize < 1024)
                {
                    SilentSizeResult = fileSize.ToString();
                    SilentUnitCharKey = "IMB_Unit_1";
                    SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
                }
                else if (msize > 1024)
                {
                    double gbSize = fileSize / (1024.0 * 1024.0 * 1024.0);
                    SilentSizeResult = string.Format("{0:F2}", Math.Round(gbSize, decimalPoints));
                    SilentUnitCharKey = "IMB_Unit_4";
                    SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
                }
                else if (ksize > 1024)
                {
                    SilentSizeResult = string.Format("{0:F2}", Math.Round(msize, decimalPoints));
                    SilentUnitCharKey = "IMB_Unit_3";
                    SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
                }
                else
                {
                    // Remaining sizes from 1024 bytes to 1 MB show KB. Exactly 1024 bytes gives
                    // "1.00".
                    SilentSizeResult = string.Format("{0:F2}", Math.Round(ksize, decimalPoints));
                    SilentUnitCharKey = "IMB_Unit_2";
                    SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
                }
            }
            else
            {
                SilentSizeResult = "0";
                SilentUnitCharKey = "IMB_Unit_1";
                SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
            }
        }
        /// <summary>
        /// 检查WifiScan是否已超过0.5g
        /// </summary>
        /// <param name="serialnumber"></param>
        /// <returns></returns>
        public int CheckWifiScanIsLimit(string serialnumber)
        {
            ///检查是否过期
            bool isLimit = false;
            string serialNumberTemp = "";
            // A null or empty argument falls back to this instance's serial number.
            if (string.IsNullOrEmpty(serialnumber))
            {
                serialNumberTemp = this._serialnumber;
            }
            else
            {
                serialNumberTemp = serialnumber;
            }
            string flag = GetIniConfigValue(serialNumberTemp, "SilentComplete");
            // A missing INI file gives null and a missing key gives an empty string. Both are
            // logged and treated as not limited.
            if (!string.IsNullOrEmpty(flag))
            {
                if (flag == "1")
                {
                    isLimit = true;
                }
                else
                {
                    isLimit = false;
                }
            }
            else
            {
                LogMessager.WriteInfo("Ini val malicious modification.");
                isLimit = false;
            }
            if (isLimit)
            {
                return -1;
            }
            //检查是否超过大小限制
            if (!SoftwareInfo.getInstence().IsRegister)
            {
                // Example: a total of 524,288,000 bytes or more gives -2 for an unregistered copy.
                // A registered copy skips the size check entirely.
                long cleanSize = ToolsHelperView.GetCleanSize(serialNumberTemp);
                if (cleanSize >= limitSize)
                {
                    isLimit = true;
                }
                else
                {
                    isLimit = false;
                }
            }
            else
            {
                isLimit = false;
            }
            if (isLimit)
            {
                return -2;
            }
            return 0;
        }
        /// <summary>
        /// 检查当前连接设备是否已经为USB连接方式
        /// </summary>
        /// <param name="serialnumber"></param>
        /// <returns></returns>
        public bool CheckCurrDeviceConnectIsUsb(string serialnumber)
        {
            // A null or empty argument falls back to this instance's serial number.
            if (string.IsNullOrEmpty(serialnumber))
            {
                serialnumber = this._serialnumber;
            }
            MainWindowViewModel mainWin = ProgramCaches.CreateInstence().MainWindowVM;
            DeviceDataViewModel deviceVM = mainWin.MenuTabControlVM.CurrDeviceData;
            // The currently selected device answers directly when its identity matches. Otherwise
            // the connected-device list is searched.
            if (deviceVM != null && deviceVM.DeviceIdentity == serialnumber)
            {
                if (deviceVM.ConnectType == ConnectEnum.UsbConnect)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            //查找已连接设备列表
            if (string.IsNullOrEmpty(serialnumber))
            {
                return false;
            }
            deviceVM = mainWin.MenuTabControlVM.FindDeviceDataVM(serialnumber);
            if (deviceVM != null && deviceVM.ConnectType == ConnectEnum.UsbConnect)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新静默状态
        /// </summary>
        /// <param name="serialnumber"></param>
        public void UpdateSilentCleanStatus(string serialnumber)
        {
            MainWindowViewModel mainWin = ProgramCaches.CreateInstence().MainWindowVM;
            if (string.IsNullOrEmpty(this._serialnumber))
            {
                if (mainWin.MenuTabControlVM.CurrDeviceData != null)
                {
                    // Adopts the selected device permanently. Later calls and INI lookups in this
                    // instance use this serial number.
                    this._serialnumber = mainWin.MenuTabControlVM.CurrDeviceData.DeviceIdentity;
                }
                else
                {
                    LogMessager.WriteInfo("curr not select device data.");
                    return;
                }
            }
            //获取手机静默清理状态
            bool wifiStatus = ToolsHelperView.WifiEnable(this._serialnumber);
            // Setting this raises the change notification, but the toggle button image changes
            // only through SwitchAnimation.
            this.SilentCleanIsEnable = wifiStatus;
            if (this.SilentCleanIsEnable == false)
            {
                SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_3";
                SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                SilentCountSizeVisibility = Visibility.Collapsed;
                SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_3";
                SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentUser");
                IsStartAnimation = false;
                StyleName = "SilentCleanStyle";
                CleaningImageVisual = Visibility.Collapsed;
            }
            else
            {
                if (mainWin != null && mainWin.MenuTabControlVM != null)
                {
                    
                    DeviceDataViewModel deviceVM = mainWin.MenuTabControlVM.FindDeviceDataViewModel(this._serialnumber);
                    if (deviceVM == null)
                    {
                        return;
                    }
                    //判断当前设备连接方式
                    if (deviceVM.ConnectType == ConnectEnum.UsbConnect)
                    {
                        SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_7";
                        SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                        SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_8";
                        SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                        SilentCountSizeVisibility = Visibility.Collapsed;
                        CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentDisaviailable");
                        IsStartAnimation = false;
                        StyleName = "AlreadyUsbStyle";
                        CleaningImageVisual = Visibility.Collapsed;
                    }
                    else if (deviceVM.ConnectType == ConnectEnum.WifiCacheConnect
                        || deviceVM.ConnectType == ConnectEnum.WifiConnect)
                    {
                        // Checks the INI completion flag and the free-size limit before choosing a
                        // Wi-Fi display state.
                        int checkFlag = this.CheckWifiScanIsLimit(this._serialnumber);
                        if (checkFlag == -2)            //超过大小限制
                        {
                            // A disconnected device shows the disconnect state even when the limit
                            // is reached.
                            if (!deviceVM.IsDisconnect)
                            {
                                StyleName = "CantFreeSilentCleanStyle";
                                SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_6";
                                SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
                                SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_6_1";
                                SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
                                SilentCountSizeVisibility = Visibility.Collapsed;
                                CleaningImageVisual = Visibility.Collapsed;
                                CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentUser");
                                IsStartAnimation = false;
                            }
                            else
                            {
                                this.SetDisconnectStatus();
                            }
                        }
                        else if (checkFlag == -1)       //已经过期
                        {
                            if (!deviceVM.IsDisconnect)
                            {
                                // Passing null takes SetSilentCompleteStatus's INI path: the last
                                // released count and size are read from the config, and no history
                                // row is added.
                                SetSilentCompleteStatus(_serialnumber, null);
                            }
                            else
                            {
                                this.SetDisconnectStatus();
                            }
                        }
                        else
                        {
                            if (deviceVM.IsDisconnect)
                            {
                                SetDisconnectStatus();
                            }
                            else
                            {
                                // Connected, within limits and not finished: show the
                                // waiting-for-scan animation.
                                SetScanDeviceWaitStatus();
                            }
                        }                        
                    }
                }
            }
        }
        /// <summary>
        /// set disconnect panel status
        /// </summary>
        private void SetDisconnectStatus()
        {
            ///设备已经连接但是断开服务
            SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_7";
            // Display state for a device that is known but whose service connection is down.
            SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
            SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_7";
            SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
            SilentCountSizeVisibility = Visibility.Collapsed;
            CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentUserDisavailable");
            IsStartAnimation = false;
            StyleName = "NotConnectDeviceStyle";
            CleaningImageVisual = Visibility.Collapsed;
        }
        /// <summary>
        /// Shows the finished state with counts. With a Completed model, it writes the result
        /// through WriteRecordCleanInfoToPlist and merges it into today's history row. With
        /// FinishedByUser, or with no model, it reads the last ReleaseItem and ReleaseSize from the
        /// INI and shows those.
        /// </summary>
        private void SetSilentCompleteStatus(string serialnumber, SlientDataModel slientDataModel)
        {
            string commandName = "";
            ///读取最新一次记录
            SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_2";
            SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
            if (slientDataModel != null)
            {
                // Values from the model are shown first. On the INI path they are then replaced by
                // the INI values.
                SilentCleanSize = slientDataModel.FileSize;
                SilentCleanCount = slientDataModel.FileCount;
                commandName = slientDataModel.CommandName;
            }
            else
            {
                    SilentCleanSize = 0;
                    SilentCleanCount = 0;
                    commandName = "";
            }
            SilentCountSizeVisibility = Visibility.Visible;
            SilentCleanDetailKey = "IMB_Silent_Cleaning_Explain_2";
            SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
            CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentComplete");
            IsStartAnimation = false;
            StyleName = "SilentCleanStyle";
            CleaningImageVisual = Visibility.Collapsed;
            if (commandName == CommandEnum.Completed.ToString())
            {
                //写入每次的记录
                ToolsHelperView.WriteRecordCleanInfoToPlist(serialnumber, slientDataModel.FileCount, slientDataModel.FileSize);
                //刷新列表
                this.RefreshCleanData();
            }
            else
            {
                ///读取最后一次清理记录大小
                try
                {
                    string cleanCountConfig = GetIniConfigValue(serialnumber, "ReleaseItem");
                    if (!string.IsNullOrEmpty(cleanCountConfig))
                    {
                        // A non-numeric or out-of-range ReleaseItem throws and falls back to 0
                        // through the catch.
                        SilentCleanCount = Convert.ToInt32(cleanCountConfig);
                    }
                    else
                    {
                        SilentCleanCount = 0;
                    }
                }
                catch { SilentCleanCount = 0; }

                try
                {
                    string fileSizeString = GetIniConfigValue(serialnumber, "ReleaseSize");
                    if (!string.IsNullOrEmpty(fileSizeString))
                    {
                        // A non-numeric ReleaseSize also falls back to 0. Setting SilentCleanSize
                        // reformats the size text either way.
                        SilentCleanSize = long.Parse(fileSizeString);
                    }
                    else
                    {
                        SilentCleanSize = 0;
                    }
                }
                catch { SilentCleanSize = 0; }
            }
        }
        /// <summary>
        /// set scan device wait status
        /// </summary>
        private void SetScanDeviceWaitStatus()
        {
            // Waiting state after connecting over Wi-Fi: animated, count/size hidden, detail from
            // IMB_ToolBox_Text_15.
            this.SetTextPanelSize(true);
            SilentCleanTitleKey = "IMB_Silent_Cleaning_Prompt_1";
            SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
            SilentCountSizeVisibility = Visibility.Collapsed;
            SilentCleanDetailKey = "IMB_ToolBox_Text_15";
            SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
            CheckedImage = LangResManager.GetResourceValue("IMG_Device_SilentClean_1");
            StyleName = "SilentCleanStyle";
            IsStartAnimation = true;
            CleaningImageVisual = Visibility.Visible;
        }

        /// <summary>
        /// 获取静默清理大小配置文件
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        private string GetCleanSizeConfigPath(string serialNumber)
        {
            // Builds the path of the per-device CleanSizeConfig.ini in the server's data folder.
            // It returns an empty string when that folder does not exist. Otherwise it creates the
            // device subfolder if needed, so even a read has this side effect.
            string configPath = "";
            string configFolderPath = CommonTools.GetAPPDATAPath();
            // Replaces every occurrence of the app folder name in the AppData path.
            configFolderPath = configFolderPath.Replace("PhoneClean", "SilentCleanServer");
            if (!string.IsNullOrEmpty(configFolderPath))
            {
                if (System.IO.Directory.Exists(configFolderPath))
                {
                    string currPCFolder = System.IO.Path.Combine(configFolderPath, serialNumber);
                    if (!System.IO.Directory.Exists(currPCFolder))
                    {
                        System.IO.Directory.CreateDirectory(currPCFolder);
                    }
                    configPath = System.IO.Path.Combine(currPCFolder, "CleanSizeConfig.ini");
                }
            }
            return configPath;
        }
        /// <summary>
        /// 获取清理大小配置文件中的值
        /// </summary>
        /// <param name="iniName"></param>
        /// <returns></returns>
        private string GetIniConfigValue(string seriaNum, string iniName)
        {
            // Reads one key from the SilentCleanServer section of the device's
            // CleanSizeConfig.ini. It returns null when the file is missing or the call throws.
            // With a null default, a missing key comes back as an empty string.
            string value = null;
            string appName = "SilentCleanServer";
            string configPath = GetCleanSizeConfigPath(seriaNum);
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                try
                {
                    // Values longer than the 2000-character buffer are cut off by
                    // GetPrivateProfileString.
                    StringBuilder returnString = new StringBuilder(2000);
                    Win32API.GetPrivateProfileString(appName, iniName, null, returnString, 2000, configPath);//获取配置文件里面的值
                    value = returnString.ToString();
                }
                catch
                {
                    value = null;
                }
            }
            return value;
        }
        /// <summary>
        /// 获得Cdate
        /// </summary>
        /// <param name="iniName"></param>
        /// <returns></returns>
        private DateTime? GetCDate(string seriaNum, string iniName)
        {
            // Reads an INI key holding a whole number of seconds and turns it into a DateTime by
            // adding those seconds to a fixed base date. It returns null when the file or key is
            // missing or the value is not a valid unsigned integer.
            DateTime? d = null;
            string appName = "SilentCleanServer";
            string configPath = GetCleanSizeConfigPath(seriaNum);
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                try
                {
                    StringBuilder returnString = new StringBuilder(2000);
                    Win32API.GetPrivateProfileString(appName, iniName, null, returnString, 2000, configPath);//获取配置文件里面的值
                    if (returnString.Length > 0)
                    {
                        uint cDate = Convert.ToUInt32(returnString.ToString());
                        DateTime dt = new DateTime(1904, 1, 1);
                        d = dt.AddSeconds(cDate);
                    }
                }
                catch
                {
                    d = null;
                    LogMessager.WriteInfo("record silent time error.");
                }
            }
            return d;
        }

        public void RefreshViewResource()
        {
            if (!string.IsNullOrEmpty(SilentCleanTitleKey))
            {
                SilentCleanTitle = LangResManager.GetResourceValue(SilentCleanTitleKey);
            }
            if (!string.IsNullOrEmpty(SilentCleanDetailKey))
            {
                SilentCleanDetail = LangResManager.GetResourceValue(SilentCleanDetailKey);
            }
            if (!string.IsNullOrEmpty(SilentUnitCharKey))
            {
                SilentUnitChar = LangResManager.GetResourceValue(SilentUnitCharKey);
            }
            if (!string.IsNullOrEmpty(SilentCleanCountKey))
            {
                SilentCleanCountChar = LangResManager.GetResourceValue(SilentCleanCountKey);
            }
            // A copy is taken first, because the loop re-adds into the collection that was just
            // cleared.
            List<SilentCleanModel> vmList = this.SilentCleanDataVMList.ToList();
            this.SilentCleanDataVMList.Clear();
            foreach (SilentCleanModel vm in vmList)
            {
                vm.RemoveBtnText = LangResManager.GetResourceValue("IMB_Silent_Clean_Remove");
                this.SilentCleanDataVMList.Add(vm);
            }
        }
    }
}
