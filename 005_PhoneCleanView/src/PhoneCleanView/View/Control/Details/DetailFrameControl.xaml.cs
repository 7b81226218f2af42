/*
 * Code-behind for a frame that lists cleaning categories in a ListView and shows the chosen
 * category's details through DetailControlViewModel. It also resizes the content area whenever the
 * category list's width changes.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System.Windows.Controls;
using System.Windows;

namespace PhoneCleanView.View.Control.Details
{
    public partial class DetailFrameControl : System.Windows.Controls.UserControl
    {
        public DetailFrameControl()
        {
            this.InitializeComponent();
        }

        private void cleanTypelistView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as DetailControlViewModel;
            // Selections that are not ParentItemViewModel are ignored.
            var panelVM = (sender as ListView).SelectedItem as ParentItemViewModel;
            if (viewModel != null && panelVM != null)
            {
                viewModel.ChangeItemDetailContent(panelVM);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void cleanType_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                // The content area takes the remaining width, e.g. 900 − 200 = 700; a zero width
                // before layout is skipped.
                this.ContentControl.Width = this.Width - e.NewSize.Width;
            }

        }


      
    }
}
