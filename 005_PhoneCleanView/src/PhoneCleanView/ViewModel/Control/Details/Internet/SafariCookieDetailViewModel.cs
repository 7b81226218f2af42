/*
 * Backs the Safari cookie detail list for one scanned junk item. It shows the item's cookies in
 * pages and keeps row checkboxes, the select-all checkbox, and the parent item's check state and
 * clean totals in step. CreateInitData must run first: it takes the cookie model from
 * ParentItemVM, flattens every page's cookies into _cookieContentList and builds the first batch
 * of rows. Each later call to ChangeSafariCookieListData appends the next pageSize rows from that
 * flat list. A parent checkbox click runs the public ChangeCheckBoxState on a worker thread, while
 * each row's command calls the private overload.
 */
using PhoneCleanView.DataAccess;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    /// <summary>
    /// Safari Cookie vm
    /// </summary>
    public class SafariCookieDetailViewModel : BaseDetailViewModel
    {
        #region variable

        /// <summary>
        /// data model
        /// </summary>
        private PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB.CookieModel _cookieModel;
        /// <summary>
        /// Flat copy of every cookie row across all pages, used as the source for paging in
        /// ChangeSafariCookieListData. CreateInitData clears and refills it on each call.
        /// </summary>
        List<CookieContentModel> _cookieContentList = new List<CookieContentModel>();
        /// <summary>
        /// checkbox object
        /// </summary>
        public CheckBox _allDetailCheckBox;

        /// <summary>
        /// Serialises parent-checkbox updates, since each click starts its own thread.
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
        private ObservableCollection<SafariCookieDetailModel> _safariCookieList = new ObservableCollection<SafariCookieDetailModel>();
        public ObservableCollection<SafariCookieDetailModel> SafariCookieList
        {
            get
            {
                return _safariCookieList;
            }
            set
            {
                _safariCookieList = value;
                OnPropertyChanged("SafariCookieList");
            }
        }
        #endregion

        #region method

        /// <summary>
        /// create init data
        /// </summary>
        public void CreateInitData()
        {
            // Without a parent item there is nothing to load, so the list is left as it was.
            if (ParentItemVM == null)
                return;
            if (SafariCookieList != null && SafariCookieList.Count > 0)
            {
                SafariCookieList.Clear();
            }

            // Shares the parent's cookie model; rows wrap its CookieContentModel objects, so check
            // changes land in that data.
            _cookieModel = ParentItemVM.DeviceItemJunk.CookiePageModel;
            _cookieContentList.Clear();

            if (_cookieModel != null)
            {
                // Called with true whenever a cookie model exists, even if it holds no pages or no
                // cookies.
                SetShowNoDataBorder(ParentItemVM.ScanName, true);

                List<CookiePageModel> cookiePageList = _cookieModel.CookiePageList;
                if (cookiePageList != null && cookiePageList.Count > 0)
                {
                    int count = 0;
                    foreach (CookiePageModel pageModel in cookiePageList)
                    {
                        List<CookieContentModel> cookieContentList = pageModel.CookieContentList;
                        if (cookieContentList != null && cookieContentList.Count > 0)
                        {
                            foreach (CookieContentModel cookiecontent in cookieContentList)
                            {
                                // Every cookie goes into the flat list, including those beyond the
                                // first batch, so paging can reach them later.
                                _cookieContentList.Add(cookiecontent);
                            }

                            foreach (CookieContentModel cookieContent in cookieContentList)
                            {
                                // count is shared across pages and is checked before each add, so
                                // rows stop once count reaches 301. Indices 0 to 300 give at most
                                // 301 rows, and later pages only feed the flat list.
                                if (count > 300)
                                {
                                    break;
                                }
                                SafariCookieDetailModel cookieDataItem = new SafariCookieDetailModel(cookieContent);
                                cookieDataItem.IsCheck = cookieContent.IsChecked;
                                // When the parent is partly checked (null), each row keeps its
                                // cookie's own state. Otherwise the parent's true or false is
                                // applied, which also writes through to the cookie record.
                                if (!ParentItemVM.IsCheck.HasValue)
                                {
                                    cookieDataItem.IsCheck = cookieContent.IsChecked;
                                }
                                else
                                {
                                    cookieDataItem.IsCheck = ParentItemVM.IsCheck.Value;
                                }

                                // A zero size is stored as -1 on the row.
                                if (cookieContent.CookieSize == 0)
                                {
                                    cookieDataItem.CookieSize = -1;
                                }
                                else
                                {
                                    cookieDataItem.CookieSize = cookieContent.CookieSize;
                                }
                               

                                // The shown name joins the cookie name and URL with a slash, e.g.
                                // name sid and URL example.com give sid/example.com.
                                cookieDataItem.CookieName = cookieContent.NameText + "/" + cookieContent.UrlText;
                                // The date fields are raw bytes read as a double in the machine's
                                // byte order, then cast to long, which drops the fraction (e.g.
                                // 12.75 becomes 12).
                                double createD = BitConverter.ToDouble(cookieContent.CreateDate, 0);
                                cookieDataItem.CreateDate = (long)createD;
                                double expirationD = BitConverter.ToDouble(cookieContent.ExpirationDate, 0);
                                cookieDataItem.ExpirationDate = (long)expirationD;

                                // Each row's command captures that row and routes to the private
                                // ChangeCheckBoxState overload.
                                cookieDataItem.ClickCleanItemCheck = new RelayCommand(parameter =>
                                {
                                    this.ChangeCheckBoxState(cookieDataItem);

                                });


                                this.SafariCookieList.Add(cookieDataItem);
                                count ++;
                            }
                        }
                    }
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }

            // Only loaded rows are counted, so cookies not yet paged in are not part of
            // CleanFileCount.
            ParentItemVM.CleanFileCount = SafariCookieList.Where(p => p.IsCheck == true).Count();
        }



        /// <summary>
        /// Click the parent checkbox
        /// </summary>
        /// <param name="parentState"></param>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            // The work runs off the UI thread. Only the _allDetailCheckBox update is marshalled
            // back to the UI thread, while row IsCheck changes happen on this worker thread over a
            // copy of the loaded rows taken on the UI thread.
            global::System.Threading.Thread t1 = new global::System.Threading.Thread(() =>
            {
                // Two quick parent clicks start two threads; the lock makes the second wait until
                // the first has finished.
                lock (lockParentChecked)
                {
                    bool checkBoxStatus = false;
                    // Only an explicit false clears the rows; true and the partial null state both
                    // check everything.
                    if (!parentState.IsCheck.HasValue || parentState.IsCheck.Value)
                    {
                        checkBoxStatus = true;
                    }

                    // Parent clicks for other junk items are ignored.
                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                    {
                        List<SafariCookieDetailModel> loadedItems = null;
                        // The collection is copied on the UI thread, and Invoke blocks until that
                        // copy exists, so the loop below never walks the bound collection while
                        // the UI changes it.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            loadedItems = SafariCookieList.ToList();
                        }));
                        foreach (SafariCookieDetailModel item in loadedItems)
                        {
                            item.IsCheck = checkBoxStatus;
                        }

                        // With more than 300 rows loaded, every cookie record on every page is set
                        // as well, not only the loaded ones.
                        if (SafariCookieList.Count > 300)
                        {
                            foreach (CookiePageModel pageModel in _cookieModel.CookiePageList)
                            {
                                List<CookieContentModel> cookieContentList = pageModel.CookieContentList;
                                if (cookieContentList != null && cookieContentList.Count > 0)
                                {
                                    foreach (CookieContentModel cookieContent in cookieContentList)
                                    {
                                        cookieContent.IsChecked = checkBoxStatus;
                                    }
                                }
                            }
                        }


                        if (checkBoxStatus)
                        {
                            // Counts only loaded rows, which the loop above has just set to
                            // checked.
                            ParentItemVM.CleanFileCount = loadedItems.Where(p => p.IsCheck == true).Count();
                        }
                        else
                        {
                            ParentItemVM.CleanFileCount = 0;
                        }

                        // Marks the whole junk item with the same state as its rows.
                        ParentItemVM.DeviceItemJunk.IsChecked = checkBoxStatus;

                        // The select-all checkbox is a UI element, so it is set on the UI thread.
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (_allDetailCheckBox != null)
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
        private void ChangeCheckBoxState(SafariCookieDetailModel fileItemVM)
        {
            // The row's current IsCheck decides the direction: an unchecked row is taken off the
            // clean totals and a checked one is added. A zero-size cookie carries -1, so
            // unchecking it raises CleanFileSize by 1.
            if (!fileItemVM.IsCheck)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.CookieSize;
                ParentItemVM.CleanFileCount--;
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.CookieSize;
                ParentItemVM.CleanFileCount++;
            }

            // Sets the parent and select-all to one of three states over the loaded rows: all
            // checked gives true, none gives false, some gives null. With an empty list,
            // checkedCount and Count are both 0, so the first branch applies and the parent
            // becomes true.
            List<SafariCookieDetailModel> checkedList = SafariCookieList.ToList().FindAll(itemFile => itemFile.IsCheck);
            int checkedCount = checkedList != null ? checkedList.Count() : 0;
            if (checkedCount == SafariCookieList.Count())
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
            else if (checkedCount < SafariCookieList.Count() && checkedCount != 0)
            {
                ParentItemVM.IsCheck = null;
                if (_allDetailCheckBox != null)
                    _allDetailCheckBox.IsChecked = null;
            }
        }


        /// <summary>
        /// change the cookie list data
        /// </summary>
        public void ChangeSafariCookieListData()
        {
            // Nothing is added once every cookie in the flat list has a row, which also covers an
            // empty list.
            if (SafariCookieList.Count>=_cookieContentList.Count)
            {
                return;
            }

            // Appends up to pageSize rows after the loaded ones. For example, with 301 of 1000
            // loaded it adds indices 301 to 600, and the bound check on i stops early at the end
            // of the list.
            int maxPageIndex = SafariCookieList.Count + pageSize;
            for (int i = SafariCookieList.Count; i < maxPageIndex; i++)
            {
                if (i < _cookieContentList.Count)
                {
                    CookieContentModel cookieContent = _cookieContentList[i];
                    SafariCookieDetailModel itemdata = new SafariCookieDetailModel(cookieContent);
                    // Same rule as CreateInitData: a partial parent keeps each cookie's own state,
                    // and a definite one overrides it.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = cookieContent.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }
                    if (cookieContent.CookieSize == 0)
                    {
                        itemdata.CookieSize = -1;
                    }
                    else
                    {
                        itemdata.CookieSize = cookieContent.CookieSize;
                    }


                    itemdata.CookieName = cookieContent.NameText + "/" + cookieContent.UrlText;
                    double createD = BitConverter.ToDouble(cookieContent.CreateDate, 0);
                    itemdata.CreateDate = (long)createD;
                    double expirationD = BitConverter.ToDouble(cookieContent.ExpirationDate, 0);
                    itemdata.ExpirationDate = (long)expirationD;
                    itemdata.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        this.ChangeCheckBoxState(itemdata);

                    });
                    // Stops if the application has shut down, since rows can only be added through
                    // its dispatcher.
                    if (global::System.Windows.Application.Current == null)
                        break;
                    // Each row is added on the UI thread, so this method can be called off it;
                    // Invoke waits for every add in turn.
                    global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SafariCookieList.Add(itemdata);
                    }));


                }
            }
        }

        #endregion
    }
}
