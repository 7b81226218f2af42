/*
 * Code-behind for the licence-expired renewal dialog. Opening it, closing it, choosing to enter a
 * licence, verifying and clicking to buy each send an analytics event through TracingUserAction.
 * It hosts a RegisterControl in a popup placed above the enter-code element and shows that
 * control's error text. It switches the control's illegal-licence check off when the window loads
 * and back on when it closes. It also opens a purchase web page chosen by culture and affiliate
 * state.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Windows;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanView.Controls;
using System.Windows.Threading;
using GoogleTracing;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// ExpireReNewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExpireReNewWindow : Window
    {
        DropShadowEffect shadowEffect;
        public ExpireReNewWindow()
        {
            InitializeComponent();

            //弹出重购窗口GA统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PopupWindow, " Ad annoy", "");
        }

        /// <summary>
        /// This undoes the false set in Window_Loaded, so the register control checks licences
        /// again once this dialog goes away.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.RegisterControl.IsCheckIllegalLicense = true;
        }


        /// <summary>
        /// Dragging works anywhere on the window while the left button is held, not only on a title
        /// area.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void topCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            //关闭弹出重购窗口GA统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PopupWindow, "Click to close ad annoy", "");
            this.Close();
        }

        #region ----------注册码管理

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //将Popup控件设置在对应窗口内
            PopupBuy.PlacementTarget = this.P_EnterCode;
            // The popup takes its position from SetCustomPopupPlacement, relative to P_EnterCode,
            // instead of a fixed placement.
            PopupBuy.CustomPopupPlacementCallback += this.SetCustomPopupPlacement;
            this.RegisterControl.EventErrorText += new Action<string>(RegistControl_EventErrorText);
            this.RegisterControl.EventClickVerfy += new Action(RegistControl_EventClickVerfy);
            this.RegisterControl.IsCheckIllegalLicense = false;
            this.RegisterControl.StyleType = 1;

        }

        void RegistControl_EventErrorText(string obj)
        {
            // Dispatcher.Invoke puts the text on the UI thread, whatever thread the register
            // control raises the event from.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorTipTB.Text = obj;
            });
        }

        void RegistControl_EventClickVerfy()
        {
            //注册码GA统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PopupWindow, "Click to register", "");
        }

        void ExpireReNewWindow_UpdateRegisterEvent()
        {
            this.Close();
        }
        /// <summary>
        /// 弹出层的样式布局
        /// </summary>
        /// <param name="popupSize"></param>
        /// <param name="targetSize"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private CustomPopupPlacement[] SetCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[1];
            // Contains matches any culture string that includes these two letters, not only an
            // exact code.
            if (LangResManager.Culture.Contains("ar"))
            {
                ttplaces[0] = new CustomPopupPlacement(new Point(-(popupSize.Width + targetSize.Width) / 2 - 10, -popupSize.Height - 25), PopupPrimaryAxis.None);
            }
            else
            {
                ttplaces[0] = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width) / 2 - 10, -popupSize.Height - 25), PopupPrimaryAxis.None);
            }
            return ttplaces;
        }


        /// <summary>
        /// open registControl的popup窗口，点击输入注册码按钮
        /// </summary>
        private void OpenRegistControl_Click(object sender, RoutedEventArgs e)
        {
            //注册码GA统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PopupWindow, "Enter New License", "");
            PopupBuy.IsOpen = true;
        }

        #endregion

        #region ----------点击 "购买" 按钮
        private void RenewNow_Click(object sender, RoutedEventArgs e)
        {
            //点击购买GA统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PopupWindow, "Click to buy PhoneClean", "");

            string culture = LangResManager.GetCultureDomainName();
            // The domain name "com" is folded into "en", so it picks the English renewal link
            // below.
            if (culture == "com")
            {
                culture = "en";
            }

            AgentsCustom agent = AgentsCustom.CreateInstence();
            string strProductBuy = agent.GetProductAssignUrl("BuyUrl");

            // Non-affiliate builds replace the agent's BuyUrl with a per-language renewal URL from
            // resources. The substring checks run in the order en, jp, de, es, ar, fr, so the
            // first match wins; a culture matching none of them keeps BuyUrl.
            if (!agent.IsAffiliate)
            {
                if (culture.Contains("en"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_en");
                }
                else if (culture.Contains("jp"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_jp");
                }
                else if (culture.Contains("de"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_de");
                }
                else if (culture.Contains("es"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_es");
                }
                else if (culture.Contains("ar"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_ar");
                }
                else if (culture.Contains("fr"))
                {
                    strProductBuy = LangResManager.GetResourceValue("url_buy_expired_fr");
                }

                string version = LangResManager.GetResourceValue("Product_Version_GA");
                if (string.IsNullOrEmpty(version))
                    version = "4.0.0";

                agent.GetCultureDomain(); //刷新网址版本的versionCode

                // The chosen URL is used as a format string, with the version as argument 0 and
                // GoogleSubmitManager.urlArgument as argument 1; an empty URL opens nothing.
                if (!String.IsNullOrEmpty(strProductBuy))
                {
                    string urlArgument = Utilities.GoogleSubmite.GoogleSubmitManager.urlArgument;
                    ToolsHelperView.OpenWebPage(string.Format(strProductBuy, version, urlArgument));
                }
            }
            else//联盟打开的购买链接与正常购买链接不一致
            {
                // Affiliate URLs open exactly as the agent returns them, with no version or
                // tracking arguments added.
                ToolsHelperView.OpenWebPage(strProductBuy);
            }
        }
        #endregion

        #region----------窗口弹出滤镜特效---------------
        /// <summary>
        /// The inactive shadow is tighter (blur 8) and a bit darker (opacity 0.4) than the active
        /// one (blur 13, opacity 0.3).
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 8;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            this.MainPanel.Effect = shadowEffect;
        }


        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 13;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.3;
            this.MainPanel.Effect = shadowEffect;
        }
        #endregion
    }
}
