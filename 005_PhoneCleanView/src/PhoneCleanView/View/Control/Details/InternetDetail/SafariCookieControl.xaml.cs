/*
 * Code-behind for the Safari cookie detail list, working with a SafariCookieDetailViewModel read
 * from DataContext. Header TextBlocks store themselves as they load and are relabelled from
 * LangResManager when the view model raises its language-update event. The select-all checkbox
 * sets every cookie row plus the parent item's check state and file count. A header button toggles
 * sorting by CookieSize, and scrolling to the bottom calls ChangeSafariCookieListData.
 */
namespace PhoneCleanView.View.Control.Details.InternetDetail
{
    using PhoneCleanView.Controls;
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details;
    using PhoneCleanView.ViewModel.Control.Details.Internet;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;

    /// <summary>
    /// SafariCookieControl.xaml 的交互逻辑
    /// </summary>
    public partial class SafariCookieControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These fields are filled by the header TextBlocks' Loaded handlers at the end of the
        /// class, and each is null until its element loads.
        /// </summary>
        private TextBlock txtSize;
        private TextBlock txtExpired;
        private TextBlock txtCreate;
        private TextBlock txtName;

        public SafariCookieControl()
        {
            this.InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Only a SafariCookieDetailViewModel receives the relabelling handler; any other
        /// DataContext leaves the headers untouched.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SafariCookieDetailViewModel viewModel = this.DataContext as SafariCookieDetailViewModel;
            if (null == viewModel)
            {
                return;
            }
            viewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viemodel_NoticeLangUpdateEvent);
        }

        /// <summary>
        /// Writes four header captions by resource key, and needs all four fields to have been set
        /// by their Loaded handlers beforehand.
        /// </summary>
        void viemodel_NoticeLangUpdateEvent()
        {
            this.txtName.Text = LangResManager.GetResourceValue("header_id_40");
            this.txtCreate.Text = LangResManager.GetResourceValue("header_id_18");
            this.txtExpired.Text = LangResManager.GetResourceValue("header_id_19");
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
        }
        /// <summary>
        /// When SafariCookieList is non-empty, copies the checkbox state onto every row. Unlike the
        /// caches list, this list has no group rows, so the clean count is the full list length
        /// when checked (12 cookies give a CleanFileCount of 12) and 0 when unchecked.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SafariCookieDetailViewModel viewModel = this.DataContext as SafariCookieDetailViewModel;
            if (null != viewModel && null != viewModel.SafariCookieList && viewModel.SafariCookieList.Count > 0)
            {
                var itemCheckedObj = sender as CheckBox;
                bool isChecked = itemCheckedObj.IsChecked.Value;

                //修改 iOS Cookie 列表选中状态
                foreach (SafariCookieDetailModel item in viewModel.SafariCookieList)
                {
                    item.IsCheck = isChecked;
                }

                if (isChecked)
                {
                    //修改待清理文件数量
                    viewModel.ParentItemVM.CleanFileCount = viewModel.SafariCookieList.Count();
                }
                else
                {
                    //修改待清理文件数量
                    viewModel.ParentItemVM.CleanFileCount = 0;
                }
                //修改IOSItemViewModel当前选中项状态
                viewModel.ParentItemVM.IsCheck = itemCheckedObj.IsChecked;

            }
        }

        /// <summary>
        /// Gives the view model its _allDetailCheckBox reference and aligns the checkbox with
        /// ParentItemVM.IsCheck on load.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            SafariCookieDetailViewModel viewModel = this.DataContext as SafariCookieDetailViewModel;
            if (null != viewModel)
            {
                viewModel._allDetailCheckBox = sender as CheckBox;
                viewModel._allDetailCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Calls ChangeSafariCookieListData once the scrolled offset plus the viewport height
        /// reaches the extent, for example 300 + 250 &gt;= 550. An offset of 0 never triggers the
        /// call, so a list that fits without scrolling does not.
        /// </summary>
        void SafariCookiesListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (SafariCookiesListView.Items.Count == 0)
            {
                return;
            }
            //滚动条滚动值
            double verticalOffset = e.VerticalOffset;
            //ListView滚动条可视化高度
            double viewportHeight = e.ViewportHeight;
            //ListView内容高度
            double extentHeight = e.ExtentHeight;
            if (verticalOffset != 0 && verticalOffset + viewportHeight >= extentHeight)
            {
                SafariCookieDetailViewModel viewModel = this.DataContext as SafariCookieDetailViewModel;
                viewModel.ChangeSafariCookieListData();
            }
        }

        #endregion

        #region Method
        /// <summary>
        /// Brings the list back to its top through the inner ScrollViewer, and does nothing when
        /// none is found.
        /// </summary>
        public void ResetVerticalOffset()
        {
            //修改切换到过渡清理详情或返回到过度清理列表的滚动问题（滚动偏移值未被重置）
            ScrollViewer scrollviewer = UITools.FindVisualChild<ScrollViewer>(this.SafariCookiesListView);
            if (null != scrollviewer)
            {
                scrollviewer.ScrollToTop();
            }
        }
        #endregion

        /// <summary>
        /// Header TextBlocks register themselves in these handlers as they load.
        /// </summary>
        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }

        private void txtCreate_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtCreate = sender as TextBlock;
        }

        private void txtExpired_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtExpired = sender as TextBlock;
        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }

        /// <summary>
        /// Sorts the whole list by CookieSize, whichever header button was clicked, after clearing
        /// any earlier sort so that only one SortDescription is active. The button's
        /// SortDirectionVal holds the current direction: Ascending flips to Descending, and any
        /// other value flips to Ascending, so the first click sorts ascending. An empty list is
        /// left alone and the button keeps its direction.
        /// </summary>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.SafariCookiesListView.Items && this.SafariCookiesListView.Items.Count > 0)
            {
                //清除列表上的已有的排序规则
                if (null != this.SafariCookiesListView.Items.SortDescriptions)
                {
                    this.SafariCookiesListView.Items.SortDescriptions.Clear();
                }
                //当前排序的列头
                ListHeaderButton currentHeaderButton = sender as ListHeaderButton;
                if (currentHeaderButton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    currentHeaderButton.SortDirectionVal = SortDirection.Descending.ToString();
                    this.SafariCookiesListView.Items.SortDescriptions.Add(new SortDescription("CookieSize", ListSortDirection.Descending));
                }
                else
                {
                    currentHeaderButton.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.SafariCookiesListView.Items.SortDescriptions.Add(new SortDescription("CookieSize", ListSortDirection.Ascending));
                }
            }
        }
    }
}
