/*
 * Defines a Button subclass whose look comes from a style keyed by its own type. It exposes image
 * size, four image paths (normal, hover, pressed, disabled), a title, a description and a gradient
 * brush as dependency properties that style can bind to. Each property wrapper only forwards to
 * GetValue/SetValue, so bindings and styles that set the dependency property directly never run
 * the wrapper code. All properties are flagged AffectsRender. The four image paths also share a
 * change callback that tries to open the path as an application pack resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhoneCleanView.Controls
{
    public class ToolBtnControl : Button
    {
        /// <summary>
        /// The instance constructor adds nothing; all setup happens once per type in the static
        /// constructor.
        /// </summary>
        public ToolBtnControl()
            : base()
        {
        }

        static ToolBtnControl()
        {
            // Replaces the inherited default style key, so WPF looks up an implicit style keyed by
            // ToolBtnControl instead of Button's; without this the plain Button template is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBtnControl),
                new FrameworkPropertyMetadata(typeof(ToolBtnControl)));
        }

        #region 图片宽度

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get
            {
                // The unboxing cast relies on the stored value being a double, which the
                // registered property type enforces.
                return (double)this.GetValue(ImageWidthProperty);
            }
            set
            {
                this.SetValue(ImageWidthProperty, value);
            }
        }

        /// <summary>
        /// The default is written 0.0, not 0, because WPF requires the default value to match the
        /// registered type double; an int literal would make registration throw when the type
        /// initializes.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth",
            typeof(double),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                0.0, FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion

        #region 图片高度

        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return (double)this.GetValue(ImageHeightProperty);
            }
            set
            {
                this.SetValue(ImageHeightProperty, value);
            }
        }

        /// <summary>
        /// Same zero default as ImageWidth, so both dimensions are 0 until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight",
            typeof(double),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                0.0, FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion

        #region 正常时的图片

        /// <summary>
        /// 正常时的图片
        /// </summary>
        public string NormalImage
        {
            get
            {
                return (string)this.GetValue(NormalImageProperty);
            }
            set
            {
                this.SetValue(NormalImageProperty, value);
            }
        }

        /// <summary>
        /// The default is an empty string. Each of the four image properties passes
        /// ImageSourceChanged, so setting any of them triggers the same resource probe.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender,
                ImageSourceChanged
            )
        );

        #endregion

        #region 鼠标悬停图片

        /// <summary>
        /// 鼠标悬停图片
        /// </summary>
        public string HoverImage
        {
            get
            {
                return (string)this.GetValue(HoverImageProperty);
            }
            set
            {
                this.SetValue(HoverImageProperty, value);
            }
        }

        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(
            "HoverImage",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender,
                ImageSourceChanged
            )
        );

        #endregion

        #region 单击时的图片

        /// <summary>
        ///单击时的图片
        /// </summary>
        public string PressedImage
        {
            get
            {
                return (string)this.GetValue(PressedImageProperty);
            }
            set
            {
                this.SetValue(PressedImageProperty, value);
            }
        }

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register(
            "PressedImage",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender,
                 ImageSourceChanged
            )
        );

        #endregion

        #region 禁用时的图片

        /// <summary>
        ///禁用时的图片
        /// </summary>
        public string DisabledImage
        {
            get
            {
                return (string)this.GetValue(DisabledImageProperty);
            }
            set
            {
                this.SetValue(DisabledImageProperty, value);
            }
        }

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender,
                 ImageSourceChanged
            )
        );

        /// <summary>
        /// 图片绝对路径检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A value that already holds the pack authority is used as a full URI; anything
                // else is treated as a path inside the application and prefixed with the
                // authority.
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    // The returned resource information is discarded, so the callback leaves both
                    // the property value and the control unchanged.
                    Application.GetResourceStream(new Uri((string)e.NewValue));
                }
                else
                {
                    Application.GetResourceStream(new Uri(@"pack://application:,,," + (string)e.NewValue));
                }
            }
            catch (Exception)
            {
                // Any failure is swallowed here, so an unresolvable path never prevents the
                // property from holding its new value. This includes a null new value making
                // ToString throw and a malformed URI.
                return;
            }
        }
        #endregion

        #region 按钮标题

        /// <summary>
        /// 按钮标题
        /// </summary>
        public string ToolBtnName
        {
            get
            {
                return (string)this.GetValue(ToolBtnNameProperty);
            }
            set
            {
                this.SetValue(ToolBtnNameProperty, value);
            }
        }

        /// <summary>
        /// Title text, empty by default; it has no change callback, unlike the image paths.
        /// </summary>
        public static readonly DependencyProperty ToolBtnNameProperty = DependencyProperty.Register(
            "ToolBtnName",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion

        #region 按钮描述

        /// <summary>
        /// 按钮描述
        /// </summary>
        public string ToolBtnDescription
        {
            get
            {
                return (string)this.GetValue(ToolBtnDescriptionProperty);
            }
            set
            {
                this.SetValue(ToolBtnDescriptionProperty, value);
            }
        }

        /// <summary>
        /// Description text, empty by default; like the title it is plain string storage.
        /// </summary>
        public static readonly DependencyProperty ToolBtnDescriptionProperty = DependencyProperty.Register(
            "ToolBtnDescription",
            typeof(string),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion

        #region 渐变进度条背景

        /// <summary>
        /// Typed as LinearGradientBrush, so assigning any other Brush kind through SetValue throws
        /// an ArgumentException.
        /// </summary>
        public LinearGradientBrush LinearGradientBrshBg
        {
            get
            {
                return (LinearGradientBrush)this.GetValue(LinearGradientBrshBgProperty);
            }
            set
            {
                this.SetValue(LinearGradientBrshBgProperty, value);
            }
        }


        /// <summary>
        /// Null default, unlike the other properties here, so anything bound to it receives null
        /// until a brush is assigned.
        /// </summary>
        public static readonly DependencyProperty LinearGradientBrshBgProperty = DependencyProperty.Register(
            "LinearGradientBrshBg",
            typeof(LinearGradientBrush),
            typeof(ToolBtnControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion
    }
}
