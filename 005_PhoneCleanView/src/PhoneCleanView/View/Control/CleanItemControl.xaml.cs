/*
 * Animates a cleaning indicator: animationImage spins around its centre without end, and a short
 * fade-out hides animationImage and cleaningImage. Completed handlers chain the steps.
 * cleanimage_fadeout_Completed shows both images again and starts the rotation, and completing the
 * rotate fade-out calls FadeinCleanImage.
 */
namespace PhoneCleanView.View.Control {
    using PhoneCleanView.Utilities;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// Interaction logic for CleanItemControl.xaml
    /// </summary>
    public partial class CleanItemControl : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Keeps a reference to the endless rotation storyboard after it begins. Each call to
        /// RotateCleaningImage replaces it.
        /// </summary>
        private Storyboard rotate_cleaningAnimation;
        
        private Storyboard rotateImage_fadeout;
        
        public CleanItemControl() {
            this.InitializeComponent();
        }

        public void FadeOutCleanImage() {
        }
        
        private void cleanimage_fadeout_Completed(object sender, EventArgs e) {
            this.animationImage.Visibility = Visibility.Visible;
            this.cleaningImage.Visibility = Visibility.Visible;
            this.RotateCleaningImage();
        }

        /// <summary>
        /// Rotate the cleaning image for the scanning.
        /// </summary>
        public void RotateCleaningImage() {
            this.rotate_cleaningAnimation = new Storyboard();
            // Only the To value is given, so each cycle animates the angle from its current base
            // value to 360 over 1.2 s. RepeatBehavior.Forever loops it until another storyboard
            // replaces it.
            DoubleAnimation rotateAnimation = new DoubleAnimation(360.0, new Duration(TimeSpan.FromSeconds(1.2)));
            // Centring the transform origin makes the image spin in place rather than around its
            // top-left corner. The Angle path assumes the image's RenderTransform is a
            // RotateTransform.
            this.animationImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            Storyboard.SetTarget(rotateAnimation, this.animationImage);
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));
            this.rotate_cleaningAnimation.RepeatBehavior = RepeatBehavior.Forever;
            this.rotate_cleaningAnimation.Children.Add(rotateAnimation);
            this.animationImage.BeginStoryboard(this.rotate_cleaningAnimation);
        }

        /// <summary>
        /// Fadeout the rotate image.
        /// </summary>
        public void FadeOutRotateImage() {
            // Both images are collapsed at once, so they disappear before the 0.1 s opacity
            // animation from 1 to 0 plays.
            this.animationImage.Visibility = Visibility.Collapsed;
            this.cleaningImage.Visibility = Visibility.Collapsed;
            this.rotateImage_fadeout = new Storyboard();
            DoubleAnimation animation1 = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.1d)));
            Storyboard.SetTarget(animation1, this.animationImage);
            Storyboard.SetTargetProperty(animation1, new PropertyPath(Image.OpacityProperty));
            this.rotateImage_fadeout.Children.Add(animation1);
            this.rotateImage_fadeout.Completed += new EventHandler(rotateImage_fadeout_Completed);
            this.animationImage.BeginStoryboard(this.rotateImage_fadeout);
            Storyboard.SetTarget(animation1, this.cleaningImage);
            Storyboard.SetTargetProperty(animation1, new PropertyPath(Image.OpacityProperty));
            this.rotateImage_fadeout.Children.Add(animation1);
            this.rotateImage_fadeout.Completed += new EventHandler(rotateImage_fadeout_Completed);
            this.cleaningImage.BeginStoryboard(this.rotateImage_fadeout);
        }

        private void rotateImage_fadeout_Completed(object sender, EventArgs e)
        {
            // When the fade-out completes, the control moves on to the fade-in step.
            this.FadeinCleanImage();
        }

        public void FadeinCleanImage() {
        }
        
        private void cleanimage_fadein_Completed(object sender, EventArgs e) {
        }
    }
}
