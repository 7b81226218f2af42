/*
 * Lists device backups found in a backup root folder on disk and drives the delete, photo-export
 * and restore actions for each one. LoadDeviceRestoreList starts a worker thread that waits for
 * the bound control. With a phone connected, it splits backups into a current-device list and an
 * other-device list; with no phone, it puts every backup into the second list. Each folder that
 * passes JudgeIsBackupList becomes a BackupDataModel row in CreateRestoreBackupList, with commands
 * bound to that row. A restore first looks for a companion copy of the backup under the roaming
 * DeviceBackup folder, copies the chosen snapshot over the backup, and then ExcuteRestore swaps
 * the page to a progress control. The view model shares a few fields across these steps: the
 * backup root, the current device name, and the row and folder chosen for a photo export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GoogleTracing;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control;
using PhoneCleanView.View.Windows;
using System.Windows.Forms;
using PhoneCleanView.ViewModel.Windows;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using System.Threading.Tasks;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;


namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// 备份列表页视图模型类
    /// </summary>
    public class RestoreDataViewModel : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// IPhone对象
        /// </summary>
        public IPhone _iPhone;
        /// <summary>
        /// 备份列表页面实例
        /// </summary>
        public RestoreDataControl RestoreDataInstence;

        //iTunes备份路径
        private string BackupPath = "";
        /// <summary>
        /// Device name captured while the current-device list is built; CreateRestoreBackupList
        /// uses it as the name of every current-device row, and RefreshViewResource formats the
        /// first list title from it again.
        /// </summary>
        private string _currDeviceName = "";
        /// <summary>
        /// 当前记录ID
        /// </summary>
        public int CurrRestoreRel;
        
        /// <summary>
        /// 当前设备备份列表对象
        /// </summary>
        public ObservableCollection<BackupDataModel> CurrDeviceBackupList
        {
            get { return _currDeviceBackupList; }
            set
            {
                // Replacing the whole collection raises a change notification so bindings move to
                // the new instance, but the methods here never assign it; they clear, add and
                // remove items in the existing one.
                _currDeviceBackupList = value;
                OnPropertyChanged("CurrDeviceBackupList");
            }
        }

        /// <summary>
        /// Created up front so the Clear, Add and Remove calls in this class never meet a null
        /// list; CreateRestoreBackupList adds rows through the dispatcher.
        /// </summary>
        private ObservableCollection<BackupDataModel> _currDeviceBackupList=new ObservableCollection<BackupDataModel>();

        /// <summary>
        /// 其他设备备份列表对象
        /// </summary>
        public ObservableCollection<BackupDataModel> OtherDeviceBackupList
        {
            get { return _otherDeviceBackupList; }
            set
            {
                _otherDeviceBackupList = value;
                OnPropertyChanged("OtherDeviceBackupList");
            }
        }

        /// <summary>
        /// Filled in both loading modes: with other-device backups when a phone is connected, and
        /// with every backup when none is connected.
        /// </summary>
        private ObservableCollection<BackupDataModel> _otherDeviceBackupList=new ObservableCollection<BackupDataModel>();

        private string _deviceSn="";
        /// <summary>
        /// 设备SN号
        /// </summary>
        public string DeviceSn
        {
            get { return _deviceSn; }
            set
            {
                // The setter raises no PropertyChanged, so a binding to DeviceSn does not see
                // later assignments from the constructor or ResetDeviceObject.
                _deviceSn = value;
            }
        }

        /// <summary>
        /// Default height of 196 for the second list; no method in this class assigns
        /// AllBackupHeight, so it stays there unless the view sets it.
        /// </summary>
        private int _allBackupHeight = 196;

        /// <summary>
        /// 第2个列表高度
        /// </summary>
        public int AllBackupHeight
        {
            get { return _allBackupHeight; }
            set { _allBackupHeight = value;
            OnPropertyChanged("AllBackupHeight");
            }
        }

        /// <summary>
        /// Default height of 196 for the first list; like AllBackupHeight, nothing in this class
        /// changes it.
        /// </summary>
        private int _deviceBackupHeight=196;

        /// <summary>
        /// 第1个列表高度
        /// </summary>
        public int DeviceBackupHeight
        {
            get { return _deviceBackupHeight; }
            set { _deviceBackupHeight = value;
            OnPropertyChanged("DeviceBackupHeight");
            }
        }

        /// <summary>
        /// Not initialized, so it holds the enum's default value, Visibility.Visible, and the
        /// second list's wait indicator counts as shown before any load starts.
        /// </summary>
        private Visibility _waitAllVisible;

        /// <summary>
        /// 第2个列表等待进度条显示状态
        /// </summary>
        public Visibility WaitAllVisible
        {
            get { return _waitAllVisible; }
            set { _waitAllVisible = value;
            OnPropertyChanged("WaitAllVisible");
            }
        }

        /// <summary>
        /// Collapsed until CreateRestoreDataList turns it on for a scan; it is collapsed again once
        /// the current-device folders have been processed.
        /// </summary>
        private Visibility _waitCurrVisible = Visibility.Collapsed;
        /// <summary>
        /// 第1个列表和设备备份列表名称的显示状态
        /// </summary>
        public Visibility WaitCurrVisible
        {
            get { return _waitCurrVisible; }
            set { _waitCurrVisible = value;
            OnPropertyChanged("WaitCurrVisible");
            }
        }

        private Visibility _noBackupVisual=Visibility.Collapsed;

        /// <summary>
        /// 第1个无备份显示状态
        /// </summary>
        public Visibility NoBackupVisual
        {
            get { return _noBackupVisual; }
            set { _noBackupVisual = value;
            // ListBgVisual is driven as the inverse: Visible here collapses the list background,
            // and any other value, Collapsed or Hidden, shows it. CreateRestoreDataList also sets
            // ListBgVisual directly before the scan.
            if (_noBackupVisual == Visibility.Visible)
            {
                ListBgVisual = Visibility.Collapsed;
            }else
            {
                ListBgVisual=Visibility.Visible;
            }
            OnPropertyChanged("NoBackupVisual");
            }
        }

        /// <summary>
        /// 第1个列表背景显示状态
        /// </summary>
        public Visibility ListBgVisual
        {
            get { return _listBgVisual; }
            set { _listBgVisual = value;
            OnPropertyChanged("ListBgVisual");
            }
        }

        private Visibility _listBgVisual = Visibility.Collapsed;
        private Visibility _noOtherBackupVisual=Visibility.Collapsed;

        /// <summary>
        /// 第2个无备份显示状态
        /// </summary>
        public Visibility NoOtherBackupVisual
        {
            get { return _noOtherBackupVisual; }
            set { _noOtherBackupVisual = value;
            // Same inverse rule for the second list: showing the empty message collapses its
            // background, and hiding it shows the background again.
            if (_noOtherBackupVisual == Visibility.Visible)
            {
                ListOtherBgVisual = Visibility.Collapsed;
            }
            else
            {
                ListOtherBgVisual = Visibility.Visible;
            }
            OnPropertyChanged("NoOtherBackupVisual");
            }
        }
        /// <summary>
        /// 第2个列表背景显示
        /// </summary>
        public Visibility ListOtherBgVisual 
        {
            get { return _listOtherBgVisual; }
            set { _listOtherBgVisual = value;
            OnPropertyChanged("ListOtherBgVisual");
            }
        }
        

        /// <summary>
        /// Uninitialized, so it starts as Visibility.Visible until NoOtherBackupVisual first drives
        /// it.
        /// </summary>
        private Visibility _listOtherBgVisual;
        private Visibility _currDeviceBackupVisible=Visibility.Collapsed;
        /// <summary>
        /// 第1个列表显示状态
        /// </summary>
        public Visibility CurrDeviceBackupVisible
        {
            get { return _currDeviceBackupVisible; }
            set { _currDeviceBackupVisible = value;
            OnPropertyChanged("CurrDeviceBackupVisible");
            }
        }

        /// <summary>
        /// Holds the formatted first-list title; RefreshViewResource rebuilds it from
        /// _currDeviceName when the language resources change.
        /// </summary>
        private string _currDeviceBackupName=string.Empty;

        /// <summary>
        /// 第1个列表名称
        /// </summary>
        public string CurrDeviceBackupName 
        {
            get { return _currDeviceBackupName; }
            set { _currDeviceBackupName = value;
            OnPropertyChanged("CurrDeviceBackupName");
            }
        }


        /// <summary>
        /// Stores the resource key, not the resolved text, so RefreshViewResource can resolve the
        /// second list title again; the setter raises no change notification of its own.
        /// </summary>
        private string _otherDeviceNameKey=string.Empty;

        /// <summary>
        /// 第2个列表名称资源Key
        /// </summary>
        public string OtherDeviceNameKey
        {
            get { return _otherDeviceNameKey; }
            set
            {
                // CreateRestoreDataList sets this key to the connected-device title, and
                // CreateAllBackupList sets it to the all-backups title.
                _otherDeviceNameKey = value;
            }
        }

        private string _otherDeviceBackupName = string.Empty;
        /// <summary>
        /// 第2个列表名称
        /// </summary>
        public string OtherDeviceBackupName
        {
            get { return _otherDeviceBackupName; }
            set { _otherDeviceBackupName = value;
            OnPropertyChanged("OtherDeviceBackupName");
            }
        }


        /// <summary>
        /// Visible while the backup lists are shown; ExcuteRestore collapses it when the progress
        /// control takes over, and the error handler shows it again.
        /// </summary>
        private Visibility _restoreDataVisual=Visibility.Visible;

        /// <summary>
        /// DataGrid显示状态
        /// </summary>
        public Visibility RestoreDataVisual
        {
            get { return _restoreDataVisual; }
            set { _restoreDataVisual = value;
            OnPropertyChanged("RestoreDataVisual");
            }
        }

        private Visibility _restoreProressVisual=Visibility.Collapsed;

        /// <summary>
        /// Restore进度条显示状态
        /// </summary>
        public Visibility RestoreProressVisual
        {
            get { return _restoreProressVisual; }
            set { _restoreProressVisual = value;
            OnPropertyChanged("RestoreProressVisual");
            }
        }


        /// <summary>
        /// Holds the restore progress control during a restore;
        /// restoreBakcupVM_ProgressErrorMessageEvent sets it back to null to drop that control.
        /// </summary>
        private UserControl _controlViewModel;

        /// <summary>
        /// 需要显示的控件
        /// </summary>
        public UserControl ControlViewModel
        {
            get { return _controlViewModel; }
            set { _controlViewModel = value;
            OnPropertyChanged("ControlViewModel");
            }
        }

        /// <summary>
        /// exportPhotoModel and _exportPath carry the chosen row and target folder from
        /// GetDeviceBackupPhotos to loadingExportPhotoEvent. That method runs later from a window
        /// event and reads these fields rather than parameters.
        /// </summary>
        private BackupDataModel exportPhotoModel;
        private string _exportPath="";
        #endregion

        #region 属性

        /// <summary>
        /// 备份列表页的视图模型类构造函数
        /// </summary>
        /// <param name="deviceData">设备数据</param>
        public RestoreDataViewModel(DeviceDataViewModel deviceData)
        {
            // The null-conditional read means a null deviceData or phone leaves _iPhone unset, and
            // LoadDeviceRestoreList then takes the no-device path that lists every backup in the
            // second list.
            var tempPhone = deviceData?._iphone;
            var phoneCleanView = ProgramCaches.CreateInstence();
            // Flags on the shared program cache that the restore page is active; the flag is set
            // even when no phone is passed in.
            phoneCleanView.IsRestoreView = true;
            if (tempPhone != null)
            {
                this._iPhone = tempPhone;
                DeviceSn = _iPhone.DeviceBaseInfo.SerialNumber;
            }
        }

        /// <summary>
        /// 重设设备对象
        /// </summary>
        /// <param name="deviceData">审查的设备对象</param>
        public void ResetDeviceObject(DeviceDataViewModel deviceData)
        {
            // When deviceData or its phone is null, nothing changes: the earlier phone, serial and
            // lists all stay as they were.
            var tempPhone = deviceData?._iphone;
            if (tempPhone != null)
            {
                this._iPhone = tempPhone;
                DeviceSn = _iPhone.DeviceBaseInfo.SerialNumber;

                // Reloads only when the configured backup path differs from the root used in the
                // last scan. For example, if the configured path is empty and the last scan fell
                // back to the iTunes path, the strings differ and the lists are rebuilt.
                string tempBackupPath = ToolsHelperView.GetBackupPath();
                if (BackupPath != tempBackupPath)
                {
                    LoadDeviceRestoreList();
                }
            }
        }

        /// <summary>
        /// 加载设备备份列表
        /// </summary>
        public void LoadDeviceRestoreList()
        {
            // Scanning runs on a named worker thread, so folder listing, plist reads and size sums
            // do not block the UI; UI updates inside are pushed through the dispatcher.
            Thread tempThread = new Thread(()=>
            {
                //需要等待到恢复页面创建成功，在创建其他事件，避免因为加载比较块的情况，无刷管数据
                while (true)
                {
                    // Polls every 100 ms until the view has assigned RestoreDataInstence, so the
                    // spinner and animation calls below have a control to act on; the loop has no
                    // timeout.
                    if (RestoreDataInstence != null)
                    {
                        break;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                // The presence of a phone picks the mode: no phone lists every backup as other
                // devices, while a phone splits backups into current-device and other-device
                // lists.
                if (_iPhone==null)
                {
                    SetMainWindowBottomPanel(false);
                    CreateAllBackupList();
                }
                else
                {
                    SetMainWindowBottomPanel(true);
                    CreateRestoreDataList();
                }
                
                
            });
            tempThread.Name = "GetRestoreListThread";
            tempThread.Start();
        }

        private void SetMainWindowBottomPanel(bool isConnect)
        {
            if (Application.Current != null)
            {
                // Dispatcher.Invoke runs the update on the UI thread and blocks the worker until
                // it finishes; when Application.Current is null, as during shutdown, the panel is
                // left alone.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var tempVM = ProgramCaches.CreateInstence().MainWindowVM;
                    if (tempVM != null)
                    {
                        if (isConnect)
                        {
                            // With isConnect true but no phone object, the bottom panel is not
                            // touched at all.
                            if (_iPhone != null)
                            {
                                var deviceName = _iPhone.DeviceBaseInfo.DeviceName;
                                var productTypeName = _iPhone.DeviceBaseInfo.DeviceClass;
                                // The connected case passes the device name and device class with
                                // the flag pair false, true; the disconnected branch passes empty
                                // strings with true, false.
                                tempVM.ShowBottomPanel(deviceName, productTypeName,false,true);
                            }
                        }
                        else
                        {
                            tempVM.ShowBottomPanel("", "", true,false);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 创建备份数据列表
        /// </summary>
        private void CreateRestoreDataList()
        {
            // Returns at once without a phone; LoadDeviceRestoreList only calls this when _iPhone
            // is set, but the check also covers the phone being cleared meanwhile.
            if (_iPhone==null)
            {
                return;
            }
            // UI reset runs synchronously before the scan, so the spinners start and old rows are
            // cleared before any new row is added from this thread.
            Application.Current.Dispatcher.Invoke(new Action(()=>
            {
                WaitAllVisible = Visibility.Visible;
                WaitCurrVisible = Visibility.Visible;

                if (RestoreDataInstence != null)
                {
                    //左侧等待
                    RestoreDataInstence.StartRenderTransform();
                    RestoreDataInstence.isTransform = true;
                    RestoreDataInstence.LoadingImge.Visibility=Visibility.Visible;
                    //右侧等待
                    RestoreDataInstence.StartRenderTransform1();
                    RestoreDataInstence.isTransform1 = true;
                    RestoreDataInstence.LoadingImge1.Visibility=Visibility.Visible;
                }

                // The key is stored before it is resolved, so a later language switch in
                // RefreshViewResource can resolve it again.
                OtherDeviceNameKey = "IMB_Restore_Title_2";
                OtherDeviceBackupName = LangResManager.GetResourceValue(OtherDeviceNameKey);

                if (CurrDeviceBackupList != null && CurrDeviceBackupList.Count>0)
                {
                    CurrDeviceBackupList.Clear();
                }
                if (OtherDeviceBackupList !=null && OtherDeviceBackupList.Count>0)
                {
                    OtherDeviceBackupList.Clear();
                }
            }));

            // Unlike the block above, these two properties are set from the worker thread, outside
            // the dispatcher call.
            CurrDeviceBackupVisible = Visibility.Visible;
            ListBgVisual = Visibility.Visible;

            string tempDeviceName = _iPhone.DeviceBaseInfo.DeviceName;
            _currDeviceName = tempDeviceName;
            // The localized format string receives the live device name, so the first list title
            // names the connected phone.
            CurrDeviceBackupName = string.Format(LangResManager.GetResourceValue("IMB_Restore_Title_1"), tempDeviceName);
           
            // When the device id is empty, the literal fallback text becomes the match string, and
            // only folders whose path contains that text would land in the current-device list.
            string tempDeviceSerial = !string.IsNullOrEmpty(_iPhone.DeviceId)
                ? _iPhone.DeviceId
                : "unkonw device";

            // Stored in the BackupPath field so ResetDeviceObject can later tell whether the
            // configured root has changed since this scan.
            BackupPath = ToolsHelperView.GetBackupPath();

            //如果程序提供的备份路径为空，则使用iTunes属性的路径
            if (string.IsNullOrEmpty(BackupPath))
            {
                // An empty application setting falls back to the iTunes backup location; if that
                // is also empty or missing, the else branch below shows both empty states.
                BackupPath = ToolsHelperView.GetiTunesBackupPath();
            }
            LogMessager.WriteInfo("Get Backup Path:" + BackupPath);

            //判断是否存在备份路径，如果不存在，不进行查询
            if (!string.IsNullOrEmpty(BackupPath) && Directory.Exists(BackupPath))
            {
                // Only direct child folders of the root are examined; each one is one candidate
                // backup.
                var tempFolderList = Directory.GetDirectories(BackupPath);

                //将同类的设备放置在队列前面
                List<string> tempSameDeviceList = new List<string>();
                List<string> tempDiffDeviceList = new List<string>();
                foreach (var itemPath in tempFolderList)
                {
                    // Classification is a plain substring test on the full folder path. For
                    // example, with device id "abc", the folder "...\abc" and the folder
                    // "...\abc-old" both go to the current-device list, and every other valid
                    // backup goes to the other list.
                    if (JudgeIsBackupList(itemPath.ToString()))
                    {
                        if (itemPath.Contains(tempDeviceSerial))
                        {
                            tempSameDeviceList.Add(itemPath);
                        }
                        else
                        {
                            tempDiffDeviceList.Add(itemPath);
                        }
                    }
                }

                //创建行数据
                int rowIndex = 0;
                //如果当前设备有备份的情况
                if (tempSameDeviceList != null && tempSameDeviceList.Count > 0)
                {
                    // Setting this to Collapsed also turns ListBgVisual on, through the
                    // NoBackupVisual setter.
                    NoBackupVisual = Visibility.Collapsed;
                    foreach (var itemPath in tempSameDeviceList)
                    {
                        if (JudgeIsBackupList(itemPath))
                        {
                            // rowIndex keeps counting across both lists, so row ids are unique
                            // over the page. For example, two current-device backups get ids 0 and
                            // 1, and the first other-device backup gets 2. The index advances even
                            // when CreateRestoreBackupList drops a zero-size row, so ids can have
                            // gaps.
                            CreateRestoreBackupList(itemPath, rowIndex,DeviceCategory.CurrDevice);
                            rowIndex += 1;
                        }
                    }
                }
                else
                {
                    // Shows the first list's empty message and, through the setter, hides its
                    // background; the other-device pass below still runs.
                    NoBackupVisual = Visibility.Visible;
                    LogMessager.WriteInfo("CurrDevice Backup Folder Is Null.");
                }
                
                //第1列获取完成
                WaitCurrVisible = Visibility.Collapsed;

                //其他设备备份
                if (tempDiffDeviceList != null && tempDiffDeviceList.Count > 0)
                {
                    // Collapsing the empty message shows the second list's background through the
                    // NoOtherBackupVisual setter.
                    NoOtherBackupVisual = Visibility.Collapsed;
                    foreach (var itemPath in tempDiffDeviceList)
                    {
                        if (JudgeIsBackupList(itemPath))
                        {
                            CreateRestoreBackupList(itemPath, rowIndex, DeviceCategory.OtherDevice);
                            rowIndex += 1;
                        }
                    }
                }
                else
                {
                    NoOtherBackupVisual = Visibility.Visible;
                    LogMessager.WriteInfo("OtherDevice Backup Path Not Exists.");
                }
                // The second spinner flag is cleared only after all other-device rows have been
                // built.
                WaitAllVisible = Visibility.Collapsed;
            }
            else
            {
                // A missing or empty root ends both waits and shows both empty messages; no
                // folders are read.
                WaitAllVisible = Visibility.Collapsed;
                WaitCurrVisible = Visibility.Collapsed;
                NoBackupVisual = Visibility.Visible;
                NoOtherBackupVisual = Visibility.Visible;
                LogMessager.WriteInfo("Backup Path Not Exists.");
            }
        }

        /// <summary>
        /// 创建备份列表
        /// </summary>
        private void CreateAllBackupList()
        {
            // This body runs only while no phone is attached; otherwise the method does nothing.
            if (_iPhone==null)
            {
                    // Clears earlier rows, starts the right-hand spinner and hides both empty
                    // messages before the scan, all on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (OtherDeviceBackupList !=null && OtherDeviceBackupList.Count>0)
                        {
                            OtherDeviceBackupList.Clear();
                        }

                        if (RestoreDataInstence != null)
                        {
                            //右侧等待
                            RestoreDataInstence.StartRenderTransform1();
                            RestoreDataInstence.isTransform1 = true;
                            RestoreDataInstence.LoadingImge1.Visibility=Visibility.Visible;
                        }

                        WaitAllVisible = Visibility.Visible;
                        NoBackupVisual = Visibility.Collapsed;
                        NoOtherBackupVisual = Visibility.Collapsed;
                    }));
                    // The same root resolution as CreateRestoreDataList: the configured path
                    // first, then the iTunes path; the result is kept in BackupPath.
                    BackupPath = ToolsHelperView.GetBackupPath();
                    //如果程序提供的备份路径为空，则使用iTunes属性的路径
                    if (string.IsNullOrEmpty(BackupPath))
                    {
                        BackupPath = ToolsHelperView.GetiTunesBackupPath();
                    }
                    LogMessager.WriteInfo("Get Backup Path:" + BackupPath);
                    //判断是否存在备份路径，如果不存在，不进行查询
                    if (!string.IsNullOrEmpty(BackupPath) && Directory.Exists(BackupPath))
                    {
                        // With no device to match against, every valid backup folder goes into the
                        // single list.
                        var tempFolderList = Directory.GetDirectories(BackupPath);
                        
                        List<string> tempDiffDeviceList = new List<string>();
                        foreach (var itemPath in tempFolderList)
                        {
                            if (JudgeIsBackupList(itemPath.ToString()))
                            {
                                tempDiffDeviceList.Add(itemPath);
                            }
                        }

                        //其他设备备份
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Hides the device panel and runs the narrow and spread height
                            // animations so the second list can take the space the first list
                            // would use.
                            if (RestoreDataInstence != null)
                            {
                                //右侧等待
                                RestoreDataInstence.devicePanel.Visibility=Visibility.Collapsed;
                                RestoreDataInstence.ListNarrowHeigthScanButtonAnimation(true);
                                RestoreDataInstence.ListSpreadHeigthScanButtonAnimation(false);
                            }

                            // Switches the second list's title key to the all-backups text, which
                            // RefreshViewResource can resolve again later.
                            OtherDeviceNameKey = "IMB_Restore_Title_3";
                            OtherDeviceBackupName = LangResManager.GetResourceValue(OtherDeviceNameKey);
                            
                        }));
                        if (tempDiffDeviceList != null && tempDiffDeviceList.Count > 0)
                        {
                            //创建行数据
                            int rowIndex = 0;
                            foreach (var itemPath in tempDiffDeviceList)
                            {
                                if (JudgeIsBackupList(itemPath))
                                {
                                    // Rows are numbered from 0 in folder order; rows of size zero
                                    // are skipped by CreateRestoreBackupList but still use an
                                    // index.
                                    CreateRestoreBackupList(itemPath, rowIndex, DeviceCategory.OtherDevice);
                                    rowIndex += 1;
                                }
                            }
                        }
                        else
                        {
                            // Only the empty message is shown here; the background follows through
                            // the NoOtherBackupVisual setter.
                            Application.Current.Dispatcher.Invoke(new Action(() => 
                            {
                                NoOtherBackupVisual = Visibility.Visible;
                            }));
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Backup Path Not Exists.");
                    }

                    // Runs whether or not the root existed, so the spinner always stops and the
                    // wait flag always clears at the end of a no-device scan.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        WaitAllVisible = Visibility.Collapsed;
                        if (RestoreDataInstence != null)
                        {
                            //右侧等待
                            RestoreDataInstence.StopRenderTransform1();
                        }
                    }));
            }
        }

        /// <summary>
        /// 判断是否为备份列表
        /// </summary>
        /// <param name="itemPath">遍历的文件夹</param>
        /// <returns></returns>
        private bool JudgeIsBackupList(string itemPath)
        {
            // A folder counts as a backup only if it has a manifest database (Manifest.mbdb or
            // Manifest.db) and also Info.plist or Manifest.plist. For example, a folder with
            // Manifest.db and Manifest.plist but no Info.plist passes, while one with only
            // Info.plist fails.
            bool isBackup = false;
            if (File.Exists(Path.Combine(itemPath, "Manifest.mbdb")) || File.Exists(Path.Combine(itemPath, "Manifest.db")))
            {
                isBackup = true;
                LogMessager.WriteInfo("Backup dont exist Manifest.db or Manifest.mbdb.Path:" + Path.Combine(itemPath, "Manifest.db"));
            }
            // The second test can only clear the flag: a folder that had no manifest database
            // stays false here.
            if (isBackup)
            {
                if (File.Exists(Path.Combine(itemPath, "Info.plist")) || File.Exists(Path.Combine(itemPath, "Manifest.plist")))
                {
                    isBackup = true;
                }
                else
                {
                    isBackup = false;
                }
            }
            if (!isBackup)
            {
                // Every rejected folder is logged with its path, so rejected scans can be traced.
                LogMessager.WriteInfo("Backup Path:" + itemPath + "is not a backup");
            }

            return isBackup;
        }

        /// <summary>
        /// 创建备份列表
        /// </summary>
        /// <param name="BackupItem">备份目录路径</param>
        /// <param name="i">行索引</param>
        private void CreateRestoreBackupList(string BackupItem, int i,DeviceCategory category)
        {
            string folderNanme = "";
            try
            {
                // Path.GetDirectoryName returns the parent path, so FolderName holds the backup
                // root. For example, "C:\B\abc" gives "C:\B". A failure is logged and leaves the
                // name empty.
                folderNanme = Path.GetDirectoryName(BackupItem);
            }
            catch (Exception tryEx)
            {
                LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
            }
            BackupDataModel restoreDataVm = new BackupDataModel();
            restoreDataVm.FolderName = folderNanme;
            restoreDataVm.RestoreCategory = category;
            restoreDataVm.RowID = i;
            // Source detection and size run before the try block below, so an exception from them
            // is not caught by that block.
            restoreDataVm.FolderPath = BackupItem;
            //通过数据验证该备份是否为PhoneClean备份还是iTunes备份
            VerifyBackupFromPhoneClean(restoreDataVm);
            //大小
            restoreDataVm.RestoreSize = GetFolderContentSize(BackupItem);
            
            try
            {
                DirectoryInfo temDInfo=new DirectoryInfo(BackupItem);
                //时间
                DateTime lastWriteTime = temDInfo.LastWriteTime;
                // The shown date and DateTicks come from the folder's last-write time, not from
                // the backup date stored in the plist.
                restoreDataVm.DateTicks = lastWriteTime.Ticks;
                restoreDataVm.BackupDate = lastWriteTime.ToShortDateString() + " " + lastWriteTime.ToLongTimeString();

                //查询设备名称
                string deviceClass = "";
                string deviceSerialNum = "";
                string deviceVersion = "";
                string infoPath = Path.Combine(BackupItem, "Info.plist");
                // The ref arguments receive the product type, serial and version; any field the
                // plist lacks stays an empty string.
                string deviceName = QueryBackupDeviceName(BackupItem,ref deviceClass,ref deviceSerialNum,ref deviceVersion);
                restoreDataVm.SerialNumber = !string.IsNullOrEmpty(deviceSerialNum)?deviceSerialNum:"";
                // BackupVersion must later parse as a Version in RestoreBackupFolder, and it
                // chooses the manifest layout in the photo export.
                restoreDataVm.BackupVersion = deviceVersion;
                //如果从iTunes扫描到的
                if (category == DeviceCategory.OtherDevice)
                {
                    // Other-device rows use the plist device name, or the folder's own name when
                    // the plist has none.
                    restoreDataVm.RestoreName = !string.IsNullOrEmpty(deviceName) ? deviceName : temDInfo.Name;
                    //根据Info.plist文件确定当前备份图标
                    SetBackupDeviceImage(restoreDataVm, deviceClass);
                    // Each command lambda captures this row, so Export, Delete and Restore act on
                    // the row whose button was pressed, with no parameter needed.
                    restoreDataVm.ExportPhoto = new RelayCommand((param) => {
                        GetDeviceBackupPhotos(restoreDataVm);
                    });
                    //删除备份绑定事件
                    restoreDataVm.DeleteBackupCommand = new RelayCommand((param) =>
                    {
                        DeleteBackupFolder(restoreDataVm);
                    });
                    //还原绑定来事件
                    restoreDataVm.RestoreBackupCommand = new RelayCommand((param) =>
                    {
                        RestoreBackupFolder(restoreDataVm);
                    });
                }
                else
                {
                    // Current-device rows always show the live device name, and below they use the
                    // live device class in place of the product type read from the plist.
                    restoreDataVm.RestoreName = _currDeviceName;
                    //根据Info.plist文件确定当前备份图标
                    if (_iPhone != null)
                    {
                        deviceClass = _iPhone.DeviceBaseInfo.DeviceClass;
                    }
                    SetBackupDeviceImage(restoreDataVm, deviceClass);
                    restoreDataVm.ExportPhoto = new RelayCommand((param) => {
                        GetDeviceBackupPhotos(restoreDataVm);
                    });
                    //删除备份绑定事件
                    restoreDataVm.DeleteBackupCommand = new RelayCommand((param) =>
                    {
                        DeleteBackupFolder(restoreDataVm);
                    });
                    //还原绑定来事件
                    restoreDataVm.RestoreBackupCommand = new RelayCommand((param) =>
                    {
                        RestoreBackupFolder(restoreDataVm);
                    });
                }
                
            }
            catch (Exception tryEx)
            {
                LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
            }

            // Rows whose top-level files sum to zero bytes are never shown. Adding goes through
            // the dispatcher because this method runs on the scanning thread.
            if (restoreDataVm.RestoreSize > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (category==DeviceCategory.CurrDevice)
                    {
                        CurrDeviceBackupList.Add(restoreDataVm);
                    }
                    else
                    {
                        OtherDeviceBackupList.Add(restoreDataVm);
                    }
                }));
            }
        }

        private void SetBackupDeviceImage(BackupDataModel restoreDataVm, string deviceClass)
        {
            // An empty product type defaults to the iPhone icon.
            if (string.IsNullOrEmpty(deviceClass))
            {
                deviceClass = DeviceTypeEnum.iPhone.ToString();
            }
            // Matching is by substring in this order: iPhone, then iPad, then anything else gets
            // the iPod icon. For example, "iPad7,5" gets the iPad icon, and "AppleTV5,3" falls
            // through to the iPod icon.
            if (deviceClass.Contains(DeviceTypeEnum.iPhone.ToString()))
            {
                restoreDataVm.DeviceIcon = LangResManager.GetResourceValue("IMG_Restor_iPhone");
            }
            else if (deviceClass.Contains(DeviceTypeEnum.iPad.ToString()))
            {
                restoreDataVm.DeviceIcon = LangResManager.GetResourceValue("IMG_Restor_iPad");
            }
            else
            {
                restoreDataVm.DeviceIcon = LangResManager.GetResourceValue("IMG_Restor_iPod");
            }
        }

        /// <summary>
        /// 查询备份设备名称
        /// </summary>
        /// <param name="backupPath">备份文件夹</param>
        /// <returns></returns>
        private string QueryBackupDeviceName(string backupPath,ref string deviceClass,ref string deviceSerialNum,ref string deviceVersion)
        {
            // Reads Info.plist first and uses Manifest.plist only as a fallback; the ref fields
            // are filled as a side effect, and the method returns the device name.
            Dictionary<string,object> plist=null;

            string resultName = "";

            try
            {
                string filePath = Path.Combine(backupPath, "Info.plist");
                if (File.Exists(filePath))
                {
                    // The cast assumes the plist root is a dictionary; any read or cast failure
                    // jumps to the catch, which keeps whatever values were already set.
                    plist = (Dictionary<string, object>)PListReadWrite.readPlist(filePath);
                    if (plist.ContainsKey("Device Name"))
                    {
                        resultName = plist["Device Name"] != null ? plist["Device Name"].ToString() : "";
                    }

                    if (plist.ContainsKey("Product Type"))
                    {
                        deviceClass = plist["Product Type"]!=null?plist["Product Type"].ToString():"";
                    }

                    if (plist.ContainsKey("Serial Number"))
                    {
                        deviceSerialNum = plist["Serial Number"] != null ? plist["Serial Number"].ToString() : "";
                    }

                    if (plist.ContainsKey("Product Version"))
                    {
                        deviceVersion = plist["Product Version"]!=null?plist["Product Version"].ToString():"";
                    }

                }


                // The fallback depends only on the serial: when Info.plist gave a serial,
                // Manifest.plist is not read, even if the name or type is missing.
                if (string.IsNullOrEmpty(deviceSerialNum))
                {
                    filePath = Path.Combine(backupPath, "Manifest.plist");
                    if (File.Exists(filePath))
                    {
                        plist = (Dictionary<string, object>)PListReadWrite.readPlist(filePath);

                        // Values from the Lockdown dictionary overwrite the Info.plist values
                        // wherever a key exists there, including the name.
                        if (plist.ContainsKey("Lockdown") && plist["Lockdown"] is Dictionary<string, object>)
                        {

                            var lockdownItem = plist["Lockdown"] as Dictionary<string, object>;

                            if (lockdownItem.ContainsKey("DeviceName"))
                            {
                                resultName = lockdownItem["DeviceName"] != null
                                    ? lockdownItem["DeviceName"].ToString()
                                    : "";
                            }

                            if (lockdownItem.ContainsKey("ProductType"))
                            {
                                deviceClass = lockdownItem["ProductType"]!=null?lockdownItem["ProductType"].ToString():"";
                            }

                            if (lockdownItem.ContainsKey("SerialNumber"))
                            {
                                deviceSerialNum = lockdownItem["SerialNumber"] != null ? lockdownItem["SerialNumber"].ToString() : "";
                            }

                            if (lockdownItem.ContainsKey("ProductVersion"))
                            {
                                deviceVersion = lockdownItem["ProductVersion"] != null ? lockdownItem["ProductVersion"].ToString() : "";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the method still returns the name found so far, which may be empty;
                // the callers treat an empty name as "use the folder name".
                plist = null;
                LogMessager.WriteInfo("Read Backup DeviceName Plist is Failed:" + ex.ToString());
            }
            LogMessager.WriteInfo("Query Backup DeviceName:" + resultName);
            return resultName;
        }

        /// <summary>
        /// 获取文件夹中文件总大小
        /// </summary>
        /// <param name="Path">文件夹路径</param>
        /// <returns></returns>
        private long GetFolderContentSize(string Path)
        {
            long tempSize = 0;
            // Sums only files directly in the folder, not in subfolders. An empty folder gives 0,
            // and a missing folder makes Directory.GetFiles throw out of this method.
            var tempStrFiles = Directory.GetFiles(Path);
            if (tempStrFiles!=null && tempStrFiles.Length>0)
            {
                foreach (var itemFilePath in tempStrFiles)
                {
                    FileInfo tempfInfo=new FileInfo(itemFilePath);
                    tempSize += tempfInfo.Length;
                }
            }
            return tempSize;
        }


        /// <summary>
        /// 通过数据判断是否为PhoneClean备份数据
        /// </summary>
        /// <param name="restoreDataVM">行数据内容</param>
        private void VerifyBackupFromPhoneClean(BackupDataModel restoreDataVM)
        {
            // The rule: a row is marked as coming from this app only when Info.plist parses to a
            // non-empty dictionary holding the "PhoneClean Version" key. Every other case,
            // including a missing or unreadable file, marks it as an iTunes backup.
            string filePath = Path.Combine(restoreDataVM.FolderPath, "Info.plist");
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                object objPlist = null;
                try
                {
                    objPlist = PListReadWrite.readPlist(filePath);
                }
                catch(Exception tryEx)
                {
                    objPlist = null;
                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                }
                
                //Info.plist 文件被删除，需要检测是否在Roaming目录存在情况
                if (objPlist == null)
                {
                    // An unreadable Info.plist is replaced by the copy from a roaming backup
                    // folder of the same name, and then read again.
                    if (GetBackupDeviceExistRoamingBackup(restoreDataVM))
                    {
                        // This second read is outside the try block, so a failure reading the
                        // copied file is not caught here.
                        objPlist = PListReadWrite.readPlist(filePath);
                    }
                    else
                    {
                        objPlist = null;
                    }
                }
                
                if (objPlist != null)
                {
                    Dictionary<string, object> tempPlist = objPlist as Dictionary<string, object>;
                    if (tempPlist != null && tempPlist.Count > 0)
                    {
                        // Only the presence of the key matters; its value is not read.
                        if (tempPlist.ContainsKey("PhoneClean Version"))
                        {
                            restoreDataVM.IsiTunes = false;
                            restoreDataVM.FromAddress = "PhoneClean";
                        }
                        else
                        {
                            restoreDataVM.IsiTunes = true;
                            restoreDataVM.FromAddress = "iTunes";
                        }
                    }
                    else
                    {
                        restoreDataVM.IsiTunes = true;
                        restoreDataVM.FromAddress = "iTunes";
                    }
                }
                else
                {
                    restoreDataVM.IsiTunes = true;
                    restoreDataVM.FromAddress = "iTunes";
                }
            }
            else
            {
                restoreDataVM.IsiTunes = true;
                restoreDataVM.FromAddress = "iTunes";
            }
        }

        /// <summary>
        /// 判断PhoneClean漫游目录下是否存在对应备份
        /// </summary>
        /// <param name="restoreDataVM">备份数据行模型</param>
        /// <returns></returns>
        private bool GetBackupDeviceExistRoamingBackup(BackupDataModel restoreDataVM)
        {
            bool isExist = false;

            string filePath = restoreDataVM.FolderPath;

            // The backup folder's own name is the key used to find its companion folder in the
            // roaming backup area.
            string tempName = Path.GetFileName(filePath);

            // Looks under the roaming DeviceBackup\Backup folder for a subfolder whose name equals
            // this backup's name exactly.
            var tempPath = Path.Combine(ToolsHelperView.GetRoamingCatalogue(), "DeviceBackup\\Backup");
            if (Directory.Exists(tempPath))
            {
                string[] tempFolders = Directory.GetDirectories(tempPath);
                if (tempFolders!=null && tempFolders.Length>0)
                {
                    string targetPath = "";
                    foreach (var item in tempFolders)
                    {
                        var itemName = Path.GetFileName(item);
                        // The first exact, case-sensitive name match wins; without a match, the
                        // method returns false.
                        if (!string.IsNullOrEmpty(itemName) && itemName == tempName)
                        {
                            targetPath = item;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(targetPath))
                    {
                        try
                        {
                            //查询Info.plist文件存在
                            var tempFilePath = Path.Combine(targetPath, "Info.plist");
                            if (File.Exists( tempFilePath))
                            {
                                LogMessager.WriteInfo("Exist Contoso Backup");
                                //判断当前备份文件夹是否有Info.plist文件，如果存在，先进行删除
                                var tempCurrPath = Path.Combine(filePath, "Info.plist");
                                // The existing Info.plist is deleted first because File.Copy
                                // without the overwrite flag throws when the target exists.
                                if (File.Exists(tempCurrPath))
                                {
                                    File.Delete(tempCurrPath);
                                }
                                // Overwrites the backup's own Info.plist on disk with the roaming
                                // copy; any failure in the delete or copy is logged, and the
                                // method returns false.
                                File.Copy(tempFilePath, tempCurrPath);
                                isExist = true;
                            }
                            else
                            {
                                LogMessager.WriteInfo("Info.plist Not Exist Contoso Backup");
                                isExist = false;
                            }
                        }
                        catch (Exception tryEx)
                        {
                            isExist = false;
                            LogMessager.WriteInfo("Is Exception, Need manually Copy.ErrorMessage:" + tryEx.ToString());
                        }
                    }
                    else
                    {
                        isExist = false;
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Contoso Device Backup Not Exist - Folder.");
                }
            }
            else
            {
                LogMessager.WriteInfo("Contoso Device Backup Not Exist.");
            }

            return isExist;
        }

        /// <summary>
        /// 导出图片
        /// </summary>
        /// <param name="restoreDataVm">导出照片的备份行数据</param>
        private void GetDeviceBackupPhotos(BackupDataModel restoreDataVm)
        {
            // Export starts from the row's command on the UI thread; the folder picker's result
            // value is ignored, and only a non-empty SelectedPath continues.
            FolderBrowserDialog fbs = new FolderBrowserDialog();
            fbs.ShowDialog();
            if (!string.IsNullOrEmpty(fbs.SelectedPath))
            {
                this._exportPath = fbs.SelectedPath;
                if (!string.IsNullOrEmpty(this._exportPath))
                {
                    // Stores the row and target folder in fields, because loadingExportPhotoEvent
                    // is invoked by the window with only the window as its argument.
                    exportPhotoModel = restoreDataVm;
                    string tempStr = LangResManager.GetResourceValue("ExportingPhoto");
                    ProgramCaches tempProCache = ProgramCaches.CreateInstence();
                    ConfirmViewModel tempVM = new ConfirmViewModel(tempStr, ButtonType.NoButton);
                    tempVM.CloseBtnVisual = Visibility.Collapsed;
                    ConfirmWindow tempWindow = new ConfirmWindow();
                    // The copying starts from the window's LoadDataEvent, so it begins only once
                    // the modal window has been created.
                    tempWindow.LoadDataEvent += loadingExportPhotoEvent;
                    tempWindow.DataContext = tempVM;
                    tempWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (tempProCache.MainWindowVM != null)
                    {
                        if (tempProCache.MainWindowVM.MainWindowInstence!=null)
                        {
                            tempWindow.Owner = tempProCache.MainWindowVM.MainWindowInstence;
                        }
                    }
                    // ShowDialog blocks this method until the export thread closes the window,
                    // which keeps the user on the progress dialog for the whole copy.
                    tempWindow.ShowDialog();
                }
            }
        }

        private void loadingExportPhotoEvent(ConfirmWindow confirmWindow)
        {
            // The copy runs on a plain thread so the modal window stays responsive; the window is
            // closed at the end even when nothing was copied.
            Thread tempThread = new Thread(() =>
            {
                string manifestPath = "";
                // When BackupVersion does not parse as a Version, the presence of Manifest.db
                // decides which layout is used.
                Version currVersion;
                bool hasVersion = Version.TryParse(exportPhotoModel.BackupVersion, out currVersion);
                bool isIOS10Version = false;
                // A parsed version decides by major number, and without one the presence of
                // Manifest.db decides. For example, "9.3.5" selects Manifest.mbdb and the flat
                // layout, while "10.2" selects Manifest.db and the sharded layout.
                if (hasVersion ? currVersion.Major >= 10 : File.Exists(Path.Combine(exportPhotoModel.FolderPath, "Manifest.db")))
                {
                    isIOS10Version = true;
                    manifestPath = Path.Combine(exportPhotoModel.FolderPath, "Manifest.db");
                }
                else
                {
                    isIOS10Version = false;
                    manifestPath = Path.Combine(exportPhotoModel.FolderPath, "Manifest.mbdb");
                }
                //加载对应的Manifest文件
                if (!string.IsNullOrEmpty(manifestPath) && File.Exists(manifestPath))
                {
                    ManifestDataManage tempManifestDM = new ManifestDataManage();

                    // Only the camera-roll records come back from the manifest reader; a null or
                    // empty result skips the export and just closes the window.
                    List<MBFileRecord> tempRecordList = tempManifestDM.GetBackupCameraRollData(manifestPath, isIOS10Version);
                    if (tempRecordList != null && tempRecordList.Count > 0)
                    {
                        string photoPath = Path.Combine(_exportPath, "PhoneClean Export Photo");
                        //在导出目标路径中创建存取目录
                        if (!Directory.Exists(photoPath))
                        {
                            Directory.CreateDirectory(photoPath);
                        }
                        // Each export gets a new subfolder under the fixed export folder, named by
                        // a fourteen-digit local timestamp, so repeated exports do not mix.
                        photoPath = Path.Combine(photoPath, DateTime.Now.ToString("yyyyMMddHHmmss"));
                        //在导出目标路径中创建存取目录
                        if (!Directory.Exists(photoPath))
                        {
                            Directory.CreateDirectory(photoPath);
                        }

                        foreach (var itemRecord in tempRecordList)
                        {
                            //相机胶卷中的照片
                            if (!string.IsNullOrEmpty(itemRecord.Path) && itemRecord.Path.Contains("/DCIM/"))
                            {
                                string savePath = "";
                                if (isIOS10Version)
                                {
                                    // In the Manifest.db layout, a backup file sits in a subfolder
                                    // named by the first two characters of its key. For example,
                                    // key "ab12cd" is read from "<backup>\ab\ab12cd".
                                    var tempPrefixFolder = itemRecord.key.Substring(0, 2);
                                    savePath = Path.Combine(exportPhotoModel.FolderPath, tempPrefixFolder);
                                }
                                else
                                {
                                    savePath = exportPhotoModel.FolderPath;
                                }
                              
                                //添加备份文件夹地址，获取文件夹中的文件
                                string sourcePath = Path.Combine(savePath, itemRecord.key);
                                // Records whose backup file is missing are skipped without
                                // logging.
                                if (File.Exists(sourcePath))
                                {
                                    try
                                    {
                                        //获得文件名称
                                        string tempFileName = Path.GetFileName(itemRecord.Path);
                                        string tempSavePath = Path.Combine(photoPath, tempFileName);
                                        //如果文件名称存在，则重命名保存
                                        if (File.Exists(tempSavePath))
                                        {
                                            // A name clash is resolved by prefixing the timestamp.
                                            // If that name also exists, File.Copy throws, and the
                                            // catch below only logs, so that photo is skipped.
                                            tempSavePath = Path.Combine(photoPath,
                                                DateTime.Now.ToString("yyyyMMddHHmmss") + tempFileName);
                                        }

                                        File.Copy(sourcePath, tempSavePath);
                                    }
                                    catch(Exception)
                                    {
                                        LogMessager.WriteInfo("Copy File Is Error.");
                                    }
                                }
                            }
                        }
                    }
                }

                // Unsubscribing before Close keeps the window from calling this handler again, and
                // both steps must run on the UI thread that owns the window.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    confirmWindow.LoadDataEvent -= loadingExportPhotoEvent;
                    confirmWindow.Close();
                }));
            });
            tempThread.Start();
        }

        /// <summary>
        /// 验证数据库升级权限
        /// </summary>
        /// <param name="backupPath">备份数据库路径</param>
        private void CheckIsInternetError(string backupPath)
        {
            //判断iOS版本号>8.0.为1E9版本的设备，需进行特殊权限的验证
            if (new Version(_iPhone.ProductVersion) >= new Version("8.0"))
            {
                // Runs only for devices whose product version is at least 8.0; the database at
                // backupPath is opened, checked with CheckRedirectSource and closed only when the
                // open succeeds.
                WebHistoryManage webDM = new WebHistoryManage(_iPhone, backupPath, true);
                if (webDM.OpenDBCon())
                {
                    webDM.CheckRedirectSource();
                    webDM.CloseDBCon();
                }
            }
        }

        /// <summary>
        /// 还原备份目标文件夹
        /// </summary>
        /// <param name="restoreDataVm">备份目标行数据</param>
        private void RestoreBackupFolder(BackupDataModel restoreDataVm)
        {
            // The user must confirm. Rows from iTunes are restored directly; other rows are
            // matched to their roaming companion copy, which is copied over the backup before the
            // restore starts.
            LogMessager.WriteInfo("===========================Restore Device Backup Process===============================");
            //当前设备为空不进行还原
            if (_iPhone == null)
            {
                // Without a connected phone, a restore has no target, so a message is shown and
                // nothing else runs.
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Restore_NoSelectedDevice"), ButtonType.Ok);
                return;
            }
            LogMessager.WriteInfo("UI Restore device uuid:" + _iPhone.DeviceBaseInfo.DeviceUuid);
            // The name shown in the confirmation text is the device name, even though the variable
            // is named deviceSn.
            string deviceSn = _iPhone.DeviceBaseInfo.DeviceName;
            var resultValue = string.Format(LangResManager.GetResourceValue("IMB_Restore_IsRetoreMessage"), deviceSn);
            if (ToolsHelperView.OpenConfirmWindow(resultValue, ButtonType.YesNO))
            {
                ProgramCaches.CreateInstence();
                if (restoreDataVm != null)
                {
                    int backupIndex = CurrDeviceBackupList.IndexOf(restoreDataVm);
                    string folderPath = restoreDataVm.FolderPath;
                    if(!string.IsNullOrEmpty(folderPath))
                    {
                        // BackupVersion must be a parsable version string here; the Version
                        // constructor throws on an empty or malformed value.
                        Version tempVer = new Version(restoreDataVm.BackupVersion);

                        LogMessager.WriteInfo("Restore Type:"+restoreDataVm.IsiTunes);
                        // iTunes-origin rows skip all companion-copy handling: the manifest path
                        // is set, and the restore starts directly.
                        if (restoreDataVm.IsiTunes)
                        {
                            iTunesRestoreDevice(folderPath, tempVer);
                            return;
                        }

                        string currDeviceUUID = "";
                        string backupGUID = "";
                        string backupDate = "";
                        //通过备份目录获取当前设备的UUID
                        GetBackupDeviceUUIDOrGUID(folderPath, ref currDeviceUUID, ref backupGUID,ref backupDate);

                        // The UUID, GUID and short date come from the backup's own Info.plist;
                        // when no UUID is found, the method ends here without a message.
                        LogMessager.WriteInfo("Get restore device UUID:" + currDeviceUUID);
                        if (!string.IsNullOrEmpty(currDeviceUUID))
                        {
                            //获取同设备UUID的设备路径
                            var verifyFilePathSet = GetVerifyFilePathSet(currDeviceUUID);
                            // Candidate companion folders are those under the roaming backup area
                            // whose path contains the lowercased UUID.
                            if (verifyFilePathSet != null)
                            {
                                LogMessager.WriteInfo("Get the same uuid device count from DeviceBackup/Bacup:" + verifyFilePathSet.Count.ToString());
                            }
                            //获取最新DeviceBackup备份路径备份数据
                            var compareBackup = GetRoamingDirectoryPath(verifyFilePathSet, folderPath, backupGUID, backupDate);
                            // A match needs both the same GUID and the same calendar day as the
                            // backup; when one is found, its snapshot is used to rebuild the
                            // backup before the restore.
                            if (compareBackup != null && !string.IsNullOrEmpty(compareBackup.BackupPath))
                            {
                                //去漫游目录进行还原
                                LogMessager.WriteInfo(" DeviceBackup between BackupPath  exist backup.");


                                if (Directory.Exists(compareBackup.BackupPath))
                                {
                                    DateTime temBackupDate = compareBackup.BackupDateTime;
                                    string tempBackupDateTime = temBackupDate.ToShortDateString() + " " +
                                                                temBackupDate.ToShortTimeString();

                                    // The file counts in the Backup and Restore snapshot folders
                                    // decide which restore choices the dialog offers.
                                    EnquireEnum tempEnPick = VerfiyBackupFiles(compareBackup.BackupPath);

                                    // NoButton means neither snapshot has files, so there is
                                    // nothing to restore from, and the lost-file message is shown.
                                    if (tempEnPick == EnquireEnum.NoButton)
                                    {
                                        LoseFileTips();
                                        return;
                                    }
                                    else
                                    {
                                        //弹出选择还原类型
                                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Restore, "Restore Restore Start", "0");
                                        var enquireWindow = new EnquireWindow(string.Format(LangResManager.GetResourceValue("IMB_Restore_FromPhoneClean"), _iPhone.DeviceBaseInfo.DeviceClass), tempEnPick);
                                        ProgramCaches tempProCache = ProgramCaches.CreateInstence();
                                        enquireWindow.Owner = tempProCache.MainWindowVM.MainWindowInstence;
                                        enquireWindow.ShowDialog();
                                        if (enquireWindow.Result)
                                        {
                                            bool isRestoreSuccess = false;
                                            // The choice picks the source snapshot: before-clean
                                            // uses the Backup copy, and after-clean uses the
                                            // Restore copy built from the same path.
                                            if (enquireWindow.IsCleanBefore)
                                            {
                                                LogMessager.WriteInfo("Restore to clean before .");
                                                //当前备份目录替换iTunes中的目录
                                                try
                                                {
                                                    // Three steps run in order from the snapshot into
                                                    // the backup folder: manifest check, hash check,
                                                    // then file copy. Any exception marks the restore as
                                                    // failed.
                                                    FileManager.VerifyReplaceBackupManifestFile(compareBackup.BackupPath, tempVer);
                                                    FileManager.VerifyReplaceFileHashVal(_iPhone, compareBackup.BackupPath, folderPath, tempVer);
                                                    FileManager.CopyFilesToiTunesBackupFolder(compareBackup.BackupPath, folderPath,tempVer);
                                                    isRestoreSuccess = true;
                                                }
                                                catch (Exception tryEx)
                                                {
                                                    isRestoreSuccess = false;
                                                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                                                }
                                            }
                                            else
                                            {
                                                //桌面目录替换iTunes目录
                                                LogMessager.WriteInfo("Restore to clean after. ");
                                                try
                                                {
                                                    // Swaps the "\Backup" segment for "\Restore". For
                                                    // example, "...\DeviceBackup\Backup\x" becomes
                                                    // "...\DeviceBackup\Restore\x". If that folder is
                                                    // missing, isRestoreSuccess stays false.
                                                    string disktopPath = compareBackup.BackupPath.Replace("\\Backup","\\Restore");
                                                    if (Directory.Exists(disktopPath))
                                                    {
                                                        FileManager.VerifyReplaceBackupManifestFile(disktopPath, tempVer);
                                                        FileManager.VerifyReplaceFileHashVal(_iPhone, disktopPath, folderPath, tempVer);
                                                        FileManager.CopyFilesToiTunesBackupFolder(disktopPath, folderPath,tempVer);
                                                        isRestoreSuccess = true;
                                                    }
                                                }
                                                catch (Exception tryEx)
                                                {
                                                    isRestoreSuccess = false;
                                                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                                                }
                                            }
                                            LogMessager.WriteInfo("Restore Device File Content Result:" + isRestoreSuccess.ToString());
                                            //通过文件验证文件是否为最新备份文件，如果不是则提示用户还原错误
                                            if (isRestoreSuccess && VerifyBackupValidity(folderPath))
                                            {
                                                // The restore continues only when the copy succeeded
                                                // and the folder now has a manifest database plus
                                                // Info.plist, as VerifyBackupValidity requires.
                                                string tmpPath = "";
                                                // A fixed file key. For major version 10 and up the
                                                // file sits in a subfolder named by the key's first
                                                // two characters, the same sharded layout the photo
                                                // export uses.
                                                string tempFileValue = "e74113c185fd8297e140cfcf9c99436c5cc06b57";
                                                if (tempVer.Major >= 10)
                                                {
                                                    tmpPath = Path.Combine(Path.Combine(folderPath, tempFileValue.Substring(0, 2)), tempFileValue);
                                                }
                                                else
                                                {
                                                    tmpPath = Path.Combine(folderPath,
                                                        "e74113c185fd8297e140cfcf9c99436c5cc06b57");
                                                }
                                                if (File.Exists(tmpPath))
                                                {
                                                    // The database check runs only when that file exists
                                                    // in the rebuilt backup; the restore starts either
                                                    // way.
                                                    CheckIsInternetError(tmpPath);
                                                }

                                                OpenRestoreWindowStartRestore(folderPath);
                                            }
                                            else
                                            {
                                                LogMessager.WriteInfo("Backup Files Lose - PhoneClean Restore.");
                                                LoseFileTips();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    LogMessager.WriteInfo("Backup Files Lose - PhoneClean Restore.");
                                    LoseFileTips();
                                }
                            }
                            else
                            {
                                //如果比较备份数据为空，则认为跟当前设备不相同，需要通过备份文件存在情况进行备份
                                LogMessager.WriteInfo(" DeviceBackup between BackupPath dont exist backup.");
                                //需要根据时间判断哪个备份最新使用，根据不同情况进行处理
                                compareBackup = CompareBackupTimeGetLastBackup(verifyFilePathSet);
                                // With a list from GetVerifyFilePathSet, which never holds empty
                                // entries, any non-empty list yields a result. This branch
                                // therefore only asks whether some roaming copy exists for the
                                // UUID, and if so the backup is restored as an iTunes backup.
                                if (compareBackup != null && !string.IsNullOrEmpty(compareBackup.BackupPath))
                                {
                                    //说明为备份数据文件
                                    iTunesRestoreDevice(folderPath, tempVer);
                                }
                                else
                                {
                                    LogMessager.WriteInfo("Backup Files damaged - PhoneClean Restore.");
                                    ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Restore_FileDamageMessage"), ButtonType.YesNO);
                                }
                            }
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Restore Path Is Null.");
                        LoseFileTips();
                    }
                }
            }
        }

        /// <summary>
        /// 验证文件异常
        /// </summary>
        /// <param name="backupPath"></param>
        /// <returns></returns>
        private EnquireEnum VerfiyBackupFiles(string backupPath)
        {
            // Starts as NoButton, which stays the result when neither folder exists or both are
            // empty.
            var resultEnum = EnquireEnum.NoButton;

            // The Restore snapshot path is built by swapping the "\Backup\" segment. For example,
            // "...\DeviceBackup\Backup\x" maps to "...\DeviceBackup\Restore\x".
            var disktopPath = backupPath.Replace("\\Backup\\", "\\Restore\\");
            int backupFileCount = 0;
            if (Directory.Exists(backupPath))
            {
                string[] tempArray = null;
                try
                {
                    tempArray=Directory.GetFiles(backupPath);
                }
                catch(Exception tryEx)
                {
                    tempArray = null;
                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                }
                backupFileCount = tempArray!=null?tempArray.Length:0;
            }

            int desktopFileCount = 0;
            if (Directory.Exists(disktopPath))
            {

                string[] tempArray = null;
                try
                {
                    tempArray = Directory.GetFiles(disktopPath);
                }
                catch (Exception tryEx)
                {
                    tempArray = null;
                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                }
                desktopFileCount = tempArray != null ? tempArray.Length : 0;
            }

            // Both folders with files give AllButton, only Backup gives BeforeButton, and only
            // Restore gives AfterButton.
            if (backupFileCount>0 && desktopFileCount>0)
            {
                resultEnum = EnquireEnum.AllButton;
            }
            else if (backupFileCount>0)
            {
                resultEnum = EnquireEnum.BeforeButton;
            }
            else if (desktopFileCount>0)
            {
                resultEnum = EnquireEnum.AfterButton;
            }

            return resultEnum;
        }

        /// <summary>
        /// 通过比较备份
        /// </summary>
        /// <param name="backupPathList"></param>
        /// <returns></returns>
        private CompareBackupData CompareBackupTimeGetLastBackup(List<string> backupPathList)
        {
            // Returns null for a null or empty list; RestoreBackupFolder then shows the
            // damaged-file message.
            if (backupPathList==null || backupPathList.Count==0)
            {
                return null;
            }
            CompareBackupData resultBackupData = null;
            string nameSameFile = "";
            // Each Remove call drops at most one matching entry; the list passed in is modified in
            // place.
            backupPathList.Remove(null);
            backupPathList.Remove("");
            //判断所有文件夹中是否存在格式相同的数据，如果存在只能用该数据，如果不存在则需进行比较
            nameSameFile = backupPathList.Find(b=>!b.Contains("-"));
            // No hyphen-free path was found, so every candidate is dated and the newest wins; when
            // one exists, only that path is used.
            if (string.IsNullOrEmpty(nameSameFile))
            {
                LogMessager.WriteInfo("Last Backup Path Result:True");
                List<CompareBackupData> tempCompareCpllection=new List<CompareBackupData>();
                foreach (var item in backupPathList)
                {
                    var dateTicks = GetBackupDateTicks(item);
                    if (dateTicks != null)
                    {
                        var tempDate = dateTicks.Value;
                        var tempBackupData = new CompareBackupData();
                        // The plist date is shifted by the device's time-zone offset in seconds.
                        // For example, 10:00 with an offset of -3600 becomes 09:00. Ranking uses
                        // the unshifted ticks.
                        var timeZone = _iPhone.DeviceBaseInfo.TimeZoneOffset;
                        tempBackupData.BackupDateTime = tempDate.AddSeconds(timeZone);
                        tempBackupData.BackupTick = tempDate.Ticks;
                        tempBackupData.BackupPath = item;
                        tempCompareCpllection.Add(tempBackupData);
                    }
                }
                if (tempCompareCpllection != null && tempCompareCpllection.Count>0)
                {
                    var maxValue = tempCompareCpllection.Max(b=>b.BackupTick);
                    // When several backups share the largest tick value, Find returns the first of
                    // them in list order.
                    resultBackupData = tempCompareCpllection.Find(b => b.BackupTick == maxValue);
                }
                else
                {
                    resultBackupData = null;
                }
                if (tempCompareCpllection.Count>0)
                {
                    tempCompareCpllection.Clear();
                }
            }
            else
            {
                LogMessager.WriteInfo("Last Backup Path Result:False");
                //直接通过Info.plist文件中date获取ticks
                var dateTicks = GetBackupDateTicks(nameSameFile);
                if (dateTicks != null )
                {
                    var tempDate = dateTicks.Value;
                    resultBackupData = new CompareBackupData();
                    var timeZone = _iPhone.DeviceBaseInfo.TimeZoneOffset;
                    resultBackupData.BackupDateTime = tempDate.AddSeconds(timeZone);
                    resultBackupData.BackupTick = tempDate.Ticks;
                    resultBackupData.BackupPath = nameSameFile;
                }
                else
                {
                    resultBackupData = null;
                }

            }

            if (resultBackupData == null)
            {
                LogMessager.WriteInfo("Descending BackupPath List First Item.");
                // When no date could be read, the fallback takes the first path in descending
                // string order as the result, with no date set.
                List<string> reslutList = backupPathList.OrderByDescending(b => b).ToList();
                string tempLastField = reslutList != null ? reslutList.First() : "";
                resultBackupData = new CompareBackupData();
                resultBackupData.BackupPath = tempLastField;
            }
            return resultBackupData;
        }

        /// <summary>
        /// 获取备份日期的Ticks
        /// </summary>
        /// <param name="path">备份文件夹</param>
        /// <returns></returns>
        private DateTime? GetBackupDateTicks(string path)
        {
            // Returns null when Info.plist is missing, unreadable, lacks "Last Backup Date" or
            // holds a value Convert.ToDateTime cannot convert.
            DateTime? tempBackupDate = null;
            string filePath = Path.Combine(path, "Info.plist");
            if (File.Exists(filePath))
            {
                object temPlist = null;
                try
                {
                    temPlist = PListReadWrite.readPlist(filePath);
                }
                catch(Exception tryEx)
                {
                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                    temPlist = null;
                }
                
                if (temPlist != null)
                {
                    Dictionary<string, object> tempPlist = temPlist as Dictionary<string, object>;
                    if (tempPlist.ContainsKey("Last Backup Date"))
                    {
                        object tempDate = tempPlist["Last Backup Date"];
                        if (tempDate != null)
                        {
                            try
                            {
                                tempBackupDate = Convert.ToDateTime(tempDate);
                            }
                            catch(Exception tryEx)
                            {
                                LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                                tempBackupDate = null;
                            }
                        }
                    }
                }
            }
            return tempBackupDate;
        }

        /// <summary>
        /// 还原iTunes备份文件方法
        /// </summary>
        /// <param name="folderPath">备份文件路径</param>
        /// <param name="currentVersion">设置备份时的版本</param>
        private void iTunesRestoreDevice(string folderPath, Version currentVersion)
        {
            // These static FileManager fields are set before the restore starts; the manifest file
            // is chosen by major version: 10 and up use Manifest.db, older versions Manifest.mbdb.
            FileManager.iTunesBPath = folderPath;
            if (currentVersion.Major >= 10)
            {
                FileManager.manifestCPath = Path.Combine(folderPath, "Manifest.db");
            }
            else
            {
                FileManager.manifestCPath = Path.Combine(folderPath, "Manifest.mbdb");
            }
            //弹出还原预启动窗口
            OpenRestoreWindowStartRestore(folderPath);
        }

        /// <summary>
        /// 备份文件丢失提示
        /// </summary>
        private void LoseFileTips()
        {
            ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Restore_FileLoseMessage"), ButtonType.YesNO);
        }

        /// <summary>
        /// 打开还原窗口并开始还原设备备份方法
        /// </summary>
        /// <param name="backupPath">备份文件配置目录路径</param>
        private void OpenRestoreWindowStartRestore(string backupPath)
        {
            ExcuteRestore(backupPath);
        }

        private void ExcuteRestore(string backupPath)
        {
            //验证是否open Find My iPhone，如果开启则进行提示
            int tempDialog = VerifyRestoreExcute();
            // The check result is 0 when there is nothing to warn about, -1 when the user chose to
            // continue past a warning, and -2 when the user cancelled, which does nothing.
            if (tempDialog==0)
            {
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Restore, "Restore Restore Start", "0");
                // The restore is started only when the device-side preliminary check does not
                // report Invalid; otherwise an error message is shown.
                if (VerifyDeviceCachesFree())
                {
                    string folderName = "";
                    try
                    {
                        // The folder name given to the progress view model is the last path
                        // segment of the backup, and it is empty if Path.GetFileName throws.
                        folderName = Path.GetFileName(backupPath);
                    }
                    catch
                    {
                        folderName = "";
                    }

                    if (Application.Current==null)
                    {
                        return;
                    }
                    // The progress control is created on the UI thread; its error event is
                    // subscribed so a failure can bring the list back.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        RestoreBackupControl tempRestoreControl = new RestoreBackupControl();
                        RestoreBackupViewModel tempRestoreBackupVM = new RestoreBackupViewModel(_iPhone, folderName);
                        //获取错误信息事件处理
                        tempRestoreBackupVM.ProgressErrorMessageEvent += restoreBakcupVM_ProgressErrorMessageEvent;
                        tempRestoreControl.DataContext = tempRestoreBackupVM;
                        
                        var tempProCaches = ProgramCaches.CreateInstence();
                        tempProCaches.IsProcess = true;
                        // Marks a process as running and disables the main navigation buttons
                        // until StartOverCommandMethod clears the flag and enables them again.
                        tempProCaches.DisableMainNavBtn(tempProCaches.MainWindowVM.ScanEnumType, false);
                        RestoreDataVisual = Visibility.Collapsed;
                        RestoreProressVisual = Visibility.Visible;
                        ControlViewModel = tempRestoreControl;
                    }));
                }
                else
                {
                    ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("error_text_30"),ButtonType.Ok);
                }
            }else if(tempDialog==-1)
            {
                // After the user chose to continue, every check runs again. If Find My iPhone, the
                // passcode or encryption is still active, the same prompt appears again, until the
                // condition clears or the user cancels.
                ExcuteRestore(backupPath);
            }
        }

        private void restoreBakcupVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            // Any error from the restore view model returns to the backup lists, drops the
            // progress control and resets the app to the home view.
            RestoreDataVisual = Visibility.Visible;
            RestoreProressVisual = Visibility.Collapsed;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.ControlViewModel = null;
            }));
            //调用还原到主页命令
            StartOverCommandMethod();
        }

        /// <summary>
        /// 验证设备上部分缓存是否释放
        /// </summary>
        /// <returns></returns>
        private bool VerifyDeviceCachesFree()
        {
            bool result = true;
            // Uses the shared verifier instance; only the Invalid result blocks the restore, and
            // every other result lets it go on.
            var restorePrelude = RestorePrelude.CreateInstence();
            restorePrelude.InitVerifyData(_iPhone, true);
            restorePrelude.ExecuteVerify();
            LogMessager.WriteInfo("Prelude Verify Result:" + restorePrelude.VerifyResult);
            if (restorePrelude.VerifyResult == VerifyResultEnum.Invalid)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 验证是否开启查找我的iPhone，从备份恢复
        /// </summary>
        private int VerifyRestoreExcute()
        {
            // Checks are ordered: Find My iPhone first, then the screen passcode, then backup
            // encryption; the first active one decides the prompt, and later checks are not run.
            bool verifiyResult = _iPhone.IsOpeniCloud();
            LogMessager.WriteInfo("Is Open Find My Device:" + verifiyResult);
            if (verifiyResult)
            {
                if (ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_FindMyDevice"), _iPhone.DeviceBaseInfo.DeviceClass), ButtonType.ContinueCancel))
                {
                    return -1;
                }
                else
                {
                    return -2;
                }
            }
            else
            {
               bool passwordResult=_iPhone.IsCheckInputPass();
                LogMessager.WriteInfo("Device is Lock screen:" + passwordResult);
                if (passwordResult)
                {
                    if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Passcode"), ButtonType.ContinueCancel))
                    {
                        return -1;
                    }
                    else
                    {
                        return -2;
                    }
                }
                else
                {
                    //验证是否开启加密备份
                    BREncryption temBREnc = new BREncryption(_iPhone);

                    bool isEncryption=temBREnc.CheckDeviceBackUpEncryption();
                    LogMessager.WriteInfo("BackUp Encryption:"+isEncryption);
                    if (isEncryption)
                    {
                        if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Restore_Prompt_Error_Code1"), ButtonType.ContinueCancel))
                        {
                            return -1;
                        }
                        else
                        {
                            return -2;
                        }
                    }
                    else
                    {
                        return 0;
                    }

                }
            }
        }

        /// <summary>
        /// 验证备份文件合法性
        /// </summary>
        /// <param name="backupPath">备份文件夹</param>
        /// <returns></returns>
        private bool VerifyBackupValidity(string backupPath)
        {
            // Stricter than JudgeIsBackupList: the folder must exist, have Manifest.mbdb or
            // Manifest.db, and have Info.plist specifically; Manifest.plist alone does not count.
            bool result = false;
            if (!string.IsNullOrEmpty(backupPath) && Directory.Exists(backupPath))
            {
                if (File.Exists(Path.Combine(backupPath, "Manifest.mbdb")) || File.Exists(Path.Combine(backupPath, "Manifest.db")))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                if (result)
                {
                    if (File.Exists(Path.Combine(backupPath, "Info.plist")))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Called after a restore error; it needs the main window and its main control view model,
        /// otherwise nothing is reset.
        /// </summary>
        public void StartOverCommandMethod()
        {
            ProgramCaches programCach = ProgramCaches.CreateInstence();
            if (programCach.MainWindowVM != null)
            {
                MainWindowViewModel mainWindowVM = programCach.MainWindowVM;
                if (mainWindowVM.MainControlVM != null)
                {
                    programCach.IsProcess = false;
                    programCach.DisableMainNavBtn(ScanEnum.Restore, true);
                    mainWindowVM.MainControlVM.StartOvertToHomeView();

                    // Caches are cleaned per device serial; with no phone, an empty serial is
                    // passed.
                    string deviceSerialNumber = _iPhone != null ? _iPhone.SerialNumber : "";

                    mainWindowVM.CleanProgramCaches(deviceSerialNumber);
                }
            }
        }

        /// <summary>
        /// 删除备份操作
        /// </summary>
        /// <param name="restoreDataVm">删除的目标备份行数据</param>
        private void DeleteBackupFolder(BackupDataModel restoreDataVm)
        {
            // Deletion happens only after the user confirms; the analytics event is sent before
            // the row is checked for null.
            if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Restore_DelBackup"), ButtonType.YesNO))
            {
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Restore, ActionEnum.Delete, "0");
                if (restoreDataVm != null)
                {
                    DeleteBackupFiles(restoreDataVm);
                }
            }
        }

        /// <summary>
        /// 删除备份文件
        /// </summary>
        /// <param name="restorevm">备份行数据</param>
        private void DeleteBackupFiles(BackupDataModel restorevm)
        {
            // Roaming companion copies are deleted synchronously first; then the backup folder
            // itself is deleted on a background task, and the row leaves its list afterwards.
            string folderPath = restorevm.FolderPath;
            if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
            {
                string currDeviceUUID = "";
                string backupGUID = "";
                string backupDate = "";
                //通过备份目录获取当前设备的UUID
                GetBackupDeviceUUIDOrGUID(folderPath, ref currDeviceUUID, ref backupGUID, ref backupDate);
                // Without a UUID in Info.plist, no companion copies are looked for, but the backup
                // folder is still deleted.
                if (!string.IsNullOrEmpty(currDeviceUUID))
                {
                    //获取同设备UUID的设备路径
                    var verifyFilePathSet = GetVerifyFilePathSet(currDeviceUUID);
                    //获取最新DeviceBackup备份路径备份数据
                    var compareBackup = GetRoamingDirectoryPath(verifyFilePathSet, folderPath, backupGUID, backupDate);
                    // The backup folder path fills the GetRoamingDirectoryPath parameter named
                    // deviceUUID, which that method only checks for being non-empty.
                    if (compareBackup != null && !string.IsNullOrEmpty(compareBackup.BackupPath))
                    {
                        DeleteRoamingBackupFiles(compareBackup);
                    }
                    else
                    {
                        //如果比较备份数据为空，则认为跟当前设备不相同，需要通过备份文件存在情况进行备份
                        var backupPathList = GetBackupDeviceRelevantFiles(verifyFilePathSet);
                        // With no GUID-and-date match, every companion candidate for the UUID is
                        // deleted, through the list built by GetBackupDeviceRelevantFiles.
                        if (backupPathList != null && backupPathList.Count > 0)
                        {
                            foreach (var item in backupPathList)
                            {
                                DeleteRoamingBackupFiles(item);
                            }
                        }
                    }
                }
                // The row is removed through the dispatcher only after the folder deletion
                // returns, so it stays visible while files are being removed.
                Task tempTask= Task.Factory.StartNew(() =>
                {
                    ToolsHelperView.DeleteFolder(folderPath);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (restorevm.RestoreCategory == DeviceCategory.CurrDevice)
                        {
                            CurrDeviceBackupList.Remove(restorevm);
                        }
                        else
                        {
                            OtherDeviceBackupList.Remove(restorevm);
                        }
                    }));
                });
            }
        }


        /// <summary>
        /// 通过备份目录获取当前设备的UUID，GUID
        /// </summary>
        /// <param name="folderPath">备份目录</param>
        /// <returns></returns>
        private  void GetBackupDeviceUUIDOrGUID(string folderPath, ref string DeviceUUID, ref string GUID,ref string backupDate)
        {
            // Each ref output is written only when its key is present; otherwise it keeps the
            // caller's value, which is an empty string at both call sites.
            if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
            {
                var infoPath = Path.Combine(folderPath, "Info.plist");
                if (File.Exists(infoPath))
                {
                    object tempInfo = null;
                    try
                    {
                        tempInfo = PListReadWrite.readPlist(infoPath);
                    }
                    catch(Exception tryEx)
                    {
                        LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                    }
                   
                    if (tempInfo != null)
                    {
                        Dictionary<string, object> tempPlist = tempInfo as Dictionary<string, object>;
                        if (tempPlist != null && tempPlist.Count > 0)
                        {
                            if (tempPlist.ContainsKey("Unique Identifier"))
                            {
                                // The Unique Identifier value is the string later lowercased and
                                // searched for in roaming folder paths.
                                DeviceUUID = tempPlist["Unique Identifier"] != null ? tempPlist["Unique Identifier"].ToString() : "";
                            }

                            if (tempPlist.ContainsKey("GUID"))
                            {
                                GUID = tempPlist["GUID"] != null ? tempPlist["GUID"].ToString() : "";
                            }

                            if (tempPlist.ContainsKey("Last Backup Date"))
                            {
                                object temp = tempPlist["Last Backup Date"];
                                if (temp != null)
                                {
                                    // The date is reduced to a culture-formatted short date, so
                                    // CompareToGUID, which formats its date the same way, matches
                                    // by calendar day only.
                                    DateTime backDate = Convert.ToDateTime(temp);
                                    backupDate = backDate.ToShortDateString();
                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    LogMessager.WriteInfo("Info.plist File Not Exist!");
                }
            }
            else
            {
                LogMessager.WriteInfo("Backup Device Directory Not Exist!");
            }

        }

        /// <summary>
        /// 获取iTunes备份路径和DeviceBackup备份路径
        /// </summary>
        /// <param name="deviceUUID">设备唯一标识UUID</param>
        /// <returns></returns>
        private List<string> GetVerifyFilePathSet(string deviceUUID)
        {
            // Always returns a list, never null; it is empty when the roaming folder is missing,
            // unreadable or has no match.
            List<string> tempLsVerifyPath = new List<string>();

            string deviceBackupPath = Path.Combine(ToolsHelperView.GetRoamingCatalogue(), @"DeviceBackup\Backup");//备份路径
            if (!string.IsNullOrEmpty(deviceBackupPath) && Directory.Exists(deviceBackupPath))
            {
                string[] deviceFolders = null;
                try
                {
                    deviceFolders = Directory.GetDirectories(deviceBackupPath);
                }
                catch(Exception tryEx)
                {
                    deviceFolders = null;
                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                }
                if (deviceFolders != null && deviceFolders.Length > 0)
                {
                    foreach (var itemFiler in deviceFolders)
                    {
                        // The UUID is lowercased but the folder path is not, so matching is
                        // case-sensitive against lowercase text. For example, UUID "AB12" matches
                        // "...\ab12-x" but not "...\AB12-x".
                        if (!string.IsNullOrEmpty(itemFiler) && itemFiler.Contains(deviceUUID.ToLower()))
                        {
                            tempLsVerifyPath.Add(itemFiler);
                        }
                    }
                    LogMessager.WriteInfo("Verify File Path List:" + tempLsVerifyPath.Count);
                }
            }
            else
            {
                LogMessager.WriteInfo("Contoso Device Backup Not Exist!");
            }

            return tempLsVerifyPath;
        }

        /// <summary>
        /// 到漫游检测目录下获取最新的备份目录
        /// </summary>
        /// <param name="verifyPathList">需要检查的备份目录</param>
        /// <returns></returns>
        private CompareBackupData GetRoamingDirectoryPath(List<string> verifyPathList, string deviceUUID, string backupGUID,string date)
        {

            CompareBackupData tempCompModel = null;
            if (verifyPathList != null && verifyPathList.Count > 0)
            {
                // Both strings must be non-empty; the first candidate whose Info.plist matches the
                // GUID and date wins, and its folder becomes BackupPath.
                if (!string.IsNullOrEmpty(deviceUUID) && !string.IsNullOrEmpty(backupGUID))
                {
                    foreach (var itemPath in verifyPathList)
                    {
                        if (!string.IsNullOrEmpty(itemPath))
                        {
                            string filePath = Path.Combine(itemPath, "Info.plist");
                            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                            {
                                //记录备份时间
                                tempCompModel = CompareToGUID(filePath, backupGUID,date);
                                if (tempCompModel != null)
                                {
                                    tempCompModel.BackupPath = itemPath;
                                    break;
                                }
                            }
                        }
                    }
                   
                }
                else
                {
                    LogMessager.WriteInfo("Device UUID Or Backup GUID Is Null");
                }
            }

            return tempCompModel;
        }

        /// <summary>
        /// 比较文件中的GUID
        /// </summary>
        /// <param name="infoPath">Info.plist文件路径</param>
        /// <param name="GUID">备份GUID</param>
        /// <returns></returns>
        private CompareBackupData CompareToGUID(string infoPath, string GUID,string date)
        {
            // Returns a result only when the plist's GUID equals the given GUID exactly and its
            // last backup date falls on the same short-date string; in every other case it returns
            // null.
            CompareBackupData comModel = null;
            if (!File.Exists(infoPath))
            {
                return null;
            }
            object tempInfo = null;
            try
            {
                tempInfo = PListReadWrite.readPlist(infoPath);
            }
            catch(Exception tryEx)
            {
                tempInfo = null;
                LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
            }
            
            if (tempInfo != null)
            {
                Dictionary<string, object> tempPlist = tempInfo as Dictionary<string, object>;
                if (tempPlist != null && tempPlist.Count > 0)
                {
                    if (tempPlist.ContainsKey("GUID"))
                    {
                        string tempGUID = tempPlist["GUID"] != null ? tempPlist["GUID"].ToString() : "";
                        if (GUID == tempGUID)
                        {
                            if (tempPlist.ContainsKey("Last Backup Date"))
                            {
                                try
                                {
                                    object temp = tempPlist["Last Backup Date"];
                                    if (temp != null)
                                    {
                                        DateTime backupDate = Convert.ToDateTime(temp);
                                        // Only the calendar day is compared. For example, two
                                        // backups of the same GUID taken on one day both match,
                                        // and the first candidate in folder order wins.
                                        if (backupDate.ToShortDateString() == date)
                                        {
                                            long timeZone = _iPhone.DeviceBaseInfo.TimeZoneOffset;//设备TimeZone为负值
                                            // The result carries only the shifted date; BackupTick
                                            // is not set here, and the caller fills BackupPath.
                                            comModel = new CompareBackupData();
                                            comModel.BackupDateTime = backupDate.AddSeconds(timeZone);
                                        }
                                    }
                                }
                                catch(Exception tryEx)
                                {
                                    LogMessager.Write($"StackTrace:{tryEx.StackTrace}---Message:{tryEx.Message}", LogMessager.LogMessageType.Error);
                                    comModel = null;
                                }

                            }
                        }
                    }
                }
            }
            return comModel;
        }

        /// <summary>
        /// 获取当前设备复制到DeviceBackup目录的相关备份文件
        /// </summary>
        /// <param name="backupPathList">DeviceBackup目录的备份路径</param>
        /// <returns></returns>
        private List<CompareBackupData> GetBackupDeviceRelevantFiles(List<string> backupPathList)
        {
            // Returns null when the input list is empty or the iTunes path is empty; otherwise
            // returns one entry for each existing roaming folder with a non-empty name.
            List<CompareBackupData> compareBackupList = null;
            if (backupPathList != null && backupPathList.Count > 0)
            {
                var tempPath = ToolsHelperView.GetiTunesBackupPath();
                if (!string.IsNullOrEmpty(tempPath))
                {
                    var itunesFolder = Directory.GetDirectories(tempPath);//获取备份目录文件夹
                    compareBackupList = new List<CompareBackupData>();
                    foreach (var itemPath in backupPathList)
                    {
                        if (!string.IsNullOrEmpty(itemPath) && Directory.Exists(itemPath))
                        {
                            var dInfo = new DirectoryInfo(itemPath);
                            string folderName = dInfo.Name;
                            if (!string.IsNullOrEmpty(folderName))
                            {
                                // Compares each iTunes folder's parent path, from
                                // Path.GetDirectoryName, with the roaming folder's name; when
                                // nothing compares equal, the roaming folder itself becomes the
                                // entry.
                                var folderItems = itunesFolder.Where(a => Path.GetDirectoryName(a) == folderName);
                                if (folderItems == null || folderItems.Count() == 0)
                                {
                                    CompareBackupData cModel = new CompareBackupData();
                                    cModel.BackupPath = itemPath;
                                    compareBackupList.Add(cModel);
                                }
                                else
                                {
                                    CompareBackupData cModel = new CompareBackupData();
                                    cModel.BackupPath = folderItems.First();
                                    compareBackupList.Add(cModel);
                                }
                            }
                        }
                    }
                }
            }
            return compareBackupList;
        }

        /// <summary>
        /// 删除漫游备份目录和themobile目录相关文件夹
        /// </summary>
        /// <param name="CompareItem">符合最大时间的备份,或者最符合的备份</param>
        private void DeleteRoamingBackupFiles(CompareBackupData CompareItem)
        {
            // Builds up to four folders to delete: the given backup, its copy under
            // DeviceBackup\Restore, and two folders under EasyLoseFiles. The last three are built
            // only when the backup's Info.plist gives a serial number.
            var backupPath = CompareItem != null ? CompareItem.BackupPath : "";
            string phoneCleanBackupPath = "";
            string themobileBackupPath = "";
            string easyloseFolderPath = "";
            if(!string.IsNullOrEmpty(backupPath))
            {
                var roamPath = ToolsHelperView.GetRoamingCatalogue();
                if (!string.IsNullOrEmpty(roamPath))
                {
                    var roamingRestorePath = Path.Combine(Path.Combine(roamPath, "DeviceBackup"), "Restore");
                    //获取当前备份的序列号，用于和文件夹进行比较拼接EasyLoseFiles相关路径
                    var serialNumber = GetDeviceSerialNumber(backupPath);
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        themobileBackupPath="";
                        LogMessager.WriteInfo("DeleteRoamingBackupFiles SerialNumber isNull");
                    }
                    else
                    {
                        //获取备份路径文件夹名称
                        var folderName = Path.GetFileName(backupPath);
                        if (!string.IsNullOrEmpty(folderName))
                        {
                            phoneCleanBackupPath = Path.Combine(roamingRestorePath, folderName);
                            var tempEasyPath = Path.Combine(roamPath, "EasyLoseFiles");
                            
                            easyloseFolderPath = Path.Combine(tempEasyPath, folderName);
                            // The part before the first hyphen is replaced with the serial from
                            // Info.plist, everywhere that text appears in the name. For example,
                            // "X1-abc" with serial "S9" becomes "S9-abc" under EasyLoseFiles.
                            if (folderName.Contains("-"))
                            {
                                var tempArray = folderName.Split(new char[] { '-' });
                                if (tempArray.Length > 0)
                                {
                                    var temLostSerialNumber = tempArray[0];
                                    folderName = folderName.Replace(temLostSerialNumber, serialNumber);
                                    themobileBackupPath = Path.Combine(tempEasyPath, folderName);
                                }
                                else
                                {
                                    themobileBackupPath="";
                                    LogMessager.WriteInfo("DeleteRoamingBackupFiles Split FolderName Error");
                                }
                            }
                            else
                            {
                                // A name without a hyphen maps to a folder named just by the
                                // serial.
                                folderName = serialNumber;
                                themobileBackupPath = Path.Combine(tempEasyPath, folderName);
                            }
                        }
                    }
                }
            }

            // Each folder is deleted only if it exists; the backup path is deleted even when no
            // serial was found.
            if (!string.IsNullOrEmpty(backupPath) && Directory.Exists(backupPath))
            {
                ToolsHelperView.DeleteFolder(backupPath);
            }
            if (!string.IsNullOrEmpty(phoneCleanBackupPath) && Directory.Exists(phoneCleanBackupPath))
            {
                ToolsHelperView.DeleteFolder(phoneCleanBackupPath);
            }
            if (!string.IsNullOrEmpty(themobileBackupPath) && Directory.Exists(themobileBackupPath))
            {
                ToolsHelperView.DeleteFolder(themobileBackupPath);
            }
            if (!string.IsNullOrEmpty(easyloseFolderPath) && Directory.Exists(easyloseFolderPath))
            {
                ToolsHelperView.DeleteFolder(easyloseFolderPath);
            }
        }


        /// <summary>
        /// 获取备份路径中设备序列号
        /// </summary>
        /// <param name="backupPath">备份路径</param>
        /// <returns></returns>
        private string GetDeviceSerialNumber(string backupPath)
        {
            // Returns an empty string when the folder or Info.plist is missing, the plist cannot
            // be read, or it has no "Serial Number" key.
            string serial = "";
            if (Directory.Exists(backupPath))
            {
                var infoPath = Path.Combine(backupPath, "Info.plist");
                if (File.Exists(infoPath))
                {
                    object temPlist =null;
                    try
                    {
                        temPlist = PListReadWrite.readPlist(infoPath);
                    }
                    catch(Exception tryEx)
                    {
                        serial = "";
                        LogMessager.WriteInfo($"Exception:{tryEx.ToString()}");
                    }
                    
                    if (temPlist != null && temPlist is Dictionary<string, object>)
                    {
                        Dictionary<string, object> tempPlist = temPlist as Dictionary<string, object>;
                        if (tempPlist != null && tempPlist.Count > 0)
                        {
                            if (tempPlist.ContainsKey("Serial Number"))
                            {
                                serial = tempPlist["Serial Number"] != null ? tempPlist["Serial Number"].ToString() : "";
                            }
                        }
                    }
                }
            }

            return serial;
        }

        /// <summary>
        /// 刷新界面资源
        /// </summary>
        public void RefreshViewResource()
        {
            // Clearing and re-adding the same rows makes bound items controls regenerate their
            // item containers, so per-row text is produced again from the current resources.
            if (CurrDeviceBackupList != null && CurrDeviceBackupList.Count > 0)
            {
                var tempList = CurrDeviceBackupList.ToList();
                CurrDeviceBackupList.Clear();
                foreach (var itemData in tempList)
                {
                    CurrDeviceBackupList.Add(itemData);
                }
            }
            if (OtherDeviceBackupList != null && OtherDeviceBackupList.Count>0)
            {
                var tempList = OtherDeviceBackupList.ToList();
                OtherDeviceBackupList.Clear();
                foreach (var itemData in tempList)
                {
                    OtherDeviceBackupList.Add(itemData);
                }
            }
            
            //跟新当前设备Label
            if (!string.IsNullOrEmpty(_currDeviceName))
            {
                // The first list title is formatted again with the stored device name, but only
                // after a current-device scan has set that name.
                var tempValue = LangResManager.GetResourceValue("IMB_Restore_Title_1");
                CurrDeviceBackupName = string.Format(tempValue, _currDeviceName);
            }
            if (!string.IsNullOrEmpty(OtherDeviceNameKey))
            {
                OtherDeviceBackupName = LangResManager.GetResourceValue(OtherDeviceNameKey);
            }
            if (RestoreDataInstence != null)
            {
                // Column headers live on the control, so the control refreshes them itself once it
                // has been assigned.
                RestoreDataInstence.UpdateListColumnHeadName();
            }
        }
        #endregion
    }
}
