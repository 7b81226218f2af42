/*
 * Turns the scan's leftover-file groups for one device into a flat, bindable list of rows. Each
 * group row is followed by one row per file, and file rows are tied to their group by ParentKey
 * matching the group's ItemKey. CreateInitData fills the list on a background thread and hands
 * each add to the UI dispatcher. ControlChildListViewShow shows or hides one group's file rows,
 * and ChangeCheckBoxState, run from each group row's command, keeps the parent item's clean count,
 * clean size and the header check box in step. Each row writes its check state into the scan model
 * it was built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB;
using PhoneCleanView.Utilities;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using PhoneCleanView.ViewModel;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;

namespace PhoneCleanView.ViewModel.Control.Details.System
{
    public class AppLeftOversViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Holds group rows and file rows in one flat sequence. A group's file rows come right
        /// after it, and that is the order the view shows them in.
        /// </summary>
        private ObservableCollection<AppLeftOverDetailModel> _appRemainVMList = new ObservableCollection<AppLeftOverDetailModel>();
        public ObservableCollection<AppLeftOverDetailModel> AppRemainVMList
        {
            get { return _appRemainVMList; }
            set { _appRemainVMList = value; OnPropertyChanged("AppRemainVMList"); }
        }

        /// <summary>
        /// Scan results taken from ParentItemVM.DeviceItemJunk on each CreateInitData call and then
        /// read by the worker thread.
        /// </summary>
        private List<AppRemainModel> _appRemainList;

        /// <summary>
        /// Header check box, assigned from outside. While it is null, ChangeCheckBoxState still
        /// adjusts the counts but skips the tri-state update.
        /// </summary>
        public CheckBox _allDetailCheckBox;
        /// <summary>
        /// Clears the current rows and rebuilds them from the parent item's scan results. It
        /// returns before the rows exist, since the building runs on a new thread. Nothing happens,
        /// not even the clear, when ParentItemVM is null.
        /// </summary>
        public void CreateInitData()
        {
            if (ParentItemVM == null) { return; }
            if (AppRemainVMList != null && AppRemainVMList.Count > 0)
            {
                AppRemainVMList.Clear();
            }
            _appRemainList = ParentItemVM.DeviceItemJunk.AppRemainList;
            Thread t;
            t = new Thread(delegate()
            {
                if (_appRemainList != null && _appRemainList.Count > 0)
                {
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);
                    // Group keys start at 1, file rows keep ItemKey 0 and group rows keep
                    // ParentKey 0, so a lookup by a group's key never returns group rows.
                    int key = 1;
                    foreach (AppRemainModel item in _appRemainList)
                    {
                        AppLeftOverDetailModel appRemainItem = new AppLeftOverDetailModel(item);
                        appRemainItem.ItemKey = key;
                        // A null (mixed) parent check lets each group keep its own saved state. A
                        // set parent value is applied to every group, so parent true checks them
                        // all.
                        if (!ParentItemVM.IsCheck.HasValue)
                        {
                            appRemainItem.IsCheck = item.IsChecked;
                        }
                        else
                        {
                            appRemainItem.IsCheck = ParentItemVM.IsCheck.Value;
                        }
                        appRemainItem.AppDomainTitle = item.AppDomain;
                        appRemainItem.TotalCount = item.FileCount;
                        appRemainItem.FileSize = item.FileSize;

                        // FileSize keeps the raw size that ChangeCheckBoxState adds and subtracts,
                        // while TotalSize, which nothing here sums, holds -1 in place of 0.
                        if (item.FileSize == 0)
                        {
                            ////计算过程中为0
                            appRemainItem.TotalSize = -1;
                        }
                        else
                        {
                            appRemainItem.TotalSize = item.FileSize;
                        }
                        // Only group rows get this command, so only they change the parent's count
                        // and size.
                        appRemainItem.ClickCleanItemCheck = new RelayCommand((parameter) =>
                        {
                            ChangeCheckBoxState(appRemainItem);
                        });
                        // Invoke blocks until the UI thread has added the row, because the
                        // collection is bound to the view. This also keeps each group ahead of its
                        // file rows.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                AppRemainVMList.Add(appRemainItem);
                            }));
                        if (item.AppRemainFileList != null && item.AppRemainFileList.Count > 0)
                        {
                            // The expand control is shown only for groups that have at least one
                            // file.
                            appRemainItem.IsVisibleExpand = Visibility.Visible;
                            foreach (AppRemainFileModel temp in item.AppRemainFileList)
                            {
                                // File rows are built on the same scan model as their group, so
                                // setting a file row's IsCheck writes into that group model's
                                // IsChecked.
                                AppLeftOverDetailModel childItem = new AppLeftOverDetailModel(item);
                                childItem.ParentKey = appRemainItem.ItemKey;
                                // File rows start with the group's check state and a collapsed
                                // content row, so they stay hidden until ControlChildListViewShow
                                // shows them.
                                childItem.IsCheck = appRemainItem.IsCheck;
                                childItem.FileName = temp.FileName;
                                childItem.ParentRowsVisible = global::System.Windows.Visibility.Collapsed;
                                childItem.ChildRowsVisible = global::System.Windows.Visibility.Visible;
                                childItem.ContentRowVisible = global::System.Windows.Visibility.Collapsed;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    AppRemainVMList.Add(childItem);
                                }));
                            }
                        }
                        key++;
                    }
                }
                else
                {
                    SetShowNoDataBorder(ParentItemVM.ScanName, false);
                }
            });
            t.Name = "AppLeftOverListThread";
            t.Start();
        }

        /// <summary>
        /// Sets ContentRowVisible on every row whose ParentKey equals the given row's ItemKey. For
        /// group 2, that is each file row built under group 2. Rows are only shown or hidden, never
        /// added or removed.
        /// </summary>
        public void ControlChildListViewShow(AppLeftOverDetailModel AppRemainInfoItem, Visibility visible)
        {
            int filekey = AppRemainInfoItem.ItemKey;
            IEnumerable<AppLeftOverDetailModel> childFileItemList = AppRemainVMList.Where(a => a.ParentKey == filekey);
            if (childFileItemList != null && childFileItemList.Count() > 0)
            {
                foreach (var item in childFileItemList)
                {
                    item.ContentRowVisible = visible;
                }
            }
        }
        /// <summary>
        /// Runs after a group row's check has changed. Unchecking subtracts one from CleanFileCount
        /// and the group's FileSize from CleanFileSize, while a true or null state adds them.
        /// </summary>
        private void ChangeCheckBoxState(AppLeftOverDetailModel fileItemVM)
        {
            if (fileItemVM.IsCheck == false)
            {
                ParentItemVM.CleanFileCount--;
                ParentItemVM.CleanFileSize -= fileItemVM.FileSize;
            }
            else
            {
                ParentItemVM.CleanFileCount++;
                ParentItemVM.CleanFileSize += fileItemVM.FileSize;
            }
            // Counts checked rows across the whole list, file rows included, and compares that
            // with the list's length. All checked sets the header box to true, none sets it to
            // false, and anything in between sets it to null, so 3 of 5 rows gives null.
            List<AppLeftOverDetailModel> selectList = AppRemainVMList.ToList().FindAll(itemFile => itemFile.IsCheck.Value);
            int selectListNum = selectList != null ? selectList.Count() : 0;
            if (selectListNum == AppRemainVMList.Count())
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = true;
            }
            else if (selectListNum == 0)
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = false;
            }
            else if (selectListNum < AppRemainVMList.Count() && selectListNum != 0)
            {
                if (_allDetailCheckBox != null) _allDetailCheckBox.IsChecked = null;
            }
        }
    }

    /// <summary>
    /// One list row, used either as a group row or as a file row. The three row-visibility
    /// properties decide which layout the row shows.
    /// </summary>
    public class AppLeftOverDetailModel : ViewModelBase
    {
        /// <summary>
        /// Starts true, but CreateInitData always assigns it, and that assignment also writes into
        /// the scan model.
        /// </summary>
        private bool? _isCheck = true;
        public bool? IsCheck
        {
            get { return _isCheck; }
            set
            {
                // The setter writes through to the scan model, so the constructor must have been
                // given a non-null model before IsCheck is set.
                _isCheck = value;
                _appRemainItem.IsChecked = _isCheck;
                OnPropertyChanged("IsCheck");
            }
        }
        private int _itemKey;
        public int ItemKey
        {
            get { return _itemKey; }
            set { _itemKey = value; OnPropertyChanged("ItemKey"); }
        }
        private string _appDomainTitle = "";
        public string AppDomainTitle
        {
            get { return _appDomainTitle; }
            set { _appDomainTitle = value; OnPropertyChanged("AppDomainTitle"); }
        }

        private int _totalCount = 0;
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; OnPropertyChanged("TotalCount"); }
        }

        private long _totalSize = 0;
        public long TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; OnPropertyChanged("TotalSize"); }
        }
        private int _parentKey;
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; OnPropertyChanged("ParentKey"); }
        }

        private string _fileName = "";
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }

        private Visibility _isVisibleExpand = Visibility.Collapsed;
        public Visibility IsVisibleExpand
        {
            get { return _isVisibleExpand; }
            set { _isVisibleExpand = value; OnPropertyChanged("IsVisibleExpand"); }
        }
        /// <summary>
        /// Group rows leave this at its default, Visibility.Visible. File rows set it to Collapsed
        /// and ChildRowsVisible to Visible, so each row shows one layout.
        /// </summary>
        private Visibility _parentRowsVisible;
        public Visibility ParentRowsVisible
        {
            get { return _parentRowsVisible; }
            set { _parentRowsVisible = value; OnPropertyChanged("ParentRowsVisible"); }
        }

        private Visibility _childRowsVisible = Visibility.Collapsed;
        public Visibility ChildRowsVisible
        {
            get { return _childRowsVisible; }
            set { _childRowsVisible = value; OnPropertyChanged("ChildRowsVisible"); }
        }

        private int _rowHeight = 30;
        public int RowHeight
        {
            get { return _rowHeight; }
            set { _rowHeight = value; OnPropertyChanged("RowHeight"); }
        }

        public bool IsExpand { get; set; }

        /// <summary>
        /// Defaults to Visible, so group rows show their content. File rows start Collapsed.
        /// </summary>
        private Visibility _contentRowVisible;
        public Visibility ContentRowVisible
        {
            get { return _contentRowVisible; }
            set { _contentRowVisible = value; OnPropertyChanged("ContentRowVisible"); }
        }

        private string _btnStyleName = "DetailDownBtnStyle";
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set { _btnStyleName = value; OnPropertyChanged("BtnStyleName"); }
        }
        private global::System.Windows.Input.ICommand _clickCleanItemCheck;
        public global::System.Windows.Input.ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }

        /// <summary>
        /// The scan model that IsCheck writes into. A group row and all of its file rows share it.
        /// </summary>
        private AppRemainModel _appRemainItem;
        public AppLeftOverDetailModel(AppRemainModel appRemainItem)
        {
            _appRemainItem = appRemainItem;
        }
    }
}
