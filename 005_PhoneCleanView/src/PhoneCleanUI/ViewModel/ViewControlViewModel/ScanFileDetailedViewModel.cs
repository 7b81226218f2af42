/*
 * Backs a detail list for one scan category: temp, cache and cookie entries share one app
 * collection, and media entries use a separate one. CreateViewDate picks the category and fills
 * the matching list from the parent ScanProgressViewModel's scanned items. It then copies those
 * items into a bound collection on the UI thread and subscribes to each item's IsChecked changes.
 * Those handlers keep the header check box and the parent's selected-size text current.
 * BackToScanView writes the checked count and size into the parent's matching summary row, then
 * switches the parent's panels back. MarkLeftmargin gates rebuilding: collections are cleared and
 * refilled only while it is 0.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Security.Cryptography.X509Certificates;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Data;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    public class ScanFileDetailedViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent view model. It supplies the scanned AppDetailList and MediaDetailList, and it
        /// receives the selected-size text, summary-row updates and panel switches.
        /// </summary>
        public ScanProgressViewModel ScanProgressvm;
        /// <summary>
        /// Category last passed to CreateViewDate; item_PropertyChanged and BackToScanView branch
        /// on it.
        /// </summary>
        public ScanFileType scanFileType;
        /// <summary>
        /// Per-category caches, filled from the parent's AppDetailList and reused by later
        /// CreateViewDate calls while non-empty. FindAll builds new lists holding the same item
        /// objects, so check-state changes are seen through both.
        /// </summary>
        public List<AppDetailViewModel> AppTempList = new List<AppDetailViewModel>();
        public List<AppDetailViewModel> AppCachesList = new List<AppDetailViewModel>();
        public List<AppDetailViewModel> CookiesList = new List<AppDetailViewModel>();
        /// <summary>
        /// Replaced by the parent's MediaDetailList the first time it is empty; after that it is
        /// the parent's list object itself, not a copy.
        /// </summary>
        public List<MediaDetailViewModel> MediaList = new List<MediaDetailViewModel>();
        /// <summary>
        /// Gate on rebuilding: the bound collections are cleared and refilled, rows restyled and
        /// header state recomputed only while this is 0. BackToScanView resets it to 0.
        /// </summary>
        public double MarkLeftmargin = 0;
        /// <summary>
        /// Per-category header check states, recomputed from isCheckItem and the items' check
        /// states; IsCheckBox mirrors the one for the category last built or changed.
        /// </summary>
        bool _isTempCheckBox = true;
        bool _isCachesCheckBox = true;
        bool _isCookiesCheckBox = true;
        bool _isMediaCheckBox = true;
        /// <summary>
        /// Cleared when a non-media list is rebuilt and set again in BackToScanView just before
        /// UpdateCleanFileInfo, which writes back only while it is true.
        /// </summary>
        bool _isUpdateScanListCount = true;
        bool isInit = false;
        private ObservableCollection<AppDetailViewModel> _appDetailCollection = new ObservableCollection<AppDetailViewModel>();
        public ObservableCollection<AppDetailViewModel> AppDetailCollection
        {
            get
            {
                return _appDetailCollection;
            }
            set
            {
                _appDetailCollection = value;
                OnPropertyChanged("AppDetailCollection");
            }
        }
        private ObservableCollection<MediaDetailViewModel> _mediaDetailCollection = new ObservableCollection<MediaDetailViewModel>();
        public ObservableCollection<MediaDetailViewModel> MediaDetailCollection
        {
            get
            {
                return _mediaDetailCollection;
            }
            set
            {
                _mediaDetailCollection = value;
                OnPropertyChanged("MediaDetailCollection");
            }
        }
        bool _isCheckBox = true;
        /// <summary>
        /// Bound header check state, shared by all categories; it is overwritten each time a
        /// category's flag is recomputed.
        /// </summary>
        public bool IsCheckBox
        {
            get
            {
                return _isCheckBox;
            }
            set
            {
                _isCheckBox = value;
                OnPropertyChanged("IsCheckBox");
            }
        }
        private System.Windows.Visibility _appListVisibility;
        public System.Windows.Visibility AppListVisibility
        {
            get
            {
                return _appListVisibility;
            }
            set
            {
                _appListVisibility = value;
                OnPropertyChanged("AppListVisibility");
            }
        }
        private System.Windows.Visibility _mediaListVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility MediaListVisibility
        {
            get
            {
                return _mediaListVisibility;
            }
            set
            {
                _mediaListVisibility = value;
                OnPropertyChanged("MediaListVisibility");
            }
        }
        private System.Windows.Visibility _fileCountTitle;
        public System.Windows.Visibility FileCountTitle
        {
            get
            {
                return _fileCountTitle;
            }
            set
            {
                _fileCountTitle = value;
                OnPropertyChanged("FileCountTitle");
            }
        }
        private System.Windows.Visibility _allCheckBox;
        public System.Windows.Visibility AllCheckBox
        {
            get
            {
                return _allCheckBox;
            }
            set
            {
                _allCheckBox = value;
                OnPropertyChanged("AllCheckBox");
            }
        }
        /// <summary>
        /// Category whose collection was last rebuilt. It is set only while MarkLeftmargin is 0,
        /// and UpdateCleanFileInfo uses it to find the summary row.
        /// </summary>
        private ScanFileType currScanType;
        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                // Each get builds a new RelayCommand that runs BackToScanView.
                return new RelayCommand(param =>
                {
                    BackToScanView();
                });
            }
            set
            {
                _backCommand = value;
                OnPropertyChanged("BackCommand");
            }
        }
        public ScanFileDetailedViewModel(ScanProgressViewModel scanProgressvm)
        {
            ScanProgressvm = scanProgressvm;
        }
        /// <summary>
        /// Entry point for showing a category. isCheckItem is the summary row's check state: when
        /// false, every item added is unchecked and the header box is cleared. Nothing happens
        /// unless the parent and its scanProgressView exist.
        /// </summary>
        public void CreateViewDate(ScanFileType scanfiletype, bool isCheckItem)
        {
            scanFileType = scanfiletype;
            if (ScanProgressvm != null && ScanProgressvm.scanProgressView != null)
            {
                if (scanfiletype == ScanFileType.Media)
                {
                    if (MarkLeftmargin == 0)
                    {
                        // Invoke runs synchronously on the UI thread, which owns the bound
                        // collection, so the clear finishes before CreateMediaList adds items and
                        // old entries are not mixed in.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (MediaDetailCollection != null)
                                MediaDetailCollection.Clear();
                        }));
                        // Media visibilities switch only when rebuilding, whereas the app branch
                        // below sets its visibilities on every call.
                        AppListVisibility = System.Windows.Visibility.Collapsed;
                        MediaListVisibility = System.Windows.Visibility.Visible;
                        FileCountTitle = System.Windows.Visibility.Collapsed;
                        currScanType = scanfiletype;
                    }
                    if (ScanProgressvm != null && ScanProgressvm.MediaDetailList != null)
                        CreateMediaList(isCheckItem);
                }
                else
                {
                    if (MarkLeftmargin == 0)
                    {
                        // Suspends write-back while the list is rebuilt; BackToScanView turns it
                        // on again.
                        _isUpdateScanListCount = false;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (AppDetailCollection != null)
                                AppDetailCollection.Clear();
                        }));
                        currScanType = scanfiletype;
                    }
                    FileCountTitle = System.Windows.Visibility.Visible;
                    AppListVisibility = System.Windows.Visibility.Visible;
                    MediaListVisibility = System.Windows.Visibility.Collapsed;
                    // Cleared before the rebuild; TotalAppSize or UpdateAppDetailCollection then
                    // sets the new text.
                    ScanProgressvm.SelectItemTotalSize = "";
                    CreateAppList(scanfiletype, isCheckItem);
                }
            }
        }
        /// <summary>
        /// All three cases run the same steps on their own cached list: fetch if empty, derive the
        /// header state, stripe rows, then push items into AppDetailCollection. Example:
        /// isCheckItem true with 3 of 4 items checked gives 3 != 4, so the header box is cleared;
        /// only all 4 checked sets it.
        /// </summary>
        private void CreateAppList(ScanFileType scanfiletype, bool isCheckItem)
        {
            switch (scanfiletype)
            {
                case ScanFileType.Tmp:
                    // A null result from GetCurrJunkFileAppList leaves the cache null, so the next
                    // call fetches again.
                    if (AppTempList == null || AppTempList.Count == 0)
                        AppTempList = GetCurrJunkFileAppList(scanfiletype);
                    _isTempCheckBox = isCheckItem;
                    if (AppTempList != null)
                    {
                        if (MarkLeftmargin == 0)
                        {
                            var itemsToCheck = AppTempList.FindAll(a => { return a.IsChecked; });
                            if (isCheckItem && itemsToCheck != null && itemsToCheck.Count == AppTempList.Count)
                                _isTempCheckBox = true;
                            else
                                _isTempCheckBox = false;
                            IsCheckBox = _isTempCheckBox;
                            SetAppBorderBackground(AppTempList);
                        }
                        UpdateAppDetailCollection(AppTempList, isInit, isCheckItem);
                    }
                    break;
                case ScanFileType.Caches:
                    if (AppCachesList == null || AppCachesList.Count == 0)
                        AppCachesList = GetCurrJunkFileAppList(scanfiletype);
                    _isCachesCheckBox = isCheckItem;
                    if (AppCachesList != null)
                    {
                        if (MarkLeftmargin == 0)
                        {
                            var itemsToCheck = AppCachesList.FindAll(a => { return a.IsChecked; });
                            if (isCheckItem && itemsToCheck != null && itemsToCheck.Count == AppCachesList.Count)
                                _isCachesCheckBox = true;
                            else
                                _isCachesCheckBox = false;
                            IsCheckBox = _isCachesCheckBox;
                            SetAppBorderBackground(AppCachesList);
                        }

                        UpdateAppDetailCollection(AppCachesList, isInit, isCheckItem);
                    }
                    break;
                case ScanFileType.Cookies:
                    if (CookiesList == null || CookiesList.Count == 0)
                        CookiesList = GetCurrJunkFileAppList(scanfiletype);
                    _isCookiesCheckBox = isCheckItem;
                    if (CookiesList != null)
                    {
                        if (MarkLeftmargin == 0)
                        {
                            var itemsToCheck = CookiesList.FindAll(a => { return a.IsChecked; });
                            if (isCheckItem && itemsToCheck != null && itemsToCheck.Count == CookiesList.Count)
                                _isCookiesCheckBox = true;
                            else
                                _isCookiesCheckBox = false;
                            IsCheckBox = _isCookiesCheckBox;
                            SetAppBorderBackground(CookiesList);
                        }
                        UpdateAppDetailCollection(CookiesList, isInit, isCheckItem);
                    }
                    break;
            }
        }
        /// <summary>
        /// Shades indices 0, 2, 4 and so on (the first, third and fifth rows). Odd indices are not
        /// touched and keep whatever background they already have.
        /// </summary>
        private void SetAppBorderBackground(List<AppDetailViewModel> AppList)
        {
            if (AppList != null && AppList.Count > 0)
            {
                for (int i = 0; i < AppList.Count; i++)
                {
                    //单数的设置背景色
                    if (i % 2 == 0)
                    {
                        AppList[i].BorderBackground = "#ebecee";
                    }
                }
            }
        }
        private void SetMediaBorderBackgroud(List<MediaDetailViewModel> MediaList)
        {
            if (MediaList != null && MediaList.Count > 0)
            {
                for (int i = 0; i < MediaList.Count; i++)
                {
                    //单数的设置背景色
                    if (i % 2 == 0)
                    {
                        MediaList[i].BorderBackground = "#ebecee";
                    }
                }
            }
        }
        /// <summary>
        /// The header is set only when every item is checked and either isCheckItem is true or the
        /// list is empty; an empty list gives 0 == 0, so the header shows checked. With an empty
        /// list or a nonzero MarkLeftmargin, no items are added and the size text becomes "0 B".
        /// </summary>
        private void CreateMediaList(bool isCheckItem)
        {
            if (MediaList.Count == 0)
                MediaList = ScanProgressvm.MediaDetailList;
            _isMediaCheckBox = isCheckItem;
            if (MarkLeftmargin == 0)
            {
                var itemsToCheck = MediaList.FindAll(m => { return m.IsChecked; });
                if ((isCheckItem || MediaList.Count == 0) && itemsToCheck != null && MediaList.Count == itemsToCheck.Count)
                    _isMediaCheckBox = true;
                else
                    _isMediaCheckBox = false;
                IsCheckBox = _isMediaCheckBox;
                SetMediaBorderBackgroud(MediaList);
            }
            if (MediaList != null && MediaList.Count > 0 && MarkLeftmargin == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (MediaDetailViewModel item in MediaList)
                    {
                        // Only ever unchecks: with isCheckItem true, items keep their existing
                        // state.
                        if (!isCheckItem)
                            item.IsChecked = isCheckItem;
                        // Each toggle then refreshes the header box and total through
                        // mediaItem_PropertyChanged.
                        item.PropertyChanged += mediaItem_PropertyChanged;
                        MediaDetailCollection.Add(item);
                    }
                }));
                // Runs after Invoke returns, so the sum sees every item just added.
                TotalMediaSize();
            }
            else
                ScanProgressvm.SelectItemTotalSize = "0 B";
        }
        /// <summary>
        /// Keeps parent items whose info object is an AppInfo with ScanFolderName equal to the enum
        /// name (Tmp gives "Tmp") and a positive AppFileCount. Items with another info type yield
        /// null from the cast and drop out. Returns null rather than an empty list when nothing
        /// matches.
        /// </summary>
        private List<AppDetailViewModel> GetCurrJunkFileAppList(ScanFileType scanfiletype)
        {
            var scantemplist = ScanProgressvm.AppDetailList.FindAll(a => { return (a._appInfo as PhoneCleanUI.Model.AppInfo)?.ScanFolderName == scanfiletype.ToString() && a.AppFileCount > 0; });
            if (scantemplist != null && scantemplist.Count > 0)
            {
                return scantemplist.FindAll(a => { return a.AppFileCount != 0; });
            }
            return null;
        }
        /// <summary>
        /// With a non-empty list and a nonzero MarkLeftmargin, nothing changes. A null or empty
        /// list sets the size text to "0 KB".
        /// </summary>
        private void UpdateAppDetailCollection(List<AppDetailViewModel> AppObjList, bool IsInit, bool isCheckItem)
        {
            if (AppObjList != null && AppObjList.Count > 0)
            {
                if (MarkLeftmargin == 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (AppDetailViewModel item in AppObjList)
                        {
                            if (!isCheckItem)
                                item.IsChecked = isCheckItem;
                            // Keeps the header box and selected size in step with each item's
                            // IsChecked.
                            item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
                            AppDetailCollection.Add(item);
                        }
                    }));
                    TotalAppSize();
                }
            }
            else
            {
                ScanProgressvm.SelectItemTotalSize = "0 KB";
            }
        }
        /// <summary>
        /// Sums AppFileSize over checked items and formats it with CommonTools.GetFileSizeString.
        /// No checked items, a zero sum or any exception shows "0 KB". Example: checked sizes 2048
        /// and 0 sum to 2048, which is formatted; a lone checked item of size 0 shows "0 KB".
        /// </summary>
        private void TotalAppSize()
        {
            try
            {
                if (AppDetailCollection != null && AppDetailCollection.Count > 0)
                {
                    var itemsToCheck = AppDetailCollection.Where(s => s.IsChecked);
                    if (itemsToCheck != null && itemsToCheck.Count() > 0)
                    {
                        var total = itemsToCheck.Sum(s => s.AppFileSize);
                        if (total != 0)
                            ScanProgressvm.SelectItemTotalSize = CommonTools.GetFileSizeString(total, 2);
                        else
                            ScanProgressvm.SelectItemTotalSize = "0 KB";
                    }
                    else
                        ScanProgressvm.SelectItemTotalSize = "0 KB";
                }
                else
                    ScanProgressvm.SelectItemTotalSize = "0 KB";
            }
            catch (Exception)
            {
                ScanProgressvm.SelectItemTotalSize = "0 KB";
            }
        }
        /// <summary>
        /// Same steps over FileSize. The no-selection text is "0 B", while an exception shows "0
        /// KB".
        /// </summary>
        private void TotalMediaSize()
        {
            try
            {
                if (MediaDetailCollection != null && MediaDetailCollection.Count > 0)
                {
                    var itemsToCheck = MediaDetailCollection.Where(s => s.IsChecked).Sum(s => s.FileSize);
                    if (itemsToCheck != 0)
                        ScanProgressvm.SelectItemTotalSize = CommonTools.GetFileSizeString(itemsToCheck, 2);
                    else
                        ScanProgressvm.SelectItemTotalSize = "0 B";
                }
                else
                    ScanProgressvm.SelectItemTotalSize = "0 B";
            }
            catch (Exception)
            {
                ScanProgressvm.SelectItemTotalSize = "0 KB";
            }
        }
        /// <summary>
        /// Reacts only to IsChecked. The header is set only when the collection is non-empty and
        /// every item is checked; for example, unchecking one of 5 items gives 4 != 5 and clears
        /// it. Only Tmp, Caches and Cookies have a case updating their flag.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "IsChecked")
            {
                bool istrue = false;
                var itemsToCheck = AppDetailCollection.Where(a => { return a.IsChecked; });
                if (itemsToCheck != null && itemsToCheck.Count() > 0)
                {
                    if (itemsToCheck.Count() == AppDetailCollection.Count)
                        istrue = true;
                    else
                        istrue = false;
                }
                else
                    istrue = false;
                switch (scanFileType)
                {
                    case ScanFileType.Tmp: _isTempCheckBox = istrue; IsCheckBox = _isTempCheckBox; break;
                    case ScanFileType.Caches: _isCachesCheckBox = istrue;  IsCheckBox = _isCachesCheckBox; break;
                    case ScanFileType.Cookies: _isCookiesCheckBox = istrue;  IsCheckBox = _isCookiesCheckBox; break;
                }
                TotalAppSize();
            }
        }
        /// <summary>
        /// Where never returns null, so the header simply tracks whether the checked count equals
        /// the collection count.
        /// </summary>
        private void mediaItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "IsChecked")
            {
                bool istrue = false;
                var itemsToCheck = MediaDetailCollection.Where(a => { return a.IsChecked; });
                if (itemsToCheck != null)
                {
                    if (itemsToCheck.Count() == MediaDetailCollection.Count)
                        istrue = true;
                    else
                        istrue = false;
                }
                else
                    istrue = false;
                _isMediaCheckBox = istrue;
                IsCheckBox = _isMediaCheckBox;
                TotalMediaSize();
            }
        }
        /// <summary>
        /// Order matters here. The selection is written into the parent's summary row before the
        /// panels switch back. MarkLeftmargin is reset to 0 so the next CreateViewDate rebuilds its
        /// collection.
        /// </summary>
        private void BackToScanView()
        {
            if (ScanProgressvm != null)
            {
                _isUpdateScanListCount = true;
                if (scanFileType == ScanFileType.Media)
                    UpdateCleanMediaInfo();                    
                else
                    UpdateCleanFileInfo();
                if (ScanProgressvm != null)
                {
                    ScanProgressvm.ItemPanel = System.Windows.Visibility.Collapsed;
                    ScanProgressvm.ScanningPanel = System.Windows.Visibility.Visible;
                }
                MarkLeftmargin = 0;
                ScanProgressvm.BookScanJunkFileDetailAnimation(new Thickness(0, 0, 0, 0));
            }
        }
        /// <summary>
        /// Writes the checked selection into the first ScanListCollection row whose ScanFileType
        /// equals currScanType. Example: checked items with AppFileCount 5 and 3 and sizes 1000 and
        /// 0 give count 8, text "8" and the formatted size of 1000. A nonzero count with a zero
        /// total size shows "0"; with nothing checked, the row is reset to "-" and unchecked.
        /// </summary>
        private void UpdateCleanFileInfo()
        {
            try
            {
                if (AppDetailCollection != null && AppDetailCollection.Count > 0 && _isUpdateScanListCount)
                {
                    var itemsToCheck = AppDetailCollection.Where(a => a.IsChecked);
                    if (itemsToCheck != null && itemsToCheck.Count() > 0)
                    {
                        // Sums each app's AppFileCount rather than counting apps, unlike the media
                        // write-back.
                        int filecount = itemsToCheck.Sum(c => c.AppFileCount);
                        long filesize = itemsToCheck.Sum(c => c.AppFileSize);
                        
                        if (ScanProgressvm != null && ScanProgressvm.ScanListCollection != null)
                        {
                            var scanlistitem = ScanProgressvm.ScanListCollection.Where(s => { return s.ScanFileType == currScanType; });
                            // If no row matches, First throws InvalidOperationException; the catch
                            // below swallows it and the row is left unchanged.
                            if (scanlistitem != null && scanlistitem.First() != null)
                            {
                                var _scanlist = scanlistitem.First();
                                _scanlist.IsCheck = true;
                                _scanlist.ScanFileCount = filecount;
                                if (filecount > 0)
                                    _scanlist.ScanFileCountString = filecount.ToString();
                                else
                                    _scanlist.ScanFileCountString = "-";
                                if (filesize > 0)
                                    _scanlist.ScanFileSizeString = CommonTools.GetFileSizeString(filesize,2);
                                else if (filecount > 0)
                                        _scanlist.ScanFileSizeString = "0";
                                else
                                    _scanlist.ScanFileSizeString = "-";
                            }
                        }
                    }
                    else
                    {
                        if (ScanProgressvm != null && ScanProgressvm.ScanListCollection != null)
                        {
                            var scanlistitem = ScanProgressvm.ScanListCollection.Where(s => { return s.ScanFileType == currScanType; });
                            if (scanlistitem != null && scanlistitem.First() != null)
                            {
                                var _scanlist = scanlistitem.First();
                                _scanlist.ScanFileCount = 0;
                                _scanlist.ScanFileCountString = "-";
                                _scanlist.ScanFileSizeString = "-";
                                _scanlist.IsCheck = false;                                
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Media counterpart of UpdateCleanFileInfo. The count is the number of checked items, and
        /// the size is always formatted, even when zero. The target is the first row whose
        /// ScanFileType is Media.
        /// </summary>
        private void UpdateCleanMediaInfo()
        {
            try
            {
                if (MediaDetailCollection != null && MediaDetailCollection.Count > 0)
                {
                    var itemsToCheck = MediaDetailCollection.Where(a => a.IsChecked);
                    if (itemsToCheck != null && itemsToCheck.Count() > 0)
                    {
                        int filecount = itemsToCheck.Count();
                        long filesize = itemsToCheck.Sum(c => c.FileSize);
                        
                        if (ScanProgressvm != null && ScanProgressvm.ScanListCollection != null)
                        {
                            var scanlistitem = ScanProgressvm.ScanListCollection.Where(s => { return s.ScanFileType == ScanFileType.Media; });
                            if (scanlistitem != null && scanlistitem.First() != null)
                            {
                                var _scanlist = scanlistitem.First();
                                _scanlist.IsCheck = true;
                                if (filecount > 0)
                                {
                                    _scanlist.ScanFileCount = filecount;
                                    _scanlist.ScanFileCountString = filecount.ToString();
                                }
                                else
                                    _scanlist.ScanFileCountString = "-";
                                _scanlist.ScanFileSizeString = CommonTools.GetFileSizeString(filesize, 2);
                            }
                        }
                    }
                    else
                    {
                        if (ScanProgressvm != null && ScanProgressvm.ScanListCollection != null)
                        {
                            var scanlistitem = ScanProgressvm.ScanListCollection.Where(s => { return s.ScanFileType == ScanFileType.Media; });
                            if (scanlistitem != null && scanlistitem.First() != null)
                            {
                                var _scanlist = scanlistitem.First();
                                _scanlist.ScanFileCount = 0;
                                _scanlist.ScanFileCountString = "-";
                                _scanlist.ScanFileSizeString = "-";
                                _scanlist.IsCheck = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Sets the parent's all-select box only when every summary row has IsCheck; a null or
        /// empty ScanListCollection leaves it unchanged.
        /// </summary>
        private void UpdateAllCheckBox()
        {
            if (ScanProgressvm.ScanListCollection != null && ScanProgressvm.ScanListCollection.Count > 0)
            {               
                var itemsToCheck = ScanProgressvm.ScanListCollection.Where(s => { return s.IsCheck; });
                if (itemsToCheck != null && itemsToCheck.Count() == ScanProgressvm.ScanListCollection.Count())
                {
                    ScanProgressvm.IsAllCheckBox = true;
                }
                else
                {
                    ScanProgressvm.IsAllCheckBox = false;
                }
            }
        }
    }
}
