using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// The restore of the device backup taken before the clean (or of a chosen backup).
    /// </summary>
    public partial class RestoreWindow : System.Windows.Window
    {
        /// <summary>
        /// Both flags are fixed at construction and handed to the view model once a DataContext
        /// arrives.
        /// </summary>
        private readonly bool _isAfterClean;
        private readonly bool _isAppointRestore;

        /// <summary>
        /// Stays Stop unless a restore step sets another result.
        /// </summary>
        public RestoreResultType RestoreResult { get; set; } = RestoreResultType.Stop;
        /// <summary>
        /// Set by the steps that end the restore; the window does not close otherwise while a
        /// restore runs.
        /// </summary>
        public bool IsMustClose { get; set; }
        public bool IsDeletePhoto { get; set; }

        public RestoreWindow()
            : this(false, false)
        {
        }

        public RestoreWindow(bool isAfterClean, bool isAppointRestore)
        {
            _isAfterClean = isAfterClean;
            _isAppointRestore = isAppointRestore;
            this.Name = WindowsNameEnum.RestoreWindow.ToString();
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every DataContext change; only a RestoreViewModel gets the back reference and
        /// the flags, and any other value is ignored.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RestoreViewModel restoreVM = e.NewValue as RestoreViewModel;
            if (restoreVM != null)
            {
                restoreVM.RestoreWindowObj = this;
                // The isAfterClean argument feeds the view model's IsAfterRestore.
                restoreVM.IsAfterRestore = _isAfterClean;
                restoreVM.IsAppointRestore = _isAppointRestore;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = title;
            this.Title = title;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            RestoreViewModel restoreVM = DataContext as RestoreViewModel;
            // Closing is refused while a restore view other than RestoreMain shows, unless
            // IsMustClose is set. Without a RestoreViewModel, closing is always allowed.
            if (!IsMustClose && restoreVM != null && restoreVM.CurrShowView != CurrShowView.RestoreMain)
            {
                e.Cancel = true;
            }
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
