/*
 * Drives the animations of a WPF control shown while a backup is restored, and once loaded hands
 * the control to its RestoreBackupViewModel and starts the restore. A sliding progress panel
 * repeats forever. The image sequence and the two detection sequences are chains: each
 * storyboard's Completed handler builds and starts the next step, and the last step calls the
 * first again. Every storyboard is kept in a field, created on first use and reused, so its
 * Completed handler is attached once. Stop methods remove a storyboard from its element and set
 * the field to null, so the next start builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneCleanView.ViewModel.Control;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// RestoreBackupControl.xaml 的交互逻辑
    /// </summary>
    public partial class RestoreBackupControl : UserControl
    {
        /// <summary>
        /// Null until StartAnimation first runs, and null again after StopAnimation or
        /// RemoveProgressAnimation; the stop methods check it to tell whether a progress animation
        /// is live.
        /// </summary>
        private Storyboard processBar_storyboard = null;
        public RestoreBackupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF raises Loaded each time the control enters the visual tree, so this method can run
        /// more than once for one instance.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null when DataContext is unset or of another type; then
            // RestoreBackupData is not called, but both animations below still start.
            RestoreBackupViewModel vm = this.DataContext as RestoreBackupViewModel;
            if (vm != null)
            {
                // Assigned before RestoreBackupData runs, so anything that reads
                // restoreBackupInstance during that call already sees this control and can use its
                // public start and stop methods.
                vm.restoreBackupInstance = this;
                vm.RestoreBackupData();
            }
            StartAnimation();
            StartRestoreImageAnimation();
        }


        #region 进度条动画
        /// <summary>
        /// Slides panelProgress in from the left by animating its left margin from -330 to 0 over
        /// 12 seconds. With the forever repeat, the panel jumps back to -330 and slides again every
        /// 12 seconds.
        /// </summary>
        private void StartAnimation()
        {
            if (processBar_storyboard == null)
            {
                processBar_storyboard = new Storyboard();
            }
            ThicknessAnimation animation = new ThicknessAnimation();
            animation.From = new Thickness(-330, 0, 0, 0);
            animation.To = new Thickness(0);

            animation.Duration = TimeSpan.FromSeconds(12);

            Storyboard.SetTarget(animation, panelProgress);
            Storyboard.SetTargetProperty(animation, new PropertyPath(WrapPanel.MarginProperty));
            processBar_storyboard.Children.Add(animation);
            processBar_storyboard.RepeatBehavior = RepeatBehavior.Forever; //无限循环
            // The last argument begins the storyboard as controllable, which the Pause and Remove
            // calls in StopAnimation and RemoveProgressAnimation need. SnapshotAndReplace drops
            // any clock already running on Margin.
            panelProgress.BeginStoryboard(processBar_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Pauses, then removes the progress storyboard; removing clears the animated Margin, so
        /// panelProgress falls back to its base margin. Any exception from either call is
        /// swallowed. The field ends as null, so StartAnimation creates a new storyboard next time.
        /// </summary>
        public void StopAnimation()
        {
            if (processBar_storyboard != null)
            {
                try
                {
                    processBar_storyboard.Pause(panelProgress);
                    processBar_storyboard.Remove(panelProgress);//这样才能停住
                    processBar_storyboard = new Storyboard();
                    processBar_storyboard = null;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Widens progressBorder only when the requested width is at least its current rendered
        /// width, so a smaller value is ignored and the bar never shrinks. For example, with
        /// ActualWidth 100, a value of 123.456 sets Width to 123.46, while 90 leaves it unchanged.
        /// </summary>
        public void MoveProgressAnimation(double toValue)
        {
            if (toValue >= progressBorder.ActualWidth)//动画
            {
                progressBorder.Width = Math.Round(toValue, 2);
            }
        }

        /// <summary>
        /// Same as StopAnimation but without the pause or the exception guard, so an exception from
        /// Remove reaches the caller.
        /// </summary>
        public void RemoveProgressAnimation()
        {
            if (processBar_storyboard != null)
            {
                processBar_storyboard.Remove(panelProgress);//这样才能停住
                processBar_storyboard = null;
            }
        }
        #endregion

        #region 每隔一段时间 底圈 内圈旋转
        #region 底圈
        /// <summary>
        /// Reused across loop rounds; Completed is attached only when the storyboard is created, so
        /// each round fires StartRestoreLightAnimation once.
        /// </summary>
        private Storyboard leftRestoreImgMargin_storyboard = null;

        /// <summary>
        /// First step of the image loop: leftImg moves its left margin from -300 to -180 in 0.8s
        /// while fading from opacity 1 to 0 in 1s. The storyboard therefore completes after 1s, the
        /// length of its longest child.
        /// </summary>
        private void StartRestoreImageAnimation()
        {

            if (leftRestoreImgMargin_storyboard == null)
            {
                leftRestoreImgMargin_storyboard = new Storyboard();
                leftRestoreImgMargin_storyboard.Completed += leftRestoreImgMargin_storyboard_Completed;
            }
            else
            {
                // Clearing drops the previous round's two animations; without it, every round
                // would add two more children to the same storyboard.
                leftRestoreImgMargin_storyboard.Children.Clear();
            }

            // Explicit From values restart the move at -300 and opacity at 1 wherever the fade-in
            // step left leftImg, since SnapshotAndReplace replaces that step's held margin and
            // opacity.
            Thickness fromMargin = new Thickness(-300, -40, 0, 0);
            Thickness toMargin = new Thickness(-180, -40, 0, 0);
            ThicknessAnimation animation = new ThicknessAnimation(fromMargin, toMargin, new Duration(TimeSpan.FromSeconds(0.8)));
            Storyboard.SetTarget(animation, leftImg);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.MarginProperty));

            DoubleAnimation animationDouble = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(animationDouble, leftImg);
            Storyboard.SetTargetProperty(animationDouble, new PropertyPath(Grid.OpacityProperty));

            leftRestoreImgMargin_storyboard.Children.Add(animation);
            leftRestoreImgMargin_storyboard.Children.Add(animationDouble);
            leftImg.BeginStoryboard(leftRestoreImgMargin_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Chains the light-bar step after the image step; this handler is the only link from the
        /// first step to the second.
        /// </summary>
        void leftRestoreImgMargin_storyboard_Completed(object sender, EventArgs e)
        {
            StartRestoreLightAnimation();
        }
        #endregion

        #region 亮条
        private Storyboard lightRestoreImgMargin_storyboard = null;
        private Storyboard leftRestoreImgFadein_storyboard = null;

        /// <summary>
        /// Second step: light fades in within 0.1s while its left margin runs from -100 to 280 over
        /// 1.2s, so this step lasts 1.2s.
        /// </summary>
        public void StartRestoreLightAnimation()
        {
            if (lightRestoreImgMargin_storyboard == null)
            {
                lightRestoreImgMargin_storyboard = new Storyboard();
                lightRestoreImgMargin_storyboard.Completed += lightRestoreImgMargin_storyboard_Completed;
            }
            else
            {
                lightRestoreImgMargin_storyboard.Children.Clear();
            }
            DoubleAnimation animationDouble = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTarget(animationDouble, light);
            Storyboard.SetTargetProperty(animationDouble, new PropertyPath(Grid.OpacityProperty));


            Thickness fromMargin = new Thickness(-100, -52, 0, 0);
            Thickness toMargin = new Thickness(280, -52, 0, 0);
            ThicknessAnimation animation = new ThicknessAnimation(fromMargin, toMargin, new Duration(TimeSpan.FromSeconds(1.2)));
            Storyboard.SetTarget(animation, light);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.MarginProperty));

            lightRestoreImgMargin_storyboard.Children.Add(animationDouble);
            lightRestoreImgMargin_storyboard.Children.Add(animation);
            // Stop releases both properties when the storyboard ends, so light returns to its base
            // opacity and margin until the next round instead of holding opacity 1 at margin 280.
            lightRestoreImgMargin_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            light.BeginStoryboard(lightRestoreImgMargin_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Third step: builds and starts the fade-in storyboard on leftImg, whose Completed handler
        /// returns to StartRestoreImageAnimation and closes the loop. One full round takes 1s +
        /// 1.2s + 1s = 3.2s.
        /// </summary>
        void lightRestoreImgMargin_storyboard_Completed(object sender, EventArgs e)
        {
            if (leftRestoreImgFadein_storyboard == null)
            {
                leftRestoreImgFadein_storyboard = new Storyboard();
                leftRestoreImgFadein_storyboard.Completed += leftRestoreImgFadein_storyboard_Completed;
            }
            else
            {
                leftRestoreImgFadein_storyboard.Children.Clear();
            }
            Thickness fromMargin = new Thickness(360, -40, 0, 0);
            // With a single Thickness, this constructor sets the animation's To value. leftImg
            // therefore moves from its current margin to a left margin of 360 in 0.1s, while its
            // opacity rises from 0 to 1 over 1s.
            ThicknessAnimation animation = new ThicknessAnimation(fromMargin, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTarget(animation, leftImg);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.MarginProperty));

            DoubleAnimation animationDouble = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(animationDouble, leftImg);
            Storyboard.SetTargetProperty(animationDouble, new PropertyPath(Grid.OpacityProperty));

            leftRestoreImgFadein_storyboard.Children.Add(animation);
            leftRestoreImgFadein_storyboard.Children.Add(animationDouble);
            leftImg.BeginStoryboard(leftRestoreImgFadein_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }
        void leftRestoreImgFadein_storyboard_Completed(object sender, EventArgs e)
        {
            StartRestoreImageAnimation();
        }

        #endregion

        /// <summary>
        /// Removes all three storyboards of the image loop from their elements and nulls the
        /// fields. The Completed handlers stay on these discarded instances, so a later
        /// StartRestoreImageAnimation builds and wires fresh ones.
        /// </summary>
        public void StopRestoreAnimation()
        {
            if (leftRestoreImgMargin_storyboard != null)
            {
                leftRestoreImgMargin_storyboard.Remove(leftImg);
                leftRestoreImgMargin_storyboard = null;
            }
            if (leftRestoreImgFadein_storyboard != null)
            {
                leftRestoreImgFadein_storyboard.Remove(leftImg);
                leftRestoreImgFadein_storyboard = null;
            }
            if (lightRestoreImgMargin_storyboard != null)
            {
                lightRestoreImgMargin_storyboard.Remove(light);
                lightRestoreImgMargin_storyboard = null;
            }
        }
        #endregion

        #region 中圈 旋转
        /// <summary>
        /// Null until StartRestartAnimation first runs, and null again after StopRestartAnimation.
        /// </summary>
        private Storyboard restartImgAngle_storyboard = null;

        /// <summary>
        /// Spins restart one full turn every 1.2s, repeating forever, so this storyboard never
        /// raises Completed.
        /// </summary>
        public void StartRestartAnimation()
        {
            if (restartImgAngle_storyboard == null)
            {
                restartImgAngle_storyboard = new Storyboard();
            }
            DoubleAnimation animation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.2)));
            // An origin of (0.5, 0.5) makes the rotation turn about the element's centre rather
            // than its top-left corner.
            restart.RenderTransformOrigin = new Point(0.5, 0.5);
            Storyboard.SetTarget(animation, restart);
            // The path resolves only when restart's RenderTransform, set outside this method, has
            // an Angle property, such as a RotateTransform; otherwise beginning the storyboard
            // throws.
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
            restartImgAngle_storyboard.Children.Add(animation);
            restartImgAngle_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            restartImgAngle_storyboard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            restart.BeginStoryboard(restartImgAngle_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        public void StopRestartAnimation()
        {
            if (restartImgAngle_storyboard != null)
            {
                restartImgAngle_storyboard.Remove(restart);
                restartImgAngle_storyboard = null;
            }
        }
        #endregion

        #region 底圈检测图片
        /// <summary>
        /// The left fields hold one storyboard per step of the three-image highlight loop over
        /// detect_1, detect_2 and detect_3. The right fields do the same for detect_right1 and
        /// detect_right2.
        /// </summary>
        private Storyboard detectLeft1Img_storyboard = null;
        private Storyboard detectLeft2Img_storyboard = null;
        private Storyboard detectLeft3Img_storyboard = null;
        private Storyboard detectleft3Fadeout = null;

        private Storyboard detectRight1Img_storyboard = null;
        private Storyboard detectRight2Img_storyboard = null;
        private Storyboard detectRight1Fadein = null;

        /// <summary>
        /// Entering the left loop also starts the right loop, because StartLeftDetect calls
        /// StartRightDetect first.
        /// </summary>
        public void StartDetectAnimation()
        {
            StartLeftDetect();
        }

        /// <summary>
        /// Starts a left round and restarts the right round with it. Both rounds last 0.8s (left 4
        /// × 0.2s, right 0.2s + 0.2s + 0.4s), so the right loop is restarted both by its own last
        /// step and by each new left round.
        /// </summary>
        private void StartLeftDetect()
        {
            StartRightDetect();
            if (detectLeft1Img_storyboard == null)
            {
                detectLeft1Img_storyboard = new Storyboard();
                detectLeft1Img_storyboard.Completed += detectLeftImg_storyboard_Completed;
            }
            else
            {
                detectLeft1Img_storyboard.Children.Clear();
            }

            DoubleAnimation animationDouble1 = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble1, detect_1);
            Storyboard.SetTargetProperty(animationDouble1, new PropertyPath(Grid.OpacityProperty));

            // HoldEnd keeps detect_1 at 0.5 after the step ends, so the dimmed level stays until
            // the fourth step brightens it again.
            detectLeft1Img_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detectLeft1Img_storyboard.Children.Add(animationDouble1);

            detect_1.BeginStoryboard(detectLeft1Img_storyboard);
        }
        /// <summary>
        /// Second left step: detect_2 brightens from 0.5 to 1 in 0.2s and holds there.
        /// </summary>
        void detectLeftImg_storyboard_Completed(object sender, EventArgs e)
        {
            if (detectLeft2Img_storyboard == null)
            {
                detectLeft2Img_storyboard = new Storyboard();
                detectLeft2Img_storyboard.Completed += detectLeft2Img_storyboard_Completed;
            }
            else
            {
                detectLeft2Img_storyboard.Children.Clear();
            }

            DoubleAnimation animationDouble2 = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble2, detect_2);
            Storyboard.SetTargetProperty(animationDouble2, new PropertyPath(Grid.OpacityProperty));
            detectLeft2Img_storyboard.Children.Add(animationDouble2);
            detectLeft2Img_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detect_2.BeginStoryboard(detectLeft2Img_storyboard);
        }

        /// <summary>
        /// Third step passes the highlight on: detect_2 dims to 0.5 while detect_3 brightens to 1,
        /// both in 0.2s. The storyboard is begun on detect_3, but each animation's explicit target
        /// decides which element it changes.
        /// </summary>
        void detectLeft2Img_storyboard_Completed(object sender, EventArgs e)
        {
            if (detectLeft3Img_storyboard == null)
            {
                detectLeft3Img_storyboard = new Storyboard();
                detectLeft3Img_storyboard.Completed += new EventHandler(detectLeft3Img_storyboard_Completed);
            }
            else
            {
                detectLeft3Img_storyboard.Children.Clear();
            }

            DoubleAnimation animationDouble3 = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble3, detect_2);
            Storyboard.SetTargetProperty(animationDouble3, new PropertyPath(Grid.OpacityProperty));

            DoubleAnimation animationDouble2 = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble2, detect_3);
            Storyboard.SetTargetProperty(animationDouble2, new PropertyPath(Grid.OpacityProperty));

            detectLeft3Img_storyboard.Children.Add(animationDouble3);
            detectLeft3Img_storyboard.Children.Add(animationDouble2);
            detectLeft3Img_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detect_3.BeginStoryboard(detectLeft3Img_storyboard);
        }

        /// <summary>
        /// Fourth step hands the highlight back: detect_3 dims and detect_1 brightens. Over one
        /// round, the bright image moves from detect_1 to detect_2 to detect_3 and back to
        /// detect_1, where the next round dims it again.
        /// </summary>
        void detectLeft3Img_storyboard_Completed(object sender, EventArgs e)
        {
            if (detectleft3Fadeout == null)
            {
                detectleft3Fadeout = new Storyboard();
                detectleft3Fadeout.Completed += detectleft3Fadeout_Completed;
            }
            else
            {
                detectleft3Fadeout.Children.Clear();
            }

            DoubleAnimation animationDouble1 = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble1, detect_3);
            Storyboard.SetTargetProperty(animationDouble1, new PropertyPath(Grid.OpacityProperty));

            DoubleAnimation animationDouble3 = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble3, detect_1);
            Storyboard.SetTargetProperty(animationDouble3, new PropertyPath(Grid.OpacityProperty));

            detectleft3Fadeout.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detectleft3Fadeout.Children.Add(animationDouble1);
            detectleft3Fadeout.Children.Add(animationDouble3);
            detect_3.BeginStoryboard(detectleft3Fadeout);
        }

        /// <summary>
        /// Closes the left loop by starting the next round, which also restarts the right loop.
        /// </summary>
        void detectleft3Fadeout_Completed(object sender, EventArgs e)
        {
            StartLeftDetect();
        }

        #endregion

        #region 底圈检测图片
        /// <summary>
        /// First right step: detect_right1 dims from 1 to 0.5 in 0.2s. As in the left loop, each
        /// storyboard is created once with its Completed handler and cleared on reuse.
        /// </summary>
        private void StartRightDetect()
        {
            if (detectRight1Img_storyboard == null)
            {

                detectRight1Img_storyboard = new Storyboard();
                detectRight1Img_storyboard.Completed += detectRight1Img_storyboard_Completed;

            }
            else
            {
                detectRight1Img_storyboard.Children.Clear();
            }

            DoubleAnimation animationDouble1 = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble1, detect_right1);
            Storyboard.SetTargetProperty(animationDouble1, new PropertyPath(Grid.OpacityProperty));

            detectRight1Img_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detectRight1Img_storyboard.Children.Add(animationDouble1);

            detect_right1.BeginStoryboard(detectRight1Img_storyboard);
        }
        /// <summary>
        /// Second right step: detect_right2 brightens from 0.5 to 1 in 0.2s.
        /// </summary>
        void detectRight1Img_storyboard_Completed(object sender, EventArgs e)
        {
            if (detectRight2Img_storyboard == null)
            {
                detectRight2Img_storyboard = new Storyboard();
                detectRight2Img_storyboard.Completed += detectRight2Img_storyboard_Completed;
            }
            else
            {
                detectRight2Img_storyboard.Children.Clear();
            }

            DoubleAnimation animationDouble2 = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationDouble2, detect_right2);
            Storyboard.SetTargetProperty(animationDouble2, new PropertyPath(Grid.OpacityProperty));
            detectRight2Img_storyboard.Children.Add(animationDouble2);
            detectRight2Img_storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detect_right2.BeginStoryboard(detectRight2Img_storyboard);
        }

        /// <summary>
        /// Third right step: detect_right2 dims in 0.2s while detect_right1 brightens over 0.4s.
        /// This storyboard therefore completes after 0.4s, and a whole right round takes 0.8s.
        /// </summary>
        void detectRight2Img_storyboard_Completed(object sender, EventArgs e)
        {
            if (detectRight1Fadein == null)
            {
                detectRight1Fadein = new Storyboard();
                detectRight1Fadein.Completed += detectRight1Fadein_Completed;
            }
            else
            {
                detectRight1Fadein.Children.Clear();
            }

            DoubleAnimation animationRight2 = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(animationRight2, detect_right2);
            Storyboard.SetTargetProperty(animationRight2, new PropertyPath(Grid.OpacityProperty));

            DoubleAnimation animationRight1 = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.4)));
            Storyboard.SetTarget(animationRight1, detect_right1);
            Storyboard.SetTargetProperty(animationRight1, new PropertyPath(Grid.OpacityProperty));

            detectRight1Fadein.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            detectRight1Fadein.Children.Add(animationRight2);
            detectRight1Fadein.Children.Add(animationRight1);
            detect_right1.BeginStoryboard(detectRight1Fadein);
        }

        /// <summary>
        /// Closes the right loop by starting its first step again.
        /// </summary>
        void detectRight1Fadein_Completed(object sender, EventArgs e)
        {
            StartRightDetect();
        }
        #endregion
        public void StopDetectAnimation()
        {


        }
    }
}
