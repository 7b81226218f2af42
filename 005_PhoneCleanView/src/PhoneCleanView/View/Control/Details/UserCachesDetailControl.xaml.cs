/*
 * Code-behind for a WPF detail control that lists user cache files from a
 * UserCachesDetailViewModel. On load, the control gives the view model a reference to itself and
 * subscribes to its language update event. The header check box checks or unchecks every file and
 * sets the parent's clean size to either the whole source size or zero. A header button toggles
 * sorting by FileSize. Scrolling to the bottom of a non-empty list asks the view model for more
 * rows. The list's height follows the header panel's size.
 */
namespace PhoneCleanView.View.Control.Details
{
    using PhoneCleanView.Controls;
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class UserCachesDetailControl : UserControl
    {
        // Fields
        private TextBlock txtName;
        /// <summary>
        /// Header labels captured as they load and relabelled by
        /// cachesDetailvm_NoticeLangUpdateEvent.
        /// </summary>
        private TextBlock txtSize;

        // Methods
        public UserCachesDetailControl()
        {
            InitializeComponent();
        }

        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UserCachesDetailViewModel dataContext = base.DataContext as UserCachesDetailViewModel;
            if (((dataContext != null) && (dataContext.ScanUserFileList != null)) && (dataContext.ScanUserFileList.Count > 0))
            {
                CheckBox box = sender as CheckBox;
                bool isChecked = box.IsChecked.Value;
                foreach (ItemDataModel itemModel in dataContext.ScanUserFileList)
                {
                    itemModel.IsCheck = isChecked;
                }
                // Takes the all-or-nothing size from the parent item. For example, with SourceSize
                // 5000, checking sets CleanFileSize to 5000 and unchecking sets it to 0.
                dataContext.ParentItemVM.CleanFileSize = isChecked ? dataContext.ParentItemVM.SourceSize : 0L;
                dataContext.ParentItemVM.IsCheck = box.IsChecked;
            }
        }

        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            UserCachesDetailViewModel dataContext = base.DataContext as UserCachesDetailViewModel;
            // Stores the header check box on the view model and starts it with the parent item's
            // IsCheck.
            dataContext._allDetailCheckBox = sender as CheckBox;
            dataContext._allDetailCheckBox.IsChecked = dataContext.ParentItemVM.IsCheck;
        }

        /// <summary>
        /// Sorts the list by FileSize and flips the button's SortDirectionVal string. If the value
        /// equals Ascending, the list sorts descending. Any other value, including one never set,
        /// gives an ascending sort. Nothing happens on an empty list.
        /// </summary>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            if ((this.userCaches.Items != null) && (this.userCaches.Items.Count > 0))
            {
                if (this.userCaches.Items.SortDescriptions != null)
                {
                    // Clears existing sort descriptions so that only the new FileSize sort
                    // applies.
                    this.userCaches.Items.SortDescriptions.Clear();
                }
                ListHeaderButton button = sender as ListHeaderButton;
                if (button.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    button.SortDirectionVal = SortDirection.Descending.ToString();
                    this.userCaches.Items.SortDescriptions.Add(new SortDescription("FileSize", ListSortDirection.Descending));
                }
                else
                {
                    button.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.userCaches.Items.SortDescriptions.Add(new SortDescription("FileSize", ListSortDirection.Ascending));
                }
            }
        }

        private void cachesDetailvm_NoticeLangUpdateEvent()
        {
            this.txtName.Text = LangResManager.GetResourceValue("header_id_40");
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
        }

        /// <summary>
        /// Gives the list whatever height the header panel leaves over. For example, a control
        /// Height of 600 with a panel 40 high gives the list 560. A zero panel height is ignored.
        /// </summary>
        private void DockPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Height > 0.0)
            {
                this.userCaches.Height = base.Height - e.NewSize.Height;
            }
        }

        /// <summary>
        /// Finds a ScrollViewer inside the list's visual tree and scrolls it to the top. Nothing
        /// happens if none is found.
        /// </summary>
        public void ResetVerticalOffset()
        {
            ScrollViewer scrollViewer = UITools.FindVisualChild<ScrollViewer>(this.userCaches);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }

        private void userCaches_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.userCaches.Items.Count != 0)
            {
                double verticalOffset = e.VerticalOffset;
                double viewportHeight = e.ViewportHeight;
                double extentHeight = e.ExtentHeight;
                // Treats the list as scrolled to the end when offset plus viewport reaches the
                // extent. For example, offset 300 with viewport 200 and extent 500 triggers
                // ChangeDetailFileListData. Offset 0 is excluded, so a list that fits without
                // scrolling does not trigger it.
                if ((verticalOffset != 0.0) && ((verticalOffset + viewportHeight) >= extentHeight))
                {
                    (base.DataContext as UserCachesDetailViewModel).ChangeDetailFileListData();
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UserCachesDetailViewModel dataContext = base.DataContext as UserCachesDetailViewModel;
            // Gives the view model a reference to this control, then subscribes the language
            // handler.
            dataContext.DetailInstance = this;
            dataContext.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(this.cachesDetailvm_NoticeLangUpdateEvent);
        }

        private void WrapPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
