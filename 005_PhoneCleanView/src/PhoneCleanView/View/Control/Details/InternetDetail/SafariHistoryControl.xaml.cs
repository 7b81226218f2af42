/*
 * Code-behind for the Safari history detail list, bound to a SafariHistoryDetailViewModel taken
 * from DataContext. Header TextBlocks register as they load and get their captions from
 * LangResManager whenever the view model raises its language-update event. Clicking a URL text
 * opens it through ToolsHelperView.OpenWebPage, and the select-all checkbox sets every history row
 * plus the parent item's count and check state. A header button toggles sorting by VisitCount, and
 * reaching the bottom of the scroll range calls ChangeSafariHistoryListData.
 */
namespace PhoneCleanView.View.Control.Details.InternetDetail
{
    using PhoneCleanView.Utilities;
    using PhoneCleanView.Controls;
    using PhoneCleanView.ViewModel.Control.Details;
    using PhoneCleanView.ViewModel.Control.Details.Internet;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;

    /// <summary>
    /// SafariHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class SafariHistoryControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These fields are set by the Loaded handlers at the end of the class, not by XAML names,
        /// and each is null until its header element loads.
        /// </summary>
        private TextBlock txtCount;
        private TextBlock txtLast;
        private TextBlock txtTitle;
        private TextBlock TxtUrl;

        public SafariHistoryControl()
        {
            this.InitializeComponent();
        }


        #region Events

        /// <summary>
        /// Hooks the header relabelling only when DataContext is a SafariHistoryDetailViewModel at
        /// load time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SafariHistoryDetailViewModel viewModel = this.DataContext as SafariHistoryDetailViewModel;
            if (null == viewModel)
            {
                return;
            }
            viewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);
        }


        /// <summary>
        /// Needs all four header fields to be captured already; the keys are looked up fresh on
        /// each language change.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            this.TxtUrl.Text = LangResManager.GetResourceValue("header_id_11");
            this.txtTitle.Text = LangResManager.GetResourceValue("header_id_12");
            this.txtLast.Text = LangResManager.GetResourceValue("header_id_14");
            this.txtCount.Text = LangResManager.GetResourceValue("header_id_4");
        }

        /// <summary>
        /// Opens the clicked URL text; a sender that is not a TextBlock, or a TextBlock with empty
        /// text, is ignored.
        /// </summary>
        private void Url_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBlock urlTextBlock = sender as TextBlock;
            if (null != urlTextBlock && !string.IsNullOrEmpty(urlTextBlock.Text))
            {
                ToolsHelperView.OpenWebPage(urlTextBlock.Text);
            }
        }

        /// <summary>
        /// Passes the select-all checkbox to the view model and starts it at the parent item's
        /// IsCheck value.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            SafariHistoryDetailViewModel viewModel = this.DataContext as SafariHistoryDetailViewModel;
            if (null != viewModel)
            {
                viewModel._allDetailCheckBox = sender as CheckBox;
                viewModel._allDetailCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Every history row counts as one file, so checking a list of 30 rows sets CleanFileCount
        /// to 30 and unchecking sets it to 0. The parent's IsCheck is then copied from the
        /// checkbox. A null or empty list leaves everything as it is.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SafariHistoryDetailViewModel viewModel = this.DataContext as SafariHistoryDetailViewModel;
            if (null != viewModel && null != viewModel.SafariHistoryDataList && viewModel.SafariHistoryDataList.Count > 0)
            {
                var itemCheckedObj = sender as CheckBox;
                bool isChecked = itemCheckedObj.IsChecked.Value;

                //修改历史记录列表选中状态
                foreach (SafariHistoryDetailModel item in viewModel.SafariHistoryDataList)
                {
                    item.IsCheck = isChecked;
                }

                if (isChecked)
                {
                    //修改待清理文件数量
                    viewModel.ParentItemVM.CleanFileCount = viewModel.SafariHistoryDataList.Count();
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
        /// Triggers ChangeSafariHistoryListData at the bottom of the scroll range, for example at
        /// offset 500 with viewport 300 and extent 800. An offset of 0 never triggers, so a list
        /// that fits in view does not.
        /// </summary>
        void SafariHistoryListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (SafariHistoryListView.Items.Count == 0)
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
                SafariHistoryDetailViewModel viewModel = this.DataContext as SafariHistoryDetailViewModel;
                viewModel.ChangeSafariHistoryListData();
            }
        }

        #endregion

        #region Method
        /// <summary>
        /// Scrolls the inner ScrollViewer back to the top, and skips when none is found.
        /// </summary>
        public void ResetVerticalOffset()
        {
            //修改切换到过渡清理详情或返回到过度清理列表的滚动问题（滚动偏移值未被重置）
            ScrollViewer scrollviewer = UITools.FindVisualChild<ScrollViewer>(this.SafariHistoryListView);
            if (null != scrollviewer)
            {
                scrollviewer.ScrollToTop();
            }
        }
        #endregion

        /// <summary>
        /// Header TextBlocks register themselves in these handlers as they load.
        /// </summary>
        private void TxtUrl_Loaded(object sender, RoutedEventArgs e)
        {
            this.TxtUrl = sender as TextBlock;
        }

        private void txtTitle_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtTitle = sender as TextBlock;
        }

        private void txtLast_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtLast = sender as TextBlock;
        }

        private void txtCount_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtCount = sender as TextBlock;
        }

        /// <summary>
        /// Any header button sorts by VisitCount only, replacing earlier sort rules.
        /// SortDirectionVal flips from Ascending to Descending, and from any other value to
        /// Ascending, so the first click on a fresh button sorts ascending. An empty list stays
        /// unsorted and the button's direction is not changed.
        /// </summary>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.SafariHistoryListView.Items && this.SafariHistoryListView.Items.Count > 0)
            {
                //清除列表上的已有的排序规则
                if (null != this.SafariHistoryListView.Items.SortDescriptions)
                {
                    this.SafariHistoryListView.Items.SortDescriptions.Clear();
                }
                //当前排序的列头
                ListHeaderButton currentHeaderButton = sender as ListHeaderButton;
                if (currentHeaderButton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    currentHeaderButton.SortDirectionVal = SortDirection.Descending.ToString();
                    this.SafariHistoryListView.Items.SortDescriptions.Add(new SortDescription("VisitCount", ListSortDirection.Descending));
                }
                else
                {
                    currentHeaderButton.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.SafariHistoryListView.Items.SortDescriptions.Add(new SortDescription("VisitCount", ListSortDirection.Ascending));
                }
            }
        }
    }
}
