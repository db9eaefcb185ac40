/*
 * Builds an order-book snapshot for a symbol from exchange depth JSON. The JSON is read from Redis
 * under a per-symbol key, or fetched from the exchange client and stored there when the cache is
 * empty. Buy and sell entries are parsed into price and volume pairs and cut to the requested
 * number of levels. Empty JSON or any exception yields null.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.DragonEx;
using DraneTor.Entity;
using DraneTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using PrileDor.Component.Tools;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        /// <summary>
        /// 获取最新的买卖单
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            DepthModel model = new DepthModel();
            try
            {
                string json = "";
                // The key holds only the symbol, so callers asking for different site counts share
                // one cached payload, and trimming happens after parsing.
                string key = "dragapi_depth:" + symbol;
                string value = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(value))
                {
                    json = value;
                }
                else
                {
                    json = dragapi.getDepth(symbol);
                    log.Error("dragapi:" + json);
                    RedisCommon.SetDepth(key, json);
                }
                if (json == "")
                {
                    return null;
                }
                dynamic obj = DynamicJson.Parse(json);
                List<bidsmodel> listBid = new List<bidsmodel>();
                // A non-numeric site throws and is caught, returning null; a null site converts to
                // 0, giving empty bid and ask lists.
                int _site = Convert.ToInt32(site);
                foreach (var item in obj.buys.data)
                {
                    bidsmodel m = new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item["price"].ToString()),
                        amount = StrHelper.ToDecimal(item["volume"].ToString())
                    };
                    listBid.Add(m);
                }
                // Bids sort highest first; with site "2" and prices 10, 12, 11 this keeps 12 then
                // 11.
                model.bids = listBid.OrderByDescending(s => s.price).Take(_site).ToList();

                var listAsk = new List<bidsmodel>();

                foreach (var item in obj.sells.data)
                {
                    bidsmodel m = new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item["price"].ToString()),
                        amount = StrHelper.ToDecimal(item["volume"].ToString())
                    };
                    listAsk.Add(m);
                }
                // Asks sort lowest first, so the best ask leads the list.
                model.asks = listAsk.OrderBy(s => s.price).Take(_site).ToList();
            }
            catch (Exception ex)
            {
                log.Error("dragapi_depth:" + ex.Message);
                model = null;
            }
            return model;
        }
    }
}
