/*
 * Converts Unix timestamps into local dates and numeric strings into decimals for the
 * digifinexRestApi class. It also holds per-instance state for the class: a DigiFinexRestApi
 * client, a logger and an error-key dictionary.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.DigiFinex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Tools;
using System.Security.Cryptography;
using NLog;
namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        DigiFinexRestApi DigiFinexapi = new DigiFinexRestApi("", "", "");
        NLog.Logger log = LogManager.GetCurrentClassLogger();
        private string UnixTimestampToDateTime(string timestamp)
        {
            // The epoch is shifted to local time, so every result here is local rather than UTC.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1,1));
            DateTime dtOut = DateTime.MinValue;
            try
            {
                // Up to 10 characters counts as seconds and longer as milliseconds, so "1000" adds
                // 1000 seconds while "12345678901" adds that many milliseconds.
                dtOut = timestamp.Length <= 10 ? dtStart.AddSeconds(long.Parse(timestamp)) : dtStart.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // Unparsable input yields the epoch's string instead of an exception.
                return dtStart.ToString();
            }
            return dtOut.ToString();
        }
        public decimal ChangeDataToD(string strData)
        {
            decimal result = 0.0m;
            // NumberStyles.Float reads plain decimals, such as "1.5", as well as either exponent
            // form.
            result = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return result;
        }       
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Seven appended zeros turn seconds into 100-nanosecond ticks: "5" becomes 50000000
            // ticks, five seconds.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        Dictionary<string, string> errorKey = new Dictionary<string, string>();
    }
}
