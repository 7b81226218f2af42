/*
 * Maps a bound value to Visibility. A non-empty string or any UserControl gives Visible, a
 * Visibility value is inverted, and everything else, null included, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PhoneCleanView.Converts
{
    class VisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value does not match this test and falls through to the final Collapsed
            // branch.
            if (value is string)
            {
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else if (value is UserControl)
            {
                if (value==null)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                   return Visibility.Visible;
                }
            }
            else if (value != null && value is System.Windows.Visibility)
            {
                // Visible becomes Collapsed, while Hidden and Collapsed both become Visible.
                if (value.ToString()==Visibility.Visible.ToString())
                    return Visibility.Collapsed;
                else
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes back, such as a TwoWay binding, throws here.
            throw new System.NotImplementedException();
        }
    }
}
