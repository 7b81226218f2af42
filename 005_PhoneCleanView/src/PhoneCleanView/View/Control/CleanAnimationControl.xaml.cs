/*
 * Plays a looping cleaning animation made of two pulsing images and three falling images, driven
 * by WPF storyboards and DispatcherTimers. On Loaded, boImg starts a 2-second grow-and-fade pulse
 * that its Completed handler rebuilds and restarts, and a one-shot timer starts the same kind of
 * pulse on bo1Img one second later. Three repeating timers, at 1.5, 2 and 2.5 seconds, each drop
 * one image from top margin -210 to 70 while fading it out. Unloaded stops every timer and nulls
 * both pulse storyboards, and those null fields keep the Completed handlers from building another
 * cycle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;


namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// Interaction logic for CleanAnimationControl.xaml
    /// </summary>
    public partial class CleanAnimationControl : UserControl
    {
       

        /// <summary>
        /// Shared by the three image animations, each of which replaces it twice per call, so it
        /// only ever holds the latest storyboard begun; the pulse loops use storyboard1 and
        /// storyboard2 instead.
        /// </summary>
        Storyboard  storyboard = new Storyboard();


        public CleanAnimationControl()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Fades img_1 from opacity 1 to 0 while moving its top margin from -210 to 70, which is
        /// 280 units in one second. The two changes are two storyboards begun one after the other,
        /// so they run together. timer1 calls this every 1.5 seconds, and since the animation lasts
        /// one second, each run ends before the next tick.
        /// </summary>
        private void StartimgAnimation1()
        {
            lock (storyboard)
            {
                img_1.Visibility = Visibility.Visible;
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                DoubleAnimation opacity = new DoubleAnimation();
                opacity.Duration = new Duration(TimeSpan.FromSeconds(1));
                opacity.From = 1;
                opacity.To = 0;
                Storyboard.SetTarget(opacity, img_1);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard.Children.Add(opacity);
                // Each storyboard is begun and runs to its end; FillBehavior.Stop then returns the
                // image to its base Opacity and Margin.
                img_1.BeginStoryboard(storyboard);
                // A fresh instance is needed for the margin animation.
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                ThicknessAnimation margin = new ThicknessAnimation();
                margin.Duration = new Duration(TimeSpan.FromSeconds(1));
                margin.From = new Thickness(0, -210, 0, 0);
                margin.To = new Thickness(0, 70, 0, 0);
                Storyboard.SetTarget(margin, img_1);
                Storyboard.SetTargetProperty(margin, new PropertyPath(Image.MarginProperty));
                storyboard.Children.Add(margin);
                img_1.BeginStoryboard(storyboard);
            }
        }

        /// <summary>
        /// Same fall-and-fade as img_1, but with a fixed right margin of -60, so only the top value
        /// moves. It runs once straight from Loaded and then on every 2-second tick of timer2, so
        /// img_2 falls at 0, 2, 4 seconds and so on.
        /// </summary>
        private void StartimgAnimation2()
        {
            lock (storyboard)
            {
                img_2.Visibility = Visibility.Visible;
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                DoubleAnimation opacity = new DoubleAnimation();
                opacity.Duration = new Duration(TimeSpan.FromSeconds(1));
                opacity.From = 1;
                opacity.To = 0;
                Storyboard.SetTarget(opacity, img_2);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard.Children.Add(opacity);
                img_2.BeginStoryboard(storyboard);
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                ThicknessAnimation margin = new ThicknessAnimation();
                margin.Duration = new Duration(TimeSpan.FromSeconds(1));
                margin.From = new Thickness(0, -210, -60, 0);
                margin.To = new Thickness(0, 70, -60, 0);
                Storyboard.SetTarget(margin, img_2);
                Storyboard.SetTargetProperty(margin, new PropertyPath(Image.MarginProperty));
                storyboard.Children.Add(margin);
                img_2.BeginStoryboard(storyboard);
            }
        }

        /// <summary>
        /// Same fall-and-fade for img_3 with a fixed right margin of 35, run on each 2.5-second
        /// tick of timer3. Unlike the other two, the image is made visible after both storyboards
        /// have begun rather than before.
        /// </summary>
        private void StartimgAnimation3()
        {
            lock (storyboard)
            {
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                DoubleAnimation opacity = new DoubleAnimation();
                opacity.Duration = new Duration(TimeSpan.FromSeconds(1));
                opacity.From = 1;
                opacity.To = 0;
                Storyboard.SetTarget(opacity, img_3);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard.Children.Add(opacity);
                img_3.BeginStoryboard(storyboard);
                storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;
                ThicknessAnimation margin = new ThicknessAnimation();
                margin.Duration = new Duration(TimeSpan.FromSeconds(1));
                margin.From = new Thickness(0, -210, 35, 0);
                margin.To = new Thickness(0, 70, 35, 0);
                Storyboard.SetTarget(margin, img_3);
                Storyboard.SetTargetProperty(margin, new PropertyPath(Image.MarginProperty));
                storyboard.Children.Add(margin);
                img_3.BeginStoryboard(storyboard);
                img_3.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Storyboards of the boImg and bo1Img pulse loops. Unloaded sets them to null, and the
        /// Completed handlers then no longer rebuild a cycle.
        /// </summary>
        Storyboard storyboard1;
        Storyboard storyboard2;
        /// <summary>
        /// One-shot timer that starts the bo1Img pulse one second after the boImg pulse; timer1 to
        /// timer3 repeat and drive img_1 to img_3.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer;
        System.Windows.Threading.DispatcherTimer timer1;
        System.Windows.Threading.DispatcherTimer timer2;
        System.Windows.Threading.DispatcherTimer timer3;
        /// <summary>
        /// Starts the first pulse and the first img_2 drop at once, then schedules the rest. With
        /// the intervals below, drops start at 0 s (img_2), 1.5 s (img_1), 2 s (img_2), 2.5 s
        /// (img_3), 3 s (img_1), 4 s (img_2), and so on, each image on its own fixed period.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartAnimationCircle();
            StartimgAnimation2();

            timer1 = new System.Windows.Threading.DispatcherTimer();
            timer1.Interval = TimeSpan.FromSeconds(1.5);
            timer1.Tick += new EventHandler(timer1_Tick);
            timer1.Start();

            timer2 = new System.Windows.Threading.DispatcherTimer();
            timer2.Interval = TimeSpan.FromSeconds(2);
            timer2.Tick += new EventHandler(timer2_Tick);
            timer2.Start();

            timer3 = new System.Windows.Threading.DispatcherTimer();
            timer3.Interval = TimeSpan.FromSeconds(2.5);
            timer3.Tick += new EventHandler(timer3_Tick);
            timer3.Start();
        }

        void timer3_Tick(object sender, EventArgs e)
        {
            StartimgAnimation3();
        }

        void timer2_Tick(object sender, EventArgs e)
        {
            StartimgAnimation2();
        }

        void timer1_Tick(object sender, EventArgs e)
        {
            StartimgAnimation1();
        }

        /// <summary>
        /// Tears down what Loaded set up. Each pulse storyboard is detached from its Completed
        /// handler, paused and nulled, and each timer is stopped, unsubscribed and nulled. The null
        /// checks matter because timer has usually cleared itself after its single tick, and they
        /// keep a repeated Unloaded from touching fields already set to null.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (storyboard1 != null)
            {
                storyboard1.Completed -= new EventHandler(storyboard_CompletedCircle);
                storyboard1.Pause();
                storyboard1 = null;
            }
            if (storyboard2 != null)
            {
                storyboard2.Completed -= new EventHandler(storyboard2_Completed);
                storyboard2.Pause();
                storyboard2 = null;
            }

            if (timer != null)
            {
                timer.Stop();
                timer.IsEnabled = false;
                timer.Tick -= new System.EventHandler(timer_Tick);
                timer = null;
            }

            if (timer1 != null)
            {
                timer1.Stop();
                timer1.IsEnabled = false;
                timer1.Tick -= new System.EventHandler(timer1_Tick);
                timer1 = null;
            }

            if (timer2 != null)
            {
                timer2.Stop();
                timer2.IsEnabled = false;
                timer2.Tick -= new System.EventHandler(timer2_Tick);
                timer2 = null;
            }

            if (timer3 != null)
            {
                timer3.Stop();
                timer3.IsEnabled = false;
                timer3.Tick -= new System.EventHandler(timer3_Tick);
                timer3 = null;
            }
        }

        /// <summary>
        /// Resets boImg to full opacity and plays one 2-second cycle that scales it from 1.1 to 1.5
        /// on both axes while fading it to 0, then starts the one-shot timer for the bo1Img pulse.
        /// The property paths only resolve if boImg's RenderTransform exposes ScaleX and ScaleY, as
        /// a ScaleTransform does.
        /// </summary>
        private void StartAnimationCircle()
        {
            boImg.Opacity = 1;
            storyboard1 = new Storyboard();
            if (storyboard1 != null)
            {
                DoubleAnimation daX = new DoubleAnimation(1.1, 1.5, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daX, boImg);
                Storyboard.SetTargetProperty(daX, new PropertyPath("RenderTransform.ScaleX"));
                storyboard1.Children.Add(daX);

                DoubleAnimation daY = new DoubleAnimation(1.1, 1.5, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daY, boImg);
                Storyboard.SetTargetProperty(daY, new PropertyPath("RenderTransform.ScaleY"));
                storyboard1.Children.Add(daY);

                DoubleAnimation opacity = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(opacity, boImg);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard1.Children.Add(opacity);

                storyboard1.Completed += new EventHandler(storyboard_CompletedCircle);

                // SnapshotAndReplace replaces any animation still on boImg's properties, so a
                // restart begins from the From values instead of stacking on the previous cycle.
                boImg.BeginStoryboard(storyboard1, HandoffBehavior.SnapshotAndReplace);
            }
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Rebuilds and restarts the boImg pulse each time a cycle ends, reusing storyboard1. Its
        /// children are cleared and the handler is removed before both are added back, so neither
        /// animations nor subscriptions pile up across cycles. The loop repeats every 2 seconds
        /// until Unloaded nulls the field.
        /// </summary>
        void storyboard_CompletedCircle(object sender, EventArgs e)
        {
            if (storyboard1 != null)
            {
                storyboard1.Children.Clear();
                storyboard1.Completed -= new EventHandler(storyboard_CompletedCircle);
            }
            // If the field is null, the control has been unloaded, so a late Completed does not
            // restart the loop.
            if (storyboard1 == null)
            {
                return;
            }
            boImg.Opacity = 1;
            if (storyboard1 != null)
            {
                DoubleAnimation daX = new DoubleAnimation(1.1, 1.5, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daX, boImg);
                Storyboard.SetTargetProperty(daX, new PropertyPath("RenderTransform.ScaleX"));
                storyboard1.Children.Add(daX);

                DoubleAnimation daY = new DoubleAnimation(1.1, 1.5, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daY, boImg);
                Storyboard.SetTargetProperty(daY, new PropertyPath("RenderTransform.ScaleY"));
                storyboard1.Children.Add(daY);

                DoubleAnimation opacity = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(opacity, boImg);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard1.Children.Add(opacity);

                storyboard1.Completed += new EventHandler(storyboard_CompletedCircle);

                boImg.BeginStoryboard(storyboard1, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// Fires once: it stops and unsubscribes itself and clears the field, then starts the
        /// bo1Img pulse, which scales from 1.1 to 1.6 (a little more than boImg) and fades over 2
        /// seconds. Because it starts one second into boImg's 2-second cycle, the two pulses begin
        /// half a cycle apart.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new System.EventHandler(timer_Tick);
                timer = null;
            }
            bo1Img.Opacity = 1;
            storyboard2 = new Storyboard();
            if (storyboard2 != null)
            {
                DoubleAnimation daX = new DoubleAnimation(1.1, 1.6, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daX, bo1Img);
                Storyboard.SetTargetProperty(daX, new PropertyPath("RenderTransform.ScaleX"));
                storyboard2.Children.Add(daX);

                DoubleAnimation daY = new DoubleAnimation(1.1, 1.6, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daY, bo1Img);
                Storyboard.SetTargetProperty(daY, new PropertyPath("RenderTransform.ScaleY"));
                storyboard2.Children.Add(daY);

                DoubleAnimation opacity = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(opacity, bo1Img);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard2.Children.Add(opacity);

                storyboard2.Completed += new EventHandler(storyboard2_Completed);

                bo1Img.BeginStoryboard(storyboard2, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// Same restart loop as storyboard_CompletedCircle, for bo1Img. There is no early return
        /// here; once Unloaded has nulled storyboard2, the guards below skip the rebuild and only
        /// the opacity is reset, so the loop still ends.
        /// </summary>
        void storyboard2_Completed(object sender, EventArgs e)
        {
            if (storyboard2 != null)
            {
                storyboard2.Children.Clear();
                storyboard2.Completed -= new EventHandler(storyboard2_Completed);
            }
            bo1Img.Opacity = 1;
            if (storyboard2 != null)
            {
                DoubleAnimation daX = new DoubleAnimation(1.1, 1.6, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daX, bo1Img);
                Storyboard.SetTargetProperty(daX, new PropertyPath("RenderTransform.ScaleX"));
                storyboard2.Children.Add(daX);

                DoubleAnimation daY = new DoubleAnimation(1.1, 1.6, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(daY, bo1Img);
                Storyboard.SetTargetProperty(daY, new PropertyPath("RenderTransform.ScaleY"));
                storyboard2.Children.Add(daY);

                DoubleAnimation opacity = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(2)));
                Storyboard.SetTarget(opacity, bo1Img);
                Storyboard.SetTargetProperty(opacity, new PropertyPath(Image.OpacityProperty));
                storyboard2.Children.Add(opacity);

                storyboard2.Completed += new EventHandler(storyboard2_Completed);

                bo1Img.BeginStoryboard(storyboard2, HandoffBehavior.SnapshotAndReplace);
            }
        }
    }
    
}
