/*
 * Backs the app-junk detail pane. A worker thread turns the parent item's scanned AppInfo list
 * into ScanAppFileViewModel rows, sorted by junk size. Selecting a row loads that app's files,
 * largest first, into DetailFileList in pages. Check state has three tiers (parent type, app row,
 * detail file): each toggle pushes its value down to the model objects and rolls a true, false or
 * mixed (null) state back up to the header checkboxes and ParentItemVM. Work runs on new threads,
 * and collection and control updates are marshalled through the WPF dispatcher; CreateFileDataList
 * must have filled _sortDetailFileList before the detail-level handlers and paging read it.
 */
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Details;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// Shares ParentItemVM and SetShowNoDataBorder with BaseDetailViewModel and adds the app-list
    /// and file-list levels on top of them.
    /// </summary>
    public class AppDetailViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Held by each app-row toggle thread around its whole dispatcher call, so two quick clicks
        /// on app rows are applied one after the other.
        /// </summary>
        private object lockChecked = new object();
        /// <summary>
        /// Held by each parent-type toggle thread, so overlapping type toggles update rows and
        /// model data one at a time.
        /// </summary>
        private object lockTypeChecked = new object();
        /// <summary>
        /// Scan results read from ParentItemVM.DeviceItemJunk.ScanAppResult on the load thread;
        /// rows are built from a sorted view of this list.
        /// </summary>
        private List<AppInfo> _appInfoList;
        /// <summary>
        /// The view; its _appCheckbox and _detailCheckbox are used whenever _allCheckBox or
        /// _allDetailCheckBox is null, and its appName list has its first row selected once loading
        /// ends.
        /// </summary>
        public AppDetailControl appDetailInstance;
        /// <summary>
        /// The row whose files fill DetailFileList; set by SelectionChanged, compared by AppKey in
        /// ChangeCheckBoxState and adjusted by ChangeDetailCheckBoxState.
        /// </summary>
        private ScanAppFileViewModel _selectedScanAppFile;
        private BitmapImage _fileImage;
        /// <summary>
        /// Rows added per page by ChangeDetailFileListData and the cut-off for the first load in
        /// CreateFileDataList.
        /// </summary>
        private int pageSize = 300;
        private ObservableCollection<ScanAppFileViewModel> _scanAppFileList = new ObservableCollection<ScanAppFileViewModel>();
        private ObservableCollection<AppDetailFileViewModel> _detailFileList = new ObservableCollection<AppDetailFileViewModel>();
        /// <summary>
        /// Every file of the selected app, sorted by FileSize descending; DetailFileList holds view
        /// models for a prefix of it, so index i refers to the same file in both lists.
        /// </summary>
        private List<AppDetailFile> _sortDetailFileList;
        /// <summary>
        /// Header checkboxes handed in by the view; when either is null, the matching checkbox on
        /// appDetailInstance is updated instead.
        /// </summary>
        public CheckBox _allDetailCheckBox;
        public CheckBox _allCheckBox;

        public AppDetailViewModel()
        {
        }

        public ObservableCollection<ScanAppFileViewModel> ScanAppFileList
        {
            get { return _scanAppFileList; }
            set
            {
                _scanAppFileList = value;
                this.OnPropertyChanged("ScanAppFileList");
            }
        }

        public ObservableCollection<AppDetailFileViewModel> DetailFileList
        {
            get { return _detailFileList; }
            set
            {
                _detailFileList = value;
                this.OnPropertyChanged("DetailFileList");
            }
        }

        /// <summary>
        /// Clears the previous rows, then builds new ones on a separate thread so the UI stays
        /// responsive; does nothing until ParentItemVM is set.
        /// </summary>
        public void InitAppData()
        {
            if (this.ParentItemVM == null)
            {
                return;
            }
            if (ScanAppFileList.Count() > 0)
            {
                ScanAppFileList.Clear();
            }
            if (DetailFileList != null && DetailFileList.Count() > 0)
            {
                DetailFileList.Clear();
            }
            // The reference is dropped here because the load thread reads the list again from
            // ParentItemVM.
            if (_appInfoList != null && _appInfoList.Count() > 0)
            {
                _appInfoList = null;
            }
            Thread thread = new global::System.Threading.Thread(() =>
            {
                _appInfoList = this.ParentItemVM.DeviceItemJunk.ScanAppResult;
                IEnumerable<AppInfo> sortAppList = null;
                if (_appInfoList != null && _appInfoList.Count > 0)
                {
                    // Largest junk first: apps with junk sizes 5, 20 and 12 are listed as 20, 12,
                    // 5.
                    sortAppList = _appInfoList.OrderByDescending(appInfo => appInfo.JunkFileSize);
                }
                // An empty or missing result shows the no-data state and adds no rows.
                if (sortAppList != null && sortAppList.Count() > 0)
                {
                    SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                    foreach (AppInfo item in sortAppList)
                    {
                        ScanAppFileViewModel scanAppFileVm = new ScanAppFileViewModel(item);
                        scanAppFileVm.AppName = item.AppName;
                        // Icons are created inside the dispatcher so the bitmap is made on the UI
                        // thread that displays it; a missing icon gets the default user-app image.
                        if (item.AppIcon == null)
                        {
                            global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                scanAppFileVm.AppIcon = PhoneCleanView.Utilities.ImageHelper.GetUserAppIconBitMap(null);
                            }));
                        }
                        else
                        {
                            ConvertAppIcon(item, scanAppFileVm);
                        }
                        // FileSize starts at the full junk size and SourceSize keeps that value,
                        // so unchecking an app can zero FileSize and checking it again can restore
                        // it.
                        scanAppFileVm.JunkFileCount = item.JunkFileCount;
                        scanAppFileVm.JunkFileSize = item.JunkFileSize;

                        scanAppFileVm.FileCount = item.JunkFileCount;
                        scanAppFileVm.FileSize = item.JunkFileSize;
                        scanAppFileVm.SourceSize = item.JunkFileSize;
                        // A mixed (null) parent state keeps each app's own saved check; a definite
                        // parent state overrides every app.
                        if (this.ParentItemVM.IsCheck == null)
                        {
                            scanAppFileVm.IsCheck = item.IsCheck;
                        }
                        else
                        {
                            scanAppFileVm.IsCheck = this.ParentItemVM.IsCheck.Value;
                        }
                        scanAppFileVm.JunkSuspectCount = item.JunkSuspectCount;
                        scanAppFileVm.JunkSuspectSize = item.JunkSuspectSize;

                        scanAppFileVm.AppKey = item.AppKey;
                        // The command captures the row's AppKey, and the handler finds the row
                        // again by that key in ScanAppFileList.
                        scanAppFileVm.ClickCleanItemCheck = new RelayCommand(parameter => ChangeCheckBoxState(scanAppFileVm.AppKey));
                        // Rows are added one by one on the UI thread, so the list grows visibly
                        // while the loop runs.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ScanAppFileList.Add(scanAppFileVm);
                        }));
                    }
                    // After all rows exist, the app header mirrors the parent state and the first
                    // app in the view's list is selected.
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (_allCheckBox != null)
                        {
                            _allCheckBox.IsChecked = this.ParentItemVM.IsCheck;
                        }
                        else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                        {
                            this.appDetailInstance._appCheckbox.IsChecked = this.ParentItemVM.IsCheck;
                        }
                        if (null != appDetailInstance)
                        {
                            appDetailInstance.appName.SelectedIndex = 0;
                        }
                    }));
                }
                else
                {
                    SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
                    return;
                }
            });
            thread.Name = "LoadAppThread";
            thread.Start();
        }

        /// <summary>
        /// FileSize is 0 for unchecked apps and SourceSize, less any unchecked files, for checked
        /// ones, so the sum is the selected size; rows of 100, 0 and 40 give 140, and an empty list
        /// gives 0.
        /// </summary>
        public long StatisticsScanAppsSize()
        {
            if (ScanAppFileList != null && ScanAppFileList.Count > 0)
            {
                return ScanAppFileList.Sum(s => s.FileSize);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs when an app row's checkbox is clicked, reading the row's IsCheck as the new state
        /// and syncing its size, its files and the header checkboxes inside one dispatcher call
        /// under lockChecked.
        /// </summary>
        private void ChangeCheckBoxState(string appKey)
        {
            Thread changeCheckStatusThread = new Thread(() =>
            {
                lock (lockChecked)
                {
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ScanAppFileViewModel app = ScanAppFileList.ToList().Find(a => a.AppKey == appKey);
                        if (app != null)
                        {
                            // Only a true value counts as checked; null is treated like false.
                            bool checkStatus = app.IsCheck != null && app.IsCheck.Value;
                            // With SourceSize 800, an unchecked or null row gets FileSize 0 and a
                            // checked row gets 800 back.
                            if (app.IsCheck == null || (app.IsCheck != null && !app.IsCheck.Value))
                            {
                                app.IsCheck = checkStatus;
                                app.FileSize = 0;
                            }
                            else if (app.IsCheck.Value)
                            {
                                app.IsCheck = checkStatus;
                                app.FileSize = app.SourceSize;
                            }
                            // 说明当前app的checkbox状态改变的和详细显示的是同一个app
                            if (_selectedScanAppFile.AppKey == appKey)
                            {
                                // The shown rows and the full sorted list are both updated, so
                                // files not yet paged in get the same state.
                                if (DetailFileList != null && DetailFileList.Count() > 0)
                                {
                                    foreach (AppDetailFileViewModel appDetailFileVm in DetailFileList)
                                    {
                                        appDetailFileVm.IsCheck = checkStatus;
                                    }
                                    foreach (AppDetailFile df in _sortDetailFileList)
                                    {
                                        df.IsCheck = checkStatus;
                                    }
                                    // 改变详细页面显示的当前的app的checkbox状态
                                    if (null != _allDetailCheckBox)
                                    {
                                        _allDetailCheckBox.IsChecked = checkStatus;
                                    }
                                    else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                                    {
                                        this.appDetailInstance._detailCheckbox.IsChecked = checkStatus;
                                    }
                                }
                                // 如果当前的app数据源的大小还没有扫描到，比如：分页展示，还没有扫描到后100条数据
                                // 这样改变当前的app的checkbox状态后，需要同步修改当前显示的app的数据里面的checkbox状态
                                if (DetailFileList.Count < _sortDetailFileList.Count)
                                {
                                    for (int i = DetailFileList.Count; i < _sortDetailFileList.Count; i++)
                                    {
                                        _sortDetailFileList[i].IsCheck = checkStatus;
                                    }
                                }
                            }
                            else
                            {
                                // For an app that is not shown, only its model files are updated;
                                // CreateAppDetailFileVM copies IsCheck from them when that app is
                                // selected later.
                                if (app.AppInfo != null)
                                {
                                    List<AppDetailFile> tempAppDetailList = app.AppInfo.AppDetailList;
                                    if (tempAppDetailList != null && tempAppDetailList.Count > 0)
                                    {
                                        foreach (AppDetailFile detailItem in tempAppDetailList)
                                        {
                                            detailItem.IsCheck = checkStatus;
                                        }
                                    }
                                }
                            }
                            // The parent size is recomputed from all rows rather than adjusted by
                            // a difference.
                            this.ParentItemVM.CleanFileSize = StatisticsScanAppsSize();

                            // All rows checked gives true, none gives false, and anything between
                            // gives null; for example 3 of 5 sets the header and parent to the
                            // mixed state.
                            int checkedAppsCount = ScanAppFileList.ToList().Where(appFile => appFile.IsCheck != null && appFile.IsCheck.Value).Count();
                            // 控制父级(类型)checkbox状态更改
                            if (checkedAppsCount == ScanAppFileList.Count())
                            {
                                if (null != _allCheckBox)
                                {
                                    _allCheckBox.IsChecked = true;
                                }
                                else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                                {
                                    this.appDetailInstance._appCheckbox.IsChecked = true;
                                }
                                this.ParentItemVM.IsCheck = true;
                            }
                            else if (checkedAppsCount == 0)
                            {
                                if (null != _allCheckBox)
                                {
                                    _allCheckBox.IsChecked = false;
                                }
                                else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                                {
                                    this.appDetailInstance._appCheckbox.IsChecked = false;
                                }
                                this.ParentItemVM.IsCheck = false;
                            }
                            else if (checkedAppsCount < ScanAppFileList.Count() && checkedAppsCount != 0)
                            {
                                if (null != _allCheckBox)
                                {
                                    _allCheckBox.IsChecked = null;
                                }
                                else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                                {
                                    this.appDetailInstance._appCheckbox.IsChecked = null;
                                }
                                this.ParentItemVM.IsCheck = null;
                            }
                        }
                    }));
                }
            });
            changeCheckStatusThread.Name = "ChangeAppCheckedThread";
            changeCheckStatusThread.Start();
        }

        /// <summary>
        /// Converts only an icon that is present and not empty; otherwise AppIcon is left as it
        /// was.
        /// </summary>
        private void ConvertAppIcon(AppInfo appitem, ScanAppFileViewModel scanAppFilevm)
        {
            if (appitem.AppIcon != null && appitem.AppIcon.Count() > 0)
            {
                global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    scanAppFilevm.AppIcon = PhoneCleanView.Utilities.ImageHelper.GetUserAppIconBitMap(appitem.AppIcon);
                }));
            }
        }

        /// <summary>
        /// The selection is recorded before the loading thread starts, so check handlers use the
        /// new app while DetailFileList may still show the old one.
        /// </summary>
        public void SelectionChanged(ScanAppFileViewModel scanAppFile)
        {
            _selectedScanAppFile = scanAppFile;
            CreateFileDataList(scanAppFile);
        }

        /// <summary>
        /// Loads the first page of the app's files on a background thread after a 600 ms pause,
        /// clearing the old rows on the UI thread first and finally setting the detail header to
        /// the app's check state.
        /// </summary>
        private void CreateFileDataList(ScanAppFileViewModel scanAppFile)
        {
            Thread createFileThread = new Thread(() =>
            {
                // An app without AppInfo loads nothing, and DetailFileList keeps its previous
                // rows.
                if (scanAppFile.AppInfo == null)
                {
                    return;
                }
                global::System.Threading.Thread.Sleep(600);
                AppInfo ai = scanAppFile.AppInfo;
                global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // One image is loaded from the language resources per selection and shared
                        // by every file row.
                        _fileImage = new BitmapImage(new Uri(PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Device_DetailFile")));
                    }));
                    if (DetailFileList.Count() > 0)
                    {
                        DetailFileList.Clear();
                    }
                }));
                // Replaces the sorted list built for the previously selected app.
                _sortDetailFileList = ai.AppDetailList.OrderByDescending(detail => detail.FileSize).ToList();
                for (int i = 0; i < _sortDetailFileList.Count; i++)
                {
                    // With pageSize 300, indices 0 through 300 are added; at index 301 the loop
                    // stops and marks the last added row as paging, while shorter lists are never
                    // marked.
                    if (i > pageSize)
                    {
                        DetailFileList.Last().IsPaging = true;
                        break;
                    }
                    AppDetailFile detailItem = _sortDetailFileList[i];
                    AppDetailFileViewModel detailFileVm = CreateAppDetailFileVM(detailItem);
                    detailFileVm.AppKey = ai.AppKey;
                    detailFileVm.FileImage = _fileImage;
                    detailFileVm.FileSizeString = ToolsHelperView.SizeConvert(detailItem.FileSize, 2);
                    detailFileVm.ClickCleanItemCheck = new RelayCommand(parameter => ChangeDetailCheckBoxState(detailFileVm));
                    // Stops adding rows once the application object is gone.
                    if (global::System.Windows.Application.Current == null)
                    {
                        break;
                    }
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DetailFileList.Add(detailFileVm);
                    }));
                }

                global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_allDetailCheckBox != null)
                    {
                        _allDetailCheckBox.IsChecked = scanAppFile.IsCheck;
                    }
                    else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                    {
                        this.appDetailInstance._detailCheckbox.IsChecked = scanAppFile.IsCheck;
                    }
                }));
            });

            createFileThread.Start();
            createFileThread.IsBackground = true;
        }

        /// <summary>
        /// Copies the model file's fields into a new row; IsCheck is taken from the model, so
        /// changes made while the app was not shown appear in the row.
        /// </summary>
        private AppDetailFileViewModel CreateAppDetailFileVM(AppDetailFile item)
        {
            return new AppDetailFileViewModel(item)
            {
                ShamFilePath = item.ShamFilePath,
                FilePath = item.FilePath,
                FileName = item.FileName,
                FileSize = item.FileSize,
                IsCheck = item.IsCheck,
            };
        }

        /// <summary>
        /// Called after a file row's IsCheck has changed: checking adds the file size to the app
        /// and parent totals, unchecking or null subtracts it; an app at 800 with a 50-byte file
        /// unchecked drops to 750, and the parent total falls by 50.
        /// </summary>
        public void ChangeDetailCheckBoxState(AppDetailFileViewModel detailFileVm)
        {
            if (null != _selectedScanAppFile && null != detailFileVm)
            {
                if (detailFileVm.IsCheck == null)
                {
                    _selectedScanAppFile.FileSize -= detailFileVm.FileSize;
                    this.ParentItemVM.CleanFileSize -= detailFileVm.FileSize;
                }
                else if (detailFileVm.IsCheck != null && detailFileVm.IsCheck.Value)
                {
                    _selectedScanAppFile.FileSize += detailFileVm.FileSize;
                    this.ParentItemVM.CleanFileSize += detailFileVm.FileSize;
                }
                else
                {
                    _selectedScanAppFile.FileSize -= detailFileVm.FileSize;
                    this.ParentItemVM.CleanFileSize -= detailFileVm.FileSize;
                }
                // Counted over _sortDetailFileList rather than the shown rows, so files not yet
                // paged in are included.
                int checkedAppsCount = _sortDetailFileList.FindAll(appFile => appFile.IsCheck != null && appFile.IsCheck.Value).Count();
                // All files checked makes the app, parent and detail header true, none makes them
                // false, and any mix makes them null.
                if (checkedAppsCount == _sortDetailFileList.Count())
                {
                    _selectedScanAppFile.IsCheck = true;
                    this.ParentItemVM.IsCheck = true;
                    if (null != _allDetailCheckBox)
                    {
                        _allDetailCheckBox.IsChecked = true;
                    }
                    else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                    {
                        this.appDetailInstance._detailCheckbox.IsChecked = true;
                    }
                }
                else if (checkedAppsCount == 0)
                {
                    _selectedScanAppFile.IsCheck = false;
                    this.ParentItemVM.IsCheck = false;
                    if (null != _allDetailCheckBox)
                    {
                        _allDetailCheckBox.IsChecked = false;
                    }
                    else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                    {
                        this.appDetailInstance._detailCheckbox.IsChecked = false;
                    }
                }
                else if (checkedAppsCount < _sortDetailFileList.Count() && checkedAppsCount != 0)
                {
                    _selectedScanAppFile.IsCheck = null;
                    this.ParentItemVM.IsCheck = null;
                    if (null != _allDetailCheckBox)
                    {
                        _allDetailCheckBox.IsChecked = null;
                    }
                    else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                    {
                        this.appDetailInstance._detailCheckbox.IsChecked = null;
                    }
                }
                // The app header is recomputed last because the selected app's state may have just
                // changed.
                UpdateAppCheckboxState();
            }
        }

        /// <summary>
        /// Derives the app header from the rows without touching ParentItemVM; 2 checked of 4 gives
        /// null, and an empty list gives true because 0 equals 0.
        /// </summary>
        private void UpdateAppCheckboxState()
        {
            bool? isChecked = false;
            var completeCheck = ScanAppFileList.Where(a => a.IsCheck == true);
            if (completeCheck != null)
            {
                if (completeCheck.Count() == ScanAppFileList.Count)
                {
                    isChecked = true;
                }
                else if (completeCheck.Count() > 0 && (completeCheck.Count() < ScanAppFileList.Count))
                {
                    isChecked = null;
                }
                else
                {
                    isChecked = false;
                }
            }
            else
            {
                isChecked = false;
            }
            // Only the header control is set inside the dispatcher; the count above runs on the
            // calling thread.
            global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_allCheckBox != null)
                {
                    _allCheckBox.IsChecked = isChecked;
                }
                else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                {
                    this.appDetailInstance._appCheckbox.IsChecked = isChecked;
                }
            }));
        }

        /// <summary>
        /// Handles a click on a parent type checkbox on a new thread: for the type shown here it
        /// updates rows, files and both headers, and for any other type it only updates that type's
        /// model data.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentItemVM)
        {
            new Thread(() =>
            {
                lock (lockTypeChecked)
                {
                    bool checkBoxStatus = parentItemVM.IsCheck == null || parentItemVM.IsCheck.Value;//如果为null默认为true
                                                                                                      // app清理类型和当前清理类型为同一类型
                    if (this.ParentItemVM.DeviceJunkName == parentItemVM.DeviceJunkName) //说明当前checkbox状态改变的和右侧显示的类型是一样的
                    {
                        // Each row takes the new state, and its FileSize becomes SourceSize or 0
                        // to match, as in the app-row toggle.
                        foreach (ScanAppFileViewModel app in ScanAppFileList)
                        {
                            app.IsCheck = checkBoxStatus;
                            if (checkBoxStatus)
                            {
                                app.FileSize = app.SourceSize;
                            }
                            else
                            {
                                app.FileSize = 0;
                            }
                            // 更改当前app节点下的所有detailmodels的状态
                            if (app.AppInfo != null)
                            {
                                foreach (AppDetailFile item in app.AppInfo.AppDetailList)
                                {
                                    item.IsCheck = checkBoxStatus;
                                }
                            }
                        }
                        // 更改当前类型app右侧详细页面显示的数据
                        foreach (AppDetailFileViewModel item in DetailFileList)
                        {
                            item.IsCheck = checkBoxStatus;
                        }

                        // Once at least a page is shown, the full sorted list is also updated so
                        // files not yet paged in follow the new state.
                        if (DetailFileList.Count >= pageSize)
                        {
                            foreach (AppDetailFile detailFile in _sortDetailFileList)
                            {
                                detailFile.IsCheck = checkBoxStatus;
                            }
                        }
                        // Both headers are set inside one dispatcher call after the data loops
                        // finish.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (_allCheckBox != null)
                            {
                                _allCheckBox.IsChecked = checkBoxStatus;
                            }
                            else if (this.appDetailInstance != null && null != this.appDetailInstance._appCheckbox)
                            {
                                this.appDetailInstance._appCheckbox.IsChecked = checkBoxStatus;
                            }
                            if (_allDetailCheckBox != null)
                            {
                                _allDetailCheckBox.IsChecked = checkBoxStatus;
                            }
                            else if (this.appDetailInstance != null && null != this.appDetailInstance._detailCheckbox)
                            {
                                this.appDetailInstance._detailCheckbox.IsChecked = checkBoxStatus;
                            }
                        }));

                        return;
                    }
                    // A type with no scan data has nothing to update.
                    if (parentItemVM.DeviceItemJunk == null)
                    {
                        return;
                    }
                    // 更改app的数据源，当来回切换时相应值也会对应的调整
                    foreach (AppInfo app in parentItemVM.DeviceItemJunk.ScanAppResult)
                    {
                        app.IsCheck = checkBoxStatus;
                        foreach (AppDetailFile item in app.AppDetailList)
                        {
                            item.IsCheck = checkBoxStatus;
                        }
                    }
                }
            }) { Name = "ChangeCheckedType" }.Start();
        }

        /// <summary>
        /// Appends the next page of file rows for the selected app and returns early when all files
        /// are already shown.
        /// </summary>
        public void ChangeDetailFileListData()
        {
            if (DetailFileList.Count >= _sortDetailFileList.Count)
            {
                return;
            }
            // The bound is fixed at the starting count plus pageSize, and the inner check stops at
            // the end of the list: with 301 shown and 450 total, rows 301 to 449 are added.
            for (int i = DetailFileList.Count + pageSize, count = DetailFileList.Count; count < i; count++)
            {
                if (count < _sortDetailFileList.Count)
                {
                    AppDetailFile detailItem = _sortDetailFileList[count];
                    AppDetailFileViewModel detailFileVM = CreateAppDetailFileVM(detailItem);
                    detailFileVM.FileImage = _fileImage;
                    detailFileVM.FileSizeString = ToolsHelperView.SizeConvert(detailItem.FileSize, 2);
                    detailFileVM.ClickCleanItemCheck = new RelayCommand(parameter => ChangeDetailCheckBoxState(detailFileVM));

                    if (global::System.Windows.Application.Current == null)
                    {
                        break;
                    }
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DetailFileList.Add(detailFileVM);
                    }));
                }
            }
            // The last row is flagged as paging after each appended page.
            DetailFileList.Last().IsPaging = true;
        }
    }

    /// <summary>
    /// One app row in the list; it wraps the scanned AppInfo and keeps the app's display and size
    /// values.
    /// </summary>
    public class ScanAppFileViewModel : ViewModelBase
    {
        private AppInfo _appInfo;

        /// <summary>
        /// Set only by the constructor in this file and raises no change notification.
        /// </summary>
        public AppInfo AppInfo
        {
            get { return _appInfo; }
            set
            {
                _appInfo = value;
            }
        }

        /// <summary>
        /// IsCheck reads its value from the AppInfo, so this field only mirrors the last value set.
        /// </summary>
        private bool? _isCheck = false;
        private string _appKey = "";
        private string _appName = "";
        private int _fileCount;
        private long _sourceSize; // 用来保存最初的大小
        /// <summary>
        /// The currently selected size: zero when unchecked, otherwise SourceSize reduced by
        /// unchecked files.
        /// </summary>
        private long _fileSize;
        private int _junkFileCount;
        private long _junkFileSize;
        private int _junkSuspectCount;
        private long _junkSuspectSize;
        private global::System.Windows.Media.Imaging.BitmapSource _appIcon;
        private global::System.Windows.Visibility _isDetailBtnVisible = global::System.Windows.Visibility.Collapsed;
        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        private int _cleanFileCount;
        private long _cleanFileSize;
        private int _noCleanSuspectCount;

        /// <summary>
        /// The AppInfo must not be null, because IsCheck reads and writes through it.
        /// </summary>
        public ScanAppFileViewModel(AppInfo appInfo)
        {
            _appInfo = appInfo;
        }

        /// <summary>
        /// The check state lives on the AppInfo, so a type toggle that writes AppInfo.IsCheck
        /// directly is seen by the row built from it.
        /// </summary>
        public bool? IsCheck
        {
            get { return _appInfo.IsCheck; }
            set
            {
                _isCheck = value;
                _appInfo.IsCheck = _isCheck;
                this.OnPropertyChanged("IsCheck");
            }
        }

        public string AppKey
        {
            get { return _appKey; }
            set
            {
                _appKey = value;
                this.OnPropertyChanged("AppKey");
            }
        }

        public string AppName
        {
            get { return _appName; }
            set
            {
                _appName = value;
                this.OnPropertyChanged("AppName");
            }
        }

        public int FileCount
        {
            get { return _fileCount; }
            set
            {
                _fileCount = value;
                this.OnPropertyChanged("FileCount");
            }
        }

        /// <summary>
        /// Raises no change notification; it only serves as the value FileSize is restored to.
        /// </summary>
        public long SourceSize
        {
            get { return _sourceSize; }
            set
            {
                _sourceSize = value;
            }
        }

        public long FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }

        public int JunkFileCount
        {
            get { return _junkFileCount; }
            set
            {
                _junkFileCount = value;
                this.OnPropertyChanged("JunkFileCount");
            }
        }

        public long JunkFileSize
        {
            get { return _junkFileSize; }
            set
            {
                _junkFileSize = value;
                this.OnPropertyChanged("JunkFileSize");
            }
        }

        public int JunkSuspectCount
        {
            get { return _junkSuspectCount; }
            set
            {
                _junkSuspectCount = value;
                this.OnPropertyChanged("JunkSuspectCount");
            }
        }

        public long JunkSuspectSize
        {
            get { return _junkSuspectSize; }
            set
            {
                _junkSuspectSize = value;
                this.OnPropertyChanged("JunkSuspectSize");
            }
        }

        /// <summary>
        /// Assigning the same bitmap again raises no notification.
        /// </summary>
        public global::System.Windows.Media.Imaging.BitmapSource AppIcon
        {
            get { return _appIcon; }
            set
            {
                if (value == _appIcon)
                    return;
                _appIcon = value;
                this.OnPropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// Starts collapsed, so the detail button stays hidden until something sets this.
        /// </summary>
        public global::System.Windows.Visibility IsDetailBtnVisible
        {
            get { return _isDetailBtnVisible; }
            set
            {
                _isDetailBtnVisible = value;
                this.OnPropertyChanged("IsDetailBtnVisible");
            }
        }

        public global::System.Windows.Input.ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                _clickCleanItemCheck = value;
                this.OnPropertyChanged("ClickCleanItemCheck");
            }
        }

        /// <summary>
        /// Plain storage without change notification, so bound views are not told when these values
        /// change.
        /// </summary>
        public int CleanFileCount
        {
            get { return _cleanFileCount; }
            set { _cleanFileCount = value; }
        }

        public long CleanFileSize
        {
            get { return _cleanFileSize; }
            set { _cleanFileSize = value; }
        }

        public int NoCleanSuspectCount
        {
            get { return _noCleanSuspectCount; }
            set { _noCleanSuspectCount = value; }
        }
    }
}
