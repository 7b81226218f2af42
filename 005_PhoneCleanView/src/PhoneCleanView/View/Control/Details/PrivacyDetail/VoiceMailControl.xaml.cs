/*
 * Code-behind for the voicemail detail view. On load it subscribes to the view model's language
 * notice, registers itself as the view model's DetailInstance and selects the first row. A
 * select-all checkbox checks or unchecks every voicemail. It also sets the parent item's file
 * count, total size and check state. The checkbox is handed to the view model and starts in the
 * parent item's check state.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PhoneCleanView.ViewModel.Control.Details.Privacy;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.View.Control.Details.PrivacyDetail
{
    public partial class VoiceMailControl : System.Windows.Controls.UserControl
    {
        public VoiceMailControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            VoiceMailDetailViewModel detailViewModel = this.DataContext as VoiceMailDetailViewModel;
            if (detailViewModel == null)
                return;

            // The handler is added only when DataContext is a VoiceMailDetailViewModel, because
            // the early return skips every step below.
            detailViewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);
            detailViewModel.DetailInstance = this;
            listview.SelectedIndex = 0;
        }

        /// <summary>
        /// Each of the four column headers gets its text from LangResManager through its own
        /// resource key.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            // 栏头转换语言
            this.vName.TextContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue("header_id_40");
            this.vDate.TextContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue("header_id_10");
            this.vDuration.TextContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue("header_id_25");
            this.vState.TextContent = PhoneCleanView.Utilities.LangResManager.GetResourceValue("header_id_44");

        }

        /// <summary>
        /// A missing or empty voicemail list leaves every item and the parent untouched.
        /// </summary>
        private void CallDetailCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var detailViewModel = this.DataContext as VoiceMailDetailViewModel;
            if (detailViewModel != null && detailViewModel.VoiceMailDataList != null && detailViewModel.VoiceMailDataList.Count > 0)
            {
                var senderCheckbBox = sender as CheckBox;
                bool isCheck = senderCheckbBox.IsChecked.Value;
                foreach (VoiceMailData voiceMail in detailViewModel.VoiceMailDataList)
                {
                    voiceMail.IsCheck = isCheck;
                }
                detailViewModel.ParentItemVM.CleanFileCount = isCheck ? detailViewModel.VoiceMailDataList.Count : 0;
                // The size is the sum of FileSize over all entries. For example, three voicemails
                // of 100, 250 and 50 give 400, with a count of 3; unchecking sets both to 0.
                detailViewModel.ParentItemVM.CleanFileSize = isCheck ? detailViewModel.VoiceMailDataList.Sum(voiceMail => voiceMail.FileSize) : 0;

                // The nullable IsChecked is passed to the parent as is.
                detailViewModel.ParentItemVM.IsCheck = senderCheckbBox.IsChecked;
            }
        }

        /// <summary>
        /// Lets the view model reach the select-all checkbox through _allCheckBox and initializes
        /// it from the parent item's IsCheck.
        /// </summary>
        private void CallDetailCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var detailViewModel = this.DataContext as VoiceMailDetailViewModel;
            if (detailViewModel != null)
            {
                CheckBox senderCheckBox = sender as CheckBox;
                detailViewModel._allCheckBox = senderCheckBox;

                detailViewModel._allCheckBox.IsChecked = detailViewModel.ParentItemVM.IsCheck;
            }

        }
    }
}
