/*
 * Fetches an order book for a symbol, using a Redis-cached reply string when one exists and
 * otherwise calling the exchange and caching its reply. The reply is parsed as dynamic JSON. On
 * success, bids and asks from every entry under result are merged, sorted best price first and cut
 * to site levels. Error replies and exceptions are logged, and those plus an empty reply give
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Entity;
using DraneTor.Common;
using PrileDor.Component.Restapi.BasicManage;
using System.Linq.Expressions;
using Microsoft.CSharp.RuntimeBinder;

namespace DraneTor
{
   public partial class krakenRestApi : IRestApi
    {
        #region 1.讀取深度資訊 +DepthModel depth(string symbol, string site)
        /// <summary>
        /// 讀取深度資訊
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            // The model is returned only on the success path; every other path returns null.
            DepthModel dh = new DepthModel();
            try
            {
                string s = "";
                // One cache entry per symbol and site, since site sets how many levels the reply
                // holds.
                string rediskey = "Krakenapi_depth:" + symbol + ":" + site;
                string cached = RedisCommon.GetDepth(rediskey);
                if (!string.IsNullOrEmpty(cached))
                {
                    s = cached;
                }
                else
                {
                    //呼叫交易所方法
                    s = Krakenapi.getDepth(symbol, site);
                    RedisCommon.SetDepth(rediskey, s);
                }
                if (s != "")
                {//只有交易所表回傳資料時才解析
                    dynamic obj = DynamicJson.Parse(s);
                    // The error field is checked by its text, so only an empty JSON array counts
                    // as success.
                    if (obj.error.ToString() == "[]")
                    {
                        List<bidsmodel> Bidlist = new List<bidsmodel>();
                        // A non-numeric site throws here and ends in the catch; "10" keeps ten
                        // levels per side.
                        int MaxCout = Convert.ToInt32(site);
                        foreach (var item in obj.result)
                        {
                            foreach (var item2 in item.Value.bids)
                            {
                                // Only the first two elements of each level are read, as price and
                                // amount.
                                Bidlist.Add(new bidsmodel { price = StrHelper.ToDecimal(item2[0]), amount = StrHelper.ToDecimal(item2[1]) });
                            }
                        }
                        // Highest bids come first; with prices 101, 100 and 99 and site "2", 101
                        // and 100 remain.
                        dh.bids = Bidlist.OrderByDescending(x => x.price).Take(MaxCout).ToList();
                        List<bidsmodel> Asklist = new List<bidsmodel>();
                        foreach (var item in obj.result)
                        {
                            foreach (var item2 in item.Value.asks)
                            {
                                Asklist.Add(new bidsmodel { price = StrHelper.ToDecimal(item2[0]), amount = StrHelper.ToDecimal(item2[1]) });
                            }
                        }
                        // Asks are sorted lowest first, so the cheapest offers survive the cut.
                        dh.asks = Asklist.OrderBy(x => x.price).Take(MaxCout).ToList();
                        return dh;
                    }
                    else
                    {
                        log.Error("Krakenapi_depth:" + StrHelper.ToString(obj));
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged.
                log.Error("Krakenapi_depth:" + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
