/*
 * A WPF button that exposes, as dependency properties, images for its normal, hover, pressed and
 * disabled states, the image size, a text, and one text color per state, so a control template can
 * bind to them. The static constructor points default style lookup at this type, so that style
 * builds the visual tree using these values. Every property is registered with AffectsRender, so a
 * change triggers a new render pass. The four image paths share one change callback that turns the
 * new path into a pack URI and opens it as an application resource.
 */
using System;

using System.Windows;

using System.Windows.Controls;


namespace PhoneCleanUI.Controls
{
    public class ImageTextButton : Button
    {
        
        /// <summary>
        /// Runs once per type. Overriding DefaultStyleKey makes WPF look for a style keyed by
        /// typeof(ImageTextButton) instead of reusing the plain Button style.
        /// </summary>
        static ImageTextButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageTextButton),
                new FrameworkPropertyMetadata(typeof(ImageTextButton)));
        }

        #region Dependency property
        /// <summary>
        /// The default is 120 here and 40 for the height below. A default value must match the
        /// registered type double exactly, or registration throws.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
         "ImageWidth", typeof(double), typeof(ImageTextButton),
        new FrameworkPropertyMetadata((double)120.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Only a wrapper over the dependency property. Bindings and styles set the value through
        /// the property system without calling this setter, so logic added here would be skipped
        /// for them.
        /// </summary>
        public double ImageWidth
        {
            get { return (double)this.GetValue(ImageWidthProperty); }
            set { this.SetValue(ImageWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
         "ImageHeight", typeof(double), typeof(ImageTextButton),
        new FrameworkPropertyMetadata((double)40.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double ImageHeight
        {
            get { return (double)this.GetValue(ImageHeightProperty); }
            set { this.SetValue(ImageHeightProperty, value); }
        }

        //image property
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(ImageTextButton),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Path of the normal-state image. It is appended to the pack prefix with no separator, so
        /// it must begin with '/' and name a resource of the application.
        /// </summary>
        public string NormalImage
        {
            get { return (string)this.GetValue(NormalImageProperty); }
            set { this.SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// The hover, pressed and disabled images follow the same path rules and share the same
        /// change callback as NormalImage.
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(
            "HoverImage", typeof(string), typeof(ImageTextButton),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(ImageSourceChanged)));

        public string HoverImage
        {
            get { return (string)this.GetValue(HoverImageProperty); }
            set { this.SetValue(HoverImageProperty, value); }
        }

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register(
            "PressedImage", typeof(string), typeof(ImageTextButton),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(ImageSourceChanged)));

        
        public string PressedImage
       {
            get { return (string)this.GetValue(PressedImageProperty); }
            set { this.SetValue(PressedImageProperty, value); }
        }

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage", typeof(string), typeof(ImageTextButton),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(ImageSourceChanged)));

        public string DisabledImage
        {
            get { return (string)this.GetValue(DisabledImageProperty); }
            set { this.SetValue(DisabledImageProperty, value); }
        }

        private static void ImageSourceChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Opens the resource named by the URI. The returned stream information is not stored,
            // so the button's own state does not change here.
            Application.GetResourceStream(new System.Uri("pack://application:,,," + (string)e.NewValue));
        }


 //text properties
        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register(
            "TextContent", typeof(string), typeof(ImageTextButton),
          new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Text shown on the button, empty by default.
        /// </summary>
        public string TextContent
        {
            get { return (string)this.GetValue(TextContentProperty); }
            set { this.SetValue(TextContentProperty, value); }
        }

        /// <summary>
        /// The text colors are plain strings, each defaulting to "Black", not Brush values.
        /// TextColor pairs with the normal image, and the next two pair with hover and pressed.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(
            "TextColor", typeof(string), typeof(ImageTextButton),
        new FrameworkPropertyMetadata("Black", FrameworkPropertyMetadataOptions.AffectsRender));

        public string TextColor
        {
            get { return (string)this.GetValue(TextColorProperty); }
            set { this.SetValue(TextColorProperty, value); }
        }

        public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register(
            "HoverTextColor", typeof(string), typeof(ImageTextButton),
        new FrameworkPropertyMetadata("Black", FrameworkPropertyMetadataOptions.AffectsRender));

        public string HoverTextColor
        {
            get { return (string)this.GetValue(HoverTextColorProperty); }
            set { this.SetValue(HoverTextColorProperty, value); }
        }

        public static readonly DependencyProperty PressedTextColorProperty = DependencyProperty.Register(
            "PressedTextColor", typeof(string), typeof(ImageTextButton),
        new FrameworkPropertyMetadata("Black", FrameworkPropertyMetadataOptions.AffectsRender));

        public string PressedTextColor
        {
            get { return (string)this.GetValue(PressedTextColorProperty); }
            set { this.SetValue(PressedTextColorProperty, value); }
        }

        #endregion

    }
}
