/*
 * Converts a duration in seconds into a clock-style string for one-way WPF binding. Int values are
 * formatted here as mm:ss or hh:mm:ss. Double and other values go through Helpers.GetTimeString,
 * and any conversion error gives an empty string.
 */
using System;
using System.Windows.Data;
using PhoneCleanView.DataAccess.Parsers;

namespace PhoneCleanView.Converts
{
    /// <summary>
    /// 将int类型的秒数转化成00:00:00格式的时间格式
    /// </summary>
    public class DurationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string timeStr = "";
                try
                {
                    if (value is int)
                    {
                        int seconds = (int)value;
                        timeStr = ConvertDuration(seconds);
                    }
                    else if (value is double)
                    {
                        // The double is turned into text and parsed as a whole number, so a value
                        // whose text has a fraction part makes the parse throw and ends in the
                        // catch below.
                        timeStr = Helpers.GetTimeString(Int64.Parse(value.ToString()));
                    }
                    else
                    {
                        // Unboxing to long works only when the boxed value is exactly a long; any
                        // other type throws InvalidCastException, which the catch turns into an
                        // empty string.
                        timeStr = Helpers.GetTimeString((long)value);
                    }
                }
                catch
                {
                    timeStr = "";
                }
                return timeStr;
            }
            // A null value is passed back unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 将int类型的秒转换成时间00:00:00格式类型
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private string ConvertDuration(int seconds)
        {
            // Example: 3725 seconds gives 62 minutes, hour 1, minutes 2 and seconds 5, so the
            // result is 01:02:05; 65 seconds has no hour part and gives 01:05.
            int minite = seconds / 60;
            int hour = minite / 60;
            minite = minite - hour * 60;
            seconds = seconds - minite * 60 - hour * 3600;
            string str = "";
            if (hour != 0)
            {
                // The custom format "00:" pads to two digits and appends a literal colon.
                str += hour.ToString("00:"); ;
            }
            if (minite != 0)
            {
                str += minite.ToString("00:"); ;
            }
            if (minite == 0)
            {
                str += "00:"; ;
            }
            str += seconds.ToString("00");

            return str;
        }
    }
}
