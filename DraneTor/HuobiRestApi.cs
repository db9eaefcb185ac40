/*
 * Wraps a HuoBi REST client behind IRestApi, and SetKey must run first because it creates the
 * client the other methods call. getsymbols fetches the symbol list and also stores it in Redis
 * under a fixed key. ticker returns best bid and ask, reading a per-symbol Redis entry first and
 * only calling the REST API on a miss.
 */
using System;
using Newtonsoft.Json;
using NLog;
using PrileDor.Component.Restapi.HuoBi;

using DraneTor.Entity;
using DraneTor.Common;
using PrileDor.Component.Tools;

namespace DraneTor
{
    public partial class HuobiRestApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            huobirest = new PrileDor.Component.Restapi.HuoBi.HuoBiRestApi(sec_key, api_key);
        }
        public string getsymbols()
        {
            string symbols = huobirest.getsymbols();
            RedisHelper.Set("huobisymbols", symbols);
            return symbols;
        }
        public TickerModel ticker(string symbol)
        {//用来查询当前最新成交价格，以及最新的委买价和委卖价。
            try
            {
                TickerModel ret = new TickerModel();
                // One cache entry per symbol, e.g. symbol btcusdt uses key huobi_ticker_btcusdt.
                string key = "huobi_ticker_" + symbol;
                string data = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(data)) { ret = JsonConvert.DeserializeObject<TickerModel>(data); return ret; }
                dynamic rest = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(huobirest.ticker(symbol));
                // bid and ask are arrays whose index 0 is the price and index 1 the amount.
                ret.buy = Convert.ToDouble(rest.tick.bid[0].ToString());
                ret.buy_amount = Convert.ToDouble(rest.tick.bid[1].ToString());
                ret.sell = Convert.ToDouble(rest.tick.ask[0].ToString());
                ret.sell_amount = Convert.ToDouble(rest.tick.ask[1].ToString());
                data = JsonConvert.SerializeObject(ret);
                // Caches the result so later calls can skip the REST request.
                RedisCommon.SetDepth(key, data);
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception, such as a parse error or a missing field, is logged with the
                // symbol and returns null.
                log.Error("huobi_ticker:" + symbol + "->" + ex.Message);
                return null;
            }
        }
    }
}
