/*
 * Turns timestamp and number strings into local dates, date text and decimals, and declares the
 * per-instance REST client, logger and error-key map.
 */
using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi.BitZ;
using NLog;
using Newtonsoft.Json;
using PrileDor.Component.Restapi;

namespace DraneTor
{
    /// <summary>
    /// bitz交易所api
    /// </summary>
    public partial class bitzRestApi : IRestApi
    {
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime ret = new DateTime();
            // The Unix epoch is shifted to the local time zone first, so every result is local
            // clock time rather than UTC.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                // Ten digits are seconds; any other length is read as milliseconds.
                if (timestamp.Length == 10)
                    ret = startTime.AddSeconds(
                        Convert.ToInt64(timestamp));
                else
                    ret = startTime.AddMilliseconds(
                        Convert.ToInt64(timestamp));
            }
            catch (Exception)
            {
                // A non-numeric or out-of-range string falls back to the epoch's own text instead
                // of throwing.
                return startTime.ToString();
            }
            return ret.ToString();
        }

        /// <summary>
        /// 格式化数字（兼容科学计数法）
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public decimal ChangeDataToD(string strData)
        {
            decimal retData = 0.0m;
            // NumberStyles.Float reads plain decimals as well as either exponent form.
            retData = Convert.ToDecimal(System.Decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return retData;            //接口返回decimal类型
        }

        public static DateTime GetTime(string timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending seven zeros multiplies by ten million, turning whole seconds into
            // 100-nanosecond ticks; for example "60" becomes 600000000 ticks, one minute, so input
            // must be whole seconds.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }

        BitzRestApi Bitzapi = new BitzRestApi("", "", "");
        Logger log = LogManager.GetCurrentClassLogger();
        Dictionary<string, string> errorKey = new Dictionary<string, string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public bitzRestApi()
        {
    
        }



    }
}
