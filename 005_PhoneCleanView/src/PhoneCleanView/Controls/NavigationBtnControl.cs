/*
 * Defines a RadioButton subclass for navigation entries with four styling values as dependency
 * properties: an icon opacity defaulting to 1, an icon size defaulting to 0, a glyph name string,
 * and a corner radius defaulting to 0. All are registered with AffectsRender and have no change
 * callbacks, so they only store values for a template to read. The static constructor keys the
 * default style to this type. As with any RadioButton, instances that share a group become
 * mutually exclusive when checked.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class NavigationBtnControl : RadioButton
    {
        #region 左侧导航的图标控件透明度
        /// <summary>
        /// 左侧导航的图标控件透明度
        /// </summary>
        public static readonly DependencyProperty ImageOpacityProperty =
        DependencyProperty.Register("ImageOpacity", typeof(double), typeof(NavigationBtnControl),
        new FrameworkPropertyMetadata((double)1,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 左侧导航的图标控件透明度
        /// </summary>
        public double ImageOpacity
        {
            // A default of 1 means fully opaque. No coercion is registered, so values outside 0 to
            // 1 are stored as given.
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
  DependencyProperty.Register("ImageSize", typeof(double), typeof(NavigationBtnControl),
  new FrameworkPropertyMetadata((double)0,
                FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 左侧导航的按钮大小
        /// </summary>
        public double ImageSize
        {
            // A default of 0, so the size reads 0 until a style or caller sets it.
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
        DependencyProperty.Register("FontImageName", typeof(string), typeof(NavigationBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 图标按钮，图标名称
        /// </summary>
        public string FontImageName
        {
            // Stores the name as text with an empty default; nothing here checks it against any
            // icon set.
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
        DependencyProperty.Register("BtnCornerRadius", typeof(CornerRadius), typeof(NavigationBtnControl),
        new FrameworkPropertyMetadata(new CornerRadius(0),
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮圆角
        /// </summary>
        public CornerRadius BtnCornerRadius
        {
            // CornerRadius is a struct, so the getter returns a copy; assign a new CornerRadius to
            // change it.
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
        /// Makes WPF apply the style keyed by NavigationBtnControl instead of RadioButton's default
        /// style.
        /// </summary>
        static NavigationBtnControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBtnControl), new FrameworkPropertyMetadata(typeof(NavigationBtnControl)));
        }
    }
}
