/*
 * Builds an order-book snapshot for one symbol from raw depth JSON, read from a Redis cache keyed
 * by symbol or fetched from the ZBG API. The JSON is parsed dynamically, and on a success code its
 * bid and ask pairs become price and amount models, cut to the level count given by site. An empty
 * reply, a failure code or any exception gives null.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        //市场交易深度
        //symbol 	是 	String 	btc：BTC/USDT
        public Entity.DepthModel depth(string symbol, string site)
        {
            try
            {
                Entity.DepthModel result = new Entity.DepthModel();

                string strResult = "";

                string redisKey = "ZBGapi_depth:" + symbol;

                var data = RedisCommon.GetDepth(redisKey);
                if (!string.IsNullOrEmpty(data))
                {
                    strResult = data;
                }
                else
                {
                    // On a cache miss the exchange reply is stored, so later calls for this symbol
                    // are served from Redis.
                    strResult = ZBGapi.getDepth(symbol);
                    //放置到redis
                    RedisCommon.SetDepth(redisKey, strResult);
                }
                if (strResult == "")
                {
                    return null;
                }
                dynamic explain = DynamicJson.Parse(strResult);
                if (explain.resMsg.code == "1")
                {
                    List<Entity.bidsmodel> datas = new List<Entity.bidsmodel>();
                    // site is the level count. A non-numeric value throws, so the catch returns
                    // null.
                    int sitevalue = Convert.ToInt32(site);
                    foreach (var item in explain.datas.bids)
                    {
                        datas.Add(new Entity.bidsmodel { price = StrHelper.ToDecimal(item[0]), amount = StrHelper.ToDecimal(item[1]) });
                    }
                    // Bids keep the highest prices first, so with site "5" the five best bids
                    // remain.
                    result.bids = datas.OrderByDescending(s => s.price).Take(sitevalue).ToList();

                    List<Entity.bidsmodel> datasa = new List<Entity.bidsmodel>();
                    foreach (var item in explain.datas.asks)
                    {
                        datasa.Add(new Entity.bidsmodel { price = StrHelper.ToDecimal(item[0]), amount = StrHelper.ToDecimal(item[1]) });
                    }
                    // Asks keep the lowest prices first, so both lists start nearest the spread.
                    result.asks = datasa.OrderBy(s => s.price).Take(sitevalue).ToList();
                    return result;
                }
                else
                {
                    //平台返回失败信息
                    log.Error("ZBGapi_depth:" + StrHelper.ToString(explain));
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("ZBGapi_depth:" + ex.Message);
                return null;
            }
        }
    }
}
