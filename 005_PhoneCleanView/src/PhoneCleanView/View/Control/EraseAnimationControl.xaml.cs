/*
 * Runs a looping erase animation: on load, one image moves forever along a path geometry, and four
 * repeating dispatcher timers with staggered intervals each restart an animation sequence on one
 * of four text images. Every tick builds a margin storyboard for its image, begins, pauses and
 * removes it, then begins a storyboard that fades opacity from 1 to 0 in 1.5 seconds. All four
 * handlers write their storyboard to one shared field, so it holds whichever tick ran last.
 * Unloading stops and detaches the timers, so a later load creates fresh ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// EraseAnimationControl.xaml 的交互逻辑
    /// </summary>
    public partial class EraseAnimationControl : UserControl
    {
        /// <summary>
        /// Overwritten by every tick handler, so it refers only to the most recently started
        /// storyboard; earlier ones are not tracked.
        /// </summary>
        private Storyboard st;
        /// <summary>
        /// Created in UserControl_Loaded and set back to null in UserControl_Unloaded; the null
        /// checks there cover an unload with no prior load.
        /// </summary>
        private DispatcherTimer timer1;
        private DispatcherTimer timer2;
        private DispatcherTimer timer3;
        private DispatcherTimer timer4;

        public EraseAnimationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The timers repeat until unloaded rather than firing once, and their first ticks land at
        /// 0.6, 1, 1.5 and 1.7 seconds, which staggers the four text images.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Test_Matrix();
            #region DispatcherTimer 计时器
            timer1 = new DispatcherTimer();
            timer1.Interval = TimeSpan.FromSeconds(0.6);
            timer1.Tick += new EventHandler(timer1_Tick);
            timer1.Start();

            timer2 = new DispatcherTimer();
            timer2.Interval = TimeSpan.FromSeconds(1);
            timer2.Tick += new EventHandler(timer2_Tick);
            timer2.Start();

            timer3 = new DispatcherTimer();
            timer3.Interval = TimeSpan.FromSeconds(1.5);
            timer3.Tick += new EventHandler(timer3_Tick);
            timer3.Start();

            timer4 = new DispatcherTimer();
            timer4.Interval = TimeSpan.FromSeconds(1.7);
            timer4.Tick += new EventHandler(timer4_Tick);
            timer4.Start();
            #endregion
        }

        /// <summary>
        /// At a 1.7 second interval the 1.5 second fade finishes, and because FillBehavior.Stop
        /// drops the animated value, the image shows its base opacity for about 0.2 seconds before
        /// the next fade.
        /// </summary>
        private void timer4_Tick(object sender, EventArgs e)
        {
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;

            // Slides the top margin from -350 to 150 over 2 seconds; the other handlers differ
            // only in target image and start offset (-200, -260, -300).
            ThicknessAnimation tha1 = new ThicknessAnimation(new Thickness(0, 150, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
            tha1.From = new Thickness(0, -350, 0, 0);
            Storyboard.SetTarget(tha1, img_Animationtext4);
            Storyboard.SetTargetProperty(tha1, new PropertyPath("Margin"));

            st.Children.Add(tha1);

            img_Animationtext4.BeginStoryboard(st);
            st.Pause();

            // Removing the storyboard takes its clocks off the image, so Margin returns to its
            // base value before the fade is begun.
            st.Remove(img_Animationtext4);
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;

            // Linear fade from 1 to 0 in 1.5 seconds; a new BeginStoryboard on the same image
            // replaces the running one, so intervals shorter than 1.5 seconds cut the fade short.
            DoubleAnimation da1 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1.5)));
            da1.From = 1;
            Storyboard.SetTarget(da1, img_Animationtext4);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));

            st.Children.Add(da1);

            img_Animationtext4.BeginStoryboard(st);
        }

        /// <summary>
        /// Its 1.5 second interval matches the fade length, so each fade just reaches 0 as the next
        /// one restarts from 1.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;
            ThicknessAnimation tha1 = new ThicknessAnimation(new Thickness(0, 150, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
            tha1.From = new Thickness(0, -300, 0, 0);
            Storyboard.SetTarget(tha1, img_Animationtext3);
            Storyboard.SetTargetProperty(tha1, new PropertyPath("Margin"));

            st.Children.Add(tha1);

            img_Animationtext3.BeginStoryboard(st);
            st.Pause();

            st.Remove(img_Animationtext3);
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;

            DoubleAnimation da1 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1.5)));
            da1.From = 1;
            Storyboard.SetTarget(da1, img_Animationtext3);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));

            st.Children.Add(da1);

            img_Animationtext3.BeginStoryboard(st);
        }

        /// <summary>
        /// Ticking every second, the fade is restarted when opacity has fallen to about 1 - 1/1.5 ≈
        /// 0.33.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;
            ThicknessAnimation tha1 = new ThicknessAnimation(new Thickness(0, 150, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
            tha1.From = new Thickness(0, -260, 0, 0);
            Storyboard.SetTarget(tha1, img_Animationtext2);
            Storyboard.SetTargetProperty(tha1, new PropertyPath("Margin"));

            st.Children.Add(tha1);

            img_Animationtext2.BeginStoryboard(st);
            st.Pause();

            st.Remove(img_Animationtext2);
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;

            DoubleAnimation da1 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1.5)));
            da1.From = 1;
            Storyboard.SetTarget(da1, img_Animationtext2);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));

            st.Children.Add(da1);

            img_Animationtext2.BeginStoryboard(st);
        }

        /// <summary>
        /// With a 0.6 second interval, each fade is replaced at opacity 1 - 0.6/1.5 = 0.6, so this
        /// image normally stays at or above about 0.6 while the timer runs.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;
            ThicknessAnimation tha1 = new ThicknessAnimation(new Thickness(0, 150, 0, 0), new Duration(TimeSpan.FromSeconds(2)));
            tha1.From = new Thickness(0, -200, 0, 0);
            Storyboard.SetTarget(tha1, img_Animationtext1);
            Storyboard.SetTargetProperty(tha1, new PropertyPath("Margin"));

            st.Children.Add(tha1);

            img_Animationtext1.BeginStoryboard(st);
            st.Pause();

            st.Remove(img_Animationtext1);
            st = new Storyboard();
            st.FillBehavior = FillBehavior.Stop;

            DoubleAnimation da1 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1.5)));
            da1.From = 1;
            Storyboard.SetTarget(da1, img_Animationtext1);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));

            st.Children.Add(da1);
            img_Animationtext1.BeginStoryboard(st);
        }


        /// <summary>
        /// Moves img_Erase along the geometry of path in a 3 second pass that repeats forever. The
        /// MatrixTransform is registered by name because SetTargetName is resolved in the name
        /// scope of the element passed to Begin, here this control, which is given a new NameScope
        /// first.
        /// </summary>
        private void Test_Matrix()
        {
            img_Erase.RenderTransformOrigin = new Point(0.5, 0.5);
            MatrixTransform matt = new MatrixTransform();
            img_Erase.RenderTransform = matt;
            NameScope.SetNameScope(this, new NameScope());
            this.RegisterName("matrix", matt);

            MatrixAnimationUsingPath animationMatrix = new MatrixAnimationUsingPath();
            // Flattening turns curves in the path data into line segments, which the animation
            // samples for its offsets.
            animationMatrix.PathGeometry = path.Data.GetFlattenedPathGeometry();
            animationMatrix.Duration = TimeSpan.FromSeconds(3);
            animationMatrix.RepeatBehavior = RepeatBehavior.Forever;
            // AutoReverse keeps its default of false here, so this is true, and each repeat
            // continues from the offset where the previous pass ended instead of jumping back to
            // the start.
            animationMatrix.IsOffsetCumulative = !animationMatrix.AutoReverse;

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animationMatrix);
            Storyboard.SetTargetName(animationMatrix, "matrix");
            Storyboard.SetTargetProperty(animationMatrix, new PropertyPath(MatrixTransform.MatrixProperty));
            storyboard.Begin(this);

        }

        /// <summary>
        /// Stopping and unsubscribing each timer and nulling the fields keeps ticks from starting
        /// storyboards after unload and lets UserControl_Loaded build new timers if the control
        /// loads again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pause reaches only the storyboard last assigned by a tick handler.
            if (null != st)
            {
                st.Pause();
                st = null;
            }

            if (null != timer1)
            {
                timer1.Stop();
                timer1.Tick -= new EventHandler(timer1_Tick);
                timer1 = null;
            }

            if (null != timer2)
            {
                timer2.Stop();
                timer2.Tick -= new EventHandler(timer2_Tick);
                timer2 = null;
            }

            if (null != timer3)
            {
                timer3.Stop();
                timer3.Tick -= new EventHandler(timer3_Tick);
                timer3 = null;
            }

            if (null != timer4)
            {
                timer4.Stop();
                timer4.Tick -= new EventHandler(timer4_Tick);
                timer4 = null;
            }
        }
    }
}
