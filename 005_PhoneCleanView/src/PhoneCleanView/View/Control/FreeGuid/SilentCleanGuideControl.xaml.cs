/*
 * Drives a looping idle animation: deviceImg bobs up and down by animating its top margin, while
 * three images (boImg, bo1Img, bo2Img) grow from 0.2 to full scale as they fade out.
 * StartAnimation and the two float Completed handlers form one loop that swings the margin between
 * top 70 and top 22 every 2 seconds, and each pass also restarts the first pulse. Two one-shot
 * DispatcherTimers stagger the second and third pulses by 1 second each, and every pulse
 * storyboard rebuilds and restarts itself from its own Completed handler. StopAllAnimation ends
 * the loops by stopping everything and nulling the fields, which the Completed handlers test
 * before rebuilding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PhoneCleanView.View.Control.FreeGuid
{
    /// <summary>
    /// SilentCleanGuideControl.xaml 的交互逻辑
    /// </summary>
    public partial class SilentCleanGuideControl : UserControl
    {
        /// <summary>
        /// Moves deviceImg's margin down to top 70; kept across cycles and refilled by
        /// StartAnimation, so its Children must be cleared before each refill.
        /// </summary>
        private Storyboard deviceFloatDownAnimation;
        /// <summary>
        /// Moves deviceImg's margin back to top 22; started only from the down storyboard's
        /// Completed handler.
        /// </summary>
        private Storyboard deviceFloatUpAnimation;
        /// <summary>
        /// Pulse storyboards for boImg, bo1Img and bo2Img in that order; a null field tells the
        /// matching Completed handler to stop looping.
        /// </summary>
        private Storyboard expand_circularbg_storyboard;
        private Storyboard expand_circularbg_storyboard2;
        private Storyboard expand_circularbg_storyboard3;
        /// <summary>
        /// One-shot 1-second delays: timer starts the bo1Img pulse, and its tick arms timer1, which
        /// starts the bo2Img pulse, giving a 0, 1, 2 second stagger.
        /// </summary>
        private DispatcherTimer timer;
        private DispatcherTimer timer1;
        public SilentCleanGuideControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Loaded handler that starts the float loop, which in turn starts the pulse chain.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.StartAnimation();
        }

        /// <summary>
        /// Can be called at any time, even twice, since each part is null-checked. Timers are
        /// stopped and unhooked first so no pending tick starts a new pulse after this returns.
        /// Each storyboard is stopped on the same element it was begun on, which Stop needs for a
        /// storyboard begun as controllable. Nulling the five storyboard fields at the end makes
        /// any later Completed callback return at once instead of rebuilding its animation.
        /// </summary>
        public void StopAllAnimation()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Tick -= timer_Tick;
                this.timer = null;
            }
            if (this.timer1 != null)
            {
                this.timer1.Stop();
                this.timer1.Tick -= timer1_Tick;
                this.timer1 = null;
            }
            if (this.deviceFloatDownAnimation != null)
            {
                this.deviceFloatDownAnimation.Stop(this.deviceImg);
                this.deviceFloatDownAnimation.Children.Clear();
            }
            if (this.deviceFloatUpAnimation != null)
            {
                this.deviceFloatUpAnimation.Stop(this.deviceImg);
                this.deviceFloatUpAnimation.Children.Clear();
            }
            if (this.expand_circularbg_storyboard != null)
            {
                this.expand_circularbg_storyboard.Stop(this.boImg);
                this.expand_circularbg_storyboard.Children.Clear();
            }
            if (this.expand_circularbg_storyboard2 != null)
            {
                this.expand_circularbg_storyboard2.Stop(this.bo1Img);
                this.expand_circularbg_storyboard2.Children.Clear();
            }
            if (this.expand_circularbg_storyboard3 != null)
            {
                this.expand_circularbg_storyboard3.Stop(this.bo2Img);
                this.expand_circularbg_storyboard3.Children.Clear();
            }
            // With every field null again, a later StartAnimation call builds all storyboards and
            // timers from scratch.
            this.deviceFloatDownAnimation = null;
            this.deviceFloatUpAnimation = null;
            this.expand_circularbg_storyboard=null;
            this.expand_circularbg_storyboard2=null;
            this.expand_circularbg_storyboard3 = null;
        }

        /// <summary>
        /// First half of the float loop. The down storyboard is created once and then reused;
        /// deviceFloatAnimation_Completed clears its Children and removes its handler, so each
        /// later pass here adds the only animation and the only subscription.
        /// </summary>
        private void StartAnimation()
        {
            if (this.deviceFloatDownAnimation == null)
            {
                this.deviceFloatDownAnimation = new Storyboard();
            }
            if (this.deviceFloatDownAnimation != null)
            {
                // Only To and Duration are given, so the margin moves from its current value: on
                // the first pass from whatever margin deviceImg has, later from top 22 to top 70
                // over 2 seconds.
                ThicknessAnimation deviceFloatAnimation = new ThicknessAnimation(new Thickness(0, 70, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(deviceFloatAnimation, this.deviceImg);
                Storyboard.SetTargetProperty(deviceFloatAnimation, new PropertyPath(Border.MarginProperty));
                deviceFloatDownAnimation.Children.Add(deviceFloatAnimation);
                this.deviceFloatDownAnimation.Completed += deviceFloatAnimation_Completed;
                // The controllable begin lets StopAllAnimation stop it on deviceImg;
                // SnapshotAndReplace takes the current animated margin as the start and drops the
                // previous margin animation.
                deviceImg.BeginStoryboard(deviceFloatDownAnimation, HandoffBehavior.SnapshotAndReplace, true);

                // Runs on every pass, so every 4 seconds (2 down plus 2 up) the boImg pulse is
                // restarted with a new storyboard and the 1-second timer chain starts again.
                ExpandContinueBoImage();
            }
        }

        /// <summary>
        /// Second half of the float loop: returns at once if StopAllAnimation has nulled the field,
        /// otherwise empties the down storyboard for reuse and floats deviceImg from top 70 back to
        /// top 22 over 2 seconds.
        /// </summary>
        private void deviceFloatAnimation_Completed(object sender, EventArgs e)
        {
            if (this.deviceFloatDownAnimation == null)
            {
                return;
            }
            if (this.deviceFloatDownAnimation != null)
            {
                // The handler is removed because StartAnimation adds it again on every pass; left
                // attached, subscriptions would pile up and start the up float more than once per
                // completion.
                this.deviceFloatDownAnimation.Completed -= deviceFloatAnimation_Completed;
                this.deviceFloatDownAnimation.Children.Clear();
            }

            if (this.deviceFloatUpAnimation == null)
            {
                this.deviceFloatUpAnimation = new Storyboard();
            }
            if (this.deviceFloatUpAnimation != null)
            {
                ThicknessAnimation deviceFloatAnimation = new ThicknessAnimation(new Thickness(0, 22, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(deviceFloatAnimation, this.deviceImg);
                Storyboard.SetTargetProperty(deviceFloatAnimation, new PropertyPath(Border.MarginProperty));
                deviceFloatUpAnimation.Children.Add(deviceFloatAnimation);
                this.deviceFloatUpAnimation.Completed += deviceFloatUpAnimation_Completed;
                deviceImg.BeginStoryboard(deviceFloatUpAnimation, HandoffBehavior.SnapshotAndReplace, true);
            }
        }

        /// <summary>
        /// Closes the float loop: after the up float ends, its storyboard is emptied and unhooked
        /// for reuse and StartAnimation begins the next downward pass. A null field, set by
        /// StopAllAnimation, breaks the loop here.
        /// </summary>
        private void deviceFloatUpAnimation_Completed(object sender, EventArgs e)
        {
            if (this.deviceFloatUpAnimation == null)
            {
                return;
            }
            if (this.deviceFloatUpAnimation != null)
            {
                this.deviceFloatUpAnimation.Completed -= deviceFloatUpAnimation_Completed;
                this.deviceFloatUpAnimation.Children.Clear();
            }
            this.StartAnimation();
        }


        /// <summary>
        /// Starts the first pulse on boImg and arms timer to start the second one 1 second later.
        /// </summary>
        private void ExpandContinueBoImage()
        {
            boImg.Opacity = 1;
            expand_circularbg_storyboard = new Storyboard();
            if (expand_circularbg_storyboard != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                // From and To are both fixed, so each run starts at 0.2 scale wherever the last
                // one stopped; linearly, at 1 second the scale is 0.2 + 0.8 × 0.5 = 0.6. The path
                // resolves only if boImg's RenderTransform exposes ScaleX, such as a
                // ScaleTransform.
                Storyboard.SetTarget(delScaleXAni, boImg);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, boImg);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                // Runs alongside the scale animations over the same 2 seconds, so the ring reaches
                // opacity 0 just as it reaches full size; at 1 second it is at opacity 0.5.
                Storyboard.SetTarget(backAni, boImg);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard.Children.Add(backAni);

                // expand_circularbg_storyboard_Completed restarts this pulse, so boImg repeats
                // every 2 seconds until the field is nulled.
                expand_circularbg_storyboard.Completed += expand_circularbg_storyboard_Completed;

                boImg.BeginStoryboard(expand_circularbg_storyboard, HandoffBehavior.SnapshotAndReplace, true);
            }

            // A DispatcherTimer ticks on the UI thread, so timer_Tick can touch bo1Img directly.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
        }
        /// <summary>
        /// Acts as a one-shot: the timer is stopped, unhooked and released before anything else, so
        /// this body runs once per arming. It then starts the bo1Img pulse 1 second behind boImg
        /// and arms timer1 for the bo2Img pulse another second later.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= timer_Tick;
                timer = null;
            }

            bo1Img.Opacity = 1;
            expand_circularbg_storyboard2 = new Storyboard();
            if (expand_circularbg_storyboard2 != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleXAni, bo1Img);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard2.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, bo1Img);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard2.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(backAni, bo1Img);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard2.Children.Add(backAni);

                expand_circularbg_storyboard2.Completed += expand_bo_storyboard2_Completed;

                // Same 2-second pulse as boImg; with the 1-second offset, the two rings run half a
                // cycle apart in scale and fade.
                bo1Img.BeginStoryboard(expand_circularbg_storyboard2, HandoffBehavior.SnapshotAndReplace, true);
            }
            timer1 = new DispatcherTimer();
            timer1.Interval = TimeSpan.FromSeconds(1);
            timer1.Tick += timer1_Tick;
            timer1.Start();
        }

        /// <summary>
        /// One-shot like timer_Tick: releases timer1 and starts the third pulse on bo2Img, 2
        /// seconds after boImg's; no further timer is armed here.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (timer1 != null)
            {
                timer1.Stop();
                timer1.Tick -= timer1_Tick;
                timer1 = null;
            }

            bo2Img.Opacity = 1;
            expand_circularbg_storyboard3 = new Storyboard();
            if (expand_circularbg_storyboard3 != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleXAni, bo2Img);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard3.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, bo2Img);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard3.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(backAni, bo2Img);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard3.Children.Add(backAni);

                expand_circularbg_storyboard3.Completed += expand_circularbg_storyboard3_Completed;

                bo2Img.BeginStoryboard(expand_circularbg_storyboard3, HandoffBehavior.SnapshotAndReplace, true);
            }
        }

        /// <summary>
        /// Loops the boImg pulse: returns at once after StopAllAnimation has nulled the field,
        /// otherwise empties the same storyboard, rebuilds its three animations and begins it
        /// again.
        /// </summary>
        private void expand_circularbg_storyboard_Completed(object sender, EventArgs e)
        {
            if (expand_circularbg_storyboard == null)
            {
                return;
            }
            if (expand_circularbg_storyboard != null)
            {
                expand_circularbg_storyboard.Children.Clear();
                // Removing the handler before adding it back below keeps a single subscription; a
                // doubled handler would rebuild the pulse twice per completion and stack
                // animations on the reused storyboard.
                expand_circularbg_storyboard.Completed -= expand_circularbg_storyboard_Completed;
            }

            if (expand_circularbg_storyboard == null)
            {
                expand_circularbg_storyboard = new Storyboard();
            }
            boImg.Opacity = 1;
            if (expand_circularbg_storyboard != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleXAni, boImg);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, boImg);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(backAni, boImg);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard.Children.Add(backAni);

                expand_circularbg_storyboard.Completed += expand_circularbg_storyboard_Completed;

                boImg.BeginStoryboard(expand_circularbg_storyboard, HandoffBehavior.SnapshotAndReplace, true);
            }
        }
        /// <summary>
        /// Loops the bo1Img pulse the same way, reusing expand_circularbg_storyboard2 after
        /// clearing it, and stops once StopAllAnimation has nulled the field.
        /// </summary>
        private void expand_bo_storyboard2_Completed(object sender, EventArgs e)
        {
            if (expand_circularbg_storyboard2 == null)
            {
                return;
            }
            if (expand_circularbg_storyboard2 != null)
            {
                expand_circularbg_storyboard2.Children.Clear();
                expand_circularbg_storyboard2.Completed -= expand_bo_storyboard2_Completed;
            }
            bo1Img.Opacity = 1;
            if (expand_circularbg_storyboard2 != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleXAni, bo1Img);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard2.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, bo1Img);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard2.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(backAni, bo1Img);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard2.Children.Add(backAni);

                expand_circularbg_storyboard2.Completed += expand_bo_storyboard2_Completed;

                bo1Img.BeginStoryboard(expand_circularbg_storyboard2, HandoffBehavior.SnapshotAndReplace, true);
            }

        }

        /// <summary>
        /// Loops the bo2Img pulse; unlike the other two, it unhooks the finished storyboard and
        /// starts a freshly created one rather than reusing it.
        /// </summary>
        private void expand_circularbg_storyboard3_Completed(object sender, EventArgs e)
        {
            if (expand_circularbg_storyboard3 == null)
            {
                return;
            }
            if (expand_circularbg_storyboard3 != null)
            {
                expand_circularbg_storyboard3.Children.Clear();
                expand_circularbg_storyboard3.Completed -= expand_circularbg_storyboard3_Completed;
            }

            if (expand_circularbg_storyboard2 == null)
            {
                expand_circularbg_storyboard2 = new Storyboard();
            }
            bo2Img.Opacity = 1;
            // The new instance replaces the field, so StopAllAnimation stops the storyboard
            // currently running on bo2Img.
            expand_circularbg_storyboard3 = new Storyboard();
            if (expand_circularbg_storyboard3 != null)
            {
                //1.scaleX
                DoubleAnimation delScaleXAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleXAni, bo2Img);
                Storyboard.SetTargetProperty(delScaleXAni, new PropertyPath("RenderTransform.ScaleX"));
                expand_circularbg_storyboard3.Children.Add(delScaleXAni);
                //2.scaleY
                DoubleAnimation delScaleYAni = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(delScaleYAni, bo2Img);
                Storyboard.SetTargetProperty(delScaleYAni, new PropertyPath("RenderTransform.ScaleY"));
                expand_circularbg_storyboard3.Children.Add(delScaleYAni);

                //3
                DoubleAnimation backAni = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(backAni, bo2Img);
                Storyboard.SetTargetProperty(backAni, new PropertyPath(UIElement.OpacityProperty));
                expand_circularbg_storyboard3.Children.Add(backAni);

                expand_circularbg_storyboard3.Completed += expand_circularbg_storyboard3_Completed;

                bo2Img.BeginStoryboard(expand_circularbg_storyboard3, HandoffBehavior.SnapshotAndReplace, true);
            }
        }
    }
}
