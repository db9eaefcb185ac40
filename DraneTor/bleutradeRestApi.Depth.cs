/*
 * Builds an order-book depth snapshot for one symbol, first reading a cached JSON string through
 * RedisCommon and, when none is found, calling bleuTradeapi.getDepth and storing the fresh
 * response under the same key. The JSON is parsed, and its buy and sell entries become bid and ask
 * lists trimmed to the level count passed as site. An empty response, a failed success flag or any
 * exception gives null, and the last two are logged.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.Bittrex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DraneTor
{
    public partial class bleutradeRestApi : IRestApi
    {
        /// <summary>
        /// site is the number of price levels kept per side. A null site converts to 0, which
        /// leaves both lists empty.
        /// </summary>
        public DraneTor.Entity.DepthModel depth(string symbol, string site)
        {
            DraneTor.Entity.DepthModel depth = new DraneTor.Entity.DepthModel();
            string strJson = "";
            try
            {
                // The key depends only on the symbol, so cached and fresh lookups for one symbol
                // share a single entry.
                string key = "bleuTradeapi_depth:" + symbol;
                string redisDepth = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(redisDepth))
                {
                    strJson = redisDepth;
                }
                else
                {
                    strJson = bleuTradeapi.getDepth(symbol);
                    RedisCommon.SetDepth(key, strJson);
                }

                if (strJson == "")
                {
                    return null;
                }
                dynamic dy = DynamicJson.Parse(strJson);
                // The success flag is lower-cased and compared as text.
                if (dy.success.ToLower().ToString() == "true")
                {
                    List<DraneTor.Entity.bidsmodel> bidslist = new List<DraneTor.Entity.bidsmodel>();
                    int num = Convert.ToInt32(site);
                    foreach (var bid in dy.result.buy)
                    {
                        DraneTor.Entity.bidsmodel buy = new DraneTor.Entity.bidsmodel
                        {
                            price = StrHelper.ToDecimal(bid.Rate),
                            amount = StrHelper.ToDecimal(bid.Quantity)
                        };
                        bidslist.Add(buy);
                    }
                    // Sorting descending keeps the highest bids first. For example, bids of 5, 7
                    // and 6 with site "2" keep 7 and then 6.
                    depth.bids = bidslist.OrderByDescending(s => s.price).Take(num).ToList();
                    List<DraneTor.Entity.bidsmodel> asklist = new List<DraneTor.Entity.bidsmodel>();
                    foreach (var ask in dy.result.sell)
                    {
                        DraneTor.Entity.bidsmodel sell = new DraneTor.Entity.bidsmodel
                        {
                            price = StrHelper.ToDecimal(ask.Rate),
                            amount = StrHelper.ToDecimal(ask.Quantity)
                        };
                        asklist.Add(sell);
                    }
                    // Asks are sorted ascending so the lowest prices are kept. For example, 9, 8
                    // and 10 with site "2" keep 8 and then 9.
                    depth.asks = asklist.OrderBy(s => s.price).Take(num).ToList();
                    return depth;
                }
                else
                {
                    log.Error("bleuTradeapi_depth:" + StrHelper.ToString(dy));
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Parse or conversion failures also end here, so callers must handle a null
                // result.
                log.Error("bleuTradeapi_depth:" + ex.Message);
                return null;
            }
        }
    }
}
