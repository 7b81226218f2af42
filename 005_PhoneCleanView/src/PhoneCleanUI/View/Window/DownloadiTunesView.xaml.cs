/*
 * Shows a window with a localized message picked by a DowniTunesType value and a button that opens
 * a download link. The constructor stores the value and sets the localized title. On load, the
 * value's name picks which message template is formatted with the product name from the
 * SoftwareInfo instance. The same name later picks which URL resource the button opens. Focus
 * changes swap the panel's shadow, and each resize of the message text recomputes the window
 * height and centers it vertically.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.Utilities;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ToolsHelper.RegisterInfo;
using System.Diagnostics;
using System.Windows.Threading;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// DownloadiTunesView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadiTunesView : System.Windows.Window
    {
        /// <summary>
        /// Read only through its ToString name, so the enum member names must match the case
        /// strings below; the parameterless constructor leaves it at the enum's default value.
        /// </summary>
        private DowniTunesType ResourceKey;
        public DownloadiTunesView()
        {
            InitializeComponent();
            string title = LanguageResManager.GetResourceValue("Window_Title");
            lblTitle.Content = title;
            this.Title = title;
        }

        public DownloadiTunesView(DowniTunesType KeyName )
        {
            // Stored before the XAML loads, so Window_Loaded and the click handler can read it.
            this.ResourceKey = KeyName;
            InitializeComponent();
            string title = LanguageResManager.GetResourceValue("Window_Title");
            lblTitle.Content = title;
            this.Title = title;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ToolsHelper.RegisterInfo.SoftwareInfo softwareInfo = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            string productName = softwareInfo.ProductName;
            btnDownLoad.Content = LanguageResManager.GetResourceValue("DownloadiTunesView_Button_DownloadiTunes");
           // A name with no matching case leaves txtTips as defined in XAML and keeps the download
           // caption set above.
           switch (ResourceKey.ToString())
            {
                case "NeedUpdate":
                    string contentitunesneedupdate = LanguageResManager.GetResourceValue("MSG_DowniTunes_NeedUpdate");
                    txtTips.Text = string.Format(contentitunesneedupdate, productName);
                    break;
                case "UpgradeSoftWare":
                    string content = LanguageResManager.GetResourceValue("MSG_DowniTunes_UpgradeSoftWare");
                    // The product name is passed as both format arguments, so this template may
                    // use {0} and {1}.
                    txtTips.Text = string.Format(content, productName, productName);
                    // Only this variant replaces the caption set before the switch.
                    btnDownLoad.Content = "Ok";
                break;
                case "NoInstall":
                    string content1 = LanguageResManager.GetResourceValue("MSG_DowniTunes_NoInstall");
                    txtTips.Text = string.Format(content1, productName );
                    break;
                case "Phishing":
                    string content3 = LanguageResManager.GetResourceValue("MSG_DowniTunes_Phishing");
                    txtTips.Text = string.Format(content3, productName );
                    break;
            }
        }

        private void DownloadiTunes_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from reading the resource or launching the link is swallowed, so the
            // window stays open with no message.
            try
            {
                string downloadUrl = "";
                // This variant opens the product's own download resource; every other value opens
                // the other URL resource.
                if (ResourceKey.ToString() == "UpgradeSoftWare")
                {
                    downloadUrl = LanguageResManager.GetResourceValue("Download_Url");
                }
                else
                {
                    downloadUrl = LanguageResManager.GetResourceValue("DownLoadiTunes_Url");
                }
                // An empty or missing URL resource skips the launch.
                if (!string.IsNullOrEmpty(downloadUrl))
                {
                    Process.Start(downloadUrl);
                }
            }
            catch (Exception)
            {
                
            }
         
        }

     

        private void Window_Deactivated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect effect = new System.Windows.Media.Effects.DropShadowEffect();
            effect.Color = System.Windows.Media.Colors.Black;
            // A 5-pixel blur when inactive versus 8 in Window_Activated makes the focused window's
            // shadow stronger; zero depth spreads it evenly on all sides.
            effect.BlurRadius = 5;
            effect.ShadowDepth = 0.00;
            MainPanel.Effect = effect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect shadow = new System.Windows.Media.Effects.DropShadowEffect();
            shadow.Color = System.Windows.Media.Colors.Black;
            shadow.BlurRadius = 8.0;
            shadow.ShadowDepth = 0.00;
            MainPanel.Effect = shadow;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which holds inside this handler.
            this.DragMove();
        }

        private void txtTips_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sums the text's new height and every fixed part. Example: text 60, margins 10+10,
            // button 30+10, header 40, bottom border 2, panel margins 8+8, plus 8 gives 186.
            this.Height = (e.NewSize.Height + this.txtTips.Margin.Top + this.txtTips.Margin.Bottom) +
                          (this.btnDownLoad.ActualHeight + this.btnDownLoad.Margin.Bottom) +
                          (this.HeadPanel.ActualHeight) +
                          (this.BottomBorder.ActualHeight) +
                          (this.MainPanel.Margin.Top + this.MainPanel.Margin.Bottom) + 8;

            Double h = System.Windows.Forms.SystemInformation.WorkingArea.Height;
            // Centers vertically in the working area reported by SystemInformation, leaving Left
            // unchanged: with a 1040-high area and height 186, Top = 520 - 93 = 427.
            this.Top = h / 2.0 - this.Height / 2.0;
        }
    }
}
