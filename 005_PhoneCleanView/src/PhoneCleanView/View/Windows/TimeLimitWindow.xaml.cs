/*
 * Small notice window with a link that opens a purchase page through ToolsHelperView, a close
 * button, and left-button dragging to move it.
 */
using PhoneCleanView.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// TimeLimitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TimeLimitWindow : Window
    {
        public TimeLimitWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ToolsHelperView.OpenWebPage("https://www.vendor.example/phoneclean/buy.htm");
        }

        private void CloseConfirmWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

    }
}
