using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Dialog;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// The message dialog of MessageViewModel: its buttons close this window through the view
    /// model.
    /// </summary>
    public partial class MessageView : System.Windows.Window
    {
        public MessageView()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs when the DataContext is set. OpenMessageWindow sets it before ShowDialog, so
            // the view model holds the window before any button can be pressed.
            MessageViewModel messageVM = e.NewValue as MessageViewModel;
            if (messageVM != null)
            {
                messageVM.MessageViewObject = this;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = title;
            this.Title = title;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing leaves the modal dialog open, and its owner stays disabled until it
            // closes.
            this.WindowState = WindowState.Minimized;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
