/*
 * Turns a Unix timestamp string into a local-time date string.
 */
using System;
using System.Collections.Concurrent;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
        private String UnixTimestampToDateTime(String timestamp)
        {
            DateTime dateTime = DateTime.MinValue;
            DateTime dateStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            try
            {
                // Ten or fewer characters count as seconds and longer ones as milliseconds, so
                // "60" gives one minute past the local epoch.
                dateTime = timestamp.Length <= 10 ? dateStart.AddSeconds(long.Parse(timestamp)) : dateStart.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // Input that fails to parse or falls out of range yields the local epoch itself.
                return dateStart.ToString();
            }
            return dateTime.ToString();
        }
    }
}
