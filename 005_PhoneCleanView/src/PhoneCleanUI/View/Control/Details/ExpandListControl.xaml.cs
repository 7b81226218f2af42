/*
 * Code-behind for an SMS detail list whose message rows can expand to show a child list,
 * forwarding clicks to the SMSDetailViewModel in DataContext. Each control carries its row number
 * in Tag, or the item supplies RowID, and the view model uses it to find the row to expand,
 * collapse, check or recompute. Parent checks cascade down to that row's children, child checks
 * are rolled back up to the parent, and the select-all box sets every row. Expanding or collapsing
 * also swaps the item's button style between two named styles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// ExpandListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExpandListControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Reentrancy guard for AllCheckBox_Click: while the view model applies the select-all
        /// state, a nested Click on that handler does nothing.
        /// </summary>
        bool _isClicked;
        public ExpandListControl()
        {
            InitializeComponent();
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            SMSDetailViewModel smsdetail = this.DataContext as SMSDetailViewModel;
            Button button = sender as Button;
            if (button.Tag != null)
            {
                // Tag must hold a value Convert.ToInt32 accepts, such as a row number bound in
                // XAML.
                int rowID = Convert.ToInt32(button.Tag);

                MessageViewModel itemModel = button.DataContext as MessageViewModel;
                if (itemModel != null)
                {
                    // An expanded row collapses and gets "DetailDownBtnStyle", and a collapsed row
                    // expands and gets "DetailUpBtnStyle". IsExpand and the style name change
                    // before the view model shows or hides the child list.
                    if (itemModel.IsExpand)
                    {
                        itemModel.ButtonStyleName = "DetailDownBtnStyle";
                        itemModel.IsExpand = false;
                        smsdetail.ControlChildListViewShow(rowID, System.Windows.Visibility.Collapsed);
                    }
                    else
                    {
                        itemModel.ButtonStyleName = "DetailUpBtnStyle";
                        itemModel.IsExpand = true;
                        smsdetail.ControlChildListViewShow(rowID, System.Windows.Visibility.Visible);
                    }
                }
            }
        }

        private void Prent_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SMSDetailViewModel smsdetail = this.DataContext as SMSDetailViewModel;
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Tag != null)
            {
                // A three-state box that cycles into the indeterminate state is forced to
                // unchecked, so after a user click the parent row never stays null and the cast
                // below always gets a definite value.
                if (checkBox.IsChecked == null)
                    checkBox.IsChecked = false;
                int rowID = Convert.ToInt32(checkBox.Tag);

                MessageViewModel itemModel = checkBox.DataContext as MessageViewModel;
                if (itemModel != null && itemModel.MsgItem != null)
                {
                    //当行CheckBox选中时，修改对应的数据模型
                    itemModel.MsgItem.IsChecked = checkBox.IsChecked;
                }

                if (checkBox.IsChecked != null)
                {
                    // Pushes the parent's state down to every child entry of this row.
                    smsdetail.ControlChildCheckBox(rowID, (bool)checkBox.IsChecked);
                }
            }
        }

        private void Child_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SMSDetailViewModel smsdetail = this.DataContext as SMSDetailViewModel;
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Tag != null && smsdetail != null)
            {
                MessageViewModel itemModel = checkBox.DataContext as MessageViewModel;
                if (itemModel != null)
                {
                    // Only a definite state is copied to the attachment item. An indeterminate
                    // click leaves the item unchanged, but the parent is still recomputed.
                    if (checkBox.IsChecked != null)
                        itemModel.AttachItem.IsChecked = (bool)checkBox.IsChecked;
                }

                int rowID = Convert.ToInt32(checkBox.Tag);
                // Lets the view model work out this row's parent check box from the states of its
                // children.
                smsdetail.ControlPrentCheckBox(rowID);
            }
        }

        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                CheckBox checkbox = sender as CheckBox;
                SMSDetailViewModel smsdetail = this.DataContext as SMSDetailViewModel;
                if (smsdetail != null)
                {
                    // Applies the box's new state to every row in the list.
                    smsdetail.ControlListViewCheckedState((bool)checkbox.IsChecked);
                }
                _isClicked = false;
            }
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SMSDetailViewModel smsdetail = this.DataContext as SMSDetailViewModel;
            Border bd = sender as Border;
            MessageViewModel itemModel = bd.DataContext as MessageViewModel;

            // Only rows whose attachment area is visible respond to a border click. The toggle
            // mirrors ImageButton_Click but takes the row number from RowID rather than from a
            // Tag.
            if (itemModel != null && itemModel.AttachVisibility == Visibility.Visible)
            {
                if (itemModel.IsExpand)
                {
                    itemModel.ButtonStyleName = "DetailDownBtnStyle";
                    itemModel.IsExpand = false;
                    smsdetail.ControlChildListViewShow(itemModel.RowID, System.Windows.Visibility.Collapsed);
                }
                else
                {
                    itemModel.ButtonStyleName = "DetailUpBtnStyle";
                    itemModel.IsExpand = true;
                    smsdetail.ControlChildListViewShow(itemModel.RowID, System.Windows.Visibility.Visible);
                }
            }
        }
    }
}
