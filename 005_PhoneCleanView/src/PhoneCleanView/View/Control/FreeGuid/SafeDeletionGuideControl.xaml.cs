/*
 * Loops an animation of a file image fading and sliding while a line image stretches, until the
 * owner stops it. Loaded clears the stop flag and starts a cycle. Each cycle posts three 3-second
 * animations to the dispatcher, using storyboards kept in fields. The line storyboard's Completed
 * handler snaps both images back with zero-length animations, empties the storyboards and starts
 * the next cycle. StopAllAnimation sets the flag that both the posted work and the Completed
 * handler check, then clears and drops every storyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control.FreeGuid
{
    /// <summary>
    /// Interaction logic for SafeDeletionGuideControl.xaml
    /// </summary>
    public partial class SafeDeletionGuideControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created lazily and reused across cycles; animations are added to them in each cycle.
        /// </summary>
        Storyboard nationFileStory;
        Storyboard expandLineStory;

        Storyboard recoverFileStory;
        Storyboard recoverLineStory;

        Storyboard nationOpacityStory;

        /// <summary>
        /// Set by StopAllAnimation and cleared on Loaded; checked before each cycle starts and
        /// before each reset, so the loop ends once it is true.
        /// </summary>
        bool animationStopped;

        public SafeDeletionGuideControl()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            animationStopped = false;
            NationFileAnimation();
        }

        private void NationFileAnimation()
        {
            if (nationFileStory == null)
            {
                nationFileStory = new Storyboard();
            }

            if (expandLineStory == null)
            {
                expandLineStory = new Storyboard();
            }

            if (nationOpacityStory == null)
            {
                nationOpacityStory = new Storyboard();
            }

            // The work is queued rather than run inline, so when called from the Completed handler
            // the next cycle starts after that handler returns. The flag is rechecked because
            // StopAllAnimation may run before the queued work, after which the storyboard fields
            // are null.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (animationStopped)
                    {
                        return;
                    }
                    DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(3)));
                    Storyboard.SetTarget(animation, this.fileImg);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                    nationOpacityStory.Children.Add(animation);
                    fileImg.BeginStoryboard(nationOpacityStory, HandoffBehavior.SnapshotAndReplace);

                    // The top margin animates to 52 (118 - 66) over 3 seconds while the image
                    // fades to 0.
                    ThicknessAnimation moveFileAnimation = new ThicknessAnimation(new Thickness(0, 118 - 66, 0, 0), new Duration(TimeSpan.FromSeconds(3)));
                    Storyboard.SetTarget(moveFileAnimation, this.fileImg);
                    Storyboard.SetTargetProperty(moveFileAnimation, new PropertyPath(FrameworkElement.MarginProperty));
                    nationFileStory.Children.Add(moveFileAnimation);

                    fileImg.BeginStoryboard(nationFileStory, HandoffBehavior.SnapshotAndReplace);

                    // Line opacity is set directly, not animated.
                    this.lineImg.Opacity = 1;

                    DoubleAnimation lineAnimation = new DoubleAnimation(0.6, new Duration(TimeSpan.FromSeconds(3)));
                    Storyboard.SetTarget(lineAnimation, this.lineImg);
                    Storyboard.SetTargetProperty(lineAnimation, new PropertyPath("RenderTransform.ScaleY"));
                    expandLineStory.Children.Add(lineAnimation);
                    // Completed is subscribed on every cycle; the handler removes it before
                    // starting the next cycle, keeping one subscription.
                    expandLineStory.Completed += new EventHandler(expandLineStory_Completed);
                    lineImg.BeginStoryboard(expandLineStory, HandoffBehavior.SnapshotAndReplace);
                }));
        }

        /// <summary>
        /// Runs when the line has finished growing to ScaleY 0.6.
        /// </summary>
        void expandLineStory_Completed(object sender, EventArgs e)
        {
            if (animationStopped)
            {
                return;
            }
            if (nationFileStory != null)
            {
                nationFileStory.Children.Clear();
            }

            if (expandLineStory != null)
            {
                expandLineStory.Children.Clear();
                // A new delegate instance still removes the earlier one, since delegate equality
                // compares target and method; without this, each cycle would add another handler.
                expandLineStory.Completed -= new EventHandler(expandLineStory_Completed);
            }
            if (recoverFileStory == null)
            {
                recoverFileStory = new Storyboard();
            }

            if (recoverLineStory == null)
            {
                recoverLineStory = new Storyboard();
            }

            if (recoverFileStory != null)
            {
                // Zero-second animations snap the file back to opacity 1 and top margin 15, and
                // the line to ScaleY 0.2, holding those values as the start of the next cycle.
                DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0)));
                Storyboard.SetTarget(animation, this.fileImg);
                Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                recoverFileStory.Children.Add(animation);
                fileImg.BeginStoryboard(recoverFileStory, HandoffBehavior.SnapshotAndReplace);
            }

            if (recoverFileStory != null)
            {
                ThicknessAnimation moveFileAnimation = new ThicknessAnimation(new Thickness(0, 15, 0, 0), new Duration(TimeSpan.FromSeconds(0)));
                Storyboard.SetTarget(moveFileAnimation, this.fileImg);
                Storyboard.SetTargetProperty(moveFileAnimation, new PropertyPath(FrameworkElement.MarginProperty));
                recoverFileStory.Children.Add(moveFileAnimation);
                // recoverFileStory was already begun with the opacity animation; this second
                // Begin, with SnapshotAndReplace, applies both the opacity and margin animations.
                fileImg.BeginStoryboard(recoverFileStory, HandoffBehavior.SnapshotAndReplace);
            }

            if (recoverLineStory != null)
            {
                DoubleAnimation lineAnimation = new DoubleAnimation(0.2, new Duration(TimeSpan.FromSeconds(0)));
                Storyboard.SetTarget(lineAnimation, this.lineImg);
                Storyboard.SetTargetProperty(lineAnimation, new PropertyPath("RenderTransform.ScaleY"));
                recoverLineStory.Children.Add(lineAnimation);
                lineImg.BeginStoryboard(recoverLineStory, HandoffBehavior.SnapshotAndReplace);
            }

            if (recoverFileStory != null)
            {
                // Emptied after being begun so the next cycle adds its reset animations to an
                // empty storyboard.
                recoverFileStory.Children.Clear();
            }

            if (recoverLineStory != null)
            {
                recoverLineStory.Children.Clear();
            }
            // Starts the next cycle, making the animation loop until the flag is set.
            NationFileAnimation();
        }

        /// <summary>
        /// Called by the owner to end the loop: the posted work and the Completed handler return at
        /// the flag check instead of starting or resetting anything. The fields are nulled so a
        /// later Loaded, which clears the flag, builds fresh storyboards through the lazy checks.
        /// </summary>
        public void StopAllAnimation()
        {
            animationStopped = true;
            if (nationFileStory != null)
            {
                nationFileStory.Children.Clear();
            }
            if (recoverFileStory != null)
            {
                recoverFileStory.Children.Clear();
            }
            if (expandLineStory != null)
            {
                expandLineStory.Children.Clear();
            }
            if (recoverLineStory != null)
            {
                recoverLineStory.Children.Clear();
            }

            if (nationOpacityStory != null)
            {
                nationOpacityStory.Children.Clear();
            }
            nationOpacityStory = null;
            expandLineStory = null;
            nationFileStory = null;
            recoverFileStory = null;
            recoverLineStory = null;
        }
    }
}
