using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// The media clean tool.
    /// </summary>
    public partial class MediaCleanWindow : System.Windows.Window
    {
        public MediaCleanWindow()
        {
            InitializeComponent();
        }

        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Without a MediaCleanViewModel as DataContext, these handlers do nothing.
            MediaCleanViewModel viewModel = DataContext as MediaCleanViewModel;
            if (viewModel != null)
            {
                // The sender must be a CheckBox. An indeterminate header counts as unchecked, so
                // clicking it clears every row.
                viewModel.BaseCheckedMethod(((System.Windows.Controls.CheckBox)sender).IsChecked == true);
            }
        }

        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            MediaCleanViewModel viewModel = DataContext as MediaCleanViewModel;
            if (viewModel != null)
            {
                // After one row changes, the header is recomputed to all, none or some.
                viewModel.UpdateBaseCheckbox();
            }
        }

        private void CleanBtn_Click(object sender, RoutedEventArgs e)
        {
            MediaCleanViewModel viewModel = DataContext as MediaCleanViewModel;
            if (viewModel != null)
            {
                // Only the checked media are acted on; the view model decides what that is.
                viewModel.DeleteCheckedMedia();
            }
        }

        public void SetWindowTitle()
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = title;
            this.Title = title;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetWindowTitle();
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimising keeps the tool's state; closing ends it.
            this.WindowState = WindowState.Minimized;
        }
    }
}
