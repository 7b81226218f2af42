/*
 * Shows the startup splash, sets up the main window, and then opens the next windows in order. On
 * load it registers itself with WindowObjectManage, sets the device log path, fades in a shade
 * border and starts a spinning image that restarts each time it ends. When the fade-in ends it
 * builds the main window and its view model and starts device listening on a background thread.
 * When something calls CloseSplashAnimation, both elements fade out. When the border's fade-out
 * clock stops, the splash closes and the code opens the language window on first start, checks
 * registration for the Pro level and shows the main window modally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PhoneCleanUI.Utilities;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.IO;
using PhoneCleanUI.ViewModel;
using System.Threading;
using ToolsHelper.RegisterInfo;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.Window;
using TOOL = ToolsHelper.Tool;
using SYSLOG = ToolsHelper.SysLog;
using ToolsHelper;

namespace PhoneCleanUI
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Kept as fields because HideAnimation_Completed stops and clears them after the fade-out.
        /// </summary>
        private Storyboard _hideStoryboard;
        private Storyboard _revolveStoryboard;
        private Storyboard _hideRevolveStoryboard;
        private MainWindow mainwindow;
        WindowObjectManage windowObject;
        /// <summary>
        /// False until the first spin pass completes; after that the spin restarts without the
        /// fade-in.
        /// </summary>
        private bool _isLoadUI = false;

        public SplashWindow()
        {
            
            InitializeComponent();

            // This MainWindow is replaced by the one built in ShowAnimation_Completed, which is
            // the one stored on WindowObjectManage.
            mainwindow = new MainWindow();
            windowObject = WindowObjectManage.CreateInstence();
           
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SYSLOG.LogMessager.WriteInfo("Splash Window Loaded.");

            WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
            windowObject.SplashWindow = this;
            // Runs before the animations start, so the log path is set before device listening
            // begins.
            SetCalrivioLogPath();

            ShowSplashAnimation();
        }

        /// <summary>
        /// Sets CalrivioDevicePath to &lt;app data&gt;\ErrorLog\imobiledevice.log. The old value
        /// stays when the app data path is empty or when any exception is thrown.
        /// </summary>
        private void SetCalrivioLogPath()
        {
            SoftwareInfo software = SoftwareInfo.getInstence();
            // The instance is only null-checked; the path goes on the static
            // SoftwareInfo.CalrivioDevicePath.
            if (software != null)
            {
                try
                {
                    string calrivioPath = TOOL.CommonTools.GetAPPDATAPath();
                    if (!string.IsNullOrEmpty(calrivioPath))
                    {
                        string libPath = Path.Combine(calrivioPath, "ErrorLog");
                        SoftwareInfo.CalrivioDevicePath = Path.Combine(libPath, "imobiledevice.log");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void ShowSplashAnimation()
        {
            SYSLOG.LogMessager.WriteInfo("Splash Animation Start");
            StartRevolveAnmitaion();

            // The name is registered only around Begin; the opacity animation has no target name,
            // so it acts on ShadeBorder, the containing object.
            this.ShadeBorder.RegisterName("Splash", this.ShadeBorder);

            DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(2)));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(opacityAnimation);
            storyboard.Completed += new EventHandler(ShowAnimation_Completed);
            // Passing true makes the storyboard controllable, so it can later be paused, removed
            // or stopped for this element.
            storyboard.Begin(this.ShadeBorder, HandoffBehavior.SnapshotAndReplace, true);

            this.ShadeBorder.UnregisterName("Splash");
        }

        private void ShowAnimation_Completed(object sender, EventArgs e)
        {
            SYSLOG.LogMessager.WriteInfo("ShowAnimation Completed Method.");

            WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
            // Replaces the window from the constructor; the view model is set as its DataContext
            // and also stored so other code can reach both.
            mainwindow = new MainWindow();
            windowObject.MainWindowObject = mainwindow;
            MainWindowViewModel main_viewmodel = new MainWindowViewModel();
            windowObject.MainViewModelObject = main_viewmodel;
            mainwindow.DataContext = main_viewmodel;
           
            // Registering the device listener runs off the UI thread, so this handler returns at
            // once and the splash keeps animating.
            Thread thread = new Thread(new ThreadStart(() =>   //注册设备监听
                {
                    main_viewmodel.RegisterDeviceConnectionListen();
                }));
            thread.Start();
            
        }
     

        private void StartRevolveAnmitaion()
        {
            this.LoadImg.RegisterName("revolve", this.LoadImg);
            DoubleAnimation opacityAnimation = null;

            // The fade-in 0 to 1 over 1.5 s is only added on the first pass; later passes only
            // rotate.
            if (!_isLoadUI)
            {
                opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1.5)));
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));
            }

            DoubleAnimation transformAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.5)));
            // Rotates the element named imgTransform from 0 to 360 degrees in 1.5 s, looked up in
            // LoadImg's name scope.
            Storyboard.SetTargetName(transformAnimation, "imgTransform");
            Storyboard.SetTargetProperty(transformAnimation, new PropertyPath("Angle"));

            _revolveStoryboard = new Storyboard();
            if (!_isLoadUI)
            {
                _revolveStoryboard.Children.Add(opacityAnimation);
            }
            _revolveStoryboard.Children.Add(transformAnimation);
            _revolveStoryboard.Completed += new EventHandler(RevolveAnimation_Completed);
            _revolveStoryboard.Begin(this.LoadImg, HandoffBehavior.SnapshotAndReplace, true);

            this.LoadImg.UnregisterName("revolve");
        }

        /// <summary>
        /// Each completed pass starts a new one, so the spin goes on until HideAnimation_Completed
        /// stops _revolveStoryboard.
        /// </summary>
        private void RevolveAnimation_Completed(object sender, EventArgs e)
        {
            _isLoadUI = true;
            StartRevolveAnmitaion();
        }

        #region Close SplashWindow

        /// <summary>
        /// Fades ShadeBorder from 1 to 0 over 2 s and LoadImg over 1.5 s; only the border's
        /// storyboard has a Completed handler, so the 2 s fade drives what happens next.
        /// </summary>
        public void CloseSplashAnimation()
        {
            this.ShadeBorder.RegisterName("Splash", this.ShadeBorder);

            DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));

            _hideStoryboard = new Storyboard();
            _hideStoryboard.Children.Add(opacityAnimation);
            _hideStoryboard.Completed += new EventHandler(HideAnimation_Completed);
            _hideStoryboard.Begin(this.ShadeBorder, HandoffBehavior.SnapshotAndReplace, true);

            this.ShadeBorder.UnregisterName("Splash");

            HideRevolveAnmitaion();
        }

        private void HideRevolveAnmitaion()
        {
            this.LoadImg.RegisterName("hiderevolve", this.LoadImg);

            DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1.5)));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));

            _hideRevolveStoryboard = new Storyboard();
            _hideRevolveStoryboard.Children.Add(opacityAnimation);
            _hideRevolveStoryboard.Begin(this.LoadImg, HandoffBehavior.SnapshotAndReplace, true);

            this.LoadImg.UnregisterName("hiderevolve");
        }

        /// <summary>
        /// 开场动画结束后，入口函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideAnimation_Completed(object sender, EventArgs e)
        {
            // The sender is the clock of the storyboard that completed; the steps after this only
            // run when that clock reports Stopped.
            if (_hideStoryboard != null)
            {
                _hideStoryboard.Pause(this.ShadeBorder);
                _hideStoryboard.Remove(this.ShadeBorder);
                _hideStoryboard = new Storyboard();

                ClockGroup clockAnimation = sender as ClockGroup;
                if (clockAnimation.CurrentState == ClockState.Stopped)
                {
                    SYSLOG.LogMessager.WriteInfo("Splash Window Animation End.");
                    // Removing the storyboard drops the animated value, so the base opacity is set
                    // to 0 to keep the border hidden.
                    this.ShadeBorder.Opacity = 0;
                    try
                    {
                        // The window is closed only when both storyboards and LoadImg exist;
                        // otherwise the splash stays open while the flow below goes on.
                        if (_revolveStoryboard != null && _hideRevolveStoryboard != null && LoadImg != null)
                        {
                            _revolveStoryboard.Stop();
                            _hideStoryboard.Pause(this.LoadImg);
                            _hideStoryboard.Remove(this.LoadImg);

                            _hideRevolveStoryboard.Stop();
                            _hideStoryboard.Pause(this.LoadImg);
                            _hideStoryboard.Remove(this.LoadImg);

                            _revolveStoryboard = null;
                            _hideRevolveStoryboard = null;

                            //清理动画资源
                            ShadeBorder.Background = null;
                            LoadImg.Source = null;

                            this.Close();
                        }
                        
                        // Set to null whether or not the cleanup block ran, so a repeat of this
                        // handler skips all of it.
                        _hideStoryboard = null;
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the language, register and main window steps
                        // below still run.
                        SYSLOG.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), SYSLOG.LogMessager.LogMessageType.Error);
                    }

                    WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
                    SoftwareInfo software = SoftwareInfo.getInstence();

                    /**第一次启动时需要打开语言选择**/
                    if (software.IsInitPhoneClean && windowObj.IsSelLang)
                    {
                        OpenLangWindow();
                    }

                    //启动主窗口
                    ConfigDataManage config = ConfigDataManage.CreateInstence();
                    // Pro level needs a valid registration: VerifySoftwareRegister runs first and
                    // sets IsActivate. Any other level shows the main window directly.
                    if (config.UseLevel == UseLevelType.Pro)
                    {
                        ActivateManager activateObj = ActivateManager.CreateInstence();
                        activateObj.VerifySoftwareRegister();
                        if (!activateObj.IsActivate)
                        {
                            SYSLOG.LogMessager.WriteInfo("Open Register Window");
                            RegisterWindow registerWindow = new RegisterWindow();
                            // Modal: code waits here until the register window closes, then reads
                            // IsRegister.
                            registerWindow.ShowDialog();
                            if (registerWindow.IsRegister)//正确输入注册码之后允许打开主窗口
                            {
                                WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
                                if (windowObject.MainWindowObject != null)
                                {
                                    // ShowDialog blocks until the main window closes; GC.Collect
                                    // runs only after that.
                                    windowObject.MainWindowObject.ShowDialog();
                                }
                                GC.Collect();
                            }
                            else//不关闭软件无法操作
                            {
                                // Without a successful registration, the whole application ends
                                // here.
                                Application.Current.Shutdown();
                            }
                        }
                        else
                        {
                            WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
                            if (windowObject.MainWindowObject != null)
                            {
                                windowObject.MainWindowObject.ShowDialog();
                            }
                            GC.Collect();
                        }
                    }
                    else
                    {
                        WindowObjectManage windowObject = WindowObjectManage.CreateInstence();
                        if (windowObject.MainWindowObject != null)
                        {
                            windowObject.MainWindowObject.ShowDialog();
                        }
                        GC.Collect();
                    }
                }
            }
        }
        
        private void OpenLangWindow()
        {
            // Runs the window build on the dispatcher's thread through Invoke, so the caller waits
            // until the language window closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LanguageWindow window = new LanguageWindow();
                LanguageSettingViewModel viewModel = new LanguageSettingViewModel(window);
                window.DataContext = viewModel;
                try
                {
                    // Owner is set only while the splash is active; if assigning it throws, the
                    // window is made topmost so it stays in front.
                    if (IsActive)
                    {
                        window.Owner = this;
                    }
                }
                catch (Exception)
                {
                    window.Topmost = true;
                }
                window.ShowDialog();
            }));
        }
        
        #endregion
    }
}
