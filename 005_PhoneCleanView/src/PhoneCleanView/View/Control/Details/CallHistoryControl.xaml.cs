/*
 * Code-behind for a WPF control with a call-history contact list (callHistoryName) and a detail
 * list (callHistoryDetail) for the chosen contact, both driven by a CallHitoryDetailViewModel
 * taken from the DataContext. On load it subscribes to the view model's language-update event and
 * gives the view model a reference to itself. Header TextBlocks are captured by their own Loaded
 * handlers so the language handler can relabel them. Selecting a contact asks the view model for
 * that contact's details, and scrolling either list to its bottom asks for more data. Two
 * select-all checkboxes push their state into the items and the parent item's clean count; the
 * view model keeps references to both boxes.
 */
using PhoneCleanView.ViewModel.Control.Details;
using System.Windows.Controls;
using System.Windows;
using PhoneCleanView.Controls;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;

namespace PhoneCleanView.View.Control.Details
{
    public partial class CallHistoryControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Header text blocks that live inside templates; each is set by its matching *_Loaded
        /// handler and stays null until that handler has run.
        /// </summary>
        private TextBlock txtContactName;
        private TextBlock txtCount;
        private TextBlock txtType;
        private TextBlock txtDate;
        private TextBlock txtDuration;
        private TextBlock txtNumber;

        public CallHistoryControl()
        {
            this.InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not the expected view model yet, nothing is wired up.
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            if (viewModel == null)
                return;
            viewModel.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
            // Gives the view model a reference to this control, so it can reach public members
            // such as the scroll-reset methods.
            viewModel.DetailInstance = this;
            //set select index=0
            this.callHistoryName.SelectedIndex = 0;
            // Both lists start on their first row; selecting contact 0 raises the contact list's
            // selection change, which loads that contact's details.
            this.callHistoryDetail.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets each header's text to the localized string for its resource key, so it runs after
        /// the header text blocks have loaded.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            this.txtContactName.Text = LangResManager.GetResourceValue("header_id_40");
            this.txtCount.Text = LangResManager.GetResourceValue("header_id_4");
            this.txtType.Text = LangResManager.GetResourceValue("header_id_26");
            this.txtDate.Text = LangResManager.GetResourceValue("header_id_10");
            this.txtDuration.Text = LangResManager.GetResourceValue("header_id_25");
            this.txtNumber.Text = LangResManager.GetResourceValue("header_id_23");
        }

        /// <summary>
        /// user select diffrent history contact record
        /// </summary>
        private void callHistorylistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            if (viewModel != null)
            {
                // A null selection, such as when the list is cleared, is skipped and the shown
                // details stay as they were.
                var contactModel = this.callHistoryName.SelectedItem as CallHistoryContactModel;
                if (contactModel != null)
                {
                    viewModel.GetCallHistoryDetailMethod(contactModel);
                }
            }
        }
        /// <summary>
        /// user check grid all
        /// </summary>
        private void CallDetailCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            // The detail header checkbox does nothing when the detail list is missing or empty.
            if (viewModel != null && viewModel.CallDetailList != null && viewModel.CallDetailList.Count > 0)
            {
                CheckBox checkall = sender as CheckBox;
                // The box is read as two-state; IsChecked must hold a value here.
                bool isCheck = checkall.IsChecked.Value;
                foreach (CallHistoryDetailModel detailModel in viewModel.CallDetailList)
                {
                    detailModel.IsCheck = isCheck;
                }
                // The count is set to the number of detail rows, not added to; e.g. 12 details
                // checked gives 12, unchecked gives 0.
                viewModel.ParentItemVM.CleanFileCount = isCheck ? viewModel.CallDetailList.Count : 0;
                // The selected contact's check state mirrors the header, and the view model then
                // brings the rest of the UI into line with that contact.
                viewModel._selectedCallHistoryContact.IsCheck = checkall.IsChecked;
                viewModel.ChangeCheckBoxState(viewModel._selectedCallHistoryContact);
            }
        }

        /// <summary>
        /// Stores the detail header checkbox in the view model and starts it from the selected
        /// contact's state; it expects a view model and a selected contact to exist.
        /// </summary>
        private void CallDetailCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            viewModel._allDetailCheckBox = sender as CheckBox;
            viewModel._allDetailCheckBox.IsChecked = viewModel._selectedCallHistoryContact.IsCheck;
        }


        private void callHistoryDetail_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.callHistoryDetail.Items.Count == 0)
                return;
            double offset = e.VerticalOffset;
            double viewport = e.ViewportHeight;
            double extent = e.ExtentHeight;

            // Loads more only at the bottom. The nonzero offset stops a short list that fits the
            // viewport (offset 0) from triggering. E.g. offset 400 + viewport 300 >= extent 700
            // loads more.
            if (offset != 0 && offset + viewport >= extent)
            {
                var vm = this.DataContext as CallHitoryDetailViewModel;
                vm.ChangeCallHistoryDetailListData();
            }
        }

        /// <summary>
        /// Scrolls the detail list, not the contact list, back to the top. Its ScrollViewer is
        /// found by a visual-tree search, so nothing happens before the template exists.
        /// </summary>
        public void ResetCallContactVerticalOffset()
        {
            //Get handle
            ScrollViewer viewer = PhoneCleanView.Utilities.UITools.FindVisualChild<ScrollViewer>(this.callHistoryDetail);
            if (viewer != null)
            {
                viewer.ScrollToTop();
            }
        }

        private void callHistoryName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.callHistoryName.Items.Count == 0)
                return;
            double offset = e.VerticalOffset;
            double viewport = e.ViewportHeight;
            double extent = e.ExtentHeight;

            // Same bottom-of-list test as the detail list, here paging in more contacts.
            if (offset != 0 && offset + viewport >= extent)
            {
                var vm = this.DataContext as CallHitoryDetailViewModel;
                vm.ChangeCallContactListData();
            }
        }

        /// <summary>
        /// Scrolls the contact list back to the top; a no-op when its ScrollViewer is not yet in
        /// the visual tree.
        /// </summary>
        public void ResetVerticalOffset()
        {
            //Get handle
            ScrollViewer viewer = PhoneCleanView.Utilities.UITools.FindVisualChild<ScrollViewer>(this.callHistoryName);
            if (viewer != null)
            {
                viewer.ScrollToTop();
            }
        }



        /// <summary>
        /// Master checkbox for the contact list, kept in the view model and started from the parent
        /// item's check state.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            if (viewModel != null)
            {
                CheckBox allBox = sender as CheckBox;
                viewModel._allCheckBox = allBox;
                viewModel._allCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Checks or unchecks every contact and every detail row at once, and makes the detail
        /// header box follow.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CallHitoryDetailViewModel;
            if (viewModel != null && viewModel.CallHitoryContactList != null && viewModel.CallHitoryContactList.Count > 0)
            {
                bool isCheck = (sender as CheckBox).IsChecked.Value;
                foreach (CallHistoryContactModel contactModel in viewModel.CallHitoryContactList)
                {
                    contactModel.IsCheck = isCheck;
                }
                foreach (CallHistoryDetailModel detailModel in viewModel.CallDetailList)
                {
                    detailModel.IsCheck = isCheck;
                }
                // Here the count is the number of contacts, not detail rows; e.g. 5 contacts
                // checked gives 5.
                viewModel.ParentItemVM.CleanFileCount = isCheck ? viewModel.CallHitoryContactList.Count : 0;
                viewModel.ParentItemVM.IsCheck = isCheck;
                viewModel._allDetailCheckBox.IsChecked = isCheck ;
            }
        }


        /// <summary>
        /// Each of these Loaded handlers captures one header text block for later relabeling.
        /// </summary>
        private void txtDuration_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtDuration = sender as TextBlock;
        }

        private void txtDate_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtDate = sender as TextBlock;
        }

        private void txtNumber_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtNumber = sender as TextBlock;
        }

        private void txtType_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtType = sender as TextBlock;

        }

        private void txtCount_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtCount = sender as TextBlock;

        }

        private void txtContactName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtContactName = sender as TextBlock;
        }




    }
}
