using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// Product name, version and release date, with the link to the home page.
    /// </summary>
    public partial class AboutWindow : System.Windows.Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The same title goes to the header label, the window caption and the product line, so
            // an unregistered edition shows the mark in all three.
            string title = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = title;
            this.Title = title;
            this.txtProduct.Text = title;
            this.txtVersion.Text = LanguageResManager.GetResourceValue("PhoneClean_Version");
            SoftwareInfo info = SoftwareInfo.getInstence();
            if (info != null)
            {
                // A missing release time shows as empty text.
                this.txtReleaseDate.Text = info.ReleaseTime ?? "";
            }
        }

        private void HomeLink_Click(object sender, RoutedEventArgs e)
        {
            CommonTools.OpenWebPage(LanguageResManager.GetResourceValue("Home_Url"));
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The header acts as the title bar. DragMove must be called while the left button is
            // down, which this handler guarantees.
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
