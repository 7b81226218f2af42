/*
 * Builds the details list for leftover app files found by a deep scan and keeps the checked totals
 * in step with the scan item. The constructor flattens the AppRemainModel list into one
 * ObservableCollection. Each app becomes a parent row keyed from 1, followed by one child row per
 * file that points back through ParentKey. Tick changes from the view go through BaseCheckedMethod
 * or OnChanageCheckMethod. Both end in ComputeAppRemainCountOrSize, which refreshes the shown
 * count and size and writes them into the shared ScanItemModel; BackCommand hands control back to
 * the owning ScanViewModel.
 */
using PhoneCleanUI.DataAccess.DeepClean.AppRemainFiles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The view binds to this model for the header tick box, title, totals and row list; the
    /// ScanItemModel and ScanViewModel it receives are shared with the scan page.
    /// </summary>
    public class AppRemainViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts true because every row is created checked.
        /// </summary>
        private Boolean _baseChecked = true;
        private string _titleName = "";
        /// <summary>
        /// The pair "0" with an empty unit is what ConvertAppRemainTotalSize writes whenever the
        /// selected size is zero.
        /// </summary>
        private string _sizeResult = "0";
        private string _sizeUnitChar = "";
        /// <summary>
        /// Sum of TotalCount over the checked rows; file rows add 0 because their TotalCount is
        /// never set.
        /// </summary>
        private int _totalRemainCount;
        /// <summary>
        /// Flat list in display order, where each app row is directly followed by its file rows.
        /// </summary>
        private ObservableCollection<AppRemainInfoModel> _appRemainVMList = new ObservableCollection<AppRemainInfoModel>();
        private List<AppRemainModel> _appRemainList;
        /// <summary>
        /// Its CleanFileSize, CleanFileCount and FileCountText are overwritten on every recount.
        /// </summary>
        private ScanItemModel _scanItem;
        private ScanViewModel _scanvm;

        private ICommand _backCommand;

        public Boolean BaseChecked
        {
            get { return _baseChecked; }
            set
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        public int TotalRemainCount
        {
            get { return _totalRemainCount; }
            set
            {
                _totalRemainCount = value;
                OnPropertyChanged("TotalRemainCount");
            }
        }

        public string SizeResult
        {
            get { return _sizeResult; }
            set
            {
                _sizeResult = value;
                OnPropertyChanged("SizeResult");
            }
        }

        public string SizeUnitChar
        {
            get { return _sizeUnitChar; }
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar");
            }
        }

        public ObservableCollection<AppRemainInfoModel> AppRemainVMList
        {
            get { return _appRemainVMList; }
            set
            {
                _appRemainVMList = value;
                OnPropertyChanged("AppRemainVMList");
            }
        }
        /// <summary>
        /// The getter builds a new RelayCommand on each read; the command ignores its parameter and
        /// calls BackScanCompleteView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    BackScanCompleteView();
                });
            }
            set
            {
                _backCommand = value;
            }
        }

        /// <summary>
        /// The scanItem argument must not be null, since ScanName is read at once. SizeUnitChar
        /// gets the resource text first, and StartAppRemainViewData replaces it only when the list
        /// has entries, so a null or empty list shows "0" with the resource unit.
        /// </summary>
        public AppRemainViewModel(List<AppRemainModel> AppRemainList, ScanItemModel scanItem,ScanViewModel scanvm)
        {
            _scanItem = scanItem;
            _scanvm = scanvm;
            _appRemainList = AppRemainList;
            this.TitleName = scanItem.ScanName;
            this.SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");
            StartAppRemainViewData();
        }

        /// <summary>
        /// A null or empty list leaves AppRemainVMList empty and the totals untouched.
        /// </summary>
        private void StartAppRemainViewData()
        {
            if (_appRemainList != null && _appRemainList.Count > 0)
            {
                // Parent keys start at 1 because every app row keeps ParentKey 0, which marks it
                // as top level; a file row's ParentKey holds its parent's key.
                int initItemKey = 1;
                // Initial totals cover every app, since all rows start checked. For example, apps
                // with 3 files of 300 bytes and 2 files of 200 bytes give count 5 and a size of
                // 500 before conversion.
                this.TotalRemainCount = _appRemainList.Sum(a => a.FileCount);
                long totalSize = _appRemainList.Sum(a => a.FileSize);
                ConvertAppRemainTotalSize(totalSize);
                foreach (AppRemainModel appItem in _appRemainList)//遍历应用域对象
                {
                    AppRemainInfoModel parentRemainItem = new AppRemainInfoModel(appItem);
                    parentRemainItem.ItemKey = initItemKey;
                    parentRemainItem.AppDomainTitle = appItem.AppDomain;
                    parentRemainItem.TotalCount = appItem.FileCount;
                    parentRemainItem.TotalSize = appItem.FileSize;
                    // The expand control is shown only for apps whose file list has entries, and
                    // only those apps get child rows below.
                    if (appItem.AppRemainFileList != null && appItem.AppRemainFileList.Count > 0)
                    {
                        parentRemainItem.IsVisibleExpand = Visibility.Visible;
                    }
                    else
                    {
                        parentRemainItem.IsVisibleExpand = Visibility.Collapsed;
                    }
                    // The parent is added before its children so that the flat list reads app,
                    // then its files.
                    AppRemainVMList.Add(parentRemainItem);
                    if (parentRemainItem.IsVisibleExpand == Visibility.Visible)//应用域对应的文件条数大于0
                    {
                        foreach (AppRemainFileModel remainFileItem in appItem.AppRemainFileList)
                        {
                            // File rows wrap the same AppRemainModel as their app row, so an
                            // IsChecked write on any of them sets that one model's flag, and the
                            // last write wins.
                            AppRemainInfoModel childRemainFileItem = new AppRemainInfoModel(appItem);
                            childRemainFileItem.ParentKey = parentRemainItem.ItemKey;
                            childRemainFileItem.FileName = remainFileItem.FileName;
                            // Only FileName and FileSize are set here; TotalCount and TotalSize
                            // stay 0, so file rows contribute nothing to the summed totals.
                            childRemainFileItem.FileSize = remainFileItem.FileSize;
                            // Switches the row to the file layout; app rows keep ParentRowsVisible
                            // at its default of Visible and ChildRowsVisible at Collapsed.
                            childRemainFileItem.ParentRowsVisible = Visibility.Collapsed;
                            childRemainFileItem.ChildRowsVisible = Visibility.Visible;
                            AppRemainVMList.Add(childRemainFileItem);
                        }
                    }
                    // The key advances once per app, including apps without files.
                    initItemKey = initItemKey + 1;
                }
            }
        }

        /// <summary>
        /// Sets both SizeResult and SizeUnitChar. A positive size goes through FileSizeConvert,
        /// which fills the number text and unit text by ref; zero or a negative size gives "0" with
        /// an empty unit.
        /// </summary>
        private void ConvertAppRemainTotalSize(long totalSize)
        {
            if (totalSize > 0)
            {
                string sizeResult = "";
                string sizeChar = "";
                ToolsHelpeView.FileSizeConvert(totalSize, 2, ref sizeResult, ref sizeChar);
                this.SizeResult = sizeResult;
                this.SizeUnitChar = sizeChar;
            }
            else
            {
                this.SizeResult = "0";
                this.SizeUnitChar = "";
            }
        }


        /// <summary>
        /// Applies the header tick to every row, then recounts: ticking sums the whole list, while
        /// unticking passes null to zero the totals. On an empty list nothing changes.
        /// </summary>
        public void BaseCheckedMethod(Boolean isChecked)
        {
            if (AppRemainVMList != null && AppRemainVMList.Count > 0)
            {
                foreach (AppRemainInfoModel AppRemainRow in AppRemainVMList)
                {
                    AppRemainRow.IsChecked = isChecked;
                }
                if (isChecked)
                {
                    ComputeAppRemainCountOrSize(AppRemainVMList);
                }
                else
                {
                    ComputeAppRemainCountOrSize(null);
                }
            }
        }

        /// <summary>
        /// Runs after a single row's tick changes; it derives the header state and recounts from
        /// the checked rows. Where is lazy, so each Count and Sum re-reads the current IsChecked
        /// values.
        /// </summary>
        public void OnChanageCheckMethod()
        {
            if (AppRemainVMList != null && AppRemainVMList.Count > 0)
            {
                IEnumerable<AppRemainInfoModel> checkEnumarable = AppRemainVMList.Where(a => a.IsChecked == true);
                if (checkEnumarable != null && checkEnumarable.Count() > 0)
                {
                    IEnumerable<AppRemainInfoModel> parentCountChecked = AppRemainVMList.Where(a => a.ParentKey == 0);
                    // The header box is ticked only when every row, app and file, is ticked.
                    // For example, with 2 apps having 3 files in total and every row ticked,
                    // 5 ticked rows match the 5 rows listed.
                    if (checkEnumarable.Count() == AppRemainVMList.Count)
                    {
                        this.BaseChecked = true;
                    }
                    else
                    {
                        this.BaseChecked = false;
                    }
                    ComputeAppRemainCountOrSize(checkEnumarable);
                }
                else
                {
                    // With no row checked, the header is cleared and the totals are zeroed through
                    // the null path.
                    this.BaseChecked = false;
                    ComputeAppRemainCountOrSize(null);
                }
            }
        }


        /// <summary>
        /// Shows or hides the file rows under one app by matching ParentKey to the passed row's
        /// ItemKey. It expects an app row, because file rows keep ItemKey 0.
        /// </summary>
        public void ControlChildListViewShow(AppRemainInfoModel AppRemainInfoItem, Visibility visible)
        {
            int filekey = AppRemainInfoItem.ItemKey;
            IEnumerable<AppRemainInfoModel> childRemainEnumerable = AppRemainVMList.Where(a => a.ParentKey == filekey);
            if (childRemainEnumerable != null && childRemainEnumerable.Count() > 0)
            {
                foreach (AppRemainInfoModel appRemainChildItem in childRemainEnumerable)
                {
                    appRemainChildItem.ContentRowVisible = visible;
                }
            }
        }

        /// <summary>
        /// Sums TotalCount and TotalSize over the given rows, where only app rows carry values.
        /// Example: with apps of 3 files/300 bytes and 2 files/200 bytes, ticking only the second
        /// app and its files gives count 2 and size 200. A ticked file row under an unticked app
        /// adds 0, and null or empty input resets everything to 0.
        /// </summary>
        public void ComputeAppRemainCountOrSize(IEnumerable<AppRemainInfoModel> ComputeEnumerable)
        {
            long totalSize = 0;
            if (ComputeEnumerable != null && ComputeEnumerable.Count() > 0)
            {
                this.TotalRemainCount = ComputeEnumerable.Sum(c => c.TotalCount);
                totalSize = ComputeEnumerable.Sum(c => c.TotalSize);
                ConvertAppRemainTotalSize(totalSize);
            }
            else
            {
                totalSize = 0;
                this.TotalRemainCount = 0;
                ConvertAppRemainTotalSize(0);
            }

            // The scan item receives the raw byte total rather than the converted text, plus the
            // count as a number and as a string.
            if (_scanItem != null)
            {
                _scanItem.CleanFileSize = totalSize;
                _scanItem.CleanFileCount = TotalRemainCount;
                _scanItem.FileCountText = TotalRemainCount.ToString();
            }
        }

        /// <summary>
        /// 返回完扫描信息
        /// </summary>
        private void BackScanCompleteView()
        {
            // Without a scan view model the back command does nothing.
            if (_scanvm != null)
            {
                _scanvm.StartAnimation(0);
                _scanvm.StartListTitleBg(700);
            }
        }
    }

    /// <summary>
    /// One row of the flat details list, used for both app rows and file rows. ParentKey 0 marks an
    /// app row, which uses the title and total fields; any other value marks a file row, which uses
    /// FileName and FileSize.
    /// </summary>
    public class AppRemainInfoModel : ViewModelBase
    {
        /// <summary>
        /// Must not be null, because the IsChecked setter writes through to it.
        /// </summary>
        private AppRemainModel _appRemainItem;
        /// <summary>
        /// New rows start checked; the wrapped model's flag is left alone until the setter runs.
        /// </summary>
        private Boolean _isChecked = true;
        private int _itemKey;
        private string _appDomainTitle = "";
        private int _totalCount;
        private long _totalSize;
        private int _parentKey;
        private String _fileName = "";
        private long _fileSize;
        /// <summary>
        /// Visibility defaults to Visible, so the row shows its expand control unless this is set.
        /// </summary>
        private Visibility _isVisibleExpand;
        private Visibility _parentRowsVisible;
        private Visibility _childRowsVisible = Visibility.Collapsed;
        /// <summary>
        /// Defaults to Visible; ControlChildListViewShow sets it on file rows to collapse or expand
        /// them.
        /// </summary>
        private Visibility _contentRowVisible;
        private int _rowHeight = 30;
        /// <summary>
        /// The setter raises no PropertyChanged, so bindings don't see later changes.
        /// </summary>
        private Boolean _isExpand = true;
        private string _btnStyleName = "DetailUpBtnStyle";
        public AppRemainInfoModel (AppRemainModel appRemainItem)
	    {
            _appRemainItem = appRemainItem;
	    }

        public Boolean IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Copies the tick into the wrapped scan model, so the selection reaches code that
                // holds AppRemainModel.
                _appRemainItem.IsChecked = _isChecked;
                OnPropertyChanged("IsChecked");
            }
        }

        public int ItemKey
        {
            get { return _itemKey; }
            set
            {
                _itemKey = value;
                OnPropertyChanged("ItemKey");
            }
        }

        public string AppDomainTitle
        {
            get { return _appDomainTitle; }
            set
            {
                _appDomainTitle = value;
                OnPropertyChanged("AppDomainTitle");
            }
        }

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }

        public long TotalSize
        {
            get { return _totalSize; }
            set
            {
                _totalSize = value;
                OnPropertyChanged("TotalSize");
            }
        }

        public int ParentKey
        {
            get { return _parentKey; }
            set
            {
                _parentKey = value;
                OnPropertyChanged("ParentKey");
            }
        }

        public String FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        public Visibility IsVisibleExpand
        {
            get { return _isVisibleExpand; }
            set
            {
                _isVisibleExpand = value;
                OnPropertyChanged("IsVisibleExpand");
            }
        }

        public Visibility ParentRowsVisible
        {
            get { return _parentRowsVisible; }
            set
            {
                _parentRowsVisible = value;
                OnPropertyChanged("ParentRowsVisible");
            }
        }

        public Visibility ChildRowsVisible
        {
            get { return _childRowsVisible; }
            set
            {
                _childRowsVisible = value;
                OnPropertyChanged("ChildRowsVisible");
            }
        }

        public int RowHeight
        {
            get { return _rowHeight; }
            set
            {
                _rowHeight = value;
                OnPropertyChanged("RowHeight");
            }
        }

        public Boolean IsExpand
        {
            get { return _isExpand; }
            set
            {
                _isExpand = value;
            }
        }

        public Visibility ContentRowVisible
        {
            get { return _contentRowVisible; }
            set
            {
                _contentRowVisible = value;
                OnPropertyChanged("ContentRowVisible");
            }
        }

        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set
            {
                _btnStyleName = value;
                OnPropertyChanged("BtnStyleName");
            }
        }
    }
}
