/*
 * Turns the raw candlestick response from coinmexapi.getkline into a list of KlineInfo by reading
 * each JSON array row by position, and supplies a helper that converts a timestamp string into a
 * local DateTime.
 */
using PrileDor.Component.Restapi.Coinmex;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json;

namespace DraneTor
{
    public partial class coinmexRestApi : IRestApi
    {
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> klines = new List<KlineInfo>();
                string res_kline = coinmexapi.getkline(symbol, period);
                var dynamicres_kline = DynamicJson.Parse(res_kline);
                // Rows are read only when the response holds an array; otherwise an empty list
                // comes back.
                if (res_kline.Contains("["))
                {
                    foreach (var item in dynamicres_kline)
                    {
                        // Each row is read by position: 0 id, 1 low, 2 high, 3 open, 4 close.
                        klines.Add(new KlineInfo()
                        {
                            id = Convert.ToInt64(item[0].ToString()),
                            open = StrHelper.ToDecimal(item[3].ToString()),
                            close = StrHelper.ToDecimal(item[4].ToString()),
                            high = StrHelper.ToDecimal(item[2].ToString()),
                            low = StrHelper.ToDecimal(item[1].ToString())

                        });
                    }
                }
                return klines;
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_lineinfo:" + ex.Message);
                // Any parse or conversion failure yields null, so callers must tell null (error)
                // apart from an empty list.
                return null;
            }
        }

        public static DateTime GetTime(string timeStamp)
        {
            // The epoch is shifted to local time, so the result is local.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending "0000" multiplies by 10,000, turning milliseconds into 100-ns ticks;
            // "1000" becomes 10,000,000 ticks, one second.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }
    }
}
