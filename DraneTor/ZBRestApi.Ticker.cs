/*
 * Builds a best-bid/best-ask ticker for a symbol, first trying a JSON copy cached through
 * RedisCommon under a per-symbol key. On a cache miss it fetches depth from zbrest, fills the
 * ticker from it and caches the result as JSON.
 */
using DraneTor.Entity;
using System;
using PrileDor.Component.Tools;
using Newtonsoft.Json;
using DraneTor;
using PrileDor.Component.Restapi;
using DraneTor.Common;
using Newtonsoft.Json.Linq;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel ticker = new TickerModel();
                string key = "zb_ticker_" + symbol;
                string res = RedisCommon.GetDepth(key);

                // A cached JSON string is returned as is, without contacting zbrest.
                if (!string.IsNullOrEmpty(res))
                {
                    ticker = JsonConvert.DeserializeObject<TickerModel>(res);
                    return ticker;
                }
                dynamic depth = DynamicJson.Parse(zbrest.depth(symbol, "1"));
                if (depth.IsDefined("error"))
                {

                    log.Error("zb_ticker:" + depth);
                    return null;
                }
                // Index 0 is price and 1 amount, so bids [[100.5, 2]] gives buy 100.5 and
                // buy_amount 2.
                ticker.buy = Convert.ToDouble(depth.bids[0][0].ToString());
                ticker.buy_amount = Convert.ToDouble(depth.bids[0][1].ToString());
                ticker.sell = Convert.ToDouble(depth.asks[0][0].ToString());
                ticker.sell_amount = Convert.ToDouble(depth.asks[0][1].ToString());
                string strTicker = JsonConvert.SerializeObject(ticker);
                RedisCommon.SetDepth(key, strTicker);
                return ticker;
            }
            catch (Exception e)
            {
                // Empty order books, bad numbers and cache errors all end here and return null.
                log.Error("zb_ticker" + e.Message);
                return null;
            }
        }
    }
}
