/*
 * Defines a Button subclass whose whole look is carried in dependency properties. These cover icon
 * size, a text caption, normal and hover colours as strings, content brushes for four states, and
 * left and right slide-out image paths for the same four states. An arrow visibility and offset
 * and a web image path with its offset complete the set. Every property is registered with
 * AffectsRender, so any change invalidates the control's rendering. All string image paths share
 * one change callback: it turns the path into an application pack URI, asks the application for
 * that resource, and logs any failure instead of throwing. The static constructor keys the default
 * style to this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Controls
{
    /// <summary>
    /// 马赛克按钮封装控件
    /// </summary>
    public class MosaicBtnControl : Button
    {
        #region 图标宽度/高度
        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
        DependencyProperty.Register("ImageWidth", typeof(double), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata((double)0,
                      FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 按钮的图标宽度。
        /// </summary>
        public double ImageWidth
        {
            // Returns the effective value from the property system: a local value, a style or
            // binding value, or the registered default of 0. The cast cannot fail, because the
            // property is registered as double and SetValue rejects values of any other type.
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                // XAML and bindings write through SetValue on ImageWidthProperty directly and
                // bypass this setter, so extra logic added here would not run for them.
                SetValue(ImageWidthProperty, value);
            }
        }

        /// <summary>
        /// 按钮的图标高度。
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
        DependencyProperty.Register("ImageHeight", typeof(double), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata((double)0,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 按钮的图标高度。
        /// </summary>
        public double ImageHeight
        {
            // Same pattern as ImageWidth; with a default of 0 this reads 0 until a style, binding
            // or caller sets it.
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                // Width and height are separate properties with no coercion between them, so
                // setting one leaves the other at its own value.
                SetValue(ImageHeightProperty, value);
            }
        }
        #endregion

        #region 马赛克按钮内容
        /// <summary>
        /// 马赛克按钮内容
        /// </summary>
        public static readonly DependencyProperty MosaicButtonContentProperty =
        DependencyProperty.Register("MosaicButtonContent", typeof(string), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 马赛克按钮内容
        /// </summary>
        public string MosaicButtonContent
        {
            // The registered default is the empty string rather than null, so an unset caption
            // reads as "". An explicit null is still accepted, because string is a reference type.
            get
            {
                return (string)GetValue(MosaicButtonContentProperty);
            }
            set
            {
                // No change callback is registered for the caption, so a new value is only stored
                // and triggers a re-render.
                SetValue(MosaicButtonContentProperty, value);
            }
        }

        /// <summary>
        /// 马赛克按钮颜色
        /// </summary>
        public static readonly DependencyProperty MosaicButtonColorProperty =
        DependencyProperty.Register("MosaicButtonColor", typeof(string), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata("#000000",
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克按钮颜色
        /// </summary>
        public string MosaicButtonColor
        {
            // The colour is held as text with default "#000000". Nothing in this class parses or
            // checks it, so any string is stored as given.
            get
            {
                return (string)GetValue(MosaicButtonColorProperty);
            }
            set
            {
                // A template or binding that reads this value must convert it to a brush or colour
                // itself; this property only stores the string.
                SetValue(MosaicButtonColorProperty, value);
            }
        }

        /// <summary>
        /// 马赛克按钮悬浮颜色
        /// </summary>
        public static readonly DependencyProperty MosaicButtonHoverColorProperty =
       DependencyProperty.Register("MosaicButtonHoverColor", typeof(string), typeof(MosaicBtnControl),
       new FrameworkPropertyMetadata("#000000",
                     FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克按钮悬浮颜色
        /// </summary>
        public string MosaicButtonHoverColor
        {
            // This property is independent of MosaicButtonColor but has the same default, so the
            // hover colour equals the normal colour unless a caller sets it.
            get
            {
                return (string)GetValue(MosaicButtonHoverColorProperty);
            }
            set
            {
                // Setting the hover colour does not change MosaicButtonColor, and the reverse is
                // also true.
                SetValue(MosaicButtonHoverColorProperty, value);
            }
        }

        /// <summary>
        /// 马赛克控件内容正常状态图片
        /// </summary>
        public static readonly DependencyProperty ContentNormalImageProperty =
        DependencyProperty.Register("ContentNormalImage", typeof(ImageBrush), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克控件内容正常状态图片
        /// </summary>
        public ImageBrush ContentNormalImage
        {
            // Returns null while no brush has been assigned, because the registered default is
            // null.
            get
            {
                return (ImageBrush)GetValue(ContentNormalImageProperty);
            }
            set
            {
                // The brush object is stored by reference, so later changes made to that same
                // ImageBrush instance are not seen as a property change by this control.
                SetValue(ContentNormalImageProperty, value);
            }
        }

        /// <summary>
        /// 马赛克控件内容悬浮状态图片
        /// </summary>
        public static readonly DependencyProperty ContentHoverImageProperty =
        DependencyProperty.Register("ContentHoverImage", typeof(ImageBrush), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克控件内容悬浮状态图片
        /// </summary>
        public ImageBrush ContentHoverImage
        {
            // Each of the four content states has its own property. Setting the hover brush does
            // not fill in the normal, pressed or disabled brushes.
            get
            {
                return (ImageBrush)GetValue(ContentHoverImageProperty);
            }
            set
            {
                // An unset state keeps a null brush, so anything reading it has to handle null.
                SetValue(ContentHoverImageProperty, value);
            }
        }

        /// <summary>
        /// 马赛克控件内容按下状态图片
        /// </summary>
        public static readonly DependencyProperty ContentPressedImageProperty =
        DependencyProperty.Register("ContentPressedImage", typeof(ImageBrush), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克控件内容按下状态图片
        /// </summary>
        public ImageBrush ContentPressedImage
        {
            // The pressed-state brush follows the same rules: null by default, stored by
            // reference, no change callback.
            get
            {
                return (ImageBrush)GetValue(ContentPressedImageProperty);
            }
            set
            {
                SetValue(ContentPressedImageProperty, value);
            }
        }

        /// <summary>
        /// 马赛克控件内容灰色状态图片
        /// </summary>
        public static readonly DependencyProperty ContentDisabledImageProperty =
        DependencyProperty.Register("ContentDisabledImage", typeof(ImageBrush), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 马赛克控件内容灰色状态图片
        /// </summary>
        public ImageBrush ContentDisabledImage
        {
            // The disabled-state brush is read like the others; this class never switches brushes
            // by IsEnabled itself.
            get
            {
                return (ImageBrush)GetValue(ContentDisabledImageProperty);
            }
            set
            {
                SetValue(ContentDisabledImageProperty, value);
            }
        }
        #endregion

        #region 滑动显示的选项图片
        /// <summary>
        /// 从右滑出的图片正常状态；
        /// </summary>
        public static readonly DependencyProperty RightNormalImageProperty =
        DependencyProperty.Register("RightNormalImage", typeof(string), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从右滑出的图片正常状态；
        /// </summary>
        public string RightNormalImage
        {
            // Reads the raw path string as stored. The change callback resolves it as a pack
            // resource but never rewrites it, so "/Images/a.png" reads back as "/Images/a.png",
            // not as a full pack URI.
            get
            {
                return (string)GetValue(RightNormalImageProperty);
            }
            set
            {
                // A non-empty value triggers ImageSourceChanged. That callback may log an error
                // for a path that cannot be resolved, but the new string stays stored either way.
                SetValue(RightNormalImageProperty, value);
            }
        }

        /// <summary>
        /// 从右滑出的图片悬浮状态；
        /// </summary>
        public static readonly DependencyProperty RightHoverImageProperty =
     DependencyProperty.Register("RightHoverImage", typeof(string), typeof(MosaicBtnControl),
     new FrameworkPropertyMetadata("",
                   FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从右滑出的图片悬浮状态；
        /// </summary>
        public string RightHoverImage
        {
            // The hover path behaves exactly like the normal path: empty default, raw string
            // returned.
            get
            {
                return (string)GetValue(RightHoverImageProperty);
            }
            set
            {
                // Each of the eight slide-out path setters runs the same shared callback, so one
                // bad path logs once per assignment.
                SetValue(RightHoverImageProperty, value);
            }
        }

        /// <summary>
        /// 从右滑出的图片按下状态；
        /// </summary>
        public static readonly DependencyProperty RightPressedImageProperty =
       DependencyProperty.Register("RightPressedImage", typeof(string), typeof(MosaicBtnControl),
       new FrameworkPropertyMetadata("",
                     FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从右滑出的图片按下状态；
        /// </summary>
        public string RightPressedImage
        {
            // The pressed-state path reads back unchanged, as for the other slide-out paths.
            get
            {
                return (string)GetValue(RightPressedImageProperty);
            }
            set
            {
                SetValue(RightPressedImageProperty, value);
            }
        }

        /// <summary>
        /// 从右滑出的图片禁用状态；
        /// </summary>
        public static readonly DependencyProperty RightDisabledImageProperty =
       DependencyProperty.Register("RightDisabledImage", typeof(string), typeof(MosaicBtnControl),
       new FrameworkPropertyMetadata("",
                     FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从右滑出的图片禁用状态；
        /// </summary>
        public string RightDisabledImage
        {
            // The disabled-state path is stored like the others; nothing here picks it based on
            // IsEnabled.
            get
            {
                return (string)GetValue(RightDisabledImageProperty);
            }
            set
            {
                SetValue(RightDisabledImageProperty, value);
            }
        }


        /// <summary>
        /// 从左滑出的图片正常状态；
        /// </summary>
        public static readonly DependencyProperty LeftNormalImageProperty =
        DependencyProperty.Register("LeftNormalImage", typeof(string), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从左滑出的图片正常状态；
        /// </summary>
        public string LeftNormalImage
        {
            // The left-side set mirrors the right-side set property for property, with the same
            // empty default and the same callback.
            get
            {
                return (string)GetValue(LeftNormalImageProperty);
            }
            set
            {
                SetValue(LeftNormalImageProperty, value);
            }
        }

        /// <summary>
        /// 从左滑出的图片悬浮状态；
        /// </summary>
        public static readonly DependencyProperty LeftHoverImageProperty =
     DependencyProperty.Register("LeftHoverImage", typeof(string), typeof(MosaicBtnControl),
     new FrameworkPropertyMetadata("",
                   FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从左滑出的图片悬浮状态；
        /// </summary>
        public string LeftHoverImage
        {
            // Reads the left hover path as stored, with no prefix added.
            get
            {
                return (string)GetValue(LeftHoverImageProperty);
            }
            set
            {
                SetValue(LeftHoverImageProperty, value);
            }
        }

        /// <summary>
        /// 从左滑出的图片按下状态；
        /// </summary>
        public static readonly DependencyProperty LeftPressedImageProperty =
       DependencyProperty.Register("LeftPressedImage", typeof(string), typeof(MosaicBtnControl),
       new FrameworkPropertyMetadata("",
                     FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从左滑出的图片按下状态；
        /// </summary>
        public string LeftPressedImage
        {
            // Reads the left pressed path as stored.
            get
            {
                return (string)GetValue(LeftPressedImageProperty);
            }
            set
            {
                SetValue(LeftPressedImageProperty, value);
            }
        }

        /// <summary>
        /// 从左滑出的图片禁用状态；
        /// </summary>
        public static readonly DependencyProperty LeftDisabledImageProperty =
       DependencyProperty.Register("LeftDisabledImage", typeof(string), typeof(MosaicBtnControl),
       new FrameworkPropertyMetadata("",
                     FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 从左滑出的图片禁用状态；
        /// </summary>
        public string LeftDisabledImage
        {
            // Reads the left disabled path as stored.
            get
            {
                return (string)GetValue(LeftDisabledImageProperty);
            }
            set
            {
                SetValue(LeftDisabledImageProperty, value);
            }
        }

        /// <summary>
        /// The shared change callback for every string image path in this class. It is static, and
        /// works only from the new value in the event args, never from the sender.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A null or empty value returns here without a lookup, so clearing a path resolves
                // nothing and logs nothing.
                if (e.NewValue == null || String.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    return;
                }

                // The test is Contains, not StartsWith, so any value that holds the application
                // pack prefix anywhere is passed to the Uri constructor unchanged.
                if (e.NewValue.ToString().Contains("pack://application:,,,"))
                {
                    // The returned resource information is not stored. The call's only visible
                    // effect here is whether it throws.
                    Application.GetResourceStream(new Uri((string)e.NewValue));
                }
                else
                {
                    Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the URI or from the resource lookup is caught, and
                // only its message is written as an info entry. The setter that caused it
                // therefore does not throw.
                LogMessager.WriteInfo("ImageSource Changed Exception:" + ex.Message);
            }

        }
        #endregion

        #region arrow
        /// <summary>
        /// Arrow图片是否可见
        /// </summary>
        public static readonly DependencyProperty ArrowImageVisualProperty =
        DependencyProperty.Register("ArrowImageVisual", typeof(Visibility), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(Visibility.Collapsed,
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Arrow图片是否可见
        /// </summary>
        public Visibility ArrowImageVisual
        {
            // Defaults to Collapsed, so an element bound to it takes no layout space until the
            // value is set to Visible; Hidden would keep that space.
            get
            {
                return (Visibility)GetValue(ArrowImageVisualProperty);
            }
            set
            {
                // Visibility is an enum, and SetValue rejects values that are not of that type.
                SetValue(ArrowImageVisualProperty, value);
            }
        }

        /// <summary>
        /// Arrow图片显示的位置
        /// </summary>
        public static readonly DependencyProperty ArrowThicknessProperty =
        DependencyProperty.Register("ArrowThickness", typeof(Thickness), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(new Thickness(0),
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Arrow图片显示的位置
        /// </summary>
        public Thickness ArrowThickness
        {
            // Thickness is a struct, so this returns a copy. Changing Left or Top on the result
            // does not update the control; a whole new Thickness must be assigned.
            get
            {
                return (Thickness)GetValue(ArrowThicknessProperty);
            }
            set
            {
                // Assigning a Thickness equal to the current one raises no change; the default is
                // Thickness(0) on all four sides.
                SetValue(ArrowThicknessProperty, value);
            }
        }
        #endregion

        #region 打开官网等网址图片
        /// <summary>
        /// 网页图片源
        /// </summary>
        public static readonly DependencyProperty LinkWebImageProperty =
        DependencyProperty.Register("LinkWebImage", typeof(string), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata("",
                      FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
        /// <summary>
        /// 网页图片源
        /// </summary>
        public string LinkWebImage
        {
            // Uses the same ImageSourceChanged callback as the slide-out images, so a bad path
            // here is also logged rather than thrown.
            get
            {
                return (string)GetValue(LinkWebImageProperty);
            }
            set
            {
                // The web image path has the same empty default, so it does no lookup until a
                // non-empty path is set.
                SetValue(LinkWebImageProperty, value);
            }
        }

        /// <summary>
        /// 网页图片显示的位置
        /// </summary>
        public static readonly DependencyProperty LinkWebThicknessProperty =
        DependencyProperty.Register("LinkWebThickness", typeof(Thickness), typeof(MosaicBtnControl),
        new FrameworkPropertyMetadata(new Thickness(0),
                      FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 网页图片显示的位置
        /// </summary>
        public Thickness LinkWebThickness
        {
            // Same copy semantics as ArrowThickness, with a default of zero on all four sides.
            get
            {
                return (Thickness)GetValue(LinkWebThicknessProperty);
            }
            set
            {
                // No change callback is registered for this offset; a new value only invalidates
                // rendering.
                SetValue(LinkWebThicknessProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Runs once, before the first instance is created. Overriding DefaultStyleKey makes WPF
        /// apply a style keyed by MosaicBtnControl; without it the control would take Button's
        /// default style, which does not use these properties.
        /// </summary>
        static MosaicBtnControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MosaicBtnControl), new FrameworkPropertyMetadata(typeof(MosaicBtnControl)));
        }
    }
}
