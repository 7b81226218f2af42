using PhoneCleanView.DataAccess.Parsers;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PhoneCleanView.Converts
{
    /// <summary>
    /// A date of the device databases (seconds since 2001-01-01) shown as local date and time.
    /// </summary>
    public class DateConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null date shows as blank.
                return "";
            }
            try
            {
                double seconds = System.Convert.ToDouble(value);
                // Seconds are cut to whole seconds by the uint cast before conversion.
                return Helpers.GetDateTimeFromTimeStamp2001((uint)seconds).ToString("yyyy-MM-dd HH:mm");
            }
            catch (Exception)
            {
                // Any value that cannot convert shows blank instead of failing the binding.
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: the shown date is never parsed back.
            throw new NotSupportedException();
        }
    }
}
