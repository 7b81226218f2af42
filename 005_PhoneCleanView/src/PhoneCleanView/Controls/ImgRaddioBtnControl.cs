using System.Windows;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// Main-window navigation button: a NavigationBtnControl (so one checked at a time) that shows
    /// one image when normal, another when the mouse is over it and another when checked.
    /// </summary>
    public class ImgRaddioBtnControl : NavigationBtnControl
    {
        static ImgRaddioBtnControl()
        {
            // Makes WPF look up this type's own theme style instead of the NavigationBtnControl
            // one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(typeof(ImgRaddioBtnControl)));
        }

        /// <summary>
        /// Image path of the unchecked state. AffectsRender redraws the button when any of the
        /// three paths changes.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(string), typeof(ImgRaddioBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// Image path used while the mouse is over an unchecked button.
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(string), typeof(ImgRaddioBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        /// <summary>
        /// Image path shown while this button is the checked one of its group.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(string), typeof(ImgRaddioBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string CheckedImage
        {
            get { return (string)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }
    }
}
