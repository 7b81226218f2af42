using PhoneCleanView.Utilities;
using System;

namespace PhoneCleanView.DataAccess.Parsers
{
    /// <summary>
    /// Time stamps of the device databases: seconds since 1970 (Unix) or since 2001 (Apple), read
    /// as UTC and given in local time.
    /// </summary>
    public static class Helpers
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime AppleEpoch = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime GetDateTimeFromTimeStamp(uint timeStamp)
        {
            return UnixEpoch.AddSeconds(timeStamp).ToLocalTime();
        }

        public static DateTime GetDateTimeFromTimeStamp2001(uint timeStamp)
        {
            return AppleEpoch.AddSeconds(timeStamp).ToLocalTime();
        }

        public static string GetTimeString(long seconds)
        {
            return ToolsHelperView.GetTimeString(seconds);
        }
    }
}
