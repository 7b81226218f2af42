using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// Button drawn as an image (close, minimise, menu): one image when normal, one when the mouse
    /// is over it and one when pressed.
    /// </summary>
    public class ImageBtnControl : Button
    {
        static ImageBtnControl()
        {
            // Makes WPF look up this type's own theme style and template instead of Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageBtnControl), new FrameworkPropertyMetadata(typeof(ImageBtnControl)));
        }

        /// <summary>
        /// Image path of the normal state, bound by the template. AffectsRender redraws the button
        /// whenever a path changes.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(string), typeof(ImageBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// Image path used while the mouse is over the button.
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(string), typeof(ImageBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        /// <summary>
        /// Image path used while the button is pressed.
        /// </summary>
        public static readonly DependencyProperty PressedImageProperty =
            DependencyProperty.Register("PressedImage", typeof(string), typeof(ImageBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
    }
}
