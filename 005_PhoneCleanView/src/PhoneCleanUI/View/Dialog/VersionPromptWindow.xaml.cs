/*
 * Shows a modal-style notice that either the installed iTunes is too old or a connected device's
 * iOS version is beyond what the software supports, and reports back through IsDisconnect whether
 * the device should be dropped. The constructor picks the mode, the Loaded handler builds the
 * message from the localized resources and SoftwareInfo limits, and the button handlers set
 * IsDisconnect before closing. The size handler keeps the window fitted to its text and centred
 * vertically. The upgrade button opens a versioned web page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// VersionPromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VersionPromptWindow : System.Windows.Window
    {
        private bool _isiTunesPrompt = false;//验证iTunes版本
        private bool _isContinue = false;//是否还支持连接；

        //是否断开设备连接
        private bool _isDisconnect = false;

        public bool IsDisconnect
        {
            get { return _isDisconnect; }
            set { _isDisconnect = value; }
        }

        private string _deviceName = "";
        private string _deviceVersion = "";

        /// <summary>
        /// With no arguments both flags stay false, so Loaded shows the cannot-continue device text
        /// with the fallback name and version and hides the continue button.
        /// </summary>
        public VersionPromptWindow()
        {
            InitializeComponent();

            this.SetWindowTitle();
        }

        public VersionPromptWindow(string deviceName, string deviceVersion, bool isContinue)
        {
            InitializeComponent();

            this.SetWindowTitle();
            this._deviceName = deviceName;
            this._deviceVersion = deviceVersion;
            this._isiTunesPrompt = false;
            this._isContinue = isContinue;
        }

        /// <summary>
        /// The iTunes mode ignores the device name and version, and the continue flag is forced
        /// true.
        /// </summary>
        public VersionPromptWindow(bool isiTunesPrompt)
        {
            InitializeComponent();

            this.SetWindowTitle();
            this._isiTunesPrompt = isiTunesPrompt;
            this._isContinue = true;
        }

        private void SetWindowTitle()
        {
            string winTitle = Utilities.ToolsHelpeView.GetWindowTitle();

            this.lblTitle.Content = winTitle;
            this.Title = winTitle;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strText = "";  //显示提示文字;
            ToolsHelper.RegisterInfo.SoftwareInfo softwareInfo = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();

            // The iTunes text takes {0} as the highest supported version and {1} as the installed
            // one.
            if (this._isiTunesPrompt)
            {
                string systemiTunesVersion = softwareInfo.SystemiTunesVersion;
                string maxVersion = softwareInfo.ITunesSupportMaxVersion;

                strText = LanguageResManager.GetResourceValue("text_id_434"); //iTunes 过低，请您升级iTunes
                strText = String.Format(strText, maxVersion, systemiTunesVersion);
            }
            else
            {
                //设备当前版本号
                //设备支持的最大版本号
                //提示继续连接  ==》 设备当前版本号，已经超出设备支持的最大版本号 ({0})，您仍然可以使用设备的功能，或断开设备后升级至iOS5.0版。
                //设备无法连接  ==》 设备当前版本号，已经超出设备支持的最大版本号 ({0})，已无法使用设备功能。请断开设备并升级至 iOS 5.0。

                string maxVersion = SoftwareInfo.IosSupportMaxVersion;

                if (this._isContinue) //可以继续连接
                {
                    strText = LanguageResManager.GetResourceValue("text_id_435");
                    this.ContinueBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    strText = LanguageResManager.GetResourceValue("text_id_437");
                    this.ContinueBtn.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Empty values are replaced with a resource text plus " Version" or " Device", so
                // the message never shows a blank slot.
                if (String.IsNullOrEmpty(this._deviceVersion))
                {
                    this._deviceVersion = LanguageResManager.GetResourceValue("text_id_17") + " Version";
                }

                if (String.IsNullOrEmpty(this._deviceName))
                {
                    this._deviceName = LanguageResManager.GetResourceValue("text_id_17") + " Device";
                }

                // The device texts take {0} as the supported maximum, {1} as the device version
                // and {2} as its name.
                strText = String.Format(strText, maxVersion, this._deviceVersion, this._deviceName);
            }

            this.msgText.Text = strText;
        }

        /// <summary>
        /// A blur radius of 5 while inactive and 8 while active gives the focused window the
        /// stronger shadow.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect dropEffect = new System.Windows.Media.Effects.DropShadowEffect();
            dropEffect.Color = System.Windows.Media.Colors.Black;
            dropEffect.BlurRadius = 5;
            dropEffect.ShadowDepth = 0;
            this.MainPanel.Effect = dropEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect dropEffect = new System.Windows.Media.Effects.DropShadowEffect();
            dropEffect.Color = System.Windows.Media.Colors.Black;
            dropEffect.BlurRadius = 8;
            dropEffect.ShadowDepth = 0;
            this.MainPanel.Effect = dropEffect;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only in device mode does closing mean disconnecting. In iTunes mode IsDisconnect
            // keeps its current value, which starts as false.
            if (!this._isiTunesPrompt) //iTunes
            {
                this.IsDisconnect = true;
            }
            this.Close();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // This minimizes the owning window, not this dialog, so Owner has to be set before the
            // dialog is shown.
            this.Owner.WindowState = WindowState.Minimized;
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Button_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;

            // A button whose MinWidth is 0 is shrunk to zero width every time its size changes.
            if (button.MinWidth == 0)
            {
                button.Width = 0;
            }
        }

        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Controls.TextBlock textBlock = sender as System.Windows.Controls.TextBlock;

            Thickness margin = textBlock.Margin;
            double top = margin.Top;
            double bottom = textBlock.Margin.Bottom;
            double dheight = e.NewSize.Height;
        }

        private void PanelContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window height is the content height plus the bottom border, the header and a
            // 10-pixel gap. For example, 120 + 50 + 30 + 10 gives 210. With a working-area height
            // of 1040, Top becomes 520 - 105 = 415. The working area comes from the primary screen
            // through Windows Forms.
            this.Height = e.NewSize.Height + BottomBorder.ActualHeight + HeadPanel.ActualHeight + 10;

            double ls_Height = System.Windows.Forms.SystemInformation.WorkingArea.Height;
            Top = (ls_Height / 2) - (this.Height / 2);
        }

        private void ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            // Continuing explicitly clears IsDisconnect, so the caller keeps the device connected.
            this.IsDisconnect = false;
            this.Close();
        }

        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            string strUrl = LanguageResManager.GetResourceValue("url_upgrade");

            if (!String.IsNullOrEmpty(strUrl))
            {
                //因为网页中用的取值的语言，和写入的时候的对应，所以用资源中的文本；
                //但是不影响逻辑，逻辑判断的时候必须使用正确的取值方式；
                string strVersion = LanguageResManager.GetResourceValue("PhoneClean_Version");
                // The URL resource is used as a format string, with the product version filled
                // into its placeholder. When the resource is null or empty, the click does
                // nothing.
                strUrl = string.Format(strUrl, strVersion);

                Utilities.ToolsHelpeView.OpenURL_shellMethod(strUrl);
            }
        }

    }
}
