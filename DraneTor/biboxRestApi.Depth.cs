/*
 * Fetches an order book for a symbol, serving the raw JSON reply from a Redis cache when present
 * and otherwise calling the exchange API and caching the reply. It then parses the reply and
 * returns the best bids and asks, cut to site levels. It returns null on an empty reply, a reply
 * containing "error", or any exception.
 */
using PrileDor.Component.Restapi.BiBox;
using DraneTor.Entity;
using NLog;
using DraneTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class biboxRestApi : IRestApi
    {
        /// <summary>
        /// 获取市场的买盘卖盘信息——BiBOXapi
        /// </summary>
        /// <param name="symbol">币对</param>
        /// <param name="site">获取深度的个数</param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            // Any exception, such as a non-numeric site in Convert.ToInt32 or a missing result
            // field on the dynamic object, is logged and becomes null.
            try
            {
                DepthModel dm = new DepthModel();
                string html_str = "";
                // The cache key holds the symbol and the site, since site sets how many levels the
                // reply holds.
                string key = "BiBoxapi_depth:" + symbol + ":" + site;
                var value = RedisCommon.GetDepth(key);

                // An empty cached value counts as a miss, so the API is called again.
                if (!string.IsNullOrEmpty(value))
                {
                    html_str = value;
                }
                else
                {
                    html_str = BiBoxapi.getDepth(symbol, site);
                    //保存数据到redis
                    RedisCommon.SetDepth(key, html_str);
                }

                if (html_str == "")
                    return null;
                dynamic jo = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(html_str);

                // This is a substring test on the raw text, so any reply holding "error" anywhere
                // takes the failure branch.
                if (!html_str.Contains("error"))
                {
                    List<bidsmodel> bids = new List<bidsmodel>();
                    int count = Convert.ToInt32(site);
                    foreach (dynamic b in jo.result.bids)
                    {
                        bids.Add(new bidsmodel { price = StrHelper.ToDecimal(b.price), amount = StrHelper.ToDecimal(b.volume) });
                    }
                    // Highest price comes first, so Take keeps the best bids: prices 10, 12, 11
                    // with site "2" keep 12 and 11.
                    dm.bids = bids.OrderByDescending(s => s.price).Take(count).ToList();


                    List<bidsmodel> asks = new List<bidsmodel>();
                    foreach (dynamic b in jo.result.asks)
                    {
                        asks.Add(new bidsmodel { price = StrHelper.ToDecimal(b.price), amount = StrHelper.ToDecimal(b.volume) });
                    }
                    // Lowest price comes first for asks: 13, 15, 14 with count 2 keep 13 and 14.
                    dm.asks = asks.OrderBy(s => s.price).Take(count).ToList();

                    return dm;
                }
                else
                {
                    log.Error("BiBoxapi_depth:" + StrHelper.ToString(jo));
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("BiBoxapi_depth:" + ex.Message);
                return null;
            }
        }
    }
}
