/*
 * Runs a looping backdrop of four columns of images that fall down a clipped rectangle placed over
 * a device picture, never rising above 8% opacity. The constructor picks the picture, the
 * rectangle's size and position, and the column spacing from the device name. It stores these in
 * fields that the four StartMoveNumberText methods read when Loaded fires. Loaded starts one image
 * per column at staggered delays, and a one-shot one-second timer then starts a second image in
 * each column, so every column has two images running a second apart. Unloaded removes the
 * animations from all eight images and stops the storyboards held in the fields.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// WipeCleanAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class WipeCleanAnimation : UserControl
    {
        /// <summary>
        /// One storyboard per column, kept so Unloaded can stop it; each is null until Loaded runs
        /// and again after Unloaded.
        /// </summary>
        Storyboard _numberTextStoryBoard1;
        Storyboard _numberTextStoryBoard2;
        Storyboard _numberTextStoryBoard3;
        Storyboard _numberTextStoryBoard4;
        /// <summary>
        /// Left margin of the first column; column n sits at _margionLeft + (n - 1) * _offset, e.g.
        /// 7, 27, 47, 67 for the phone layout. The defaults equal the phone branch of
        /// SetBackGroundImage, which overwrites them anyway.
        /// </summary>
        double _margionLeft = 7;
        /// <summary>
        /// Top margin where each fall ends; every branch of SetBackGroundImage sets it equal to the
        /// clip rectangle's height, so a fall ends at the rectangle's bottom edge.
        /// </summary>
        double _endTopMargin = 166;
        /// <summary>
        /// Length of one fall in seconds; the fade-in lasts _time * 0.2 = 1 s and the fade-out
        /// starts at _time * 0.8 = 4 s, giving a 5 s cycle.
        /// </summary>
        double _time = 5;
        /// <summary>
        /// Peak opacity the images fade in to and out from.
        /// </summary>
        double _toOpacity = 0.08;
        /// <summary>
        /// Horizontal spacing between neighbouring columns.
        /// </summary>
        double _offset = 20;
        public WipeCleanAnimation(string _deviceName)
        {
            // Must come first, because it creates the named elements (AnimationRect,
            // WipeCleanEraser, WipeCleanDevice, PointAnimation) that SetBackGroundImage writes to.
            InitializeComponent();
            // Runs in the constructor, before Loaded, so the layout fields are set before any
            // storyboard reads them.
            SetBackGroundImage(_deviceName);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard BeginTimes are 0 s, 1.6 s, 2.4 s and 0.8 s for columns 1 to 4, so the
            // columns start in the order 1, 4, 2, 3, 0.8 s apart.
            StartMoveNumberText_1("AinmationText_1");
            StartMoveNumberText_2("AinmationText_2");
            StartMoveNumberText_3("AinmationText_3");
            StartMoveNumberText_4("AinmationText_4");
            // This local timer fires once after one second, because the handler stops it on its
            // first tick.
            DispatcherTimer _timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            // Stopping first means later ticks can't start more storyboards on the same images.
            if (sender is DispatcherTimer)
            {
                (sender as DispatcherTimer).Stop();
            }

            // The second image in each column uses the same timings, one second behind the first;
            // each call replaces its column's storyboard field.
            StartMoveNumberText_1("AinmationText_1_1");
            StartMoveNumberText_2("AinmationText_2_1");
            StartMoveNumberText_3("AinmationText_3_1");
            StartMoveNumberText_4("AinmationText_4_1");
        }

        /// <summary>
        /// Compares the name case-insensitively through ToLower: "ipad" and "ipod" get their own
        /// layouts, and any other name takes the phone layout and picture. A null name throws at
        /// ToLower.
        /// </summary>
        private void SetBackGroundImage(string _deviceName)
        {
            if (_deviceName.ToLower() == "ipad")
            {
                // iPad layout: 190 high by 139 wide at (171, 16), with columns at 19, 49, 79, 109
                // and falls ending at 190.
                this.SetAnimationRect(190, 139, new Thickness(171, 16, 0, 0));
                _offset = 30;
                _margionLeft = 19;
                _endTopMargin = 190;
                PathGeometry ipadGeometry = new PathGeometry();
                // A larger ellipse (radii 40 by 20) than the 20 by 15 used for the other devices,
                // with the same centre.
                EllipseGeometry _ipadEllipse = new EllipseGeometry(new Point(25, 35), 40, 20);
                ipadGeometry.AddGeometry(_ipadEllipse);
                this.PointAnimation.PathGeometry = ipadGeometry;
                // The resource value must be an absolute URI string, or the Uri constructor
                // throws.
                WipeCleanDevice.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_iPad_black")));
            }
            else if (_deviceName.ToLower() == "ipod")
            {
                // iPod layout: 168 by 94 at (193, 28), with falls ending at 168.
                this.SetAnimationRect(168, 94, new Thickness(193, 28, 0, 0));
                _offset = 20;
                _margionLeft = 7;
                _endTopMargin = 168;
                PathGeometry ipodGeometry = new PathGeometry();
                EllipseGeometry _ipodEllipse = new EllipseGeometry(new Point(25, 35), 20, 15);
                ipodGeometry.AddGeometry(_ipodEllipse);
                this.PointAnimation.PathGeometry = ipodGeometry;
                WipeCleanDevice.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_iPod_black")));
            }
            else
            {
                // Fallback layout, identical to the field defaults: 166 by 94 at (193, 30).
                this.SetAnimationRect(166, 94, new Thickness(193, 30, 0, 0));
                _offset = 20;
                _margionLeft = 7;
                _endTopMargin = 166;
                PathGeometry iPhoneGeometry = new PathGeometry();
                EllipseGeometry _iPhoneEllipse = new EllipseGeometry(new Point(25, 35), 20, 15);
                iPhoneGeometry.AddGeometry(_iPhoneEllipse);
                this.PointAnimation.PathGeometry = iPhoneGeometry;
                WipeCleanDevice.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_Phone_black")));
            }
        }

        /// <summary>
        /// Sizes and places AnimationRect and clips it to its own bounds, which hides any of its
        /// content drawn outside. The eraser's margin is set to the rectangle's centre point.
        /// </summary>
        private void SetAnimationRect(double _rectH, double _rectW, Thickness _rectMargin)
        {
            AnimationRect.Height = _rectH;
            AnimationRect.Width = _rectW;
            AnimationRect.Margin = _rectMargin;
            RectangleGeometry rect = new RectangleGeometry(new Rect(0, 0, _rectW, _rectH));
            AnimationRect.Clip = rect;
            // Phone example: left 193 + 94 / 2 = 240 and top 30 + 166 / 2 = 113; for iPad the
            // result is 171 + 69.5 = 240.5 and 16 + 95 = 111.
            WipeCleanEraser.Margin = new Thickness(_rectMargin.Left + _rectW / 2, _rectMargin.Top + _rectH / 2, 0, 0);
        }



        /// <summary>
        /// 开始 移动数字1
        /// </summary>
        /// <param name="_controlName"></param>
        private void StartMoveNumberText_1(string _controlName)
        {
            // A name that FindName can't resolve (null), or one bound to something other than an
            // Image, leaves this column unanimated without any error.
            object _controlInstance = this.FindName(_controlName);
            Image _controlImage = null;
            if (_controlInstance is Image)
            {
                _controlImage = _controlInstance as Image;
            }
            else
            {
                return;
            }

            // Fades in from 0 to 0.08 over the first second and holds that value.
            DoubleAnimation _numberShowAnimation = new DoubleAnimation(0, _toOpacity, TimeSpan.FromSeconds(_time * 0.2));
            _numberShowAnimation.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_numberShowAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberShowAnimation, new PropertyPath(Image.OpacityProperty));

            // Falls from top margin -178 to _endTopMargin over 5 s with a fixed left margin;
            // DecelerationRatio 0.3 slows the last 1.5 s.
            ThicknessAnimation _numberMoveCAnimation = new ThicknessAnimation();
            _numberMoveCAnimation.From = new Thickness(_margionLeft, -178, 0, 0);
            _numberMoveCAnimation.To = new Thickness(_margionLeft, _endTopMargin, 0, 0);
            _numberMoveCAnimation.DecelerationRatio = 0.3;
            _numberMoveCAnimation.Duration = TimeSpan.FromSeconds(_time);
            Storyboard.SetTarget(_numberMoveCAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberMoveCAnimation, new PropertyPath(Image.MarginProperty));

            // The fade-out runs from 4 s to 5 s and ends with the fall, so the image is invisible
            // when the cycle jumps back to the top.
            DoubleAnimation _numberHideAnimation = new DoubleAnimation(_toOpacity, 0, TimeSpan.FromSeconds(_time * 0.2));
            _numberHideAnimation.FillBehavior = FillBehavior.HoldEnd;
            _numberHideAnimation.BeginTime = TimeSpan.FromSeconds(_time * 0.8);
            Storyboard.SetTarget(_numberHideAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberHideAnimation, new PropertyPath(Image.OpacityProperty));

            // The storyboard's length is its latest child end, 5 s, and Forever repeats that
            // cycle; this column has no BeginTime, so it starts at once.
            _numberTextStoryBoard1 = new Storyboard();
            _numberTextStoryBoard1.RepeatBehavior = RepeatBehavior.Forever;
            _numberTextStoryBoard1.Children.Add(_numberShowAnimation);
            _numberTextStoryBoard1.Children.Add(_numberMoveCAnimation);
            _numberTextStoryBoard1.Children.Add(_numberHideAnimation);
            // Begun through the image, so ClearNumberTextAnimations can later clear its animated
            // properties by looking the image up by name.
            _controlImage.BeginStoryboard(_numberTextStoryBoard1);
        }

        /// <summary>
        /// 开始 移动数字2
        /// </summary>
        /// <param name="_controlName"></param>
        private void StartMoveNumberText_2(string _controlName)
        {
            object _controlInstance = this.FindName(_controlName);
            Image _controlImage = null;
            if (_controlInstance is Image)
            {
                _controlImage = _controlInstance as Image;
            }
            else
            {
                return;
            }

            DoubleAnimation _numberShowAnimation = new DoubleAnimation(0, _toOpacity, TimeSpan.FromSeconds(_time * 0.2));
            _numberShowAnimation.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_numberShowAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberShowAnimation, new PropertyPath(Image.OpacityProperty));

            ThicknessAnimation _numberMoveCAnimation = new ThicknessAnimation();
            // Second column: one _offset to the right and starting from -137, 41 units lower than
            // column 1; the timings match column 1.
            _numberMoveCAnimation.From = new Thickness(_margionLeft + _offset, -137, 0, 0);
            _numberMoveCAnimation.To = new Thickness(_margionLeft + _offset, _endTopMargin, 0, 0);
            _numberMoveCAnimation.DecelerationRatio = 0.3;
            _numberMoveCAnimation.Duration = TimeSpan.FromSeconds(_time);
            Storyboard.SetTarget(_numberMoveCAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberMoveCAnimation, new PropertyPath(Image.MarginProperty));

            DoubleAnimation _numberHideAnimation = new DoubleAnimation(_toOpacity, 0, TimeSpan.FromSeconds(_time * 0.2));
            _numberHideAnimation.FillBehavior = FillBehavior.HoldEnd;
            _numberHideAnimation.BeginTime = TimeSpan.FromSeconds(_time * 0.8);
            Storyboard.SetTarget(_numberHideAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberHideAnimation, new PropertyPath(Image.OpacityProperty));

            _numberTextStoryBoard2 = new Storyboard();
            _numberTextStoryBoard2.RepeatBehavior = RepeatBehavior.Forever;
            // The 1.6 s delay applies only before the first run, not before each repeat, so the
            // column stays 1.6 s out of phase with column 1.
            _numberTextStoryBoard2.BeginTime = TimeSpan.FromSeconds(1.6);
            _numberTextStoryBoard2.Children.Add(_numberShowAnimation);
            _numberTextStoryBoard2.Children.Add(_numberMoveCAnimation);
            _numberTextStoryBoard2.Children.Add(_numberHideAnimation);
            _controlImage.BeginStoryboard(_numberTextStoryBoard2);
        }

        /// <summary>
        /// 开始 移动数字3
        /// </summary>
        /// <param name="_controlName"></param>
        private void StartMoveNumberText_3(string _controlName)
        {
            object _controlInstance = this.FindName(_controlName);
            Image _controlImage = null;
            if (_controlInstance is Image)
            {
                _controlImage = _controlInstance as Image;
            }
            else
            {
                return;
            }

            DoubleAnimation _numberShowAnimation = new DoubleAnimation(0, _toOpacity, TimeSpan.FromSeconds(_time * 0.2));
            _numberShowAnimation.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_numberShowAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberShowAnimation, new PropertyPath(Image.OpacityProperty));

            ThicknessAnimation _numberMoveCAnimation = new ThicknessAnimation();
            // Third column: two offsets to the right, starting from -172.
            _numberMoveCAnimation.From = new Thickness(_margionLeft + 2 * _offset, -172, 0, 0);
            _numberMoveCAnimation.To = new Thickness(_margionLeft + 2 * _offset, _endTopMargin, 0, 0);
            _numberMoveCAnimation.DecelerationRatio = 0.3;
            _numberMoveCAnimation.Duration = TimeSpan.FromSeconds(_time);
            Storyboard.SetTarget(_numberMoveCAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberMoveCAnimation, new PropertyPath(Image.MarginProperty));

            DoubleAnimation _numberHideAnimation = new DoubleAnimation(_toOpacity, 0, TimeSpan.FromSeconds(_time * 0.2));
            _numberHideAnimation.FillBehavior = FillBehavior.HoldEnd;
            _numberHideAnimation.BeginTime = TimeSpan.FromSeconds(_time * 0.8);
            Storyboard.SetTarget(_numberHideAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberHideAnimation, new PropertyPath(Image.OpacityProperty));

            _numberTextStoryBoard3 = new Storyboard();
            _numberTextStoryBoard3.RepeatBehavior = RepeatBehavior.Forever;
            // The 2.4 s delay makes this the last column to start.
            _numberTextStoryBoard3.BeginTime = TimeSpan.FromSeconds(2.4);
            _numberTextStoryBoard3.Children.Add(_numberShowAnimation);
            _numberTextStoryBoard3.Children.Add(_numberMoveCAnimation);
            _numberTextStoryBoard3.Children.Add(_numberHideAnimation);
            _controlImage.BeginStoryboard(_numberTextStoryBoard3);
        }

        /// <summary>
        /// 开始 移动数字4
        /// </summary>
        /// <param name="_controlName"></param>
        private void StartMoveNumberText_4(string _controlName)
        {
            object _controlInstance = this.FindName(_controlName);
            Image _controlImage = null;
            if (_controlInstance is Image)
            {
                _controlImage = _controlInstance as Image;
            }
            else
            {
                return;
            }

            DoubleAnimation _numberShowAnimation = new DoubleAnimation(0, _toOpacity, TimeSpan.FromSeconds(_time * 0.2));
            _numberShowAnimation.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_numberShowAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberShowAnimation, new PropertyPath(Image.OpacityProperty));

            ThicknessAnimation _numberMoveCAnimation = new ThicknessAnimation();
            // Fourth column: three offsets to the right (67 for phone, 109 for iPad), starting
            // from -146.
            _numberMoveCAnimation.From = new Thickness(_margionLeft + 3 * _offset, -146, 0, 0);
            _numberMoveCAnimation.To = new Thickness(_margionLeft + 3 * _offset, _endTopMargin, 0, 0);
            _numberMoveCAnimation.DecelerationRatio = 0.3;
            _numberMoveCAnimation.Duration = TimeSpan.FromSeconds(_time);
            Storyboard.SetTarget(_numberMoveCAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberMoveCAnimation, new PropertyPath(Image.MarginProperty));

            DoubleAnimation _numberHideAnimation = new DoubleAnimation(_toOpacity, 0, TimeSpan.FromSeconds(_time * 0.2));
            _numberHideAnimation.FillBehavior = FillBehavior.HoldEnd;
            _numberHideAnimation.BeginTime = TimeSpan.FromSeconds(_time * 0.8);
            Storyboard.SetTarget(_numberHideAnimation, _controlImage);
            Storyboard.SetTargetProperty(_numberHideAnimation, new PropertyPath(Image.OpacityProperty));

            _numberTextStoryBoard4 = new Storyboard();
            _numberTextStoryBoard4.RepeatBehavior = RepeatBehavior.Forever;
            // The 0.8 s delay makes this the second column to start.
            _numberTextStoryBoard4.BeginTime = TimeSpan.FromSeconds(0.8);
            _numberTextStoryBoard4.Children.Add(_numberShowAnimation);
            _numberTextStoryBoard4.Children.Add(_numberMoveCAnimation);
            _numberTextStoryBoard4.Children.Add(_numberHideAnimation);
            _controlImage.BeginStoryboard(_numberTextStoryBoard4);
        }

        /// <summary>
        /// Removes the animations from the digit images so the repeating animations end when the
        /// control leaves the tree. Each field holds the storyboard started last for its column.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The fields reach only the second set of storyboards, so the first set's animations
            // can only be removed through their images, looked up by name.
            ClearNumberTextAnimations();
            // The null checks allow an unload before Loaded has run, and clearing the fields makes
            // a repeated Unloaded do nothing.
            if (_numberTextStoryBoard1 != null)
            {
                _numberTextStoryBoard1.Stop();
                _numberTextStoryBoard1 = null;
            }
            if (_numberTextStoryBoard2 != null)
            {
                _numberTextStoryBoard2.Stop();
                _numberTextStoryBoard2 = null;
            }
            if (_numberTextStoryBoard3 != null)
            {
                _numberTextStoryBoard3.Stop();
                _numberTextStoryBoard3 = null;
            }
            if (_numberTextStoryBoard4 != null)
            {
                _numberTextStoryBoard4.Stop();
                _numberTextStoryBoard4 = null;
            }
        }

        /// <summary>
        /// BeginAnimation with null removes the property's animations, so each image's opacity and
        /// margin go back to their non-animated values. Names that don't resolve to an Image are
        /// skipped.
        /// </summary>
        private void ClearNumberTextAnimations()
        {
            string[] _names = { "AinmationText_1", "AinmationText_2", "AinmationText_3", "AinmationText_4",
                "AinmationText_1_1", "AinmationText_2_1", "AinmationText_3_1", "AinmationText_4_1" };
            foreach (string _name in _names)
            {
                Image _image = this.FindName(_name) as Image;
                if (_image != null)
                {
                    _image.BeginAnimation(Image.OpacityProperty, null);
                    _image.BeginAnimation(Image.MarginProperty, null);
                }
            }
        }
    }
}
