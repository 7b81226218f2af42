/*
 * Defines a RadioButton subclass that carries two image paths, one for the normal state and one
 * for the checked state, plus an icon width and height that default to 0. Both path properties run
 * a change callback that turns the string into an application pack URI and requests that resource.
 * Any exception it raises is discarded without a trace. The static constructor redirects the
 * default style key to this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class RadioButtonControl : RadioButton
    {
        #region 图标宽度/高度
        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
        DependencyProperty.Register("ImageWidth", typeof(double), typeof(RadioButtonControl),
        new FrameworkPropertyMetadata((double)0,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public double ImageWidth
        {
            // The cast is safe, because the property is registered as double and SetValue rejects
            // other types.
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
        DependencyProperty.Register("ImageHeight", typeof(double), typeof(RadioButtonControl),
        new FrameworkPropertyMetadata((double)0,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮的图标高度。
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }
        #endregion

        #region 按钮图片
        /// <summary>
        /// 按钮的正常状态
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
        DependencyProperty.Register("NormalImage", typeof(string), typeof(RadioButtonControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按钮的正常状态
        /// </summary>
        public string NormalImage
        {
            // Returns the stored path string; the callback never rewrites it into a full URI.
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
        /// 按下按钮的状态
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty =
        DependencyProperty.Register("CheckedImage", typeof(string), typeof(RadioButtonControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 按下按钮的状态
        /// </summary>
        public string CheckedImage
        {
            // The checked-state path is a separate property, so setting it leaves NormalImage
            // unchanged.
            get
            {
                return (string)GetValue(CheckedImageProperty);
            }
            set
            {
                SetValue(CheckedImageProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Unlike the other image callbacks, this one has no null or empty check. A null value
        /// makes ToString throw, and an empty value is resolved as the bare prefix. Whatever either
        /// case throws ends in the empty catch, so the change is accepted and nothing is reported.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    Application.GetResourceStream(new Uri((string)e.NewValue));
                }
                else
                {
                    Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Makes WPF use the style keyed by RadioButtonControl rather than RadioButton's default.
        /// </summary>
        static RadioButtonControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonControl), new FrameworkPropertyMetadata(typeof(RadioButtonControl)));
        }
    }
}
