/*
 * Code-behind for a WPF list of Safari cache entries that mixes group rows and child rows, driven
 * by a SafariCachesDetailViewModel taken from DataContext. Header TextBlocks register themselves
 * as they load, and they are relabelled whenever the view model raises its language-update event.
 * Clicking a row's button or its border flips the row's IsExpand and style name, then asks the
 * view model to show or hide that row's children. The select-all checkbox pushes one checked state
 * to every row and to the parent item, and reaching the bottom of the scroll range calls
 * ChangeSafariCachesListData.
 */
namespace PhoneCleanView.View.Control.Details.InternetDetail
{
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details;
    using PhoneCleanView.ViewModel.Control.Details.Internet;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// SafariCachesControl.xaml 的交互逻辑
    /// </summary>
    public partial class SafariCachesControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These header text blocks are captured by their own Loaded handlers at the end of the
        /// class rather than by generated fields, so each one stays null until its element has
        /// loaded.
        /// </summary>
        private TextBlock txtSize;
        private TextBlock txtCount;
        private TextBlock txtItem;

        public SafariCachesControl()
        {
            this.InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Subscribes the header relabelling to the view model's language event; if DataContext is
        /// not a SafariCachesDetailViewModel at load time, nothing is hooked and the headers keep
        /// their initial text.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
            if (null == viewModel)
            {
                return;
            }
            viewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(webAppCookievm_NoticeLangUpdateEvent);
        }


        /// <summary>
        /// Reads the three header strings from LangResManager by resource key, and relies on
        /// txtItem, txtCount and txtSize having already been set by their Loaded handlers.
        /// </summary>
        void webAppCookievm_NoticeLangUpdateEvent()
        {
            this.txtItem.Text = LangResManager.GetResourceValue("header_id_3");
            this.txtCount.Text = LangResManager.GetResourceValue("header_id_4");
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
        }

        /// <summary>
        /// Toggles one row: an expanded row is marked collapsed, given the DetailDownBtnStyle style
        /// name and passed to the view model with Visibility.Collapsed, while a collapsed row gets
        /// the reverse. The row model comes from the button's DataContext, so a button that is not
        /// bound to a SafariCachesModel does nothing.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
            if (null != viewModel)
            {
                var buttonData = (sender as Button).DataContext as SafariCachesModel;
                if (null != buttonData)
                {
                    if (buttonData.IsExpand)
                    {
                        buttonData.IsExpand = false;
                        buttonData.BtnStyleName = "DetailDownBtnStyle";
                        viewModel.ControlListViewExpandShrink(buttonData, Visibility.Collapsed);
                    }
                    else
                    {
                        buttonData.IsExpand = true;
                        buttonData.BtnStyleName = "DetailUpBtnStyle";
                        viewModel.ControlListViewExpandShrink(buttonData, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same toggle as ImageButton_Click when the row border is clicked, but only
        /// for rows whose ResourceVisible is Visible. Rows that hide their expand resource
        /// therefore cannot be expanded this way.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
            Border border = sender as Border;
            if (null != border.DataContext && null != viewModel)
            {
                var cookieItem = border.DataContext as SafariCachesModel;
                if (null != cookieItem && cookieItem.ResourceVisible == Visibility.Visible)
                {
                    if (cookieItem.IsExpand)
                    {
                        cookieItem.IsExpand = false;
                        cookieItem.BtnStyleName = "DetailDownBtnStyle";
                        viewModel.ControlListViewExpandShrink(cookieItem, Visibility.Collapsed);
                    }
                    else
                    {
                        cookieItem.IsExpand = true;
                        cookieItem.BtnStyleName = "DetailUpBtnStyle";
                        viewModel.ControlListViewExpandShrink(cookieItem, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the select-all checkbox to the view model's _allDetailCheckBox field and starts it
        /// in the parent item's IsCheck state, so the checkbox matches the parent when the detail
        /// view opens.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
            if (null != viewModel)
            {
                viewModel._allDetailCheckBox = sender as CheckBox;
                viewModel._allDetailCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Runs only when CookieDataList is non-empty; a null or empty list leaves the rows and the
        /// parent item unchanged.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
            if (null != viewModel && null != viewModel.CookieDataList && viewModel.CookieDataList.Count > 0)
            {
                var itemCheckedObj = sender as CheckBox;
                // IsChecked.Value assumes that after a click the checkbox is either checked or
                // unchecked, not indeterminate.
                bool isChecked = itemCheckedObj.IsChecked.Value;

                //修改缓存列表选中状态
                foreach (SafariCachesModel item in viewModel.CookieDataList)
                {
                    item.IsCheck = isChecked;
                }

                // Only child rows count as files to clean. For example, a list of two group rows
                // and five child rows, all checked, sets CleanFileCount to 5, not 7.
                if (isChecked)
                {
                    //修改待清理文件数量
                    var cacheitemList = from p in viewModel.CookieDataList
                                        where p.IsCheck == true && p.IsChildData == true
                                        select p;

                    viewModel.ParentItemVM.CleanFileCount = cacheitemList.Count();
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
        /// Calls the view model's ChangeSafariCachesListData once the viewport reaches the end of
        /// the content. For example, offset 400, viewport 200 and extent 600 give 600 &gt;= 600 and
        /// trigger the call. The offset-not-zero check keeps a list that fits inside its viewport
        /// (offset 0) from triggering.
        /// </summary>
        void safariCachesListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // An empty list returns here, before the view model is looked up.
            if (safariCachesListView.Items.Count == 0)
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
                SafariCachesDetailViewModel viewModel = this.DataContext as SafariCachesDetailViewModel;
                viewModel.ChangeSafariCachesListData();
            }
        }
        #endregion
        #region Method
        /// <summary>
        /// Scrolls the list back to the top through the ScrollViewer found inside its visual tree;
        /// if no ScrollViewer is found, the call does nothing.
        /// </summary>
        public void ResetVerticalOffset()
        {
            //修改切换到过渡清理详情或返回到过度清理列表的滚动问题（滚动偏移值未被重置）
            ScrollViewer scrollviewer = UITools.FindVisualChild<ScrollViewer>(this.safariCachesListView);
            if (null != scrollviewer)
            {
                scrollviewer.ScrollToTop();
            }
        }
        #endregion

        /// <summary>
        /// Each of these Loaded handlers stores its header TextBlock so that the language handler
        /// can write to it.
        /// </summary>
        private void txtItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtItem = sender as TextBlock;
        }

        private void txtCount_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtCount = sender as TextBlock;
        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }
    }
}
