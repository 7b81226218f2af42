/*
 * Code-behind for a WPF mail list whose rows are MailDataViewModel items, some showing an expand
 * button and some not. Clicking the expand button, or the border of a row whose button is visible,
 * toggles that row's expanded state and button style and asks the WebMailViewModel to show or hide
 * the related rows. A row checkbox click writes the new state onto the row's underlying data, then
 * lets the view model update related rows. Rows with and without an expand button report through
 * different view-model methods. The header checkbox forwards its state to BaseCheckBoxMethod under
 * a reentrancy flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// WebMailControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebMailControl : UserControl
    {
        /// <summary>
        /// Set only during BaseCheckBox_Click's view-model call, so a nested run of that handler is
        /// skipped.
        /// </summary>
        private bool _isClicked = false;
        public WebMailControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 点击展开或者隐藏按钮事件
        /// </summary>     
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            WebMailViewModel WebMailvm = this.DataContext as WebMailViewModel;
            if (WebMailvm != null)
            {
                // The button's DataContext is the row item; unlike the border click, this path
                // does not check ExpandBtnVisible before toggling.
                Button showorcollapsedbtn = sender as Button;
                MailDataViewModel mailitemItem = showorcollapsedbtn.DataContext as MailDataViewModel;
                ControlListShowOrCollapsed(mailitemItem, WebMailvm);
            }
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WebMailViewModel WebMailvm = this.DataContext as WebMailViewModel;
            if (WebMailvm != null)
            {
                Border InnerBorder = sender as Border;
                MailDataViewModel mailitemItem = InnerBorder.DataContext as MailDataViewModel;
                // Border clicks only toggle rows that show an expand button; other rows ignore
                // them.
                if (mailitemItem != null && mailitemItem.ExpandBtnVisible == Visibility.Visible)
                {
                    ControlListShowOrCollapsed(mailitemItem, WebMailvm);
                }
            }
        }
        private void ControlListShowOrCollapsed(MailDataViewModel mailitemItem, WebMailViewModel webmailvm)
        {
            if (mailitemItem != null)
            {
                // Each call flips the row: an expanded row collapses with DetailDownBtnStyle and
                // Visibility.Collapsed, and a collapsed row expands with DetailUpBtnStyle and
                // Visibility.Visible.
                if (mailitemItem.IsExpand)
                {
                    mailitemItem.IsExpand = false;
                    mailitemItem.BtnStyleName = "DetailDownBtnStyle";
                    webmailvm.ControlListViewExpandShrink(mailitemItem, Visibility.Collapsed);
                }
                else
                {
                    mailitemItem.IsExpand = true;
                    mailitemItem.BtnStyleName = "DetailUpBtnStyle";
                    webmailvm.ControlListViewExpandShrink(mailitemItem, Visibility.Visible);
                }
            }
        }
        /// <summary>
        ///  邮箱内容checkbox单击事件
        /// </summary>      
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox childCheckBox = sender as CheckBox;
            // A null from a three-state checkbox is treated as unchecked, so the .Value reads
            // below have a value.
            if (childCheckBox.IsChecked == null)
            {
                childCheckBox.IsChecked = false;
            }
            WebMailViewModel WebMailvm = this.DataContext as WebMailViewModel;
            if (WebMailvm != null)
            {
                MailDataViewModel mailCheckBoxItem = childCheckBox.DataContext as MailDataViewModel;
                // Rows showing the expand button pass their DbGuid and the new state to
                // ControlChildCheckBoxState; other rows update their MailMessage and pass
                // ParentGuid to ControlParentCheckBoxState.
                if (mailCheckBoxItem.ExpandBtnVisible == Visibility.Visible)
                {
                    if (mailCheckBoxItem.MailModelItem != null)
                    {
                        // MailModelItem receives the nullable state as it is, which after the
                        // coercion above is never null.
                        mailCheckBoxItem.MailModelItem.IsChecked = childCheckBox.IsChecked;
                    }                    
                    WebMailvm.ControlChildCheckBoxState(mailCheckBoxItem.DbGuid, childCheckBox.IsChecked.Value);
                }
                else
                {
                    if (mailCheckBoxItem.MailMessage != null)
                    {
                        mailCheckBoxItem.MailMessage.IsChecked = childCheckBox.IsChecked.Value;
                    }                    
                    WebMailvm.ControlParentCheckBoxState(mailCheckBoxItem.ParentGuid);
                }
            }
        }
        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                this._isClicked = true;
                CheckBox baseCheckBox = sender as CheckBox;
                WebMailViewModel WebMailvm = this.DataContext as WebMailViewModel;
                if (WebMailvm != null)
                {
                    // The header's new checked state goes to the view model only when DataContext
                    // is a WebMailViewModel.
                    WebMailvm.BaseCheckBoxMethod(baseCheckBox.IsChecked.Value);
                }
                this._isClicked = false;
            }
        }
    }
}
