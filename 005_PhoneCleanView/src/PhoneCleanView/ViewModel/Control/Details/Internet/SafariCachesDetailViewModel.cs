/*
 * Builds and maintains one flat row list for a Safari cache detail view: each cache group becomes
 * a group row, followed by rows for its resources that point back to it through ParentId.
 * CreateInitData fills the first batch from the parent item's group list,
 * ChangeSafariCachesListData appends further pages, and ControlListViewExpandShrink shows or hides
 * a group's resource rows. Group rows read and write their check state on the underlying
 * CacheGroupsModel. Row clicks adjust the parent item's CleanFileSize and CleanFileCount and
 * derive a three-state check for the parent item and the all-items check box. A whole-item change
 * runs on a background thread under a lock, reading the list and setting the check box through the
 * dispatcher.
 */
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    public class SafariCachesDetailViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Serializes the background threads started by the public ChangeCheckBoxState, so two
        /// quick toggles cannot interleave their row and data writes.
        /// </summary>
        private object lockParentChecked = new object();
        /// <summary>
        /// Holds every row in display order: each group row is followed by its resource rows, which
        /// are told apart by IsChildData.
        /// </summary>
        private ObservableCollection<SafariCachesModel> _cookieDataList = new ObservableCollection<SafariCachesModel>();
        /// <summary>
        /// The parent item's group list, captured by CreateInitData. The paging method and the
        /// row-click handler count it without a null check, so CreateInitData has to run before
        /// them.
        /// </summary>
        private List<CacheGroupsModel> _webAppCacheList;
        public ObservableCollection<SafariCachesModel> CookieDataList
        {
            get
            {
                return _cookieDataList;
            }
            set
            {
                _cookieDataList = value;
                OnPropertyChanged("CookieDataList");
            }
        }
        /// <summary>
        /// Check box for the whole list, assigned from outside; it is set to the same true, false
        /// or null as the parent item, and is skipped while it is null.
        /// </summary>
        public CheckBox _allDetailCheckBox = null;

        /// <summary>
        /// Number of group indexes that one call to ChangeSafariCachesListData walks through.
        /// </summary>
        private int pageSize = 300; //分页大小  

        /// <summary>
        /// Rebuilds the list from the parent item's CacheGroupsList and recounts the checked group
        /// rows' files into CleanFileCount.
        /// </summary>
        public void CreateInitData()
        {
            // Without a parent item there is no group list to read, so the current rows are left
            // as they are.
            if (ParentItemVM == null)
            { return; }

            if (CookieDataList != null && CookieDataList.Count > 0)
            {
                CookieDataList.Clear();
            }

            _webAppCacheList = ParentItemVM.DeviceItemJunk.CacheGroupsList;

            if (_webAppCacheList != null && _webAppCacheList.Count > 0)
            {
                // i counts resource rows only, so the caps below limit resource rows and not group
                // rows. E.g. with 100 resources per group, groups 1 to 3 bring i to 300, group 4
                // adds one row (i = 301) and stops, and group 5 ends the outer loop: 4 groups and
                // 301 resource rows.
                int i = 0;
                SetShowNoDataBorder(ParentItemVM.ScanName, true);

                foreach (CacheGroupsModel item in _webAppCacheList)
                {
                    if (i > 300)
                    {
                        break;
                    }

                    SafariCachesModel webAppCookieItem = new SafariCachesModel();
                    webAppCookieItem.ParentCookieData = item;

                    // While the parent item is partly checked (null), each group keeps its stored
                    // state; otherwise the parent's true or false is pushed onto every group, and
                    // through the row's IsCheck setter onto the CacheGroupsModel as well.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        webAppCookieItem.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        webAppCookieItem.IsCheck = ParentItemVM.IsCheck.Value;
                    }


                    webAppCookieItem.IsChildData = false;
                    webAppCookieItem.CacheId = item.CacheId;
                    webAppCookieItem.Origin = item.Origin;

                    // A group that reports size zero gets -1 on its row, and this row value is
                    // what clicks add to or take from CleanFileSize.
                    if (item.CacheSize == 0)
                    {
                        webAppCookieItem.CacheSize = -1;
                    }
                    else
                    {
                        webAppCookieItem.CacheSize = item.CacheSize;
                    }

                    // A group counts as at least one file, so every checked group row adds one or
                    // more to CleanFileCount.
                    webAppCookieItem.CacheCount = item.CacheCount == 0 ? 1 : item.CacheCount;

                    webAppCookieItem.ParentContentVisible = Visibility.Visible;
                    webAppCookieItem.ChildContentVisible = Visibility.Collapsed;

                    // The command captures this row, so a click hands the private
                    // ChangeCheckBoxState the exact row that was toggled.
                    webAppCookieItem.ClickCleanItemCheck =
                        new RelayCommand((parameter) =>
                        {
                            this.ChangeCheckBoxState(webAppCookieItem);
                        });
                    CookieDataList.Add(webAppCookieItem);

                    List<ResourceDataModel> resourceList = item.ResourceDataList;

                    //store cache,show daita when Expand button clicked.
                    if (resourceList != null && resourceList.Count > 0)
                    {
                        webAppCookieItem.ResourceVisible = Visibility.Visible;
                        foreach (ResourceDataModel childItem in resourceList)
                        {
                            #region 添加子项

                            if (i > 300)
                            {
                                break;
                            }

                            // Resource rows get no ParentCookieData, so their IsCheck is a local
                            // value that is never written back to the resource data.
                            SafariCachesModel webAppCachesItemChiled = new SafariCachesModel();
                            webAppCachesItemChiled.IsChildData = true;


                            //赋值 IsChildData = true时，根据父项的状态取值
                            if (!webAppCookieItem.IsCheck.HasValue)
                            {
                                webAppCachesItemChiled.IsCheck = childItem.IsChecked;
                            }
                            else
                            {
                                webAppCachesItemChiled.IsCheck = webAppCookieItem.IsCheck.Value;
                            }



                            webAppCachesItemChiled.ResourceId = childItem.ResourceId;
                            // ControlListViewExpandShrink finds a group's resource rows by
                            // matching ParentId to the group's CacheId.
                            webAppCachesItemChiled.ParentId = webAppCookieItem.CacheId;

                            webAppCachesItemChiled.Origin = childItem.Url;

                            webAppCachesItemChiled.Headers = childItem.Headers;

                            // With headers, the tooltip shows them on the first line and the URL
                            // on the second; otherwise it shows the URL alone.
                            if (string.IsNullOrEmpty(childItem.Headers))
                            {
                                webAppCachesItemChiled.ToolTipsText = childItem.Url;
                            }
                            else
                            {
                                webAppCachesItemChiled.ToolTipsText = childItem.Headers + "\n" + childItem.Url;
                            }


                            webAppCachesItemChiled.CacheSize = childItem.FileSize;

                            webAppCachesItemChiled.ParentContentVisible = Visibility.Collapsed;
                            webAppCachesItemChiled.ChildContentVisible = Visibility.Visible;

                            // Resource rows start collapsed and show only after their group is
                            // expanded.
                            webAppCachesItemChiled.ContentRowVisible = Visibility.Collapsed;
                            CookieDataList.Add(webAppCachesItemChiled);

                            #endregion
                            i++;
                        }
                    }
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }

            // Sums the CacheCount of the checked group rows, the same count that row toggles add
            // and take.
            var itemList = from p in CookieDataList where p.IsCheck == true && !p.IsChildData select p;
            ParentItemVM.CleanFileCount = itemList.Sum(p => p.CacheCount);
        }

        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            // The method returns at once; rows, counts and the check box change later on this
            // thread.
            global::System.Threading.Thread thread = new Thread(new ThreadStart(() =>
            {
                lock (lockParentChecked)
                {
                    // A parent state of null is treated as checked.
                    var checkBoxStatus = parentState.IsCheck.HasValue ? parentState.IsCheck.Value : true;
                    // Only a change to this view's own item touches its rows; for any other item
                    // only that item's group data is updated, in the else branch.
                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                    {
                        List<SafariCachesModel> rows = null;
                        // The row list is copied on the UI thread so the loop does not run over
                        // the collection while the dispatcher is adding to it.
                        Application.Current.Dispatcher.Invoke(new Action(() => rows = CookieDataList.ToList()));
                        foreach (SafariCachesModel item in rows)
                        {
                            item.IsCheck = checkBoxStatus;
                        }

                        // When checked, the count is taken again from the group rows so it matches
                        // the count CreateInitData produces.
                        if (checkBoxStatus)
                        {
                            var itemList = from p in rows where (bool)p.IsCheck == true && !p.IsChildData select p;
                            ParentItemVM.CleanFileCount = itemList.Sum(p => p.CacheCount);
                        }
                        else
                        { ParentItemVM.CleanFileCount = 0; }

                        // Groups and resources are also set on the data objects directly, so
                        // groups past the loaded pages and their resources follow the new state
                        // too.
                        foreach (CacheGroupsModel parentItem in _webAppCacheList ?? new List<CacheGroupsModel>())
                        {
                            parentItem.IsChecked = checkBoxStatus;
                            List<ResourceDataModel> resourceList = parentItem.ResourceDataList;
                            if (resourceList != null && resourceList.Count > 0)
                            {
                                foreach (var item in resourceList)
                                {
                                    item.IsChecked = checkBoxStatus;
                                }

                            }
                        }

                        // The check box is a UI element, so it is set on the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (_allDetailCheckBox != null)
                            {
                                _allDetailCheckBox.IsChecked = checkBoxStatus;
                            }
                        }));
                    }
                    else
                    {
                        // For another item only its groups' IsChecked is set; their resources keep
                        // their state.
                        if (parentState.DeviceItemJunk == null) { return; }
                        List<CacheGroupsModel> parentList = parentState.DeviceItemJunk.CacheGroupsList;
                        if (parentList != null)
                        {
                            foreach (CacheGroupsModel parentItem in parentList)
                            {
                                parentItem.IsChecked = checkBoxStatus;
                            }

                        }
                    }
                }
            }));
            thread.Start();
        }

        /// <summary>
        /// Keeps the parent item's totals and three-state check in step with one clicked group row.
        /// </summary>
        private void ChangeCheckBoxState(SafariCachesModel fileItemVM)
        {
            // Only false counts as unchecked here; true and null both add the row's size and
            // count.
            if (fileItemVM.IsCheck == false)
            {
                ParentItemVM.CleanFileSize -= fileItemVM.CacheSize;
                ParentItemVM.CleanFileCount -= fileItemVM.CacheCount;
                // Clamped at zero, so the shown count never goes below zero.
                if (ParentItemVM.CleanFileCount < 0) { ParentItemVM.CleanFileCount = 0; }
            }
            else
            {
                ParentItemVM.CleanFileSize += fileItemVM.CacheSize;
                ParentItemVM.CleanFileCount += fileItemVM.CacheCount;
            }

            // The three-state check is computed over the data groups, not the rows, so groups not
            // yet paged in count as well. E.g. 5 groups with 2 checked gives 2, which is neither 0
            // nor 5, so the state becomes null.
            List<CacheGroupsModel> itemFileList = _webAppCacheList.FindAll(itemFile =>
            {
                return itemFile.IsChecked.Value;
            });

            var count = (itemFileList != null ? itemFileList.Count() : 0);

            if (count == _webAppCacheList.Count())
            {
                ParentItemVM.IsCheck = true;
                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = true;
                }
            }
            else if (count == 0)//一个都没有选中
            {
                ParentItemVM.IsCheck = false;
                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = false;
                }
            }
            else if ((count < _webAppCacheList.Count()) && count != 0)
            {
                ParentItemVM.IsCheck = null;
                if (_allDetailCheckBox != null)
                {
                    _allDetailCheckBox.IsChecked = null;
                }
            }

        }

        /// <summary>
        /// Appends one group's resource rows at the end of the list rather than right after the
        /// group row; the new rows keep the model's default unchecked state and start collapsed.
        /// </summary>
        private void CreateChildWebAppViewModel(SafariCachesModel ParentWebAppCookie)
        {
            if (ParentWebAppCookie.ParentCookieData != null)
            {
                List<ResourceDataModel> resourceList = ParentWebAppCookie.ParentCookieData.ResourceDataList;
                if (resourceList != null && resourceList.Count > 0)
                {
                    int i = 0;
                    ParentWebAppCookie.ResourceVisible = Visibility.Visible;
                    foreach (ResourceDataModel childItem in resourceList)
                    {
                        if (i > 300)
                        {
                            return;
                        }

                        SafariCachesModel webAppCachesItemChiled = new SafariCachesModel();
                        webAppCachesItemChiled.IsChildData = true;
                        webAppCachesItemChiled.ResourceId = childItem.ResourceId;
                        webAppCachesItemChiled.ParentId = ParentWebAppCookie.CacheId;
                        webAppCachesItemChiled.Origin = childItem.Url;

                        webAppCachesItemChiled.Headers = childItem.Headers;

                        if (string.IsNullOrEmpty(childItem.Headers))
                        {
                            webAppCachesItemChiled.ToolTipsText = childItem.Url;
                        }
                        else
                        {
                            webAppCachesItemChiled.ToolTipsText = childItem.Headers + "\n" + childItem.Url;
                        }


                        webAppCachesItemChiled.CacheSize = childItem.FileSize;

                        webAppCachesItemChiled.ParentContentVisible = Visibility.Collapsed;
                        webAppCachesItemChiled.ChildContentVisible = Visibility.Visible;

                        webAppCachesItemChiled.ContentRowVisible = Visibility.Collapsed;
                        CookieDataList.Add(webAppCachesItemChiled);
                    }
                }
            }
        }


        /// <summary>
        /// Shows or hides every resource row whose ParentId equals the given row's CacheId.
        /// </summary>
        public void ControlListViewExpandShrink(SafariCachesModel cookieItem, Visibility visibility)
        {
            int cacheId = cookieItem.CacheId;

            // The query is deferred, so it is evaluated once by Count and again by the loop; a
            // CacheId shared by two groups would expand the resource rows of both.
            var itemList = from p in CookieDataList where p.ParentId == cacheId && p.IsChildData select p;
            if (itemList != null && itemList.Count() > 0)
            {
                foreach (SafariCachesModel itemChildFile in itemList)
                {
                    itemChildFile.ContentRowVisible = visibility;
                }
            }
        }

        /// <summary>
        /// Loads the next page of up to pageSize groups; pages start at the number of group rows
        /// already in CookieDataList.
        /// </summary>
        public void ChangeSafariCachesListData()
        {
            // Nothing more to load once the group row count reaches the number of groups.
            int loadedGroups = CookieDataList.Count(p => !p.IsChildData);
            if (loadedGroups >= _webAppCacheList.Count())
            {
                return;
            }

            // E.g. with 350 groups loaded the loop covers indexes 350 to 649 of the group list.
            int pageTotal = loadedGroups + pageSize;
            // i grows by one per resource row added and by one per group index visited, and it is
            // shared by every group in this call.
            int i = 0;
            for (int x = loadedGroups; x < pageTotal; x++)
            {
                // Indexes past the end of the group list are stepped over, so the last page can
                // hold fewer than pageSize groups.
                if (x < _webAppCacheList.Count)
                {
                    CacheGroupsModel item = _webAppCacheList[x];

                    SafariCachesModel itemdata = new SafariCachesModel();
                    itemdata.ParentCookieData = item;
                    // Check state follows the same rule as in CreateInitData: the parent's true or
                    // false wins, and a null parent leaves each group's stored state.
                    if (!ParentItemVM.IsCheck.HasValue)
                    {
                        itemdata.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        itemdata.IsCheck = ParentItemVM.IsCheck.Value;
                    }

                    itemdata.IsChildData = false;
                    itemdata.CacheId = item.CacheId;
                    itemdata.Origin = item.Origin;

                    if (item.CacheSize == 0)
                    {
                        itemdata.CacheSize = -1;
                    }
                    else
                    {
                        itemdata.CacheSize = item.CacheSize;
                    }
                    itemdata.CacheCount = item.CacheCount == 0 ? 1 : item.CacheCount;

                    itemdata.ParentContentVisible = Visibility.Visible;
                    itemdata.ChildContentVisible = Visibility.Collapsed;

                    itemdata.ClickCleanItemCheck =
                        new RelayCommand((parameter) =>
                        {
                            this.ChangeCheckBoxState(itemdata);
                        });

                    // With no running Application there is no dispatcher to add through, so the
                    // rest of the page is abandoned.
                    if (Application.Current == null)
                    {
                        break;
                    }
                    // Group rows and the child rows below are added on the UI thread by the
                    // dispatcher.
                    Application.Current.Dispatcher.Invoke(new Action(() => CookieDataList.Add(itemdata)));

                    List<ResourceDataModel> resourceList = item.ResourceDataList;

                    //store cache,show daita when Expand button clicked.
                    if (resourceList != null && resourceList.Count > 0)
                    {
                        itemdata.ResourceVisible = Visibility.Visible;

                        foreach (ResourceDataModel childItem in resourceList)
                        {
                            // Once i passes 300, later groups in this call still get their group
                            // row but no resource rows. E.g. if the first group has 400 resources,
                            // it gets 301 resource rows, i then becomes 302, and no other group in
                            // the page gets any.
                            if (i > 300)
                            {
                                break;
                            }

                            SafariCachesModel subItemdata = new SafariCachesModel();
                            subItemdata.IsChildData = true;
                            subItemdata.ResourceId = childItem.ResourceId;
                            subItemdata.ParentId = itemdata.CacheId;
                            subItemdata.Origin = childItem.Url;

                            subItemdata.Headers = childItem.Headers;

                            if (string.IsNullOrEmpty(childItem.Headers))
                            {
                                subItemdata.ToolTipsText = childItem.Url;
                            }
                            else
                            {
                                subItemdata.ToolTipsText = childItem.Headers + "\n" + childItem.Url;
                            }

                            subItemdata.CacheSize = childItem.FileSize;

                            subItemdata.ParentContentVisible = Visibility.Collapsed;
                            subItemdata.ChildContentVisible = Visibility.Visible;

                            subItemdata.ContentRowVisible = Visibility.Collapsed;
                            Application.Current.Dispatcher.Invoke(new Action(() => CookieDataList.Add(subItemdata)));
                            i++;
                        }
                    }
                }
                // Runs for every index in the page, including indexes past the end of the group
                // list.
                i++;
            }

        }
    }
}
