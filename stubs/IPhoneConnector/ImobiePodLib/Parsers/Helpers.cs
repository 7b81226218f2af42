// Stand-in for the media library's time helpers of the device databases.
using System;

namespace ImobiePodLib.Parsers
{
    public static class Helpers
    {
        /// <summary>A device time stamp (seconds since 2001-01-01 UTC) as local time.</summary>
        public static DateTime GetDateTimeFromTimeStamp2001(uint seconds)
        {
            return new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>A play time in milliseconds as m:ss (h:mm:ss from an hour on).</summary>
        public static string GetTimeString(long milliSeconds)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(milliSeconds);
            return t.TotalHours >= 1 ? string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds) : string.Format("{0}:{1:00}", t.Minutes, t.Seconds);
        }
    }
}
