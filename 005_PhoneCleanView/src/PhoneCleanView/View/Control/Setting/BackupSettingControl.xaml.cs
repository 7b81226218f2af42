/*
 * Code-behind for the backup settings panel. A combo box change flags the view model's IsChange,
 * and on load the control subscribes to the view model's language notice so it can reload its
 * label and button texts from LangResManager.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Setting;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.View.Control.Setting
{
    /// <summary>
    /// BackupSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class BackupSettingControl : UserControl
    {
        public BackupSettingControl()
        {
            InitializeComponent();

        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            
           
            // The flag is only set when the DataContext is a BackUpSettingViewModel; with any
            // other DataContext the change is ignored.
            BackUpSettingViewModel vm= this.DataContext as BackUpSettingViewModel;
            if (vm != null)
            {
                vm.IsChange = true;
            }            
         
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BackUpSettingViewModel vm = this.DataContext as BackUpSettingViewModel;
            if (vm != null)
            {
                // The language handler is attached on each Loaded event where the DataContext is a
                // BackUpSettingViewModel.
                vm.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;               
            }
        }

        void viewModel_NoticeLangUpdateEvent()
        {
            // Every caption is fetched again by resource key, so the panel's text follows the
            // current language.
            saveTo.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_1");
            itunesFolder.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_2");
            customFolder.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_3");
            diskFree.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_5");
            chooseBackupCount.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_6");
            note.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_7");
            browse.Content = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_4");
        }
    }
}
