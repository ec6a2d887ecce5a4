/*
 * Converts Unix seconds to a UTC DateTime; 86400 yields one day past the epoch.
 */
using System;

namespace zenriRix.CombAPI.Helpers
{
    internal static class DateHelper
    {
        internal static DateTime FromUnixTime(this long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            return epoch.AddSeconds(unixTime);
        }
    }
}
