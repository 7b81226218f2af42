/*
 * Grows six category bars on a device-usage control from their current widths to stored target
 * widths, using one storyboard per bar. Callers set UsageView and the six width properties, then
 * call StartAnimation. When a storyboard completes, its category handler calls
 * CommonAnimationCompleted, which removes the animation and writes the target width directly so
 * the bar keeps its size. The storyboards are kept in a dictionary that both paths share, so
 * ClearDictionary or ClearDataContent must run before StartAnimation is called again.
 */
using PhoneCleanView.View.Control.Setting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.Animation
{
    public class RectSliderAnimation
    {
        #region 属性

        private DeviceUsageControl _usageView = null;
        public DeviceUsageControl UsageView
        {
            get { return _usageView; }
            set { _usageView = value; }
        }

        private double _appWidth;
        public double AppWidth
        {
            get { return _appWidth; }
            set { _appWidth = value; }
        }

        private double _audioWidth;
        public double AudioWidth
        {
            get { return _audioWidth; }
            set { _audioWidth = value; }
        }

        private double _bookWidth;
        public double BookWidth
        {
            get { return _bookWidth; }
            set { _bookWidth = value; }
        }

        private double _videoWidth;
        public double VideoWidth
        {
            get { return _videoWidth; }
            set { _videoWidth = value; }
        }

        private double _otherWidth;
        public double OtherWidth
        {
            get { return _otherWidth; }
            set { _otherWidth = value; }
        }

        private double _photoWidth;
        public double PhotoWidth
        {
            get { return _photoWidth; }
            set { _photoWidth = value; }
        }
        #endregion

        #region   动画
        /// <summary>
        /// Keyed by register name, such as "AppAnimation". RectSizeWidthAnimation fills it and
        /// CommonAnimationCompleted reads it back. Dictionary.Add throws on a duplicate key, so a
        /// second start without clearing fails.
        /// </summary>
        Dictionary<string, Storyboard> _storyDictionary = new Dictionary<string, Storyboard>();
        /// <summary>
        /// These fields are captured in StartAnimation and read later by the completion handlers,
        /// so they must still point at the animated borders when each storyboard finishes.
        /// </summary>
        Border AppBorder;
        Border AudioBorder;
        Border BookBorder;
        Border VideoBorder;
        Border PhotoBorder;
        Border OtherBorder;

        private static RectSliderAnimation _instence;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// so the widths, borders and storyboards carry over between callers.
        /// </summary>
        public static RectSliderAnimation CreateInstence()
        {
            #region 单态实现
            if (_instence == null)
            {
                _instence = new RectSliderAnimation();
                return _instence;
            }
            #endregion
            else return _instence;
        }

        public void StartAnimation()
        {
            // With no view attached nothing is animated, and the border fields keep whatever they
            // held before.
            if (UsageView != null)
            {
                AppBorder = UsageView.App_Border;
                AudioBorder = UsageView.Audio_Border;
                BookBorder = UsageView.Book_Border;
                PhotoBorder = UsageView.Photo_Border;
                VideoBorder = UsageView.Video_Border;
                OtherBorder = UsageView.Other_Border;

                // Each call begins its storyboard at once, so all six bars animate together over
                // the same 0.6 seconds.
                RectSizeWidthAnimation(AppBorder, "AppAnimation", AppWidth);
                RectSizeWidthAnimation(AudioBorder, "AudioAnimation", AudioWidth);
                RectSizeWidthAnimation(BookBorder, "BookAnimation", BookWidth);
                RectSizeWidthAnimation(PhotoBorder, "PhotoAnimation", PhotoWidth);
                RectSizeWidthAnimation(VideoBorder, "VideoAnimation", VideoWidth);
                RectSizeWidthAnimation(OtherBorder, "OtherAnimation", OtherWidth);
            }
        }

        /// <summary>
        /// Builds a single eased key frame at 0.6 seconds with no From value, so the animation
        /// starts at the border's current Width. For example, a width of 0 with a target of 120
        /// reaches 120 at 0.6 seconds along a circular ease curve.
        /// </summary>
        private void RectSizeWidthAnimation(Border border, string registerName, double targetWidth)
        {
            DoubleAnimationUsingKeyFrames doubleAnimationFrames = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame easingDoubleKeyFrame = null;
            CircleEase circEase = new CircleEase();
            easingDoubleKeyFrame = new EasingDoubleKeyFrame(targetWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.6)));
            easingDoubleKeyFrame.EasingFunction = circEase;
            doubleAnimationFrames.KeyFrames.Add(easingDoubleKeyFrame);
            Storyboard.SetTargetProperty(doubleAnimationFrames, new PropertyPath(Border.WidthProperty));
            Storyboard storyboards = new Storyboard();
            storyboards.Children.Add(doubleAnimationFrames);
            // Attaches the handler that matches the name. Any other name gets no handler, so its
            // animation is never removed when it completes.
            switch (registerName)
            {
                case "AppAnimation":
                    storyboards.Completed += new EventHandler(storyboard_app_Completed);
                    break;
                case "AudioAnimation":
                    storyboards.Completed += new EventHandler(storyboard_audio_Completed);
                    break;
                case "BookAnimation":
                    storyboards.Completed += new EventHandler(storyboard_book_Completed);
                    break;
                case "PhotoAnimation":
                    storyboards.Completed += new EventHandler(storyboard_photo_Completed);
                    break;
                case "VideoAnimation":
                    storyboards.Completed += new EventHandler(storyboard_video_Completed);
                    break;
                case "OtherAnimation":
                    storyboards.Completed += new EventHandler(storyboard_other_Completed);
                    break;
            }
            // The border acts as the containing object. SnapshotAndReplace replaces any animation
            // already running on Width. The last argument makes the storyboard controllable, which
            // the later Pause and Remove calls on this same border depend on.
            storyboards.Begin(border, HandoffBehavior.SnapshotAndReplace, true);
            // Registration happens after Begin, so a duplicate name throws while its animation is
            // already running.
            _storyDictionary.Add(registerName, storyboards);
        }

        /// <summary>
        /// Each handler passes its category key and border, plus the backing width field as it
        /// reads at completion time, not at start.
        /// </summary>
        private void storyboard_app_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("AppAnimation", AppBorder, sender, _appWidth);
        }
        private void storyboard_audio_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("AudioAnimation", AudioBorder, sender, _audioWidth);
        }
        private void storyboard_book_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("BookAnimation", BookBorder, sender, _bookWidth);
        }
        private void storyboard_photo_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("PhotoAnimation", PhotoBorder, sender, _photoWidth);
        }
        private void storyboard_other_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("OtherAnimation", OtherBorder, sender, _otherWidth);
        }
        private void storyboard_video_Completed(object sender, EventArgs e)
        {
            CommonAnimationCompleted("VideoAnimation", VideoBorder, sender, _videoWidth);
        }

        /// <summary>
        /// Looks up the storyboard by name, pauses it, and removes it from the border, which drops
        /// the animated Width value. If the sender clock group is then stopped, the target width is
        /// written as a local value, so the bar stays at its animated size rather than snapping
        /// back.
        /// </summary>
        private void CommonAnimationCompleted(string registerName, Border ObjectBorder, object sender, double targetWidth)
        {
            if (_storyDictionary.ContainsKey(registerName))
            {
                Storyboard story = _storyDictionary[registerName];
                story.Pause(ObjectBorder);
                story.Remove(ObjectBorder);
                Storyboard TagetStory = new Storyboard();
                if ((sender as ClockGroup).CurrentState == ClockState.Stopped)
                {
                    ObjectBorder.Width = targetWidth;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Detaches the view and forgets the storyboards. The border fields and the target widths
        /// are kept.
        /// </summary>
        public void ClearDataContent()
        {
            UsageView = null;
            ClearDictionary();
        }

        public void ClearDictionary()
        {
            _storyDictionary.Clear();
        }

        /// <summary>
        /// Sets all six bars to zero width, which gives the next StartAnimation a zero starting
        /// point. With no view attached, this does nothing.
        /// </summary>
        public void BackUpRectSize()
        {
            if (UsageView != null)
            {
                UsageView.App_Border.Width = 0;
                UsageView.Audio_Border.Width = 0;
                UsageView.Book_Border.Width = 0;
                UsageView.Photo_Border.Width = 0;
                UsageView.Video_Border.Width = 0;
                UsageView.Other_Border.Width = 0;
            }
        }

        #endregion
    }
}
