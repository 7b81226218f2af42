/*
 * A Button with two sets of state colors, background brushes and string fill colors, plus text,
 * two font colors and an icon path with its visibility. Every property re-renders on change. Only
 * IconImage has a callback, which tries to open the path as an application resource and ignores
 * any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhoneCleanView.Controls
{
    public class FreeGuideButton: Button
    {
        /// <summary>
        /// Background brushes default to null for all four states, unlike the fill strings below,
        /// which have color defaults.
        /// </summary>
        public static readonly DependencyProperty BgNormalColorProperty =
            DependencyProperty.Register("BgNormalColor", typeof(Brush), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BgHoverColorProperty =
            DependencyProperty.Register("BgHoverColor", typeof(Brush), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BgPressedColorProperty =
           DependencyProperty.Register("BgPressedColor", typeof(Brush), typeof(FreeGuideButton),
           new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BgDisabledColorProperty =
           DependencyProperty.Register("BgDisabledColor", typeof(Brush), typeof(FreeGuideButton),
           new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        //---------------填充颜色--------------//
        public static readonly DependencyProperty BrushNormalColorProperty =
            DependencyProperty.Register("BrushNormalColor", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("#47baf0", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Hover, pressed and disabled fills share the default "#27aae7", while the normal fill
        /// defaults to "#47baf0", so only the normal state differs until these are set.
        /// </summary>
        public static readonly DependencyProperty BrushHoverColorProperty =
            DependencyProperty.Register("BrushHoverColor", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("#27aae7", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BrushPressedColorProperty =
           DependencyProperty.Register("BrushPressedColor", typeof(string), typeof(FreeGuideButton),
           new FrameworkPropertyMetadata("#27aae7", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BrushDisabledColorProperty =
           DependencyProperty.Register("BrushDisabledColor", typeof(string), typeof(FreeGuideButton),
           new FrameworkPropertyMetadata("#27aae7", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Text defaults to an empty string and has no callback.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Both font colors default to "#FFFFFF", so the text color does not change on hover unless
        /// ButtonHoverFontColor is set.
        /// </summary>
        public static readonly DependencyProperty ButtonFontColorProperty =
            DependencyProperty.Register("ButtonFontColor", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("#FFFFFF", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ButtonHoverFontColorProperty =
            DependencyProperty.Register("ButtonHoverFontColor", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("#FFFFFF", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default is already a full pack URI; WPF does not run ImageSourceChanged for a
        /// default value, only when IconImage is set.
        /// </summary>
        public static readonly DependencyProperty IconImageProperty =
            DependencyProperty.Register("IconImage", typeof(string), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata("pack://application:,,,/Resources/Image/TransparentImage.png", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Visible by default, independent of what IconImage holds.
        /// </summary>
        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.Register("IconVisibility", typeof(Visibility), typeof(FreeGuideButton),
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        static FreeGuideButton()
        {
            // Points the default style key at this type, so the style keyed by FreeGuideButton
            // replaces the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FreeGuideButton), new FrameworkPropertyMetadata(typeof(FreeGuideButton)));
        }

        public Brush BgNormalColor
        {
            get { return (Brush)GetValue(BgNormalColorProperty); }
            set { SetValue(BgNormalColorProperty, value); }
        }

        public Brush BgHoverColor
        {
            get { return (Brush)GetValue(BgHoverColorProperty); }
            set { SetValue(BgHoverColorProperty, value); }
        }

        public Brush BgPressedColor
        {
            get { return (Brush)GetValue(BgPressedColorProperty); }
            set { SetValue(BgPressedColorProperty, value); }
        }

        public Brush BgDisabledColor
        {
            get { return (Brush)GetValue(BgDisabledColorProperty); }
            set { SetValue(BgDisabledColorProperty, value); }
        }

        public string BrushNormalColor
        {
            get { return (string)GetValue(BrushNormalColorProperty); }
            set { SetValue(BrushNormalColorProperty, value); }
        }

        public string BrushHoverColor
        {
            get { return (string)GetValue(BrushHoverColorProperty); }
            set { SetValue(BrushHoverColorProperty, value); }
        }

        public string BrushPressedColor
        {
            get { return (string)GetValue(BrushPressedColorProperty); }
            set { SetValue(BrushPressedColorProperty, value); }
        }

        public string BrushDisabledColor
        {
            get { return (string)GetValue(BrushDisabledColorProperty); }
            set { SetValue(BrushDisabledColorProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public string ButtonFontColor
        {
            get { return (string)GetValue(ButtonFontColorProperty); }
            set { SetValue(ButtonFontColorProperty, value); }
        }

        public string ButtonHoverFontColor
        {
            get { return (string)GetValue(ButtonHoverFontColorProperty); }
            set { SetValue(ButtonHoverFontColorProperty, value); }
        }

        public string IconImage
        {
            get { return (string)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }

        public Visibility IconVisibility
        {
            get { return (Visibility)GetValue(IconVisibilityProperty); }
            set { SetValue(IconVisibilityProperty, value); }

        }

        /// <summary>
        /// Opens the resource stream for the new path and discards it. Any exception, including a
        /// null value failing on ToString, is swallowed, so setting IconImage never throws here.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A value that already holds the pack prefix is used as the full URI.
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    System.Windows.Application.GetResourceStream(new Uri(e.NewValue.ToString()));
                }
                else
                {
                    System.Windows.Application.GetResourceStream(new Uri("pack://application:,,," + e.NewValue.ToString()));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
