/*
 * A Button carrying a text and four color strings, one each for the normal, hover, pressed and
 * disabled states, as dependency properties. All five default to an empty string, are flagged to
 * re-render on change and have no callbacks or validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// 字体视图展示视图
    /// </summary>
    public class FontBtnControl: Button
    {
         /// <summary>
        /// 按钮文本
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
           DependencyProperty.Register("ButtonText", typeof(string), typeof(FontBtnControl),
           new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Colors are held as strings rather than brushes, and nothing here parses them, so an
        /// invalid color string is accepted when set.
        /// </summary>
        public static readonly DependencyProperty NormalColorProperty =
           DependencyProperty.Register("NormalColor", typeof(string), typeof(FontBtnControl),
           new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HoverColorProperty =
           DependencyProperty.Register("HoverColor", typeof(string), typeof(FontBtnControl),
           new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty PressedColorProperty =
          DependencyProperty.Register("PressedColor", typeof(string), typeof(FontBtnControl),
          new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Like the other color properties, this has no coercion, so an empty default stays empty
        /// until set.
        /// </summary>
        public static readonly DependencyProperty DisabledColorProperty =
          DependencyProperty.Register("DisabledColor", typeof(string), typeof(FontBtnControl),
          new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        static FontBtnControl()
        {
            // Points the default style key at this type, so the style keyed by FontBtnControl
            // replaces the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FontBtnControl), new FrameworkPropertyMetadata(typeof(FontBtnControl)));
        }

        /// <summary>
        /// 按钮文本
        /// </summary>
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public string NormalColor
        {
            get { return (string)GetValue(NormalColorProperty); }
            set { SetValue(NormalColorProperty, value); }
        }

        public string HoverColor
        {
            get { return (string)GetValue(HoverColorProperty); }
            set { SetValue(HoverColorProperty, value); }
        }

        public string PressedColor
        {
            get { return (string)GetValue(PressedColorProperty); }
            set { SetValue(PressedColorProperty, value); }
        }

        public string DisabledColor
        {
            get { return (string)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }
    }
}
