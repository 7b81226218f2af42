/*
 * Shows a small notification window that slides in from the right edge of the primary screen. Its
 * vertical slot comes from the constructor argument. Activation changes swap the panel's shadow
 * strength, and a one-shot tick handler slides the border back toward the edge while fading it
 * out. SetLabelContent goes through the application dispatcher. SetCommandMessage writes straight
 * to the text box, so it must run on the UI thread.
 */
using ToolsHelper.SysLog;
using System;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PhoneCleanDaemon
{
    /// <summary>
    /// DeviceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceWindow : Window
    {
        public bool IsStop = false;
        public bool IsBackDevice = false;
        public bool IsStopConn = false;
        /// <summary>
        /// A single shadow instance is shared and reassigned to MainPanel, with its blur changed on
        /// activation.
        /// </summary>
        private DropShadowEffect shadowEffect;
        private System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Primary screen width, captured once in the constructor and reused as the base for the
        /// slide-in target.
        /// </summary>
        double screenWidth = 0;
        public DeviceWindow(int countOwner)
        {
            InitializeComponent();
            this.shadowEffect = new DropShadowEffect();
            this.shadowEffect.Color = Colors.Black;
            this.shadowEffect.BlurRadius = 13;
            this.shadowEffect.ShadowDepth = 0;
            screenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            // Slot 0 sits at Top 20 and later slots step by 100. For example, countOwner 1 gives
            // 110 and countOwner 2 gives 210.
            if (countOwner == 0)
                this.Top = 20;
            else
                this.Top = countOwner * 100 + 10;

            // Starts only 10 pixels inside the right edge, so the window is almost fully off
            // screen before the animation runs.
            this.Left = screenWidth - 10;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowAnimation();
            
        }

        private void WindowAnimation()
        {
            // The name is registered only for the Begin call and is removed again right after it.
            this.RegisterName("mainAnimation", this);

            DoubleAnimationUsingKeyFrames daWidth = new DoubleAnimationUsingKeyFrames();

            // Moves Left to screenWidth minus 360 over 2 seconds with an ease-in circle curve. For
            // example, at width 1920 the window goes from 1910 to 1560.
            EasingDoubleKeyFrame DK1Width = new EasingDoubleKeyFrame(this.screenWidth - 360, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 2)));
            DK1Width.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseIn };
            daWidth.KeyFrames.Add(DK1Width);
            PropertyPath wpath;
            wpath = new PropertyPath(Window.LeftProperty);
            Storyboard.SetTargetProperty(daWidth, wpath);

            Storyboard figureStoryboard = new Storyboard()
            {
                Children = { daWidth }
            };
            figureStoryboard.Completed += new EventHandler(Open_storyboard_Completed);

            // SnapshotAndReplace replaces any running Left animation, starting from its current
            // value.
            figureStoryboard.Begin(this, HandoffBehavior.SnapshotAndReplace, isControllable: true);
            this.UnregisterName("mainAnimation");
        }

        private void Open_storyboard_Completed(object sender, EventArgs e)
        {

        }

        private void OnTick(object sender, EventArgs e)
        {
            if (this._timer != null)
            {
               double ScreenWidth = System.Windows.Forms.SystemInformation.WorkingArea.Width;
               double ScreenHeight = ScreenWidth - 6;
               // Animates Left from working-area width minus 250 to width minus 6 over 0.4
               // seconds. At width 1920 that is 1670 to 1914.
               System.Windows.Media.Animation.DoubleAnimation wAnimation = new System.Windows.Media.Animation.DoubleAnimation(ScreenWidth - 250, ScreenHeight, System.TimeSpan.FromSeconds(0.4));
               border.BeginAnimation(System.Windows.Window.LeftProperty, wAnimation);

               System.Windows.Media.Animation.DoubleAnimation hAnimation = new System.Windows.Media.Animation.DoubleAnimation(1, 0, System.TimeSpan.FromSeconds(0.4));
               border.BeginAnimation(System.Windows.Window.OpacityProperty, hAnimation);
                // Stopping the timer makes this slide-out run once per start.
                this._timer.Stop();
            }
        }

        private void SetLabelContent(System.Windows.Controls.Label lable, string Content)
        {
            // Invoke blocks until the label is set on the UI thread, so callers on other threads
            // can use it.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                lable.Content = Content;
            }));
        }

        private void btnRead_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

         private StringBuilder stringbuild = new StringBuilder();
         private void Window_Deactivated(object sender, System.EventArgs e)
         {
             // An inactive window gets a weaker blur of 8. Activation restores it to 13.
             shadowEffect.BlurRadius = 8;
             MainPanel.Effect = shadowEffect;
         }

         private void Window_Activated(object sender, System.EventArgs e)
         {
             shadowEffect.BlurRadius = 13;
             MainPanel.Effect = shadowEffect;
         }

         public void SetCommandMessage(string message)
         {
             this.txtCommand.Text = message;
         }
    }
}
