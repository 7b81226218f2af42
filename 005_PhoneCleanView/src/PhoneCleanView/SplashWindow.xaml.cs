/*
 * Shows an animated splash screen while the main window and its view model are built and device
 * monitoring starts, then fades out and hands over to the main window. Window_Loaded starts a
 * background settings download, builds MainWindowViewModel and MainWindow, starts the ring
 * animation and a three-second timer. Each animation starts the next from its Completed handler:
 * the rings fill, the background circle scales up, the device and text images fade in, and then
 * the ripple images pulse in passes until _stopRipple is set. The splash ends when a timer tick
 * finds no connection notice, or when the view model reports that connecting is complete. Both
 * paths go through StopTimer, and the fade-out completion shows the main window and closes the
 * splash.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PhoneCleanView.Utilities.RegisterTools;
using System.Windows.Threading;
using ToolsHelper.RegisterInfo;
using System.Windows.Shell;


namespace PhoneCleanView
{
    /// <summary>
    /// SplashWindows.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Stays true until the view model raises a connection notice. While it is true, the first
        /// timer tick ends the splash.
        /// </summary>
        private bool isCloseTime = true;

        /// <summary>
        /// Ticks every three seconds once Window_Loaded starts it, and is stopped in
        /// CloseTimerMethod.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        private DispatcherTimer _circulartimer = new DispatcherTimer();

        /// <summary>
        /// Set only just before Close in the fade-out completion handler. Window_Closing cancels
        /// any close while it is false.
        /// </summary>
        private bool _isNormalComplete;
        
        private bool _isFadeInCompleted;
        /// <summary>
        /// Set by StopTimer and checked at the start of each ripple pass, so the ripples stop after
        /// the pass in progress.
        /// </summary>
        private bool _stopRipple;

        /// <summary>
        /// Shared by the background scale-up and by every ripple. Each ripple replaces it, and the
        /// completion handlers unsubscribe through whichever storyboard it holds at that moment.
        /// </summary>
        private Storyboard expand_circularbg_storyboard;
        private Storyboard opacity_image1_storyboard;
        private Storyboard opacity_image2_storyboard;
        private Storyboard opacity_SplashBorder_storyboard;

        /// <summary> 
        /// 窗体类开始构建
        /// </summary> 
        public SplashWindow()
        {
            // The startup path is recorded right after InitializeComponent, before the other setup
            // steps here.
            InitializeComponent();
            //记录程序启动路径
            ProgramCaches.CreateInstence().StartupPath = ToolsHelperView.GetStartupPath(); 
            SoftwareInfo.getInstence();
            this.Title = ToolsHelperView.GetWindowTitle();
            string copyrightStr = LangResManager.GetResourceValue("MainWindow_Copyright").Replace("{0}", DateTime.Now.Year.ToString());
            this.copyright.Text = copyrightStr;
        }

        /// <summary>
        /// A background thread posts 51 percentage updates (0 to 50) to both rings about 6 ms
        /// apart, roughly 300 ms in all, and then starts the background circle scale-up.
        /// </summary>
        private void CircularAnimation()
        {
            new Thread(delegate()
            {
                for (var i = 0; i <= 50; i++)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        this.upCircular.Percentage = i;
                        this.downCircular.Percentage = i;
                    }),null);

                    Thread.Sleep(6);
                }

                ExpandCircularBgImageAnimation();
            })
            { Name = "circularThread" }.Start();
        }

        /// <summary>
        /// Returns early if the application is already gone. Otherwise circleImg's RenderTransform
        /// is scaled to 1 on X and Y over 800 ms with a circle ease-out, so circleImg's
        /// RenderTransform must expose ScaleX and ScaleY.
        /// </summary>
        public void ExpandCircularBgImageAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }
            //BeginInvoke To UI Thread Modify UI
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                expand_circularbg_storyboard = new Storyboard();

                DoubleAnimationUsingKeyFrames xDoubleKey = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame xEaseKeyFrame = new EasingDoubleKeyFrame();
                xEaseKeyFrame.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 800));
                xEaseKeyFrame.Value = 1;
                xEaseKeyFrame.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
                xDoubleKey.KeyFrames.Add(xEaseKeyFrame);
                Storyboard.SetTarget(xDoubleKey, this.circleImg);
                Storyboard.SetTargetProperty(xDoubleKey, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard.Children.Add(xDoubleKey);

                DoubleAnimationUsingKeyFrames yDoubleKey = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame yEaseKeyFrame = new EasingDoubleKeyFrame();
                yEaseKeyFrame.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 800));
                yEaseKeyFrame.Value = 1;
                yEaseKeyFrame.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
                yDoubleKey.KeyFrames.Add(yEaseKeyFrame);
                Storyboard.SetTarget(yDoubleKey, this.circleImg);
                Storyboard.SetTargetProperty(yDoubleKey, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard.Children.Add(yDoubleKey);
                
                expand_circularbg_storyboard.Completed += new EventHandler(expand_circularbg_storyboard_Completed);
                circleImg.BeginStoryboard(expand_circularbg_storyboard, HandoffBehavior.SnapshotAndReplace);
            }), null);
        }

        /// <summary>
        /// The handler detaches itself before starting the fade-in, so the chain moves forward only
        /// once.
        /// </summary>
        void expand_circularbg_storyboard_Completed(object sender, EventArgs e)
        {
            if (expand_circularbg_storyboard != null)
            {
                expand_circularbg_storyboard.Completed -= expand_circularbg_storyboard_Completed;
            }
             //Fade In Animation
            OpacityImageAnimation();
        }

        /// <summary>
        /// Both images fade from 0 to 1 and slide to their target margins over the same 0.6 s. Only
        /// the text image's completion continues the chain.
        /// </summary>
        private void OpacityImageAnimation()
        {
            //Device Image Fade In
            opacity_image1_storyboard = new Storyboard();
            DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.6)));
            Storyboard.SetTarget(opacityAnimation, this.deviceImg);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
            opacity_image1_storyboard.Children.Add(opacityAnimation);

            ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0, 46, 22, 0), new Duration(TimeSpan.FromSeconds(0.6)));
            Storyboard.SetTarget(thicknessAnimation, this.deviceImg);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));
            opacity_image1_storyboard.Children.Add(thicknessAnimation);

            deviceImg.BeginStoryboard(opacity_image1_storyboard, HandoffBehavior.SnapshotAndReplace);

            opacity_image2_storyboard = new Storyboard();
            DoubleAnimation lineAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.6)));
            Storyboard.SetTarget(lineAnimation, this.textImg);
            Storyboard.SetTargetProperty(lineAnimation, new PropertyPath(UIElement.OpacityProperty));
            opacity_image2_storyboard.Children.Add(lineAnimation);

            ThicknessAnimation thick2Animation = new ThicknessAnimation(new Thickness(0, 0, 0, 64), new Duration(TimeSpan.FromSeconds(0.6)));
            Storyboard.SetTarget(thick2Animation, this.textImg);
            Storyboard.SetTargetProperty(thick2Animation, new PropertyPath(FrameworkElement.MarginProperty));
            opacity_image2_storyboard.Children.Add(thick2Animation);

            opacity_image2_storyboard.Completed += new EventHandler(opacity_image2_storyboard_Completed);

            textImg.BeginStoryboard(opacity_image2_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// The ripple loop gets its own thread because ExpandContinueBoImage sleeps between images.
        /// </summary>
        void opacity_image2_storyboard_Completed(object sender, EventArgs e)
        {
            if (opacity_image2_storyboard != null)
            {
                opacity_image2_storyboard.Completed -= opacity_image2_storyboard_Completed;
            }

            new Thread(delegate()
            {
                ExpandContinueBoImage();
            }) { Name = "boThread" }.Start();
        }

        /// <summary>
        /// 持续放大Bo
        /// </summary>
        private void ExpandContinueBoImage()
        {
            // One pass starts three ripples 800 ms and then 600 ms apart. Only the last one asks
            // for completion, and that completion schedules the next pass.
            if (!_stopRipple)
            {
                ExpandBoImageAnimation(boImg, false);
                Thread.Sleep(800);
                ExpandBoImageAnimation(bo1Img, false);
                Thread.Sleep(600);
                ExpandBoImageAnimation(bo2Img, true);
            }
        }

        /// <summary>
        /// Callers run on background threads, so all work is posted to the dispatcher. The image is
        /// made visible, then scaled from 1 to 1.4 while fading from 1 to 0 over one second.
        /// </summary>
        public void ExpandBoImageAnimation(Image image,bool iswait)
        {
            if (Application.Current == null)
            {
                return;
            }
            //BeginInvoke To UI Thread Modify UI
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                image.Opacity = 1;

                expand_circularbg_storyboard = new Storyboard();

                DoubleAnimation ease1KeyFrame = new DoubleAnimation(1, 1.4, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(ease1KeyFrame, image);
                Storyboard.SetTargetProperty(ease1KeyFrame, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard.Children.Add(ease1KeyFrame);

                DoubleAnimation ease2KeyFrame = new DoubleAnimation(1, 1.4, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(ease2KeyFrame, image);
                Storyboard.SetTargetProperty(ease2KeyFrame, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard.Children.Add(ease2KeyFrame);

                DoubleAnimation ease3KeyFrame = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(ease3KeyFrame, image);
                Storyboard.SetTargetProperty(ease3KeyFrame, new PropertyPath(UIElement.OpacityProperty));

                expand_circularbg_storyboard.Children.Add(ease3KeyFrame);

                if (iswait)
                {
                    expand_circularbg_storyboard.Completed += new EventHandler(expand_bo_storyboard_Completed);
                }
                image.BeginStoryboard(expand_circularbg_storyboard, HandoffBehavior.SnapshotAndReplace);

            }), null);
        }

        /// <summary>
        /// After the last ripple of a pass finishes, a new thread waits 300 ms and runs the next
        /// pass. Passes continue until _stopRipple is true.
        /// </summary>
        void expand_bo_storyboard_Completed(object sender, EventArgs e)
        {
            if (expand_circularbg_storyboard != null)
            {
                expand_circularbg_storyboard.Completed -= expand_circularbg_storyboard_Completed;
                new Thread(delegate()
                {
                    Thread.Sleep(300);
                    ExpandContinueBoImage();
                }) { Name = "boContinueThread" }.Start();
            }
        }

        /// <summary>
        /// Fade Out Splash Border
        /// </summary>
        private void FadeOutSplashBorder()
        {
            // Returns early if the application is already gone, since the fade-out is posted to
            // its dispatcher.
            if (Application.Current == null)
            {
                return;
            }
            //BeginInvoke To UI Thread Modify UI
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                opacity_SplashBorder_storyboard = new Storyboard();
                // The fade starts only while the border is fully opaque. A second call during the
                // 0.8 s fade sees the animated opacity below 1 and does nothing.
                if (splashBorder.Opacity == 1)
                {
                    DoubleAnimation opacity_SplashBorder_animation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.8)));
                    Storyboard.SetTarget(opacity_SplashBorder_animation, this.splashBorder);
                    Storyboard.SetTargetProperty(opacity_SplashBorder_animation, new PropertyPath(UIElement.OpacityProperty));
                    opacity_SplashBorder_storyboard.Children.Add(opacity_SplashBorder_animation);
                    opacity_SplashBorder_storyboard.Completed += new EventHandler(opacity_SplashBorder_storyboard_Completed);

                    splashBorder.BeginStoryboard(opacity_SplashBorder_storyboard, HandoffBehavior.SnapshotAndReplace);
                }
            }), null);
        }

        void opacity_SplashBorder_storyboard_Completed(object sender, EventArgs e)
        {
            // The handler detaches itself and drops the storyboard references before the main
            // window takes over.
            opacity_SplashBorder_storyboard.Completed -= new EventHandler(opacity_SplashBorder_storyboard_Completed);
            this.ReleaseAnimation();
            MainWindowViewModel windowVM = ProgramCaches.CreateInstence().MainWindowVM;
            if (windowVM != null)
            {
                windowVM.ConnectNoticeEvent -= windowVM_DeviceConnectionEvent;
                windowVM.ConnectCompleteEvent -= windowVM_ConnectCompleteEvent;
                // On an IsDeAffiliate build the first-run flag is cleared and saved here, and the
                // web page opens once.
                if (LangResManager.GetBoolResourceValue("IsDeAffiliate"))
                {
                    if (Properties.Settings.Default.IsFirstRun)
                    {
                        Properties.Settings.Default.IsFirstRun = false;
                        Properties.Settings.Default.Save();
                        ToolsHelperView.OpenWebPage("https://www.vendor.example/phoneclean/index.htm?partner");
                    }
                }
                windowVM.MainWindowInstence.Show();
            }
            // This must be set before Close, or Window_Closing would cancel the close.
            _isNormalComplete = true;
            this.Close();
            GC.Collect();
        }

        /// <summary>
        /// Only clears the four storyboard fields; no animation is stopped here.
        /// </summary>
        private void ReleaseAnimation()
        {
            if (expand_circularbg_storyboard != null)
            {
                expand_circularbg_storyboard = null;
            }
            if (opacity_image1_storyboard != null)
            {
                opacity_image1_storyboard = null;
            }
            if (opacity_image2_storyboard != null)
            {
                opacity_image2_storyboard = null;
            }
            if (opacity_SplashBorder_storyboard != null)
            {
                opacity_SplashBorder_storyboard = null;
            }
        }

        //该方法只有内容加载完毕后才会触发
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The settings load starts on its own thread, and the view model and main window are
            // built before the animation and timer start.
            LoadPhoneCleanPro();
            InitSoftwareData();            
            CircularAnimation();
            RegisterManager registerManage = RegisterManager.CreateInstence();
            _timer.Tick += OnTick;
            _timer.Interval = TimeSpan.FromSeconds(3);
            _timer.Start();
        }

        public void LoadPhoneCleanPro()
        {
            new Thread(delegate()
            {
                CleanPROConfig.CreateInstence().GetWebPhoneCleanPROSettings();
            }) { Name = "LoadProThread" }.Start(); 
        }

        private void InitSoftwareData()
        {
            MainWindowViewModel windowVM = new MainWindowViewModel();
            // Handlers are hooked before MonitorDeviceConnect runs, so events raised during
            // monitoring are not missed.
            windowVM.ConnectNoticeEvent += windowVM_DeviceConnectionEvent;
            windowVM.ConnectCompleteEvent += windowVM_ConnectCompleteEvent;
            ProgramCaches.CreateInstence().MainWindowVM = windowVM;
            MainWindow mainWindow = new MainWindow();
            windowVM.MainWindowInstence = mainWindow;
            windowVM.MonitorDeviceConnect();
            mainWindow.DataContext = windowVM;
            // The main window keeps a reference to this splash window.
            mainWindow.SplashWinInstence = this;
        }

        private void windowVM_DeviceConnectionEvent(string tipMessage)
        {
            // Any connection notice turns off the timer-based close, so the splash then waits for
            // ConnectCompleteEvent.
            isCloseTime = false;
        }

        /// <summary>
        /// While the fade-in flag is false, this blocks the raising thread for 500 ms before ending
        /// the splash.
        /// </summary>
        private void windowVM_ConnectCompleteEvent()
        {
            if (!_isFadeInCompleted)
            {
                Thread.Sleep(500);
            }
            StopTimer();
        }

        /// <summary>
        /// Ends the splash: stops the ripple loop and the timer, then starts the border fade whose
        /// completion shows the main window.
        /// </summary>
        private void StopTimer()
        {
            _stopRipple = true;
            CloseTimerMethod();
            FadeOutSplashBorder();
        }

        private void OnTick(object sender, EventArgs e)
        {
            // The timer keeps ticking after a connection notice until the connect-complete path
            // stops it.
            if (isCloseTime)
            {
                StopTimer();
            }
        }

        private void CloseTimerMethod()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_isNormalComplete)
            {
                e.Cancel = true;
            }
        }

        private bool AltDown = false;

        /// <summary>
        /// Pressing Alt sets AltDown, and F4 while AltDown is set is marked handled, so Alt+F4 does
        /// not reach the window. Releasing Alt clears the flag in Window_PreviewKeyUp.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == System.Windows.Input.Key.F4 && AltDown)
                e.Handled = true;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
                AltDown = false;
        }

    }
}
