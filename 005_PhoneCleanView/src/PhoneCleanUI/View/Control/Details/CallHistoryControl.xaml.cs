using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// Interaction logic for CallHistoryControl.xaml
    /// </summary>
    public partial class CallHistoryControl : UserControl
    {
        /// <summary>
        /// Variable Declaration
        /// </summary>
        #region Variable Declaration

        /// <summary>
        /// CallHistoryViewModel object refrence
        /// </summary>
        CallHistoryViewModel _callHistoryVM;

        /// <summary>
        /// Set while the view model applies the header checkbox state, so a Click raised again
        /// during that call is ignored.
        /// </summary>
        bool _isClicked;
        #endregion

        /// <summary>
        /// Constructors and Destructors
        /// </summary>
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CallHistoryControl"/> class.
        /// </summary>
        public CallHistoryControl()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Event Methods
        /// </summary>
        #region Event Methods

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is read here rather than in the constructor because the inherited
            // context is in place by Loaded. If it is not a CallHistoryViewModel, no animation
            // panel is assigned.
            _callHistoryVM = this.DataContext as CallHistoryViewModel;
            if (_callHistoryVM != null)
                _callHistoryVM.AnimationPanel = DetailPanel;
        }

        /// <summary>
        /// Handles the Click event of the BaseCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                // DataContext is read again on every click because it may have changed since
                // Loaded.
                _callHistoryVM = this.DataContext as CallHistoryViewModel;
                if (_callHistoryVM != null)
                {
                    CheckBox baseCheckBox = sender as CheckBox;
                    _callHistoryVM.BaseCheckBoxMethod(baseCheckBox.IsChecked.Value);
                }

                _isClicked = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            _callHistoryVM = this.DataContext as CallHistoryViewModel;
            if (_callHistoryVM != null)
            {
                CheckBox checkBox = sender as CheckBox;
                // An indeterminate row checkbox is treated as unchecked, so the counts below
                // always follow a true or false state.
                if (!checkBox.IsChecked.HasValue)
                    checkBox.IsChecked = false;

                ContactData dataModel = checkBox.DataContext as ContactData;

                if (dataModel != null)
                {
                    // Ticking marks every call of the contact for cleaning, for example 7 calls
                    // sets both counts to 7. Unticking sets both counts back to 0.
                    if (checkBox.IsChecked == true && checkBox.IsChecked.HasValue == true)
                    {
                        dataModel.HistoryCount = dataModel.CallHistoryCount;
                        dataModel.CleanCallCount = dataModel.CallHistoryCount;
                    }
                    else if (checkBox.IsChecked == false && checkBox.IsChecked.HasValue == true)
                    {
                        dataModel.CleanCallCount = 0;
                        dataModel.HistoryCount = 0;
                    }
                }

                // This runs after every row click, even when the row has no ContactData, so the
                // header checkbox always reflects the rows.
                _callHistoryVM.UpdateBaseCheckBoxState();
            }
        }

        /// <summary>
        /// Handles the Click event of the ContactNameHeader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ContactNameHeader_Click(object sender, RoutedEventArgs e)
        {
            // The sort key must match a ContactData property name, since SortDescription resolves
            // it by name.
            ListViewSortDirection(sender, "ContactName");
        }

        /// <summary>
        /// Handles the Click event of the CountHeader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CountHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "CallHistoryCount");
        }

        /// <summary>
        /// Handles the Click event of the LastCallDateHeader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void LastCallDateHeader_Click(object sender, RoutedEventArgs e)
        {
            ListViewSortDirection(sender, "LastCallDate");
        }

        /// <summary>
        /// Private method that sort listview control based on ascending or descending
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="BindingName">column name of the listview</param>
        private void ListViewSortDirection(object sender, string BindingName)
        {
            ListHeaderButton controlInstance = sender as ListHeaderButton;

            if (controlInstance == null)
                return;

            // On an empty list, both the current sort and the header's stored direction are left
            // unchanged.
            if (ContactListView.Items != null && ContactListView.Items.Count > 0)
            {
                // Existing sorts are cleared so that only the clicked column orders the list.
                if (ContactListView.Items.SortDescriptions != null)
                    ContactListView.Items.SortDescriptions.Clear();

                // The direction is stored as the enum name. Any value other than "Ascending",
                // including an unset one, sorts ascending, so the first click on a column sorts
                // ascending.
                if (controlInstance.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    controlInstance.SortDirectionVal = SortDirection.Descending.ToString();
                    ContactListView.Items.SortDescriptions.Add(
                                          new SortDescription(BindingName, ListSortDirection.Descending));
                }
                else
                {
                    controlInstance.SortDirectionVal = SortDirection.Ascending.ToString();
                    ContactListView.Items.SortDescriptions.Add(
                                          new SortDescription(BindingName, ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the InnerBorder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _callHistoryVM = this.DataContext as CallHistoryViewModel;

            // ClickCount of 2 is the second press of a double-click. A single press does nothing
            // here.
            if (e.ClickCount == 2 && _callHistoryVM != null)
            {
                Border inneBorder = sender as Border;

                ContactData dataModel = inneBorder.DataContext as ContactData;

                if (dataModel != null)
                {
                    // The row is identified to the view model by RowId, not by its position in the
                    // sorted list.
                    _callHistoryVM.EntryDetailMethod(dataModel.RowId);
                }
            }
        }
        #endregion
    }

}
