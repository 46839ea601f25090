using System;

namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Unix time as it travels in packets: milliseconds since 1970-01-01 UTC, in an i64.
    /// </summary>
    public static class ExDateTime
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToUnixTime(this DateTime value)
        {
            return (long)(value.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static DateTime FromUnixTime(this long value)
        {
            return Epoch.AddMilliseconds(value).ToLocalTime();
        }
    }
}
