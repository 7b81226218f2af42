/*
 * Defines a WPF Button subclass configured by three image path properties and a width and height,
 * all held as dependency properties. The static constructor switches the control to the default
 * style keyed by its own type. The three image paths share one change callback that turns each new
 * path into a pack URI and requests that application resource, while the two sizes only mark the
 * control for re-render.
 */
namespace PhoneCleanUI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class ImageBgButton : Button
    {
        /// <summary>
        /// The image paths default to an empty string, and WPF does not raise the change callback
        /// for a default value, so the lookup in ImageSourceChanged first runs when a path is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty HoverBgImageProperty = DependencyProperty.Register("HoverBgImage", typeof(string), typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(PhoneCleanUI.Controls.ImageBgButton.ImageSourceChanged)));
        /// <summary>
        /// The sizes default to 40 high and 120 wide, and a change to either runs no callback.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata(40.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(string), typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(PhoneCleanUI.Controls.ImageBgButton.ImageSourceChanged)));
        public static readonly DependencyProperty PressedBgImageProperty = DependencyProperty.Register("PressedBgImage", typeof(string), typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(PhoneCleanUI.Controls.ImageBgButton.ImageSourceChanged)));

        static ImageBgButton()
        {
            // Overriding the default style key makes WPF apply the theme style keyed by
            // ImageBgButton instead of inheriting Button's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PhoneCleanUI.Controls.ImageBgButton), new FrameworkPropertyMetadata(typeof(PhoneCleanUI.Controls.ImageBgButton)));
        }

        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Application.GetResourceStream(new Uri("pack://application:,,," + e.NewValue as string));
        }

        public string HoverBgImage
        {
            // The wrappers only forward to GetValue and SetValue. XAML and bindings write the
            // dependency property directly, so logic added to a setter would be bypassed for them.
            get => 
                ((string) base.GetValue(HoverBgImageProperty));
            set
            {
                base.SetValue(HoverBgImageProperty, value);
            }
        }

        public double ImageHeight
        {
            get => 
                ((double) base.GetValue(ImageHeightProperty));
            set
            {
                base.SetValue(ImageHeightProperty, value);
            }
        }

        public double ImageWidth
        {
            get => 
                ((double) base.GetValue(ImageWidthProperty));
            set
            {
                base.SetValue(ImageWidthProperty, value);
            }
        }

        public string NormalImage
        {
            get => 
                ((string) base.GetValue(NormalImageProperty));
            set
            {
                base.SetValue(NormalImageProperty, value);
            }
        }

        public string PressedBgImage
        {
            get => 
                ((string) base.GetValue(PressedBgImageProperty));
            set
            {
                base.SetValue(PressedBgImageProperty, value);
            }
        }
    }
}
