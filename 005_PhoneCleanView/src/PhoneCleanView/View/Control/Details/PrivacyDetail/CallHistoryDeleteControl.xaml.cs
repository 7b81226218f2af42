/*
 * Shows a list of call-history contacts and, for the selected one, its call records. Loading the
 * control subscribes to the view model's language-update event, which rewrites six column-header
 * TextBlocks from resource keys. Each of those TextBlock fields is filled by its own Loaded
 * handler, so the update only works once every header has loaded. Choosing a contact in
 * callHistoryName asks the view model to load that contact's records, and any record flagged as
 * deleted is drawn in red with strikethrough. Clicking a header button toggles the list's sort on
 * CleanCallCount.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PhoneCleanView.Controls;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Privacy;

namespace PhoneCleanView.View.Control.Details.PrivacyDetail
{
    /// <summary>
    /// CallHistoryDeleteControl.xaml 的交互逻辑
    /// 已删号码记录
    /// </summary>
    public partial class CallHistoryDeleteControl
    {
        public CallHistoryDeleteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserControl_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is read with an as-cast, and a DataContext of any other type returns
            // before subscribing, so the headers then never react to language changes.
            var viewModel = DataContext as CallHistoryDeleteViewModel;
            if (viewModel == null)
            {
                return;
            }

            // 变更语言时
            viewModel.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
        }

        private void viewModel_NoticeLangUpdateEvent()
        {
            // Each header field must already be set by its Loaded handler; until that handler runs
            // the field is null and this assignment would throw.
            txtContactName.Text = LangResManager.GetResourceValue("header_id_40");

            txtCount.Text = LangResManager.GetResourceValue("header_id_4");

            txtType.Text = LangResManager.GetResourceValue("header_id_26");

            txtDate.Text = LangResManager.GetResourceValue("header_id_10");

            txtDuration.Text = LangResManager.GetResourceValue("header_id_25");

            txtNumber.Text = LangResManager.GetResourceValue("header_id_23");
        }

        /// <summary>
        /// callHistorylistView_SelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void callHistorylistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as CallHistoryDeleteViewModel;
            if (viewModel != null)
            {
                // A cleared selection, or an item of another type, yields null and is ignored, so
                // the detail area keeps showing the previous contact.
                var callHistoryContactModel = callHistoryName.SelectedItem as CallHistoryContactModel;
                if (callHistoryContactModel != null)
                {
                    viewModel.GetCallHistoryDetailMethod(callHistoryContactModel);
                }
            }
        }

        #region 日期时间显示

        /// <summary>
        /// 加载时，当数据是已删除数据时，字体为红色，显示删除线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender is cast and then dereferenced without a null check, so this handler may
            // only be attached to TextBlocks.
            var txtBlock = sender as TextBlock;
            // The row's DataContext is a CallHistoryDetailModel; rows bound to anything else keep
            // their default look.
            var viewModel = txtBlock.DataContext as CallHistoryDetailModel;
            if (viewModel != null && viewModel.IsDeletedData)
            { 
                // 设置字体为红色
                txtBlock.Foreground = new SolidColorBrush(Colors.Red);

                // 显示删除线
                txtBlock.TextDecorations = System.Windows.TextDecorations.Strikethrough;
            }
        }

        #endregion

        #region 时间

        /// <summary>
        /// private TextBlock txtDuration
        /// </summary>
        private TextBlock txtDuration;

        /// <summary>
        /// txtDuration Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDuration_Loaded(object sender, RoutedEventArgs e)
        {
            // The header TextBlock is captured from the Loaded sender, and
            // viewModel_NoticeLangUpdateEvent writes to this field.
            txtDuration = sender as TextBlock;
        }
        #endregion

        #region 日期

        /// <summary>
        /// private TextBlock txtDate
        /// </summary>
        private TextBlock txtDate;

        /// <summary>
        /// txtDate_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDate_Loaded(object sender, RoutedEventArgs e)
        {
            txtDate = sender as TextBlock;
        }

        #endregion

        #region 号码

        /// <summary>
        /// private TextBlock txtNumber
        /// </summary>
        private TextBlock txtNumber;

        /// <summary>
        /// txtNumber_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNumber_Loaded(object sender, RoutedEventArgs e)
        {
            txtNumber = sender as TextBlock;
        }
        #endregion

        #region 类型
        /// <summary>
        /// private TextBlock txtType
        /// </summary>
        private TextBlock txtType;

        /// <summary>
        /// txtType_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtType_Loaded(object sender, RoutedEventArgs e)
        {
            txtType = sender as TextBlock;
        }
        #endregion

        #region 接听次数
        /// <summary>
        /// private TextBlock txtCount
        /// </summary>
        private TextBlock txtCount;

        /// <summary>
        /// txtCount_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCount_Loaded(object sender, RoutedEventArgs e)
        {
            txtCount = sender as TextBlock;
        }
        #endregion

        #region 名称
        /// <summary>
        /// private TextBlock txtContactName
        /// </summary>
        private TextBlock txtContactName;

        /// <summary>
        /// txtContactName_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtContactName_Loaded(object sender, RoutedEventArgs e)
        {
            txtContactName = sender as TextBlock;
        }
        #endregion

        #region 升序 降序

        /// <summary>
        /// 表头点击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            // 升降序
            if (callHistoryName.Items == null || callHistoryName.Items.Count <= 0)
            {
                // With an empty list there is nothing to sort, and the header button's direction
                // is left as it was.
                return;
            }

            if (callHistoryName.Items.SortDescriptions != null)
            {
                // Clearing first leaves exactly one sort description, so each click replaces the
                // sort instead of adding a secondary key.
                callHistoryName.Items.SortDescriptions.Clear();
            }

            // The sender is used without a null check, so only ListHeaderButton instances may
            // raise this handler.
            var gridViewColumnHeader = sender as ListHeaderButton;
            // The direction is stored as a string and toggled: "Ascending" becomes Descending, and
            // any other value, including null, becomes Ascending.
            if (gridViewColumnHeader.SortDirectionVal == SortDirection.Ascending.ToString())
            {
                gridViewColumnHeader.SortDirectionVal = SortDirection.Descending.ToString();

                // The sort key is fixed to CleanCallCount, so every header wired to this handler
                // sorts by that same property.
                callHistoryName.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CleanCallCount", System.ComponentModel.ListSortDirection.Descending));
            }
            else
            {
                gridViewColumnHeader.SortDirectionVal = SortDirection.Ascending.ToString();

                callHistoryName.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CleanCallCount", System.ComponentModel.ListSortDirection.Ascending));
            }
        }
        #endregion
    }
}
