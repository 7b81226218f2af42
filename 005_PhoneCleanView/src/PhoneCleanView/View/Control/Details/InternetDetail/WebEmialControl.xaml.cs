/*
 * Code-behind for a list of web mail entries. On load it subscribes to the view model's
 * language-update event, which rewrites three column header TextBlocks; each of those TextBlocks
 * is captured by its own Loaded handler. A header checkbox sets every mail item's IsCheck and
 * updates the parent item's count and state. Scrolling to the bottom asks the view model for more
 * rows. The From and To header buttons switch the list's sort between ascending and descending on
 * the sender or recipient address.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details.Internet;
using PhoneCleanView.Controls;

namespace PhoneCleanView.View.Control.Details.InternetDetail
{
    /// <summary>
    /// WebEmialControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebEmialControl
    {
        /// <summary>
        /// These stay null until the matching TextBlock raises Loaded, so the language handler
        /// needs all three to have loaded first.
        /// </summary>
        private TextBlock txtTo;
        private TextBlock txtFrom;
        private TextBlock txtSubject;
        public WebEmialControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must already be a WebEmailDetailViewModel when the control loads, or the
        /// cast yields null and the subscription throws.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as WebEmailDetailViewModel).NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
        }

        void viewModel_NoticeLangUpdateEvent()
        {
            //取得列标题资源文本信息
            this.txtSubject.Text = LangResManager.GetResourceValue("header_id_46");
            this.txtFrom.Text = LangResManager.GetResourceValue("header_id_51");
            this.txtTo.Text = LangResManager.GetResourceValue("header_id_52");
        }

        /// <summary>
        /// Hands the header checkbox to the view model, so code there can set its state later, and
        /// starts it in the parent item's checked state.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var DetailModel = DataContext as WebEmailDetailViewModel;
            DetailModel._allDetailCheckBox = sender as CheckBox;
            DetailModel._allDetailCheckBox.IsChecked = DetailModel.ParentItemVM.IsCheck;
        }

        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var DetailModel = DataContext as WebEmailDetailViewModel;
            // With no mail items the click changes nothing in the view model, although the
            // checkbox itself still toggles.
            if (DetailModel != null && DetailModel.MailDataList != null && DetailModel.MailDataList.Count > 0)
            {
                var ischeck = (sender as CheckBox).IsChecked.Value;
                foreach (var item in DetailModel.MailDataList)
                {
                    item.IsCheck = ischeck;
                }
                // The parent's count follows the header box, e.g. 25 items checked gives
                // CleanFileCount 25, and unchecking gives 0.
                DetailModel.ParentItemVM.CleanFileCount = ischeck ? DetailModel.MailDataList.Count() : 0;
                DetailModel.ParentItemVM.IsCheck = ischeck;
            }
        }

        private void WebEmailListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (WebEmailListView.Items.Count == 0)
            {
                return;
            }
            double offset = e.VerticalOffset;
            double viewport = e.ViewportHeight;
            double extentHeight = e.ExtentHeight;
            // Loads more only at the bottom, e.g. offset 600 + viewport 400 >= extent 1000; the
            // offset != 0 test stops a list shorter than its viewport (offset 0, viewport 400,
            // extent 300) from loading on every scroll event.
            if (offset != 0 && (offset + viewport) >= extentHeight)//数据加载
            {
                (DataContext as WebEmailDetailViewModel).ChangeWebEmailListData();
            }
        }

        /// <summary>
        /// The ScrollViewer is looked up inside the ListView's visual tree, so this does nothing
        /// until that tree exists.
        /// </summary>
        public void ResetVerticalOffset()
        {
            var scrollViewer = UITools.FindVisualChild<ScrollViewer>(WebEmailListView);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        private void txtSubject_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSubject = (sender as TextBlock);
        }

        private void txtFrom_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtFrom = (sender as TextBlock);
        }

        private void txtTo_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtTo = (sender as TextBlock);
        }

        /// <summary>
        /// Clears any earlier sort so that only the sender address is sorted on. The direction is
        /// kept as a string on the header button: "Ascending" flips to descending, and any other
        /// value, including the first click, gives ascending.
        /// </summary>
        private void fromHeaderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WebEmailListView.Items != null && WebEmailListView.Items.Count > 0)
            {
                if (WebEmailListView.Items.SortDescriptions != null)
                    WebEmailListView.Items.SortDescriptions.Clear();
                var sortDirection = (sender as ListHeaderButton);
                if (sortDirection.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    sortDirection.SortDirectionVal = SortDirection.Descending.ToString();
                    WebEmailListView.Items.SortDescriptions.Add(new SortDescription("FromEmailAddress", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    sortDirection.SortDirectionVal = SortDirection.Ascending.ToString();
                    WebEmailListView.Items.SortDescriptions.Add(new SortDescription("FromEmailAddress", System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// Same toggle as the sender header, but on ToEmailAddress, and it also replaces any sort
        /// set by the other header.
        /// </summary>
        private void toHeaderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WebEmailListView.Items != null && WebEmailListView.Items.Count > 0)
            {
                if (WebEmailListView.Items.SortDescriptions != null)
                    WebEmailListView.Items.SortDescriptions.Clear();
                var sortDirection = (sender as ListHeaderButton);
                if (sortDirection.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    sortDirection.SortDirectionVal = SortDirection.Descending.ToString();
                    WebEmailListView.Items.SortDescriptions.Add(new SortDescription("ToEmailAddress", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    sortDirection.SortDirectionVal = SortDirection.Ascending.ToString();
                    WebEmailListView.Items.SortDescriptions.Add(new SortDescription("ToEmailAddress", System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
    }
}
