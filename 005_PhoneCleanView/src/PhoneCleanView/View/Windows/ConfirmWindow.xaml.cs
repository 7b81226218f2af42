/*
 * Code-behind for a confirmation dialog. When it loads, it registers itself on a ConfirmViewModel
 * taken from DataContext, plays a 0.2-second scale-up of MainPanel, and then raises LoadDataEvent
 * so outside code can fill the window once it is on screen. The shadow on MainPanel is rebuilt on
 * every activation change. The panel can be dragged, or the window closed by a button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using PhoneCleanView.Controls;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Windows;
using PhoneCleanView.Utilities;
using System.Windows.Threading;
using PhoneCleanView.View.Control;
using GoogleTracing;
using PhoneCleanView.Model;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// ConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        /// <summary>
        /// Subscribers receive the window itself; they must attach before the window loads, because
        /// the event is raised only from Window_Loaded.
        /// </summary>
        public delegate void LoadDataHandler(ConfirmWindow confirmWindow);
        public event LoadDataHandler LoadDataEvent;

        DropShadowEffect shadowEffect;
        public ConfirmWindow()
        {
            InitializeComponent();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            this.MainPanel.Effect = shadowEffect;
        }

        /// <summary>
        /// The active state uses a wider, slightly offset blur (radius 20, depth 0.2) than the
        /// inactive one (radius 15, depth 0).
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();

            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            this.MainPanel.Effect = shadowEffect;
        }


        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ConfirmViewModel viewModel = this.DataContext as ConfirmViewModel;
            if (viewModel != null)
            {
                // This is set before the event is raised, so LoadDataEvent handlers can already
                // rely on the view model knowing the window.
                viewModel.ConfirmInstence = this;
            }
            //弹窗动画
            ExpandNarrowConfirmWindowsAnimation(1);
            if (LoadDataEvent != null)
                LoadDataEvent(this);
        }

        Storyboard expand_itemDetail_storyboard;
        /// <summary>
        /// 展开或者收缩弹窗动画
        /// </summary>
        /// <param name="toValue"></param>
        public void ExpandNarrowConfirmWindowsAnimation(double toValue)
        {
            if (Application.Current == null)
            {
                return;
            }

            // Dispatcher.Invoke builds and starts the storyboard on the UI thread, so the method
            // can be called from any thread; with no Application it returns without animating.
            Application.Current.Dispatcher.Invoke(() =>
            {
                expand_itemDetail_storyboard = new Storyboard();
                var xanimation = new DoubleAnimationUsingKeyFrames();
                xanimation.KeyFrames.Add(new EasingDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2)), Value = toValue, EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut } });
                Storyboard.SetTarget(xanimation, MainPanel);
                Storyboard.SetTargetProperty(xanimation, new PropertyPath("RenderTransform.ScaleX"));
                expand_itemDetail_storyboard.Children.Add(xanimation);

                var yanimation = new DoubleAnimationUsingKeyFrames();
                yanimation.KeyFrames.Add(new EasingDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2)), Value = toValue, EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut } });
                Storyboard.SetTarget(xanimation, MainPanel);
                Storyboard.SetTargetProperty(yanimation, new PropertyPath("RenderTransform.ScaleY"));
                expand_itemDetail_storyboard.Children.Add(yanimation);
                if (toValue != 1)
                    expand_itemDetail_storyboard.Completed += expand_itemDetail_storyboard_Completed;

                // SnapshotAndReplace lets a new call interrupt a running one, starting from the
                // scale currently on screen instead of jumping.
                MainPanel.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
            });
        }

        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            expand_itemDetail_storyboard.Completed -= expand_itemDetail_storyboard_Completed;
        }

        private void CloseConfirmWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }
    }
}
