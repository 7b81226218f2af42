/*
 * Slides a horizontal strip of pages sideways by animating the left margin of the frame view's
 * control panel, one page width per page index. StartSliderAnimation and StartSliderToDeepClean
 * begin the slide and block clicks on the main window while it runs. The matching Completed
 * handler writes the final margin, records which view is showing in the shared window manager,
 * raises the matching completion event and lifts the click block. The Return methods later jump
 * the panel without animation, using the target margin saved by the last slide. A single shared
 * instance from CreateInstence holds the frame view, the saved margins and the current index
 * between calls.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

using PhoneCleanUI.View;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.Animation
{
    public class FrameSliderAnimation
    {
        /// <summary>
        /// Width of one page of the strip; every index step moves the panel's left margin by this
        /// amount.
        /// </summary>
        private double _viewWidth = 984;//主界面完全展示时的Width

        /// <summary>
        /// Storyboard of the slide in progress; it is set to null once its completion has been
        /// handled, and the completion guard compares against it so that only the newest slide is
        /// handled.
        /// </summary>
        private Storyboard storyboard = null;
        /// <summary>
        /// Margins at the start and end of the last slide; the completion handler uses them to tell
        /// the slide's direction, and the Return methods offset from targetThick.
        /// </summary>
        private Thickness sourceThick;
        private Thickness targetThick;

        private DeviceFrameView _frameView;
        private FrameViewstruct _frameViewStruce;

        /// <summary>
        /// Index of the page the last StartSliderAnimation call moved to; the completion handler
        /// chooses its branch from it.
        /// </summary>
        public int CurrViewIndex;
        public event AnimationCompleteHandler AnimationCompleteEvent;
        public event ToolBoxAnimationCompleteHandler ToolBoxAnimationCompleteEvent;
        public event RestoreAnimationCompleteHandler RestoreAnimationCompleteEvent;
        public event ResultAnimationCompleteHandler ResultAnimationCompleteEvent;

        /// <summary>
        /// Shared instance that CreateInstence creates on its first call.
        /// </summary>
        private static FrameSliderAnimation _instence;

        #region 对象属性

        public DeviceFrameView FrameView
        {
            get { return _frameView; }
            set { _frameView = value; }
        }

        public FrameViewstruct FrameViewStruce
        {
            get { return _frameViewStruce; }
            set { _frameViewStruce = value; }
        }

        #endregion

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// so the frame view and margins set by one caller are seen by all of them.
        /// </summary>
        public static FrameSliderAnimation CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new FrameSliderAnimation();
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// 设置frame层的枚举值
        /// </summary>
        public void SetFrameViewstruct()
        {
            // RestoreView gets the same value as OptionsContentView, so a slide to the restore
            // page completes through the OptionsContentView branch of storyboard_Completed.
            _frameViewStruce = new FrameViewstruct();
            _frameViewStruce.OptionsView = 0;
            _frameViewStruce.OptionsContentView = 1;
            _frameViewStruce.ScanView = 2;
            _frameViewStruce.RestoreView = 1;
            _frameViewStruce.ResultView = 3;
        }

        /// <summary>
        /// 动画开启Slider
        /// </summary>
        /// <param name="sliderval"></param>
        public void StartSliderAnimation(int sliderval)
        {

            // Returns before the click block is shown, so a call made without a frame view leaves
            // the window clickable.
            if (FrameView == null)
            {
                return;
            }
            // The block stays up until the slide completes; ControlBlockBorder(false) is called
            // only from the completion handlers.
            ControlBlockBorder(true);   //控制横向滑动时经过的主界面的点击事件屏蔽

            WrapPanel paPanel = FrameView.ViewControlPanel;
            paPanel.RegisterName("frameslider", paPanel);

            sourceThick = paPanel.Margin;

            #region 计算目标位移

            // For example, sliderval 2 gives targetLeft 1968 and a margin of -1968, which brings
            // the third page into view.
            double targetLeft = _viewWidth * sliderval;
            targetThick = new Thickness(-targetLeft, 0, 0, 0);

            #endregion

            // The animation starts from the panel's current margin, so a slide that starts during
            // another one continues from where the panel is at that moment.
            ThicknessAnimation thicknessAnim = new ThicknessAnimation(sourceThick, targetThick, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTargetProperty(thicknessAnim, new PropertyPath(FrameworkElement.MarginProperty));

            storyboard = new Storyboard();
            Storyboard slideStoryboard = storyboard;
            storyboard.Children.Add(thicknessAnim);
            // A slide that is replaced by a newer one before it finishes still raises Completed;
            // the reference check drops it, so only the latest slide updates the state.
            storyboard.Completed += (s, e) => { if (storyboard == slideStoryboard) storyboard_Completed(s, e); };
            // Begin is called with isControllable true so that the later Remove call can find and
            // remove this storyboard's clocks on the panel.
            storyboard.Begin(paPanel, HandoffBehavior.SnapshotAndReplace, true);
            paPanel.UnregisterName("frameslider");

            // The index is stored after Begin, and the completion handler reads it when the 0.3
            // second slide ends.
            CurrViewIndex = sliderval;
        }

        /// <summary>
        /// 第一次滚动动画完成后相应的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            //清除动画的作用域
            if (storyboard != null)
            {
                // Removing the storyboard drops the animated margin and the panel falls back to
                // its own Margin value, so each branch below writes the final margin itself.
                storyboard.Remove(FrameView.ViewControlPanel);
                storyboard = null;
            }

            ClockGroup clockGroup = sender as ClockGroup;
            // Only a clock that has reached the Stopped state finishes the transition; in any
            // other state the click block stays up.
            if (clockGroup.CurrentState == ClockState.Stopped)
            {
                WindowObjectManage windowManage = WindowObjectManage.CreateInstence();
                if (CurrViewIndex == _frameViewStruce.OptionsView)
                {

                    windowManage.StayView = CurrentStayView.DeviceFrameView;
                    FrameView.OptionContentBorder.Visibility = Visibility.Visible;
                    FrameView.ScanContentBorder.Visibility = Visibility.Visible;
                    // Returning to the first page also resets the margin to zero instead of using
                    // targetThick.
                    FrameView.ViewControlPanel.Margin = new Thickness(0);

                    SetHomeBackgroundImage();
                    ToolsHelpeView.ControlHomeViewLangMenu(true);

                    DeviceFrameViewModel deviceModel = FrameView.DataContext as DeviceFrameViewModel;
                    if (deviceModel != null)
                    {
                        deviceModel.IsOtherEnabled = true;  //重置可点击

                        #region 设置设备导航和按钮是否启用

                        // The device navigation button and the device count are turned on only
                        // when there is more than one menu entry.
                        if (deviceModel.MenuCollection.Count > 1)
                        {
                            deviceModel.IsDeviceBtnEnabled = true;
                            deviceModel.DeviceNumVisibility = Visibility.Visible;
                        }

                        #endregion
                    }

                    if (AnimationCompleteEvent != null)
                    {
                        AnimationCompleteEvent();
                    }

                }
                else if (CurrViewIndex == _frameViewStruce.OptionsContentView)
                {
                    windowManage.StayView = CurrentStayView.DeviceFrameView;
                    // The event is raised only on a slide back to the right. For example, moving
                    // from page 2 (-1968) to page 1 (-984) passes the check, while moving from
                    // page 0 (0) to page 1 (-984) does not.
                    if (sourceThick.Left < targetThick.Left && AnimationCompleteEvent != null)
                    {
                        AnimationCompleteEvent();
                    }

                    FrameView.ViewControlPanel.Margin = targetThick;
                    // When both the tool box and restore events have handlers, StayView is set
                    // twice and ends as RestoreView.
                    if (ToolBoxAnimationCompleteEvent != null)
                    {
                        windowManage.StayView = CurrentStayView.ToolBoxView;
                        ToolBoxAnimationCompleteEvent();
                    }

                    if (RestoreAnimationCompleteEvent != null)
                    {
                        windowManage.StayView = CurrentStayView.RestoreView;
                        RestoreAnimationCompleteEvent();
                    }
                    SetHomeBackgroundImage();
                }
                else
                {

                    // Slides to any index other than 0 or 1 land here; the view recorded depends
                    // on which of the struct's values the index matches.
                    if (CurrViewIndex == _frameViewStruce.ResultView)
                    {
                        windowManage.StayView = CurrentStayView.ResultView;
                       if (ResultAnimationCompleteEvent != null)
                        {
                            ResultAnimationCompleteEvent();
                        }
                    }
                    else if (CurrViewIndex == _frameViewStruce.ScanView)
                    {
                        windowManage.StayView = CurrentStayView.ScanView;
                    }
                    else if (CurrViewIndex == _frameViewStruce.ToolBoxView)
                    {
                        windowManage.StayView = CurrentStayView.ToolBoxView;
                    }

                    FrameView.ViewControlPanel.Margin = targetThick;

                }

                // These steps run after every branch: the click block is lifted and the storyboard
                // reference is cleared.
                ControlBlockBorder(false);
                this.storyboard = null;
                System.GC.Collect();
            }
        }
        /// <summary>
        /// 控制窗口Block Border
        /// </summary>
        /// <param name="isVisible"></param>
        private void ControlBlockBorder(bool isVisible)
        {
            // Does nothing when the window manager has no main window yet.
            WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
            MainWindow _mainWindow = windowObjManage.MainWindowObject;

            if (_mainWindow != null)
            {
                if (isVisible)
                {
                    _mainWindow.blockBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    _mainWindow.blockBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 切换到深度清理界面
        /// </summary>
        public void StartSliderToDeepClean()
        {
            ControlBlockBorder(true);

            WrapPanel paPanel = FrameView.ViewControlPanel;
            paPanel.RegisterName("frameslider", paPanel);

            sourceThick = paPanel.Margin;

            #region 计算目标位移

            // The deep clean slide always goes to page index 4, a margin of -3936, whatever the
            // current index is.
            double targetLeft = _viewWidth * 4;
            targetThick = new Thickness(-targetLeft, 0, 0, 0);

            #endregion

            ThicknessAnimation thicknessAnim = new ThicknessAnimation(sourceThick, targetThick, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTargetProperty(thicknessAnim, new PropertyPath(FrameworkElement.MarginProperty));

            storyboard = new Storyboard();
            storyboard.Children.Add(thicknessAnim);
            // This handler is attached without the reference check used in StartSliderAnimation.
            storyboard.Completed += new EventHandler(storyboard_Deep_Completed);
            storyboard.Begin(paPanel, HandoffBehavior.SnapshotAndReplace, true);
            paPanel.UnregisterName("frameslider");
        }

        private void storyboard_Deep_Completed(object sender, EventArgs e)
        {
            //清除动画的作用域
            if (storyboard != null)
            {
                storyboard.Remove(FrameView.ViewControlPanel);
                storyboard = null;
            }

            ClockGroup clockGroup = sender as ClockGroup;
            if (clockGroup.CurrentState == ClockState.Stopped)
            {
                // When it lands, the view is treated as page 1: the index is reset here and the
                // margin is moved to -984 without animation further down.
                CurrViewIndex = 1;
                SetHomeBackgroundImage();
                FrameView.OptionContentBorder.Visibility = Visibility.Visible;
                DeviceFrameViewModel deviceNewDataContext = FrameView.DataContext as DeviceFrameViewModel;
                if (deviceNewDataContext != null)
                {
                    deviceNewDataContext.DeviceBtnImg = "/Resources/Image/DeviceImage/device_button.png";
                    // The options page is reloaded in deep scan mode before the panel jumps to it.
                    deviceNewDataContext.LoadOptionControlView(ScanType.Deep);
                }


                FrameView.ViewControlPanel.Margin = new Thickness(-_viewWidth, 0, 0, 0);

                // Removes whatever content the illusion border holds once the jump is done.
                FrameView.illusionBorder.Child = null;
                ControlBlockBorder(false);
            }
        }

        #region 返回设置页

        public void ReturnOptionContentSet()
        {
            if (FrameView != null)
            {
                FrameView.OptionContentBorder.Visibility = Visibility.Visible;
                // Moves one page further left from the last slide's target; for example, a target
                // of -984 gives -1968. Neither targetThick nor CurrViewIndex changes, so repeated
                // calls give the same margin.
                Thickness newThick = new Thickness(targetThick.Left - _viewWidth, 0, 0, 0);
                FrameView.ViewControlPanel.Margin = newThick;
            }
        }

        #endregion

        #region 返回界面设置页

        public void ReturnTRToOptionSet()
        {
            if (FrameView != null)
            {
                FrameView.OptionContentBorder.Visibility = Visibility.Visible;
                // Moves one page to the right of the last slide's target, without animation and
                // without changing the saved index.
                Thickness newThick = new Thickness(targetThick.Left + _viewWidth, 0, 0, 0);
                FrameView.ViewControlPanel.Margin = newThick;
            }
        }

        #endregion

        #region 返回DeviceFrameView界面

        public void ReturnFirstView(bool isFromResult)
        {
            if (FrameView != null)
            {
                if (isFromResult)
                {
                    FrameView.OptionContentBorder.Visibility = Visibility.Collapsed;
                    FrameView.ScanContentBorder.Visibility = Visibility.Collapsed;
                    // Coming from the result page, the panel moves two page widths right of the
                    // last target and both content borders are hidden; otherwise it moves one
                    // width and only the options border is hidden.
                    Thickness newThick = new Thickness(targetThick.Left + _viewWidth * 2, 0, 0, 0);
                    FrameView.ViewControlPanel.Margin = newThick;
                }
                else
                {
                    FrameView.OptionContentBorder.Visibility = Visibility.Collapsed;
                    Thickness newThick = new Thickness(targetThick.Left + _viewWidth, 0, 0, 0);
                    FrameView.ViewControlPanel.Margin = newThick;
                }
            }
        }

        #endregion

        #region 控制背景图片

        /// <summary>
        /// Shows the home background through the main window's view model; it does nothing when the
        /// window manager has no such view model.
        /// </summary>
        private void SetHomeBackgroundImage() //初始背景图 
        {
            WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
            if (windowObjManage != null)
            {
                MainWindowViewModel mainWindowViewModel = windowObjManage.MainViewModelObject;

                if (mainWindowViewModel != null)
                {
                    mainWindowViewModel.HomeBgVisible = Visibility.Visible;
                }
            }
        }

        #endregion

        /// <summary>
        /// All four completion events take no arguments, so handlers read CurrViewIndex or the
        /// window manager to learn where the panel stopped.
        /// </summary>
        public delegate void AnimationCompleteHandler();
        public delegate void ToolBoxAnimationCompleteHandler();
        public delegate void RestoreAnimationCompleteHandler();
        public delegate void ResultAnimationCompleteHandler();
    }
}
