/*
 * Lets the user pick the software language in a dialog. The title comes from a shared helper, the
 * shadow changes with activation, and the panel scales in when the window loads. The confirm
 * button asks LanguageWindowViewModel to apply the language, returns its result as DialogResult,
 * and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// Interaction logic for LanguageWindow.xaml
    /// </summary>
    public partial class LanguageWindow : Window
    {
        DropShadowEffect shadowEffect = null;
        Storyboard expand_itemDetail_storyboard = null;

        public LanguageWindow()
        {
            InitializeComponent();
            string title = PhoneCleanView.Utilities.ToolsHelperView.GetWindowTitle();
            window_Title.Text = title;
            this.Title = title;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // The inactive window gets a tighter, darker shadow with no offset: blur 15, opacity
            // 0.4, depth 0.
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // The active window gets a wider, lighter, slightly offset shadow: blur 20, opacity
            // 0.3, depth 0.2.
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            MainPanel.Effect = shadowEffect;
        }

        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseLanguageWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Scales the panel to full size (1) as the load animation.
            ExpandNarrowConfirmWindowsAnimation(1);
        }

        #region Expand or Narrow animation

        /// <summary>
        /// Animates MainPanel's RenderTransform ScaleX and ScaleY to toValue over 200 ms with a
        /// circle ease-out. The property paths need the panel's RenderTransform to expose ScaleX
        /// and ScaleY, as a ScaleTransform does. The call returns without animating when there is
        /// no current Application.
        /// </summary>
        public void ExpandNarrowConfirmWindowsAnimation(double toValue)
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A new storyboard is built on every call. SnapshotAndReplace below starts it from
                // the current animated values, replacing any scale animation still running.
                expand_itemDetail_storyboard = new Storyboard();

                DoubleAnimationUsingKeyFrames showAnimationX = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame keyFrameStart = new EasingDoubleKeyFrame();
                keyFrameStart.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200));
                keyFrameStart.Value = toValue;
                keyFrameStart.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                showAnimationX.KeyFrames.Add(keyFrameStart);
                Storyboard.SetTarget(showAnimationX, MainPanel);
                Storyboard.SetTargetProperty(showAnimationX, new PropertyPath("RenderTransform.ScaleX"));
                expand_itemDetail_storyboard.Children.Add(showAnimationX);

                DoubleAnimationUsingKeyFrames showAnimationY = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame keyFrameStartY = new EasingDoubleKeyFrame();
                keyFrameStartY.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200));
                keyFrameStartY.Value = toValue;
                keyFrameStartY.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                showAnimationY.KeyFrames.Add(keyFrameStartY);
                Storyboard.SetTarget(showAnimationX, MainPanel);
                Storyboard.SetTargetProperty(showAnimationY, new PropertyPath("RenderTransform.ScaleY"));
                expand_itemDetail_storyboard.Children.Add(showAnimationY);

                // The Completed handler is attached only for values other than 1. That handler
                // does nothing but detach itself.
                if (toValue != 1)
                {
                    expand_itemDetail_storyboard.Completed += expand_itemDetail_storyboard_Completed;
                }
                MainPanel.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
            }));
        }

        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            expand_itemDetail_storyboard.Completed -= expand_itemDetail_storyboard_Completed;
        }

        #endregion Expand or Narrow animation

        private void MosaicBtnControl_Click(object sender, RoutedEventArgs e)
        {
            // The click has no effect when the DataContext is not a LanguageWindowViewModel.
            PhoneCleanView.ViewModel.Windows.LanguageWindowViewModel LanguageWindowViewModel = this.DataContext as PhoneCleanView.ViewModel.Windows.LanguageWindowViewModel;

            if (LanguageWindowViewModel != null)
            {
                // Setting DialogResult is only allowed on a window opened with ShowDialog. It
                // passes the view model's update result back to the caller.
                DialogResult = LanguageWindowViewModel.UpdateSoftWareLang();
                Close();
            }
        }
    }

}
