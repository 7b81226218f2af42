/*
 * Code-behind for a notification details control: it reads a NotificationViewModel from its
 * DataContext and passes user actions on to it. The header checkbox sends its new checked state to
 * the view model. Each row checkbox asks the view model to recompute the header's state. A row
 * expands or collapses either from its arrow button or from a click on its border. Each toggle
 * flips the row's IsExpand, swaps its button style name and tells the view model to show or hide
 * that row's child list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// NotificationControl.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationControl
    {
        /// <summary>
        /// Set only while BaseCheckBox_Click is forwarding to the view model, so a nested Click
        /// raised during that call does nothing. It is cleared again afterwards.
        /// </summary>
        private bool _isClicked;

        public NotificationControl()
        {
            InitializeComponent();
        }

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                NotificationViewModel notificationViewModel = DataContext as NotificationViewModel;
                if (notificationViewModel != null)
                {
                    CheckBox baseCheckBox = sender as CheckBox;
                    // The cast assumes IsChecked is never null, which holds for a checkbox that
                    // has only two states.
                    notificationViewModel.BaseCheckBoxMethod((bool)baseCheckBox.IsChecked);
                }

                _isClicked = false;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            NotificationViewModel notificationViewModel = DataContext as NotificationViewModel;
            // A row checkbox changing can alter whether the header checkbox should read as
            // checked, so the view model recomputes it after every row click.
            if (notificationViewModel != null) notificationViewModel.UpdateBaseCheckboxState();
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            NotificationViewModel notificationViewModel = DataContext as NotificationViewModel;
            if (notificationViewModel != null)
            {
                Button btn = sender as Button;
                // The button inherits the row item as its DataContext. Any other context is
                // ignored.
                AppNotificationData data = btn.DataContext as AppNotificationData;
                if (data != null)
                {
                    // For example, an expanded row (IsExpand true) becomes false, gets
                    // "DetailDownBtnStyle" and has its child list set to Collapsed. The reverse
                    // path sets "DetailUpBtnStyle" and Visible.
                    if (data.IsExpand)
                    {
                        data.IsExpand = false;
                        data.BtnStyleName = "DetailDownBtnStyle";
                        notificationViewModel.ControlChildListViewShow(data, Visibility.Collapsed);
                    }
                    else
                    {
                        data.IsExpand = true;
                        data.BtnStyleName = "DetailUpBtnStyle";
                        notificationViewModel.ControlChildListViewShow(data, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same toggle as ImageButton_Click, but from a click on the row border. It acts
        /// only for rows whose MessageVisible is Visible.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NotificationViewModel notificationViewModel = DataContext as NotificationViewModel;
            Border border = sender as Border;
            // The sender is assumed to be a Border. The view model must also be present before the
            // row is inspected.
            if (border.DataContext != null && notificationViewModel != null)
            {
                if ((border.DataContext as AppNotificationData) != null)
                {
                    var data = border.DataContext as AppNotificationData;
                    if (data != null && data.MessageVisible == Visibility.Visible)
                    {
                        if (data.IsExpand)
                        {
                            data.IsExpand = false;
                            data.BtnStyleName = "DetailDownBtnStyle";
                            notificationViewModel.ControlChildListViewShow(data, Visibility.Collapsed);
                        }
                        else
                        {
                            data.IsExpand = true;
                            data.BtnStyleName = "DetailUpBtnStyle";
                            notificationViewModel.ControlChildListViewShow(data, Visibility.Visible);
                        }
                    }
                }
            }
        }
    }
}
