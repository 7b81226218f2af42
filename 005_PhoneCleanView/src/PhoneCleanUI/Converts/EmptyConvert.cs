/*
 * Shows null, or any value whose text is "null", as an empty string; every other value passes
 * through unchanged. Converting back is not supported and throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace PhoneCleanUI.Converts
{
    public class EmptyConvert : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The value's ToString is checked, so any object whose text is exactly "null" counts
            // as empty, not only a literal string.
            if (value == null || value.ToString() == "null")
            {
                return "";
            }
            else { return value;}
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
