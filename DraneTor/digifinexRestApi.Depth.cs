/*
 * Builds an order book for a symbol from DigiFinex depth JSON, reading it from Redis first and
 * fetching and caching it on a miss. The JSON's code is looked up in the shared errorKey map, and
 * only the success entry yields a DepthModel. Every other path, including exceptions, logs and
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        public Entity.DepthModel depth(string symbol, string site)
        {
            try
            {
                DraneTor.Entity.DepthModel objEntity = new Entity.DepthModel();
                string resultJson = "";
                string key = "DigiFinexapi_ticker_" + symbol;
                // On a miss the fresh response is written back under the same key.
                string cached = Common.RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(cached))
                {
                    resultJson = cached;
                }
                else
                {
                    resultJson = DigiFinexapi.getDepth(symbol);
                    Common.RedisCommon.SetDepth(key, resultJson);
                }
                // An empty response gives the caller null rather than an empty book.
                if (resultJson == "")
                {
                    return null;
                }
                dynamic obj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(resultJson);
                // An unknown code is logged raw, while a known failure code logs its mapped text.
                if (errorKey.ContainsKey(Common.StrHelper.ToString(obj.code)))
                {
                    if (errorKey[Common.StrHelper.ToString(obj.code)] == "成功")
                    {
                        List<DraneTor.Entity.bidsmodel> bidsList = new List<Entity.bidsmodel>();
                        // A non-numeric site throws here and ends in the catch with null.
                        int depthCount = Convert.ToInt32(site);
                        foreach (var s in obj.bids)
                        {
                            // Each level is a pair with the price at index 0 and the amount at
                            // index 1.
                            bidsList.Add(new DraneTor.Entity.bidsmodel() { price = Common.StrHelper.ToDecimal(s[0].ToString()), amount = Common.StrHelper.ToDecimal(s[1].ToString()) });
                        }
                        // Highest bids come first, so prices 10, 12, 11 with site "2" keep 12 and
                        // 11.
                        objEntity.bids = bidsList.OrderByDescending(s => s.price).Take(depthCount).ToList();
                        List<DraneTor.Entity.bidsmodel> asksList = new List<Entity.bidsmodel>();
                        foreach (var s in obj.asks)
                        {
                            asksList.Add(new DraneTor.Entity.bidsmodel() { price = Common.StrHelper.ToDecimal(s[0].ToString()), amount = Common.StrHelper.ToDecimal(s[1].ToString()) });
                        }
                        // Lowest asks come first, so the same prices and site keep 10 and 11.
                        objEntity.asks = asksList.OrderBy(s => s.price).Take(depthCount).ToList();
                        return objEntity;
                    }
                    else
                    {
                        log.Error("DigiFinexapi_depth" + errorKey[Common.StrHelper.ToString(obj.code)]);
                        return null;
                    }
                }
                else {
                    log.Error("DigiFinexapi_depth" + Common.StrHelper.ToString(obj.code));
                    return null;
                }
            }
            catch (Exception err)
            {
                // Parse errors and missing bids or asks also end here.
                log.Error("DigiFinexapi_depth:" + err.Message);
                return null;
            }
        }
    }
}
