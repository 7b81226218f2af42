/*
 * Lists the user apps on a connected phone and runs batch or single uninstall and reinstall for a
 * WPF tool-box view. LoadApps resets the bound AppInfoList on the UI thread. A worker thread then
 * reads and verifies the app list, joins it with per-app disk usage and adds one AppInfo per match
 * through the dispatcher. Uninstall and reinstall requests set the shared isoperating flag, mark
 * the chosen rows, and pass their ApplicationEntry objects to an AppRemove or AppReinstall runner.
 * That runner's events update the row it is processing, and its all-complete event unsubscribes
 * the handlers and clears isoperating so the next request can start.
 */
using IPhoneConnector;
using IPhoneConnector.Applications;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.Utilities.AppOperate;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    /// <summary>
    /// Every property setter raises change notification by name through the base class, so bindings
    /// refresh on each assignment. OnBackToToolBoxView also comes from the base.
    /// </summary>
    public class AppManagerViewModel : ToolboxVMBase
    {
        /// <summary>
        /// The connected device. It stays null when the constructor gets a null argument, and
        /// LoadApps then returns at once.
        /// </summary>
        private IPhone _iPhone = null;
        /// <summary>
        /// The view that owns the loading animation. It is assigned from outside, and each use in
        /// LoadApps checks it for null, so loading works without it.
        /// </summary>
        public AppManagerControl appManagerControl;
        /// <summary>
        /// Runner of the latest uninstall batch. It is never reset to null, so CancelOperate can
        /// still reach it after the batch ends.
        /// </summary>
        private AppRemove appremove;
        /// <summary>
        /// Row of the app that the remove runner is processing. It is set by the begin-one-app
        /// event and cleared on the UI thread when the whole batch ends.
        /// </summary>
        private AppInfo currentinfo = null;
        /// <summary>
        /// Runner of the latest reinstall batch. Like appremove, it keeps its last instance.
        /// </summary>
        private AppReinstall appreinstall;
        /// <summary>
        /// Row of the app that the reinstall runner is processing. It follows the same life cycle
        /// as currentinfo.
        /// </summary>
        private AppInfo currentReinstallinfo = null;
        private string _title = "";
        /// <summary>
        /// True from a confirmed uninstall or reinstall until that runner's all-complete event.
        /// While it is set, each of the four request methods only shows a notice, so they start one
        /// runner at a time.
        /// </summary>
        public bool isoperating = false;
        /// <summary>
        /// Summary of the form "(count text / total size)", built at the end of LoadApps. It is
        /// empty while loading and when no app is listed.
        /// </summary>
        private string _countAppInfo = "";

        #region Properties

        /// <summary>
        /// Collection bound to the list view. Clear, Add and Remove on it all run inside
        /// Dispatcher.Invoke, because ObservableCollection raises its change events on the thread
        /// that modifies it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AppInfo> _appInfoList;
        public System.Collections.ObjectModel.ObservableCollection<AppInfo> AppInfoList
        {
            get
            {
                return this._appInfoList;
            }
            set
            {
                this._appInfoList = value;
                this.OnPropertyChanged("AppInfoList");
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public string CountAppInfo
        {
            get
            {
                return this._countAppInfo;
            }
            set
            {
                this._countAppInfo = value;
                this.OnPropertyChanged("CountAppInfo");
            }
        }

        private ToolBoxViewModel _toolBoxVM;
        public ToolBoxViewModel ToolBoxVM
        {
            get
            {
                return this._toolBoxVM;
            }
            set
            {
                this._toolBoxVM = value;
                this.OnPropertyChanged("ToolBoxVM");
            }
        }

        /// <summary>
        /// Collapsed by default. LoadApps makes it Visible only when the finished list is empty.
        /// </summary>
        private System.Windows.Visibility _noDataVisual = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility NoDataVisual
        {
            get
            {
                return this._noDataVisual;
            }
            set
            {
                this._noDataVisual = value;
                this.OnPropertyChanged("NoDataVisual");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments must be non-null. Otherwise no field is set, the list stays null and
        /// LoadApps does nothing. The list is created once here and later cleared and refilled,
        /// never replaced, so bindings keep the same collection.
        /// </summary>
        public AppManagerViewModel(IPhone iphone, ToolBoxViewModel toolBoxVM)
        {
            if (iphone != null && toolBoxVM != null)
            {
                this._iPhone = iphone;
                this.ToolBoxVM = toolBoxVM;
                if (this.AppInfoList == null)
                {
                    this.AppInfoList = new System.Collections.ObjectModel.ObservableCollection<AppInfo>();
                }
            }
        }

        #endregion

        #region Event
        #region Command
        private System.Windows.Input.ICommand _backCommand;
        /// <summary>
        /// Each read of the getter returns a new RelayCommand that calls BackToView and ignores the
        /// command parameter.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    BackToView();
                });
            }
            set
            {
                _backCommand = value;
            }
        }

        private System.Windows.Input.ICommand _refreshCommand;
        /// <summary>
        /// Rebuilds the list through LoadApps. It does not check isoperating, so a refresh can run
        /// while a runner is still working.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    LoadApps();
                });
            }
            set
            {
                _refreshCommand = value;
            }
        }

        private System.Windows.Input.ICommand _reistallCommand;
        /// <summary>
        /// Each read returns a new command that runs ReistallMethod on the selected rows.
        /// </summary>
        public System.Windows.Input.ICommand ReistallCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    ReistallMethod();
                });
            }
            set
            {
                _reistallCommand = value;
            }
        }

        private System.Windows.Input.ICommand _unistallCommand;
        /// <summary>
        /// Each read returns a new command that runs UnistallMethod on the selected rows.
        /// </summary>
        public System.Windows.Input.ICommand UnistallCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    UnistallMethod();
                });
            }
            set
            {
                _unistallCommand = value;
            }
        }
        #endregion
        #endregion

        #region Method

        /// <summary>
        /// Load Apps
        /// </summary>
        public void LoadApps()
        {
            // Returns without touching the UI when no phone is set, so the list keeps what it
            // showed before.
            if (_iPhone == null)
            {
                return;
            }

            // Dispatcher.Invoke is synchronous. The list is therefore cleared and the loading
            // state shown before the worker thread below is created, so this Clear can never
            // remove rows the worker adds.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (this.appManagerControl != null)
                {
                    this.appManagerControl.StartRenderTransform();
                    this.appManagerControl.isTransform = true;
                    this.appManagerControl.LoadingImge.Visibility = Visibility.Visible;
                }

                this.NoDataVisual = System.Windows.Visibility.Collapsed;
                this.Title = LangResManager.GetResourceValue("IMB_ToolBox_Title_5");
                this.CountAppInfo = "";
                if (this.AppInfoList != null && this.AppInfoList.Count > 0)
                {
                    this.AppInfoList.Clear();
                }
            }));

            // Device calls run on a separate thread. Each row is added through a blocking
            // Dispatcher.Invoke, so rows appear one at a time in the order of the verified list.
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                System.Threading.Thread.Sleep(200);
                List<ApplicationEntry> userApps = null;
                List<ApplicationEntry> userVerifiedApps = null;

                if (_iPhone != null)
                {
                    // A null result from ParseAppList leaves userVerifiedApps null. Control then
                    // goes straight to the final UI step, which shows the no-data state because
                    // the list was cleared above.
                    userApps = _iPhone.ApplicationManager.ParseAppList();
                    if (userApps != null)
                    {
                        VerifyAppInfo va = new VerifyAppInfo(_iPhone);
                        // Only the entries returned by StartVerifyApp are listed. The raw list is
                        // cleared once verification has produced its own list.
                        userVerifiedApps = va.StartVerifyApp(userApps);
                        userApps.Clear();
                    }
                }

                if (userVerifiedApps != null && userVerifiedApps.Count() > 0)
                {
                    // Disk-usage data keyed by AppKey. A null reply becomes an empty dictionary,
                    // so no entry matches and no row is added.
                    Dictionary<string, object> infos = _iPhone.AgentReadAppsInfo();
                    if (infos == null)
                    {
                        infos = new Dictionary<string, object>();
                    }

                    // The version check runs once per load, and its result sets
                    // ReinstallVisibility on every row added in this pass.
                    bool IsReinstall = CheckIsScanAppData(_iPhone);

                    foreach (ApplicationEntry appEntry in userVerifiedApps)
                    {
                        // Apps with no entry in the usage data are skipped entirely; they are not
                        // shown with a zero size.
                        if (infos.ContainsKey(appEntry.AppKey))
                        {
                            AppInfo appItem = new AppInfo(appEntry);
                            object value = infos[appEntry.AppKey];
                            if (value != null)
                            {
                                Dictionary<string, object> infoFileSize = value as Dictionary<string, object>;
                                // The (long) cast unboxes, so it succeeds only when the stored
                                // object is a boxed long. A null value gives 0, and a missing key
                                // keeps AppSize at its default of 0.
                                if (infoFileSize.ContainsKey("StaticDiskUsage"))
                                {
                                    appItem.AppSize = infoFileSize["StaticDiskUsage"] != null ? (long)infoFileSize["StaticDiskUsage"] : 0;
                                }

                                if (infoFileSize.ContainsKey("DynamicDiskUsage"))
                                {
                                    // DynamicDiskUsage fills DocumentSize, which is not part of
                                    // the total shown in CountAppInfo.
                                    appItem.DocumentSize = infoFileSize["DynamicDiskUsage"] != null ? (long)infoFileSize["DynamicDiskUsage"] : 0;
                                }
                            }

                            // The bitmap is created and the row added on the UI thread, because
                            // the bound collection and its images belong to the view.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Uses the device icon bytes when there are any. A null or empty
                                // array falls back to a resource image, so each added row replaces
                                // the default icon that AppInfo starts with.
                                if (appEntry.AppIcon != null && appEntry.AppIcon.Length > 0)
                                {
                                    appItem.AppIcon = ImageHelper.GetUserAppIconBitMap(appEntry.AppIcon);
                                }
                                else
                                {
                                    appItem.AppIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_App_2")));
                                }

                                appItem.ReinstallVisibility = IsReinstall == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                                AppInfoList.Add(appItem);
                            }));
                        }
                    }
                }

                // This runs only after every row's Invoke has returned, so the count and total
                // cover the complete list.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (AppInfoList.Count == 0)
                    {
                        NoDataVisual = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();

                        string countUserApps = AppInfoList.Count().ToString();
                        // Example: three rows with AppSize 100, 200 and 300 give countUserApps "3"
                        // and a total of 600 for GetConvertSizeText. The result is "(3 <resource
                        // text> / <converted 600>)".
                        string appSize = ToolsHelperView.GetConvertSizeText(AppInfoList.ToList().Sum(a => a.AppSize));                      

                        sb.Append("(");
                        sb.Append(countUserApps);
                        sb.Append(" ");
                        sb.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                        sb.Append(" / ");
                        sb.Append(appSize);
                        sb.Append(")");

                        CountAppInfo = sb.ToString();
                    }

                    // The animation is stopped in both the empty and the non-empty case.
                    if (this.appManagerControl != null)
                    {
                        this.appManagerControl.StopRenderTransform();
                    }
                }));
            }));

            thread.Start();
        }

        /// <summary>
        /// Returns true only when the phone's version is below 8.3. For example, "7.1.2" gives
        /// true, while "8.3" and "9.0" give false. The Version constructor needs at least major and
        /// minor parts, so a value such as "9", or null, makes it throw.
        /// </summary>
        private bool CheckIsScanAppData(IPhone iphone)
        {
            bool isScanAppdata = true;
            string productVersion = iphone.ProductVersion;
            Version v = new Version("8.3");
            if (new Version(productVersion) >= v)
            {
                isScanAppdata = false;
            }

            return isScanAppdata;
        }
        /// <summary>
        /// Batch reinstall. It needs no running operation, at least one selected row and a Yes/No
        /// confirmation; only then are isoperating set and the runner started. Declining leaves
        /// every row unchanged. Unlike ReistallSingleApp, this path does not check the phone
        /// version.
        /// </summary>
        private void ReistallMethod()
        {
            if (!isoperating)
            {
                // The number of selected rows decides between the confirmation dialog and the
                // nothing-selected notice.
                List<AppInfo> checkedapps = AppInfoList.Where(app => app.IsSelected == true).ToList();
                List<ApplicationEntry> appentries = new List<ApplicationEntry>();
                if (checkedapps != null && checkedapps.Count() > 0)
                {
                    string title = LangResManager.GetResourceValue("IMB_ToolBox_Text_14");
                    if (PopNoticeWindow(title, ButtonType.YesNO))
                    {
                        isoperating = true;
                        // Each row is switched to its progress look on the UI thread before its
                        // entry is queued, so every queued row already shows a progress bar when
                        // the runner starts.
                        foreach (var item in checkedapps)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                item.ProgressBarVisibility = System.Windows.Visibility.Visible;
                                item.UninstallBTVisibility = System.Windows.Visibility.Hidden;
                                item.ProgressState = LangResManager.GetResourceValue("IMB_ToolBox_Text_15");
                            }));
                            appentries.Add(item._applicationEntry);
                        }
                        ReinstallApp(appentries);
                    }
                }
                else
                {
                    PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_4"), ButtonType.Ok);
                }
            }
            else
            {
                PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_15"), ButtonType.Ok);
            }
        }

        /// <summary>
        /// Single reinstall for one row. When CheckIsScanAppData returns false (phone version 8.3
        /// or later), it returns without any notice.
        /// </summary>
        public void ReistallSingleApp(AppInfo appinfo)
        {           
            if (!isoperating)
            {
                if (!CheckIsScanAppData(_iPhone))
                {
                    return;
                }               

                // Uses an Ok/Cancel dialog, while the batch path asks through PopNoticeWindow with
                // Yes/No.
                if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_16"), ButtonType.OkCancel, false))
                {               
                    isoperating = true;
                    List<ApplicationEntry> appentries = new List<ApplicationEntry>();

                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        appinfo.ProgressBarVisibility = System.Windows.Visibility.Visible;
                        appinfo.UninstallBTVisibility = System.Windows.Visibility.Hidden;
                        appinfo.ProgressState = LangResManager.GetResourceValue("IMB_ToolBox_Text_15");
                    }));
                   
                    appentries.Add(appinfo._applicationEntry);
                    ReinstallApp(appentries);
                }
            }
            else
            {
                PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_15"), ButtonType.Ok);
            }
        }

        private void BackToView()
        {
            OnBackToToolBoxView();         
        }

        /// <summary>
        /// Batch uninstall, gated the same way as ReistallMethod: no running operation, at least
        /// one selected row, and a Yes/No confirmation.
        /// </summary>
        private void UnistallMethod()
        {
            if (!isoperating)
            {
                List<AppInfo> checkedapps = AppInfoList.Where(app => app.IsSelected == true).ToList();
                List<ApplicationEntry> appentries = new List<ApplicationEntry>();
                if (checkedapps != null && checkedapps.Count() > 0)
                {
                    string title = LangResManager.GetResourceValue("IMB_ToolBox_Text_17");
                    if (PopNoticeWindow(title, ButtonType.YesNO))
                    {
                        isoperating = true;
                        foreach (var item in checkedapps)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                item.ProgressBarVisibility = System.Windows.Visibility.Visible;
                                item.UninstallBTVisibility = System.Windows.Visibility.Hidden;
                                item.ProgressState = LangResManager.GetResourceValue("IMB_ToolBox_Text_15");
                            }));
                            appentries.Add(item._applicationEntry);
                        }
                        // Rows are not removed here. They leave the list one by one as the runner
                        // reports each app complete.
                        DeleteApp(appentries);
                    }
                }
                else
                {
                    PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_4"), ButtonType.Ok);
                }
            }
            else
            {
                PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_15"), ButtonType.Ok);
            }
        }

        /// <summary>
        /// Single uninstall for one row. It has no version check, unlike ReistallSingleApp.
        /// </summary>
        public void UnistallSingleApp(AppInfo appinfo)
        {
            if (!isoperating)
            {
                if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_18"), ButtonType.OkCancel,false))
                {
                    isoperating = true;
                    List<ApplicationEntry> appentries = new List<ApplicationEntry>();
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        appinfo.ProgressBarVisibility = System.Windows.Visibility.Visible;
                        appinfo.UninstallBTVisibility = System.Windows.Visibility.Hidden;
                        appinfo.ProgressState = LangResManager.GetResourceValue("IMB_ToolBox_Text_15");
                    }));
                    appentries.Add(appinfo._applicationEntry);
                    DeleteApp(appentries);
                }
            }
            else
            {
                PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_15"), ButtonType.Ok);
            }
        }

        /// <summary>
        /// Calls SyncCancel on each runner field that is set. Both fields keep their last instance,
        /// so a runner that already finished is called too. isoperating is left as it is here; in
        /// this code it is cleared only by the all-complete handlers.
        /// </summary>
        public void CancelOperate()
        {
            if (appreinstall != null)
            {
                appreinstall.SyncCancel();
            }
            if (appremove != null)
            {
                appremove.SyncCancel();
            }
        }        

        /// <summary>
        /// Creates a new AppRemove for each batch. The handlers are attached before startProgress
        /// so that no event raised at start is missed.
        /// </summary>
        private void DeleteApp(List<ApplicationEntry> appentries)
        {           
            this.appremove = new AppRemove(_iPhone, appentries);
            Register();
            this.appremove.startProgress();
        }

        /// <summary>
        /// Subscribes four handlers to the current appremove. appremove_AppAllCompleteEvent removes
        /// them again, so each runner holds them for one batch only.
        /// </summary>
        private void Register()
        {
            this.appremove.AppAllCompleteEvent += new AppAbstractProgress.AppAllCompleteHandle(appremove_AppAllCompleteEvent);
            this.appremove.AppProgressMessageEvent += new AppAbstractProgress.AppProgressMessageHandle(appremove_AppProgressMessageEvent);
            this.appremove.AppCompleteEvent += new AppAbstractProgress.AppCompleteHandle(appremove_AppCompleteEvent);
            this.appremove.BegainOneAppEvent += new AppAbstractProgress.BegainOneAppHandler(appremove_BegainOneAppEvent);
        }

        
        /// <summary>
        /// Progress for the row set by the begin-one-app event; it is ignored while no row is
        /// current. The stored value equals percentComplete: 42 gives ProgressValue 42 and the
        /// resource text formatted with 42 as argument 0.
        /// </summary>
        private void appremove_AppProgressMessageEvent(int percentComplete, string status, double totalPercent)
        {
            if (this.currentinfo != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.currentinfo.ProgressValue = (int)(((float)percentComplete * 100) / 100);
                    string str = LangResManager.GetResourceValue("IMB_ToolBox_Text_19");
                    this.currentinfo.ProgressState = string.Format(str, percentComplete);
                }));
            }
        }

        private void appremove_AppAllCompleteEvent(string MessID, params object[] parms)
        {
            // Removing with a new delegate instance works, because delegates compare equal by
            // target and method.
            this.appremove.AppAllCompleteEvent -= new AppAbstractProgress.AppAllCompleteHandle(appremove_AppAllCompleteEvent);
            this.appremove.AppProgressMessageEvent -= new AppAbstractProgress.AppProgressMessageHandle(appremove_AppProgressMessageEvent);
            this.appremove.AppCompleteEvent -= new AppAbstractProgress.AppCompleteHandle(appremove_AppCompleteEvent);
            this.appremove.BegainOneAppEvent -= new AppAbstractProgress.BegainOneAppHandler(appremove_BegainOneAppEvent);

            // Cleared on the thread that raised the event, before the UI-thread reset below.
            this.isoperating = false;

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.currentinfo = null;
            }));
        }

        /// <summary>
        /// Shows 100 on the current row, then removes it only if it is still in the list, since a
        /// refresh through LoadApps may have cleared it. currentinfo still points to the removed
        /// row until the next begin-one-app event replaces it.
        /// </summary>
        private void appremove_AppCompleteEvent(string MessID, ApplicationMode AppMode, string AppKey, bool IsLastDate, params object[] parms)
        {
            if (this.currentinfo != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {                    
                    this.currentinfo.ProgressValue =100;
                    string str = LangResManager.GetResourceValue("IMB_ToolBox_Text_19") ;
                    this.currentinfo.ProgressState = string.Format(str, 100);

                    if (AppInfoList.Contains(this.currentinfo))
                    {
                        AppInfoList.Remove(this.currentinfo);
                    }
                }));
            }
        }        

        /// <summary>
        /// Finds the row by AppKey. When no row matches, currentinfo keeps its previous row, and
        /// later progress goes to that row.
        /// </summary>
        private void appremove_BegainOneAppEvent(string key)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<AppInfo> checks = AppInfoList.Where(a => a.AppKey == key).ToList();
                if (checks != null && checks.Count() > 0)
                {
                    this.currentinfo = checks.First();
                }
            }));
        }

        /// <summary>
        /// Re-reads disk usage for one app from the device and updates its AppSize and
        /// DocumentSize. A missing key, a non-dictionary value or an empty dictionary leaves both
        /// unchanged. It is called inside Dispatcher.Invoke, so the device read runs on the UI
        /// thread.
        /// </summary>
        private void RefreshAppSize(AppInfo app)
        {
            if (AppInfoList == null)
            {
                return;
            }

            if (app != null && _iPhone != null)
            {
                Dictionary<string, object> dict = _iPhone.AgentReadAppsInfo();
                if (dict == null)
                {
                    dict = new Dictionary<string, object>();
                }
                if (dict.ContainsKey(app.AppKey))
                {
                    Dictionary<string, object> appdict = dict[app.AppKey] as Dictionary<string, object>;
                    if (appdict != null && appdict.Count > 0)
                    {
                        if (appdict.ContainsKey("StaticDiskUsage"))
                        {
                            app.AppSize = appdict["StaticDiskUsage"] != null ? (long)appdict["StaticDiskUsage"] : 0;
                        }

                        if (appdict.ContainsKey("DynamicDiskUsage"))
                        {
                            app.DocumentSize = appdict["DynamicDiskUsage"] != null ? (long)appdict["DynamicDiskUsage"] : 0;
                        }
                    }
                }
            }
        }
        #endregion


        #region REINSTALL

        /// <summary>
        /// Same pattern as DeleteApp: a new runner per batch, with the handlers attached before it
        /// starts.
        /// </summary>
        private void ReinstallApp(List<ApplicationEntry> appentries)
        {            
            appreinstall = new AppReinstall(_iPhone, appentries);
            RegisterInstall();
            appreinstall.startProgress();
        }

        private void RegisterInstall()
        {
            this.appreinstall.AppAllCompleteEvent += new AppAbstractProgress.AppAllCompleteHandle(appreinstall_AppAllCompleteEvent);
            this.appreinstall.AppProgressMessageEvent += new AppAbstractProgress.AppProgressMessageHandle(appreinstall_AppProgressMessageEvent);
            this.appreinstall.AppCompleteEvent += new AppAbstractProgress.AppCompleteHandle(appreinstall_AppCompleteEvent);
            this.appreinstall.BegainOneAppEvent += new AppAbstractProgress.BegainOneAppHandler(appreinstall_BegainOneAppEvent);
        }

        /// <summary>
        /// Same as the remove progress handler, but with its own resource text, and it targets
        /// currentReinstallinfo.
        /// </summary>
        private void appreinstall_AppProgressMessageEvent(int percentComplete, string status, double totalPercent)
        {
            if (this.currentReinstallinfo != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.currentReinstallinfo.ProgressValue = (int)(((float)percentComplete * 100) / 100);
                    string str = LangResManager.GetResourceValue("IMB_ToolBox_Text_20");
                    this.currentReinstallinfo.ProgressState = string.Format(str, percentComplete);
                }));
            }
        }

        private void appreinstall_AppAllCompleteEvent(string MessID, params object[] parms)
        {
            // Detaches the four reinstall handlers in the same way as the remove path, so a later
            // batch with a new runner does not trigger these handlers twice.
            this.appreinstall.AppAllCompleteEvent -= new AppAbstractProgress.AppAllCompleteHandle(appreinstall_AppAllCompleteEvent);
            this.appreinstall.AppProgressMessageEvent -= new AppAbstractProgress.AppProgressMessageHandle(appreinstall_AppProgressMessageEvent);
            this.appreinstall.AppCompleteEvent -= new AppAbstractProgress.AppCompleteHandle(appreinstall_AppCompleteEvent);
            this.appreinstall.BegainOneAppEvent -= new AppAbstractProgress.BegainOneAppHandler(appreinstall_BegainOneAppEvent);

            this.isoperating = false;

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.currentReinstallinfo = null;
            }));
        }

        /// <summary>
        /// Unlike removal, a reinstalled row stays in the list. After showing 100, it waits one
        /// second, re-reads the row's sizes, restores the uninstall button and hides the progress
        /// bar. The one-second Sleep and the size read both run on the UI thread inside this
        /// Invoke.
        /// </summary>
        private void appreinstall_AppCompleteEvent(string MessID, ApplicationMode AppMode, string AppKey, bool IsLastDate, params object[] parms)
        {
            if (this.currentReinstallinfo != null)
            {
                #region  deal
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.currentReinstallinfo.ProgressValue = 100;
                    string str = LangResManager.GetResourceValue("IMB_ToolBox_Text_20");
                    str += "</";
                    this.currentReinstallinfo.ProgressState = string.Format(str, 100);                   
                    System.Threading.Thread.Sleep(1000);

                    if (AppInfoList.Contains(this.currentReinstallinfo))
                    {
                        RefreshAppSize(this.currentReinstallinfo);
                        this.currentReinstallinfo.UninstallBTVisibility = System.Windows.Visibility.Visible;
                        this.currentReinstallinfo.ProgressBarVisibility = System.Windows.Visibility.Hidden;
                    }
                }));
                #endregion
            }
        }

        /// <summary>
        /// Same lookup as the remove handler. An unmatched key leaves currentReinstallinfo on its
        /// previous row.
        /// </summary>
        private void appreinstall_BegainOneAppEvent(string key)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<AppInfo> checks = AppInfoList.Where(a => a.AppKey == key).ToList();
                if (checks != null && checks.Count() > 0)
                {
                    this.currentReinstallinfo = checks.First();
                }
            }));
        }
        #endregion

        /// <summary>
        /// PopNoticeWindow
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="buttonType">button type</param>
        /// <returns>result</returns>
        public bool PopNoticeWindow(string message, ButtonType buttonType)
        {
            // Always passes false as the third argument. The dialog's answer is returned, and the
            // batch methods use it as the confirmation.
            return PhoneCleanView.Utilities.ToolsHelperView.OpenConfirmWindow(message, buttonType,false);
        }
    }

    /// <summary>
    /// App Info
    /// </summary>
    public class AppInfo : ViewModelBase
    {
        /// <summary>
        /// The wrapped entry. AppName, AppVersion, AppKey and AppIconByte read and write it
        /// directly, so setting them changes the same entry that is passed to the runners.
        /// </summary>
        public ApplicationEntry _applicationEntry;
        private long _appSize;
        private long _documentSize;
        /// <summary>
        /// Has no initializer, so it starts as Visibility.Visible, the enum's zero value.
        /// </summary>
        private System.Windows.Visibility _uninstallBTVisibility;
        /// <summary>
        /// Also starts as Visible. LoadApps sets it on every row from the version check.
        /// </summary>
        private System.Windows.Visibility _reinstallVisibility;
        private bool _isSelected;
        /// <summary>
        /// Set from the runner's percentComplete, and set to 100 when an app completes.
        /// </summary>
        private double _progressValue; 
        /// <summary>
        /// Default icon loaded from a resource URI each time an AppInfo is created. LoadApps
        /// assigns a different icon to every row it adds.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource _appIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(Utilities.LangResManager.GetResourceValue("IMG_ToolBox_App_1")));
        private string _progressState = "";
        /// <summary>
        /// Stays Hidden until a request marks the row. Hidden keeps the row's layout space, unlike
        /// Collapsed.
        /// </summary>
        private System.Windows.Visibility _progressBarVisibility = System.Windows.Visibility.Hidden;

        /// <summary>
        /// The pass-through properties read the entry on every access, so it must be non-null
        /// before they are bound.
        /// </summary>
        public AppInfo(ApplicationEntry applicationEntry)
        {
            this._applicationEntry = applicationEntry;
        }

        #region Properties
        public string AppName
        {
            get { return this._applicationEntry.AppName; }
            set
            {
                this._applicationEntry.AppName = value;
                OnPropertyChanged("AppName");
            }
        }

        public string AppVersion
        {
            get { return this._applicationEntry.Version; }
            set
            {
                this._applicationEntry.Version = value;
                OnPropertyChanged("AppVersion");
            }
        }
        public string AppKey
        {
            get { return this._applicationEntry.AppKey; }
            set
            {
                this._applicationEntry.AppKey = value;
                OnPropertyChanged("AppKey");
            }
        }

        public System.Windows.Media.Imaging.BitmapSource AppIcon
        {
            get { return this._appIcon; }
            set
            {
                // Skips notification only when the same reference is assigned. A different bitmap
                // with equal content still notifies.
                if (value == this._appIcon) return;
                this._appIcon = value;
                this.OnPropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// Writes go straight to the entry, raise no change notification and do not update AppIcon.
        /// </summary>
        public byte[] AppIconByte
        {
            get { return this._applicationEntry.AppIcon; }
            set
            {
                this._applicationEntry.AppIcon = value;
            }
        }

        /// <summary>
        /// StaticDiskUsage value. LoadApps sums it into CountAppInfo, and RefreshAppSize updates it
        /// after a reinstall.
        /// </summary>
        public long AppSize
        {
            get { return this._appSize; }
            set
            {
                this._appSize = value;
                OnPropertyChanged("AppSize");
            }
        }

        public long DocumentSize
        {
            get { return this._documentSize; }
            set
            {
                this._documentSize = value;
                OnPropertyChanged("DocumentSize");
            }
        }

        public string ProgressState
        {
            get { return this._progressState; }
            set
            {
                this._progressState = value;
                OnPropertyChanged("ProgressState");
            }
        }

        public System.Windows.Visibility ProgressBarVisibility
        {
            get
            {
                return this._progressBarVisibility;
            }
            set
            {
                this._progressBarVisibility = value;
                this.OnPropertyChanged("ProgressBarVisibility");
            }
        }

        public System.Windows.Visibility UninstallBTVisibility
        {
            get { return this._uninstallBTVisibility; }
            set
            {
                this._uninstallBTVisibility = value;
                OnPropertyChanged("UninstallBTVisibility");
            }
        }

        public System.Windows.Visibility ReinstallVisibility
        {
            get { return this._reinstallVisibility; }
            set
            {
                this._reinstallVisibility = value;
                OnPropertyChanged("ReinstallVisibility");
            }
        }

        /// <summary>
        /// The batch commands read this flag to choose which rows to act on. They do not reset it
        /// afterwards, so a row stays selected for the next batch.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public double ProgressValue
        {
            get { return this._progressValue; }
            set
            {
                this._progressValue = value;
                OnPropertyChanged("ProgressValue");

            }
        }

        #endregion
    }
}
