/*
 * A CheckBox that exposes image paths for its normal, hover, pressed and disabled looks, along
 * with the image size, a device count with its own visibility and an opacity for the disabled
 * image. All properties are flagged to re-render on change. The four image path properties share
 * ImageSourceChanged, which tries to open the path as an application resource. DeviceCountVisual
 * is a separate property and is not derived from DeviceCount, so each has to be set on its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class DeviceBtnControl : CheckBox
    {
        /// <summary>
        /// Width and height default to 0.0 and have no callback.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata(0.0000, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata(0.0000, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Each of the four image paths defaults to an empty string; WPF runs ImageSourceChanged
        /// only when a value is set, not for this default.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(string), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(string), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty PressedImageProperty =
            DependencyProperty.Register("PressedImage", typeof(string), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.Register("DisabledImage", typeof(string), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty DeviceCountProperty =
            DependencyProperty.Register("DeviceCount", typeof(int), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to 1.0, fully opaque.
        /// </summary>
        public static readonly DependencyProperty DisabledImageOpacityProperty =
            DependencyProperty.Register("DisabledImageOpacity", typeof(double), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata(1.0000, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Starts Collapsed and is never updated from DeviceCount.
        /// </summary>
        public static readonly DependencyProperty DeviceCountVisualProperty =
            DependencyProperty.Register("DeviceCountVisual", typeof(Visibility), typeof(DeviceBtnControl),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        static DeviceBtnControl()
        {
            // Points the default style key at this type, so the style keyed by DeviceBtnControl is
            // used instead of the CheckBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeviceBtnControl), new FrameworkPropertyMetadata(typeof(DeviceBtnControl)));
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public string DisabledImage
        {
            get { return (string)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        public int DeviceCount
        {
            get { return (int)GetValue(DeviceCountProperty); }
            set { SetValue(DeviceCountProperty, value); }
        }

        public double DisabledImageOpacity
        {
            get { return (double)GetValue(DisabledImageOpacityProperty); }
            set { SetValue(DisabledImageOpacityProperty, value); }
        }

        public Visibility DeviceCountVisual
        {
            get { return (Visibility)GetValue(DeviceCountVisualProperty); }
            set { SetValue(DeviceCountVisualProperty, value); }
        }

        /// <summary>
        /// The opened stream is neither kept nor returned. Any failure is caught and ignored,
        /// including a null value failing on ToString, so setting a bad path never throws from the
        /// property setter.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A value that already holds the pack prefix is used as the full URI.
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    System.Windows.Application.GetResourceStream(new Uri(e.NewValue.ToString()));
                }
                else
                {
                    System.Windows.Application.GetResourceStream(new Uri("pack://application:,,," + e.NewValue.ToString()));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
