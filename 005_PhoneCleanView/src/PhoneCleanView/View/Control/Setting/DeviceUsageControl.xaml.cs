/*
 * Device usage panel with a spinning loading image. On load it starts a 1 s, 0 to 360 degree
 * rotation that restarts itself from its Completed handler while isTransform is true. It also
 * registers the control with RectSliderAnimation and the view model, subscribes to language
 * updates, and asks the view model to load device data. StopRenderTransform clears the flag,
 * removes the storyboard and hides the image.
 */
using PhoneCleanView.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Setting;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control.Setting
{
    /// <summary>
    /// DeviceUsageControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceUsageControl : UserControl
    {
        /// <summary>
        /// Checked on each rotation completion: true keeps the spinner going, false ends the loop.
        /// </summary>
        private bool isTransform = true;
        public DeviceUsageControl()
        {            
            InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is set just after the rotation begins. This still works because the first
            // check happens only when the rotation completes one second later.
            this.StartRenderTransform();
            isTransform = true;
            this.LoadingImge.Visibility = Visibility.Visible;
            RectSliderAnimation.CreateInstence().UsageView = this;
            DeviceUsageControlViewModel vm = this.DataContext as DeviceUsageControlViewModel;
            if (vm != null)
            {
                vm.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
                // Passing this control to the view model lets the view model reach the control,
                // including StopRenderTransform.
                vm.deviceUsageControl = this;
                vm.InitDeviceDataInfo();
            }
        }

        void viewModel_NoticeLangUpdateEvent()
        {
            storage.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_8");
            loading.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_9");
            capacity.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_10");
            content.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_11");
            free.Text = LangResManager.GetResourceValue("SELLEVEX_CommonSetting_txt_12");
        }

        private Storyboard rotateStoryboard;
        /// <summary>
        /// Start rendertransform
        /// </summary>
        public void StartRenderTransform()
        {
            if (rotateStoryboard == null)
            {
                rotateStoryboard = new Storyboard();
                // One full turn per second. The storyboard is built once and reused for every
                // later turn.
                DoubleAnimation transformAngle = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(transformAngle, LoadingImge);
                // The path needs LoadingImge's RenderTransform to have an Angle property.
                Storyboard.SetTargetProperty(transformAngle, new PropertyPath("RenderTransform.Angle"));
                rotateStoryboard.Children.Add(transformAngle);
                rotateStoryboard.Completed += rotateStoryboard_Completed;
                // With FillBehavior.Stop the angle does not hold at 360 after a turn, so each
                // restart begins cleanly from 0.
                rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // SnapshotAndReplace replaces any running rotation instead of stacking another, and
            // true makes the storyboard controllable, which the Pause and Remove calls need.
            LoadingImge.BeginStoryboard(rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        // rotation image end , restart rotation
        private void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            // Restarting from Completed turns the one-second turn into a continuous spin until the
            // flag goes false.
            if(isTransform)
            StartRenderTransform();
        }
        /// <summary>
        /// Stop rendertransform
        /// </summary>
        public void StopRenderTransform()
        {
            // The flag is cleared first, so a Completed event that is still pending will not
            // restart the spin.
            isTransform = false;
            if (rotateStoryboard != null)
            {
                rotateStoryboard.Pause();
                rotateStoryboard.Remove(LoadingImge);
                rotateStoryboard.Completed -= rotateStoryboard_Completed;
                rotateStoryboard = new Storyboard();
                // Ends with the field at null, so the next StartRenderTransform builds a new
                // storyboard and subscribes again.
                rotateStoryboard = null;
            }
            this.LoadingImge.Visibility = Visibility.Hidden;
            // Forces a full garbage collection on every stop.
            GC.Collect();
        }
    }
}
