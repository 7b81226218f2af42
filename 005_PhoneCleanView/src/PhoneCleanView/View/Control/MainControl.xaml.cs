/*
 * Code-behind for a WPF user control that animates its named panels: fades between tip texts,
 * swaps the device image for a scan button, and scales the scan and not-connected borders up or
 * down. On load it hands itself to a MainControlViewModel found in DataContext, so the view model
 * can call the public animation methods. Each public method returns at once if there is no
 * Application, then builds a new storyboard on the UI thread through Dispatcher.Invoke. Most
 * sequences are chained: a fade-out's Completed handler changes Visibility and starts a matching
 * fade-in, and that fade-in's handler removes both storyboards and sets their fields to null. The
 * storyboard fields are the state shared between each starting method and its Completed handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using PhoneCleanView.Controls;


namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// MainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainControl : System.Windows.Controls.UserControl
    {
        #region 字段
        /// <summary>
        /// Fade-out of remarkPanel. FadeOutConnectTipsAnimation replaces it on every call, and
        /// fadein_storyboard_Completed sets it to null after removing it from the panel.
        /// </summary>
        private Storyboard fadeout_storyboard = new Storyboard();
        private Storyboard fadein_storyboard = new Storyboard();
        private Storyboard fadeout_device_storyboard = new Storyboard();
        private Storyboard fadein_scanBtn_storyboard = new Storyboard();
        private Storyboard fadeout_connecting_storyboard = new Storyboard(); // connecting txt 的第一个动画
        private Storyboard fadein_connecting_storyboard = new Storyboard();// connected txt 第二个动画
        private Storyboard fadeout_notconnect_storyboard = new Storyboard();// notConnect panel fadeout 动画
        private Storyboard fadein_otherpanel_storyboard = new Storyboard();// toolboxrestore maincontrol 动画
        /// <summary>
        /// Built on each ExpandScanCompleteAnimation call; its Completed handler stops it and sets
        /// it to null.
        /// </summary>
        Storyboard expand_scancomplete_storyboard;
        /// <summary>
        /// Set twice per NarrowScanCompleteAnimation call: first to the ScanCleanBorder storyboard,
        /// then to the notConnectBorder storyboard by NarrowMainControlAnimation, so it ends up
        /// holding the second one.
        /// </summary>
        Storyboard narrow_scancomplete_storyboard;
        /// <summary>
        /// Created only on the first ExpandMainControlAnimation call and kept after that; it drives
        /// the scaling of notConnectBorder.
        /// </summary>
        Storyboard narrow_connected_storyboard;
        Storyboard scaleTransform_storyboard = new Storyboard();
        /// <summary>
        /// Key time in seconds for every scale keyframe. Opacity fades use their own 0.1 s and 0.2
        /// s durations, so in an expand the fade is done after 0.1 s while scaling runs until 0.4
        /// s.
        /// </summary>
        double scaleSeconds = 0.4;
        #endregion

        public MainControl()
        {
            // Creates the named elements (remarkPanel, TxtConnect, ScanCleanBorder and others)
            // that every animation method targets.
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The `is` test fails on a null or foreign DataContext, so in that case no instance is
            // registered and the view model cannot start any animation.
            if (DataContext != null && DataContext is PhoneCleanView.ViewModel.Control.MainControlViewModel)
            {
                (DataContext as PhoneCleanView.ViewModel.Control.MainControlViewModel).MainControlInstence = this;
            }
        }

        /// <summary>
        /// 第一次的淡出动画
        /// </summary>
        public void FadeOutConnectTipsAnimation()
        {
            // With no running Application, for example in a designer or after shutdown, nothing is
            // animated and no visibility changes.
            if (Application.Current == null)
            {
                return;
            }
            // Invoke is synchronous. A worker-thread caller waits until the storyboard has been
            // started, not until it has finished.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                fadeout_storyboard = new Storyboard();
                DoubleAnimation fadeOutAnima = new DoubleAnimation(1d, 0d, new Duration(TimeSpan.FromSeconds(0.2d)));
                Storyboard.SetTarget(fadeOutAnima, this.remarkPanel);
                Storyboard.SetTargetProperty(fadeOutAnima, new PropertyPath(UserControl.OpacityProperty));

                fadeout_storyboard.Children.Add(fadeOutAnima);
                fadeout_storyboard.Completed += fadeout_storyboard_Completed;
                // Stop makes opacity fall back to its base value when the fade ends. The Completed
                // handler therefore hides the panel through Visibility.
                fadeout_storyboard.FillBehavior = FillBehavior.Stop;
                // The trailing true makes the storyboard controllable, which the later Remove call
                // on remarkPanel relies on. SnapshotAndReplace takes over any running opacity
                // animation from its current value.
                this.remarkPanel.BeginStoryboard(fadeout_storyboard, HandoffBehavior.SnapshotAndReplace, true);
            }));
        }

        /// <summary>
        /// Second step of the first sequence: show scanRemarkPanel, hide remarkPanel, then fade
        /// scanRemarkPanel in.
        /// </summary>
        private void fadeout_storyboard_Completed(object sender, EventArgs e)
        {
            this.scanRemarkPanel.Visibility = Visibility.Visible;
            this.remarkPanel.Visibility = Visibility.Hidden;
            fadeout_storyboard.Completed -= fadeout_storyboard_Completed;

            FadeInScanTipsAnimation();
           
        }

        /// <summary>
        /// 淡入动画
        /// </summary>
        private void FadeInScanTipsAnimation()
        {
            // No FillBehavior is set, so the default HoldEnd keeps scanRemarkPanel at opacity 1
            // until the storyboard is removed in fadein_storyboard_Completed.
            fadein_storyboard = new Storyboard();
            DoubleAnimation fadeInAnima = new DoubleAnimation(0d, 1d, new Duration(TimeSpan.FromSeconds(0.2d)));
            Storyboard.SetTarget(fadeInAnima, this.scanRemarkPanel);
            Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

            fadein_storyboard.Children.Add(fadeInAnima);
            fadein_storyboard.Completed += fadein_storyboard_Completed;
            this.scanRemarkPanel.BeginStoryboard(fadein_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Last step of the first sequence. It runs only after both fades, so both storyboards are
        /// removed here at once.
        /// </summary>
        private void fadein_storyboard_Completed(object sender, EventArgs e)
        {
            if (fadeout_storyboard != null)
            {
                // Removing the storyboard clears its animation from the element, so opacity falls
                // back to the element's local value. Setting the field to null drops the
                // reference.
                fadeout_storyboard.Remove(this.remarkPanel);
                fadeout_storyboard = null;
            }

            if (fadein_storyboard != null)
            {
                fadein_storyboard.Remove(this.scanRemarkPanel);
                fadein_storyboard = null;
            }

            // Puts the connect texts back in their starting state, TxtConnect visible and
            // TxtConnecting hidden, which FadeOutConnectTextAnimation later reverses.
            this.TxtConnect.Visibility = Visibility.Visible;
            this.TxtConnecting.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// connected text 淡出动画
        /// </summary>
        public void FadeOutConnectTextAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Fades TxtConnect out over 0.2 s. The chain continues in
                // fadeout_connecting_storyboard_Completed and ends in
                // fadein_connecting_storyboard_Completed.
                fadeout_connecting_storyboard = new Storyboard();
                DoubleAnimation fadeOutAnima = new DoubleAnimation(1d, 0d, new Duration(TimeSpan.FromSeconds(0.2d)));
                Storyboard.SetTarget(fadeOutAnima, this.TxtConnect);
                Storyboard.SetTargetProperty(fadeOutAnima, new PropertyPath(UserControl.OpacityProperty));

                fadeout_connecting_storyboard.Children.Add(fadeOutAnima);
                fadeout_connecting_storyboard.Completed += fadeout_connecting_storyboard_Completed;
                fadeout_connecting_storyboard.FillBehavior = FillBehavior.Stop;
                this.TxtConnect.BeginStoryboard(fadeout_connecting_storyboard, HandoffBehavior.SnapshotAndReplace, true);
            }));
        }

        private void fadeout_connecting_storyboard_Completed(object sender, EventArgs e)
        {
            fadeout_connecting_storyboard.Completed -= fadeout_storyboard_Completed;
            this.TxtConnect.Visibility = Visibility.Hidden;
            this.TxtConnecting.Visibility = Visibility.Visible;
            // Setting a local opacity of 0 before the fade-in starts keeps TxtConnecting from
            // showing at full opacity for a frame once it becomes visible.
            this.TxtConnecting.Opacity = 0;

            FadeInConnectingAnimation();
        }

        
        /// <summary>
        /// connecting text淡入动画
        /// </summary>
        private void FadeInConnectingAnimation()
        {
            fadein_connecting_storyboard = new Storyboard();
            DoubleAnimation fadeInAnima = new DoubleAnimation(0d, 1d, new Duration(TimeSpan.FromSeconds(0.2d)));
            Storyboard.SetTarget(fadeInAnima, this.TxtConnecting);
            Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

            fadein_connecting_storyboard.Children.Add(fadeInAnima);
            fadein_connecting_storyboard.Completed += fadein_connecting_storyboard_Completed;
            // Stop makes TxtConnecting fall back to the local value 0 set in the previous handler
            // once this fade ends; the Completed handler restores it.
            fadein_connecting_storyboard.FillBehavior = FillBehavior.Stop;
            this.TxtConnecting.BeginStoryboard(fadein_connecting_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        private void fadein_connecting_storyboard_Completed(object sender, EventArgs e)
        {
            fadein_connecting_storyboard.Completed -= fadein_connecting_storyboard_Completed;
            if (fadeout_connecting_storyboard != null)
            {
                fadeout_connecting_storyboard.Remove(this.TxtConnect);
                fadeout_connecting_storyboard = null;
            }

            if (fadein_connecting_storyboard != null)
            {
                fadein_connecting_storyboard.Remove(this.TxtConnecting);
                fadein_connecting_storyboard = null;
            }

            // Without this line the text would vanish as soon as the fade-in ended, because
            // FillBehavior.Stop returned opacity to the local 0.
            this.TxtConnecting.Opacity = 1;
            this.TxtConnecting.Visibility = Visibility.Visible;
            // Forces a full garbage collection after both storyboard references have been set to
            // null.
            GC.Collect();
        }

        /// <summary>
        /// device image淡出动画
        /// </summary>
        public void FadeOutDeviceImageAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Fades deviceImg out over 0.2 s. When it completes, the scan button takes the
                // image's place and fades in.
                fadeout_device_storyboard = new Storyboard();
                DoubleAnimation fadeOutAnima = new DoubleAnimation(1d, 0d, new Duration(TimeSpan.FromSeconds(0.2d)));
                Storyboard.SetTarget(fadeOutAnima, this.deviceImg);
                Storyboard.SetTargetProperty(fadeOutAnima, new PropertyPath(UserControl.OpacityProperty));

                fadeout_device_storyboard.Children.Add(fadeOutAnima);
                fadeout_device_storyboard.Completed += fadeout_device_storyboard_Completed;
                fadeout_device_storyboard.FillBehavior = FillBehavior.Stop;
                this.deviceImg.BeginStoryboard(fadeout_device_storyboard, HandoffBehavior.SnapshotAndReplace);
            }));
        }

        private void fadeout_device_storyboard_Completed(object sender, EventArgs e)
        {
            this.deviceImg.Visibility = Visibility.Hidden;
            this.scanBtnBorder.Visibility = Visibility.Visible;
            // The button becomes visible at local opacity 0 so that FadeInScanButtonAnimation
            // ramps it from 0 to 1 without a flash.
            this.scanBtnBorder.Opacity = 0.0;

            FadeInScanButtonAnimation();
        }

        /// <summary>
        /// scan button淡入动画
        /// </summary>
        private void FadeInScanButtonAnimation()
        {
            // Uses the default HoldEnd, so scanBtnBorder stays at opacity 1 until the storyboard
            // is removed in the next handler.
            fadein_scanBtn_storyboard = new Storyboard();
            DoubleAnimation fadeInAnima = new DoubleAnimation(0d, 1d, new Duration(TimeSpan.FromSeconds(0.2d)));
            Storyboard.SetTarget(fadeInAnima, this.scanBtnBorder);
            Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

            fadein_scanBtn_storyboard.Children.Add(fadeInAnima);
            fadein_scanBtn_storyboard.Completed += fadein_scanBtn_storyboard_Completed;
            this.scanBtnBorder.BeginStoryboard(fadein_scanBtn_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Ends the device-image sequence by removing the fade-out from deviceImg and the fade-in
        /// from scanBtnBorder, then setting both fields to null.
        /// </summary>
        private void fadein_scanBtn_storyboard_Completed(object sender, EventArgs e)
        {
            if (fadeout_device_storyboard != null)
            {
                fadeout_device_storyboard.Remove(this.deviceImg);
                fadeout_device_storyboard = null;
            }

            if (fadein_scanBtn_storyboard != null)
            {
                fadein_scanBtn_storyboard.Remove(this.scanBtnBorder);
                fadein_scanBtn_storyboard = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Fades notConnectBorder out over 0.1 s. Its Completed handler hides both notConnectBorder
        /// and ScanCleanBorder and fades ToolboxRestoreBorder in.
        /// </summary>
        public void FadeOutNotConnectPanelAnimation(bool isScanComplete)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                fadeout_notconnect_storyboard = new Storyboard();
                DoubleAnimation fadeOutAnima = new DoubleAnimation(1d, 0d, new Duration(TimeSpan.FromSeconds(0.1d)));
                Storyboard.SetTarget(fadeOutAnima, this.notConnectBorder);
                Storyboard.SetTargetProperty(fadeOutAnima, new PropertyPath(UserControl.OpacityProperty));

                fadeout_notconnect_storyboard.Children.Add(fadeOutAnima);
                fadeout_notconnect_storyboard.Completed += ToToolboxRestore_storyboard_Completed;
                fadeout_notconnect_storyboard.FillBehavior = FillBehavior.Stop;
                this.notConnectBorder.BeginStoryboard(fadeout_notconnect_storyboard, HandoffBehavior.SnapshotAndReplace);
            }));
        }

        private void ToToolboxRestore_storyboard_Completed(object sender, EventArgs e)
        {
            fadeout_notconnect_storyboard.Completed -= ToToolboxRestore_storyboard_Completed;
            notConnectBorder.Visibility = Visibility.Hidden;
            ScanCleanBorder.Visibility = Visibility.Hidden;
            ToolboxRestoreBorder.Visibility = Visibility.Visible;
            // Sets a local opacity of 0 so the panel starts transparent when
            // FadeInOtherPanelAnimation runs.
            ToolboxRestoreBorder.Opacity = 0.0;
            FadeInOtherPanelAnimation();
        }

        /// <summary>
        /// toolbox restore panel淡入动画
        /// </summary>
        private void FadeInOtherPanelAnimation()
        {
            // No Completed handler is attached. With the default HoldEnd, ToolboxRestoreBorder
            // stays at opacity 1 and the field keeps the last storyboard.
            fadein_otherpanel_storyboard = new Storyboard();
            DoubleAnimation fadeInAnima = new DoubleAnimation(0d, 1d, new Duration(TimeSpan.FromSeconds(0.2d)));
            Storyboard.SetTarget(fadeInAnima, this.ToolboxRestoreBorder);
            Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

            fadein_otherpanel_storyboard.Children.Add(fadeInAnima);
            this.ToolboxRestoreBorder.BeginStoryboard(fadein_otherpanel_storyboard, HandoffBehavior.SnapshotAndReplace);
        }
        /// <summary>
        /// 扫描完成后mainControl展开动画
        /// </summary>
        public void ExpandScanCompleteAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // ScanCleanBorder is made visible at opacity 0, so it appears only as the 0.1 s
                // fade-in below brings it up.
                this.ScanCleanBorder.Opacity = 0;
                this.ScanCleanBorder.Visibility = Visibility.Visible;
                this.expand_scancomplete_storyboard = new Storyboard();
                // A keyframe animation with a single keyframe starts from the current scale value.
                // After a narrow, ScanCleanBorder eases from 0.8 back to 1 over 0.4 s.
                DoubleAnimationUsingKeyFrames kfAnima0 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame kfEasing0 = new EasingDoubleKeyFrame();
                kfEasing0.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                kfEasing0.Value = 1;
                kfEasing0.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                kfAnima0.KeyFrames.Add(kfEasing0);
                Storyboard.SetTarget(kfAnima0, this.ScanCleanBorder);
                // The path resolves only if ScanCleanBorder's RenderTransform is a ScaleTransform;
                // otherwise WPF throws when the storyboard begins.
                Storyboard.SetTargetProperty(kfAnima0, new PropertyPath("RenderTransform.ScaleX"));
                this.expand_scancomplete_storyboard.Children.Add(kfAnima0);

                DoubleAnimationUsingKeyFrames kfAnima1 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame kfEasing1 = new EasingDoubleKeyFrame();
                kfEasing1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));//设置动画时间，以动画开始为起点
                kfEasing1.Value = 1;
                kfEasing1.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                kfAnima1.KeyFrames.Add(kfEasing1);
                Storyboard.SetTarget(kfAnima1, this.ScanCleanBorder);
                Storyboard.SetTargetProperty(kfAnima1, new PropertyPath("RenderTransform.ScaleY"));
                this.expand_scancomplete_storyboard.Children.Add(kfAnima1);

                DoubleAnimation fadeInAnima = new DoubleAnimation(0.0, 1d, new Duration(TimeSpan.FromSeconds(0.1d)));
                Storyboard.SetTarget(fadeInAnima, this.ScanCleanBorder);
                Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

                expand_scancomplete_storyboard.Children.Add(fadeInAnima);
                expand_scancomplete_storyboard.Completed += expand_itemDetail_storyboard_Completed;
                this.ScanCleanBorder.BeginStoryboard(expand_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
                // Runs in the same dispatcher call, so notConnectBorder scales to 1.2 while
                // ScanCleanBorder scales to 1, both over scaleSeconds.
                ExpandMainControlAnimation();
            }));
        }

        /// <summary>
        /// Stops the expand storyboard and sets the field to null, so the next
        /// ExpandScanCompleteAnimation builds a new one.
        /// </summary>
        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            expand_scancomplete_storyboard.Completed -= expand_itemDetail_storyboard_Completed;
            if (expand_scancomplete_storyboard != null)
            {
                expand_scancomplete_storyboard.Stop();
                expand_scancomplete_storyboard = null;
            }
        }

        /// <summary>
        /// 
        /// 展开动画
        /// </summary>
        private void ExpandMainControlAnimation()
        {
            if (this.narrow_connected_storyboard == null)
            {
                this.narrow_connected_storyboard = new Storyboard();
            }

            DoubleAnimationUsingKeyFrames kfAnima0 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame kfEasing0 = new EasingDoubleKeyFrame();
            kfEasing0.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            // Enlarges notConnectBorder by 20 percent. NarrowMainControlAnimation brings it back
            // to 1.
            kfEasing0.Value = 1.2;
            kfEasing0.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            kfAnima0.KeyFrames.Add(kfEasing0);
            Storyboard.SetTarget(kfAnima0, this.notConnectBorder);
            Storyboard.SetTargetProperty(kfAnima0, new PropertyPath("RenderTransform.ScaleX"));
            narrow_connected_storyboard.Children.Add(kfAnima0);

            DoubleAnimationUsingKeyFrames kfAnima1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame kfEasing1 = new EasingDoubleKeyFrame();
            kfEasing1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));//设置动画时间，以动画开始为起点
            kfEasing1.Value = 1.2;
            kfEasing1.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            kfAnima1.KeyFrames.Add(kfEasing1);
            Storyboard.SetTarget(kfAnima1, this.notConnectBorder);
            Storyboard.SetTargetProperty(kfAnima1, new PropertyPath("RenderTransform.ScaleY"));
            narrow_connected_storyboard.Children.Add(kfAnima1);
            // SnapshotAndReplace takes over from any scale animation still running on
            // notConnectBorder, such as a narrow in progress, starting from its current value.
            this.notConnectBorder.BeginStoryboard(narrow_connected_storyboard, HandoffBehavior.SnapshotAndReplace);

        }

        /// <summary>
        /// mainControl 缩小动画
        /// </summary>
        public void NarrowScanCompleteAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Kept visible for the whole shrink and fade;
                // narrow_itemDetail_storyboard_Completed hides it at the end.
                ScanCleanBorder.Visibility = Visibility.Visible;
                this.narrow_scancomplete_storyboard = new Storyboard();
                DoubleAnimationUsingKeyFrames kfAnima0 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame kfEasing0 = new EasingDoubleKeyFrame();
                kfEasing0.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                // Shrinks ScanCleanBorder to 80 percent. Starting from 1, it reaches 0.8 at 0.4 s,
                // while opacity already reaches 0 at 0.1 s.
                kfEasing0.Value = 0.8;
                kfEasing0.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                kfAnima0.KeyFrames.Add(kfEasing0);
                Storyboard.SetTarget(kfAnima0, this.ScanCleanBorder);
                Storyboard.SetTargetProperty(kfAnima0, new PropertyPath("RenderTransform.ScaleX"));
                this.narrow_scancomplete_storyboard.Children.Add(kfAnima0);

                DoubleAnimationUsingKeyFrames kfAnima1 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame kfEasing1 = new EasingDoubleKeyFrame();
                kfEasing1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));//设置动画时间，以动画开始为起点
                kfEasing1.Value = 0.8;
                kfEasing1.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                kfAnima1.KeyFrames.Add(kfEasing1);
                Storyboard.SetTarget(kfAnima1, this.ScanCleanBorder);
                Storyboard.SetTargetProperty(kfAnima1, new PropertyPath("RenderTransform.ScaleY"));
                this.narrow_scancomplete_storyboard.Children.Add(kfAnima1);

                DoubleAnimation fadeInAnima = new DoubleAnimation(1, 0.0, new Duration(TimeSpan.FromSeconds(0.1d)));
                Storyboard.SetTarget(fadeInAnima, this.ScanCleanBorder);
                Storyboard.SetTargetProperty(fadeInAnima, new PropertyPath(UserControl.OpacityProperty));

                narrow_scancomplete_storyboard.Children.Add(fadeInAnima);
                narrow_scancomplete_storyboard.Completed += narrow_itemDetail_storyboard_Completed;
                this.ScanCleanBorder.BeginStoryboard(narrow_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
                // Starts the notConnectBorder shrink from 1.2 back to 1 in parallel. The call
                // reassigns narrow_scancomplete_storyboard.
                NarrowMainControlAnimation();
            }));
        }

        /// <summary>
        /// The narrow animations use HoldEnd, so ScanCleanBorder stays at opacity 0 and scale 0.8
        /// until a later expand replaces them. Hiding it also stops hit testing on it.
        /// </summary>
        private void narrow_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            narrow_scancomplete_storyboard.Completed -= narrow_itemDetail_storyboard_Completed;
            ScanCleanBorder.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// 缩小动画
        /// </summary>
        private void NarrowMainControlAnimation()
        {
            // Replaces the field value set just before by NarrowScanCompleteAnimation. From here
            // on the field refers to this notConnectBorder storyboard.
            this.narrow_scancomplete_storyboard = new Storyboard();
            DoubleAnimationUsingKeyFrames kfAnima0 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame kfEasing0 = new EasingDoubleKeyFrame();
            kfEasing0.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            kfEasing0.Value = 1;
            kfEasing0.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            kfAnima0.KeyFrames.Add(kfEasing0);
            Storyboard.SetTarget(kfAnima0, this.notConnectBorder);
            Storyboard.SetTargetProperty(kfAnima0, new PropertyPath("RenderTransform.ScaleX"));
            narrow_scancomplete_storyboard.Children.Add(kfAnima0);

            DoubleAnimationUsingKeyFrames kfAnima1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame kfEasing1 = new EasingDoubleKeyFrame();
            kfEasing1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));//设置动画时间，以动画开始为起点
            kfEasing1.Value = 1;
            kfEasing1.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            kfAnima1.KeyFrames.Add(kfEasing1);
            Storyboard.SetTarget(kfAnima1, this.notConnectBorder);
            Storyboard.SetTargetProperty(kfAnima1, new PropertyPath("RenderTransform.ScaleY"));
            narrow_scancomplete_storyboard.Children.Add(kfAnima1);
            this.notConnectBorder.BeginStoryboard(narrow_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        private void TxtConnect_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps TipsLine 24 units wider than the connect text. For example, a text width of
            // 120 gives a line width of 144.
            this.TipsLine.Width = e.NewSize.Width + 24;
        }
        
    }

}
