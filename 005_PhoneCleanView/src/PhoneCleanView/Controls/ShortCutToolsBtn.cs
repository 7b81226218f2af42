/*
 * Defines a Button subclass that holds four image paths, for the normal, hover, pressed and
 * disabled states, plus an icon size whose defaults are 120 by 40. Each path property runs a
 * change callback that skips null or empty values and otherwise builds an application pack URI
 * from the string and requests that resource. This callback has no exception handling, so a path
 * that cannot be turned into a URI or resolved makes the assignment that triggered it throw. The
 * static constructor makes WPF use the style keyed by this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// 快捷工具箱承载者控件
    /// </summary>
    public class ShortCutToolsBtn : Button
    {
        #region 图标宽度/高度
        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
        DependencyProperty.Register("ImageWidth", typeof(double), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata((double)120,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public double ImageWidth
        {
            // The default of 120, not 0 as in the other controls, means an unstyled instance reads
            // 120 until it is changed.
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }

        /// <summary>
        /// 按钮的图标高度。
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
        DependencyProperty.Register("ImageHeight", typeof(double), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata((double)40,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮的图标高度。
        /// </summary>
        public double ImageHeight
        {
            // The default height is 40, so a fresh instance reports 120 by 40.
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }
        #endregion 图标宽度/高度

        #region 图标
        /// <summary>
        /// 按钮正常状态图片。
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
        DependencyProperty.Register("NormalImage", typeof(string), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按钮正常状态图片。
        /// </summary>
        public string NormalImage
        {
            // Returns the raw string as stored; the callback resolves it but never rewrites it.
            get
            {
                return (string)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }

        /// <summary>
        /// 按钮的鼠标悬浮状态图片。
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty =
        DependencyProperty.Register("HoverImage", typeof(string), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按钮的鼠标悬浮状态图片。
        /// </summary>
        public string HoverImage
        {
            // The hover path is its own property and is not derived from NormalImage.
            get
            {
                return (string)GetValue(HoverImageProperty);
            }
            set
            {
                SetValue(HoverImageProperty, value);
            }
        }

        /// <summary>
        /// 按钮的鼠标按下状态图片。
        /// </summary>
        public static readonly DependencyProperty PressedImageProperty =
        DependencyProperty.Register("PressedImage", typeof(string), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按钮的鼠标按下状态图片。
        /// </summary>
        public string PressedImage
        {
            // The pressed path follows the same rules: empty default, and it is checked on every
            // change.
            get
            {
                return (string)GetValue(PressedImageProperty);
            }
            set
            {
                SetValue(PressedImageProperty, value);
            }
        }

        /// <summary>
        /// 按钮的禁用状态图片。
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty =
        DependencyProperty.Register("DisabledImage", typeof(string), typeof(ShortCutToolsBtn),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按钮的禁用状态图片。
        /// </summary>
        public string DisabledImage
        {
            // The disabled path is stored like the others; this class does not switch images by
            // IsEnabled itself.
            get
            {
                return (string)GetValue(DisabledImageProperty);
            }
            set
            {
                SetValue(DisabledImageProperty, value);
            }
        }
        #endregion 图标

        /// <summary>
        /// The shared change callback for the four image paths. Because there is no try block, any
        /// exception leaves SetValue and reaches the code that set the property, including the XAML
        /// loader.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The || short-circuits, so ToString is never called on a null value. Both null and
            // empty paths return without a lookup.
            if (e.NewValue == null || e.NewValue.ToString() == "")
            {
                return;
            }
            // Contains accepts a pack prefix anywhere in the string, and such a value is used
            // unchanged as the URI.
            if (e.NewValue.ToString().Contains("pack://application:,,,"))
            {
                Application.GetResourceStream(new Uri((string)e.NewValue));
            }
            else
            {
                Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
            }
        }

        /// <summary>
        /// Runs once per type. It makes WPF apply the style keyed by ShortCutToolsBtn instead of
        /// Button's default style.
        /// </summary>
        static ShortCutToolsBtn()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ShortCutToolsBtn), new FrameworkPropertyMetadata(typeof(ShortCutToolsBtn)));
        }
    }
}
