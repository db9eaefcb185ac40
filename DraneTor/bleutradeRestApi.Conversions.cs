/*
 * Helpers for this partial exchange client that turn Unix timestamps and exponent-form number
 * strings into .NET dates and decimals, and a date back into seconds. They share no state with
 * each other; the SDK instance, logger and two dictionaries declared here are fields used by the
 * rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PrileDor.Component.Restapi.BleuTrade;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// DraneTor命名空间 bleutrade交易所API接口
/// </summary>
namespace DraneTor
{
    /// <summary>
    /// bleutrade交易所API接口(Bleuapi)
    /// </summary>
    public partial class bleutradeRestApi : IRestApi
    {

        #region 变量申明
        /// <summary>
        /// 初始化sdk库
        /// </summary>
        private BleuTradeRestApi bleuTradeapi = new BleuTradeRestApi("", "", "");

        /// <summary>
        /// 日志记录器实例
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region 转换时间
        /// <summary>
        /// 转换时间
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <param name="timestamp">Unix时间戳格式</param>
        /// <returns>C#格式时间</returns>
        private string UnixTimestampToDateTime(string timestamp)
        {
            // Unix时间戳格式
            DateTime unixStart = DateTime.MinValue;
            // The 1970 epoch is passed through the machine's time-zone conversion once, so every
            // result is shifted by the local offset.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                // Length picks the unit: a 10-digit "1500000000" is read as seconds, while a
                // 13-digit millisecond value is added as milliseconds.
                unixStart = timestamp.Length == 10 ? dtStart.AddSeconds(long.Parse(timestamp)) :
                                         dtStart.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // Any parse failure, including non-digits, overflow or a null string, yields the
                // epoch text instead of an exception.
                return dtStart.ToString();
            }
            return unixStart.ToString();
        }
        #endregion

        #region 转换科学计数法
        //<summary>
        //将科学计数法转换为普通数字
        //</summary>
        //<param name="strData">科学记数法数字</param>
        //<returns>普通数字</returns>
        public decimal ChangeDataToD(string strData)
        {

            decimal decUsd = 0.0m;

            // NumberStyles.Float reads plain decimals as well as either exponent form.
            decUsd = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return decUsd;
        }
        #endregion

        #region 获取时间
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="timeStamp">时间戳</param>
        /// <returns></returns>
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // The fraction is dropped and "0000" multiplies by 10,000, turning milliseconds into
            // ticks: "1500000000123.45" becomes 15000000001230000 ticks.
            long lTime = long.Parse(timeStamp.Split('.')[0] + "0000");
            DateTime toNow = dtStart.AddTicks(lTime);
            return toNow;
        }
        #endregion

        #region 时间转换
        private int GetTimeStamp(DateTime dt)
        {
            // The epoch is fixed at 08:00, a UTC+8 offset that ignores the machine's zone.
            System.DateTime start = new DateTime(1970, 1, 1, 8, 0, 0);
            // The result is rounded to whole seconds and throws OverflowException beyond Int32
            // range.
            int iTimeStamp = Convert.ToInt32((dt - start).TotalSeconds);
            return iTimeStamp;
        }
        #endregion

        Dictionary<string, string> errorKey = new Dictionary<string, string>();
        Dictionary<string, string> CurrencyIds = new Dictionary<string, string>();
    }
}
