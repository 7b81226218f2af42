/*
 * Code-behind for the clean-result panel: it registers itself with MainWindowManager on load,
 * floats two web browser overlays over layout placeholders, and then animates the back button's
 * width from 0 to 90. DrawWebBrowser is the entry point. While the overlays are not loaded, it
 * hops through a short-lived thread back onto the dispatcher to build them; afterwards it only
 * shows or hides them. Each show path starts a one-shot DispatcherTimer whose tick runs the slide
 * animation. Two text links open a resource page and a contact mail link.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using PhoneCleanUI.Controls.WebBrowseControl;
using ToolsHelper.RegisterInfo;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// CleanResultView.xaml 的交互逻辑
    /// </summary>
    public partial class CleanResultView : System.Windows.Controls.UserControl
    {
        #region 声明变量

        /// <summary>
        /// The slide storyboard last started on BtnBack; storyboard_Completed reads it to decide
        /// whether to force the final width.
        /// </summary>
        Storyboard storyboard;

        WebBrowser wb;

        /// <summary>
        /// Overlay hosting the browser placed over likeBrowsers; it is created once in ShowBrowser
        /// and reused after that.
        /// </summary>
        public WebBrowserOverlay wbo;

        /// <summary>
        /// Second overlay over Fb_Panel; it is built only when the view model's IsLoadRecommend is
        /// false, and DrawWebBrowser hides it whenever that flag is true.
        /// </summary>
        public WebBrowserOverlay fbwbo;

        /// <summary>
        /// Set only when the second overlay is created. While IsLoadRecommend stays true, every
        /// DrawWebBrowser call takes the thread path again and just reshows the first overlay.
        /// </summary>
        bool isLoadBrowser;

        #endregion

        #region 构造函数
        public CleanResultView()
        {
            InitializeComponent();
        }
        #endregion

        #region 界面事件处理

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance with the MainWindowManager singleton so other code can reach
            // it, and flags the result view as the current one.
            Utilities.MainWindowManager.CreateInstence().CleanResultObj = this;
            Utilities.MainWindowManager.CreateInstence().IsCurrResult = true;
        }

        private System.Windows.Point SetLoctionXY()
        {
            // Top-left corner of likeBrowsers relative to this control; both overlays are
            // positioned from this point.
            System.Windows.Point point = likeBrowsers.TranslatePoint(new System.Windows.Point(0, 0), this);

            return point;
        }

        public void DrawWebBrowser()
        {
            try
            {
            // Nothing happens unless the DataContext is a CleanResultViewModel; any exception is
            // logged as info and swallowed.
            CleanResultViewModel CleanResultVm = this.DataContext as CleanResultViewModel;
            {
                if (CleanResultVm != null)
                {
                    if (!isLoadBrowser)
                    {
                        // The new thread only marshals ShowBrowser back onto the UI dispatcher
                        // with a blocking Invoke, so all overlay work still runs on the UI thread.
                        ParameterizedThreadStart parStart = new ParameterizedThreadStart(ShowBrowser);

                        Thread loadThread = new Thread(parStart);

                        loadThread.Start(CleanResultVm);
                    }
                    else
                    {
                        // The overlays already exist: a 0.9 s one-shot timer triggers the button
                        // slide while the overlays are reshown and repositioned.
                        DispatcherTimer dt = new DispatcherTimer();
                        dt.Tick += new EventHandler(OnTick);
                        dt.Interval = TimeSpan.FromSeconds(.9);
                        dt.Start();

                        if (CleanResultVm.IsLoadRecommend)
                        {
                            fbwbo.Hide();
                            wbo.Show();
                            wbo.OnSizeLocationChanged();
                        }
                        else
                        {
                            wbo.Show();
                            fbwbo.Show();
                            wbo.OnSizeLocationChanged();
                            fbwbo.OnSizeLocationChanged();
                        }
                    }
                }
            }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        private void ShowBrowser(object obj)
        {
            CleanResultViewModel CleanResultVm = obj as CleanResultViewModel;
            // Element access must happen on the UI thread, so the whole body runs inside Invoke on
            // the application dispatcher.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Point point = SetLoctionXY();
                double leftValue = point.X;
                double topValue = point.Y;
                // The first call builds the 500 by 40 browser and navigates to the Like_Url
                // resource with the app version filled into {0}; later calls only show and
                // reposition it.
                if (wbo == null)
                {
                    var win = Utilities.MainWindowManager.CreateInstence().MainWindowObject;
                    wbo = new WebBrowserOverlay(likeBrowsers, point.X, point.Y);
                    wb = wbo.WebBrowser;
                    wb.Width = 500;
                    wb.Height = 40;
                    SoftwareInfo softInfo = SoftwareInfo.getInstence();
                    string version = softInfo.ProgramBaseInfo.AppVersion.ToString();
                    string LikeUrl = string.Format(Utilities.LanguageResManager.GetResourceValue("Like_Url"), version);
                    wb.Navigate(new Uri(LikeUrl));
                    wbo.OnSizeLocationChanged();
                }
                else
                {
                    wbo.Show();
                    wbo.OnSizeLocationChanged();
                }


                // The second overlay is built at most once, and only when recommendations are not
                // loaded.
                if ((fbwbo == null) && (!CleanResultVm.IsLoadRecommend))
                {

                    fbwbo = new WebBrowserOverlay(Fb_Panel, leftValue, topValue);

                    var wb2 = fbwbo.WebBrowser;
                    wb2.Width = 100;
                    wb2.Height = 100;

                    wb2.Navigate(new Uri("http://www.calrivio.example/company/fb.htm"));
                    fbwbo.OnSizeLocationChanged();

                    isLoadBrowser = true;
                    if (CleanResultVm.IsLoadRecommend)
                    {
                        fbwbo.Hide();
                    }
                }

                // A 0.1 s one-shot timer starts the button slide shortly after the overlays are
                // placed.
                DispatcherTimer dt = new DispatcherTimer();
                dt.Tick += new EventHandler(OnTick);
                dt.Interval = TimeSpan.FromSeconds(.1);
                dt.Start();

                ToolsHelper.SysLog.LogMessager.WriteDebug("Load Web Browser Complete");

            }));
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Stopping the sender makes each timer fire only once, so each DrawWebBrowser or
            // ShowBrowser run leads to a single slide.
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt != null)
            {
                dt.Stop();
            }
            try
            {
                SliderAnimationButton(IsTick: true);
            }
            catch (Exception ex)
            {
               ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        public void SliderAnimationButton(bool IsTick)
        {
            // The name is registered in BtnBack's scope so the storyboard can resolve SliderButton
            // as its target. It is unregistered right after Begin, once the target has been
            // resolved.
            BtnBack.RegisterName("SliderButton", BtnBack);
            DoubleAnimation VerticalAnimation = null;
            if (IsTick == true)
            {
                // Both branches animate Width from 0 to 90; the tick path takes 0.3 s and the
                // other takes 0.9 s.
                VerticalAnimation = new DoubleAnimation(0, 90, new Duration(TimeSpan.FromSeconds(0.3)));
            }
            else
            {
                VerticalAnimation = new DoubleAnimation(0.0, 90, new Duration(TimeSpan.FromSeconds(0.9)));
            }

            Storyboard.SetTargetName(VerticalAnimation, "SliderButton");

            Storyboard.SetTargetProperty(VerticalAnimation, new PropertyPath(Button.WidthProperty));

            storyboard = new Storyboard();
            storyboard.Children.Add(VerticalAnimation);
            storyboard.Completed += new EventHandler(storyboard_Completed);
            // A controllable begin with SnapshotAndReplace: a new slide replaces a running one,
            // and storyboard_Completed can later Pause and Remove it.
            storyboard.Begin(BtnBack, HandoffBehavior.SnapshotAndReplace, true);
            BtnBack.UnregisterName("SliderButton");
        }

        private void storyboard_Completed(Object sender, EventArgs e)
        {
            if (storyboard != null) //如果当前正在执行动画
            {
                // If the width did not end at 90, the storyboard is paused and removed so it no
                // longer drives Width, then 90 is set as a local value; a fresh empty storyboard
                // keeps the field non-null.
                if (BtnBack.Width != 90)
                {
                    storyboard.Pause(BtnBack);
                    storyboard.Remove(BtnBack);
                    storyboard = new Storyboard();
                    BtnBack.Width = 90;
                }
            }

        }
        #endregion

        #region 免费获取资源事件处理
        private void TxtGetResource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An empty resource URL means no page is opened.
            string strUrl = Utilities.LanguageResManager.GetResourceValue("Resource_Url");
            if (!string.IsNullOrEmpty(strUrl))
            {
                Utilities.CommonTools.OpenWebPage(strUrl);
            }
        }

        private void txtContactUs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OpenEmailBox formats the PR_Email_Url resource with the product name and version,
            // and any failure dialog is owned by the main window.
            string strEmail = Utilities.LanguageResManager.GetResourceValue("PR_Email_Url");
            if (!string.IsNullOrEmpty(strEmail))
            {
                MainWindow winObj = Utilities.MainWindowManager.CreateInstence().MainWindowObject;
                Utilities.CommonTools.OpenEmailBox(winObj, strEmail);
            }
        }
        #endregion
    }
}
