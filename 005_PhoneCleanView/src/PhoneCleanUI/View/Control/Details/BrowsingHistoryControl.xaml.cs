/*
 * Code-behind for a browsing-history list that passes check-box clicks, row clicks and
 * column-header clicks to the BrowsingHistoryViewModel in DataContext. The header check box pushes
 * its state down through BaseCheckedMethod. Item check boxes and row clicks call
 * UpdateBaseCheckBoxState so the header follows the items. Header buttons sort the list view one
 * column at a time, and each button keeps its own last direction.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// BrowsingHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class BrowsingHistoryControl
    {
        /// <summary>
        /// True only while a header click is being passed to the view model, so a click arriving
        /// during that call does nothing.
        /// </summary>
        private bool _isClicked;
        public BrowsingHistoryControl()
        {
            InitializeComponent();
        }

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                var checkbox = sender as CheckBox;
                var browsingHistoryViewModel = this.DataContext as BrowsingHistoryViewModel;
                // IsChecked is nullable and is read through Value, so the header box is handled as
                // two-state.
                if (browsingHistoryViewModel != null) browsingHistoryViewModel.BaseCheckedMethod(checkbox.IsChecked.Value);
                _isClicked = false;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var browsingHistoryViewModel = this.DataContext as BrowsingHistoryViewModel;
            // The clicked box has already changed its item, so the view model recomputes the
            // header box from all items.
            if (browsingHistoryViewModel != null) browsingHistoryViewModel.UpdateBaseCheckBoxState();
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var browsingInfo = border.DataContext as BrowsingHistoryInfo;
            if (browsingInfo != null)
            {
                // A click anywhere on the row border flips the item's IsChecked, the same as
                // clicking its check box.
                if (browsingInfo.IsChecked)
                    browsingInfo.IsChecked = false;
                else
                    browsingInfo.IsChecked = true;

                var browsingHistoryViewModel = this.DataContext as BrowsingHistoryViewModel;
                if (browsingHistoryViewModel != null)
                    browsingHistoryViewModel.UpdateBaseCheckBoxState();
            }
        }

        private void ForwardURLHeader_Click(object sender, RoutedEventArgs e)
        {
            var listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "ForwardURL");
        }

        private void TitleHeader_Click(object sender, RoutedEventArgs e)
        {
            var listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "Title");
        }

        /// <summary>
        /// BindingName must match a property of the bound items. With no items, neither the sort
        /// nor the button's stored direction changes.
        /// </summary>
        private void ListViewSortDirection(ListHeaderButton listheaderbutton, string BindingName)
        {
            if (BrowsingHistoryListView.Items != null && BrowsingHistoryListView.Items.Count > 0)
            {

                // Clearing first keeps only the last clicked column as the sort key.
                if (BrowsingHistoryListView.Items.SortDescriptions != null)
                    BrowsingHistoryListView.Items.SortDescriptions.Clear();

                // Only a stored Ascending leads to Descending, and any other value gives
                // Ascending. A fresh button therefore sorts ascending, then descending, then
                // ascending again.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    BrowsingHistoryListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    BrowsingHistoryListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Ascending));
                }

            }
        }
    }
}
