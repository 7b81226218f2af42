using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// The notes tool.
    /// </summary>
    public partial class NotesWindow : System.Windows.Window
    {
        public NotesWindow()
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

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimising keeps the notes open; closing ends the tool.
            this.WindowState = WindowState.Minimized;
        }
    }
}
