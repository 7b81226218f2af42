/*
 * Two WPF converters turn a number of seconds into a clock-style string for display.
 * DurationConvert formats ints itself and hands doubles and other values to Helpers.GetTimeString,
 * returning an empty string when conversion fails. RecordingDurationConvert accepts only doubles,
 * always shows an hours field and falls back to "0:00:00". Neither supports converting back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ImobiePodLib.Parsers;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Converts
{
    public class DurationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string r = "";
                try
                {
                    if (value is int)
                    {
                        int seconds = (int)value;
                        r = ConvertDuration(seconds);
                    }
                    else if(value is double)
                    {
                         // Parsing the double's text only works for whole values; a fractional
                         // value such as 12.5 throws, and the catch yields an empty string.
                         long seconds=long.Parse(value.ToString());
                         r = Helpers.GetTimeString(seconds);
                    }
                    else
                    {
                        // This unboxing cast only succeeds for a boxed long; any other type lands
                        // in the catch and gives an empty string.
                        r = ImobiePodLib.Parsers.Helpers.GetTimeString((long)value);
                    }
                }
                catch
                {
                    r = "";
                }
                return r;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds, printing hours only when non-zero. For
        /// 3725: 62 minutes, 1 hour, 62-60 = 2 minutes, 3725-120-3600 = 5 seconds, giving
        /// "01:02:05". The value 65 gives "01:05" and 5 gives "00:05".
        /// </summary>
        private string ConvertDuration(int seconds)
        {
            int minutes = seconds / 60;
            int hours = minutes / 60;
            minutes = minutes - hours * 60;
            seconds = seconds - minutes * 60 - hours * 3600;
            string v = "";
            if (hours != 0)
            {
                v += hours.ToString("00:");
            }
            if (minutes != 0)
            {
                v += minutes.ToString("00:");
            }
            if (minutes == 0)
            {
                v += "00:";
            }
            v += seconds.ToString("00");
            return v;
        }
    }

    public class RecordingDurationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string r = "";
                try
                {
                    long seconds = 0L;
                    // Values of any other type leave seconds at 0 and show "0:00:00". Math.Round
                    // uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
                    if (value is double)
                    {
                        var dbT = Math.Round((double)value, 0);
                        seconds = (long)dbT;
                    }
                    r = FormatDurationTime(seconds);
                }
                catch
                {
                    r = "0:00:00";
                }
                return r;
            }
            return "0:00:00";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same split as ConvertDuration, but zero hours prints "0:", so 65 gives
        /// "0:01:05" while 3726 gives "01:02:06".
        /// </summary>
        private string FormatDurationTime(long seconds)
        {
            int minutes = (int)(seconds / 60L);
            int num = minutes / 60;
            minutes -= num * 60;
            seconds = seconds - (long)(minutes * 60) - (long)(num * 3600);
            string text = "";
            if (num != 0)
            {
                text += num.ToString("00:");
            }
            else
            {
                text += "0:";
            }
            if (minutes != 0)
            {
                text += minutes.ToString("00:");
            }
            if (minutes == 0)
            {
                text += "00:";
            }
            text += seconds.ToString("00");
            return text;
        }
    }
}
