/*
 * Fades one of the main window's two borders, the connection view or the device view, from fully
 * visible to transparent over 0.7 seconds, then shows the other border in its place.
 * StartAnimation finds the border through the main window held by WindowObjectManage, shows the
 * view model's main background, and starts a controllable storyboard. The storyboard's Completed
 * handler finishes the swap. When the border that faded is the device view, the handler also
 * raises BreakConnectionViewEvent and hides the main background again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ToolsHelper.SysLog;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View;

namespace PhoneCleanUI.Animation
{
    public class OpacityAnimation
    {
        /// <summary>
        /// Which of the two borders this instance fades; on completion it also decides which border
        /// is shown instead.
        /// </summary>
        private AnimationElement _element;
        private Border border;
        private Storyboard storyboard;
        private PhoneCleanUI.ViewModel.MainWindowViewModel _mainWindowVM = null;

        public event BreakConnectionViewHanlder BreakConnectionViewEvent;

        public OpacityAnimation(AnimationElement OpacityElement, PhoneCleanUI.ViewModel.MainWindowViewModel mainWindowVM)
        {
            this._element = OpacityElement;
            this._mainWindowVM = mainWindowVM;
        }

        public void StartAnimation()
        {
            // The background is shown before the fade starts and is collapsed again only when the
            // device view finishes fading.
            if (_mainWindowVM != null)
            {
                _mainWindowVM.MainBgOpacity = 1;
                _mainWindowVM.MainBgVisible = Visibility.Visible;
            }
            border = CatchAnimationObject(_element);
            if (border != null)
            {
                // The name is registered only for the call to Begin and unregistered right after,
                // so a later call does not find the name already taken in the name scope.
                border.RegisterName("opacityAnimation", this.border);
                DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.7)));
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
                storyboard = new Storyboard();
                storyboard.Children.Add(opacityAnimation);
                storyboard.Completed += new EventHandler(storyboard_Completed);
                // Passing true makes the storyboard controllable, which the Remove call in the
                // completion handler relies on; SnapshotAndReplace replaces any opacity animation
                // still running on the border.
                storyboard.Begin(border, HandoffBehavior.SnapshotAndReplace, true);
                border.UnregisterName("opacityAnimation");
                LogMessager.WriteInfo("Begin Animation Border");
            }
            else
            {
                LogMessager.WriteInfo("Animation Border Is Null[OpacityAnimation]");
            }
        }

        private void storyboard_Completed(object sender, EventArgs e)
        {
            // Remove drops the animated value, so Opacity goes back to the border's own value; the
            // assignment of 0 below keeps the border hidden.
            storyboard.Remove(border);
            storyboard = new Storyboard();
            ClockGroup clock = sender as ClockGroup;
            if (clock.CurrentState == ClockState.Stopped)
            {
                border.Opacity = 0;
                border.Visibility = System.Windows.Visibility.Collapsed;
                // If the connection view faded out, the device view is shown. For any other
                // element the device view faded out, so the connection view comes back and
                // listeners are told.
                if (_element == AnimationElement.ConnectionView)
                {
                    Border deviceBorder = CatchAnimationObject(AnimationElement.DeviceView);
                    deviceBorder.Opacity = 1;
                    deviceBorder.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Border connectionBorder = CatchAnimationObject(AnimationElement.ConnectionView);
                    connectionBorder.Opacity = 1;
                    connectionBorder.Visibility = System.Windows.Visibility.Visible;
                    if (BreakConnectionViewEvent != null)
                    {
                        BreakConnectionViewEvent();
                    }
                    if (_mainWindowVM.MainBgVisible == Visibility.Visible)
                    {
                        _mainWindowVM.MainBgVisible = Visibility.Collapsed;
                        _mainWindowVM.MainBgOpacity = 0;
                    }
                }
                storyboard = null;
                GC.Collect();
            }
        }
        private Border CatchAnimationObject(AnimationElement element)
        {
            Border borderObject = null;
            PhoneCleanUI.Utilities.WindowObjectManage manage = PhoneCleanUI.Utilities.WindowObjectManage.CreateInstence();
            MainWindow mainWindow = manage.MainWindowObject;   
            // Any element other than the two handled cases leaves the result null, which
            // StartAnimation logs instead of animating.
            switch (element)
            {
                case AnimationElement.ConnectionView:
                    borderObject = mainWindow.ConnectionBorder;
                    break;
                case AnimationElement.DeviceView:
                    borderObject = mainWindow.DeviceBorder;
                    break;
            }
            return borderObject;
        }


        public delegate void BreakConnectionViewHanlder();
    }
}
