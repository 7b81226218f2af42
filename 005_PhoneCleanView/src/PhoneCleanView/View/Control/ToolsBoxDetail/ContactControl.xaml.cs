/*
 * Code-behind for a contact list view. On load it starts a looping spin of a loading image, wires
 * itself to the ContactViewModel found in DataContext, and hands that view model a reference back
 * to this control. A select-all check box is kept in step with the IsChecked flags of
 * ContactRevealList in both directions. The select-all box and the two header text blocks are
 * captured by their own Loaded handlers, so those must run before the click and language-update
 * handlers use them. The spin repeats until StopRenderTransform clears isTransform.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    /// <summary>
    /// ContactControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContactControl : UserControl
    {
        /// <summary>
        /// The check box captured in CheckBox_Loaded; CheckBox_Click_1 sets it to true, false or
        /// null (indeterminate) from the item states.
        /// </summary>
        private CheckBox _checkBox;
        /// <summary>
        /// Checked each time the spin storyboard completes; while true the animation restarts, and
        /// StopRenderTransform sets it false to end the loop.
        /// </summary>
        public bool isTransform = true;
        /// <summary>
        /// Contacts header.
        /// </summary>
        private TextBlock txtContact;
        /// <summary>
        /// Preview header.
        /// </summary>
        private TextBlock txtPreview;

        /// <summary>
        /// 刷新年物理器动画
        /// </summary>
        private Storyboard rotateStoryboard;

        public ContactControl()
        {
            InitializeComponent();
            
            
        }

        /// <summary>
        /// 联系人页面被加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard's Completed event only fires after the one-second run, so isTransform
            // is already true by then even though it is set after this call.
            StartRenderTransform();
            isTransform = true;
            LoadingImge.Visibility = System.Windows.Visibility.Visible;
            ContactViewModel viewModel = this.DataContext as ContactViewModel;
            if (viewModel != null)
            {
                // Refreshes the header texts and the count caption whenever the view model signals
                // a language change.
                viewModel.NoticeLangUpdateEvent += new ToolboxVMBase.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);

                //获取当前实例
                viewModel.cantactControl = this;
            }
        }

        void viewModel_NoticeLangUpdateEvent()
        {
            // Uses txtContact and txtPreview, which are only set once contacsH_Loaded and
            // previewH_Loaded have run.
            txtContact.Text = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_1");
            txtPreview.Text = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_2");
            contactTitle.Text = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Title_1");
            ContactViewModel viewModel = this.DataContext as ContactViewModel;
            if (viewModel != null)
            {
                // The count caption is only rebuilt once a contact list exists; with a null list
                // the old caption stays.
                if(viewModel.ContactRevealList!=null)
                {
                    // Builds the caption as "(", count, a space, the localized label, ")"; with 12
                    // contacts the text is "(12 " plus the label plus ")".
                    StringBuilder sb = new StringBuilder();
                    string contactCount = viewModel.ContactRevealList.Count().ToString();
                    sb.Append("(");
                    sb.Append(contactCount);
                    sb.Append(" ");
                    sb.Append(LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_12"));
                    sb.Append(")");
                    viewModel.CountContactInfo = sb.ToString();
                }
            }
        }

        /// <summary>
        /// CheckBox被加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBox = sender as CheckBox;
        }

        /// <summary>
        /// CheckBox点击选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            ContactViewModel viewModel = this.DataContext as ContactViewModel;
            // Does nothing when there is no view model or the list is null or empty.
            if (viewModel != null && viewModel.ContactRevealList != null && viewModel.ContactRevealList.Count > 0)
            {
                // Only an explicit true checks every item; false and the indeterminate null both
                // take the else branch and clear every item.
                if ((sender as CheckBox).IsChecked == true)
                {
                    for (int i = 0; i < viewModel.ContactRevealList.Count; i++)
                    {
                        viewModel.ContactRevealList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int i = 0; i < viewModel.ContactRevealList.Count; i++)
                    {
                        viewModel.ContactRevealList[i].IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// CheckBox 的选择全部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            ContactViewModel viewModel = this.DataContext as ContactViewModel;
            if (viewModel != null && viewModel.ContactRevealList != null && viewModel.ContactRevealList.Count > 0)
            {
                // Recounts the checked items after an item's check box changes, so the select-all
                // box shows all, none or some.
                int total = viewModel.ContactRevealList.Count();
                var list = viewModel.ContactRevealList.Where(d =>
                {
                    return d.IsChecked == true;
                });
                // For example, with 5 contacts: 5 checked gives true, 0 gives false, and 3 gives
                // null, the indeterminate state.
                if (list.Count() == total)
                {
                    _checkBox.IsChecked = true;
                }
                else if (list.Count() == 0)
                {
                    _checkBox.IsChecked = false;
                }
                else
                {
                    _checkBox.IsChecked = null;
                }

            }
        }

        /// <summary>
        /// 开始刷新动画
        /// </summary>
        public void StartRenderTransform()
        {
            // The storyboard is built once and reused on each restart; StopRenderTransform nulls
            // it, so the next start builds a fresh one.
            if (null == rotateStoryboard)
            {
                rotateStoryboard = new Storyboard();
                // One run turns the image from 0 to 360 degrees in one second.
                DoubleAnimation rotateAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(rotateAnimation, LoadingImge);
                // The path needs LoadingImge's RenderTransform to be a transform that has an Angle
                // property.
                Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));
                rotateStoryboard.Children.Add(rotateAnimation);
                rotateStoryboard.Completed += rotateStoryboard_Completed;
                // With Stop the angle drops back to its base value after each run, so every
                // restart begins again from 0.
                rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }

            // The last argument makes the storyboard controllable, which Remove in
            // StopRenderTransform needs; SnapshotAndReplace replaces any run still active on the
            // property.
            LoadingImge.BeginStoryboard(rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            // Restarting from Completed gives a continuous spin made of back-to-back one-second
            // runs.
            if (isTransform)
            {
                StartRenderTransform();
            }

        }

        /// <summary>
        /// 停止刷新动画
        /// </summary>
        public void StopRenderTransform()
        {
            // The flag is cleared first, so a Completed event that is still pending cannot start
            // the spin again.
            isTransform = false;
            if (null != rotateStoryboard)
            {
                // Removing the storyboard from the image stops it and drops its effect on the
                // angle; unsubscribing stops further restarts through this instance.
                rotateStoryboard.Remove(LoadingImge);
                rotateStoryboard.Completed -= rotateStoryboard_Completed;
                rotateStoryboard = new Storyboard();
                rotateStoryboard = null;
            }
            // Hidden keeps the image's layout space, unlike Collapsed.
            LoadingImge.Visibility = System.Windows.Visibility.Hidden;
            GC.Collect();
        }

        private void contacsH_Loaded(object sender, RoutedEventArgs e)
        {
            // Stored so the language-update handler can set the contacts header text.
            txtContact = sender as TextBlock;
        }

        private void previewH_Loaded(object sender, RoutedEventArgs e)
        {
            // Stored so the language-update handler can set the preview header text.
            txtPreview = sender as TextBlock;
        }
    }
}
