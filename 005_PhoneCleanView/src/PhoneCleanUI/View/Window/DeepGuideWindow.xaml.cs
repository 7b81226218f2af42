/*
 * Guide window shown before deep cleaning. On construction it takes its caption from a shared
 * helper, and on load it registers itself with its DeepGuideViewModel. It strengthens its drop
 * shadow while active and handles its own dragging, closing and minimizing. It also opens an
 * upgrade link built from affiliate or language resources. IsStartDeep holds the outcome, and the
 * close button sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Controls;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// DeepGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeepGuideWindow : System.Windows.Window
    {
        //是否开始深度清理
        private bool _isStartDeep = false;
        public bool IsStartDeep
        {
            get { return _isStartDeep; }
            set { _isStartDeep = value; }
        }

        public DeepGuideWindow()
        {
            InitializeComponent();
            SetWindowTitle();
        }

        public void SetWindowTitle()
        {
            // The same string goes to the OS window title and to the custom title label, so the
            // two always match.
            String captionStr = Utilities.ToolsHelpeView.GetWindowTitle();
            this.Title = captionStr;
            lblTitle.Content = captionStr;
        }

        #region 深度清理引导窗口颜色变化
        /// <summary>
        /// 失去焦点阴影颜色
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // The shadow uses blur 5 while inactive and 8 while active, and depth 0 keeps it
            // centred around the panel. Each event builds a new effect instead of editing the
            // current one.
            DropShadowEffect dropShadowEffect = new DropShadowEffect();
            dropShadowEffect.Color = Colors.Black;
            dropShadowEffect.BlurRadius = 5;
            dropShadowEffect.ShadowDepth = 0;
            this.MainPanel.Effect = dropShadowEffect;

        }

        /// <summary>
        /// 获取焦点阴影颜色
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            DropShadowEffect dropShadowEffect = new DropShadowEffect();
            dropShadowEffect.Color = Colors.Black;
            dropShadowEffect.BlurRadius = 8;
            dropShadowEffect.ShadowDepth = 0;
            this.MainPanel.Effect = dropShadowEffect;

        }
        #endregion

        /// <summary>
        /// 关闭引导窗口
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaving through this button always records that deep cleaning was not started.
            IsStartDeep = false;
            this.Close();
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // This minimizes the owner window, not this one, so Owner must be set before the
            // button is used.
            this.Owner.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 移动窗口
        /// </summary>
        private void HeadStackPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be down, which this MouseLeftButtonDown
            // handler guarantees.
            this.DragMove();
        }

        /// <summary>
        /// 加载
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeepGuideViewModel deepGuideVM = this.DataContext as DeepGuideViewModel;
            if (deepGuideVM != null)
            {
                // Gives the view model a reference to this window. This happens only if
                // DataContext is already a DeepGuideViewModel when the window loads.
                deepGuideVM.DeepGuideWindowObject = this;
            }
        }

        /// <summary>
        /// Builds and opens the upgrade URL. When AffiliateManage.IsAffiliate is true and its
        /// replacement URL is non-empty, that URL is used; otherwise the url_upgrade language
        /// resource is used. A {0} placeholder is filled with the PhoneClean_Version resource, so a
        /// template ending "?ver={0}" with version "2.0" becomes "?ver=2.0". An empty result opens
        /// nothing.
        /// </summary>
        private void SpliceImageButton_Click(object sender, RoutedEventArgs e)
        {
            Utilities.ConfigDataManage.CreateInstence();

            string tempVersion = Utilities.LanguageResManager.GetResourceValue("PhoneClean_Version");
            string tempURL = "";
            string strAffiliateURL = "";

            if (Utilities.AffiliateManage.IsAffiliate)
            {
                strAffiliateURL = Utilities.AffiliateManage.GetAffiliateReplaceURL(Utilities.ReplaceEnum.Upgrade);
                if (string.IsNullOrEmpty(strAffiliateURL))
                {
                    strAffiliateURL = Utilities.LanguageResManager.GetResourceValue("url_upgrade");
                }
            }
            else
            {
                strAffiliateURL = Utilities.LanguageResManager.GetResourceValue("url_upgrade");
            }

            tempURL = strAffiliateURL;

            if (!string.IsNullOrEmpty(tempURL))
            {
                // Formatting runs only on templates containing {0}, so a URL without a placeholder
                // is opened unchanged.
                if (tempURL.Contains("{0}"))
                {
                    tempURL = string.Format(tempURL, tempVersion);
                }

                Utilities.ToolsHelpeView.OpenURL_shellMethod(tempURL);
            }
        }
    }
}
