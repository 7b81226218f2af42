/*
 * Builds the rows of a browsing-history detail list from a parent item's scan results, and keeps
 * the parent's tri-state check and clean totals in step with the row checks. CreateInitData copies
 * every page entry of every suspend state into a full backing list, but turns only a first slice
 * into visible rows. ChangeDetailFileListData then adds rows for later entries in that backing
 * list, starting at the index equal to the number of rows already shown. Each row's command calls
 * ChangeCheckBoxState, which adjusts the parent's totals and recomputes the header check from the
 * loaded rows. CreateInitData resets both lists, so it has to run before any paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using PhoneCleanView.View.Control.Details.InternetDetail;
using PhoneCleanView.DataAccess.DeepClean.InternetClean;
using PhoneCleanView;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    public class BrowsingHistoryDetailViewModel : BaseDetailViewModel
    {
        private List<SuspendStateModel> _suspendStateList;
        private List<PageEntriesList> _pageEntriesItemList = new List<PageEntriesList>();
        private object lockParentChecked = new object();
        /// <summary>
        /// Optional header check box; ChangeCheckBoxState updates it only when it has been set.
        /// </summary>
        public CheckBox _allDetailCheckBox;
        private ObservableCollection<BrowsingDetailModel> _browsingHistoryInfoList = new ObservableCollection<BrowsingDetailModel>();
        public ObservableCollection<BrowsingDetailModel> BrowsingHistoryInfoList
        {
            get { return _browsingHistoryInfoList; }
            set
            {
                _browsingHistoryInfoList = value;
                OnPropertyChanged("BrowsingHistoryInfoList");
            }
        }
        public BrowsingHistoryControl DetailInstance;
        /// <summary>
        /// Number of rows that each call to ChangeDetailFileListData adds.
        /// </summary>
        private int pageSize = 300;

        public void CreateInitData()
        {
            if (ParentItemVM == null)
            {
                return;
            }

            // Both the visible rows and the backing list are cleared, so calling this again
            // rebuilds everything instead of appending.
            if (BrowsingHistoryInfoList != null && BrowsingHistoryInfoList.Count > 0)
            {
                BrowsingHistoryInfoList.Clear();
            }
            _pageEntriesItemList.Clear();

            if (DetailInstance != null)
            {
                DetailInstance.ResetVerticalOffset();
            }
            _suspendStateList = ParentItemVM.DeviceItemJunk.SuspendStateList;

            if (_suspendStateList != null && _suspendStateList.Count > 0)
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, true);
                foreach (SuspendStateModel suspendStateItem in _suspendStateList)
                {
                    CreateChildBrowsingHistoryInfo(suspendStateItem);
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }

            // This count covers only the rows loaded so far, not the whole backing list.
            var checkCountItems = from p in BrowsingHistoryInfoList
                                  where p.IsCheck == true
                                  select p;
            ParentItemVM.CleanFileCount = checkCountItems.Count();

        }

        private void CreateChildBrowsingHistoryInfo(SuspendStateModel SuspendStateItem)
        {
            if (SuspendStateItem == null)
            {
                return;
            }
            var PageEntriesListItem = SuspendStateItem.PageEntriesList;
            // Counts rows across all suspend states, so the visible list stays a leading slice.
            int i = BrowsingHistoryInfoList.Count;
            if (PageEntriesListItem != null && PageEntriesListItem.Count > 0)
            {
                // Every entry goes into the backing list before any early return below, so entries
                // past the row cap can still be paged in later.
                foreach (var Item in PageEntriesListItem)
                {
                    _pageEntriesItemList.Add(Item);
                }

                foreach (var PageEntries in PageEntriesListItem)
                {
                    // The cap is checked before each add. If rows 0 to 300 are already present,
                    // the count reaches 301 and the method returns. Later suspend states then add
                    // only to the backing list.
                    if (i > 300)
                    {
                        return;
                    }

                    BrowsingDetailModel childbhItem = new BrowsingDetailModel();

                    childbhItem.PageEntries = PageEntries;
                    // If the parent is partly checked (null), each row keeps its entry's own flag.
                    // Otherwise the parent's true or false applies to every new row.
                    if (ParentItemVM.IsCheck == null)
                    {
                        childbhItem.IsCheck = PageEntries.IsChecked;
                    }
                    else
                    {
                        childbhItem.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    childbhItem.ForwardURL = PageEntries.ForwardURL;
                    childbhItem.Title = PageEntries.Title;
                    // childbhItem is declared inside the loop, so each command acts on its own
                    // row.
                    childbhItem.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        ChangeCheckBoxState(childbhItem);
                    });
                    BrowsingHistoryInfoList.Add(childbhItem);
                    i++;
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
        }

        private void ChangeCheckBoxState(BrowsingDetailModel fileItemVM)
        {
            // This runs after the row's IsCheck has changed: a false value means the row was just
            // unchecked, so its size and count come off the parent's totals.
            if (fileItemVM.IsCheck == false)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.FileSize;
                ParentItemVM.CleanFileCount--;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.FileSize;
                ParentItemVM.CleanFileCount++;
            }

            // Only loaded rows are counted, so "all checked" means all visible rows. With no rows,
            // 0 equals 0 and the parent becomes checked.
            List<BrowsingDetailModel> CheckedCollection = this.BrowsingHistoryInfoList.ToList().FindAll(itemFile => itemFile.IsCheck.Value == true);
            int checkedCount = CheckedCollection != null ? CheckedCollection.Count() : 0;
            if (checkedCount == this.BrowsingHistoryInfoList.Count())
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
            else if (checkedCount < this.BrowsingHistoryInfoList.Count() && checkedCount != 0)
            {
                // Some rows are checked and some are not, so the parent and the header both show
                // the indeterminate state.
                ParentItemVM.IsCheck = null;
                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = null;
                }
            }
        }

        public void ChangeDetailFileListData()
        {
            // Nothing is left to load once every backing entry has a row.
            if (BrowsingHistoryInfoList.Count >= _pageEntriesItemList.Count)
            {
                return;
            }

            //everytime add 300 items
            for (int i = BrowsingHistoryInfoList.Count + pageSize, j = BrowsingHistoryInfoList.Count; j < i; j++)
            {
                // The end index is fixed when the loop starts. For example, with 301 rows and 1000
                // entries, j runs from 301 to 600 and the row count becomes 601. Near the end of
                // the list, indexes past the backing list are skipped.
                if (j < _pageEntriesItemList.Count)
                {
                    var PageEntries = _pageEntriesItemList[j];
                    BrowsingDetailModel itemdata = new BrowsingDetailModel();

                    itemdata.PageEntries = PageEntries;
                    itemdata.ForwardURL = PageEntries.ForwardURL;
                    itemdata.Title = PageEntries.Title;
                    if (ParentItemVM.IsCheck == null)
                    {
                        itemdata.IsCheck = PageEntries.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }

                    itemdata.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        ChangeCheckBoxState(itemdata);
                    });
                    // Without a running application there is no dispatcher, so loading stops.
                    if (Application.Current == null)
                    {
                        break;
                    }
                    // Dispatcher.Invoke runs the add on the UI thread and waits for it, so the
                    // bound collection changes only on that thread.
                    Application.Current.Dispatcher.Invoke(() => BrowsingHistoryInfoList.Add(itemdata));
                }
            }
        }
    }
}
