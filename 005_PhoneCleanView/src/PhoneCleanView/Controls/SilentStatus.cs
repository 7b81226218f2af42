/*
 * A Button subclass that exposes image paths, image size, two visibility flags and an animation
 * flag as dependency properties, for a style or template keyed to this type to bind to. The static
 * constructor makes WPF look up that style by this type instead of by Button. When NormalImage or
 * CheckedImage changes, a shared callback turns the path into a pack URI and asks the application
 * for that resource, dropping any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class SilentStatus : Button
    {
        /// <summary>
        /// Image size defaults to 0, and AffectsRender makes any change invalidate the control's
        /// rendering.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(
                "ImageWidth", typeof(double), typeof(SilentStatus),
                new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(
                "ImageHeight", typeof(double), typeof(SilentStatus),
                new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Both image path properties share the ImageSourceChanged callback, which runs on each
        /// value change. The empty-string default does not trigger it.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register(
                "NormalImage", typeof(string), typeof(SilentStatus),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register(
                "CheckedImage", typeof(string), typeof(SilentStatus),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Defaults to Collapsed, so this element stays hidden until a caller sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty CleaningImageVisualProperty =
            DependencyProperty.Register(
                "CleaningImageVisual", typeof(System.Windows.Visibility), typeof(SilentStatus),
                new FrameworkPropertyMetadata(System.Windows.Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to Collapsed like CleaningImageVisual, so both elements start hidden.
        /// </summary>
        public static readonly DependencyProperty UpgradeBtnVisualProperty =
            DependencyProperty.Register(
                "UpgradeBtnVisual", typeof(System.Windows.Visibility), typeof(SilentStatus),
                new FrameworkPropertyMetadata(System.Windows.Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to false. This class only stores the flag; any effect comes from whatever binds
        /// to it.
        /// </summary>
        public static readonly DependencyProperty StartCleanAnimationProperty
            = DependencyProperty.Register("StartCleanAnimation", typeof(bool), typeof(SilentStatus),
             new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        static SilentStatus()
        {
            // Without this override the control keeps Button's default style key and renders as a
            // plain Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SilentStatus), new FrameworkPropertyMetadata(typeof(SilentStatus)));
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

        public string CheckedImage
        {
            get { return (string)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        public System.Windows.Visibility CleaningImageVisual
        {
            get { return (System.Windows.Visibility)GetValue(CleaningImageVisualProperty); }
            set { SetValue(CleaningImageVisualProperty, value); }
        }

        public System.Windows.Visibility UpgradeBtnVisual
        {
            get { return (System.Windows.Visibility)GetValue(UpgradeBtnVisualProperty); }
            set { SetValue(UpgradeBtnVisualProperty, value); }
        }

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue. Bindings and styles set the
        /// dependency property directly and skip these setters, so logic placed here would not
        /// always run.
        /// </summary>
        public bool StartCleanAnimation
        {
            get { return (bool)GetValue(StartCleanAnimationProperty); }
            set { SetValue(StartCleanAnimationProperty, value); }
        }

        /// <summary>
        /// Only e.NewValue is read; sender is not used.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Any exception from building the Uri or loading the resource is caught and discarded,
            // so a bad path never throws out of the property setter.
            try
            {
                // Null or empty values are skipped, so they never reach the Uri constructor.
                if (!string.IsNullOrEmpty((string)e.NewValue))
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
            }
            catch (Exception)
            {

            }
        }

    }
}
