/*
 * Code-behind for a call-history list that wires check boxes, row clicks and column headers to the
 * CallHistoryDetailViewModel in DataContext. The header check box sends its state to
 * BaseCheckBoxMethod, and item check boxes and row clicks call UpdateBaseCheckBoxState so the
 * header follows the items. Header clicks sort the list view by Address, CallDate, Duration or
 * CallingType, one column at a time. Each click flips the direction stored on that header button.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// CollHistoryDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class CollHistoryDetailControl
    {
        /// <summary>
        /// Set on Loaded, but every handler reads DataContext again, so a DataContext replaced
        /// after loading is still the one used.
        /// </summary>
        private CallHistoryDetailViewModel _callHistoryDetailVM;

        /// <summary>
        /// True only while BaseCheckBoxMethod runs, so a header click arriving during that call is
        /// ignored.
        /// </summary>
        private bool _isClicked;

        public CollHistoryDetailControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _callHistoryDetailVM = this.DataContext as CallHistoryDetailViewModel;
        }


        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            _callHistoryDetailVM = this.DataContext as CallHistoryDetailViewModel;
            if (_callHistoryDetailVM != null)
                _callHistoryDetailVM.UpdateBaseCheckBoxState();
        }

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                _callHistoryDetailVM = this.DataContext as CallHistoryDetailViewModel;
                if (_callHistoryDetailVM != null)
                {
                    var checkbox = sender as CheckBox;
                    // IsChecked is read through Value, so the header box is treated as two-state.
                    _callHistoryDetailVM.BaseCheckBoxMethod(checkbox.IsChecked.Value);
                }
                _isClicked = false;
            }
        }

        private void AddressHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "Address");
        }

        private void DateHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "CallDate");
        }

        private void DurationHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "Duration");
        }

        private void CallTypeHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "CallingType");
        }

        /// <summary>
        /// If the sender is not a ListHeaderButton, or the list is empty, both the sort and the
        /// stored direction stay unchanged.
        /// </summary>
        private void ListViewSortDirection(object sender, string BindingName)
        {
            var listheaderbutton = sender as Controls.ListHeaderButton;
            if (listheaderbutton == null) return;
            if (CallHistoryListView.Items != null && CallHistoryListView.Items.Count > 0)
            {

                // Clearing earlier descriptions leaves the view sorted by one column only.
                if (CallHistoryListView.Items.SortDescriptions != null)
                    CallHistoryListView.Items.SortDescriptions.Clear();

                // A stored Ascending switches to Descending, and any other value switches to
                // Ascending. An unclicked button therefore sorts ascending first, then descending,
                // then ascending again.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    CallHistoryListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    CallHistoryListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Ascending));
                }

            }
        }

        /// <summary>
        /// Clicking the row border toggles the row item's IsChecked, the same as its check box, and
        /// then has the view model recompute the header state. Rows whose DataContext is not a
        /// CallHistoryDataViewModel are ignored.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var callhistoryinfo = border.DataContext as CallHistoryDataViewModel;
            if (callhistoryinfo != null)
            {
                if (callhistoryinfo.IsChecked)
                    callhistoryinfo.IsChecked = false;
                else
                    callhistoryinfo.IsChecked = true;

                _callHistoryDetailVM = this.DataContext as CallHistoryDetailViewModel;
                if (_callHistoryDetailVM != null)
                    _callHistoryDetailVM.UpdateBaseCheckBoxState();
            }
        }
    }
}
