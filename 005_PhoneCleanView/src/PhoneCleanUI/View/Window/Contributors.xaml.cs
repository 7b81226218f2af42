using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// The translators of the language files.
    /// </summary>
    public partial class Contributors : System.Windows.Window
    {
        public Contributors()
        {
            InitializeComponent();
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
            // Created only on load, so any DataContext set before showing is replaced.
            this.DataContext = new ContributorsViewModel(this);
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
