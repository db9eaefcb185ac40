/*
 * Builds an order-book snapshot for a symbol. It uses the raw JSON cached in Redis when present,
 * and otherwise fetches it through apiClient and caches it. The JSON is read dynamically: bids are
 * sorted highest price first and asks lowest first, and each side is cut to the number of levels
 * given by site. Any exception returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.Bitforex;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi
    {
        /// <summary>
        /// site is a numeric string that serves both as the depth requested from the API and as the
        /// number of levels kept per side; a non-numeric site throws in Convert.ToInt32 and ends in
        /// the catch.
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel depthModel = new DepthModel();

                string redis_item = "";
                
                string keys = "Bitforex_ticker_" + symbol + "_" + site;
                
                var cached = RedisCommon.GetDepth(keys);

                //判断redis里面是否存在
                if (!string.IsNullOrEmpty(cached))
                {
                    redis_item = cached;
                }
                else
                {
                    redis_item = apiClient.getDepthInfo(symbol, Convert.ToInt32(site));

                    // The cache key holds the symbol and site, so a cached book serves only a
                    // request for the same depth.
                    RedisCommon.SetDepth(keys, redis_item);
                }


                // An empty response returns null, while a response whose success flag is false
                // returns a DepthModel with bids and asks never assigned.
                if (redis_item != "")
                {
                    dynamic root = DynamicJson.Parse(redis_item);
                    if (root.success)
                    {
                        List<bidsmodel> bids = new List<bidsmodel>();
                        int resultsite=Convert.ToInt32(site);
                        foreach (dynamic val in root.data.bids)
                        {
                            bidsmodel buy = new bidsmodel();
                            buy.price = StrHelper.ToDecimal(StrHelper.ToString(val.price));
                            buy.amount = StrHelper.ToDecimal(StrHelper.ToString(val.amount));
                            bids.Add(buy);
                        }
                        // For example, site "2" with bids priced 10, 12 and 11 keeps 12 then 11.
                        depthModel.bids = bids.OrderByDescending(s => s.price).Take(resultsite).ToList();


                        List<bidsmodel> asks = new List<bidsmodel>();

                        foreach (dynamic val in root.data.asks)
                        {
                            bidsmodel ask = new bidsmodel();
                            ask.price = StrHelper.ToDecimal(StrHelper.ToString(val.price));
                            ask.amount = StrHelper.ToDecimal(StrHelper.ToString(val.amount));
                            asks.Add(ask);
                        }
                        // For example, site "2" with asks priced 10, 12 and 11 keeps 10 then 11.
                        depthModel.asks = asks.OrderBy(s => s.price).Take(resultsite).ToList();

                        return depthModel;
                    }

                    return depthModel;
                }
                return null;
                
            }
            catch(Exception)
            {
                
                // Exceptions from the cache, the API call, conversion or parsing all end here,
                // giving the same null as an empty response.
                return null;
            }
        }
    }
}
