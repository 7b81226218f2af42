/*
 * Slides parts of a DeviceFrameView in and out by animating their margins.
 * StartSliderTopBorderAnimation toggles the capacity border between its resting margin and a
 * margin 200 units higher, and at the same time moves the device border between two matching
 * positions. StartSliderBottomBorderAnimation toggles the bottom border between its place and 32
 * units below it. Each direction is chosen from the element's current margin, so calling the same
 * method twice moves the element out and back. The shared instance from CreateInstence caches the
 * borders on first use, and ClearDataContent must be called before a different FrameView is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using PhoneCleanUI.View;

namespace PhoneCleanUI.Animation
{
    public partial class SliderAnimation
    {
        private DeviceFrameView _frameView;

        public DeviceFrameView FrameView
        {
            get { return _frameView; }
            set { _frameView = value; }
        }
        
        private Storyboard storyboard;
        private Storyboard button_storyboard;
        private Storyboard bottom_storyboard;
        private static SliderAnimation _instence;
        /// <summary>
        /// Cached on the first top slide and reused afterwards, even if FrameView changes, until
        /// ClearDataContent clears it.
        /// </summary>
        private Border sliderBorder;
        private Border bottomBorder;
        
        private Thickness sourceThick;
        /// <summary>
        /// Margin the capacity border ends at; the completion handler assigns it once the
        /// storyboard has been removed.
        /// </summary>
        private Thickness targetThick;

        private Thickness sourcebtnThick;
        private Thickness targetbtnThick;


        private Thickness bottom_sourceThick;
        private Thickness bottom_targetThick;

        public static SliderAnimation CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new SliderAnimation();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }
        
        /// <summary>
        /// 顶部边框滑动动画
        /// </summary>
        public void StartSliderTopBorderAnimation()
        {
            // Without a FrameView there is nothing to look up, so the call does nothing.
            if (FrameView == null)
            {
                return;
            }
            if (sliderBorder == null)
            {
                sliderBorder = FrameView.CapacityBorder;
            }
            if (sliderBorder != null)
            {
                this.sliderBorder.RegisterName("sliderAnimation", this.sliderBorder);
                // Example: a margin of (0,0,0,0) has Top 0, so the target is Top -200 and the
                // border slides up. On the next call Top is -200, which is below 0, so it slides
                // back to 0.
                if (sliderBorder.Margin.Top < 0)
                {
                    sourceThick = sliderBorder.Margin;
                    targetThick = new Thickness(0);
                }
                else
                {
                    sourceThick = sliderBorder.Margin;
                    targetThick = new Thickness(0, -200, 0, 0);
                }
                ThicknessAnimationUsingKeyFrames sliderAnimation = new ThicknessAnimationUsingKeyFrames();
                EasingThicknessKeyFrame efk = null;
                CircleEase circleEase = new CircleEase();
                // One eased key frame over 0.5 seconds, starting from the border's current margin.
                efk = new EasingThicknessKeyFrame(targetThick, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5)));
                efk.EasingFunction = circleEase;
                sliderAnimation.KeyFrames.Add(efk);
                Storyboard.SetTargetProperty(sliderAnimation, new PropertyPath(Panel.MarginProperty));
                this.storyboard = new Storyboard();
                storyboard.Children.Add(sliderAnimation);
                storyboard.Completed += new EventHandler(storyboard_Completed);
                // A controllable begin, which the completion handler's Pause and Remove rely on.
                storyboard.Begin(this.sliderBorder, HandoffBehavior.SnapshotAndReplace, true);
                this.sliderBorder.UnregisterName("sliderAnimation");
                // The device border moves in the same call, so both borders slide together over
                // the same half second.
                SliderTopButtonAnimation();
            }          
        }

        private void SliderTopButtonAnimation()
        {
            if (FrameView == null)
            {
                return;
            }
            Border device_border = FrameView.DeviceBorder;
            if (device_border != null)
            {
                device_border.RegisterName("buttonAnimation", device_border);
                // The device border's own Top picks the direction: below 0 it goes to Top 6,
                // otherwise it goes to Top -234.
                if (device_border.Margin.Top < 0)
                {
                    sourcebtnThick = sliderBorder.Margin;
                    targetbtnThick = new Thickness(0, 6, 0, 0);
                }
                else
                {
                    sourcebtnThick = sliderBorder.Margin;
                    targetbtnThick = new Thickness(0, -234, 0, 0);
                }
                ThicknessAnimationUsingKeyFrames buttonAnimation = new ThicknessAnimationUsingKeyFrames();
                EasingThicknessKeyFrame efk = null;
                CircleEase circleEase = new CircleEase();
                efk = new EasingThicknessKeyFrame(targetbtnThick, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5)));
                efk.EasingFunction = circleEase;
                buttonAnimation.KeyFrames.Add(efk);
                Storyboard.SetTargetProperty(buttonAnimation, new PropertyPath(Panel.MarginProperty));
                this.button_storyboard = new Storyboard();
                button_storyboard.Children.Add(buttonAnimation);
                // The device border keeps the target margin through the storyboard's default hold
                // of its end value.
                button_storyboard.Begin(device_border, HandoffBehavior.SnapshotAndReplace, true);
                device_border.UnregisterName("buttonAnimation");
            }
        }
        /// <summary>
        /// 底部边框滑动动画
        /// </summary>
        public void StartSliderBottomBorderAnimation()
        {
            if (FrameView == null)
            {
                return;
            }
            if (bottomBorder == null)
            {
                bottomBorder = FrameView.BottomBorder;
            }
            if (bottomBorder != null)
            {
                this.bottomBorder.RegisterName("bsliderAnimation", this.bottomBorder);
                // The direction follows the bottom margin: below 0 the border returns to 0,
                // otherwise it moves to Bottom -32 over 0.6 seconds.
                if (bottomBorder.Margin.Bottom < 0)
                {
                    bottom_sourceThick = bottomBorder.Margin;
                    bottom_targetThick = new Thickness(0);
                }
                else
                {
                    bottom_sourceThick = bottomBorder.Margin;
                    bottom_targetThick = new Thickness(0, 0, 0, -32);
                }
                ThicknessAnimationUsingKeyFrames sliderAnimation = new ThicknessAnimationUsingKeyFrames();
                EasingThicknessKeyFrame efk = null;
                CircleEase circleEase = new CircleEase();
                efk = new EasingThicknessKeyFrame(bottom_targetThick, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.6)));
                efk.EasingFunction = circleEase;
                sliderAnimation.KeyFrames.Add(efk);
                Storyboard.SetTargetProperty(sliderAnimation, new PropertyPath(Panel.MarginProperty));
                this.bottom_storyboard = new Storyboard();
                bottom_storyboard.Children.Add(sliderAnimation);
                bottom_storyboard.Completed += new EventHandler(bottom_storyboard_Completed);
                bottom_storyboard.Begin(this.bottomBorder, HandoffBehavior.SnapshotAndReplace, true);
                this.bottomBorder.UnregisterName("bsliderAnimation");
            }
        }

        void storyboard_Completed(object sender, EventArgs e)
        {
            // ClearDataContent may have cleared the cached border before the slide ended; in that
            // case nothing is done.
            if (sliderBorder != null)
            {
                // Pause and Remove detach the storyboard and drop the animated margin, so the
                // target margin is assigned below to keep the border where it slid.
                storyboard.Pause(this.sliderBorder);
                storyboard.Remove(this.sliderBorder);
                storyboard = new Storyboard();
                ClockGroup clock = sender as ClockGroup;
                if (clock.CurrentState == ClockState.Stopped)
                {
                    sliderBorder.Margin = targetThick;
                    // The cover border is shown after either direction of the top slide.
                    this.FrameView.CoverBorder.Visibility = System.Windows.Visibility.Visible;
                    storyboard = null;
                    GC.Collect();
                }
            }         
        }

        void button_storyboard_Completed(object sender, EventArgs e)
        {
            if (this.button_storyboard != null)
            {
                button_storyboard.Pause(this.FrameView.DeviceBtn);
                button_storyboard.Remove(this.FrameView.DeviceBtn);
                button_storyboard = new Storyboard();
                ClockGroup clock = sender as ClockGroup;
                if (clock.CurrentState == ClockState.Stopped)
                {
                    this.FrameView.DeviceBtn.Margin = targetbtnThick;
                    button_storyboard = null;
                    GC.Collect();
                }
            }
        }

        void bottom_storyboard_Completed(object sender, EventArgs e)
        {
            // Skipped when ClearDataContent has cleared the storyboard before the slide completed.
            if (bottom_storyboard != null)
            {
                // The bottom border is read from FrameView here, not from the cached field.
                bottom_storyboard.Pause(this.FrameView.BottomBorder);
                bottom_storyboard.Remove(this.FrameView.BottomBorder);
                bottom_storyboard = new Storyboard();
                ClockGroup clock = sender as ClockGroup;
                if (clock.CurrentState == ClockState.Stopped)
                {
                    this.FrameView.BottomBorder.Margin = bottom_targetThick;
                    bottom_storyboard = null;
                    GC.Collect();
                }
            }
        }

        public void ClearDataContent()
        {
            // Clearing the cached borders makes the next slide fetch them from whichever FrameView
            // is assigned next.
            storyboard = null;
            bottom_storyboard = null;
            button_storyboard = null;
            sliderBorder = null;
            bottomBorder = null;
            FrameView = null;
        }
    }
}
