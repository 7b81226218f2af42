/*
 * Shows a web page inside a bordered area whose size and link come from a LanguageMode. The
 * constructor builds the page address and sizes the border. When the control loads with a
 * non-empty address, it sets MainWindowManager's IsComputWebBrowserLocation flag. It then places a
 * WebBrowserOverlay at the border's position and navigates it to the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.Controls.WebBrowseControl;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;
using ToolsHelper.RegisterInfo;
using PhoneCleanUI.Model;
namespace PhoneCleanUI.View.Information
{
    /// <summary>
    /// WebPageControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebPageControl : UserControl
    {
        private WebBrowser wb;
        private WebBrowserOverlay wbo;
        private double _width;
        private double _heigth;
        private string _pageurl = "";

        /// <summary>
        /// This constructor leaves the page address empty, so the Loaded handler draws no browser.
        /// </summary>
        public WebPageControl()
        {
            InitializeComponent();
        }
        public WebPageControl(LanguageMode langmode)
        {
            this._width = langmode.Width;
            this._heigth = langmode.Heigth;
            if (!string.IsNullOrEmpty(langmode.LinkUrl))
            {
                string scrurl = langmode.LinkUrl;
                // A link ending in "?" gets the application version appended in brackets, so
                // "page?" becomes "page?[" + AppVersion + "]". Any other link is used unchanged.
                string urlEnd = scrurl.Substring(scrurl.Length - 1,1);
                if (urlEnd == "?")
                {
                    SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
                    string appversion = softwareInfo.ProgramBaseInfo.AppVersion;
                    scrurl = scrurl + "[" + appversion + "]";
                }
                this._pageurl = scrurl;
            }
            // InitializeComponent must run before WebPageBorder is touched, because the named
            // element does not exist until then.
            InitializeComponent();
            this.WebPageBorder.Width = _width;
            this.WebPageBorder.Height = _heigth;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this._pageurl))
            {
                MainWindowManager.CreateInstence().IsComputWebBrowserLocation = true;
                this.DrawWebBrowser();
            }
        }

        private Point SetLoctionXY()
        {
            // The border's top-left corner is given in the control's own coordinates, and the
            // overlay is placed there.
            Point location = this.WebPageBorder.TranslatePoint(new Point(0, 0), this);
            return location;
        }
        public void DrawWebBrowser()
        {
            // A malformed address or an overlay failure is caught here, so the page simply does
            // not appear.
            try
            {
                Point location = SetLoctionXY();
                double l = location.X;
                double r = location.Y;
                wbo = new WebBrowserOverlay(this.WebPageBorder, l, r);
                wb = this.wbo.WebBrowser;
                // The browser is made 100 units wider and taller than the border.
                wb.Width = _width + 100;
                wb.Height = _heigth + 100;
                wb.Navigate(new Uri(_pageurl));
                wbo.Show();
            }
            catch (Exception)
            {
            }
        }
    }
}
