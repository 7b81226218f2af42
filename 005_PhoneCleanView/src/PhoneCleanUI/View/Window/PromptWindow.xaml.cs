using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// The note shown before a restore, until the user asks not to see it again.
    /// </summary>
    public partial class PromptWindow : System.Windows.Window
    {
        public PromptWindow()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so an unset box counts as not checked.
            if (this.ckbNoMore.IsChecked == true)
            {
                // The choice is stored as NoRestorePrompt=true in ConfigReg.ini under the roaming
                // folder. The close button stores nothing.
                string configPath = System.IO.Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
                RestoreTools.RecordRunningResult(configPath, "NoRestorePrompt", "true");
            }
            // OK closes the window whether or not the box was ticked.
            this.Close();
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
    }
}
