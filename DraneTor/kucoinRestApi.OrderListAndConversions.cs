/*
 * Queries orders through a shared KucoinRestApi client and logs the raw reply, and converts Unix
 * timestamp strings to dates and numeric strings to decimals. The date helpers start from
 * 1970-01-01 shifted to the local zone, so results depend on the machine's time zone.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.Kucoin;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        /// <summary>
        /// orderlist sends its order query through this shared client.
        /// </summary>
        KucoinRestApi Kucoinapi = new KucoinRestApi("", "", "");

        NLog.Logger log = LogManager.GetCurrentClassLogger();
        public string difficulty()
        {
            try
            {
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }


        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // The side is fixed to BUY; before, after and limit are not forwarded.
                var r = Kucoinapi.queryOrder(symbol, "BUY");
                // A null or empty reply returns null before anything is logged.
                if (string.IsNullOrEmpty(r))
                    return null;
                log.Info("Kucoin_orderlist:" + r.ToString());
                List<OrderListModel> orderlist = new List<OrderListModel>();

                return null;
            }
            catch (Exception ex)
            {
                // Any exception is logged at Debug level and the caller gets null.
                log.Debug("获取Kucoin_orderlist" + ex.Message);
                return null;
            }
        }

        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime myDateTime = DateTime.MinValue;
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            try
            {
                // String length picks the unit: "1000000000" (10 digits) is added as seconds, any
                // other length as milliseconds.
                myDateTime = timestamp.Length == 10 ? startTime.AddSeconds(long.Parse(timestamp)) : startTime.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // Non-numeric or overflowing input falls back to the epoch instead of throwing.
                return startTime.ToString();
            }
            return myDateTime.ToString();
        }

        public decimal ChangeDataToD(string strData)
        {
            // Parse errors are not caught, so malformed or null input throws to the caller.
            decimal d = 0.0M;
            // NumberStyles.Float reads plain decimals as well as either exponent form.
            d = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return d;
        }

        /// <summary>
        /// 时间戳Timestamp转换成日期
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Four appended zeros multiply by 10,000, turning milliseconds into 100-nanosecond
            // ticks: "1500" becomes 15,000,000 ticks, 1.5 seconds.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }

    }
}
