/*
 * Returns a symbol's order book, read from RedisCommon under a per-symbol key or, when that is
 * empty, fetched from cointigerapi and stored there. The JSON is parsed into bids sorted
 * highest-first and asks lowest-first, each cut to the number of levels given by site. Failures
 * are logged and give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        /// <summary>
        /// 市场深度
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            // Any exception, such as a non-numeric site or an unexpected JSON shape, is logged and
            // turns into null.
            try
            {
                DepthModel depthmodel = new DepthModel();
                string result = "";
                // The key depends only on the symbol, so one stored response serves calls with any
                // site count.
                string key = "cointigerapi_depth_" + symbol;
                string redisdata = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(redisdata))
                {
                    result = redisdata;
                }
                else
                {
                    result = cointigerapi.getDepth(symbol, "step0");
                    // The fresh response is stored before it is checked, so the next call reads it
                    // back instead of calling the API.
                    RedisCommon.SetDepth(key, result);
                }
                if (result == "")
                {
                    return null;
                }
                else
                {
                    dynamic json = DynamicJson.Parse(result);
                    // Only code "0" is treated as success; any other response is logged whole.
                    if (json.code.ToString() == "0")
                    {
                        var bidsdata = new List<bidsmodel>();
                        // site is the number of price levels kept per side; for example "5" keeps
                        // five bids and five asks, and null converts to 0, leaving both sides
                        // empty.
                        var sitecount = Convert.ToInt32(site);
                        foreach (var item in json.data.depth_data.tick.buys)
                        {
                            var buy = new bidsmodel();
                            // Each entry is an array of price then amount.
                            buy.price = StrHelper.ToDecimal(item[0].ToString());
                            buy.amount = StrHelper.ToDecimal(item[1].ToString());
                            bidsdata.Add(buy);
                        }
                        // For example, bids at 10, 12 and 11 with site 2 give 12 then 11.
                        depthmodel.bids = bidsdata.OrderByDescending(s => s.price).Take(sitecount).ToList();

                        var asksdata = new List<bidsmodel>();
                        foreach (var item in json.data.depth_data.tick.asks)
                        {
                            var ask = new bidsmodel();
                            ask.price = StrHelper.ToDecimal(item[0].ToString());
                            ask.amount = StrHelper.ToDecimal(item[1].ToString());
                            asksdata.Add(ask);
                        }
                        // Asks also use bidsmodel and sort upward, so the lowest ask comes first.
                        depthmodel.asks = asksdata.OrderBy(s => s.price).Take(sitecount).ToList();
                        return depthmodel;
                    }
                    else
                    {
                        log.Error("cointiger_depth:" + result);
                        return null;
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("cointigerapi_depth:" + ex.Message);
                return null;
            }
        }



    }
}
