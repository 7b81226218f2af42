using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// The silent-clean on/off switch. IsOpen holds the state; the view model swaps ButtonImage and
    /// moves the knob image with CloseImageThickness.
    /// </summary>
    public class WifiButton : Button
    {
        static WifiButton()
        {
            // Makes WPF look up this type's own theme style instead of Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WifiButton), new FrameworkPropertyMetadata(typeof(WifiButton)));
        }

        /// <summary>
        /// Starts false, so a new switch shows off until the view model sets it.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(WifiButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Image path of the switch face. It is swapped from outside, not derived from IsOpen here.
        /// </summary>
        public static readonly DependencyProperty ButtonImageProperty =
            DependencyProperty.Register("ButtonImage", typeof(string), typeof(WifiButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string ButtonImage
        {
            get { return (string)GetValue(ButtonImageProperty); }
            set { SetValue(ButtonImageProperty, value); }
        }

        /// <summary>
        /// Margin of the knob image. It starts at zero, and the view model moves the knob by
        /// changing it.
        /// </summary>
        public static readonly DependencyProperty CloseImageThicknessProperty =
            DependencyProperty.Register("CloseImageThickness", typeof(Thickness), typeof(WifiButton),
            new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsRender));

        public Thickness CloseImageThickness
        {
            get { return (Thickness)GetValue(CloseImageThicknessProperty); }
            set { SetValue(CloseImageThicknessProperty, value); }
        }
    }
}
