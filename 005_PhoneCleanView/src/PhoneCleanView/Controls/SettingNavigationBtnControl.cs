/*
 * Defines a RadioButton subclass with the same four styling dependency properties as
 * NavigationBtnControl: icon opacity (default 1), icon size (default 0), glyph name, and corner
 * radius (default 0). They are registered under this type, and the static constructor keys the
 * default style to this type, so this control is styled apart from NavigationBtnControl. None of
 * the properties has a change callback; each value is only stored and, through AffectsRender,
 * invalidates rendering when it changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class SettingNavigationBtnControl : RadioButton
    {
        #region 左侧导航的图标控件透明度
        /// <summary>
        /// 左侧导航的图标控件透明度
        /// </summary>
        public static readonly DependencyProperty ImageOpacityProperty =
        DependencyProperty.Register("ImageOpacity", typeof(double), typeof(SettingNavigationBtnControl),
        new FrameworkPropertyMetadata((double)1,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 左侧导航的图标控件透明度
        /// </summary>
        public double ImageOpacity
        {
            // A default of 1 is fully opaque. Values are not coerced, so anything outside 0 to 1
            // is kept as set.
            get
            {
                return (double)GetValue(ImageOpacityProperty);
            }
            set
            {
                SetValue(ImageOpacityProperty, value);
            }
        }
        #endregion

        #region  左侧导航的按钮大小
        /// <summary>
        /// 左侧导航的按钮大小
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty =
  DependencyProperty.Register("ImageSize", typeof(double), typeof(SettingNavigationBtnControl),
  new FrameworkPropertyMetadata((double)0,
                FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 左侧导航的按钮大小
        /// </summary>
        public double ImageSize
        {
            // Reads 0 until set, because 0 is the registered default.
            get
            {
                return (double)GetValue(ImageSizeProperty);
            }
            set
            {
                SetValue(ImageSizeProperty, value);
            }
        }
        #endregion

        #region 图标按钮，图标名称
        /// <summary>
        /// 图标按钮，图标名称
        /// </summary>
        public static readonly DependencyProperty FontImageNameProperty =
        DependencyProperty.Register("FontImageName", typeof(string), typeof(SettingNavigationBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 图标按钮，图标名称
        /// </summary>
        public string FontImageName
        {
            // The glyph name is a plain string with an empty default, stored without validation.
            get
            {
                return (string)GetValue(FontImageNameProperty);
            }
            set
            {
                SetValue(FontImageNameProperty, value);
            }
        }
        #endregion

        #region 按钮圆角
        /// <summary>
        /// 按钮圆角
        /// </summary>
        public static readonly DependencyProperty BtnCornerRadiusProperty =
        DependencyProperty.Register("BtnCornerRadius", typeof(CornerRadius), typeof(SettingNavigationBtnControl),
        new FrameworkPropertyMetadata(new CornerRadius(0),
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮圆角
        /// </summary>
        public CornerRadius BtnCornerRadius
        {
            // Returns a copy of the CornerRadius struct, so changing the returned copy does not
            // change the control.
            get
            {
                return (CornerRadius)GetValue(BtnCornerRadiusProperty);
            }
            set
            {
                SetValue(BtnCornerRadiusProperty, value);
            }
        }
        #endregion
        /// <summary>
        /// Overrides the default style key so WPF looks for a style keyed by
        /// SettingNavigationBtnControl rather than the RadioButton one.
        /// </summary>
        static SettingNavigationBtnControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingNavigationBtnControl), new FrameworkPropertyMetadata(typeof(SettingNavigationBtnControl)));
        }
    }
}
