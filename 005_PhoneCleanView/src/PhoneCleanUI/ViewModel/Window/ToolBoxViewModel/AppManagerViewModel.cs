/*
 * Lists the apps on a connected device and runs batch uninstall and reinstall of the selected ones
 * for a WPF view. LoadApps reads the app list on a background thread, joins it with size data read
 * from the device agent, and adds rows to AppInfoList on the dispatcher. The commands and the
 * single-app methods confirm with the user, mark rows as busy, set isoperating and pass
 * ApplicationEntry lists to a new AppRemove or AppReinstall object. Handlers on that object find
 * the active row by app key and update it on the dispatcher. The all-complete handler detaches
 * them and clears isoperating so another batch can start.
 */
using ImobiePodLib;
using ImobiePodLib.Transfer.AppOperate;
using IPhoneConnector;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.ViewModel.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using ImobiePodLib.Applications;
using System.Windows.Input;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// View model behind the app manager screen; every change to AppInfoList and to row state is
    /// routed through Application.Current.Dispatcher, because the collection and the rows are bound
    /// to WPF controls.
    /// </summary>
    public class AppManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// Device handle passed to the constructor; LoadApps and both batch operations depend on it
        /// and read its serial number, version and app manager.
        /// </summary>
        private IPod ipod;
        /// <summary>
        /// The file-system provider of ipod, cast to IPhone; it is null when ipod is null or the
        /// provider is another type, and LoadApps then returns without loading.
        /// </summary>
        private IPhone iphone;
        /// <summary>
        /// Remover for the most recent uninstall batch; DeleteApp replaces it each time, and it is
        /// kept so CancelOperate can reach it.
        /// </summary>
        private AppRemove appremove;
        /// <summary>
        /// Row that the running uninstall is working on, set by appremove_BegainOneAppEvent and
        /// cleared to null when the batch finishes.
        /// </summary>
        private AppInfo currentinfo;
        private AppReinstall appreinstall;
        /// <summary>
        /// Row that the running reinstall is working on; it plays the same role for the reinstall
        /// handlers that currentinfo plays for the uninstall handlers.
        /// </summary>
        private AppInfo currentReinstallinfo;
        /// <summary>
        /// Guards against overlapping batches: it is set before a remove or reinstall starts and
        /// cleared only by the matching all-complete handler, and while it is true every entry
        /// point shows the busy notice instead of starting.
        /// </summary>
        public  bool isoperating=false;
        #region    绑定属性
        private ObservableCollection<AppInfo> _appInfoList;
        private bool _baseChecked;
        private string _tipsMessage="";
        private WaitViewModel _waitVM;
        /// <summary>
        /// Starts as default(Visibility), which is Visible, so the wait area shows until LoadApps
        /// finds at least one app.
        /// </summary>
        private Visibility _waitVisible;
        /// <summary>
        /// Action buttons stay collapsed until LoadApps has added rows.
        /// </summary>
        private Visibility _buttonVisible = Visibility.Collapsed;
        public ObservableCollection<AppInfo> AppInfoList
        {
            get { return _appInfoList; }
            set 
            { 
                _appInfoList = value;
                OnPropertyChanged("AppInfoList");
            }
        }
        public bool BaseChecked
        {
            get { return _baseChecked; }
            set 
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        public string TipsMessage
        {
            get { return _tipsMessage; }
            set 
            { 
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }
        public WaitViewModel WaitVM
        {
            get { return _waitVM; }
            set 
            { 
                _waitVM = value;
                OnPropertyChanged("WaitVM");
            }
        }

        public Visibility WaitVisible
        {
            get { return _waitVisible; }
            set 
            { 
                _waitVisible = value;
                OnPropertyChanged("WaitVisible");
            }
        }
        public Visibility ButtonVisible
        {
            get { return _buttonVisible; }
            set { 
                _buttonVisible = value;
                OnPropertyChanged("ButtonVisible");
            }
        }
        #endregion

        public AppManagerViewModel(IPod ipod)
        {
            this.ipod = ipod;
            if(ipod!=null)
            {
                // The as cast yields null instead of throwing when the provider is not an IPhone.
                this.iphone = ipod.FileSystem.GetProvider() as IPhone;
            }
            if(AppInfoList==null)
            {
                AppInfoList = new ObservableCollection<AppInfo>();
            }
        }
        #region    命令声明
        private ICommand _reistallCommand;
        private ICommand _unistallCommand;
        public ICommand ReistallCommand
        {
            get
            {
                return new RelayCommand((param) => {
                        ReistallMethod();
                });
            }
            set { _reistallCommand = value; }
        }
        public ICommand UnistallCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    UnistallMethod();
                });
            }
            set { _unistallCommand = value; }
        }
        #endregion
        #region    方法实现
        #region    加载应用程序
        /// <summary>
        /// Both ipod and iphone must be non-null, or the method returns with the list untouched and
        /// no thread started.
        /// </summary>
        public void LoadApps()
        {
            if(ipod==null)
            {
                return;
            }
            if(iphone==null)
            {
                return;
            }
            // Cleared on the calling thread before the worker starts, so a reload never appends to
            // old rows.
            AppInfoList.Clear();
            // Device reads run on a separate thread so the UI stays responsive; only collection
            // and property changes are sent back through the dispatcher.
            Thread getAppInfoData=new Thread(()=> {
                List<ApplicationEntry> appentries = null;
                List<ApplicationEntry> result = null;
                if(ipod!=null)
                {
                    appentries = ipod.ApplicationManager.ParseAppList();
                    if(appentries!=null)
                    {
                        // The list returned by StartVerifyApp, not the parsed list, decides which
                        // apps get rows.
                        VerifyAppInfo verifyapp = new VerifyAppInfo(ipod);
                       result = verifyapp.StartVerifyApp(appentries);
                        appentries.Clear();
                    }
                }
                if(result!=null && result.Count()>0)
                {
                    // Agent data is a dictionary keyed by app key; a null result becomes an empty
                    // dictionary, so no app matches and no row is added.
                    Dictionary<string, object> datasource = iphone.AgentReadAppsInfo();
                    if(datasource==null)
                    {
                        datasource = new Dictionary<string, object>();
                    }
                    foreach (var item in result)
                    {
                        // Apps without an entry in the agent data get no row at all.
                        if (datasource.ContainsKey(item.AppKey))
                        {
                            AppInfo appItem = new AppInfo(item);
                            object obj = datasource[item.AppKey];
                            if (obj != null)
                            {
                                Dictionary<string, object> dicValue = obj as Dictionary<string, object>;
                                if (dicValue.ContainsKey("StaticDiskUsage"))
                                {
                                    // The casts unbox, so the stored values must be boxed longs; a
                                    // null value maps to 0, and a missing key leaves the size at
                                    // its default.
                                    appItem.AppSize = dicValue["StaticDiskUsage"] != null ? (long)dicValue["StaticDiskUsage"] : 0;
                                }
                                if (dicValue.ContainsKey("DynamicDiskUsage"))
                                {
                                    appItem.DocumentSize = dicValue["DynamicDiskUsage"] != null ? (long)dicValue["DynamicDiskUsage"] : 0;
                                }
                            }
                            // The BitmapImage is created and the row added inside the dispatcher
                            // call, because WPF images and the bound ObservableCollection belong
                            // to the UI thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (item.AppIcon != null && item.AppIcon.Length > 0)
                                {
                                    appItem.AppIcon = ImageHelper.GetUserAppIconBitMap(item.AppIcon);
                                }
                                else
                                {
                                    // Apps without icon bytes get the packaged default image.
                                    appItem.AppIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ToolBoxImage/AppImage/app_default2.png"));
                                }
                                AppInfoList.Add(appItem);
                            }));
                        }
                    }
                    // Once rows exist, the status text is set, the wait area hides and the action
                    // buttons show; with no rows the wait view model shows its no-data message and
                    // WaitVisible is left unchanged.
                    if (AppInfoList.Count > 0)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            string unit = "";
                            // Two resource keys are picked by count: text_id_253 for more than one
                            // app and text_id_252 otherwise; either is formatted with the count,
                            // e.g. 7 apps give text_id_253 formatted with 7.
                            if (AppInfoList.Count > 1)
                            {
                                unit = LanguageResManager.GetResourceValue("text_id_253");
                            }
                            else
                            {
                                unit = LanguageResManager.GetResourceValue("text_id_252");
                            }
                            TipsMessage = string.Format(unit, AppInfoList.Count);
                            WaitVisible = Visibility.Collapsed;
                            ButtonVisible = Visibility.Visible;
                        }));
                    }
                    else
                    {
                        if(WaitVM!=null)
                        {
                            WaitVM.SetNoDataMessage(ToolboxViewType.AppClean);
                        }
                    }
                }
                else
                {
                    if (WaitVM != null)
                    {
                        WaitVM.SetNoDataMessage(ToolboxViewType.AppClean);
                    }
                }
            });
            getAppInfoData.Start();
        }
        #endregion
        #region 应用数据扫描版本检查
        /// <summary>
        /// Returns true only when the device version is below 8.3; otherwise it shows the
        /// not-supported message itself and returns false. Example: "7.1.2" gives true, "9.0" gives
        /// false with a message. ipod must be non-null, and its version string must parse as a
        /// Version with at least major and minor parts, or the Version constructor throws.
        /// </summary>
        private bool CheckIsScanAppData(IPod ipod)
        {
            bool IsScanAppData = true;
            string build = ipod.DeviceInfo.Version;
            Version version38 = new Version("8.3");
            Version versionsys = new Version(build);
            if (versionsys >= version38)
            {
                IsScanAppData = false;
            }
            if (IsScanAppData == false)
            {
                string mess = LanguageResManager.GetResourceValue("phoneclean_ios_notsupport");
                ToolsHelpeView.OpenMessageWindow(mess, ButtonType.Ok);
            }
            return IsScanAppData;
        }
        #endregion
        #region    应用程序重装
        /// <summary>
        /// Batch reinstall for every selected row: a busy batch shows the busy notice, an empty
        /// selection shows text_id_219, and otherwise the version check and the OK/Cancel
        /// confirmation both must pass before anything starts.
        /// </summary>
        private void ReistallMethod()
        {
            if(isoperating==false)
            {
                List<AppInfo> datasource = AppInfoList.Where(app => app.IsSelected == true).ToList();
                List<ApplicationEntry> selectedapps=new List<ApplicationEntry>();
                if (datasource!=null && datasource.Count()>0)
                {
                    if (!CheckIsScanAppData(ipod))
                    {
                        return;
                    }
                    string mess = LanguageResManager.GetResourceValue("text_id_276");
                    bool isres=PopNoticeWindow(mess,ButtonType.OkCancel);
                    if(isres==true)
                    {
                         // The flag is raised before rows are marked and before the batch starts,
                         // so a second click during setup already sees the busy state.
                         isoperating=true;
                        foreach (AppInfo item in datasource)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                              {
                                  item.ProgressBarVisibility = Visibility.Visible;
                                  item.UninstallBTVisibility = Visibility.Hidden;
                                  item.ProgressState = LanguageResManager.GetResourceValue("text_id_419");
                              }));
                            // Each row keeps its original ApplicationEntry, and that entry is what
                            // the reinstall object works on.
                            selectedapps.Add(item._applicationEntry);
                        }
                        ReinstallApp(selectedapps);
                    }
                }
                else
                {
                    PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_219"), ButtonType.Ok);
                }
            }
            else
            {
                PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_419"), ButtonType.Ok);
            }
        }
        /// <summary>
        /// Single-row reinstall: unlike the batch path it asks for no confirmation, but it still
        /// applies the version check and the busy guard.
        /// </summary>
        public void ReistallSingleApp(AppInfo appinfo)
        {
            if(isoperating==false)
            {
                if (!CheckIsScanAppData(ipod))
                {
                    return;
                }
                isoperating=true;
                List<ApplicationEntry> appentries = new List<ApplicationEntry>();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    appinfo.ProgressBarVisibility = Visibility.Visible;
                    appinfo.UninstallBTVisibility = Visibility.Hidden;
                    appinfo.ProgressState = LanguageResManager.GetResourceValue("text_id_419");
                }));
                appentries.Add(appinfo._applicationEntry);
                ReinstallApp(appentries);
            }
            else
            {
                PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_419"), ButtonType.Ok);
            }
        }
        /// <summary>
        /// A new AppReinstall is created for each batch, keyed by the device serial number.
        /// Handlers are attached before startProgress, so no event raised at start is missed.
        /// </summary>
        private void ReinstallApp(List<ApplicationEntry> appentries)
        {
            appreinstall = new AppReinstall(ipod.DeviceInfo.SerialNumber, appentries);
            RegisterInstall();
            appreinstall.startProgress();
        }
        /// <summary>
        /// Adds the four handlers; appreinstall_AppAllCompleteEvent removes the same four, so each
        /// reinstall object holds them only for one batch.
        /// </summary>
        private void RegisterInstall()
        {
            appreinstall.AppAllCompleteEvent += new AbstractProgress.AppAllCompleteHandle(appreinstall_AppAllCompleteEvent);
            appreinstall.AppProgressMessageEvent += new AbstractProgress.AppProgressMessageHandle(appreinstall_AppProgressMessageEvent);
            appreinstall.AppCompleteEvent += new AbstractProgress.AppCompleteHandle(appreinstall_AppCompleteEvent);
            appreinstall.BegainOneAppEvent += new AbstractProgress.BegainOneAppHandler(appreinstall_BegainOneAppEvent);
        }

        /// <summary>
        /// Updates only the row named by currentReinstallinfo; progress that arrives before
        /// BegainOneAppEvent has picked a row is dropped.
        /// </summary>
        private void appreinstall_AppProgressMessageEvent(int percentComplete, string status, double totalPercent)
        {
            if(currentReinstallinfo!=null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    // percentComplete is an int, so multiplying by 100 and dividing by 100 returns
                    // the same whole number, e.g. 45 becomes 4500 and then 45.
                    currentReinstallinfo.ProgressValue = (int)(percentComplete * 100) / 100;
                    string str = LanguageResManager.GetResourceValue("text_id_421");
                    currentReinstallinfo.ProgressState = string.Format(str, percentComplete);                 
                }));
            }
        }

        private void appreinstall_AppAllCompleteEvent(string MessID, params object[] parms)
        {
            // Removing with a new delegate instance works because delegate equality compares
            // target and method, so this detaches the handlers that RegisterInstall added.
            appreinstall.AppAllCompleteEvent -= new AbstractProgress.AppAllCompleteHandle(appreinstall_AppAllCompleteEvent);
            appreinstall.AppProgressMessageEvent -= new AbstractProgress.AppProgressMessageHandle(appreinstall_AppProgressMessageEvent);
            appreinstall.AppCompleteEvent -= new AbstractProgress.AppCompleteHandle(appreinstall_AppCompleteEvent);
            appreinstall.BegainOneAppEvent -= new AbstractProgress.BegainOneAppHandler(appreinstall_BegainOneAppEvent);
            // Cleared directly on the calling thread, while the row reference is cleared through
            // the dispatcher.
            isoperating = false;
            Application.Current.Dispatcher.Invoke(new Action(() => 
              {
                  currentReinstallinfo = null;
              }));

        }

        /// <summary>
        /// Marks the current row at 100 percent and then leaves it in the list: its sizes are read
        /// again from the device, the uninstall button returns, and the progress bar hides.
        /// </summary>
        private void appreinstall_AppCompleteEvent(string MessID, ApplicationMode AppMode, string AppKey, bool IsLastDate, params object[] parms)
        {
            if(currentReinstallinfo!=null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        currentReinstallinfo.ProgressValue = 100;
                        string str = LanguageResManager.GetResourceValue("text_id_421");
                        currentReinstallinfo.ProgressState = string.Format(str, 100);
                        // The sleep runs inside the dispatcher callback, so it blocks the UI
                        // thread for one second before the row is reset.
                        Thread.Sleep(1000);
                        // The row is refreshed only if it is still in AppInfoList, for example
                        // after a reload has cleared the list.
                        if (AppInfoList.Contains(currentReinstallinfo))
                        {
                            RefreshAppSize(currentReinstallinfo);
                            currentReinstallinfo.UninstallBTVisibility = Visibility.Visible;
                            currentReinstallinfo.ProgressBarVisibility = Visibility.Hidden;
                        }
                    }));
            }
        }
        /// <summary>
        /// Finds the row for the app about to be processed by matching AppKey and takes the first
        /// match; if no row matches, the previous currentReinstallinfo stays in place.
        /// </summary>
        private void appreinstall_BegainOneAppEvent(string key)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<AppInfo> appinfolist = AppInfoList.Where(a => a.AppKey == key).ToList();
                if (appinfolist != null && appinfolist.Count() > 0)
                {
                    currentReinstallinfo = appinfolist.First();
                }
            }));
        }
        #endregion
        #region    应用程序卸载
        /// <summary>
        /// Sends SyncCancel to whichever worker objects exist; the fields keep their last instance
        /// after a batch ends, so an earlier worker can also receive the call.
        /// </summary>
        public void CancelOperate()
        {
            if(appreinstall!=null)
            {
                appreinstall.SyncCancel();
            }
            if(appremove!=null)
            {
                appremove.SyncCancel();
            }
        }
        /// <summary>
        /// Batch uninstall for selected rows. After confirmation,
        /// ConfigDataManage.FunctionExecuteVerfiy must allow the toolbox clean function; if it
        /// returns false, the buy-or-upgrade window opens and no row is touched.
        /// </summary>
        private void UnistallMethod()
        {
            if(isoperating==false)
            {
                List<AppInfo> datasource = AppInfoList.Where(app => app.IsSelected == true).ToList();
                List<ApplicationEntry> selectedapps = new List<ApplicationEntry>();
                if (datasource != null && datasource.Count() > 0)
                {
                    string mess = LanguageResManager.GetResourceValue("text_id_275");
                    bool isres = PopNoticeWindow(mess, ButtonType.OkCancel);
                    if(isres==true)
                    {
                        ConfigDataManage manage = ConfigDataManage.CreateInstence();
                        if(manage.FunctionExecuteVerfiy(FunctionType.Toolbox,VerifyType.Clean))
                        {
                            isoperating=true;
                            foreach (AppInfo item in datasource)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    item.ProgressBarVisibility = Visibility.Visible;
                                    item.UninstallBTVisibility = Visibility.Hidden;
                                    item.ProgressState = LanguageResManager.GetResourceValue("text_id_419");
                                }));
                                selectedapps.Add(item._applicationEntry);
                            }
                            DeleteApp(selectedapps); 
                        }
                        else
                        {
                            ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                        }

                    }
                }
                else
                {
                    PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_219"), ButtonType.Ok);
                }
            }
            else
            {
                PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_419"), ButtonType.Ok);
            }
        }
        /// <summary>
        /// Shows its own unowned dialog instead of going through PopNoticeWindow, and it sets
        /// isoperating before starting the batch. The all-complete handler clears the flag.
        /// </summary>
        public void UnistallSingleApp(AppInfo appinfo)
        {
            if(isoperating==false)
            {
                string unit = LanguageResManager.GetResourceValue("text_id_218");
                MessageViewModel vm = new MessageViewModel(unit, ButtonType.YesNO);
                MessageView diawindow = new MessageView();
                diawindow.DataContext = vm;
                diawindow.ShowDialog();
                if (vm.DiaResult != null && vm.DiaResult.Value == true)
                {
                    ConfigDataManage manage = ConfigDataManage.CreateInstence();
                    if (manage.FunctionExecuteVerfiy(FunctionType.Toolbox, VerifyType.Clean))
                    {
                        isoperating = true;
                        List<ApplicationEntry> selectedapps = new List<ApplicationEntry>();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            appinfo.ProgressBarVisibility = Visibility.Visible;
                            appinfo.UninstallBTVisibility = Visibility.Hidden;
                            appinfo.ProgressState = LanguageResManager.GetResourceValue("text_id_419");
                        }));
                        selectedapps.Add(appinfo._applicationEntry);
                        DeleteApp(selectedapps);
                    }
                    else
                    {
                        ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                    }
                }
            }
            else
            {
                PopNoticeWindow(LanguageResManager.GetResourceValue("text_id_419"), ButtonType.Ok);
            }
        }
        /// <summary>
        /// A new AppRemove is created for each batch with the device serial number, and handlers
        /// are attached before startProgress so no early event is missed.
        /// </summary>
        private void DeleteApp(List<ApplicationEntry> appentries)
        {
            appremove = new AppRemove(ipod.DeviceInfo.SerialNumber, appentries);
            Register();
            appremove.startProgress();
        }

        /// <summary>
        /// Adds the four uninstall handlers; appremove_AppAllCompleteEvent removes the same four
        /// when the batch finishes.
        /// </summary>
        private void Register()
        {
            appremove.AppAllCompleteEvent += new AbstractProgress.AppAllCompleteHandle(appremove_AppAllCompleteEvent);
            appremove.AppProgressMessageEvent += new AbstractProgress.AppProgressMessageHandle(appremove_AppProgressMessageEvent);
            appremove.AppCompleteEvent += new AbstractProgress.AppCompleteHandle(appremove_AppCompleteEvent);
            appremove.BegainOneAppEvent += new AbstractProgress.BegainOneAppHandler(appremove_BegainOneAppEvent);
        }
        /// <summary>
        /// Same scheme as the reinstall progress handler, but it formats with text_id_420 and
        /// writes to currentinfo.
        /// </summary>
        private void appremove_AppProgressMessageEvent(int percentComplete, string status, double totalPercent)
        {
            if (currentinfo != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        currentinfo.ProgressValue = (int)(percentComplete * 100) / 100;
                        string str = LanguageResManager.GetResourceValue("text_id_420");
                        currentinfo.ProgressState = string.Format(str, percentComplete);
                    }));
            }
        }

        /// <summary>
        /// Detaches all four handlers from this remover, clears the busy flag and, on the
        /// dispatcher, clears the current row.
        /// </summary>
        private void appremove_AppAllCompleteEvent(string MessID, params object[] parms)
        {
            appremove.AppAllCompleteEvent -= new AbstractProgress.AppAllCompleteHandle(appremove_AppAllCompleteEvent);
            appremove.AppProgressMessageEvent -= new AbstractProgress.AppProgressMessageHandle(appremove_AppProgressMessageEvent);
            appremove.AppCompleteEvent -= new AbstractProgress.AppCompleteHandle(appremove_AppCompleteEvent);
            appremove.BegainOneAppEvent -= new AbstractProgress.BegainOneAppHandler(appremove_BegainOneAppEvent);
            isoperating = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                currentinfo = null;
            }));
        }

        /// <summary>
        /// A finished uninstall removes the row from AppInfoList and recounts the selection among
        /// the remaining rows for the status text.
        /// </summary>
        private void appremove_AppCompleteEvent(string MessID, ApplicationMode AppMode, string AppKey, bool IsLastDate, params object[] parms)
        {
            if(currentinfo!=null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    currentinfo.ProgressValue = 100;
                    string str = LanguageResManager.GetResourceValue("text_id_420");
                    currentinfo.ProgressState = string.Format(str, 100);
                    if(AppInfoList.Contains(currentinfo))
                    {
                        AppInfoList.Remove(currentinfo);
                        string showbaserecord = "";
                        // Example: three rows were selected and one is removed, so two selected
                        // rows remain and text_id_253 is formatted with 2. With one or zero left,
                        // text_id_252 is formatted with that count.
                        var query = AppInfoList.Where(item=>item.IsSelected==true);
                        if(query!=null && query.Count()>0)
                        {
                            if(query.Count()>1)
                            {
                                showbaserecord = LanguageResManager.GetResourceValue("text_id_253");
                                 TipsMessage = string.Format(showbaserecord, query.Count());
                            }
                            else
                            {
                                showbaserecord = LanguageResManager.GetResourceValue("text_id_252");
                                TipsMessage = string.Format(showbaserecord, query.Count());
                            }
                        }
                        else
                        {
                            showbaserecord = LanguageResManager.GetResourceValue("text_id_252");
                            TipsMessage = string.Format(showbaserecord, query.Count());
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Picks the uninstall target row the same way appreinstall_BegainOneAppEvent does, and
        /// also keeps the old row when no AppKey matches.
        /// </summary>
        private void appremove_BegainOneAppEvent(string key)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<AppInfo> appinfolist = AppInfoList.Where(a => a.AppKey == key).ToList();
                if(appinfolist!=null && appinfolist.Count()>0)
                {
                    currentinfo = appinfolist.First();
                }
            }));
        }

        /// <summary>
        /// Reads the agent data again and overwrites AppSize and DocumentSize for one row. Nothing
        /// changes when the app key is missing, the entry is not a dictionary or it is empty.
        /// </summary>
        private void RefreshAppSize(AppInfo app)
        {
            if (AppInfoList == null)
            {
                return;
            }
            if (app != null && iphone != null)
            {
                Dictionary<string, object> datasource = iphone.AgentReadAppsInfo();
                if(datasource==null)
                {
                    datasource = new Dictionary<string, object>();
                }
                if (datasource.ContainsKey(app.AppKey))
                {
                    Dictionary<string, object> dicValue = datasource[app.AppKey] as Dictionary<string, object>;
                    if (dicValue != null && dicValue.Count > 0)
                    {
                        if (dicValue.ContainsKey("StaticDiskUsage"))
                        {
                            // Same unboxing rule as in LoadApps: stored values must be boxed
                            // longs, and null maps to 0.
                            app.AppSize = dicValue["StaticDiskUsage"] != null ? (long)dicValue["StaticDiskUsage"] : 0;
                        }
                        if (dicValue.ContainsKey("DynamicDiskUsage"))
                        {
                            app.DocumentSize = dicValue["DynamicDiskUsage"] != null ? (long)dicValue["DynamicDiskUsage"] : 0;
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Shows a modal message owned by the main window when one is registered, and returns the
        /// user's choice. An empty or null message shows nothing and returns false.
        /// </summary>
        public bool PopNoticeWindow(string message,ButtonType buttonType)
        {
            bool IsSelect = false;
            if (string.IsNullOrEmpty(message) == false)
            {
                MessageViewModel messageVM = new MessageViewModel(message, buttonType);
                MessageView messageWindow = new MessageView();
                messageWindow.DataContext = messageVM;
                WindowObjectManage manage = WindowObjectManage.CreateInstence();
                if (manage.MainWindowObject != null)
                {
                    messageWindow.Owner = manage.MainWindowObject as System.Windows.Window;
                }
                messageWindow.ShowDialog();
                // Value reads the nullable dialog result directly, so the dialog must set
                // DiaResult before it closes.
                IsSelect = messageVM.DiaResult.Value;
            }
            return IsSelect;
        }

        /// <summary>
        /// Recomputes the select-all checkbox and the status text from the rows. Example with 5
        /// rows: 5 selected gives text_id_253 with 5 and BaseChecked true; 2 selected gives
        /// text_id_253 with 2; 1 gives text_id_252 with 1; 0 gives text_id_252 with 0. The last
        /// three leave BaseChecked false. An empty list changes nothing.
        /// </summary>
        public void UpdateBaseCheckBoxState()
        {
            if (AppInfoList != null && AppInfoList.Count>0)
            {
                string unit = "";
                var query = AppInfoList.Where(a => a.IsSelected == true);

                if (query != null && query.Count()>0)
                {
                    // Every row is selected: this branch returns early, because it is the only
                    // case that sets BaseChecked to true.
                    if (query.Count() == AppInfoList.Count)
                    {
                        unit = LanguageResManager.GetResourceValue("text_id_253");
                        TipsMessage = string.Format(unit, AppInfoList.Count);
                        BaseChecked = true;
                        return;
                    }
                    else if (query.Count() > 1)
                    {
                        unit = LanguageResManager.GetResourceValue("text_id_253");
                        TipsMessage = string.Format(unit, query.Count());
                    }
                    else
                    {
                        unit = LanguageResManager.GetResourceValue("text_id_252");
                        TipsMessage = string.Format(unit, query.Count());
                    }
                    BaseChecked = false;
                }
                else
                {
                    unit = LanguageResManager.GetResourceValue("text_id_252");
                    TipsMessage = string.Format(unit, 0);
                    BaseChecked = false;
                }
            }
        }
        /// <summary>
        /// Applies the select-all checkbox to every row, then sets the status text to the full
        /// count when checked or to zero when cleared. With an empty list nothing changes.
        /// </summary>
        public void BaseCheckboxMethod(bool IsChecked)
        {
            if (AppInfoList != null && AppInfoList.Count > 0)
            {
                foreach (AppInfo item in AppInfoList)
                {
                    item.IsSelected = IsChecked;
                }
                string unit = LanguageResManager.GetResourceValue("text_id_253");
                if (IsChecked)
                {
                    TipsMessage = string.Format(unit, AppInfoList.Count);
                }
                else
                {
                    unit = LanguageResManager.GetResourceValue("text_id_252");
                    TipsMessage = string.Format(unit, 0);
                }
            }
        }

        #endregion
    }
}
