/*
 * Grows the three capacity bars of a DeviceFrameView (system, other and free) to widths the caller
 * sets, then fades in their legend panels. One shared instance from CreateInstence holds FrameView
 * and the three target widths. StartAnimation starts one eased width storyboard per bar and keeps
 * each in a dictionary under its register name. Each bar's Completed handler goes through
 * CommonAnimationCompleted, which fixes the final width; when the free bar completes, it also
 * starts PanelOpacityAnimation and raises AnimationCompleteEvent. ClearDictionary must run between
 * two StartAnimation calls, and BackUpRectSize puts the bars and panels back to their starting
 * state.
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
    public class RectSliderAnimation
    {
        /// <summary>
        /// Holds the storyboards of the current run, keyed by register name. Add throws on a key
        /// that is already present, so a second run needs the dictionary cleared first.
        /// </summary>
        private Dictionary<string, Storyboard> _storyDictionary = new Dictionary<string, Storyboard>();

        private DeviceFrameView _frameView;

        public DeviceFrameView FrameView
        {
            get { return _frameView; }
            set { _frameView = value; }
        }
        /// <summary>
        /// Target width of the system bar; the completion handler reads it again, so a change made
        /// during the animation becomes the final width.
        /// </summary>
        private double _systemWidth;

        public double SystemWidth
        {
            get { return _systemWidth; }
            set { _systemWidth = value; }
        }
        private double _otherWidth;

        public double OtherWidth
        {
            get { return _otherWidth; }
            set { _otherWidth = value; }
        }
        private double _freeWidth;

        public double FreeWidth
        {
            get { return _freeWidth; }
            set { _freeWidth = value; }
        }

        private Border SystemBorder;
        private Border OtherBorder;
        private Border FreeBorder;

        private static RectSliderAnimation _instence;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static RectSliderAnimation CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new RectSliderAnimation();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        public void StartAnimation()
        {
            if (FrameView != null)
            {
                // The borders are kept in fields because the completion handlers need them; if any
                // of the three is missing, none of the bars is animated.
                SystemBorder = FrameView.Sc_Border;
                OtherBorder = FrameView.Oc_Border;
                FreeBorder = FrameView.Fc_Border;
                if (SystemBorder == null)
                {
                    return;
                }
                if (OtherBorder == null)
                {
                    return;
                }
                if (FreeBorder == null)
                {
                    return;
                }
                // All three bars start together and run for the same 0.6 seconds.
                RectSizeWidthAnimation(SystemBorder, "SystemAnimation", SystemWidth);
                RectSizeWidthAnimation(OtherBorder, "OtherAnimation", OtherWidth);
                RectSizeWidthAnimation(FreeBorder, "FreeAnimation", FreeWidth);
            }
        }

        private void RectSizeWidthAnimation(Border border, string registerName, double targetWidth)
        {
            border.RegisterName(registerName, border);
            // A single eased key frame animates from the bar's current width to the target, so a
            // bar reset to 0 by BackUpRectSize grows from 0.
            DoubleAnimationUsingKeyFrames widthAnimation = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame efk = null;
            CircleEase circleEase = new CircleEase();
            efk = new EasingDoubleKeyFrame(targetWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.6)));
            efk.EasingFunction = circleEase;
            widthAnimation.KeyFrames.Add(efk);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("Width"));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(widthAnimation);
            // Only the three known names get a completion handler; any other name would animate
            // without one.
            switch (registerName)
            {
                case "SystemAnimation":
                    storyboard.Completed += new EventHandler(storyboard_system_Completed);
                    break;
                case "OtherAnimation":
                    storyboard.Completed += new EventHandler(storyboard_other_Completed);
                    break;
                case "FreeAnimation":
                    storyboard.Completed += new EventHandler(storyboard_free_Completed);
                    break;
            }
            storyboard.Begin(border, HandoffBehavior.SnapshotAndReplace, true);
            // Stored after Begin so that the completion handler can find the storyboard by its
            // name.
            _storyDictionary.Add(registerName, storyboard);
            border.UnregisterName(registerName);
        }

        private void storyboard_system_Completed(object sender, EventArgs e)
        {
            this.CommonAnimationCompleted("SystemAnimation", SystemBorder, sender, _systemWidth);
        }
        private void storyboard_other_Completed(object sender, EventArgs e)
        {
            this.CommonAnimationCompleted("OtherAnimation", OtherBorder, sender, _otherWidth);
        }
        private void storyboard_free_Completed(object sender, EventArgs e)
        {
            this.CommonAnimationCompleted("FreeAnimation", FreeBorder, sender, _freeWidth);
        }

        private void CommonAnimationCompleted(string registerName, Border ObjectBorder, object sender,double targetWidth)
        {
            // If ClearDictionary ran before the animation finished, the key is gone, and the final
            // width and the follow-up steps are skipped.
            if (_storyDictionary.ContainsKey(registerName))
            {
                Storyboard board = _storyDictionary[registerName];
                board.Pause(ObjectBorder);
                board.Remove(ObjectBorder);
                board = new Storyboard();
                ClockGroup clock = sender as ClockGroup;
                if (clock.CurrentState == ClockState.Stopped)
                {
                    // Remove dropped the animated width, so the target is set as the local value.
                    // For example, with FreeWidth 80 the bar eases to 80 over 0.6 seconds and then
                    // keeps Width 80.
                    ObjectBorder.Width = targetWidth;
                    board = null;
                    GC.Collect();

                    // Only the free bar's completion starts the next steps: it fades in the legend
                    // panels and notifies listeners.
                    if (registerName == "FreeAnimation")
                    {
                        PanelOpacityAnimation pmimation = new PanelOpacityAnimation();
                        pmimation.FrameView = FrameView;
                        pmimation.StartAnimation();
                        if (AnimationCompleteEvent != null)
                        {
                            AnimationCompleteEvent();
                        }
                    }
                }
            }
        }

        public delegate void AnimationCompleteHandle();

        public event AnimationCompleteHandle AnimationCompleteEvent;
        
        /// <summary>
        /// After this call, StartAnimation does nothing until a new FrameView is assigned.
        /// </summary>
        public void ClearDataContent()
        {
            FrameView = null;
            ClearDictionary();
        }

        /// <summary>
        /// 动画执行完毕之后清除字典
        /// </summary>
        public void ClearDictionary()
        {
            _storyDictionary.Clear();
        }
        /// <summary>
        /// 恢复RectSlider到起始状态
        /// </summary>
        public void BackUpRectSize()
        {
            // Sets the bars back to zero width, from which the next run grows them, and hides the
            // panels that the run fades in from 0.
            if (FrameView != null)
            {
                FrameView.Sc_Border.Width = 0;
                FrameView.Oc_Border.Width = 0;
                FrameView.Fc_Border.Width = 0;

                FrameView.System_panel.Opacity = 0;
                FrameView.Other_panel.Opacity = 0;
                FrameView.Free_panel.Opacity = 0;
            }
        }
    }
}
