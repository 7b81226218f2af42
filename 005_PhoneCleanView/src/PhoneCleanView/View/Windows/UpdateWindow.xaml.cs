/*
 * Update window. It opens by scaling MainPanel up, then shows the view model's waiting state and
 * spins LoadingImge until StopRenderTransform1 is called. Loaded links the UpdateViewModel to this
 * window and starts the scale animation. That animation's Completed handler sets WaitCurrVisible
 * and starts the first spin. Each spin's Completed handler starts the next spin while isTransform
 * is true. The view model can end the cycle through StopRenderTransform1, which collapses the
 * image.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.Windows;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : Window
    {
        DropShadowEffect shadowEffect;

        public UpdateWindow()
        {
            InitializeComponent();
            string windTitle = ToolsHelperView.GetWindowTitle();
            this.window_Title.Text = windTitle;
            this.Title = windTitle;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            this.MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            this.MainPanel.Effect = shadowEffect;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateViewModel viewModel = this.DataContext as UpdateViewModel;
            if (viewModel != null)
            {
                // Lets the view model reach this window, for example to call StopRenderTransform1.
                viewModel.windowObject = this;
            }

            // Scales MainPanel to full size as soon as the window is shown.
            this.ExpandNarrowConfirmWindowsAnimation(1);
        }

        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseUpdateWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        Storyboard expand_itemDetail_storyboard;
        /// <summary>
        /// Animation
        /// </summary>
        public void ExpandNarrowConfirmWindowsAnimation(double toValue)
        {
            // Returns without animating when there is no current application.
            if (Application.Current == null)
                return;
            // Runs on the UI thread through the dispatcher, so callers on other threads can use
            // this method.
            Application.Current.Dispatcher.Invoke(() =>
            {
                expand_itemDetail_storyboard = new Storyboard();
                DoubleAnimationUsingKeyFrames da1 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame  animation1 = new EasingDoubleKeyFrame();
                animation1.KeyTime =  KeyTime .FromTimeSpan( TimeSpan.FromSeconds(0.2));
                animation1.Value = toValue;
                CircleEase ease = new CircleEase();
                ease.EasingMode =  EasingMode.EaseOut ;
                animation1.EasingFunction = ease;
                da1.KeyFrames.Add(animation1);

                Storyboard.SetTarget(da1, MainPanel);
                Storyboard.SetTargetProperty(da1, new PropertyPath("RenderTransform.ScaleX"));
                expand_itemDetail_storyboard.Children.Add(da1);

                DoubleAnimationUsingKeyFrames da2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame animation2 = new EasingDoubleKeyFrame();
                animation2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
                animation2.Value = toValue;
                CircleEase ease2 = new CircleEase();
                ease2.EasingMode = EasingMode.EaseOut;
                animation2.EasingFunction = ease2;
                da2.KeyFrames.Add(animation2);

                Storyboard.SetTarget(da1, MainPanel);
                Storyboard.SetTargetProperty(da2, new PropertyPath("RenderTransform.ScaleY"));
                expand_itemDetail_storyboard.Children.Add(da2);


                // Each call builds a new storyboard and attaches one Completed handler to it.
                expand_itemDetail_storyboard.Completed += new EventHandler(expand_itemDetail_storyboard_Completed);
             
                // SnapshotAndReplace starts this scale from the current animated value and
                // replaces any scale animation already running on those properties.
                MainPanel.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
            }

        );
        }

        void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            // Detaching works with a new delegate because delegates compare equal by target and
            // method.
            expand_itemDetail_storyboard.Completed -= new EventHandler(expand_itemDetail_storyboard_Completed);

            UpdateViewModel viewModel = this.DataContext as UpdateViewModel;
            if (viewModel != null)
            {

                viewModel.WaitCurrVisible = Visibility.Visible;

                StartRenderTransform1();

            }
        }

        /// <summary>
        /// Built once on first use and reused for every spin until StopRenderTransform1 clears it.
        /// </summary>
        Storyboard rotateStoryboard1;

        public void StartRenderTransform1()
        {
            if (rotateStoryboard1 == null)
            {
                rotateStoryboard1 = new Storyboard();
                // One full turn, 0 to 360 degrees, in one second. LoadingImge's RenderTransform
                // must have an Angle property.
                DoubleAnimation rotateAnimation = new DoubleAnimation( 0,360,new Duration(TimeSpan .FromSeconds(1)));
                Storyboard.SetTarget(rotateAnimation, this.LoadingImge);
                Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));
                rotateStoryboard1.Children.Add(rotateAnimation);

                rotateStoryboard1.Completed += new EventHandler(rotateStoryboard_Completed1);
                // With FillBehavior.Stop the angle returns to its base value after each turn, so
                // every restart begins again from 0.
                rotateStoryboard1.FillBehavior = FillBehavior.Stop;
            }

            // The final true makes the storyboard controllable, which Pause and Remove in
            // StopRenderTransform1 need.
            this.LoadingImge.BeginStoryboard(rotateStoryboard1, HandoffBehavior.SnapshotAndReplace, true);

        }

        /// <summary>
        /// Set to false only by StopRenderTransform1. This breaks the restart loop.
        /// </summary>
        bool isTransform = true;

        void rotateStoryboard_Completed1(object sender, EventArgs e)
        {
            // Restarting here, instead of using a repeat behavior, lets the loop end through the
            // flag.
            if (isTransform)
            {
                StartRenderTransform1();
            }
        }

        public void StopRenderTransform1()
        {
            // The flag is cleared first, so a Completed event arriving after this call does not
            // start another turn.
            isTransform = false;

            if (rotateStoryboard1 != null)
            {
                rotateStoryboard1.Pause();
                rotateStoryboard1.Remove(LoadingImge);
                rotateStoryboard1.Completed -= new EventHandler(rotateStoryboard_Completed1);
                rotateStoryboard1 = new Storyboard();
                rotateStoryboard1 = null;
            }

            // Hides the spinner regardless of whether a rotation was running.
            LoadingImge.Visibility = System.Windows.Visibility.Collapsed;

            GC.Collect();
        }
    }
}
