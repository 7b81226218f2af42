/*
 * Defines a WPF Button subclass configured through dependency properties: image paths grouped by
 * Left, Middle and Right prefixes and by Normal, Hover, Pressed and Disabled suffixes, an icon
 * image and its visibility, left and right widths, a height and an effect colour. The static
 * constructor selects the default style keyed by this type, and that style decides how these
 * values are drawn. All thirteen image path properties share one change callback that builds a
 * pack URI from the new value, requests that application resource and swallows any failure.
 */
namespace PhoneCleanUI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class SpliceImageButton : Button
    {
        /// <summary>
        /// The height defaults to 30. Like every property here it uses AffectsRender, so a change
        /// schedules a re-render but runs no custom code.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(double), typeof(SpliceImageButton), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The colour is stored as a string that defaults to '#000000', not as a Color, and nothing
        /// here checks its format.
        /// </summary>
        public static readonly DependencyProperty EffectColorProperty = DependencyProperty.Register("EffectColor", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata("#000000", FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The image paths default to null, and WPF does not raise the change callback for a
        /// default value, so ImageSourceChanged first runs when a path is assigned.
        /// </summary>
        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        /// <summary>
        /// This defaults to Visible and is not tied to IconImage by any code here, so setting the
        /// path to null leaves this value unchanged.
        /// </summary>
        public static readonly DependencyProperty IconVisibilityProperty = DependencyProperty.Register("IconVisibility", typeof(Visibility), typeof(SpliceImageButton), new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The twelve Left, Middle and Right state images are independent properties. Nothing in
        /// this class falls back from a missing Hover, Pressed or Disabled path to the Normal one.
        /// </summary>
        public static readonly DependencyProperty LeftDisabledImageProperty = DependencyProperty.Register("LeftDisabledImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty LeftHoverImageProperty = DependencyProperty.Register("LeftHoverImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty LeftNormalImageProperty = DependencyProperty.Register("LeftNormalImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty LeftPressedImageProperty = DependencyProperty.Register("LeftPressedImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        /// <summary>
        /// LeftWidth and RightWidth both default to 30. There is no width property for the middle,
        /// and no code here ties these widths to ButtonHeight.
        /// </summary>
        public static readonly DependencyProperty LeftWidthProperty = DependencyProperty.Register("LeftWidth", typeof(double), typeof(SpliceImageButton), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MiddleDisabledImageProperty = DependencyProperty.Register("MiddleDisabledImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty MiddleHoverImageProperty = DependencyProperty.Register("MiddleHoverImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty MiddleNormalImageProperty = DependencyProperty.Register("MiddleNormalImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty MiddlePressedImageProperty = DependencyProperty.Register("MiddlePressedImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty RightDisabledImageProperty = DependencyProperty.Register("RightDisabledImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty RightHoverImageProperty = DependencyProperty.Register("RightHoverImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty RightNormalImageProperty = DependencyProperty.Register("RightNormalImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty RightPressedImageProperty = DependencyProperty.Register("RightPressedImage", typeof(string), typeof(SpliceImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(SpliceImageButton.ImageSourceChanged)));
        public static readonly DependencyProperty RightWidthProperty = DependencyProperty.Register("RightWidth", typeof(double), typeof(SpliceImageButton), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));

        static SpliceImageButton()
        {
            // Overriding the default style key makes WPF apply the theme style keyed by
            // SpliceImageButton rather than Button's, and that style is where these properties can
            // take visual effect.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpliceImageButton), new FrameworkPropertyMetadata(typeof(SpliceImageButton)));
        }

        /// <summary>
        /// This callback is shared by all thirteen image path properties. Sender is not read, so
        /// the work is the same whichever instance or property changed.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Null and empty values skip the lookup, so resetting a path to null or an empty
                // string does nothing here. ToString is used because NewValue is typed as object.
                if ((e.NewValue != null) && !string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,," + e.NewValue as string));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. XAML and bindings set the dependency
        /// property directly, so code added to a setter here would not run for them.
        /// </summary>
        public double ButtonHeight
        {
            get => 
                ((double) base.GetValue(ButtonHeightProperty));
            set
            {
                base.SetValue(ButtonHeightProperty, value);
            }
        }

        /// <summary>
        /// Any string is stored as given; no validate or coerce callback is registered for it.
        /// </summary>
        public string EffectColor
        {
            get => 
                ((string) base.GetValue(EffectColorProperty));
            set
            {
                base.SetValue(EffectColorProperty, value);
            }
        }

        /// <summary>
        /// Setting IconImage triggers the same resource lookup as the segment images.
        /// </summary>
        public string IconImage
        {
            get => 
                ((string) base.GetValue(IconImageProperty));
            set
            {
                base.SetValue(IconImageProperty, value);
            }
        }

        public Visibility IconVisibility
        {
            get => 
                ((Visibility) base.GetValue(IconVisibilityProperty));
            set
            {
                base.SetValue(IconVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Disabled images are plain values here, and nothing in this class reads IsEnabled or
        /// chooses among the state images.
        /// </summary>
        public string LeftDisabledImage
        {
            get => 
                ((string) base.GetValue(LeftDisabledImageProperty));
            set
            {
                base.SetValue(LeftDisabledImageProperty, value);
            }
        }

        public string LeftHoverImage
        {
            get => 
                ((string) base.GetValue(LeftHoverImageProperty));
            set
            {
                base.SetValue(LeftHoverImageProperty, value);
            }
        }

        public string LeftNormalImage
        {
            get => 
                ((string) base.GetValue(LeftNormalImageProperty));
            set
            {
                base.SetValue(LeftNormalImageProperty, value);
            }
        }

        public string LeftPressedImage
        {
            get => 
                ((string) base.GetValue(LeftPressedImageProperty));
            set
            {
                base.SetValue(LeftPressedImageProperty, value);
            }
        }

        /// <summary>
        /// No validate or coerce callback is registered, so any double, including a negative value
        /// or NaN, is stored as given.
        /// </summary>
        public double LeftWidth
        {
            get => 
                ((double) base.GetValue(LeftWidthProperty));
            set
            {
                base.SetValue(LeftWidthProperty, value);
            }
        }

        /// <summary>
        /// The Middle group repeats the pattern of Left and Right: one string per state, with each
        /// change passed to ImageSourceChanged.
        /// </summary>
        public string MiddleDisabledImage
        {
            get => 
                ((string) base.GetValue(MiddleDisabledImageProperty));
            set
            {
                base.SetValue(MiddleDisabledImageProperty, value);
            }
        }

        public string MiddleHoverImage
        {
            get => 
                ((string) base.GetValue(MiddleHoverImageProperty));
            set
            {
                base.SetValue(MiddleHoverImageProperty, value);
            }
        }

        public string MiddleNormalImage
        {
            get => 
                ((string) base.GetValue(MiddleNormalImageProperty));
            set
            {
                base.SetValue(MiddleNormalImageProperty, value);
            }
        }

        public string MiddlePressedImage
        {
            get => 
                ((string) base.GetValue(MiddlePressedImageProperty));
            set
            {
                base.SetValue(MiddlePressedImageProperty, value);
            }
        }

        public string RightDisabledImage
        {
            get => 
                ((string) base.GetValue(RightDisabledImageProperty));
            set
            {
                base.SetValue(RightDisabledImageProperty, value);
            }
        }

        public string RightHoverImage
        {
            get => 
                ((string) base.GetValue(RightHoverImageProperty));
            set
            {
                base.SetValue(RightHoverImageProperty, value);
            }
        }

        public string RightNormalImage
        {
            get => 
                ((string) base.GetValue(RightNormalImageProperty));
            set
            {
                base.SetValue(RightNormalImageProperty, value);
            }
        }

        public string RightPressedImage
        {
            get => 
                ((string) base.GetValue(RightPressedImageProperty));
            set
            {
                base.SetValue(RightPressedImageProperty, value);
            }
        }

        /// <summary>
        /// This width shares LeftWidth's default of 30 and also only triggers a re-render.
        /// </summary>
        public double RightWidth
        {
            get => 
                ((double) base.GetValue(RightWidthProperty));
            set
            {
                base.SetValue(RightWidthProperty, value);
            }
        }
    }
}
