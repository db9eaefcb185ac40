/*
 * Converts Unix timestamp strings to local time, as text or as DateTime, and parses
 * exponent-notation numbers into decimal. Each instance also creates its own BiBox REST client,
 * logger and error-key dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BiBox;
using DraneTor.Entity;
using NLog;
using Newtonsoft.Json;

namespace DraneTor
{
    /// <summary>
    /// REST api管理服務
    /// </summary>
    public partial class biboxRestApi :IRestApi
    {
        /// <summary>
        /// A 10-character string is read as seconds and any other length as milliseconds past the
        /// local-time epoch. For example, "1500000000" adds seconds, while "1500000000000" adds
        /// milliseconds.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dt = DateTime.MinValue;

            //预设时间
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                //因为Javascript 时间戳是毫秒，而C#是100纳秒，所以转换前要除以10000，不用中间类型的话使用下面判断，进行修改转换
                if (timestamp.Length == 10)
                {
                    dt = startTime.AddSeconds(long.Parse(timestamp));
                }
                else
                {
                    dt = startTime.AddMilliseconds(long.Parse(timestamp));
                }
            }
            catch (Exception)
            {
               // Any failure falls back to the epoch itself, including null, non-numeric or
               // overflowing input.
               return startTime.ToString();
            }
            return dt.ToString();
        }

        /// <summary>
        /// 帮把Json中的科学符号转出来
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public decimal ChangeDataToD(String strData)
        {

            // Unlike the timestamp helper, null or non-numeric input throws here, with no
            // fallback.
            decimal result = 0.0m;
            // NumberStyles.Float reads plain decimals as well as either exponent form, so "1.5E-05"
            // becomes 0.000015.
            result = Convert.ToDecimal(Decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return result;
        }

        /// <summary>
        /// 毫秒轉時間
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime GetTime(string timeStamp)
        {
            string ts = timeStamp;
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));//得到1970年的时间戳

            // Appending four zeros turns milliseconds into 100-nanosecond ticks, so "1500" becomes
            // 15000000 ticks, which is 1.5 seconds. There is no seconds case, and bad input
            // throws.
            long lTime = long.Parse(ts + "0000");

            TimeSpan toNow = new TimeSpan(lTime);//格式化为C#时间格式

            return dateTimeStart.Add(toNow);
        }

        private BiBoxRestApi BiBoxapi = new BiBoxRestApi("", "", "");
        Logger log = LogManager.GetCurrentClassLogger();

        Dictionary<String, String> errorKey = new Dictionary<string, string>();
       
    }




}
