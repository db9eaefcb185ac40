/*
 * Builds an order book snapshot for a symbol from a depth JSON response, reading a copy cached in
 * Redis first and otherwise fetching live and caching the result. Buy and sell levels become
 * price/amount pairs, with bids sorted highest first and asks lowest first, each trimmed to the
 * level count given in site. An empty response, an unsuccessful flag or any exception yields null,
 * and the last two are logged.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel md = new DepthModel();

                string depth = "";
                // Keyed per symbol so each symbol's depth is cached separately.
                string DBKey = "Kucoinapi_depth:" + symbol;
                string dbCode = RedisCommon.GetDepth(DBKey);
                if (!string.IsNullOrEmpty(dbCode))
                {
                    depth = dbCode;
                }
                else
                {
                    depth = Kucoinapi.getDepth(symbol);
                    // Whatever the fetch returns is cached, including an empty string.
                    RedisCommon.SetDepth(DBKey, depth);
                }

                if (depth == "")
                {
                    return null;
                }

                dynamic jo = DynamicJson.Parse(depth);
                if (jo.success.ToString().ToLower() == "true")  // 如果请求成功
                {

                    List<bidsmodel> bids = new List<bidsmodel>();

                    // A non-numeric site throws and ends in the catch below.
                    int count = Convert.ToInt32(site);

                    foreach (dynamic bid1 in jo.data.BUY)
                    {
                        bidsmodel buy = new bidsmodel();
                        // Each level is an array whose first element is the price and whose second
                        // is the amount.
                        buy.price = StrHelper.ToDecimal(bid1[0].ToString());
                        buy.amount = StrHelper.ToDecimal(bid1[1].ToString());
                        bids.Add(buy);
                    }

                    // Bids priced 10, 12 and 11 with count 2 give 12 then 11.
                    md.bids = bids.OrderByDescending(s => s.price).Take(count).ToList();

                    List<bidsmodel> asks = new List<bidsmodel>();

                    foreach (dynamic ask1 in jo.data.SELL)
                    {
                        bidsmodel sell = new bidsmodel();
                        sell.price = StrHelper.ToDecimal(ask1[0].ToString());
                        sell.amount = StrHelper.ToDecimal(ask1[1].ToString());
                        asks.Add(sell);
                    }

                    // Ascending order puts the lowest asking prices first.
                    md.asks = asks.OrderBy(s => s.price).Take(count).ToList();

                    return md;  
                }
                else
                {
                    log.Error("Kucoinapi_depth:" + depth);
                    return null;
                }
            }
            catch (Exception e)
            {
                log.Error("Kucoinapi_depth:" + e.Message);
                return null;
            }
        }
    }
}
