/*
 * Defines a Button subclass styled by its own type key and driven by colours held as hex strings
 * for four visual states: normal, hover, pressed and disabled. The colours come in two parallel
 * groups, background and shadow. The class also holds the caption text with its normal and hover
 * font colours. Every property is a dependency property flagged AffectsRender, so changing one
 * invalidates rendering, and each wrapper only forwards to GetValue/SetValue. Nothing in the class
 * parses or validates the strings, so a malformed colour is stored exactly as given.
 */
using System.Windows;
using System.Windows.Controls;


namespace PhoneCleanView.Controls
{
    public class ToolsButton : Button
    {
        /// <summary>
        /// Empty instance constructor; styling is wired once per type in the static constructor.
        /// </summary>
        public ToolsButton()
            : base()
        {
        }
        static ToolsButton()
        {
            // Points the default style key at ToolsButton, so WPF applies the implicit style for
            // this type rather than Button's; without it the plain Button template is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolsButton), new FrameworkPropertyMetadata(typeof(ToolsButton)));
        }

        #region 按钮背景颜色

        #region 正常状态
        /// <summary>
        /// 按钮正常状态渐变色开始
        /// </summary>
        public string BgNormalColor
        {
            get
            {
                // The cast succeeds because the property is registered as string; a null stored
                // through SetValue comes back as null.
                return (string)this.GetValue(BgNormalColorProperty);
            }
            set
            {
                this.SetValue(BgNormalColorProperty, value);
            }
        }
        /// <summary>
        /// Normal background defaults to "#47baf0", while hover, pressed and disabled all default
        /// to "#27aae7". Without overrides, the three non-normal states therefore share one colour.
        /// </summary>
        public static readonly DependencyProperty BgNormalColorProperty = DependencyProperty.Register(
            "BgNormalColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#47baf0",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion

        #region 鼠标悬浮状态
        /// <summary>
        /// 按钮悬浮状态渐变色开始
        /// </summary>
        public string BgHoverColor
        {
            get
            {
                return (string)this.GetValue(BgHoverColorProperty);
            }
            set
            {
                this.SetValue(BgHoverColorProperty, value);
            }
        }
        /// <summary>
        /// Hover shares its default with pressed and disabled, so by default hover differs from
        /// normal but matches pressed.
        /// </summary>
        public static readonly DependencyProperty BgHoverColorProperty = DependencyProperty.Register(
            "BgHoverColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion

        #region 鼠标按下状态

        /// <summary>
        /// 按钮按下状态渐变色开始
        /// </summary>
        public string BgPressedColor
        {
            get
            {
                return (string)this.GetValue(BgPressedColorProperty);
            }
            set
            {
                this.SetValue(BgPressedColorProperty, value);
            }
        }

        /// <summary>
        /// Pressed repeats the hover default, so a caller wanting distinct click feedback must set
        /// this explicitly.
        /// </summary>
        public static readonly DependencyProperty BgPressedColorProperty = DependencyProperty.Register(
            "BgPressedColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion

        #region 按钮禁止状态

        /// <summary>
        /// 按钮禁用状态渐变色开始
        /// </summary>
        public string BgDisabledColor
        {
            get
            {
                return (string)this.GetValue(BgDisabledColorProperty);
            }
            set
            {
                this.SetValue(BgDisabledColorProperty, value);
            }
        }

        /// <summary>
        /// Disabled also falls back to "#27aae7", identical to hover and pressed.
        /// </summary>
        public static readonly DependencyProperty BgDisabledColorProperty = DependencyProperty.Register(
            "BgDisabledColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion

        #endregion

        #region 按钮阴影色
        #region 正常
        /// <summary>
        /// 按钮正常状态渐变色开始
        /// </summary>
        public string BrushNormalColor
        {
            // Getter for the normal shadow colour; stored the same way as the background group.
            get
            {
                return (string)this.GetValue(BrushNormalColorProperty);
            }
            set
            {
                this.SetValue(BrushNormalColorProperty, value);
            }
        }
        /// <summary>
        /// The shadow group repeats the background defaults value for value: "#47baf0" for normal
        /// and "#27aae7" for the other three states. Shadow and background therefore match unless
        /// either set is overridden.
        /// </summary>
        public static readonly DependencyProperty BrushNormalColorProperty = DependencyProperty.Register(
            "BrushNormalColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#47baf0",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion
        #region 鼠标悬浮
        /// <summary>
        /// 按钮悬浮状态渐变色开始
        /// </summary>
        public string BrushHoverColor
        {
            get
            {
                return (string)this.GetValue(BrushHoverColorProperty);
            }
            set
            {
                this.SetValue(BrushHoverColorProperty, value);
            }
        }
        /// <summary>
        /// Same default as BgHoverColor.
        /// </summary>
        public static readonly DependencyProperty BrushHoverColorProperty = DependencyProperty.Register(
            "BrushHoverColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion
        #region 鼠标点击

        /// <summary>
        /// 按钮按下状态渐变色开始
        /// </summary>
        public string BrushPressedColor
        {
            get
            {
                return (string)this.GetValue(BrushPressedColorProperty);
            }
            set
            {
                this.SetValue(BrushPressedColorProperty, value);
            }
        }

        /// <summary>
        /// Same default as BgPressedColor.
        /// </summary>
        public static readonly DependencyProperty BrushPressedColorProperty = DependencyProperty.Register(
            "BrushPressedColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        #endregion
        #region 禁用

        /// <summary>
        /// 按钮禁用状态渐变色开始
        /// </summary>
        public string BrushDisabledColor
        {
            get
            {
                return (string)this.GetValue(BrushDisabledColorProperty);
            }
            set
            {
                this.SetValue(BrushDisabledColorProperty, value);
            }
        }

        /// <summary>
        /// Last of the shadow colours; same default as BgDisabledColor.
        /// </summary>
        public static readonly DependencyProperty BrushDisabledColorProperty = DependencyProperty.Register(
            "BrushDisabledColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#27aae7",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        #endregion
        #endregion

        /// <summary>
        /// 按钮显示的文字
        /// </summary>
        public string ButtonText
        {
            get
            {
                return (string)this.GetValue(ButtonTextProperty);
            }
            set
            {
                this.SetValue(ButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Empty caption by default. This is a separate property from the inherited Content, so
        /// setting Content does not change it.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            "ButtonText",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        /// <summary>
        /// 按钮文字颜色
        /// </summary>
        public string ButtonFontColor
        {
            get
            {
                return (string)this.GetValue(ButtonFontColorProperty);
            }
            set
            {
                this.SetValue(ButtonFontColorProperty, value);
            }
        }

        /// <summary>
        /// Caption colour for the normal state, "#FFFFFF" by default.
        /// </summary>
        public static readonly DependencyProperty ButtonFontColorProperty = DependencyProperty.Register(
            "ButtonFontColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#FFFFFF",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        /// <summary>
        /// 按钮鼠标悬浮时文字颜色
        /// </summary>
        public string ButtonHoverFontColor
        {
            get
            {
                return (string)this.GetValue(ButtonHoverFontColorProperty);
            }
            set
            {
                this.SetValue(ButtonHoverFontColorProperty, value);
            }
        }

        /// <summary>
        /// Same "#FFFFFF" default as ButtonFontColor, so the two font colours are equal until one
        /// of them is set.
        /// </summary>
        public static readonly DependencyProperty ButtonHoverFontColorProperty = DependencyProperty.Register(
            "ButtonHoverFontColor",
            typeof(string),
            typeof(ToolsButton),
            new FrameworkPropertyMetadata(
                "#FFFFFF",
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

    }
}
