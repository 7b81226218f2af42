/*
 * Formats a recording length, given as a double number of seconds, as an h:mm:ss string for
 * one-way WPF binding. Null, non-double and failing input all come out as 0:00:00.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PhoneCleanView.Converts
{
    /// <summary>
    /// 将录音时间换算成00:00:00格式
    /// </summary>
    public class RecordingDurationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string timeStr = "";
                try
                {                    
                    Int64 seconds = 0;
                    if (value is double)
                    {
                        // Math.Round with no rounding mode sends halves to the even neighbour, so
                        // 2.5 becomes 2 and 3.5 becomes 4; a value that is not a double stays at
                        // zero seconds.
                        seconds = (Int64)Math.Round((double)value, 0);
                    }
                    timeStr = this.FormatDurationTime(seconds);
                }
                catch
                {
                    timeStr = "0:00:00";
                }
                return timeStr;
            }
            return "0:00:00";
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
        private string FormatDurationTime(Int64 seconds)
        {
            // Example: 3725 seconds gives hour 1, minutes 2, seconds 5 and the string 01:02:05,
            // while 65 seconds gives 0:01:05 because a zero hour is written as a single 0 rather
            // than padded.
            int minite = (int)(seconds / 60);
            int hour = minite / 60;
            minite = minite - hour * 60;
            seconds = seconds - minite * 60 - hour * 3600;
            string str = "";
            if (hour != 0)
            {
                str += hour.ToString("00:");
            }
            else
            {
                str += "0:";
            }

            if (minite != 0)
            {
                str += minite.ToString("00:");
            }
            if (minite == 0)
            {
                str += "00:";
            }
            str += seconds.ToString("00");

            return str;
        }
    }
}
