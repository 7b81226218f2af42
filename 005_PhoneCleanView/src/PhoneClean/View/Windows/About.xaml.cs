/*
 * Shows the About dialog: on load it fills the version and release-date text from the SoftwareInfo
 * instance, it lets the user drag the window, opens the home page or the email helper on clicks,
 * and on closing hands focus back to an owning MainWindow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RegisterInfo = ToolsHelper.RegisterInfo;
using PhoneClean.Model;
using PhoneClean.Utilities;

namespace PhoneClean.View.Windows
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, so the exception is
                // swallowed and a quick click does not crash the dialog.
                DragMove();
            }
            catch (Exception)
            {

            }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Values are read once per load; the text blocks are not refreshed afterwards.
            RegisterInfo.SoftwareInfo softwareInfo = RegisterInfo.SoftwareInfo.getInstence();
            txtVersion.Text = softwareInfo.ProgramBaseInfo.AppVersion;
            txtReleaseDate.Text = softwareInfo.ReleaseTime;
        }

        private void txtHome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UrlEntity urlEntity = new UrlEntity();
                // The browser starts only for a non-empty HomePage, and any failure to launch it
                // is ignored.
                if (!string.IsNullOrEmpty(urlEntity.HomePage))
                {
                    System.Diagnostics.Process.Start(urlEntity.HomePage);
                }
            }
            catch (Exception)
            {

            }
        }

        private void txtEmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CommonTool.OpenEmailBox();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Only a MainWindow owner is reactivated; other owners are left alone.
                if (Owner != null && Owner is MainWindow)
                {
                    CommonTool.ActivateMainWindow(Owner);
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
