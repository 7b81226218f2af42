/*
 * Shows the device frame for a connected device. On load it registers itself as the FrameView of
 * three animation helpers, then waits WaitTimeVal seconds. After that wait it runs the connect
 * slide animation, hides the main window's background image and asks the view model to load device
 * info. It also opens and closes the device menu based on MenuBorder's top margin, and toggles the
 * menu scroll bar. A restore check reads a procedure ini file. From that file it either prompts
 * the user and opens a restore window, or deletes the file. The helpers must have FrameView set in
 * Loaded before RunSliderAnimation can animate anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using ToolsHelper.SysLog;

using PhoneCleanUI.Animation;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel;
using System.IO;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.View;


namespace PhoneCleanUI.View
{
    /// <summary>
    /// DeviceFrameView 的交互逻辑
    /// </summary>
    public partial class DeviceFrameView : UserControl
    {
        /// <summary>
        /// 用于标志是否提示还原
        /// </summary>
        private bool _isNoticeRestore = false;

        /// <summary>
        /// _mainImage
        /// </summary>
        private Image _mainImage;
        /// <summary>
        /// 动画对象
        /// </summary>
        private Storyboard _storyboard = null;

        /// <summary>
        /// 初始化 DeviceFrameView 类的新实例。
        /// </summary>
        public DeviceFrameView()
        {
            // The parameterless constructor leaves WaitTimeVal at its field default of 0.3
            // seconds.
            InitializeComponent();
        }
        /// <summary>
        /// WaitTimeVal is set here, before InitializeComponent. It must be set before Loaded,
        /// because OpenWaitTime reads it only once, when the timer is created. The delay is 1.2
        /// seconds when IsLoadConnection is true and 0.3 seconds otherwise.
        /// </summary>
        public DeviceFrameView(bool IsLoadConnection,bool isNoticeRestore)
        {
            if (IsLoadConnection)
            {
                WaitTimeVal = 1.2;
            }
            else
            {
                WaitTimeVal = 0.3;
            }
            _isNoticeRestore = isNoticeRestore;

            InitializeComponent();
        }

        /// <summary>
        /// Gates VerifyLastRestoreIsSuccess: unless this is true, that method returns without
        /// reading anything.
        /// </summary>
        private bool _isCheckError = false;
        public bool IsCheckError
        {
            get { return _isCheckError; }
            set { _isCheckError = value; }
        }

        /// <summary>
        /// 页面加载的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //界面加载的时候,初始化设备连接动画参数
            SliderAnimation animationObject = SliderAnimation.CreateInstence();
            // RunSliderAnimation calls CreateInstence again and skips all animation when FrameView
            // is null on what it gets back. Assigning FrameView here is what lets the later
            // animation run.
            animationObject.FrameView = this;

            RectSliderAnimation rectsliderObject = RectSliderAnimation.CreateInstence();
            rectsliderObject.FrameView = this;

            FrameSliderAnimation FSanimation = FrameSliderAnimation.CreateInstence();
            FSanimation.SetFrameViewstruct();
            FSanimation.FrameView = this;

            // The delay starts only after all three helpers have been given this view.
            this.OpenWaitTime();
        }
        /// <summary>
        /// A delay in seconds, read only when OpenWaitTime builds its timer. Changing it after
        /// Loaded has no effect on the current wait.
        /// </summary>
        public double WaitTimeVal = 0.3;//等待动画
        private void OpenWaitTime()
        {
            // A new timer is made on each call. It behaves as one-shot because TimerOnTick stops
            // it on the first tick.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += new EventHandler(TimerOnTick);
            timer.Interval = TimeSpan.FromSeconds(WaitTimeVal);
            timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                // Stopping first makes the work run once. The order is slide animation, then
                // background hide, then the synchronous device info load on the UI thread.
                timer.Stop();
                //启动连接动画
                this.RunSliderAnimation();
                //隐藏主界面的背景图片
                this.HideMainBgImage();
                //加载设备内存数据
                this.LoadDeviceBaseInfo();
            }
        }

        #region 后退背景图片控制
        /// <summary>
        /// 把主界面的背景图片隐藏
        /// </summary>
        private void HideMainBgImage()
        {
            WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
            // Acts only when the main window and its view model are both available, and only if
            // the background is still visible. The image is cached in _mainImage just in that
            // case, so ControlMainBackgroundOptiace does nothing when the background was already
            // hidden.
            if (windowObj != null && windowObj.MainViewModelObject != null && windowObj.MainWindowObject != null)
            {
                MainWindowViewModel model = windowObj.MainViewModelObject;
                if (model.MainBgVisible == Visibility.Visible)
                {
                    this._mainImage = windowObj.MainWindowObject.mainImg;
                    model.MainBgVisible = Visibility.Collapsed;
                    model.MainBgOpacity = 0;
                }
            }
        }
        /// <summary>
        /// 控制图片透明度
        /// </summary>
        private void ControlMainBackgroundOptiace()
        {
            if (this._mainImage != null)
            {
                // The name is registered only around Begin and unregistered right after. Begin is
                // called with isControllable true so that storyboard_Completed can later Pause and
                // Remove it. The fade goes from 1 to 0 over 0.8 seconds.
                this._mainImage.RegisterName("opacityAnimation", this._mainImage);
                DoubleAnimation doubleAnimation = new DoubleAnimation(1d, 0d, new Duration(TimeSpan.FromSeconds(0.8)));
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Image.OpacityProperty));

                this._storyboard = new Storyboard();
                this._storyboard.Children.Add(doubleAnimation);
                this._storyboard.Completed += new EventHandler(storyboard_Completed);
                this._storyboard.Begin(this._mainImage, HandoffBehavior.SnapshotAndReplace, true);
                this._mainImage.UnregisterName("opacityAnimation");
            }
        }

        /// <summary>
        /// 动画完成后，把动画对象销毁，动画对象所占的空间释放。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            // Removing the storyboard releases its hold on Opacity, which would otherwise revert
            // to the base value. Setting Opacity to 0 locally afterwards keeps the image
            // invisible.
            if (this._storyboard != null && this._mainImage != null)
            {
                this._storyboard.Pause(this._mainImage);
                this._storyboard.Remove(this._mainImage);
                this._storyboard = new Storyboard();

                ClockGroup clockGroup = sender as ClockGroup;
                // Only a stopped clock finishes the cleanup: it collapses the main background,
                // drops the storyboard reference and forces a collection.
                if (clockGroup.CurrentState == ClockState.Stopped)
                {
                    this._mainImage.Opacity = 0;
                    //隐藏Main内的背景图片
                    WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
                    if (windowObj != null && windowObj.MainViewModelObject != null)
                    {
                        MainWindowViewModel model = windowObj.MainViewModelObject;
                        if (model.MainBgVisible == Visibility.Visible)
                         {
                                model.MainBgVisible = Visibility.Collapsed;
                         }
                    }
                    this._storyboard = null;
                    GC.Collect();
                }
            }
        }
        #endregion

        #region 设备BaseInfo加载
        /// <summary>
        /// 加载设备的基本配置文件及主要显示信息
        /// </summary>
        private void LoadDeviceBaseInfo()
        {
            // Device info loads only when the DataContext is a DeviceFrameViewModel; otherwise
            // nothing is loaded or logged.
            DeviceFrameViewModel deviceViewModel = this.DataContext as DeviceFrameViewModel;
            if (deviceViewModel != null)
            {
                LogMessager.WriteInfo("Begin Load Device Info");
                //加载设备基本信息文件
                deviceViewModel.LoadDeviceInfo();
                LogMessager.WriteInfo("End Load Device Info");
            }
        }


        #endregion

        #region 设备连接滑动动画

        /// <summary>
        /// 运行动画
        /// </summary>
        public void RunSliderAnimation()
        {
            
            SliderAnimation sliderAnimationObject = SliderAnimation.CreateInstence();
            // The top and bottom border animations start together. The rectangle animation follows
            // 0.6 seconds later through WaitOnTick.
            if (sliderAnimationObject.FrameView != null)
            {
                sliderAnimationObject.StartSliderTopBorderAnimation();
                sliderAnimationObject.StartSliderBottomBorderAnimation();

                DispatcherTimer timer = new DispatcherTimer();
                timer.Tick += new EventHandler(WaitOnTick);
                timer.Interval = TimeSpan.FromSeconds(0.6);
                timer.Start();
            }
        }
        /// <summary>
        /// 当上下运动后再开始中间的动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaitOnTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                // Stopped on the first tick so the rectangle animation starts once.
                timer.Stop();
                timer = null;
                //启动矩形的动画
                RectSliderAnimation rectAnimationObject = RectSliderAnimation.CreateInstence();
                rectAnimationObject.StartAnimation();
            }
        }

        #endregion

        #region Menu菜单事件
        /// <summary>
        /// 弹出/关闭设备菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
            // The menu toggles on MenuBorder's top margin: a negative top means it is hidden, so
            // it opens; zero or above closes it. For example, top -200 opens and top 0 closes.
            // MainBorder is assigned only when opening, so closing relies on the border set by an
            // earlier open. The current menu content is hidden and the separator line set before
            // either case.
            if (viewModel != null && viewModel.IsDeviceBtnEnabled)
            {
                viewModel.HiddenCurrShowMenuContent();
                viewModel.SetMenuDeviceSeparateLine();
                double top = MenuBorder.Margin.Top;
                MenuSliderAnimation animationObject = MenuSliderAnimation.CreateInstence();

                if (top < 0)
                {
                    animationObject.MainBorder = MenuBorder;
                    animationObject.OpenMenuAnimation();
                }
                else
                {
                    animationObject.CloseMenuAnimation();
                }
            }
        }

        /// <summary>
        /// 关闭菜单栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseMenuBorder();
        }
        /// <summary>
        /// 关闭菜单事件
        /// </summary>
        public void CloseMenuBorder()
        {
            double top = MenuBorder.Margin.Top;
            // Closes only when top is strictly positive. A top of exactly 0, which DeviceBtn_Click
            // would treat as open, is left alone here.
            if (top > 0)
            {
                MenuSliderAnimation animationObject = MenuSliderAnimation.CreateInstence();
                animationObject.CloseMenuAnimation();
            }
        }
        #endregion

        #region 刷新设备按钮的图片
        /// <summary>
        /// 刷新设备按钮的图片
        /// </summary>
        public void SetButtonInteriorImage()
        {
            DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
            if (viewModel != null)
            {
                viewModel.SetInteriorDeviceImage();
            }
        }
        #endregion

        #region ScrollViewer滚动条事件
        //当滚动条拉动后应该显示
        private void menuViewer_MouseMove(object sender, MouseEventArgs e)
        {
            DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
            // The scroll bar appears only with more than two menu items, for example three or
            // more. MouseLeave hides it whatever the count.
            if (viewModel != null && viewModel.MenuCollection.Count > 2)
            {
                this.menuViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }
        private void menuViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            this.menuViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        #endregion

        #region Home的菜单事件
        private void ImageTextButton_Click(object sender, RoutedEventArgs e)
        {
            DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
        }
        #endregion

        #region 还原工具类

        /// <summary>
        /// 校验上次还原是否成功
        /// </summary>
        private void VerifyLastRestoreIsSuccess()
        {
            // Every missing piece (view model, IPod, serial) logs and returns. A missing or empty
            // ini path returns silently.
            if (this.IsCheckError)
            {
                DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
                if(viewModel==null)
                {
                    LogMessager.WriteInfo("Error: DeviceFrameViewModel Is Null.- DFV");
                    return;
                }
                else{
                    CalrivioPodLib.IPod iPod = viewModel._ipod;
                    if (iPod == null)
                    {
                        LogMessager.WriteInfo("Error: IPod Is Null.- DFV");
                        return;
                    }
                    else{
                        string serial = iPod.DeviceInfo.SerialNumberForHashing;
                        if (!string.IsNullOrEmpty(serial))
                        {
                            // The serial is lowercased, and the later Contains check is
                            // case-sensitive. For example, serial ABC123 becomes abc123, which
                            // matches a folder name containing abc123 but not one containing
                            // ABC123.
                            serial = serial.ToLower();
                        }
                        else{
                            LogMessager.WriteInfo("Error: Device SerialNumberForHashing Is Null.- DFV");
                            return;
                        }

                        string path = RestoreTools.GetProcedureIniPath(iPod);
                        if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                        {
                            string restoreFolderName = RestoreTools.ReadRunningResult(path, "DisposeName");
                            if (string.IsNullOrEmpty(restoreFolderName))
                            {
                                LogMessager.WriteInfo("Error: Device SerialNumberForHashing Is Null.- DFV");
                                return;
                            }
                            else
                            {
                                // The prompt path runs only when the recorded folder name belongs
                                // to this device's serial.
                                if (restoreFolderName.Contains(serial))
                                {
                                    this.IsOpenRestoreLoseFileWindow(iPod,path, restoreFolderName);
                                }
                            }
                        }
                    }
                }
            }
        }

        //判断是否打开还原窗体
        private void IsOpenRestoreLoseFileWindow(CalrivioPodLib.IPod ipod,string iniPath, string restoreName)
        {
            // A non-empty result other than "-1" leads to the prompt. An empty result or "-1"
            // deletes the ini file instead, and a failed delete is only logged.
            string val = this.CheckLastIsVerifyRestoreFiles(ipod, iniPath, restoreName);
            if (!string.IsNullOrEmpty(val) && val != "-1")
            {
                string start = RestoreTools.ReadRunningResult(iniPath, "StartTime");
                string fromName = RestoreTools.ReadRunningResult(iniPath, "FromName");
                // The source shown to the user is FromName followed by the start time in
                // parentheses.
                fromName = fromName + "(" + start + ")";
                string deviceInfo = RestoreTools.GetDeviceType(ipod);
                string info = string.Format(LanguageResManager.GetResourceValue("text_id_433"), fromName, deviceInfo);
                MessageViewModel model = new MessageViewModel(info, ButtonType.OkCancel);
                MessageView msgView = new MessageView();
                msgView.DataContext = model;

                WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
                if (windowObj.MainWindowObject != null)
                {
                    // The main window becomes the owner whenever it exists; both dialogs are shown
                    // modally.
                    msgView.Owner = (System.Windows.Window)windowObj.MainWindowObject;
                }

                msgView.ShowDialog();

                // The restore window opens only after the user confirms, and it receives the
                // verification value from CheckLastIsVerifyRestoreFiles.
                if (model.DiaResult.Value)
                {
                    RestoreLoseViewModel restoreModel = new RestoreLoseViewModel(ipod,restoreName, val);
                    RestoreLoseWindow loseWindow = new RestoreLoseWindow();
                    loseWindow.DataContext = restoreModel;
                    if (windowObj.MainWindowObject != null)
                    {
                        loseWindow.Owner = (System.Windows.Window)windowObj.MainWindowObject;
                    }

                    loseWindow.ShowDialog();
                }
            }
            else
            {
                try
                {
                    if (System.IO.File.Exists(iniPath))
                    {
                        System.IO.File.Delete(iniPath);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        private string CheckLastIsVerifyRestoreFiles(CalrivioPodLib.IPod ipod, string iniPath, string restoreName)
        {
            string val = "";
            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any case and returns false for a
                // null string. Any other text throws and is caught below.
                string isExecute = RestoreTools.ReadRunningResult(iniPath, "ExecuteResult");
                string isVerify = RestoreTools.ReadRunningResult(iniPath, "VerifyResult");
                bool isVer = System.Convert.ToBoolean(isVerify);
                bool isExe = System.Convert.ToBoolean(isExecute);
                // When the last restore was not verified, verification runs now with the stored
                // execute flag. Otherwise the stored VerifyValue is returned as is.
                if (!isVer)
                {
                    VerifyRestoreFiles vfFiles = new VerifyRestoreFiles(ipod, restoreName, isExe, VerifyFrom.Connection);
                    val = vfFiles.StartVerfiyResult();
                }
                else
                {
                    val = RestoreTools.ReadRunningResult(iniPath, "VerifyValue");
                }
            }
            catch (Exception ex)
            {
                // "-1" marks a failed read or verification, which the caller treats like no
                // result.
                val = "-1";
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return val;
        }
        #endregion
 
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // From this UI-thread handler, Invoke runs the lambda synchronously. The window is
            // shown non-modally with the view model's _ipod.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            { 
                DeviceFrameViewModel viewModel = this.DataContext as DeviceFrameViewModel;
                Window2 win = new Window2(viewModel._ipod);
                win.Show();
            }));
        }

    }
}
