using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// What the edition does not include, with buying and registering.
    /// </summary>
    public partial class LimitWindow : System.Windows.Window
    {
        public LimitWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The same text goes to the drawn title label and to Window.Title, so the header and the
        /// taskbar entry always agree.
        /// </summary>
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
            // The window draws its own header. DragMove needs the left button down, which this
            // handler guarantees.
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
