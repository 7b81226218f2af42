/*
 * Code-behind for the common settings panel. When the content border loads it subscribes to the
 * view model's language notice, and if the view model has items it makes the border fully visible
 * with zero margin. Slider moves flag the view model as changed.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Setting;
using System.Windows;
using System.Windows.Controls;


namespace PhoneCleanView.View.Control.Setting
{
    /// <summary>
    /// CommonSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommonSettingControl : UserControl
    {
        public CommonSettingControl()
        {
            InitializeComponent();
        }

        private void contentBorder_Loaded(object sender, RoutedEventArgs e)
        {
            CommonSettingViewModel vm = this.DataContext as CommonSettingViewModel;
            if (vm != null)
            {
                vm.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;

                // With a null or empty item collection the border keeps its XAML opacity and
                // margin. This check also keeps the division below from dividing by zero.
                if (vm.SettingItemCollection == null || vm.SettingItemCollection.Count == 0)
                {
                    return;
                }
                else
                {
                    // Example: with 3 items, diff is 606 / 3 = 202, using integer division.
                    int diff = 606 / vm.SettingItemCollection.Count;
                    (sender as Border).Opacity = 1;
                    (sender as Border).Margin = new Thickness(0);
                }
            }
        }

        private void viewModel_NoticeLangUpdateEvent()
        {
            scanItems.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_19");
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
         {
            // Sets IsChange when the DataContext is a CommonSettingViewModel; otherwise the slider
            // change does nothing here.
            CommonSettingViewModel vm = this.DataContext as CommonSettingViewModel;
            if (vm != null)
            {
                vm.IsChange = true;
            }
        }
    }
}
