/*
 * Converts exchange timestamp strings and numeric strings into local times and decimals for this
 * partial REST API class. It also holds per-instance state: a client built from three empty
 * strings, a logger and two string dictionaries. None of the conversion methods calls another or
 * reads that state.
 */
using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.ZBG;
using PrileDor.Component.Tools;
using Newtonsoft.Json;
using NLog;

namespace DraneTor
{

    public partial class zbgRestApi : IRestApi
    {
        ZBGRestApi ZBGapi = new ZBGRestApi("", "", "");
        private Logger log = LogManager.GetCurrentClassLogger();
        Dictionary<string, string> errorKey = new Dictionary<string, string>();

        /// <summary>
        /// Key和name
        /// </summary>
        Dictionary<string, string> CurrencyIds = new Dictionary<string, string>();

        /// <summary>
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <returns></returns>
        string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dateTime = new DateTime();
            // The epoch is shifted to local time, so every result here is local time, not UTC.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            //主要解决娱乐币安本位合约返回13位时间戳的问题
            try
            {
                // A 10-character value is read as seconds, and any other length, such as 13
                // digits, is read as milliseconds.
                if (timestamp.Length == 10)
                    dateTime = startTime.AddSeconds(long.Parse(timestamp));
                else
                    dateTime = startTime.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // A null, empty, non-numeric or out-of-range value returns the epoch as text
                // instead of throwing.
                return startTime.ToString();
            }

            return dateTime.ToString();
        }
        /// <summary>
        /// 时间戳(毫秒)转本地时间
        /// </summary>
        /// <param name="timeStamp">毫秒时间戳</param>
        /// <returns></returns>
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            string[] strTime = timeStamp.Split('.');
            // Appending four zeros turns milliseconds into 100-nanosecond ticks, and any fraction
            // is dropped first; "1500.7" gives 15000000 ticks, or 1.5 seconds. Parse failures
            // throw.
            long lTime = long.Parse(strTime[0] + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }
        /// <summary>
        /// 转ced为decimal
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public decimal ChangeDataToD(string strData)
        {
            decimal d = 0.0M;
            // NumberStyles.Float reads plain decimals as well as either exponent form, upper or
            // lower case.
            d = System.Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return d;
        }
    }
}
