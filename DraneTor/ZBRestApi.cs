/*
 * Fetches an order book for a symbol, caching the raw JSON in Redis, and turns it into a
 * DepthModel of the best bids and asks. SetKey must run first, because it creates the exchange
 * client that depth calls when the cache is empty.
 */
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class ZBRestApi:IRestApi
    {
        public void SetKey(string sec_key,string api_key,string extend1)
        {
            // Each call replaces the client, so later depth calls use the newest keys.
            zbrest =new PrileDor.Component.Restapi.ZB.ZBRestApi(sec_key, api_key);
        }

        public DepthModel depth(string symbol,string site)
        {
            try
            {
                DepthModel model = new DepthModel();
                string result = "";
                string redisKey = "zbapi_depth:"+ symbol + ":" + site;
                // A cached copy, stored by symbol and site, skips the exchange call entirely.
                string cache = RedisCommon.GetDepth(redisKey);
                if (!string.IsNullOrEmpty(cache))
                {
                    result = cache;
                }
                else
                {
                    result = zbrest.depth(symbol, site);//订单簿接口
                    log.Error("zb_ticker:" + result);
                    RedisCommon.SetDepth(redisKey, result);
                }

                // An empty exchange response returns null before any parsing.
                if (result == "")
                {
                    return null;
                }

                dynamic sjsons = DynamicJson.Parse(result);
                List<bidsmodel> bids_list = new List<bidsmodel>();

                // site also sets the row limit; a non-numeric value throws, and the catch returns
                // null.
                int top = Convert.ToInt32(site);
                foreach (var obj in sjsons.bids)
                {

                    bidsmodel bids = new bidsmodel();

                    bids.price = StrHelper.ToDecimal(obj[0].ToString());
                    bids.amount = StrHelper.ToDecimal(obj[1].ToString());
                    bids_list.Add(bids);
                }
                // Bids sort from highest price down, so with site "5" only the five best bids
                // stay. Asks sort the other way, so the lowest ask comes first.
                model.bids = bids_list.OrderByDescending(s => s.price).Take(top).ToList();
                List<bidsmodel> asks_list = new List<bidsmodel>();
                foreach (var ask in sjsons.asks)
                {
                    bidsmodel asks = new bidsmodel();

                    asks.price = StrHelper.ToDecimal(ask[0].ToString());
                    asks.amount = StrHelper.ToDecimal(ask[1].ToString());
                    asks_list.Add(asks);
                }
                model.asks = asks_list.OrderBy(s => s.price).Take(top).ToList();
                return model;
            }
            catch(Exception ex)
            {
                // Any parse or network failure is logged and returned as null, so callers must
                // check for null.
                log.Error("zb_depth:" + ex.Message);
                return null;
            }
        }
    }
}
