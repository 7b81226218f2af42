/*
 * A Button subclass whose appearance is described by dependency properties for a template keyed to
 * this type to bind. The images are grouped as Left, Middle and Right, and each group has Normal,
 * Hover, Pressed and Disabled variants. Besides these, it holds widths for the Left and Right
 * groups, an overall height, an icon path, the icon's visibility and an effect colour string. The
 * static constructor makes WPF look up the default style by this type. Changes to IconImage run a
 * callback that turns the path into a pack URI and requests that resource, ignoring any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhoneCleanView.Controls
{
    public class SpliceImageButton : Button
    {
        /// <summary>
        /// IconImage is the only property here with a change callback. The empty-string default
        /// does not trigger it, because the callback runs only when the value changes.
        /// </summary>
        public static readonly DependencyProperty IconImageProperty =
            DependencyProperty.Register(
                "IconImage", typeof(string), typeof(SpliceImageButton),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Unlike the state images, the icon is shown by default.
        /// </summary>
        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.Register(
                "IconVisibility", typeof(Visibility), typeof(SpliceImageButton),
                new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The colour is stored as a raw string with the default "#000000". This class never parses
        /// or validates it.
        /// </summary>
        public static readonly DependencyProperty EffectColorProperty =
            DependencyProperty.Register("EffectColor", typeof(string), typeof(SpliceImageButton),
                                        new FrameworkPropertyMetadata("#000000", FrameworkPropertyMetadataOptions.AffectsRender)
                                        );

        /// <summary>
        /// ButtonHeight, LeftWidth and RightWidth all default to 30. No coerce or validate callback
        /// is registered, so negative or NaN values are stored without checks.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight", typeof(double), typeof(SpliceImageButton),
                                        new FrameworkPropertyMetadata((double)30, FrameworkPropertyMetadataOptions.AffectsRender)
                                        );

        public static readonly DependencyProperty LeftWidthProperty =
            DependencyProperty.Register("LeftWidth", typeof(double), typeof(SpliceImageButton),
                                        new FrameworkPropertyMetadata((double)30, FrameworkPropertyMetadataOptions.AffectsRender)
                                        );

        /// <summary>
        /// The default is a single ImageBrush created when the property is registered. A dependency
        /// property default is shared by every instance that does not set its own value, so all
        /// such buttons share this one brush object.
        /// </summary>
        public static readonly DependencyProperty LeftNormalImageProperty =
            DependencyProperty.Register("LeftNormalImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LeftHoverImageProperty =
            DependencyProperty.Register("LeftHoverImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LeftPressedImageProperty =
            DependencyProperty.Register("LeftPressedImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The four Left variants differ only in name. Which one is painted is not decided in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty LeftDisabledImageProperty =
            DependencyProperty.Register("LeftDisabledImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The Middle properties are typed Brush rather than ImageBrush, so a solid colour is
        /// accepted as well as an image. Each default is a white SolidColorBrush that
        /// BrushConverter parses from "#ffffff", and each of the four properties builds its own.
        /// </summary>
        public static readonly DependencyProperty MiddleNormalImageProperty =
            DependencyProperty.Register("MiddleNormalImage", typeof(Brush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new BrushConverter().ConvertFromString("#ffffff") as SolidColorBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MiddleHoverImageProperty =
            DependencyProperty.Register("MiddleHoverImage", typeof(Brush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new BrushConverter().ConvertFromString("#ffffff") as SolidColorBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MiddlePressedImageProperty =
            DependencyProperty.Register("MiddlePressedImage", typeof(Brush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new BrushConverter().ConvertFromString("#ffffff") as SolidColorBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MiddleDisabledImageProperty =
            DependencyProperty.Register("MiddleDisabledImage", typeof(Brush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new BrushConverter().ConvertFromString("#ffffff") as SolidColorBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// RightWidth mirrors LeftWidth, and the Right image properties that follow mirror the Left
        /// set, with the same shared empty ImageBrush defaults.
        /// </summary>
        public static readonly DependencyProperty RightWidthProperty =
           DependencyProperty.Register("RightWidth", typeof(double), typeof(SpliceImageButton),
                                       new FrameworkPropertyMetadata((double)30, FrameworkPropertyMetadataOptions.AffectsRender)
                                       );

        public static readonly DependencyProperty RightNormalImageProperty =
            DependencyProperty.Register("RightNormalImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RightHoverImageProperty =
            DependencyProperty.Register("RightHoverImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RightPressedImageProperty =
            DependencyProperty.Register("RightPressedImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RightDisabledImageProperty =
            DependencyProperty.Register("RightDisabledImage", typeof(ImageBrush), typeof(SpliceImageButton), new FrameworkPropertyMetadata(new ImageBrush(), FrameworkPropertyMetadataOptions.AffectsRender));

        static SpliceImageButton()
        {
            // Without this override the control would keep Button's default style key and show as
            // a plain Button, ignoring every property below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpliceImageButton), new FrameworkPropertyMetadata(typeof(SpliceImageButton)));
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. Bindings, styles and XAML set the
        /// dependency properties directly and skip these setters, so logic added here would not
        /// always run.
        /// </summary>
        public string IconImage
        {
            get { return (string)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }

        /// <summary>
        /// Typed as Visibility, so Hidden and Collapsed are both possible. Hidden keeps the icon's
        /// space in layout and Collapsed does not.
        /// </summary>
        public Visibility IconVisibility
        {
            get { return (Visibility)GetValue(IconVisibilityProperty); }
            set { SetValue(IconVisibilityProperty, value); }
        }

        public string EffectColor
        {
            get { return (string)GetValue(EffectColorProperty); }
            set { SetValue(EffectColorProperty, value); }
        }


        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        public double LeftWidth
        {
            get { return (double)GetValue(LeftWidthProperty); }
            set { SetValue(LeftWidthProperty, value); }
        }

        public ImageBrush LeftNormalImage
        {
            get { return (ImageBrush)GetValue(LeftNormalImageProperty); }
            set { SetValue(LeftNormalImageProperty, value); }
        }

        public ImageBrush LeftHoverImage
        {
            get { return (ImageBrush)GetValue(LeftHoverImageProperty); }
            set { SetValue(LeftHoverImageProperty, value); }
        }

        public ImageBrush LeftPressedImage
        {
            get { return (ImageBrush)GetValue(LeftPressedImageProperty); }
            set { SetValue(LeftPressedImageProperty, value); }
        }
        public ImageBrush LeftDisabledImage
        {
            get { return (ImageBrush)GetValue(LeftDisabledImageProperty); }
            set { SetValue(LeftDisabledImageProperty, value); }
        }

        /// <summary>
        /// The getter casts to Brush, so a SolidColorBrush, gradient or ImageBrush value can be
        /// read back through this wrapper.
        /// </summary>
        public Brush MiddleNormalImage
        {
            get { return (Brush)GetValue(MiddleNormalImageProperty); }
            set { SetValue(MiddleNormalImageProperty, value); }
        }

        public Brush MiddleHoverImage
        {
            get { return (Brush)GetValue(MiddleHoverImageProperty); }
            set { SetValue(MiddleHoverImageProperty, value); }
        }

        public Brush MiddlePressedImage
        {
            get { return (Brush)GetValue(MiddlePressedImageProperty); }
            set { SetValue(MiddlePressedImageProperty, value); }
        }

        public Brush MiddleDisabledImage
        {
            get { return (Brush)GetValue(MiddleDisabledImageProperty); }
            set { SetValue(MiddleDisabledImageProperty, value); }
        }

        public double RightWidth
        {
            get { return (double)GetValue(RightWidthProperty); }
            set { SetValue(RightWidthProperty, value); }
        }

        public ImageBrush RightNormalImage
        {
            get { return (ImageBrush)GetValue(RightNormalImageProperty); }
            set { SetValue(RightNormalImageProperty, value); }
        }

        public ImageBrush RightHoverImage
        {
            get { return (ImageBrush)GetValue(RightHoverImageProperty); }
            set { SetValue(RightHoverImageProperty, value); }
        }

        public ImageBrush RightPressedImage
        {
            get { return (ImageBrush)GetValue(RightPressedImageProperty); }
            set { SetValue(RightPressedImageProperty, value); }
        }
        public ImageBrush RightDisabledImage
        {
            get { return (ImageBrush)GetValue(RightDisabledImageProperty); }
            set { SetValue(RightDisabledImageProperty, value); }
        }

        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Failures from the Uri constructor or GetResourceStream are caught and dropped. An
            // unknown or malformed path still leaves IconImage set to the new string, and no error
            // is raised.
            try
            {
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    Application.GetResourceStream(new Uri((string)e.NewValue));
                }
                else
                {
                    Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
