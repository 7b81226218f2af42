/*
 * Slides a WPF Border up or down by animating only the Top of its Margin, using one eased keyframe
 * that lasts 0.7 seconds. One shared instance comes from CreateInstence, and MainBorder must be
 * set before either animation method does anything. Each open or close call stores the start and
 * end margins in fields, builds a new Storyboard and attaches a completion handler. When that
 * handler sees a Stopped clock, it writes the end margin into the Border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanUI.Animation
{
    public class MenuSliderAnimation
    {
        /// <summary>
        /// Top margin values for the closed position (-227) and the open position (70); Left, Right
        /// and Bottom are copied from the current margin.
        /// </summary>
        double sliderTop = -227;
        double sliderBottom = 70;

        private System.Windows.Controls.Border _mainBorder;
        /// <summary>
        /// 主界面Border
        /// </summary>
        public System.Windows.Controls.Border MainBorder
        {
            get { return _mainBorder; }
            set { _mainBorder = value; }
        }
        private Storyboard _storyboard;
        Thickness sourceThickness;
        Thickness targetThickness;

        private static MenuSliderAnimation _instence;

        /// <summary>
        /// Returns the existing instance, or makes a new one on the first call or after
        /// ClearDataContent has set it back to null.
        /// </summary>
        public static MenuSliderAnimation CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new MenuSliderAnimation();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        public void OpenMenuAnimation()
        {

            // With no border set, the call does nothing.
            if (MainBorder == null) return;
            // Reading Margin gives the current effective value, so a call made during a running
            // slide starts from where the border is now.
            sourceThickness = MainBorder.Margin;
            targetThickness = new Thickness(MainBorder.Margin.Left, sliderBottom, MainBorder.Margin.Right,
                                                MainBorder.Margin.Bottom);
            MenuStoryboardMethod(sourceThickness, targetThickness, true);
           
        }
        public void CloseMenuAnimation()
        {
            if (MainBorder == null) return;
            sourceThickness = MainBorder.Margin;
            targetThickness = new Thickness(MainBorder.Margin.Left, sliderTop, MainBorder.Margin.Right,
                                              MainBorder.Margin.Bottom);
            MenuStoryboardMethod(sourceThickness, targetThickness, false);
            

        }
        /// <summary>
        /// IsOpen selects the easing mode, EaseOut for opening and EaseIn for closing, and which
        /// completion handler is attached; the key time is the same for both.
        /// </summary>
        private void MenuStoryboardMethod(Thickness sourceThickness, Thickness targetThickness, bool IsOpen)
        {
            // The name stays registered only while Begin runs and is removed right after it.
            MainBorder.RegisterName("menuborder", MainBorder);
            ThicknessAnimationUsingKeyFrames anim = new ThicknessAnimationUsingKeyFrames();
            EasingThicknessKeyFrame keyFrame1 = null;
            CircleEase ce = new CircleEase();
            if (IsOpen)
            {


                keyFrame1 = new EasingThicknessKeyFrame(targetThickness, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.7)));
                ce.EasingMode = EasingMode.EaseOut;


            }
            else
            {
                keyFrame1 = new EasingThicknessKeyFrame(targetThickness, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.7)));
                ce.EasingMode = EasingMode.EaseIn;

            }
            keyFrame1.EasingFunction = ce;
            // Add the keyframe to the animation
            anim.KeyFrames.Add(keyFrame1);
            Storyboard.SetTargetProperty(anim, new PropertyPath(FrameworkElement.MarginProperty));
            _storyboard = new Storyboard();
            _storyboard.Children.Add(anim);
            if (IsOpen) { _storyboard.Completed += this.Open_storyboard_Completed; }
            else _storyboard.Completed += this.Close_storyboard_Completed;
            // SnapshotAndReplace starts from the current animated value and replaces any running
            // margin animation; the final true makes the storyboard controllable, which the later
            // Pause and Remove calls need.
            _storyboard.Begin(MainBorder, HandoffBehavior.SnapshotAndReplace, true);
            MainBorder.UnregisterName("menuborder");

        }

        private void Open_storyboard_Completed(object sender, EventArgs e)
        {
            _storyboard.Remove(MainBorder);
            _storyboard = new Storyboard();
            // sender is the storyboard's clock; the margin is written only when that clock reports
            // Stopped.
            ClockGroup clock = (sender as ClockGroup);
            if (clock.CurrentState == ClockState.Stopped)
            {
                // Remove has already taken away the animated value, so this assignment holds the
                // border at its end position.
                MainBorder.Margin = targetThickness;
                _storyboard = null;
                GC.Collect();
            }
        }
        private void Close_storyboard_Completed(object sender, EventArgs e)
        {

            // Follows the opening handler, with a Pause added before Remove.
            _storyboard.Pause(MainBorder);
            _storyboard.Remove(MainBorder);
            _storyboard = new Storyboard();
            ClockGroup clock = (sender as ClockGroup);
            if (clock.CurrentState == ClockState.Stopped)
            {
                MainBorder.Margin = targetThickness;
                
                _storyboard = null;
                GC.Collect();
            }
            
            
        }

        /// <summary>
        /// After this, the next CreateInstence call returns a new object whose MainBorder is not
        /// set.
        /// </summary>
        public void ClearDataContent()
        {
            this.MainBorder = null;
            _instence = null;
        }

        
    }
}
