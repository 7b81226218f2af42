/*
 * Passes the clean-type list selection to the DeviceSettingViewModel in the DataContext, which
 * loads data for the chosen TypeListViewModel.
 */
namespace PhoneCleanView.View.Control {
    using PhoneCleanView.ViewModel.Control;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for DeviceSettingControl.xaml
    /// </summary>
    public partial class DeviceSettingControl : System.Windows.Controls.UserControl {

        /// <summary>
        /// Re-entry guard: a SelectionChanged raised while GetCleanTypeData is still running
        /// returns at once instead of loading again.
        /// </summary>
        private bool isExecution;
        
        public DeviceSettingControl() {
            this.isExecution = false;
            this.InitializeComponent();
        }
        private void cleanType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.isExecution)
            {
                return;
            }
            this.isExecution = true;
            if (this.cleanType.SelectedItem != null)
            {
                DeviceSettingViewModel detailControl = this.DataContext as DeviceSettingViewModel;
                TypeListViewModel viewModel = this.cleanType.SelectedItem as TypeListViewModel;
                // Nothing happens if the DataContext or the selected item is not of the expected
                // type, because the as casts yield null.
                if (detailControl != null && viewModel != null)
                {
                    detailControl.GetCleanTypeData(viewModel);
                }
            }
            this.isExecution = false;
        }
    }
}
