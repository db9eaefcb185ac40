/*
 * Builds an order-book snapshot for a symbol, using the raw depth JSON cached in Redis under a
 * per-symbol key, or fetching it from the exchange client and caching it on a miss. Bid and ask
 * entries are read as two-element price/amount rows, sorted best price first and cut to the
 * requested level count. Any failure returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel depthmodel = new DepthModel();
                string depthJson = "";
                string key = "fatbtcapi_depth:" + symbol;
                string cached = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(cached))
                {
                    depthJson = cached;
                }
                else
                {
                    depthJson = fatbtcapi.getDepth(symbol);
                    log.Error("dragapi:" + depthJson);
                    RedisCommon.SetDepth(key, depthJson);
                }
                if (depthJson == "") return null;
                dynamic da = DynamicJson.Parse(depthJson);
                List<bidsmodel> bidslist = new List<bidsmodel>();
                // site is the number of levels kept on each side; a non-numeric value throws here
                // and ends in the catch, returning null.
                int tocount = Convert.ToInt32(site);
                foreach (var item in da.bids)
                {
                    bidslist.Add(new bidsmodel { price = StrHelper.ToDecimal(item["0"].ToString()), amount = StrHelper.ToDecimal(item["1"].ToString()) });
                }
                // Highest bids come first, so bids priced 10, 12 and 11 with site "2" keep 12 and
                // 11.
                depthmodel.bids = bidslist.OrderByDescending(s => s.price).Take(tocount).ToList();
                List<bidsmodel> asklist = new List<bidsmodel>();
                foreach (var item in da.asks)
                {
                    asklist.Add(new bidsmodel { price = StrHelper.ToDecimal(item["0"].ToString()), amount = StrHelper.ToDecimal(item["1"].ToString()) });
                }

                // Asks sort ascending so the lowest ask leads.
                depthmodel.asks = asklist.OrderBy(s => s.price).Take(tocount).ToList();
                return depthmodel;
            }
            catch (Exception e)
            {
                log.Error("fatbtcapi_depth:" + e.Message);
                // Errors and empty responses both return null, so callers must check for null.
                return null;
            }
        }
    }
}
