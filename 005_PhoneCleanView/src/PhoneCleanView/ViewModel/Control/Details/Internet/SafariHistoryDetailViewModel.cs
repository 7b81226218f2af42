/*
 * Backs the Safari history detail list for one scanned junk item. It loads the item's history
 * records in pages and keeps row checkboxes, the select-all checkbox, and the parent item's check
 * state and clean totals in step. CreateInitData must run first: it takes the parent's history
 * list and builds the first batch of rows. Each later call to ChangeSafariHistoryListData appends
 * the next pageSize rows. A parent checkbox click runs the public ChangeCheckBoxState on a worker
 * thread, while each row's command calls the private overload to adjust totals and the three-state
 * parent check.
 */
using PhoneCleanView.DataAccess;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    /// <summary>
    /// Safari History vm
    /// </summary>
    public class SafariHistoryDetailViewModel : BaseDetailViewModel
    {
        #region variable

        /// <summary>
        /// data model
        /// </summary>
        List<HistoryDataModel> _historyDataList = new List<HistoryDataModel>();

        /// <summary>
        /// checkbox object
        /// </summary>
        public CheckBox _allDetailCheckBox;

        /// <summary>
        /// Serialises the worker threads started by parent-checkbox clicks.
        /// </summary>
        private object lockParentChecked = new object();

        /// <summary>
        /// page size
        /// </summary>
        private int pageSize = 300;

        #endregion;

        #region page

        /// <summary>
        /// list
        /// </summary>
        private ObservableCollection<SafariHistoryDetailModel> _safariHistoryDataList = new ObservableCollection<SafariHistoryDetailModel>();
        public ObservableCollection<SafariHistoryDetailModel> SafariHistoryDataList
        {
            get
            {
                return _safariHistoryDataList;
            }
            set
            {
                _safariHistoryDataList = value;
                OnPropertyChanged("SafariHistoryDataList");
            }
        }
        #endregion

        #region method

        /// <summary>
        /// create init data
        /// </summary>
        public void CreateInitData()
        {
            if (ParentItemVM == null)
                return;
            if (SafariHistoryDataList != null && SafariHistoryDataList.Count > 0)
            {
                SafariHistoryDataList.Clear();
            }

            // The field now refers to the parent's own list, so the check changes below land in
            // the junk item's data.
            _historyDataList = ParentItemVM.DeviceItemJunk.HistoryDataList;
            int count = 0;
            if (_historyDataList != null && _historyDataList.Count > 0)
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, true);

                foreach (HistoryDataModel item in _historyDataList)
                {
                    // count is checked before each add, so indices 0 to 300 give at most 301 rows
                    // here.
                    if (count > 300)
                    {
                        break;
                    }
                    SafariHistoryDetailModel safariHistoryItem = new SafariHistoryDetailModel(item);
                    safariHistoryItem.KeyID = item.KeyId;
                    // A partial parent (null) keeps each record's own state; a definite one is
                    // applied to the row and, through write-through, to the record.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        safariHistoryItem.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        safariHistoryItem.IsCheck = ParentItemVM.IsCheck.Value;
                    }

                    safariHistoryItem.LastVisitedDate = item.LastVisitedDate;
                    safariHistoryItem.Title = item.Title;
                    safariHistoryItem.VisitURL = item.VisitURL;
                    safariHistoryItem.VisitCount = item.VisitCount;

                    safariHistoryItem.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        this.ChangeCheckBoxState(safariHistoryItem);

                    });
                    SafariHistoryDataList.Add(safariHistoryItem);
                    count++;
                }
            }
            else
            {
                // A null or empty history list passes false here.
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }

            // Counts only the loaded rows, not records that have not yet been paged in.
            ParentItemVM.CleanFileCount = SafariHistoryDataList.Where(p => p.IsCheck == true).Count();
        }



        /// <summary>
        /// Click the parent checkbox
        /// </summary>
        /// <param name="parentState"></param>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            // The work runs on a new thread. The row copy and the select-all update are marshalled
            // to the UI thread, but the row IsCheck writes are not.
            global::System.Threading.Thread t1 = new global::System.Threading.Thread(() =>
            {
                lock (lockParentChecked)
                {
                    bool checkBoxStatus = false;
                    // Only an explicit false clears the rows; true and the partial null state both
                    // check everything.
                    if (!parentState.IsCheck.HasValue || parentState.IsCheck.Value)
                    {
                        checkBoxStatus = true;
                    }

                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                    {
                        List<SafariHistoryDetailModel> loadedRows = null;
                        // Invoke blocks until the copy is taken, so loadedRows is set before the
                        // loop uses it.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            loadedRows = SafariHistoryDataList.ToList();
                        }));
                        foreach (SafariHistoryDetailModel item in loadedRows)
                        {
                            item.IsCheck = checkBoxStatus;
                        }

                        // With more than 300 rows loaded, every record in the full list is set
                        // too, not only the loaded ones.
                        if (loadedRows.Count > 300)
                        {
                            foreach (HistoryDataModel item in _historyDataList)
                            {
                                item.IsChecked = checkBoxStatus;
                            }
                        }


                        if (checkBoxStatus)
                        {
                            ParentItemVM.CleanFileCount = loadedRows.Where(p => p.IsCheck == true).Count();
                        }
                        else
                        {
                            // Unchecking sets the count to 0 directly rather than recounting.
                            ParentItemVM.CleanFileCount = 0;
                        }

                        ParentItemVM.DeviceItemJunk.IsChecked = checkBoxStatus;

                        // The select-all checkbox is a UI element, so it is set on the UI thread.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _allDetailCheckBox.IsChecked = checkBoxStatus;
                        }));
                    }
                }
            });
            t1.Start();
        }


        /// <summary>
        /// Click the item checkbox
        /// </summary>
        /// <param name="fileItemVM"></param>
        private void ChangeCheckBoxState(SafariHistoryDetailModel fileItemVM)
        {
            // Uses the record's FileSize; the row's current state decides whether it is added to
            // or taken off the totals.
            if (!fileItemVM.IsCheck)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.FileSize;
                ParentItemVM.CleanFileCount--;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.FileSize;
                ParentItemVM.CleanFileCount++;
            }

            // All checked gives true, none gives false, some gives null. An empty list counts as
            // all checked, since 0 equals 0.
            List<SafariHistoryDetailModel> checkedList = SafariHistoryDataList.ToList().FindAll(itemFile => itemFile.IsCheck);
            int checkedCount = checkedList != null ? checkedList.Count() : 0;
            if (checkedCount == SafariHistoryDataList.Count())
            {
                ParentItemVM.IsCheck = true;
                if (_allDetailCheckBox != null)
                    _allDetailCheckBox.IsChecked = true;
            }
            else if (checkedCount == 0)
            {
                ParentItemVM.IsCheck = false;
                if (_allDetailCheckBox != null)
                    _allDetailCheckBox.IsChecked = false;
            }
            else if (checkedCount < SafariHistoryDataList.Count() && checkedCount != 0)
            {
                ParentItemVM.IsCheck = null;
                if (_allDetailCheckBox != null)
                    _allDetailCheckBox.IsChecked = null;
            }
        }


        /// <summary>
        /// change the history list data
        /// </summary>
        public void ChangeSafariHistoryListData()
        {
            // Returns once every record has a row, which also covers an empty list.
            if (SafariHistoryDataList.Count >= _historyDataList.Count)
            {
                return;
            }

            // For example, with 301 of 700 rows loaded, this call adds indices 301 to 600 and the
            // next adds 601 to 699.
            int maxPageIndex = SafariHistoryDataList.Count + pageSize;
            for (int i = SafariHistoryDataList.Count; i < maxPageIndex; i++)
            {
                if (i < _historyDataList.Count)
                {
                    HistoryDataModel item = _historyDataList[i];
                    SafariHistoryDetailModel itemdata = new SafariHistoryDetailModel(item);
                    // Tests HasValue the other way round from CreateInitData but picks the same
                    // state.
                    if (ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    else
                    {
                        itemdata.IsCheck = item.IsChecked;
                    }
                    itemdata.KeyID = item.KeyId;
                    itemdata.LastVisitedDate = item.LastVisitedDate;
                    itemdata.Title = item.Title;
                    itemdata.VisitURL = item.VisitURL;
                    itemdata.VisitCount = item.VisitCount;
                    itemdata.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        this.ChangeCheckBoxState(itemdata);

                    });
                    // Stops when the application has shut down, since rows are added through its
                    // dispatcher.
                    if (global::System.Windows.Application.Current == null)
                        break;
                    // Each add runs on the UI thread and waits for it, so the caller may be on a
                    // worker thread.
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SafariHistoryDataList.Add(itemdata);
                    }));
                }
            }
        }

        #endregion
    }
}
