/*
 * Builds an order book snapshot for a symbol by reading raw depth JSON from a Redis cache keyed
 * per symbol, or from the exchange client on a cache miss. It then parses the bids and asks into
 * price-sorted lists cut to a requested number of levels.
 */
using DraneTor.Common;
using PrileDor.Component.Restapi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using PrileDor.Component.Restapi.Coinw;
using Microsoft.CSharp;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel newmodel = new DepthModel();
                string res = "";

                string key = "coinwapi_depth:" + symbol;
                string serverdata = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(serverdata))
                {
                    res = serverdata;
                }
                else
                {
                    res = coinwapi.getDepth(symbol);

                    this.log.Error("dragapi:" + res);
                    // The fetched response is cached under the same key, so later calls for this
                    // symbol skip the exchange request.
                    RedisCommon.SetDepth(key, res);
                }
                // An empty response yields null rather than an empty model.
                if (res == "") return null;
                dynamic b = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(res);

                List<bidsmodel> bidsdata = new List<bidsmodel>();
                // The site string is the level count per side; a non-numeric value throws and ends
                // in the catch, returning null.
                int takecount = Convert.ToInt32(site);
                foreach (dynamic t in b.data.bids)
                {
                    bidsdata.Add(new bidsmodel() { price = StrHelper.ToDecimal(t["price"].ToString()), amount = StrHelper.ToDecimal(t["amount"].ToString()) });
                }

                // Highest price first, so Take keeps the best bids: bids 10, 12, 11 with site "2"
                // give 12, 11.
                newmodel.bids = bidsdata.OrderByDescending(s => s.price).Take(takecount).ToList();

                List<bidsmodel> asksdata = new List<bidsmodel>();
                foreach (dynamic t in b.data.asks)
                {
                    asksdata.Add(new bidsmodel() { price = StrHelper.ToDecimal(t["price"].ToString()), amount = StrHelper.ToDecimal(t["amount"].ToString()) });
                }

                // Asks sort lowest price first, so the cheapest offers are kept.
                newmodel.asks = asksdata.OrderBy(s => s.price).Take(takecount).ToList();

                return newmodel;
            }
            catch(Exception e)
            {
                this.log.Error("coinwapi_depth:" + e.Message);
                return null;
            }
        }
    }
}
