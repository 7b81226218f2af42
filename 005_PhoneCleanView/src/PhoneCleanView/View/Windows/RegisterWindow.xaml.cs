/*
 * Runs the license-key activation dialog. The user types or pastes a key and presses activate,
 * which shows a spinning wait panel while activation runs on a background thread; the result is
 * passed back through the application dispatcher to show a success or failure panel. The four
 * panels regPanel, regWait, regSuccess and regFailed are switched by SetRegPanel, SetRegWaiting,
 * SetRegSuccess and SetRegFailed, and each of these leaves exactly one panel visible. On success
 * the owning main window's upgrade button is hidden and, when a device is connected, its identity
 * and registration flag are sent over the socket client. The window also manages hint text and
 * paste cleanup in the key box, dragging, focus shadows, an opening scale animation, and buy and
 * compare links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;


namespace PhoneCleanView.View.Windows
{
    public partial class RegisterWindow : Window
    {
        /// <summary>
        /// Replaced with a new effect object on every activation change rather than adjusted in
        /// place.
        /// </summary>
        DropShadowEffect shadowEffect;
        /// <summary>
        /// Owning window whose UpgradeBtn and ProImg are toggled after activation; it is checked
        /// for null before each use.
        /// </summary>
        private MainWindow _mainwindow;

        /// <summary>
        /// Spinner animation for LoadingImge. StartRenderTransform creates it on first use, and
        /// StopRenderTransform sets it back to null so the next wait builds a fresh one.
        /// </summary>
        private Storyboard rotateStoryboard;
        /// <summary>
        /// Loop flag read by rotateStoryboard_Completed: while true, each finished one-second turn
        /// starts another; StopRenderTransform clears it.
        /// </summary>
        public bool isTransform = true;

        /// <summary>
        /// Scale storyboard for MainPanel, rebuilt on every ExpandNarrowConfirmWindowsAnimation
        /// call.
        /// </summary>
        private Storyboard expand_itemDetail_storyboard;
        /// <summary>
        /// Value passed in by the caller through the constructor; -1 until then.
        /// </summary>
        private int fromView = -1;

        public RegisterWindow(MainWindow mainwindow,int fromView)
        {
            this.fromView = fromView;
            this.InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _mainwindow = mainwindow;
            // Opens on the key entry panel. The call goes through Dispatcher.Invoke, which runs at
            // once because the constructor is already on the UI thread.
            SetRegPanel();
        }

        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            // An inactive window gets a flatter, slightly darker shadow (blur 15, depth 0, opacity
            // 0.4) than an active one (blur 20, depth 0.2, opacity 0.3 in Window_Activated).
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            this.MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            this.MainPanel.Effect = shadowEffect;
        }
        private void MainPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the borderless window be moved by dragging its main panel.
            this.DragMove();
        }
        private void CloseRegisterWindow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Scaling to 1 plays the opening animation; because toValue is 1, no Completed handler
            // is attached.
            ExpandNarrowConfirmWindowsAnimation(1);
            TitleText.Text = Utilities.ToolsHelperView.GetWindowTitle();
        }
        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Register_Click(object sender, RoutedEventArgs e)
        {
            // Records the click with the analytics tracker first, then starts the
            // RegisterManager-based activation in ActiveSoftwareDate2.
            GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Registration, "Click to activate PhoneClean for Windows", "status=notactivate");
            ActiveSoftwareDate2();
        }


        /// <summary>
        /// 注册
        /// </summary>
        private void ActiveSoftwareDate()
        {
            // Activation through RegisterManage: the key is first checked locally, then the
            // Activiate value of the returned state picks online activation (0), local-only
            // activation of the upper-cased key (1), or failure (any other value).
            DllRegSvrLibrary.Model.KeyState state;
            string promptString = "";
            bool result = false;
            ToolsHelper.RegisterInfo.SoftwareInfo software = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            // The wait panel is shown before any check, so every exit path below must end in
            // SetRegSuccess or SetRegFailed to stop the spinner and replace the panel; each branch
            // does.
            SetRegWaiting();
            string inputKey = this.txtRegisterKey.Text.Trim();
            // An empty box, or one still holding the hint text placed there by the focus handlers,
            // counts as no key.
            if (!string.IsNullOrEmpty(inputKey) && !inputKey.Equals(Utilities.LangResManager.GetResourceValue("register_text_9")))
            {
                string filesPath = AppDomain.CurrentDomain.BaseDirectory;
                if (!string.IsNullOrEmpty(filesPath))
                {
                    // A state that is not Valid ends the attempt right away with a failure message
                    // and a log line.
                    state = Utilities.RegisterManage.CheckRegKey(inputKey);
                    if (!state.Valid)
                    {
                        string prompt = Utilities.LangResManager.GetResourceValue("activate_error_discorrect");
                        SetRegFailed(prompt);
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Licence Location Checking Error.");
                        return;
                    }

                    if (state.Activiate == 0)
                    {
                        //键值有效，但是未激活
                        if (Utilities.RegisterManage.VerifyInternetConnected())
                        {
                            //网络可用，进行联网激活
                            new Thread(new ThreadStart(() =>
                            {
                                // Runs on the worker thread, so the method has already returned
                                // and the wait panel stays up until SetRegSuccess or SetRegFailed
                                // marshals the outcome back to the UI thread.
                                result = Utilities.RegisterManage.WebRegisterProduct(state, inputKey);
                                software.IsRegister = result;
                                promptString = Utilities.RegisterManage.ResultMessage;
                                if (result)
                                {
                                    GoogleTracing.CommonInfo.GetInstance().IsRegister = true;
                                    ToolsHelper.SysLog.LogMessager.WriteInfo("Register software success, from registerWindows!");
                                    SetRegSuccess();
                                }
                                else
                                {
                                    SetRegFailed(promptString);
                                }
                            }
                            ))
                            { Name = "WebRegisterThread" }.Start();
                        }
                        else
                        {
                            //网络异常，请连接Internet后重试			
                            promptString = Utilities.LangResManager.GetResourceValue("activate_error_disinternet");
                            SetRegFailed(promptString);

                        }
                    }
                    else if (state.Activiate == 1)
                    {
                        //整型的，只本地校验
                        inputKey = inputKey.ToUpper();
                        // Local check only, run synchronously on the UI thread, with the key
                        // upper-cased just before.
                        result = Utilities.RegisterManage.LocalRegisterProduct(state, inputKey);
                        software.IsRegister = result;
                        promptString = result ? Utilities.LangResManager.GetResourceValue("activate_success") : Utilities.LangResManager.GetResourceValue("Register_failed_id");
                        if (result)
                        {
                            SetRegSuccess();
                        }
                        else
                        {
                            SetRegFailed(promptString);
                        }
                    }
                    else
                    {
                        //注册失败
                        SetRegFailed(Utilities.LangResManager.GetResourceValue("Register_failed_id"));
                    }
                }
                else
                {
                    //注册失败
                    SetRegFailed(Utilities.LangResManager.GetResourceValue("Register_failed_id"));
                }
            }
            else
            {
                //注册失败
                SetRegFailed(Utilities.LangResManager.GetResourceValue("Register_failed_id"));
            }
        }

        private void ActiveSoftwareDate2()
        {
            // Activation through RegisterManager: empty or hint-text keys fail at once; otherwise
            // Activate runs on a named worker thread and its ResultMessage becomes the failure
            // text.
            PhoneCleanView.Utilities.RegisterTools.RegisterManager manager;
            string promptString = "";
            bool result = false;
            ToolsHelper.RegisterInfo.SoftwareInfo software = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();

            SetRegWaiting();
            string inputKey = this.txtRegisterKey.Text.Trim();
            if (!string.IsNullOrEmpty(inputKey) && !inputKey.Equals(Utilities.LangResManager.GetResourceValue("register_text_9")))
            {
                string filesPath = AppDomain.CurrentDomain.BaseDirectory;
                if (!string.IsNullOrEmpty(filesPath))
                {
                    // Created on the UI thread and captured by the worker lambda together with
                    // inputKey and software.
                    manager = Utilities.RegisterTools.RegisterManager.CreateInstence();
                    promptString = "";
                    new Thread(new ThreadStart(() =>
                    {
                        // Activate can block, which is why this runs off the UI thread; its result
                        // also sets the shared SoftwareInfo.IsRegister flag.
                        result = manager.Activate(inputKey);
                        software.IsRegister = result;
                        promptString = manager.ResultMessage;
                        if (result)
                        {
                            GoogleTracing.CommonInfo.GetInstance().IsRegister = true;
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Register software success, from registerWindows!");
                            SetRegSuccess();
                        }
                        else
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("try old Register");
                            // On failure, the key is also tried through the RegisterManage web
                            // registration if it passes CheckRegKey. That outcome does not change
                            // what is shown: the failure panel follows either way.
                            DllRegSvrLibrary.Model.KeyState state = Utilities.RegisterManage.CheckRegKey(inputKey);
                            if (state.Valid)
                            {
                                Utilities.RegisterManage.WebRegisterProduct(state, inputKey);
                            }
                            else
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo("KeyState Valid Failed");
                            }

                            // When the manager gives no message, the generic failure text is used
                            // so the failure panel is never blank.
                            if (string.IsNullOrEmpty(promptString))
                            {
                                promptString = Utilities.LangResManager.GetResourceValue("Register_failed_id");
                            }

                            
                            SetRegFailed(promptString);
                        }
                    }
                    ))
                    { Name = "WebRegisterThread" }.Start();
                }
                else
                {
                    // Reached only when the base directory path is empty; this fails synchronously
                    // without starting a thread.
                    SetRegFailed(Utilities.LangResManager.GetResourceValue("Register_failed_id"));
                }
            }
            else
            {
                SetRegFailed(Utilities.LangResManager.GetResourceValue("Register_failed_id"));
            }
        }

        /// <summary>
        /// Returns true only when both named libraries exist in the application base directory and
        /// CommonTools.GetNameOfSigner reports the given signer name for each; if either file is
        /// missing, the result is false.
        /// </summary>
        private static bool CheckSelfDll()
        {
            string iTunesMobileDevicePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "iTunesMobileDevice.dll");
            string airTrafficHostPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AirTrafficHost.dll");
            bool result = false;
            if (File.Exists(iTunesMobileDevicePath) && File.Exists(airTrafficHostPath))
            {
                result = ToolsHelper.Tool.CommonTools.GetNameOfSigner(iTunesMobileDevicePath, "calriVio Inc.") && ToolsHelper.Tool.CommonTools.GetNameOfSigner(airTrafficHostPath, "calriVio Inc.");
            }

            return result;
        }

        /// <summary>
        /// the windows of Registered that closed
        /// </summary>
        private void RegisterCompleteSendMsg()
        {
            // Acts only when SoftwareInfo reports registered and the current device has a
            // non-empty identity. If the active control view model is a SilentCleanViewModel, it
            // switches to the silent view for that device, then sends identity, a dash and the
            // flag with code 4 (for example "ABC" becomes "ABC-True", since bool.ToString gives
            // "True"). Any exception is logged and swallowed.
            try
            {
                ToolsHelper.RegisterInfo.SoftwareInfo software = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
                if (software.IsRegister)
                {
                    Utilities.ProgramCaches caches = Utilities.ProgramCaches.CreateInstence();
                    string identity = null;
                    if (caches.MainWindowVM.MenuTabControlVM.CurrDeviceData != null)
                    {
                        identity = caches.MainWindowVM.MenuTabControlVM.CurrDeviceData.DeviceIdentity;
                    }

                    if (!string.IsNullOrEmpty(identity))
                    {
                        if (caches.MainWindowVM.ControlViewModel as ViewModel.Control.SilentCleanViewModel != null)
                        {
                            caches.MainWindowVM.ChangeToSilentView(identity);
                        }

                        DataAccess.SocketClient.SocketClientCom com = DataAccess.SocketClient.SocketClientCom.getInstence();
                        string ms = identity + "-" + software.IsRegister.ToString();
                        com.SendMessage(ms, 4);
                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("RegisterCompleteSendMsg Exception:" + ex.Message);
            }
        }

        private void tryReg_Click(object sender, RoutedEventArgs e)
        {
            // The retry button returns from the failure panel to the key entry panel.
            SetRegPanel();
        }

        private void SetRegPanel()
        {
            // Dispatcher.Invoke lets this be called from the worker thread as well as the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                regSuccess.Visibility = System.Windows.Visibility.Collapsed;
                regFailed.Visibility = System.Windows.Visibility.Collapsed;
                regPanel.Visibility = System.Windows.Visibility.Visible;
                regWait.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void SetRegSuccess()
        {
            // Application.Current can be null while the application shuts down, and then nothing
            // is updated.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
               {
                   // The window is closed first; the panel changes and RegisterCompleteSendMsg
                   // still run afterwards within the same dispatcher call.
                   this.Close();
                   if (_mainwindow != null)
                   {
                       _mainwindow.UpgradeBtn.Visibility = System.Windows.Visibility.Collapsed;
                       // Only the JP proxy version shows the pro badge image after registration.
                       if (Utilities.CustomizedVersionHelper.softwareVersion
                           == Utilities.EnumVersion.ProxyVersion_JP)
                       {
                           _mainwindow.ProImg.Visibility = Visibility.Visible;
                       }
                   }

                   StopRenderTransform();
                   regSuccess.Visibility = System.Windows.Visibility.Visible;
                   regFailed.Visibility = System.Windows.Visibility.Collapsed;
                   regPanel.Visibility = System.Windows.Visibility.Collapsed;
                   regWait.Visibility = System.Windows.Visibility.Collapsed;
                   // Hidden rather than Collapsed, so the free-use element keeps its layout space.
                   useFree.Visibility = System.Windows.Visibility.Hidden;
                   RegisterCompleteSendMsg();
               }));
            }
        }

        /// <summary>
        /// 激活失败原因
        /// </summary>
        /// <param name="registerError"></param>
        private void SetRegFailed(string registerError)
        {
            // Stops the spinner and shows registerError in the failure panel; a null or empty text
            // simply leaves the label blank.
            Application.Current.Dispatcher.Invoke(new Action(() =>
           {
               StopRenderTransform();
               regSuccess.Visibility = System.Windows.Visibility.Collapsed;
               regFailed.Visibility = System.Windows.Visibility.Visible;
               regPanel.Visibility = System.Windows.Visibility.Collapsed;
               regWait.Visibility = System.Windows.Visibility.Collapsed;
               regFailedTxt.Text = registerError;
           }));
        }

        private void SetRegWaiting()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The storyboard raises Completed only after its one-second turn, so setting the
                // flag right after starting it still takes effect before the loop checks it.
                StartRenderTransform();
                isTransform = true;
                LoadingImge.Visibility = Visibility.Visible;
                regSuccess.Visibility = System.Windows.Visibility.Collapsed;
                regFailed.Visibility = System.Windows.Visibility.Collapsed;
                regPanel.Visibility = System.Windows.Visibility.Collapsed;
                regWait.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        /// <summary>
        /// A true result hides the upgrade button and, in the JP proxy version, shows the pro
        /// image; false does the reverse.
        /// </summary>
        private void SetUpgradeBtnVisual(bool result)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_mainwindow != null)
                {
                    _mainwindow.UpgradeBtn.Visibility = result ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                    if (Utilities.CustomizedVersionHelper.softwareVersion
                        == Utilities.EnumVersion.ProxyVersion_JP)
                    {
                        _mainwindow.ProImg.Visibility = result ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }));
        }

        /// <summary>
        /// An empty box receives the hint text. Text containing "xxxx-xxxx" in any case is treated
        /// as the hint: it is cleared and the foreground turns black for real input.
        /// </summary>
        private void txtRegisterKey_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = Utilities.LangResManager.GetResourceValue("register_text_9");
            }
            else
            {
                if (textBox.Text.ToLower().Contains("xxxx-xxxx"))
                {
                    this.txtRegisterKey.Foreground = new SolidColorBrush(Colors.Black);
                    textBox.Text = "";
                }
            }
        }

        /// <summary>
        /// Leaving the box empty restores the hint text in light grey (0xcc on every channel).
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                this.txtRegisterKey.Foreground = new SolidColorBrush(Color.FromRgb(0xcc, 0xcc, 0xcc));
                textBox.Text = Utilities.LangResManager.GetResourceValue("register_text_9");
            }
        }

        /// <summary>
        /// Animates MainPanel's ScaleX and ScaleY to toValue over 0.2 s with a circular ease-out.
        /// The property paths require MainPanel.RenderTransform to be a ScaleTransform.
        /// SnapshotAndReplace starts from the current scale, so a new call interrupts a running one
        /// smoothly.
        /// </summary>
        public void ExpandNarrowConfirmWindowsAnimation(double toValue)
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                expand_itemDetail_storyboard = new Storyboard();
                var xAxisDA = new DoubleAnimationUsingKeyFrames();
                var xAxisDAFrame = new EasingDoubleKeyFrame();
                xAxisDAFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
                xAxisDAFrame.Value = toValue;
                xAxisDAFrame.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
                xAxisDA.KeyFrames.Add(xAxisDAFrame);
                Storyboard.SetTarget(xAxisDA, this.MainPanel);
                Storyboard.SetTargetProperty(xAxisDA, new PropertyPath("RenderTransform.ScaleX"));
                expand_itemDetail_storyboard.Children.Add(xAxisDA);

                var yAxisDA = new DoubleAnimationUsingKeyFrames();
                var yAxisDAFrame = new EasingDoubleKeyFrame();
                yAxisDAFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
                yAxisDAFrame.Value = toValue;
                yAxisDAFrame.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
                yAxisDA.KeyFrames.Add(yAxisDAFrame);
                Storyboard.SetTarget(xAxisDA, this.MainPanel);
                Storyboard.SetTargetProperty(yAxisDA, new PropertyPath("RenderTransform.ScaleY"));
                expand_itemDetail_storyboard.Children.Add(yAxisDA);

                // Only animations to a value other than 1 attach the Completed handler, which
                // removes itself when it runs.
                if (toValue != 1)
                {
                    expand_itemDetail_storyboard.Completed += new EventHandler(expand_itemDetail_storyboard_Completed);
                }

                this.MainPanel.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);

                // In the family edition the compare button is collapsed and the buy button loses
                // its 60-pixel left margin, which otherwise places it beside the compare button.
                if (Utilities.AgentsCustom.CreateInstence().IsFamily)
                {
                    compareBtn.Visibility = Visibility.Collapsed;
                    buyBtn.Margin = new Thickness(0);
                }
                else
                {
                    compareBtn.Visibility = Visibility.Visible;
                    buyBtn.Margin = new Thickness(60, 0, 0, 0);
                }

            }));
            
        }

        void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            // Detaching here keeps handlers from piling up on the storyboard field across repeated
            // animations.
            expand_itemDetail_storyboard.Completed -= expand_itemDetail_storyboard_Completed;
        }

        private void compareBtn_Click(object sender, RoutedEventArgs e)
        {
            // Nothing opens when the culture page lookup returns an empty URL.
            string url = Utilities.AgentsCustom.CreateInstence().GetCulturePageUrl("GOPro");
            if (!string.IsNullOrEmpty(url))
            {
                Utilities.ToolsHelperView.OpenWebPage(url);
            }
        }

        private void buyBtn_Click(object sender, RoutedEventArgs e)
        {
            // For non-affiliate builds the buy URL is chosen by the culture domain: "com" is
            // mapped to "en", then names containing "en" or "jp" pick their own resource and all
            // others pick the default. The URL is then formatted with {0} the culture domain, {1}
            // the product version (4.0.0 if the resource is empty) and {2} the submit argument.
            // Affiliate builds open the assigned BuyUrl unchanged.
            string statusUrpPh = "Software language: {0}#status={1}";
            string cultureDomainName = Utilities.LangResManager.GetCultureDomainName();
            if (cultureDomainName == "com")
            {
                cultureDomainName = "en";
            }

            string.Format(statusUrpPh, cultureDomainName, "registerwindow");
            GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Registration, "Click to buy PhoneClean for Windows", "registerwindow");
            Utilities.AgentsCustom agentsCustom = Utilities.AgentsCustom.CreateInstence();
            string url = agentsCustom.GetProductAssignUrl("BuyUrl");
            if (!agentsCustom.IsAffiliate)
            {
                if (cultureDomainName.Contains("en"))
                {
                    url = Utilities.LangResManager.GetResourceValue("url_buy_com");
                }
                else if (cultureDomainName.Contains("jp"))
                {
                    url = Utilities.LangResManager.GetResourceValue("url_buy_jp");
                }
                else
                {
                    url = Utilities.LangResManager.GetResourceValue("url_buy");
                }

                string productVersion = Utilities.LangResManager.GetResourceValue("Product_Version_GA");
                if (string.IsNullOrEmpty(productVersion))
                {
                    productVersion = "4.0.0";
                }

                string cultureDomain = agentsCustom.GetCultureDomain();
                if (!string.IsNullOrEmpty(url))
                {
                    string strUrlArgument = Utilities.GoogleSubmite.GoogleSubmitManager.urlArgument;
                    Utilities.ToolsHelperView.OpenWebPage(string.Format(url, cultureDomain, productVersion, strUrlArgument));
                }
            }
            else
            {
                Utilities.ToolsHelperView.OpenWebPage(url);
            }
        }

        /// <summary>
        /// Rotates LoadingImge's RenderTransform.Angle from 0 to 360 degrees in one second, which
        /// needs a RotateTransform on the image. FillBehavior.Stop resets the angle after each
        /// turn, and the Completed handler restarts the turn while isTransform is set.
        /// </summary>
        public void StartRenderTransform() //处理加载缓冲    
        {
            if (rotateStoryboard == null)
            {
                this.rotateStoryboard = new Storyboard();
                DoubleAnimation doubleAni = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(doubleAni, this.LoadingImge);
                Storyboard.SetTargetProperty(doubleAni, new PropertyPath("RenderTransform.Angle", new object[0]));
                this.rotateStoryboard.Children.Add(doubleAni);
                this.rotateStoryboard.Completed += new EventHandler(rotateStoryboard_Completed);
                this.rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }

            // The final true makes the storyboard controllable, which the Pause and Remove calls
            // in StopRenderTransform require.
            this.LoadingImge.BeginStoryboard(this.rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            if (isTransform)
            {
                StartRenderTransform();
            }
        }

        public void StopRenderTransform()//处理加载缓冲    
        {
            // The flag is cleared first so that a Completed event arriving during the stop does
            // not start another turn.
            this.isTransform = false;
            if (this.rotateStoryboard != null)
            {
                this.rotateStoryboard.Pause();
                this.rotateStoryboard.Remove(this.LoadingImge);
                // Removal with a new delegate instance works because delegates compare equal by
                // target and method.
                this.rotateStoryboard.Completed -= new EventHandler(rotateStoryboard_Completed);
                this.rotateStoryboard = new System.Windows.Media.Animation.Storyboard();
                this.rotateStoryboard = null;
            }

            this.LoadingImge.Visibility = Visibility.Collapsed;
            GC.Collect();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not down, hence the state check.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Paste is handled entirely in CommandBinding_CanExecute, so this handler has nothing to
        /// do.
        /// </summary>
        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        } // 禁止粘贴

        /// <summary>
        /// CanExecute方法:设定Command是否能被执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Clipboard text is stripped of newlines, carriage returns, tabs and spaces,
            // upper-cased and written straight into the box with the caret at the end; for example
            // " abcd-ef12\r\n" becomes "ABCD-EF12".
            string clipBoradStr = System.Windows.Clipboard.GetText();
            TextBox textbox = sender as TextBox;
            if (textbox != null)
            {
                if (!string.IsNullOrEmpty(clipBoradStr))
                {
                    clipBoradStr = clipBoradStr.Replace("\n", "");
                    clipBoradStr = clipBoradStr.Replace("\r", "");
                    clipBoradStr = clipBoradStr.Replace("\t", "");
                    clipBoradStr = clipBoradStr.Replace(" ", "");
                    textbox.Text = clipBoradStr.ToUpper();
                    textbox.CaretIndex = textbox.Text.Length;
                }
            }

            // CanExecute is left at its default false and marked handled, so the built-in paste
            // never inserts the raw clipboard text.
            e.Handled = true;
        }
    }
}
