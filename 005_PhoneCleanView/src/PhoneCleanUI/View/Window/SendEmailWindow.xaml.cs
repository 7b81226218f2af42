using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// Feedback by e-mail: the facts and logs to send with it.
    /// </summary>
    public partial class SendEmailWindow : System.Windows.Window
    {
        public SendEmailWindow()
        {
            InitializeComponent();
        }

        public void SetWindowTitle()
        {
            // Header label and Window.Title share one text, so both always agree.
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
            // The window draws its own header; dragging it moves the window.
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
