/*
 * Animates a tool box: choosing a tool swaps the content shown and zooms it in, while a matching
 * zoom-out is public. Expanding makes ContentPanel visible, scales it to 1 and fades it in, and
 * enlarges ToolboxPanel to 1.2. Narrowing shrinks ContentPanel to 0.8, fades it out and then hides
 * it, and returns ToolboxPanel to 1. Both directions run on the application dispatcher and build
 * new storyboards on each call. On load the control registers itself with its ToolBoxViewModel as
 * ToolboxObject.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneCleanView.ViewModel.Control;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// ToolBoxControl.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBoxControl : UserControl
    {
        /// <summary>
        /// Length of every scale key frame, in seconds. The fades use a separate fixed 0.1 seconds,
        /// so they finish halfway through the scaling.
        /// </summary>
        double scaleSeconds = 0.2;
        /// <summary>
        /// Latest storyboards, kept in fields so the Completed handlers can reach them; each
        /// animation call replaces them with new ones.
        /// </summary>
        Storyboard expand_contentPanel_storyboard;
        Storyboard expand_toolboxPanel_storyboard;
        Storyboard narrow_scancomplete_storyboard;
        public ToolBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a sender with a non-null Tag acts. The Tag text names the view the view model
        /// switches to, and the switch happens before the zoom-in starts.
        /// </summary>
        private void ToolBoxButton_Click(object sender, RoutedEventArgs e)
        {
            ToolBoxViewModel toolViewModle = this.DataContext as ToolBoxViewModel;
            Controls.ToolBtnControl ctlBtn = sender as Controls.ToolBtnControl;
            if (ctlBtn.Tag != null)
            {
                toolViewModle.ChangeToViewControl(ctlBtn.Tag.ToString());
                ExpandScanCompleteAnimation();
            }
        }

        /// <summary>
        /// Returns without animating when there is no Application. Otherwise Invoke runs the work
        /// synchronously on the UI thread, so the method can be called from any thread.
        /// </summary>
        public void ExpandScanCompleteAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Opacity is forced to 0 before the panel becomes visible, so it does not show at
                // full opacity before the fade starts.
                this.ContentPanel.Opacity = 0;
                this.ContentPanel.Visibility = System.Windows.Visibility.Visible;

                this.expand_contentPanel_storyboard = new Storyboard();//当前小项
                // Each key-frame animation has a single frame at scaleSeconds, so it eases from
                // whatever the current scale is to the frame value. After a narrow, for example,
                // ScaleX goes from 0.8 to 1 in 0.2 seconds.
                DoubleAnimationUsingKeyFrames expand_item_ctor_frame1 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame expand_item_ctor2 = new EasingDoubleKeyFrame();
                expand_item_ctor2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                expand_item_ctor2.Value = 1;
                expand_item_ctor2.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                expand_item_ctor_frame1.KeyFrames.Add(expand_item_ctor2);
                Storyboard.SetTarget(expand_item_ctor_frame1, this.ContentPanel);
                // This path resolves only when ContentPanel's RenderTransform has a ScaleX
                // property, as a ScaleTransform does; the same holds for ScaleY and for
                // ToolboxPanel.
                Storyboard.SetTargetProperty(expand_item_ctor_frame1, new PropertyPath("RenderTransform.ScaleX"));
                this.expand_contentPanel_storyboard.Children.Add(expand_item_ctor_frame1);

                DoubleAnimationUsingKeyFrames expand_item_ctor_frame2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame expand_item_ctor3 = new EasingDoubleKeyFrame();
                expand_item_ctor3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                expand_item_ctor3.Value = 1;
                expand_item_ctor3.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                expand_item_ctor_frame2.KeyFrames.Add(expand_item_ctor3); Storyboard.SetTarget(expand_item_ctor_frame2, this.ContentPanel);
                Storyboard.SetTargetProperty(expand_item_ctor_frame2, new PropertyPath("RenderTransform.ScaleY"));
                this.expand_contentPanel_storyboard.Children.Add(expand_item_ctor_frame2);

                DoubleAnimation opcityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.1)));
                Storyboard.SetTarget(opcityAnimation, this.ContentPanel);
                Storyboard.SetTargetProperty(opcityAnimation, new PropertyPath(Border.OpacityProperty));
                this.expand_contentPanel_storyboard.Children.Add(opcityAnimation);

                this.expand_contentPanel_storyboard.Completed += new EventHandler(expand_itemDetail_storyboard_Completed);
                // SnapshotAndReplace stops any running animation on these properties and starts
                // from their current animated values, so reversing midway does not jump.
                this.ContentPanel.BeginStoryboard(this.expand_contentPanel_storyboard, HandoffBehavior.SnapshotAndReplace);
                ExpandMainControlAnimation();
            }));
        }

        /// <summary>
        /// Only detaches itself; expanding needs no work on completion.
        /// </summary>
        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            this.expand_contentPanel_storyboard.Completed -= new EventHandler(expand_itemDetail_storyboard_Completed);
        }

        /// <summary>
        /// Grows ToolboxPanel to 1.2 times its size, with the same duration and easing. It runs
        /// alongside the content zoom-in because both start in the same dispatcher call.
        /// </summary>
        private void ExpandMainControlAnimation()
        {
            this.expand_toolboxPanel_storyboard = new Storyboard();
            DoubleAnimationUsingKeyFrames expand_main_ctr_frame1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame expand_main_ctr6 = new EasingDoubleKeyFrame();
            expand_main_ctr6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            expand_main_ctr6.Value = 1.2;
            expand_main_ctr6.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            expand_main_ctr_frame1.KeyFrames.Add(expand_main_ctr6);
            Storyboard.SetTarget(expand_main_ctr_frame1, this.ToolboxPanel);
            Storyboard.SetTargetProperty(expand_main_ctr_frame1, new PropertyPath("RenderTransform.ScaleX"));
            this.expand_toolboxPanel_storyboard.Children.Add(expand_main_ctr_frame1);

            DoubleAnimationUsingKeyFrames expand_main_ctr_frame2 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame expand_main_ctr8 = new EasingDoubleKeyFrame();
            expand_main_ctr8.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            expand_main_ctr8.Value = 1.2;
            expand_main_ctr8.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            expand_main_ctr_frame2.KeyFrames.Add(expand_main_ctr8); Storyboard.SetTarget(expand_main_ctr_frame2, this.ToolboxPanel);
            Storyboard.SetTargetProperty(expand_main_ctr_frame2, new PropertyPath("RenderTransform.ScaleY"));
            this.expand_toolboxPanel_storyboard.Children.Add(expand_main_ctr_frame2);

            this.ToolboxPanel.BeginStoryboard(expand_toolboxPanel_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Reverse of ExpandScanCompleteAnimation, guarded and dispatched the same way. The panel
        /// is made visible first so the fade-out is seen even if the panel was hidden.
        /// </summary>
        public void NarrowScanCompleteAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.ContentPanel.Visibility = System.Windows.Visibility.Visible;

                this.narrow_scancomplete_storyboard = new Storyboard();
                DoubleAnimationUsingKeyFrames narrow_itemDetail_frame1 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame narrow_itemDetail_ctor3 = new EasingDoubleKeyFrame();
                narrow_itemDetail_ctor3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                narrow_itemDetail_ctor3.Value = 0.8;
                narrow_itemDetail_ctor3.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                narrow_itemDetail_frame1.KeyFrames.Add(narrow_itemDetail_ctor3);
                Storyboard.SetTarget(narrow_itemDetail_frame1, this.ContentPanel);
                Storyboard.SetTargetProperty(narrow_itemDetail_frame1, new PropertyPath("RenderTransform.ScaleX"));
                this.narrow_scancomplete_storyboard.Children.Add(narrow_itemDetail_frame1);

                DoubleAnimationUsingKeyFrames narrow_itemDetail_frame2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame narrow_itemDetail_ctor4 = new EasingDoubleKeyFrame();
                narrow_itemDetail_ctor4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                narrow_itemDetail_ctor4.Value = 0.8;
                narrow_itemDetail_ctor4.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
                narrow_itemDetail_frame2.KeyFrames.Add(narrow_itemDetail_ctor4); Storyboard.SetTarget(narrow_itemDetail_frame2, this.ContentPanel);
                Storyboard.SetTargetProperty(narrow_itemDetail_frame2, new PropertyPath("RenderTransform.ScaleY"));
                this.narrow_scancomplete_storyboard.Children.Add(narrow_itemDetail_frame2);

                // The fade reaches 0 after 0.1 seconds, while the shrink toward 0.8 continues
                // until 0.2 seconds.
                DoubleAnimation opcityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.1)));
                Storyboard.SetTarget(opcityAnimation, this.ContentPanel);
                Storyboard.SetTargetProperty(opcityAnimation, new PropertyPath(Border.OpacityProperty));
                this.narrow_scancomplete_storyboard.Children.Add(opcityAnimation);

                this.narrow_scancomplete_storyboard.Completed += new EventHandler(narrow_itemDetail_storyboard_Completed);
                this.ContentPanel.BeginStoryboard(this.narrow_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
                NarrowMainControlAnimation();
            }));
        }

        /// <summary>
        /// Hides ContentPanel once the storyboard finishes. A Hidden element keeps its layout space
        /// but no longer draws or takes input, and the next expand makes it visible again.
        /// </summary>
        private void narrow_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            this.narrow_scancomplete_storyboard.Completed -= new EventHandler(narrow_itemDetail_storyboard_Completed);
            this.ContentPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Returns ToolboxPanel to scale 1; from the 1.2 left by an expand, it shrinks over 0.2
        /// seconds with the same easing.
        /// </summary>
        private void NarrowMainControlAnimation()
        {
            this.narrow_scancomplete_storyboard = new Storyboard();
            DoubleAnimationUsingKeyFrames narrow_main_ctr_frame1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame narrow_main_ctr6 = new EasingDoubleKeyFrame();
            narrow_main_ctr6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            narrow_main_ctr6.Value = 1;
            narrow_main_ctr6.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            narrow_main_ctr_frame1.KeyFrames.Add(narrow_main_ctr6);
            Storyboard.SetTarget(narrow_main_ctr_frame1, this.ToolboxPanel);
            Storyboard.SetTargetProperty(narrow_main_ctr_frame1, new PropertyPath("RenderTransform.ScaleX"));
            this.narrow_scancomplete_storyboard.Children.Add(narrow_main_ctr_frame1);

            DoubleAnimationUsingKeyFrames narrow_main_ctr_frame2 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame narrow_main_ctr8 = new EasingDoubleKeyFrame();
            narrow_main_ctr8.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            narrow_main_ctr8.Value = 1;
            narrow_main_ctr8.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut };
            narrow_main_ctr_frame2.KeyFrames.Add(narrow_main_ctr8); Storyboard.SetTarget(narrow_main_ctr_frame2, this.ToolboxPanel);
            Storyboard.SetTargetProperty(narrow_main_ctr_frame2, new PropertyPath("RenderTransform.ScaleY"));
            this.narrow_scancomplete_storyboard.Children.Add(narrow_main_ctr_frame2);

            this.ToolboxPanel.BeginStoryboard(narrow_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Gives the view model a reference to this control so it can reach the public animation
        /// methods. A DataContext that is not a ToolBoxViewModel throws here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ToolBoxViewModel).ToolboxObject = this;
        }

        public void UpdateToolBoxItems()
        {
        }
    }

}
