/*
 * Shows SMS data: a grouped, sorted list of contacts and, for the selected contact, a message list
 * filled by the view model. On load the control subscribes to language updates, hands the view
 * model a reference to itself, binds the contacts and sets up sorting and grouping, then selects
 * the first contact, which loads that contact's messages. The header TextBlocks for name and date
 * are captured by their own Loaded handlers and relabelled when the language changes. The header
 * checkbox sets the selection state of every contact and chat, and scrolling either list to its
 * bottom asks the view model for more rows.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PhoneCleanView.View.Control.Details
{
    /// <summary>
    /// SMSControl.xaml 的交互逻辑
    /// </summary>
    public partial class SMSControl : UserControl
    {
        /// <summary>
        /// Set by txtName_Loaded and txtDate_Loaded, and used only by the language handler.
        /// </summary>
        private TextBlock txtName;
        private TextBlock txtDate;
        public SMSControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SMSViewModel smsVM = this.DataContext as SMSViewModel;
            if (smsVM == null)
                return;
            smsVM.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(smsVM_NoticeLangUpdateEvent);

            smsVM.DetailInstance = this;

            // Rows use alternating styles only when there are 17 or more contacts. For example, 16
            // contacts give AlternationCount 0 and 17 give 2.
            if (smsVM.SmsDataList.Count < 17)
            {
                listview.AlternationCount = 0;
            }
            else
            {
                listview.AlternationCount = 2;
            }
            listview.ItemsSource = smsVM.SmsDataList;
            //分类分组   
            ICollectionView groupView = CollectionViewSource.GetDefaultView(listview.ItemsSource);
            // Clears any earlier sort and group descriptions on the shared default view, so a
            // second Loaded does not add them twice.
            groupView.SortDescriptions.Clear();
            groupView.GroupDescriptions.Clear();
            // Contacts are sorted by CategoryVal and then grouped by SortCategory; the groups
            // appear in the order their first item is met in the sorted view.
            groupView.SortDescriptions.Add(new SortDescription("CategoryVal", ListSortDirection.Ascending));
            groupView.GroupDescriptions.Add(new PropertyGroupDescription("SortCategory"));

            // Selecting the first contact raises listview_SelectionChanged, which loads that
            // contact's messages.
            listview.SelectedIndex = 0;
        }

        void smsVM_NoticeLangUpdateEvent()
        {
            // Uses the TextBlocks stored by the two Loaded handlers, so both headers must have
            // loaded before this event is raised.
            txtName.Text = LangResManager.GetResourceValue("header_id_40");
            txtDate.Text = LangResManager.GetResourceValue("header_id_10");
        }

        /// <summary>
        /// A contact flagged as deleted is drawn in red with a strikethrough when its row TextBlock
        /// loads.
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textblock = sender as TextBlock;
            SMSContactModel smsModel = textblock.DataContext as SMSContactModel;
            if (smsModel != null)
            {
                if (smsModel.IsDeleteData)
                {
                    textblock.Foreground = new SolidColorBrush(Colors.Red);
                    textblock.TextDecorations = TextDecorations.Strikethrough;
                }
            }
        }

        /// <summary>
        /// listview的选择方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection or a non-contact item, the message list is left as it is.
            if (listview.SelectedItem != null)
            {
                SMSViewModel smsVM = this.DataContext as SMSViewModel;
                SMSContactModel selectedData = listview.SelectedItem as SMSContactModel;
                if (smsVM != null && selectedData != null)
                {
                    smsVM.GetContactMessages(selectedData);
                }
            }
        }

        /// <summary>
        /// 单个选择的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Handles the header checkbox: every chat entry and every contact takes the box's
            // state, and the parent item's count becomes the total number of messages or 0. For
            // example, chats with 3, 5 and 2 messages give a CleanFileCount of 10 when checked.
            SMSViewModel viewModel = this.DataContext as SMSViewModel;
            if (viewModel != null)
            {
                if (viewModel.SmsDataList != null && viewModel.SmsDataList.Count > 0)
                {
                    CheckBox checkbox = sender as System.Windows.Controls.CheckBox;
                    bool flag = checkbox.IsChecked.Value;
                    foreach (var item in viewModel._smsChatList)
                    {
                        item.IsChecked = flag;
                    }
                    foreach (var item in viewModel.SmsDataList)
                    {
                        item.IsCheck = flag;
                    }

                    viewModel.ParentItemVM.CleanFileCount = flag ? viewModel._smsChatList.Sum(p => p.TotalMsgCount) : 0;
                    viewModel.ParentItemVM.IsCheck = flag;
                }
            }
        }

        /// <summary>
        /// 全选的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores the header checkbox in the view model and starts it in the parent item's
            // checked state.
            SMSViewModel viewModel = this.DataContext as SMSViewModel;
            viewModel._allCheckBox = sender as System.Windows.Controls.CheckBox;
            viewModel._allCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
        }

        /// <summary>
        /// listview滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Calls ChangeChatListData when the contact list reaches its bottom. An offset of 0 is
            // skipped, so a short list that never scrolls does not trigger it. For example, an
            // offset of 300, a viewport of 500 and an extent of 800 meet the test.
            if (listview.Items.Count == 0)
                return;
            double verticalOffset = e.VerticalOffset;
            double viewportHeight = e.ViewportHeight;
            double extentHeight = e.ExtentHeight;

            if (verticalOffset != 0)
            {
                if (verticalOffset + viewportHeight >= extentHeight)
                {
                    SMSViewModel viewModel = this.DataContext as SMSViewModel;
                    viewModel.ChangeChatListData();
                }
            }
        }

        /// <summary>
        /// 将滚动条的位置设置为初始值
        /// </summary>
        public void ResetVerticalOffset()
        {
            // Returns the contact list to its top; if the template's ScrollViewer is not built
            // yet, nothing happens.
            var verticalOffset = UITools.FindVisualChild<ScrollViewer>(listview);
            if (verticalOffset != null)
            {
                verticalOffset.ScrollToTop();
            }
        }

        /// <summary>
        /// 聊天listview滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void messageList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Follows the same bottom test as the contact list, but asks for more messages through
            // ChangeMessageListData.
            if (messageList.Items.Count == 0)
                return;
            double verticalOffset = e.VerticalOffset;
            double viewportHeight = e.ViewportHeight;
            double extentHeight = e.ExtentHeight;

            if (verticalOffset != 0)
            {
                if (verticalOffset + viewportHeight >= extentHeight)
                {
                    SMSViewModel viewModel = this.DataContext as SMSViewModel;
                    viewModel.ChangeMessageListData();
                }
            }
        }

        /// <summary>
        /// 将滚动条的位置设置为初始值
        /// </summary>
        public void ResetMessageVerticalOffset()
        {
            // Returns the message list to its top; does nothing if its ScrollViewer is not found.
            var verticalOffset = UITools.FindVisualChild<ScrollViewer>(messageList);
            if (verticalOffset != null)
            {
                verticalOffset.ScrollToTop();
            }
        }
        /// <summary>
        /// 名称TextBlock加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the name header TextBlock for smsVM_NoticeLangUpdateEvent.
            txtName = sender as TextBlock;
        }

        /// <summary>
        /// 时间TextBlock加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDate_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the date header TextBlock for smsVM_NoticeLangUpdateEvent.
            txtDate = sender as TextBlock;
        }
    }
}
