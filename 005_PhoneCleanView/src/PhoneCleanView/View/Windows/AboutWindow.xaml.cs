using PhoneCleanView.Utilities;
using System;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// The About dialog of the main menu: product name, version, build date and the home page.
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Sets up the dialog's controls. The texts are filled in later, in Window_Loaded.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Text = ToolsHelperView.GetWindowTitle();
            txtVersion.Text = LangResManager.GetResourceValue("PhoneClean_Version");
            txtReleaseDate.Text = LangResManager.GetResourceValue("PhoneClean_Build");
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is already up by the time it runs. Ignoring
                // that makes a quick click on the border do nothing.
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtHome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string url = AgentsCustom.CreateInstence().GetCulturePageUrl("PhoneCleanUrl");
            // When there is no page address for the current culture, the link does nothing.
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
        }
    }
}
