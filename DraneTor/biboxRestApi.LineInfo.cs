/*
 * Fetches candlestick bars for a symbol through the BiBox API wrapper and converts each element of
 * the JSON reply's result array into a KlineInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using DraneTor.Common;
using NLog;
using PrileDor.Component.Tools;
using PrileDor.Component.Restapi.BiBox;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using PrileDor.Component.Restapi;

namespace DraneTor
{
    public partial class biboxRestApi : IRestApi
    {
        /// <summary>
        /// Returns one KlineInfo per bar in the reply's result array, or null when the reply is
        /// empty, carries an error, or anything throws. Note the argument order: period is passed
        /// after limit to getkline.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> quotelist = new List<KlineInfo>();
                string json = BiBoxapi.getkline(symbol, limit, period);
                // An empty reply yields null rather than an empty list, so callers must check for
                // null.
                if (json == "")
                {
                    return null;
                }
                var response = DynamicJson.Parse(json);
                // The error test is a plain substring search on the raw text, so "error" appearing
                // anywhere in the body rejects the whole reply.
                if (!json.Contains("error"))
                {
                    foreach (var d in response.result)
                    {
                        // Time is parsed as a double and then rounded by Convert.ToInt64, so "1.5"
                        // becomes 2; the price and volume fields go through StrHelper.ToDecimal.
                        quotelist.Add(new KlineInfo
                        {
                            id = Convert.ToInt64(double.Parse(d.time.ToString())),
                            open = StrHelper.ToDecimal(d.open.ToString()),
                            close = StrHelper.ToDecimal(d.close.ToString()),
                            high = StrHelper.ToDecimal(d.high.ToString()),
                            low = StrHelper.ToDecimal(d.low.ToString()),
                            vol = StrHelper.ToDecimal(d.vol.ToString())
                        });
                    }
                }
                else
                {
                    log.Error("BiBox_get_lineinfo:" + StrHelper.ToString(json));
                    return null;
                }
                return quotelist;
            }
            catch (Exception ex)
            {
                // A single malformed bar throws here and discards every bar already collected,
                // returning null.
                log.Error("BiBox_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    }
}
