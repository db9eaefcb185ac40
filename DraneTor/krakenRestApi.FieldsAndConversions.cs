/*
 * Turns exchange text into .NET values: Unix timestamps become local date strings or DateTime
 * values, and numeric strings, including exponent notation, become decimals. The partial class
 * also holds a logger, an exchange client and an error-key dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrileDor.Component.Restapi;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dt = DateTime.MinValue;
            // The epoch is shifted to local time, so every result reads as local clock time rather
            // than UTC.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

            try
            {
                // Ten digits are seconds; any other length is read as milliseconds. A non-numeric
                // value makes long.Parse throw, so the epoch text is returned instead.
                dt = timestamp.Length == 10 ? dtStart.AddSeconds(long.Parse(timestamp)) : dtStart.AddMilliseconds(long.Parse(timestamp));

            }
            catch (Exception)
            {
                return dtStart.ToString();
            }

            return dt.ToString();
        }

        public decimal ChangeDataToD(string strData)
        {
            // Unlike the timestamp helper there is no catch, so text that is not a number makes
            // this method throw.
            decimal numData = 0.0M;

            // NumberStyles.Float reads plain decimals as well as either exponent form, so "1.5E-5"
            // gives 0.000015.
            numData = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));

            return numData;
        }

        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Any fractional part is dropped and seven zeros turn whole seconds into
            // 100-nanosecond ticks; "12.9" gives 120000000 ticks, or 12 seconds.
            long lTime = long.Parse(timeStamp.Split('.')[0] + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        public krakenRestApi()
        {
        }

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private PrileDor.Component.Restapi.Kraken.KrakenRestApi Krakenapi = new PrileDor.Component.Restapi.Kraken.KrakenRestApi("", "", "");
        private Dictionary<string, string> errorKey = new Dictionary<string, string>();
    }
}
