/*
 * Fades in the three capacity legend panels of a DeviceFrameView, system, other and free, from
 * transparent to opaque over half a second each. FrameView must be set before StartAnimation,
 * which runs the same fade on each panel. The register name passed with each panel picks which of
 * the three storyboard fields and completion handlers the fade uses. Each handler removes its
 * storyboard from the panel and, once the clock has stopped, sets Opacity to 1 so the panel stays
 * visible after the animation is gone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using PhoneCleanUI.View;
using System.Collections.Generic;

namespace PhoneCleanUI.Animation
{
    public class PanelOpacityAnimation
    {
        private DeviceFrameView _frameView;

        public DeviceFrameView FrameView
        {
            get { return _frameView; }
            set { _frameView = value; }
        }

        private Storyboard systemboard;
        private Storyboard otherboard;
        private Storyboard freeboard;

        public PanelOpacityAnimation()
        {

        }

        public void StartAnimation()
        {
            // FrameView is read here without a null check, so it must be assigned first.
            WrapPanel system = FrameView.System_panel;
            WrapPanel other = FrameView.Other_panel;
            WrapPanel free = FrameView.Free_panel;

            FontOpacityAnimation(system, "system_panel");
            FontOpacityAnimation(other, "other_panel");
            FontOpacityAnimation(free, "free_panel");
        }

        /// <summary>
        /// Any name other than system_panel or other_panel falls through to the free branch, so an
        /// unknown name also uses the free storyboard and its handler.
        /// </summary>
        private void FontOpacityAnimation(WrapPanel panel, string registerName)
        {
            // The name is registered only while Begin runs and is unregistered at the end, so
            // calling StartAnimation again does not find the name already taken.
            panel.RegisterName(registerName,panel);
            // The From value of 0 makes the panel start hidden even if its current opacity is
            // higher.
            DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            if (registerName == "system_panel")
            {
                this.systemboard = new Storyboard();
                systemboard.Children.Add(opacityAnimation);
                systemboard.Completed += new EventHandler(system_storyboard_Completed);
                systemboard.Begin(panel, HandoffBehavior.SnapshotAndReplace, true);
            }
            else if (registerName == "other_panel")
            {
                this.otherboard = new Storyboard();
                otherboard.Children.Add(opacityAnimation);
                otherboard.Completed += new EventHandler(other_storyboard_Completed);
                otherboard.Begin(panel, HandoffBehavior.SnapshotAndReplace, true);
            }
            else
            {
                this.freeboard = new Storyboard();
                freeboard.Children.Add(opacityAnimation);
                freeboard.Completed += new EventHandler(free_storyboard_Completed);
                freeboard.Begin(panel, HandoffBehavior.SnapshotAndReplace, true);
            }              
            panel.UnregisterName(registerName);
        }

        void system_storyboard_Completed(object sender, EventArgs e)
        {
            // Pause and then Remove detach the clocks from the system panel; after Remove the
            // animated opacity no longer applies, which is why it is set to 1 below.
            systemboard.Pause(this.FrameView.System_panel);
            systemboard.Remove(this.FrameView.System_panel);
            systemboard = new Storyboard();
            ClockGroup clock = sender as ClockGroup;                        
            if (clock.CurrentState == ClockState.Stopped)
            {
                this.FrameView.System_panel.Opacity = 1;
                systemboard = null;
                GC.Collect();
            }
        }

        void other_storyboard_Completed(object sender, EventArgs e)
        {
            // Same steps as the system handler, here for the other panel and its storyboard.
            otherboard.Pause(this.FrameView.Other_panel);
            otherboard.Remove(this.FrameView.Other_panel);
            otherboard = new Storyboard();
            ClockGroup clock = sender as ClockGroup;
            if (clock.CurrentState == ClockState.Stopped)
            {
                this.FrameView.Other_panel.Opacity = 1;
                otherboard = null;
                GC.Collect();
            }
        }
        void free_storyboard_Completed(object sender, EventArgs e)
        {
            // Same steps again, for the free panel and its storyboard.
            freeboard.Pause(this.FrameView.Free_panel);
            freeboard.Remove(this.FrameView.Free_panel);
            freeboard = new Storyboard();
            ClockGroup clock = sender as ClockGroup;
            if (clock.CurrentState == ClockState.Stopped)
            {
                this.FrameView.Free_panel.Opacity = 1;
                freeboard = null;
                GC.Collect();
            }
        }
    }
}
