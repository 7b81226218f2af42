/*
 * Code-behind for the browsing-history detail list. It relabels the column headers when the view
 * model reports a language change, and opens a clicked URL. A select-all checkbox pushes its state
 * to every entry and to the parent item. Scrolling to the bottom asks the view model for more
 * data. The header text blocks are captured by their own Loaded handlers, so they must load before
 * any language notice is handled.
 */
using System;

using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Internet;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.View.Control.Details.InternetDetail
{
    /// <summary>
    /// BrowsingHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class BrowsingHistoryControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Header text blocks filled in by txtURL_Loaded and txtTitle_Loaded rather than by name;
        /// they are null until those handlers run.
        /// </summary>
        private TextBlock txtTitle;
        private TextBlock txtURL;
        public BrowsingHistoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the view model's language notice so the headers can be relabelled; if
        /// DataContext is not a BrowsingHistoryDetailViewModel, nothing is subscribed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BrowsingHistoryDetailViewModel bhDetailVM = this.DataContext as BrowsingHistoryDetailViewModel;
            if (bhDetailVM != null)
            {
                bhDetailVM.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);
            }
        }

        /// <summary>
        /// Looks up localized text from LangResManager for each header's resource key and writes it
        /// straight into the captured text blocks.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            this.txtURL.Text = LangResManager.GetResourceValue("header_id_11");
            this.txtTitle.Text = LangResManager.GetResourceValue("header_id_12");
        }

        /// <summary>
        /// Only a text block with non-empty text is passed to ToolsHelperView.OpenWebPage; an empty
        /// URL click is ignored.
        /// </summary>
        private void Url_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock url = sender as TextBlock;
            if (url != null && !string.IsNullOrEmpty(url.Text))
            {
                ToolsHelperView.OpenWebPage(url.Text);
            }
        }

        /// <summary>
        /// Select-all handler: copies the checkbox state to every entry, then sets the parent's
        /// CleanFileCount to the full count or zero. For example, checking with 25 entries gives
        /// 25, and unchecking gives 0. A missing or empty list leaves everything untouched.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            BrowsingHistoryDetailViewModel bhDetailVM = this.DataContext as BrowsingHistoryDetailViewModel;
            ObservableCollection<BrowsingDetailModel> bhDetailList = bhDetailVM != null ? bhDetailVM.BrowsingHistoryInfoList : null;
            if (bhDetailVM != null && bhDetailList != null && bhDetailList.Count > 0)
            {
                // Reading .Value needs IsChecked to be non-null, so this expects a checkbox with
                // only checked and unchecked states.
                bool isCheck = (sender as CheckBox).IsChecked.Value;
                foreach (BrowsingDetailModel bd in bhDetailList)
                {
                    bd.IsCheck = isCheck;
                }
                if (isCheck)
                {
                    bhDetailVM.ParentItemVM.CleanFileCount = bhDetailList.Count();
                }
                else
                {
                    bhDetailVM.ParentItemVM.CleanFileCount = 0;
                }

                // The parent item and its DeviceItemJunk are set to the same state so they stay in
                // step with the detail list.
                bhDetailVM.ParentItemVM.IsCheck = isCheck;
                bhDetailVM.ParentItemVM.DeviceItemJunk.IsChecked = isCheck;
            }
        }

        /// <summary>
        /// Gives the view model a reference to the select-all checkbox and starts it in the parent
        /// item's current check state.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            BrowsingHistoryDetailViewModel bhDetailVM = this.DataContext as BrowsingHistoryDetailViewModel;
            if (bhDetailVM != null)
            {
                bhDetailVM._allDetailCheckBox = sender as CheckBox;
                bhDetailVM._allDetailCheckBox.IsChecked = bhDetailVM.ParentItemVM.IsCheck;
            }

        }

        /// <summary>
        /// Triggers ChangeDetailFileListData on the view model once the list is scrolled to its
        /// end.
        /// </summary>
        private void BrowsingHistoryListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (BrowsingHistoryListView.Items.Count == 0)
                return;
            double offset = e.VerticalOffset;
            double viewportHeight = e.ViewportHeight;
            double extentHeight = e.ExtentHeight;
            // Example: viewport 400 and extent 1000 trigger at offset 600, since 600 + 400 >=
            // 1000. Requiring a non-zero offset keeps a list that fits without scrolling from
            // triggering at offset 0.
            if (offset != 0.0 && offset + viewportHeight >= extentHeight)
            {
                (this.DataContext as BrowsingHistoryDetailViewModel).ChangeDetailFileListData();
            }
        }

        /// <summary>
        /// The ScrollViewer lives inside the ListView template, so it is found through the visual
        /// tree; if it is not there yet, nothing is scrolled.
        /// </summary>
        public void ResetVerticalOffset()
        {
            ScrollViewer scrollView06 = UITools.FindVisualChild<ScrollViewer>(BrowsingHistoryListView);
            if (scrollView06 != null)
                scrollView06.ScrollToTop();
        }

        private void txtURL_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtURL = sender as TextBlock;
        }

        private void txtTitle_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtTitle = sender as TextBlock;
        }
    }
}
