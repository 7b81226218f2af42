/*
 * Provides a Button subclass whose default style is looked up by its own type. It carries image
 * paths and sizes, descriptive texts, two visibility switches, an integer panel width and a
 * Thickness for progress as dependency properties. Unlike the item and device controls, its image
 * paths have no change callback, so values are stored exactly as given. Every property is
 * registered with AffectsRender, and the class only stores values; how they are laid out and drawn
 * belongs to the style that targets this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class MenuButtonControl:Button
    {

        /// <summary>
        /// The image size defaults to 120 by 40, so unlike ItemCheckBoxControl a size is already in
        /// effect without setting one.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                (double)120, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight", typeof(double), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                (double)40, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Normal image path stored as a plain string. No callback runs on change, so the value is
        /// neither prefixed with the pack root nor tried as a resource when it is set.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Path for the disabled-state image, stored the same way as NormalImage.
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage", typeof(string), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender));

        //带自定义中文名的类名
        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register(
            "ClassName", typeof(string), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 "", FrameworkPropertyMetadataOptions.AffectsRender));

        //垃圾描述
        public static readonly DependencyProperty JunkDescriptionProperty = DependencyProperty.Register(
            "JunkDescription", typeof(string), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 "", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered as int, unlike the double image sizes, with a default of 0. SetValue rejects
        /// a value of another type, such as a boxed double, with an exception.
        /// </summary>
        public static readonly DependencyProperty ItemPanelWidthProperty = DependencyProperty.Register(
            "ItemPanelWidth", typeof(int), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Result text, empty by default; whether it shows is controlled separately by
        /// ResultContentVisual.
        /// </summary>
        public static readonly DependencyProperty ResultContentProperty = DependencyProperty.Register(
            "ResultContent", typeof(string), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 "", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// This switch and ReviewBtnVisual both default to Visible, so both parts start shown
        /// unless a caller collapses them.
        /// </summary>
        public static readonly DependencyProperty ResultContentVisualProperty = DependencyProperty.Register(
            "ResultContentVisual", typeof(Visibility), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ReviewBtnVisualProperty = DependencyProperty.Register(
            "ReviewBtnVisual", typeof(Visibility), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Progress is stored as a Thickness rather than a number and starts at zero on all four
        /// sides; how the sides map to progress is left to the style that reads it.
        /// </summary>
        public static readonly DependencyProperty LoadProgressValProperty = DependencyProperty.Register(
            "LoadProgressVal", typeof(Thickness), typeof(MenuButtonControl), new FrameworkPropertyMetadata(
                 new Thickness(0),FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registers this type as its own default style key, so WPF applies the style for
        /// MenuButtonControl instead of the plain Button look.
        /// </summary>
        static MenuButtonControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuButtonControl),
                new FrameworkPropertyMetadata(typeof(MenuButtonControl)));
        }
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

        public string DisabledImage
        {
            get
            {
                return (string)GetValue(DisabledImageProperty);
            }
            set
            {
                SetValue(DisabledImageProperty, value);
            }
        }

        public string ClassName
        {
            get
            {
                return (string)GetValue(ClassNameProperty);
            }
            set
            {
                SetValue(ClassNameProperty, value);
            }
        }

        public string JunkDescription
        {
            get
            {
                return (string)GetValue(JunkDescriptionProperty);
            }
            set
            {
                SetValue(JunkDescriptionProperty, value);
            }
        }

        /// <summary>
        /// The unboxing cast holds only because the property is registered as int; changing the
        /// registered type without changing this cast would make every read throw
        /// InvalidCastException.
        /// </summary>
        public int ItemPanelWidth
        {
            get
            {
                return (int)GetValue(ItemPanelWidthProperty);
            }
            set
            {
                SetValue(ItemPanelWidthProperty, value);
            }
        }

        public string ResultContent
        {
            get
            {
                return (string)GetValue(ResultContentProperty);
            }
            set
            {
                SetValue(ResultContentProperty, value);
            }
        }

        public Visibility ResultContentVisual
        {
            get
            {
                return (Visibility)GetValue(ResultContentVisualProperty);
            }
            set
            {
                SetValue(ResultContentVisualProperty, value);
            }
        }

        public Visibility ReviewBtnVisual
        {
            get
            {
                return (Visibility)GetValue(ReviewBtnVisualProperty);
            }
            set
            {
                SetValue(ReviewBtnVisualProperty, value);
            }
        }

        /// <summary>
        /// The getter returns a copy of the Thickness struct, so changing a field on the returned
        /// value does not reach the property; a new Thickness has to be assigned through the
        /// setter.
        /// </summary>
        public Thickness LoadProgressVal
        {
            get
            {
                return (Thickness)GetValue(LoadProgressValProperty);
            }
            set
            {
                SetValue(LoadProgressValProperty, value);
            }
        }
        
     }
}
