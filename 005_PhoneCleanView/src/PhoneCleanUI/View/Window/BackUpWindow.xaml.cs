using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// The backup of the device taken before a clean.
    /// </summary>
    public partial class BackUpWindow : System.Windows.Window
    {
        public BackUpWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stop until the backup reports another result.
        /// </summary>
        public BackupResultType BackupResult { get; set; } = BackupResultType.Stop;
        /// <summary>
        /// Set when the backup ended; until then the window stays open.
        /// </summary>
        public bool IsMustClose { get; set; }

        /// <summary>
        /// While IsMustClose is false, closing depends on the view model. The window stays open
        /// when no BackUpViewModel is set or WindowClosingMethod returns false.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BackUpViewModel backupVM = DataContext as BackUpViewModel;
            if (!IsMustClose)
            {
                e.Cancel = backupVM == null || !backupVM.WindowClosingMethod();
            }
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Gives the view model this window, so it can set BackupResult and IsMustClose on it.
            BackUpViewModel backupVM = e.NewValue as BackUpViewModel;
            if (backupVM != null)
            {
                backupVM.BackupRestore = this;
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
            BackUpViewModel backupVM = DataContext as BackUpViewModel;
            if (backupVM != null)
            {
                // The backup starts when the window loads, so DataContext must be set before the
                // window is shown.
                backupVM.BackupMain();
            }
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // This goes through Window_Closing, so the view model can refuse the close.
            this.Close();
        }
    }
}
