/*
 * Wraps an exchange REST client behind IRestApi. SetKey builds the client in the coinmexapi field,
 * so it must run before ticker, depth or trade. ticker and depth read the order-book JSON, turn
 * each bids and asks entry into a price and amount, sort bids high to low and asks low to high,
 * and keep the top levels. ticker reports only the best level of each side, while depth returns
 * the lists and caches the raw JSON in Redis per symbol. trade turns a generic order type into the
 * client's side, type, amount and funds arguments, and turns the reply into a status and an order
 * id. Errors are logged and come back as null or a "-1" status, not thrown.
 */
using System;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.Coinmex;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class coinmexRestApi:IRestApi
    {
        public void SetKey(string sec_key, string api_key,string extend1="")
        {
            // Replaces any earlier client, so later calls use the newest keys; extend1 is passed
            // as empty when omitted.
            coinmexapi = new CoinmexRestApi(sec_key, api_key, extend1);
        }

        public string difficulty()
        {
            // Always returns an empty string.
            return "";
        }
        /// <summary>
        /// 获取交易深度
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
                var str = coinmexapi.getDepth(symbol);
                var jobj = JObject.Parse(str);
                List<bidsmodel> buydepth = new List<bidsmodel>();
                // The count is fixed at 20, but only the first level of each sorted list is read
                // below.
                int count = Convert.ToInt32("20");
                // Each entry is read as an array with the price at index 0 and the amount at index
                // 1. A missing key or a bad number throws and ends in the catch.
                foreach (var item in jobj["bids"])
                {
                    buydepth.Add(new bidsmodel() { price = item[0].ToString().ToDecimal(), amount = item[1].ToString().ToDecimal() });
                }
                buydepth = buydepth.OrderByDescending(s => s.price).Take(count).ToList();
                // If a side has no entries, index 0 throws and the method returns null. With bids
                // [[100,1],[101,2]], buy is 101 and buy_amount is 2.
                model.buy = buydepth[0].price.ToString().ToDouble();
                model.buy_amount = buydepth[0].amount.ToString().ToDouble();
                List<bidsmodel> selldepth = new List<bidsmodel>();
                foreach (var item in jobj["asks"])
                {
                    selldepth.Add(new bidsmodel() { price = item[0].ToString().ToDecimal(), amount = item[1].ToString().ToDecimal() });
                }
                selldepth = selldepth.OrderBy(s => s.price).Take(count).ToList();
                model.sell = selldepth[0].price.ToString().ToDouble();
                model.sell_amount = selldepth[0].amount.ToString().ToDouble();
                return model;
            }
            catch (Exception ee)
            {
                log.Error("coinmex_ticker" + ee.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取交易深度
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {

            try
            {
                DepthModel model = new DepthModel();
                var str = "";
                string key = "coinmexapi_depth_" + symbol;
                // A non-empty cached value skips the API call; otherwise the fresh reply is
                // fetched and stored under the same symbol key.
                var value = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(value))
                {
                    str = value;
                }
                else
                {
                    str = coinmexapi.getDepth(symbol);

                    RedisCommon.SetDepth(key, str);
                }
                // An empty reply, whether cached or fetched, returns null instead of failing in
                // the parser.
                if (str == "")
                {
                    return null;
                }
                var jobj = JObject.Parse(str);
                List<bidsmodel> buydepth = new List<bidsmodel>();
                // site sets how many levels each side keeps, so "5" keeps the five best bids and
                // the five lowest asks. A non-numeric site throws, and the method returns null.
                int count = Convert.ToInt32(site);
                foreach (var item in jobj["bids"])
                {
                    buydepth.Add(new bidsmodel() { price = item[0].ToString().ToDecimal(), amount = item[1].ToString().ToDecimal() });
                }
                model.bids = buydepth.OrderByDescending(s => s.price).Take(count).ToList();
                List<bidsmodel> selldepth = new List<bidsmodel>();
                foreach (var item in jobj["asks"])
                {
                    selldepth.Add(new bidsmodel() { price = item[0].ToString().ToDecimal(), amount = item[1].ToString().ToDecimal() });
                }
                model.asks = selldepth.OrderBy(s => s.price).Take(count).ToList(); ;
                return model;
            }
            catch (Exception ee)
            {
                log.Error("coinmexapi_depth_:" + ee.Message);
                return null;
            }
        }
        /// <summary>
        /// 限价、市价交易
        /// </summary>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {

            TradeModel resu = new TradeModel();
            try
            {
                string tradetype = "buy";
                string tradeamount = "";
                string tradeFunds = "";
                // Limit orders send both amount and price. A market sell sends the amount with an
                // empty price. An unknown type sends an empty type with side "buy".
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        tradetype = "buy";
                        tradeamount = amount;
                        break;
                    case "sell":
                        type = "limit";
                        tradetype = "sell";
                        tradeamount = amount;
                        break;
                    case "buy_market":
                        type = "market";
                        tradetype = "buy";
                        // For a market buy the order size is sent as quote value, price times
                        // amount, in the separate tradeFunds field, while tradeamount stays
                        // empty; price 100 and amount 0.5 send 50.
                        tradeFunds = StrHelper.ToString(price.ToDecimal() * amount.ToDecimal());
                        price = "";
                        break;
                    case "sell_market":
                        type = "market";
                        tradetype = "sell";
                        tradeamount = amount;
                        price = "";
                        break;
                    default:
                        type = "";
                        break;
                }
                var str = coinmexapi.newOrder(symbol, tradetype, type, tradeamount, price, tradeFunds);
                log.Info("coinmex_neworder:" + str);
                // The reply is parsed before the success check, so a reply that is not JSON goes
                // straight to the catch.
                dynamic temp = DynamicJson.Parse(str);
                // Success is judged by the text "true" appearing anywhere in the reply. Only then
                // is orderId read as the returned data.
                if (str.Contains("true"))
                {
                    resu.status = "0";
                    resu.data = temp.orderId.ToString();
                }
                else
                {
                    resu.status = "-1";
                    resu.data = str;
                }

                return resu;
            }
            catch(Exception ee)
            {
                // Any exception gives status "-1" with a fixed error message instead of the
                // exchange reply.
                log.Debug("ibank trade:"+ee.Message);
                resu.status = "-1";
                resu.data = "下单异常！";
                return resu;
            }
        }
    }
}
