/*
 * Runs two looping WPF animations while the control is loaded: blocks that glide down and fade
 * out, and a pair of rings that pulse outward. Loading builds the block image list and starts both
 * loops. A DispatcherTimer then adds one new block every 0.4 s, and when a block's storyboard
 * completes, the oldest grid child is removed. The ring pulses chain themselves through a
 * storyboard Completed handler and a background thread that waits 500 ms before queuing the next
 * pulse on the dispatcher. Unloading stops the timer, and no new ring pulse is scheduled after the
 * current one.
 */
namespace PhoneCleanView.View.Control {
    using PhoneCleanView.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// Interaction logic for CleanDeviceAnimationControl.xaml
    /// </summary>
    public partial class CleanDeviceAnimationControl : System.Windows.Controls.UserControl {
        
        private Storyboard opacitImageStoryboard;
        
        private Storyboard expand_circularbg_storyboard;

        /// <summary>
        /// Image URIs from the language resources, one per glide position. It stays null until
        /// CreateBlockAnimation runs, and StartGlideAnimation does nothing while it is null.
        /// </summary>
        private List<string> GlideImgList;

        /// <summary>
        /// Horizontal left margins paired by index with GlideImgList, so image 1 falls at -70,
        /// image 2 at 0 and image 3 at 70.
        /// </summary>
        private List<int> _randomList;

        /// <summary>
        /// Index of the next block to show. It wraps back to 0 once it equals the image count.
        /// </summary>
        private int _randomNumber;

        /// <summary>
        /// Created on the first glide and then reused. Each tick stops it and the next glide starts
        /// it again, so one block appears per 0.4 s interval.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Set on unload and checked before each new ring pulse is scheduled.
        /// </summary>
        private bool _isStop;
        
        public CleanDeviceAnimationControl() {
            this.InitializeComponent();
        }

        private void CreateBlockAnimation()
        {
            // Rebuilding the lists and resetting the index on each load restarts the block
            // sequence from the first image.
            this.GlideImgList = new List<string>();
            this.GlideImgList.Add(LangResManager.GetResourceValue("IMG_CleanItem_Animation_Rect_1"));
            this.GlideImgList.Add(LangResManager.GetResourceValue("IMG_CleanItem_Animation_Rect_2"));
            this.GlideImgList.Add(LangResManager.GetResourceValue("IMG_CleanItem_Animation_Rect_3"));
            this._randomList = new List<int>();
            this._randomList.Add(-70);
            this._randomList.Add(0);
            this._randomList.Add(70);
            this._randomNumber = 0;
            this.StartGlideAnimation();
        }

        private void StartGlideAnimation()
        {
            if (this.GlideImgList == null)
            {
                return;
            }
            // Wrap-around: after indexes 0, 1 and 2 have been used, _randomNumber is 3, which
            // equals Count, so it returns to 0 and the cycle starts again at the -70 offset.
            if (this._randomNumber == this.GlideImgList.Count)
            {
                this._randomNumber = 0;
                this._randomList.Reverse(0, 1);
            }
            int left = this._randomList[this._randomNumber];
            string imgPath = this.GlideImgList[this._randomNumber];
            this._randomNumber++;
            
            // The block's size comes from the bitmap's pixel dimensions, and the negative top
            // margin starts it 200 units above its resting spot.
            BitmapImage bitmapImg = new BitmapImage(new Uri(imgPath));
            Image animationImage = new Image();
            animationImage.Opacity = 1;
            animationImage.Source = bitmapImg;
            animationImage.Width = bitmapImg.PixelWidth;
            animationImage.Height = bitmapImg.PixelHeight;
            animationImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            animationImage.Margin = new Thickness(left, -200, 0, 0);
            AnimationGrid.Children.Add(animationImage);

            Storyboard storyboard = new Storyboard();

            DoubleAnimationUsingKeyFrames opacityAnimation = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame opacityKeyframe = new EasingDoubleKeyFrame();
            // This 3 s keyframe sets the storyboard's total length, so Completed fires 3 s after
            // the start. Opacity eases from its base value of 1 down to 0, changing fastest at
            // first.
            opacityKeyframe.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3));
            opacityKeyframe.Value = 0;
            PowerEase powerEase = new PowerEase();
            powerEase.EasingMode = EasingMode.EaseOut;
            powerEase.Power = 3;
            opacityKeyframe.EasingFunction = powerEase;
            opacityAnimation.KeyFrames.Add(opacityKeyframe);
            Storyboard.SetTarget(opacityAnimation, animationImage);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));
            storyboard.Children.Add(opacityAnimation);

            ThicknessAnimationUsingKeyFrames thicknessAnimation = new ThicknessAnimationUsingKeyFrames();
            EasingThicknessKeyFrame thicknessKeyFrame = new EasingThicknessKeyFrame();
            thicknessKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.5));
            // The block slides from top margin -200 to 26 during the first 1.5 s and keeps its
            // horizontal offset. It then rests there while it finishes fading.
            thicknessKeyFrame.Value = new Thickness(left, 26, 0, 0);
            SineEase sineEase = new SineEase();
            sineEase.EasingMode = EasingMode.EaseOut;
            thicknessKeyFrame.EasingFunction = sineEase;
            thicknessAnimation.KeyFrames.Add(thicknessKeyFrame);
            Storyboard.SetTarget(thicknessAnimation, animationImage);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(Image.MarginProperty));
            storyboard.Children.Add(thicknessAnimation);

            storyboard.Completed += new EventHandler(glideStoryboard_Completed);
            // Passing true makes the storyboard controllable, which glideStoryboard_Completed
            // needs in order to call Stop and Remove on it.
            animationImage.BeginStoryboard(storyboard, HandoffBehavior.SnapshotAndReplace, true);

            // Creating the timer only once means the Tick handler is attached once, however many
            // blocks are started.
            if (this._timer == null)
            {
                this._timer = new DispatcherTimer();
                this._timer.Tick += OnWaitBlockTime;
                this._timer.Interval = TimeSpan.FromSeconds(0.4);
            }
            this._timer.Start();

        }

        private void glideStoryboard_Completed(object sender, EventArgs e)
        {
            // Blocks are added in order and every block storyboard lasts the same 3 s, so the
            // earliest-added child is the one whose storyboard finishes first. Removing it keeps
            // the grid from growing without bound.
            if (this.AnimationGrid.Children != null && this.AnimationGrid.Children.Count > 0)
            {
                Storyboard animationStoryboard = sender as Storyboard;
                if (this.AnimationGrid.Children[0] is Image)
                {
                    Image img = this.AnimationGrid.Children[0] as Image;
                    if (animationStoryboard != null)
                    {
                        animationStoryboard.Stop();
                        // Remove clears the animated values from the image before the image is
                        // taken out of the grid.
                        animationStoryboard.Remove(img);
                        animationStoryboard = null;
                    }
                    this.AnimationGrid.Children.RemoveAt(0);
                }
            }
        }

        private void OnWaitBlockTime(object sender, EventArgs e)
        {
            if (this._timer != null)
            {
                // Stopping first makes each tick start exactly one block, because
                // StartGlideAnimation restarts the timer.
                this._timer.Stop();
            }
            this.StartGlideAnimation();
        }

        private void ExpandContinueBoImage()
        {
            // Both rings pulse together. Only the second pulse has the completion handler, so a
            // single Completed event schedules the next pair.
            this.ExpandBoImageAnimation(this.boImg, false);
            this.ExpandBoImageAnimation(this.bo2Img, true);
        }

        public void ExpandBoImageAnimation(Image image, bool iswait) {
            // Without an application there is no dispatcher to queue the work on, so nothing is
            // animated.
            if (Application.Current == null)
            {
                return;
            }
            // The work is queued on the UI dispatcher because this method is also called from the
            // background thread in expand_bo_storyboard_Completed. Queued calls run in order, so
            // after ExpandContinueBoImage the field holds the bo2Img storyboard, which is the one
            // with the handler.
            Application.Current.Dispatcher.BeginInvoke((Action)delegate()
            {
                image.Opacity = 1;
                this.expand_circularbg_storyboard = new Storyboard();
                DoubleAnimation widthAnimation = new DoubleAnimation(1f, 1.4, new Duration(TimeSpan.FromSeconds(1f)));
                Storyboard.SetTarget(widthAnimation, image);
                // These property paths assume the image's RenderTransform has ScaleX and ScaleY.
                // Both scale from 1 to 1.4 over 1 s while opacity drops from 1 to 0.
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("RenderTransform.ScaleX"));
                this.expand_circularbg_storyboard.Children.Add(widthAnimation);

                DoubleAnimation heightAnimation = new DoubleAnimation(1f, 1.4, new Duration(TimeSpan.FromSeconds(1f)));
                Storyboard.SetTarget(heightAnimation, image);
                Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("RenderTransform.ScaleY"));
                this.expand_circularbg_storyboard.Children.Add(heightAnimation);

                DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1f)));
                Storyboard.SetTarget(opacityAnimation, image);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Image.OpacityProperty));
                this.expand_circularbg_storyboard.Children.Add(opacityAnimation);
                if (iswait)
                {
                    this.expand_circularbg_storyboard.Completed += new EventHandler(this.expand_bo_storyboard_Completed);
                }
                image.BeginStoryboard(this.expand_circularbg_storyboard, HandoffBehavior.SnapshotAndReplace);
            });
        }

        private void expand_bo_storyboard_Completed(object sender, EventArgs e)
        {
            if (this.expand_circularbg_storyboard != null)
            {
                // The handler is detached because each new pulse attaches it to a new storyboard.
                this.expand_circularbg_storyboard.Completed -= new EventHandler(this.expand_bo_storyboard_Completed);
                if (!this._isStop)
                {
                    // The wait runs on a separate thread so the UI thread is not blocked. With a 1
                    // s pulse plus a 500 ms pause, a new pair of rings starts about every 1.5 s.
                    Thread expandTread = new Thread(delegate()
                    {
                        Thread.Sleep(500);
                        this.ExpandContinueBoImage();
                    });
                    expandTread.Start();
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The block glides start before the first ring pulse is queued.
            this.CreateBlockAnimation();
            this.ExpandContinueBoImage();
        }

        /// <summary>
        /// Setting this flag stops only the ring pulses from repeating. The block glide timer is
        /// stopped here as well and starts again when the control is loaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this._isStop = true;
            if (this._timer != null)
            {
                this._timer.Stop();
            }
        }
    }
}
