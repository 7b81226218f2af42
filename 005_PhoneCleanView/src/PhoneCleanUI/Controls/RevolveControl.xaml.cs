/*
 * A WPF user control that exposes four dependency properties for XAML to set or bind: a width, a
 * height, a radius and an image path. A change to any of them invalidates rendering. A change to
 * the image path also runs a static callback that resolves the path as an application pack
 * resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// RevolveControl.xaml 的交互逻辑
    /// </summary>
    public partial class RevolveControl : UserControl
    {
        //依赖属性
        public static readonly DependencyProperty RevolveWidthProperty = DependencyProperty.Register("RevolveWidth", typeof(double), typeof(RevolveControl),
            new FrameworkPropertyMetadata(86.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty RevolveHeightProperty = DependencyProperty.Register("RevolveHeight", typeof(double), typeof(RevolveControl),
            new FrameworkPropertyMetadata(86.0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The default of 43 is half of the 86 default width and height.
        /// </summary>
        public static readonly DependencyProperty RevolveRadiusProperty = DependencyProperty.Register("RevolveRadius", typeof(double), typeof(RevolveControl),
            new FrameworkPropertyMetadata(43.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default is an empty string, which the change callback skips.
        /// </summary>
        public static readonly DependencyProperty RevolveImageProperty = DependencyProperty.Register("RevolveImage", typeof(string), typeof(RevolveControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public RevolveControl()
        {
            // Builds the elements declared in the paired XAML file, so it must run before they are
            // used.
            InitializeComponent();
        }

        // 中心点宽度
        public double RevolveWidth
        {
            // Reads through the dependency-property system, so local, bound, styled or animated
            // values come back here, falling back to 86.
            get { return (double)GetValue(RevolveWidthProperty); }
            set { SetValue(RevolveWidthProperty, value); }
        }

        // 中心点高度
        public double RevolveHeight
        {
            get { return (double)GetValue(RevolveHeightProperty); }
            set { SetValue(RevolveHeightProperty, value); }
        }

        // 圆环半径
        public double RevolveRadius
        {
            get { return (double)GetValue(RevolveRadiusProperty); }
            set { SetValue(RevolveRadiusProperty, value); }
        }

        // 图片地址
        public string RevolveImage
        {
            get { return (string)GetValue(RevolveImageProperty); }
            set { SetValue(RevolveImageProperty, value); }
        }

        // 图片更换
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty new values are skipped, so clearing the path triggers no resource
            // lookup.
            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
            }
        }
    }
}
