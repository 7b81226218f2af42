/*
 * Defines a Button subclass whose look comes from a theme style keyed to its own type. It exposes
 * image paths, an image size, three visibility switches and an animation flag as dependency
 * properties that such a style can bind to. Every property is registered with AffectsRender, so a
 * change made through a wrapper, a binding or a style setter schedules a fresh render. The three
 * image-path properties share one change callback that tries to resolve the new path as an
 * application pack resource and ignores any failure. Beyond that the class only stores values, and
 * what each one does on screen is left to the style.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// Click handling and Command support come from Button; the normal, checked and complete states
    /// are plain properties set from outside, and nothing in this class switches between them on
    /// click.
    /// </summary>
    public class ItemCheckBoxControl : Button
    {
        /// <summary>
        /// Width of the state image. The default is 0, so a size takes effect here only once a
        /// value is set or bound; ImageHeight below works the same way.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                (double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight", typeof(double), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                (double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Image path for the normal state, either a full pack URI or a path that
        /// ImageSourceChanged prefixes with the pack root. The callback runs only when the value
        /// changes, so the empty default never goes through it.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender,new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Same string format and change callback as NormalImage, used for the checked state.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register(
            "CheckedImage", typeof(string), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Same string format and change callback again, used for the complete state.
        /// </summary>
        public static readonly DependencyProperty CompleteImageProperty = DependencyProperty.Register(
            "CompleteImage", typeof(string), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Visibility of the check image, which starts Visible while CleaningImageVisual starts
        /// Collapsed, so the two begin in opposite states.
        /// </summary>
        public static readonly DependencyProperty CheckImageVisualProperty = DependencyProperty.Register(
            "CheckImageVisual", typeof(Visibility), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CleaningImageVisualProperty = DependencyProperty.Register(
            "CleaningImageVisual", typeof(Visibility), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Visibility of the checkbox part, Visible by default.
        /// </summary>
        public static readonly DependencyProperty CheckboxVisualProperty = DependencyProperty.Register(
            "CheckboxVisual", typeof(Visibility), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Flag a style can watch to start the cleaning animation; it defaults to false, and
        /// nothing in this class ever sets it.
        /// </summary>
        public static readonly DependencyProperty StartCleanAnimationProperty = DependencyProperty.Register(
            "StartCleanAnimation", typeof(Boolean), typeof(ItemCheckBoxControl), new FrameworkPropertyMetadata(
                false, FrameworkPropertyMetadataOptions.AffectsRender));
        
         /// <summary>
         /// A static constructor runs once per type before first use. It points DefaultStyleKey at
         /// this type, so WPF looks up a style keyed by ItemCheckBoxControl instead of reusing
         /// Button's; the image properties are only used in such a style.
         /// </summary>
         static ItemCheckBoxControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemCheckBoxControl), 
                new FrameworkPropertyMetadata(typeof(ItemCheckBoxControl)));
         
        }

        /// <summary>
        /// Description and Category place the property under Common in the designer property grid.
        /// The getter and setter only forward to the dependency property, so bindings and style
        /// setters, which call SetValue directly, never pass through this wrapper.
        /// </summary>
        [Description("ChangeImageWidth"), Category("Common")]
        public double ImageWidth
        {
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }

        [Description("ChangeImageHeight"), Category("Common")]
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

        [Description("Change normal image"), Category("Common")]
        public string NormalImage
        {
            get
            {
                return (string)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }

        [Description("Change clicked image"), Category("Common")]
        public string CheckedImage
        {
            get
            {
                return (string)GetValue(CheckedImageProperty);
            }
            set
            {
                SetValue(CheckedImageProperty, value);
            }
        }

        [Description("Change complete image"), Category("Common")]
        public string CompleteImage
        {
            get
            {
                return (string)GetValue(CompleteImageProperty);
            }
            set
            {
                SetValue(CompleteImageProperty, value);
            }
        }

        [Description("Change check image visual"), Category("Common")]
        public Visibility CheckImageVisual
        {
            get
            {
                return (Visibility)GetValue(CheckImageVisualProperty);
            }
            set
            {
                SetValue(CheckImageVisualProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for the three image paths. It turns the new value into an
        /// absolute pack URI and passes it to Application.GetResourceStream. Any exception is
        /// caught and dropped, whether it comes from a null value failing in ToString, a malformed
        /// URI or the resource lookup. Because of this, assigning a bad path never throws out of
        /// the property setter.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The test is Contains, not StartsWith, so the pack root anywhere in the string
                // counts as already present and the value is used as is.
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    System.Windows.Application.GetResourceStream(new Uri((string)e.NewValue));
                }
                else
                {
                    System.Windows.Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
                }
                
            }
            catch (Exception)
            { 
            
            }
        }

        /// <summary>
        /// Visibility of the cleaning image; it defaults to Collapsed, the opposite of
        /// CheckImageVisual.
        /// </summary>
        [Description("Change clean image visual"), Category("Common")]
        public Visibility CleaningImageVisual
        {
            get
            {
                return (Visibility)GetValue(CleaningImageVisualProperty);
            }
            set
            {
                SetValue(CleaningImageVisualProperty, value);
            }
        }

        [Description("Change ckeckbox visual"), Category("Common")]
        public Visibility CheckboxVisual
        {
            get
            {
                return (Visibility)GetValue(CheckboxVisualProperty);
            }
            set
            {
                SetValue(CheckboxVisualProperty, value);
            }
        }

        /// <summary>
        /// The cast in the getter relies on the property being registered as Boolean, so the
        /// registration type and this wrapper's type have to change together.
        /// </summary>
        [Description("Change start animation"), Category("Common")]
        public bool StartCleanAnimation
        {
            get
            {
                return (bool)GetValue(StartCleanAnimationProperty);
            }
            set
            {
                SetValue(StartCleanAnimationProperty, value);
            }
        }
        
       
    }
}
