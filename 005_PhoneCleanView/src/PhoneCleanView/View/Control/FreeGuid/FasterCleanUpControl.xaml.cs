/*
 * Plays a looping cleanup animation. On load, the brush image slides to a margin of 60,160 over
 * one second. Then the brush and img2 fade out over 0.3 s, and a star cycle starts at the same
 * moment. Each cycle runs as a chain of Completed handlers: start1 and start3 fade in over 1 s,
 * then start2 and start4 fade in over 1 s, then start1 and start3 fade out over 1 s while start2
 * and start4 fade out over 2 s, and the cycle begins again. Every stage keeps its storyboard in a
 * field that is built when needed and set to null once the stage is done; StopAllAnimation breaks
 * the chain by clearing those fields and removing the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control.FreeGuid
{
    /// <summary>
    /// FasterCleanUpControl.xaml 的交互逻辑
    /// </summary>
    public partial class FasterCleanUpControl : UserControl
    {
        /// <summary>
        /// Each storyboard field is null while its stage is not running. It is created on demand,
        /// given one animation, and reset to null when the stage ends, so the next cycle gets a
        /// fresh storyboard instead of piling extra animations and Completed subscriptions onto an
        /// old one.
        /// </summary>
        private Storyboard brushDownStoryboar;
        private Storyboard brushDispearStoryboar;
        private Storyboard Img2DidapearStoryboard;
        /// <summary>
        /// apearStart1 and apearStart2 fade in start1 and start3, apearStart3 and apearStart4 fade
        /// in start2 and start4, and the disapear fields fade the same elements back out.
        /// </summary>
        private Storyboard apearStart1;
        private Storyboard apearStart2;
        private Storyboard apearStart3;
        private Storyboard apearStart4;
        private Storyboard disapearStart1;
        private Storyboard disapearStart2;
        private Storyboard disapearStart3;
        private Storyboard disapearStart4;

        public FasterCleanUpControl()
        {
            InitializeComponent();
        }

        void UserControl_Loaded(object sender,RoutedEventArgs e)
        {
            // Every Loaded event starts the whole sequence again from the brush stage.
            RoatoteBrush();
        }

        private void RoatoteBrush()
        {
            if (brushDownStoryboar == null)
            {
                this.brushDownStoryboar = new Storyboard();
            }
            // The margin animation has only a To value, so it runs from the brush's current margin
            // to left 60, top 160 over one second.
            ThicknessAnimation aniTheck = new ThicknessAnimation(new Thickness(60, 160, 0, 0), new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniTheck, this.brushImg);
            Storyboard.SetTargetProperty(aniTheck, new PropertyPath(MarginProperty));
            this.brushDownStoryboar.Children.Add(aniTheck);
            // This storyboard is the only one that can start the fade stage.
            this.brushDownStoryboar.Completed += brushDownStoryboar_Completed;
            this.brushImg.BeginStoryboard(this.brushDownStoryboar);
        }

        void brushDownStoryboar_Completed(object sender, EventArgs e)
        {
            if (this.brushDownStoryboar != null)
            {
                // Clearing the storyboard, unsubscribing and setting the field to null let a later
                // RoatoteBrush call build a new storyboard with a single animation and a single
                // handler.
                this.brushDownStoryboar.Children.Clear();
                this.brushDownStoryboar.Completed -= brushDownStoryboar_Completed;
                this.brushDownStoryboar = null;
            }
            if (this.brushDispearStoryboar == null)
            {
                this.brushDispearStoryboar = new Storyboard();
            }
            DoubleAnimation aniDis = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(aniDis, this.brushImg);
            Storyboard.SetTargetProperty(aniDis, new PropertyPath(OpacityProperty));
            this.brushDispearStoryboar.Children.Add(aniDis);
            this.brushImg.BeginStoryboard(this.brushDispearStoryboar);

            if (this.Img2DidapearStoryboard == null)
            {
                this.Img2DidapearStoryboard = new Storyboard();
            }
            DoubleAnimation aniDis2 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(aniDis2, this.img2);
            Storyboard.SetTargetProperty(aniDis2, new PropertyPath(OpacityProperty));
            this.Img2DidapearStoryboard.Children.Add(aniDis2);
            // Only img2's fade has a Completed handler. Both fades last 0.3 s and start together,
            // so that one handler releases both storyboards.
            this.Img2DidapearStoryboard.Completed += Img2DidapearStoryboard_Completed;
            this.img2.BeginStoryboard(this.Img2DidapearStoryboard);
            // The star cycle starts right away and overlaps the 0.3 s fade; it does not wait for
            // the fade to finish.
            ApearStart();
        }

        void Img2DidapearStoryboard_Completed(object sender, EventArgs e)
        {
            // Runs after img2 fades out and drops both 0.3 s fade storyboards. It depends on
            // brushDispearStoryboar still being set when this handler runs.
            this.brushDispearStoryboar.Children.Clear();
            this.brushDispearStoryboar = null;
            this.Img2DidapearStoryboard.Children.Clear();
            this.Img2DidapearStoryboard = null;
        }
        /// <summary>
        /// 停止所有动画 该方法公布为外联方法
        /// </summary>
        public void StopAllAnimation()
        {
            // Only apearStart2, apearStart4 and disapearStart4 carry the handlers that move the
            // cycle forward, so unsubscribing those three stops it from advancing.
            if (this.apearStart1 != null)
            {
                this.apearStart1.Children.Clear();
            }
            if (this.apearStart2 != null)
            {
                this.apearStart2.Children.Clear();
                this.apearStart2.Completed -= apearStart2_Completed;
            }
            if (this.apearStart3 != null)
            {
                this.apearStart3.Children.Clear();
            }
            if (this.apearStart4 != null)
            {
                this.apearStart4.Children.Clear();
                this.apearStart4.Completed -= apearStart4_Completed;
            }
            if (this.disapearStart1 != null)
            {
                disapearStart1.Children.Clear();
            }
            if (this.disapearStart2 != null)
            {
                disapearStart2.Children.Clear();
            }
            if (this.disapearStart3 != null)
            {
                disapearStart3.Children.Clear();
            }
            if (this.disapearStart4 != null)
            {
                disapearStart4.Children.Clear();
                disapearStart4.Completed -= disapearStart4_Completed;
            }
            // Setting the fields to null also makes the null guards in the Completed handlers
            // return early if one of them still fires.
            this.apearStart1 = null;
            this.apearStart2 = null;
            this.apearStart3 = null;
            this.apearStart4 = null;
            this.disapearStart1 = null;
            this.disapearStart2 = null;
            this.disapearStart3 = null;
            this.disapearStart4 = null;
        }

        private void ApearStart()
        {
            if (this.apearStart1 == null)
            {
                this.apearStart1 = new Storyboard();
            }
            // Fades start1 to full opacity over one second. apearStart2 below does the same for
            // start3 in parallel, so start1 and start3 appear together.
            DoubleAnimation aniAp = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp, this.start1);
            Storyboard.SetTargetProperty(aniAp, new PropertyPath(OpacityProperty));
            this.apearStart1.Children.Add(aniAp);
            this.start1.BeginStoryboard(this.apearStart1);
            if (this.apearStart2 == null)
            {
                this.apearStart2 = new Storyboard();
            }
            DoubleAnimation aniAp2 = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp2, this.start3);
            Storyboard.SetTargetProperty(aniAp2, new PropertyPath(OpacityProperty));
            this.apearStart2.Children.Add(aniAp2);
            // Only the start3 fade moves the cycle on. Since both fades last 1 s, its completion
            // marks the end of the first pair.
            this.apearStart2.Completed += apearStart2_Completed;
            this.start3.BeginStoryboard(this.apearStart2);
        }

        void apearStart2_Completed(object sender, EventArgs e)
        {
            // If the field is null, StopAllAnimation has run, so the cycle stops here.
            if (this.apearStart2 == null)
            {
                return;
            }
            if (this.apearStart3 == null)
            {
                this.apearStart3 = new Storyboard();
            }
            // The second pair, start2 and start4, fades in over one second, starting when start1
            // and start3 have finished.
            DoubleAnimation aniAp3 = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp3, this.start2);
            Storyboard.SetTargetProperty(aniAp3, new PropertyPath(OpacityProperty));
            this.apearStart3.Children.Add(aniAp3);
            this.start2.BeginStoryboard(this.apearStart3);
            if (this.apearStart4 == null)
            {
                this.apearStart4 = new Storyboard();
            }
            DoubleAnimation aniAp4 = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp4, this.start4);
            Storyboard.SetTargetProperty(aniAp4, new PropertyPath(OpacityProperty));
            this.apearStart4.Children.Add(aniAp4);
            // The end of the start4 fade-in, about 2 s into the cycle, triggers the fade-out
            // stage.
            this.apearStart4.Completed += apearStart4_Completed;
            this.start4.BeginStoryboard(this.apearStart4);
        }

        void apearStart4_Completed(object sender, EventArgs e)
        {
            if (this.apearStart4 == null)
            {
                return;
            }
            // Every fade-in storyboard is released here, so the next ApearStart call builds new
            // ones with a single animation each.
            if (this.apearStart1 != null)
            {
                this.apearStart1.Children.Clear();
                this.apearStart1 = null;
            }
            if (this.apearStart2 != null)
            {
                this.apearStart2.Children.Clear();
                this.apearStart2 = null;
            }
            if (this.apearStart3 != null)
            {
                this.apearStart3.Children.Clear();
                this.apearStart3 = null;
            }
            if (this.apearStart4 != null)
            {
                this.apearStart4.Children.Clear();
                this.apearStart4.Completed -= apearStart4_Completed;
                this.apearStart4 = null;
            }
            if (this.disapearStart1 == null)
            {
                this.disapearStart1 = new Storyboard();
            }
            // Fades start1 out over 1 s; disapearStart2 does the same for start3.
            DoubleAnimation aniAp5 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp5, this.start1);
            Storyboard.SetTargetProperty(aniAp5, new PropertyPath(OpacityProperty));
            this.disapearStart1.Children.Add(aniAp5);
            this.start2.BeginStoryboard(this.disapearStart1);

            if (this.disapearStart2 == null)
            {
                this.disapearStart2 = new Storyboard();
            }
            DoubleAnimation aniAp6 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(aniAp6, this.start3);
            Storyboard.SetTargetProperty(aniAp6, new PropertyPath(OpacityProperty));
            this.disapearStart2.Children.Add(aniAp6);
            this.start3.BeginStoryboard(this.disapearStart2);

            if (this.disapearStart3 == null)
            {
                this.disapearStart3 = new Storyboard();
            }
            // start2 and start4 fade out over 2 s, so they stay visible one second longer than
            // start1 and start3.
            DoubleAnimation aniAp7 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(2)));
            Storyboard.SetTarget(aniAp7, this.start2);
            Storyboard.SetTargetProperty(aniAp7, new PropertyPath(OpacityProperty));
            this.disapearStart3.Children.Add(aniAp7);
            this.start2.BeginStoryboard(this.disapearStart3);

            if (this.disapearStart4 == null)
            {
                this.disapearStart4 = new Storyboard();
            }
            DoubleAnimation aniAp8 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(2)));
            Storyboard.SetTarget(aniAp8, this.start4);
            Storyboard.SetTargetProperty(aniAp8, new PropertyPath(OpacityProperty));
            this.disapearStart4.Children.Add(aniAp8);
            // disapearStart4 has the longest fade-out and carries the only handler, so the next
            // cycle starts when every star is gone. Example: fade-ins at t=0 and t=1, fade-outs
            // from t=2 to t=3 and t=4, restart at t=4.
            this.disapearStart4.Completed += disapearStart4_Completed;
            this.start4.BeginStoryboard(this.disapearStart4);
        }

        void disapearStart4_Completed(object sender, EventArgs e)
        {
            // A null field means StopAllAnimation ran, so no new cycle is started.
            if (this.disapearStart4 == null)
            {
                return;
            }

            if (this.disapearStart1 != null)
            {
                this.disapearStart1.Children.Clear();
            }
            if (this.disapearStart2 != null)
            {
                this.disapearStart2.Children.Clear();
            }
            if (this.disapearStart3 != null)
            {
                this.disapearStart3.Children.Clear();
            }
            if (this.disapearStart4 != null)
            {
                this.disapearStart4.Children.Clear();
                this.disapearStart4.Completed -= disapearStart4_Completed;
            }
            this.disapearStart1 = null;
            this.disapearStart2 = null;
            this.disapearStart3 = null;
            this.disapearStart4 = null;
            // Calling ApearStart again after all four fields are reset is what makes the animation
            // loop with no end.
            ApearStart();
        }
    }
}
