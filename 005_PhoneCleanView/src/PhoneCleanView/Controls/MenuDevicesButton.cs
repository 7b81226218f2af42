/*
 * Provides a RadioButton subclass, so only one instance in a radio group is checked at a time. It
 * has its own default style and dependency properties for two image paths, device text and status,
 * three commands and two visibility switches. The two image paths share a change callback that
 * resolves the new value as an application pack resource and ignores failures. The commands are
 * ICommand slots for a style to bind to, and this class never runs them itself. All properties are
 * registered with AffectsRender.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanView.Controls
{
    public class MenuDevicesButton:RadioButton
    {

        /// <summary>
        /// Image for the unselected state, given either as a full pack URI or as a path that
        /// ImageSourceChanged prefixes with the pack root; the callback does not run for the empty
        /// default.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender,new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Image for the selected state, handled by the same change callback as NormalImage.
        /// </summary>
        public static readonly DependencyProperty SelectImageProperty = DependencyProperty.Register(
            "SelectImage", typeof(string), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Device text and status are plain strings that are empty by default; no formatting or
        /// checking happens here.
        /// </summary>
        public static readonly DependencyProperty DeviceContentProperty = DependencyProperty.Register(
            "DeviceContent", typeof(string), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                 "", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DeviceStatusProperty = DependencyProperty.Register(
            "DeviceStatus", typeof(string), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                 "", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The three commands default to null; any element whose Command is bound to one of them
        /// runs nothing until a command object is supplied.
        /// </summary>
        public static readonly DependencyProperty ExitDeviceCommandProperty = DependencyProperty.Register(
            "ExitDeviceCommand", typeof(ICommand), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                 null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DeleteDeviceDataCommandProperty = DependencyProperty.Register(
            "DeleteDeviceDataCommand", typeof(ICommand), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                 null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DeviceSettingCommandProperty = DependencyProperty.Register(
           "DeviceSettingCommand", typeof(ICommand), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The exit part starts Visible while DeleteVisibility starts Collapsed, so the two begin
        /// in opposite states.
        /// </summary>
        public static readonly DependencyProperty ExitVisibilityProperty = DependencyProperty.Register(
            "ExitVisibility", typeof(Visibility), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
                 Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DeleteVisibilityProperty = DependencyProperty.Register(
        "DeleteVisibility", typeof(Visibility), typeof(MenuDevicesButton), new FrameworkPropertyMetadata(
             Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));
        
        /// <summary>
        /// Points the default style key at this type so WPF uses the MenuDevicesButton style
        /// instead of the RadioButton one; the image, command and visibility properties are only
        /// used in such a style.
        /// </summary>
        static MenuDevicesButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuDevicesButton),
                new FrameworkPropertyMetadata(typeof(MenuDevicesButton)));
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
        public string SelectImage
        {
            get
            {
                return (string)GetValue(SelectImageProperty);
            }
            set
            {
                SetValue(SelectImageProperty, value);
            }
        }

        /// <summary>
        /// Same logic as ItemCheckBoxControl's callback: it builds an absolute pack URI from the
        /// new value and asks GetResourceStream for it. A null value, which fails in ToString, a
        /// bad URI and a failed lookup all land in the empty catch, so setting either image never
        /// throws.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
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

        public string DeviceContent
        {
            get
            {
                return (string)GetValue(DeviceContentProperty);
            }
            set
            {
                SetValue(DeviceContentProperty, value);
            }
        }

        public string DeviceStatus
        {
            get
            {
                return (string)GetValue(DeviceStatusProperty);
            }
            set
            {
                SetValue(DeviceStatusProperty, value);
            }
        }

        /// <summary>
        /// The setter stores the given command object; this class never calls Execute or CanExecute
        /// on it.
        /// </summary>
        public ICommand ExitDeviceCommand
        {
            get
            {
                return (ICommand)GetValue(ExitDeviceCommandProperty);
            }
            set
            {
                SetValue(ExitDeviceCommandProperty, value);
            }
        }

        public ICommand DeleteDeviceDataCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteDeviceDataCommandProperty);
            }
            set
            {
                SetValue(DeleteDeviceDataCommandProperty, value);
            }
        }

        public ICommand DeviceSettingCommand
        {
            get
            {
                return (ICommand)GetValue(DeviceSettingCommandProperty);
            }
            set
            {
                SetValue(DeviceSettingCommandProperty, value);
            }
        }

        /// <summary>
        /// Both visibility wrappers forward straight to their dependency properties, so setting the
        /// value here and setting it from a binding or style setter lead to the same re-render.
        /// </summary>
        public Visibility ExitVisibility
        {
            get
            {
                return (Visibility)GetValue(ExitVisibilityProperty);
            }
            set
            {
                SetValue(ExitVisibilityProperty, value);
            }
        }

        public Visibility DeleteVisibility
        {
            get
            {
                return (Visibility)GetValue(DeleteVisibilityProperty);
            }
            set
            {
                SetValue(DeleteVisibilityProperty, value);
            }
        }
    }
}
