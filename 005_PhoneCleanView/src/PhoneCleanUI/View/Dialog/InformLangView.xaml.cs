using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// Notice shown after switching to a language whose texts are not complete; ckbTips asks not to
    /// show it again.
    /// </summary>
    public partial class InformLangView : System.Windows.Window
    {
        public InformLangView()
        {
            InitializeComponent();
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

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
