/*
 * Slides a switch image between two margins to animate an on/off toggle, then reports the final
 * margin to listeners. Callers get the shared object from CreateInstence, subscribe to
 * AnimatinCompletedEvent and call StartAnimation. StartAnimation swaps the image source and starts
 * a storyboard that moves Margin to the target; storyboard_Completed later fixes the margin in
 * place and raises the event. The single instance keeps the last image, storyboard and target
 * margin between those two calls, so a new StartAnimation overwrites the values a running one will
 * finish with.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PhoneCleanUI.Animation
{
    public class ButtonAnimation
    {
        public delegate void AnimatinCompletedHandle(Thickness thicknss);
        private AnimatinCompletedHandle _animationCompleted;
        public event AnimatinCompletedHandle AnimatinCompletedEvent
        {
            // Lock-free subscribe: combines the new handler with a snapshot of the field and swaps
            // it in only if the field still holds that snapshot, retrying when another thread
            // changed it meanwhile, so no concurrent subscription is lost.
            add
            {
                AnimatinCompletedHandle ach;
                AnimatinCompletedHandle comparand;
                do
                {
                    ach = this._animationCompleted;
                    AnimatinCompletedHandle combined = (AnimatinCompletedHandle)Delegate.Combine(ach, value);
                    comparand = ach;
                    ach = Interlocked.CompareExchange<AnimatinCompletedHandle>(ref this._animationCompleted, combined, comparand);
                }
                while (ach != comparand);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not subscribed leaves the list unchanged.
            remove
            {
                AnimatinCompletedHandle handle;
                AnimatinCompletedHandle comparand;
                do
                {
                    handle = this._animationCompleted;
                    AnimatinCompletedHandle handle2 = (AnimatinCompletedHandle)Delegate.Remove(handle, value);
                    comparand = handle;
                    handle = Interlocked.CompareExchange<AnimatinCompletedHandle>(ref this._animationCompleted, handle2, comparand);
                }
                while (handle != comparand);
            }
        }

        private Thickness sourceThick;

        /// <summary>
        /// Margin the image ends at; read again in storyboard_Completed to pin the final value and
        /// to pass as the event argument.
        /// </summary>
        private Thickness targetThick;
        private Storyboard storyboard;
        private Image _buttonImage;
        static ButtonAnimation _instence;

        /// <summary>
        /// Creates one shared instance on the first call and returns that same instance on every
        /// later call.
        /// </summary>
        public static ButtonAnimation CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new ButtonAnimation();
                return _instence;
            }
            else { return _instence; }
        }

        /// <summary>
        /// IsOn false shows the switch2 image and targets a left margin of -27; true shows the
        /// switch image and targets a zero margin. Example: turning off from margin 0 moves the
        /// image 27 units left over 0.2 s.
        /// </summary>
        public void StartAnimation(bool IsOn,Image buttonImage)
        {
            _buttonImage = buttonImage;
            _buttonImage.RegisterName("sliderAnimation", _buttonImage);
            if (!IsOn) 
            {
                buttonImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/OtherImage/switch2.png"));

                sourceThick = _buttonImage.Margin;
                targetThick =new Thickness(-27,0,0,0) ;

            }
            else
            {
                buttonImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/OtherImage/switch.png")); 

                sourceThick = _buttonImage.Margin;
                targetThick = new Thickness(0);
            }
            ThicknessAnimationUsingKeyFrames a = new ThicknessAnimationUsingKeyFrames();
            EasingThicknessKeyFrame frame = null;
            CircleEase ef = new CircleEase();
            // A single key frame at 0.2 s with circle easing; with no frame at time zero, the
            // animation starts from the current Margin value.
            frame = new EasingThicknessKeyFrame(targetThick, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2)));
            frame.EasingFunction = ef;
            a.KeyFrames.Add(frame);
            Storyboard.SetTargetProperty(a, new PropertyPath(FrameworkElement.MarginProperty));
            storyboard = new Storyboard();
            storyboard.Children.Add(a);
            storyboard.Completed += new EventHandler(storyboard_Completed);
            // SnapshotAndReplace starts from the value an earlier animation had reached, and the
            // true argument makes the storyboard controllable, so Pause and Remove work on it in
            // storyboard_Completed.
            storyboard.Begin(_buttonImage, HandoffBehavior.SnapshotAndReplace, true);
            _buttonImage.UnregisterName("sliderAnimation");
        }

        void storyboard_Completed(object sender, EventArgs e)
        {
            if (storyboard != null)
            {
                // Removing the storyboard returns Margin to its base value, so the target is
                // assigned directly afterwards to keep the image where the animation left it.
                storyboard.Pause(_buttonImage);
                storyboard.Remove(_buttonImage);
                storyboard = new Storyboard();
                ClockGroup cp = sender as ClockGroup;
                if (cp.CurrentState == ClockState.Stopped)
                {
                    _buttonImage.Margin = targetThick;
                    // Listeners receive the final margin; the null check skips raising when nobody
                    // has subscribed.
                    if (_animationCompleted != null) { _animationCompleted(targetThick); }
                    storyboard = null;
                    GC.Collect();
                }
            }
        }
    }
}
