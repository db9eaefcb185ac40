/*
 * Returns an order book for a symbol, taking a cached raw reply when one exists and otherwise
 * calling the remote API and caching its text. The JSON reply is parsed into bid and ask lists,
 * each cut to the number of levels that site gives. An empty or unsuccessful reply, or any
 * exception, yields null.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel model = new DepthModel();
                string result = "";
                // The cache key holds the symbol and the site, since site sets how many levels the
                // reply holds.
                string strKey = $"Cobinhoodapi_depth:{symbol}:{site}";
                string resultRedis = RedisCommon.GetDepth(strKey);
                if (!string.IsNullOrEmpty(resultRedis))
                {
                    result = resultRedis;
                }
                else
                {
                    result = Cobinhoodapi.getDepth(symbol, site);
                    // The raw text is stored before its success flag is checked, whatever that
                    // flag says.
                    RedisCommon.SetDepth(strKey, result);
                }
                if (result == "")
                {
                    return null;
                }

                dynamic jsonResult = DynamicJson.Parse(result);
                if (jsonResult.success.ToString().ToLower() == "true")
                {
                    List<bidsmodel> listbids = new List<bidsmodel>();
                    // Site must parse as an integer, or Convert throws and the catch returns null;
                    // "20" keeps up to 20 levels per side.
                    int count = Convert.ToInt32(site);
                    foreach (var bid in jsonResult.result.orderbook.bids)
                    {
                        // Each level is an array with the price at index 0 and the amount at index
                        // 2; index 1 is not read.
                        bidsmodel buy = new bidsmodel
                        {
                            price = StrHelper.ToDecimal(bid[0]),
                            amount = StrHelper.ToDecimal(bid[2])
                        };
                        listbids.Add(buy);
                    }
                    // Sorting highest price first makes Take keep the best bids; with bids at 10,
                    // 12 and 11 and site "2", the result is 12 then 11.
                    model.bids = listbids.OrderByDescending(s => s.price).Take(count).ToList();
                    List<bidsmodel> listask = new List<bidsmodel>();
                    foreach (var ask in jsonResult.result.orderbook.asks)
                    {
                        bidsmodel sell = new bidsmodel
                        {
                            price = StrHelper.ToDecimal(ask[0]),
                            amount = StrHelper.ToDecimal(ask[2])
                        };
                        listask.Add(sell);
                    }
                    // Asks sort lowest price first, so the cheapest asks are kept.
                    model.asks = listask.OrderBy(s => s.price).Take(count).ToList();
                    return model;
                }
                else
                {
                    log.Error("Cobinhoodapi_depth:" + StrHelper.ToString(jsonResult));
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("Cobinhoodapi_depth:" + ex.Message);
                return null;
            }
        }
    }
}
