/*
 * Shows a splash window with the version and release date from the SoftwareInfo singleton, a
 * looping progress bar and vertical centering on load. Each cycle runs a three-second margin
 * animation from the bar's current margin to a left margin of 495, then resets to -140 and
 * restarts while IsAnimated is true.
 */
namespace PhoneCleanUI.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using System.Windows.Media.Animation;
    using ToolsHelper.SysLog;
    using ToolsHelper.RegisterInfo;

    public partial class SplashWindow : System.Windows.Window
    {
        /// <summary>
        /// Setting this false lets the running cycle finish but stops the restart in the completion
        /// handler.
        /// </summary>
        public bool IsAnimated = true;

        private Storyboard storyboard;
        public SplashWindow()
        {
            this.InitializeComponent();

            SoftwareInfo info = SoftwareInfo.getInstence();
            if (null != info)
            {
                this.txtVersion.Text = info.ProgramBaseInfo.AppVersion;
                this.txtReleaseDate.Text = info.ReleaseTime ?? "";
            }

            this.IndicatorAnimated();
        }
        private void IndicatorAnimated()
        {
            try
            {
                // RegisterName throws if the name is already taken, so the catch removes the old
                // registration and registers again.
                this.IndicatorRectangle.RegisterName("Indicator", this.IndicatorRectangle);
            }
            catch (Exception)
            {
                this.IndicatorRectangle.UnregisterName("Indicator");
                this.IndicatorRectangle.RegisterName("Indicator", this.IndicatorRectangle);
                LogMessager.WriteInfo("Animated Error");
            }

            Thickness toMargin = new Thickness(495, 0, 0, 0);
            ThicknessAnimation animation = new ThicknessAnimation(this.IndicatorRectangle.Margin, toMargin, new Duration(TimeSpan.FromSeconds(3)), FillBehavior.Stop);
            Storyboard.SetTargetName(animation, "Indicator");
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.MarginProperty));

            this.storyboard = new Storyboard();
            this.storyboard.Children.Add(animation);
            this.storyboard.Completed += new EventHandler(this.ThicknessAnimation_Completed);
            this.storyboard.Begin(this.IndicatorRectangle, HandoffBehavior.SnapshotAndReplace, true);

            try
            {
                // Begin has already resolved the target, so the name is released at once for the
                // next cycle. If this fails, the storyboard is cleared and the completion handler
                // does nothing, ending the loop.
                this.IndicatorRectangle.UnregisterName("Indicator");
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Animated Error," + ex.Message);
                if (null != this.storyboard)
                {
                    this.storyboard.Stop();
                    this.storyboard = null;
                }
            }
        }
        private void ThicknessAnimation_Completed(object sender, EventArgs e)
        {
            if (null != this.storyboard)
            {
                this.storyboard.Stop();
                this.storyboard = null;
                // FillBehavior.Stop drops the animated value at the end, so the start position is
                // set here.
                this.IndicatorRectangle.Margin = new Thickness(-140, 0, 0, 0);
                if (this.IsAnimated)
                {
                    this.IndicatorAnimated();
                }
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            double dHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height;
            // Example: a 1040-high working area and a 400-high window give Top = 520 - 200 = 320;
            // only Top is set.
            this.Top = (dHeight / 2.0) - (this.ActualHeight / 2.0);
        }
    }
}
