/*
 * Turns a list of web-app cache groups into one flat, bindable list of rows for a details view.
 * Each group becomes a parent row, and child rows for its resources follow it at once, linked by
 * ParentId equal to the group's CacheId. Check-box changes flow downward through
 * BaseCheckBoxMethod and UpdateChildCheckBoxsState, and upward through UpdateParentCheckBoxState
 * into UpdateBaseCheckBoxState. When these methods change anything, they end in
 * ComputeWebAppCookieCleanInfo, which recounts the checked child rows and writes the totals to the
 * scan item. Row check states are mirrored onto the source cache and resource models, so those
 * objects stay in step with the list.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class WebAppCookieViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds parent and child rows together in display order. It is built once in the
        /// constructor, and every check and visibility method filters it by IsChildData and
        /// ParentId.
        /// </summary>
        private ObservableCollection<WebAppCookieData> _cookieDataList = new ObservableCollection<WebAppCookieData>();
        public ObservableCollection<WebAppCookieData> CookieDataList
        {
            get { return _cookieDataList; }
            set
            {
                _cookieDataList = value;
                OnPropertyChanged("CookieDataList");
            }
        }

        /// <summary>
        /// Source groups from the caller. Rows keep references to these groups and their resources,
        /// and write check states back into them.
        /// </summary>
        private List<CacheGroupsModel> _webAppCacheList;
        private ScanViewModel _scanVm;
        /// <summary>
        /// Supplies the view title and receives the recomputed clean count and size.
        /// </summary>
        private ScanItemModel _scanItem;

        /// <summary>
        /// Select-all state. It is set to true when the list is built and then derived from the
        /// parent rows in UpdateBaseCheckBoxState. BaseCheckBoxMethod does not set it.
        /// </summary>
        private bool _baseChecked;
        public bool BaseChecked
        {
            get { return _baseChecked; }
            set
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        /// <summary>
        /// Starts as the sum of the groups' counts from the constructor, and is replaced by the
        /// number of checked child rows in ComputeWebAppCookieCleanInfo.
        /// </summary>
        private int _cookieCount;
        public int CookieCount
        {
            get { return _cookieCount; }
            set
            {
                _cookieCount = value;
                OnPropertyChanged("CookieCount");
            }
        }

        private long _cookieSize;
        public long CookieSize
        {
            get { return _cookieSize; }
            set
            {
                _cookieSize = value;
                OnPropertyChanged("CookieSize");
            }
        }

        private string _sizeResult = "";
        public string SizeResult
        {
            get { return _sizeResult; }
            set
            {
                _sizeResult = value;
                OnPropertyChanged("SizeResult");
            }
        }

        private string _sizeUnitChar = "";
        public string SizeUnitChar
        {
            get { return _sizeUnitChar; }
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar");
            }
        }

        private string _titleName = "";
        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        /// <summary>
        /// _scanItem must be non-null, because its ScanName is read immediately.
        /// </summary>
        public WebAppCookieViewModel(List<CacheGroupsModel> WebAppCacheList, ScanViewModel scanVm, ScanItemModel scanItem)
        {
            _webAppCacheList = WebAppCacheList;
            _scanVm = scanVm;
            _scanItem = scanItem;
            TitleName = _scanItem.ScanName;
            // This resource unit text remains only when no groups are given. Otherwise
            // ConvertSizeShow overwrites it while the list is built.
            SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");
            CreateWebAppViewModelCollection();
        }

        #region 初始创建数据集合

        /// <summary>
        /// On null or empty input nothing is added, the count and size stay 0, and SizeResult stays
        /// empty.
        /// </summary>
        private void CreateWebAppViewModelCollection()
        {
            if (_webAppCacheList != null && _webAppCacheList.Count > 0)
            {
                // The initial totals use each group's own CacheCount and CacheSize rather than the
                // child rows, so they can differ from what ComputeWebAppCookieCleanInfo later
                // reports from the checked resources.
                CookieCount = _webAppCacheList.Sum(c => c.CacheCount);
                CookieSize = _webAppCacheList.Sum(c => c.CacheSize);
                ConvertSizeShow(CookieSize);
                // Select-all starts checked regardless of the groups' own IsChecked values.
                BaseChecked = true;
                foreach (CacheGroupsModel webApp in _webAppCacheList)
                {
                    WebAppCookieData cookieData = new WebAppCookieData();
                    cookieData.IsChecked = webApp.IsChecked;
                    cookieData.IsChildData = false;
                    cookieData.CacheId = webApp.CacheId;
                    cookieData.CacheSize = webApp.CacheSize;
                    // A zero count is stored as 1 because UpdateParentCheckBoxState compares the
                    // number of checked children against this value. A group reporting 0 with one
                    // resource therefore becomes fully checked as soon as that resource is
                    // checked.
                    cookieData.CacheCount = webApp.CacheCount == 0 ? 1 : webApp.CacheCount;
                    cookieData.Origin = webApp.Origin;
                    cookieData.ParentContentVisible = Visibility.Visible;
                    cookieData.ChildContentVisible = Visibility.Collapsed;
                    // Keeping the source group lets parent check changes be written back to it.
                    cookieData.ParentCookieData = webApp;
                    CookieDataList.Add(cookieData);
                    // Children are added right after their parent, so the list reads parent, its
                    // children, then the next parent.
                    CreateChildWebAppViewModel(cookieData);
                }
            }
        }

        /// <summary>
        /// Adds one child row for each resource of the parent's source group. A group with a null
        /// or empty resource list gets no children, and its ResourceVisible is left unchanged.
        /// </summary>
        private void CreateChildWebAppViewModel(WebAppCookieData ParentWebAppCookie)
        {
            if (ParentWebAppCookie.ParentCookieData != null)
            {
                List<ResourceDataModel> resourceList = ParentWebAppCookie.ParentCookieData.ResourceDataList;
                if (resourceList != null && resourceList.Count > 0)
                {
                    ParentWebAppCookie.ResourceVisible = Visibility.Visible;
                    foreach (ResourceDataModel resource in resourceList)
                    {
                        WebAppCookieData cookieData = new WebAppCookieData();
                        // Follows the parent state; a cache arriving with IsChecked null keeps
                        // each resource's own state.
                        cookieData.IsChecked = ParentWebAppCookie.IsChecked.HasValue ? new bool?(ParentWebAppCookie.IsChecked.Value) : resource.IsChecked;
                        cookieData.IsChildData = true;
                        cookieData.ResourceId = resource.ResourceId;
                        // ParentId ties the row to its group. Every child lookup filters on it
                        // together with IsChildData.
                        cookieData.ParentId = ParentWebAppCookie.CacheId;
                        cookieData.Origin = resource.Url;
                        cookieData.Headers = resource.Headers;
                        // The tooltip shows the headers on the first line when they are present,
                        // and the URL alone otherwise.
                        if (string.IsNullOrEmpty(resource.Headers))
                        {
                            cookieData.ToolTipsText = resource.Url;
                        }
                        else
                        {
                            cookieData.ToolTipsText = resource.Headers + "\n" + resource.Url;
                        }
                        // Child rows carry the resource's FileSize, which is the value
                        // ComputeWebAppCookieCleanInfo sums.
                        cookieData.CacheSize = resource.FileSize;
                        cookieData.ParentContentVisible = Visibility.Collapsed;
                        cookieData.ChildContentVisible = Visibility.Visible;
                        cookieData.ChildCookieData = resource;
                        CookieDataList.Add(cookieData);
                    }
                }
            }
        }

        /// <summary>
        /// FileSizeConvert splits the byte count into display text and a unit through its ref
        /// parameters, and both are published for binding.
        /// </summary>
        private void ConvertSizeShow(long convertSize)
        {
            string result = "";
            string unitChar = "";
            ToolsHelpeView.FileSizeConvert(convertSize, 2, ref result, ref unitChar);
            SizeResult = result;
            SizeUnitChar = unitChar;
        }
        #endregion

        #region CheckBox更新

        /// <summary>
        /// Base is checked only when every parent row is checked or indeterminate. With three
        /// parents in states true, null and false, two of three qualify, so BaseChecked becomes
        /// false. With true, null and null it becomes true. Totals are recomputed in every branch.
        /// </summary>
        public void UpdateBaseCheckBoxState()
        {
            if (CookieDataList != null && CookieDataList.Count > 0)
            {
                // A parent whose IsChecked is null counts as checked here.
                IEnumerable<WebAppCookieData> Temp = CookieDataList.Where(c => !c.IsChildData ? (c.IsChecked.HasValue ? c.IsChecked == true : true) : false);
                if (Temp != null && Temp.Count() > 0)
                {
                    IEnumerable<WebAppCookieData> Temp1 = CookieDataList.Where(c => !c.IsChildData);
                    if (Temp.Count() == Temp1.Count())
                    {
                        BaseChecked = true;
                    }
                    else
                    {
                        BaseChecked = false;
                    }
                }
                else
                {
                    BaseChecked = false;
                }
                ComputeWebAppCookieCleanInfo();
            }
            else
            {
                BaseChecked = false;
                ComputeWebAppCookieCleanInfo();
            }
        }

        /// <summary>
        /// Derives a parent row's tri-state value from its checked children and writes it to the
        /// source group, then refreshes the base state and the totals.
        /// </summary>
        public void UpdateParentCheckBoxState(int ParentId)
        {
            if (CookieDataList == null)
            {
                return;
            }
            // First throws InvalidOperationException if no row has this CacheId, so callers must
            // pass the id of an existing parent.
            WebAppCookieData Parent = CookieDataList.First(c => c.CacheId == ParentId);
            if (Parent != null)
            {
                // Because && binds tighter than ?:, this counts the child rows of this parent
                // whose IsChecked is true.
                IEnumerable<WebAppCookieData> Temp = CookieDataList.Where(c => c.ParentId == ParentId && c.IsChildData ? c.IsChecked == true : false);
                if (Temp != null && Temp.Count() > 0)
                {
                    // The comparison is against the parent's CacheCount, not its number of child
                    // rows. With CacheCount 4, four checked children give true and two give null.
                    if (Temp.Count() == Parent.CacheCount)
                    {
                        Parent.IsChecked = new bool?(true);
                        if (Parent.ParentCookieData != null)
                        {
                            Parent.ParentCookieData.IsChecked = new bool?(true);
                        }
                    }
                    else if (Temp.Count() > 0)
                    {
                        Parent.IsChecked = null;
                        if (Parent.ParentCookieData != null)
                        {
                            Parent.ParentCookieData.IsChecked = null;
                        }
                    }
                    else
                    {
                        Parent.IsChecked = new bool?(false);
                        if (Parent.ParentCookieData != null)
                        {
                            Parent.ParentCookieData.IsChecked = new bool?(false);
                        }
                    }
                }
                else
                {
                    // When no children are checked, the parent and its source group are cleared.
                    Parent.IsChecked = new bool?(false);
                    if (Parent.ParentCookieData != null)
                    {
                        Parent.ParentCookieData.IsChecked = new bool?(false);
                    }
                }
                UpdateBaseCheckBoxState();
            }
        }

        /// <summary>
        /// Pushes one state to every child row of the given group and to their source resources.
        /// The parent row itself is not changed here, and when the group has no children nothing is
        /// recomputed.
        /// </summary>
        public void UpdateChildCheckBoxsState(bool IsChecked, int CacheId)
        {
            if (CookieDataList == null)
            {
                return;
            }
            IEnumerable<WebAppCookieData> Temp = CookieDataList.Where(c => c.ParentId == CacheId && c.IsChildData);
            if (Temp != null && Temp.Count() > 0)
            {
                foreach (WebAppCookieData item in Temp)
                {
                    if (item.ChildCookieData != null)
                    {
                        item.ChildCookieData.IsChecked = IsChecked;
                    }
                    item.IsChecked = new bool?(IsChecked);
                }
                UpdateBaseCheckBoxState();
            }
        }

        /// <summary>
        /// Applies one state to every row and its source model, then recomputes the totals.
        /// BaseChecked itself is not changed here.
        /// </summary>
        public void BaseCheckBoxMethod(bool IsChecked)
        {
            if (CookieDataList != null && CookieDataList.Count > 0)
            {
                foreach (WebAppCookieData item in CookieDataList)
                {
                    if (item.IsChildData)
                    {
                        if (item.ChildCookieData != null)
                        {
                            item.ChildCookieData.IsChecked = IsChecked;
                        }
                    }
                    else
                    {
                        if (item.ParentCookieData != null)
                        {
                            item.ParentCookieData.IsChecked = new bool?(IsChecked);
                        }
                    }
                    item.IsChecked = new bool?(IsChecked);
                }
                ComputeWebAppCookieCleanInfo();
            }
        }
        #endregion

        #region 垃圾文件统计

        /// <summary>
        /// Only checked child rows count, and parent rows add nothing. For two checked children of
        /// 100 and 250 bytes, CookieCount becomes 2 and CookieSize 350. With none checked, both
        /// become 0 and the unit text is refreshed for that value.
        /// </summary>
        public void ComputeWebAppCookieCleanInfo()
        {
            if (CookieDataList != null && CookieDataList.Count() > 0)
            {
                IEnumerable<WebAppCookieData> Temp = CookieDataList.Where(c => c.IsChildData ? c.IsChecked == true : false);
                if (Temp != null && Temp.Count() > 0)
                {
                    CookieCount = Temp.Count();
                    long durationSize = Temp.Sum(c => c.CacheSize);
                    CookieSize = durationSize;
                    ConvertSizeShow(CookieSize);
                }
                else
                {
                    CookieCount = 0;
                    CookieSize = 0;
                }
            }
            else
            {
                CookieCount = 0;
                CookieSize = 0;
            }
            ConvertSizeShow(CookieSize);
            // Copies the totals to the scan item passed to the constructor, with the count also
            // stored as text.
            if (_scanItem != null)
            {
                _scanItem.CleanFileCount = CookieCount;
                _scanItem.CleanFileSize = CookieSize;
                _scanItem.FileCountText = CookieCount.ToString();
            }
        }
        #endregion

        #region 工具方法

        /// <summary>
        /// Sets ContentRowVisible on the child rows of the given parent to show or hide them. The
        /// parent row's own visibility is not touched.
        /// </summary>
        public void ControlListViewExpandShrink(WebAppCookieData cookieItem, Visibility visibility)
        {
            int cacheId = cookieItem.CacheId;
            IEnumerable<WebAppCookieData> lstResult = CookieDataList.Where(c => c.ParentId == cacheId && c.IsChildData);
            if (lstResult != null && lstResult.Count() > 0)
            {
                foreach (WebAppCookieData val in lstResult)
                {
                    val.ContentRowVisible = visibility;
                }
            }
        }
        #endregion

        private ICommand _backCommand;
        public ICommand BackCommand
        {
            // Each read builds a new RelayCommand around BackScanCompleteView.
            get { return new RelayCommand((param) => BackScanCompleteView()); }
            set { _backCommand = value; }
        }

        /// <summary>
        /// Hands control back to the scan view model by starting its animations with the values
        /// shown. It does nothing when that view model is null.
        /// </summary>
        private void BackScanCompleteView()
        {
            if (_scanVm != null)
            {
                _scanVm.StartAnimation(0);
                _scanVm.StartListTitleBg(700);
            }
        }
    }
}
