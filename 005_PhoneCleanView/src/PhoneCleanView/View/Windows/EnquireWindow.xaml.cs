/*
 * A question dialog for the caller. The caller shows it with a message and an EnquireEnum that
 * picks which of the Before and After buttons appear, then reads Result and IsCleanBefore after it
 * closes. Before and After both set Result to true and differ only in IsCleanBefore; Cancel and
 * the close button leave Result false. On load MainPanel scales up in a 0.2-second animation, and
 * its drop shadow is swapped on activation changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Windows;
using MessageBox = System.Windows.MessageBox;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// EnquireWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EnquireWindow : Window
    {
        /// <summary>
        /// This stays false until Before or After is clicked, so closing the dialog any other way
        /// reads as a refusal.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// This is only meaningful when Result is true; it keeps its default of true unless After
        /// is clicked.
        /// </summary>
        public bool IsCleanBefore { get; set; } = true; //是否先清理 

        DropShadowEffect shadowEffect;
        public EnquireWindow()
        {
            InitializeComponent();
            // Both constructors set the title from ToolsHelperView; this one leaves the message
            // and the button visibility as the XAML defines them.
            string title = ToolsHelperView.GetWindowTitle();
            this.txtTitle.Text = title;
        }
        public EnquireWindow(string message, EnquireEnum enquireButton)
        {
            InitializeComponent();
            string title = ToolsHelperView.GetWindowTitle();
            this.txtTitle.Text = title;
            this.messageTip.Text = message;
            // Example: BeforeButton shows only Before, and AllButton shows both. Enum values other
            // than these three cases leave both buttons as the XAML defines them.
            switch (enquireButton)
            {
                case EnquireEnum.AfterButton:
                    this.BtnAfter.Visibility = System.Windows.Visibility.Visible;
                    this.BtnBefore.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case EnquireEnum.BeforeButton:
                    this.BtnBefore.Visibility = System.Windows.Visibility.Visible;
                    this.BtnAfter.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case EnquireEnum.AllButton:
                    this.BtnAfter.Visibility = System.Windows.Visibility.Visible;
                    this.BtnBefore.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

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

        private void CloseEnquireWindow_Click(object sender, RoutedEventArgs e)
        {
            // Closing from the title button does not touch Result, so the caller sees false.
            this.Close();
        }


        private void BtnBefore_Click(object sender, RoutedEventArgs e)
        {
            this.Result = true;
            this.IsCleanBefore = true;
            this.Close();
        }

        private void BtnAfter_Click(object sender, RoutedEventArgs e)
        {
            this.Result = true;
            this.IsCleanBefore = false;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ExpandNarrowConfirmWindowsAnimation(1);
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
                // For any target other than 1, a Completed handler is attached; that handler only
                // detaches itself when the storyboard finishes.
                if (toValue != 1)
                    expand_itemDetail_storyboard.Completed += expand_itemDetail_storyboard_Completed;

                MainPanel.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
            });
        }

        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            expand_itemDetail_storyboard.Completed -= expand_itemDetail_storyboard_Completed;
        }
    }
}
