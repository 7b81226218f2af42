/*
 * Shows a user-cache item's scanned files in a paged detail list and keeps the file, parent and
 * select-all check states in step. InitLoadScanFiles runs on a background thread: it copies the
 * parent's ScanFileList into _scanFilesCaches sorted by size, then adds the first page of
 * ItemDataModel rows through the UI dispatcher. ChangeDetailFileListData appends later pages from
 * the same cache. Each row's command calls the private ChangeCheckBoxState, which derives the
 * parent's size and tri-state check from the whole cache. The public override pushes a parent's
 * state down to rows and files on another thread.
 */
using PhoneCleanView.Model;
using PhoneCleanView.View.Control.Details;
using PhoneCleanView.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ToolsHelper.SysLog;
using System.Threading;
using System;

namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// User cache ViewModel
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.Control.Details.BaseDetailViewModel" />
    public class UserCachesDetailViewModel : BaseDetailViewModel
    {
        /// <summary>The lock checked</summary>
        object lockChecked = new object();

        /// <summary>The page size</summary>
        private int pageSize = 300;

        /// <summary>The scan user file list</summary>
        private ObservableCollection<ItemDataModel> _scanUserFileList = new ObservableCollection<ItemDataModel>();
        /// <summary>
        /// Gets or sets the scan file list.
        /// </summary>
        /// <value>
        /// The scan file list.
        /// </value>
        public ObservableCollection<ItemDataModel> ScanUserFileList
        {
            get { return _scanUserFileList; }
            set
            {
                _scanUserFileList = value;
                OnPropertyChanged("ScanFileList");
            }
        }
        /// <summary>Scan file caches</summary>
        private List<ScanFileInfo> _scanFilesCaches;
        /// <summary>The file image</summary>
        private BitmapImage _fileImage;
        /// <summary>The is load data
        public bool IsLoadData = false;
        /// <summary>The detail instance</summary>
        public UserCachesDetailControl DetailInstance;
        /// <summary>The _allDetailCheckBox</summary>
        public CheckBox _allDetailCheckBox;
        /// <summary>
        /// Initializes a new instance of the <see cref="UserCachesDetailViewModel" /> class.
        /// </summary>
        public UserCachesDetailViewModel()
        {
        }

        /// <summary>
        /// Initializes the load scan files.
        /// </summary>
        public void InitLoadScanFiles()
        {
            // Without a parent there is no file list to read and nothing to report back to, so the
            // load does nothing.
            if (this.ParentItemVM == null)
            {
                return;
            }

            // Clearing first means a reload replaces the rows instead of appending a second copy.
            if (ScanUserFileList != null && ScanUserFileList.Count > 0)
            {
                ScanUserFileList.Clear();
            }

            if (DetailInstance != null)
            {
                DetailInstance.ResetVerticalOffset();
            }
            // This stays false until the first page has been added, and it stays false when the
            // scan has no files.
            IsLoadData = false;
            Thread createThread = new Thread(new ThreadStart(() =>
            {

                //Fixed FileImage NULL bug.
                Thread.Sleep(600);
                // The shared file icon is created through the dispatcher, so it belongs to the UI
                // thread that renders the rows.
                Application.Current.Dispatcher.Invoke(() => _fileImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DetailFile"))));
                if (this.ParentItemVM.DeviceItemJunk != null && this.ParentItemVM.DeviceItemJunk.ScanFileList != null)
                {

                    // If the parent has no list, _scanFilesCaches keeps whatever it held from an
                    // earlier load.
                    _scanFilesCaches = this.ParentItemVM.DeviceItemJunk.ScanFileList;
                }

                if (_scanFilesCaches != null && _scanFilesCaches.Count > 0)
                {
                    LogMessager.WriteInfo("Scan File Caches Count:" + _scanFilesCaches.Count.ToString());
                    // Largest files come first. The sorted copy replaces the cache, so later
                    // paging and counting use the same order.
                    _scanFilesCaches = _scanFilesCaches.OrderByDescending(m => m.FileSize).ToList();
                    SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                    for (int i = 0; i < _scanFilesCaches.Count; i++)
                    {
                        // The break happens only once i exceeds pageSize, so indices 0 through 300
                        // are added, giving up to 301 rows in the first page.
                        if (i > pageSize)
                        {
                            break;
                        }
                        var itemFile = _scanFilesCaches[i];

                        ItemDataModel itemdata = new ItemDataModel(itemFile);
                        itemdata.FileSizeString = ToolsHelperView.SizeConvert(itemFile.FileSize, 2);
                        // A null parent state means a partial selection, so each file keeps its
                        // own flag; otherwise every row takes the parent's value.
                        if (!this.ParentItemVM.IsCheck.HasValue)
                        {
                            itemdata.IsCheck = itemFile.IsCheck;
                        }
                        else
                        {
                            itemdata.IsCheck = this.ParentItemVM.IsCheck.Value;
                        }
                        itemdata.FileImage = _fileImage;
                        // The command captures this row, so each click recalculates totals for the
                        // row that was clicked.
                        itemdata.ClickCleanItemCheck = new RelayCommand((parameter) =>
                        {
                            ChangeCheckBoxState(itemdata);
                        }
                        );
                   
                        // Stops adding when there is no current Application to dispatch to.
                        if(Application.Current==null)
                        {
                            break;
                        }
                        // Each add goes through the dispatcher because this loop runs on the
                        // background thread.
                        Application.Current.Dispatcher.Invoke(() => ScanUserFileList.Add(itemdata));

                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The select-all box is shared through the ProgramCaches instance. A box
                        // held here is registered there if none is stored yet; otherwise the
                        // stored box is taken. Either way, it is set to the parent's state.
                        var program = ProgramCaches.CreateInstence();
                        if (_allDetailCheckBox != null)
                        {
                            if (program.userCacheCheckBox == null)
                            {
                                program.userCacheCheckBox = _allDetailCheckBox;
                            }
                            _allDetailCheckBox.IsChecked = this.ParentItemVM.IsCheck;
                        }
                        else
                        {
                            _allDetailCheckBox = program.userCacheCheckBox;
                            if (_allDetailCheckBox != null)
                            {
                                _allDetailCheckBox.IsChecked = this.ParentItemVM.IsCheck;
                            }
                        }
                    });
                    IsLoadData = true;
                }
                else
                {
                    SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
                }
            }));
            createThread.Name = "LoadCachesThread";
            createThread.Start();
        }

        /// <summary>
        /// Changes the state of the check box.
        /// </summary>
        /// <param name="parentItemVM">The parent item vm.</param>
        public override void ChangeCheckBoxState(ParentItemViewModel parentItemVM)
        {
            // The work runs on its own thread, and lockChecked makes overlapping calls run one at
            // a time.
            Thread createThread = new Thread(new ThreadStart(() =>
            {
                lock (lockChecked)
                {
                    // A mixed (null) parent state is treated as checking everything.
                    bool checkBoxStatus = parentItemVM.IsCheck == null ? true : parentItemVM.IsCheck.Value;
                    // When the toggled parent is this view model's own item, matched by
                    // DeviceJunkName, the loaded rows and the select-all box are updated. Any
                    // other parent only has its file list flagged.
                    if (parentItemVM.DeviceJunkName == this.ParentItemVM.DeviceJunkName)
                    {
                        List<ItemDataModel> loadedRows = null;
                        // The snapshot of rows is taken on the UI thread, where the collection is
                        // changed.
                        Application.Current.Dispatcher.Invoke(new Action(() => loadedRows = ScanUserFileList.ToList()));
                        foreach (ItemDataModel item in loadedRows)
                        {
                            // ItemDataModel.IsCheck writes through to its ScanFileInfo, so this
                            // also flags the files behind the loaded rows.
                            item.IsCheck = checkBoxStatus;
                        }

                        // With at least a full page loaded, the cache may hold files that have no
                        // row yet, so every cached file is flagged as well.
                        if (ScanUserFileList.Count >= pageSize)
                        {
                            foreach (var item in _scanFilesCaches)
                            {
                                item.IsCheck = checkBoxStatus;
                            }
                        }


                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (_allDetailCheckBox != null)
                            {
                                _allDetailCheckBox.IsChecked = checkBoxStatus;
                            }
                        }));

                        return;
                    }

                    // Another parent's files are only flagged in its ScanFileList. A parent with
                    // no device junk is left as it is.
                    if (parentItemVM.DeviceItemJunk==null)
                    {
                        return;
                    }

                    var fileList = parentItemVM.DeviceItemJunk.ScanFileList;

                    if (fileList != null)
                    {
                        foreach (var item in (fileList))
                        {
                            item.IsCheck = checkBoxStatus;
                        }

                    }
                }

            }));

            createThread.Name = "CheckedCacheThread";
            createThread.Start();

        }

        /// <summary>
        /// Changes the state of the check box.
        /// </summary>
        /// <param name="fileItemVM">The file item vm.</param>
        private void ChangeCheckBoxState(ItemDataModel fileItemVM)
        {
            // The row's current state decides the direction: unchecked subtracts its FileSize,
            // which comes from its ScanFileInfo, and checked adds it.
            if (!fileItemVM.IsCheck)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.FileSize;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.FileSize;
            }

            // Counting uses the whole cache, not just the loaded rows. For example, 1000 cached
            // files with 301 rows shown and all 1000 checked gives true.
            var checkFiles = _scanFilesCaches.FindAll(itemFile => itemFile.IsCheck);
            int checkedCount = checkFiles != null ? checkFiles.Count() : 0;
            // All checked sets the parent and the select-all box to true, none sets them to false,
            // and a partial count sets them to null.
            if (checkedCount == _scanFilesCaches.Count())
            {
                ParentItemVM.IsCheck = true;

                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = true;
                }
            }
            else if (checkedCount == 0)
            {
                ParentItemVM.IsCheck = false;

                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = false;
                }
            }
            else if (checkedCount < _scanFilesCaches.Count() && checkedCount != 0)
            {
                ParentItemVM.IsCheck = null;
                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Changes the detail file list data.
        /// </summary>
        public void ChangeDetailFileListData()
        {
            // Expects _scanFilesCaches to have been filled by InitLoadScanFiles. Once every cached
            // file has a row, there is nothing to append.
            if (ScanUserFileList.Count >= _scanFilesCaches.Count)
            {
                return;
            }

            // Adds the next pageSize rows from where the list ends. For example, 301 rows loaded
            // out of 1000 gives an end of 601 and adds indices 301 to 600.
            int end = ScanUserFileList.Count + pageSize;

            for (int i = ScanUserFileList.Count; i < end; i++)
            {
                // Indices past the end of the cache are skipped, so the last page can be short.
                if (i < _scanFilesCaches.Count)
                {
                    var itemFile = _scanFilesCaches[i];

                    ItemDataModel itemdata = new ItemDataModel(itemFile);
                    itemdata.FileSizeString = ToolsHelperView.SizeConvert(itemFile.FileSize, 2);
                    // Check state follows the same rule as the first page: a mixed parent keeps
                    // each file's own flag.
                    if (!this.ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = itemFile.IsCheck;
                    }
                    else
                    {
                        itemdata.IsCheck = this.ParentItemVM.IsCheck.Value;
                    }
                    itemdata.FileImage = _fileImage;
                    itemdata.ClickCleanItemCheck = new RelayCommand((parameter) =>
                    {
                        ChangeCheckBoxState(itemdata);
                    }
                    );

                    if (Application.Current == null)
                    {
                        break;
                    }
                    Application.Current.Dispatcher.Invoke(() => ScanUserFileList.Add(itemdata));

                }
            }
        }
    }
}
