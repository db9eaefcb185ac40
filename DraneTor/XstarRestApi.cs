/*
 * Adapts an XStarRestApi client to the IRestApi interface, turning its JSON string replies into
 * the program's model objects and logging failures through NLog instead of throwing. Order book
 * reads go through depth, which looks in a Redis-backed cache for each symbol and side before
 * asking the client and writes fresh replies back. ticker builds on depth by reading the first
 * level of each side. trade and cancel_order forward to the client and map its code field, where
 * "0" means success, into status or result strings. SetKey replaces the client, so it has to run
 * before any request that needs those keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using DraneTor.Entity;
using DraneTor.Common;
using Newtonsoft.Json.Linq;
using PrileDor.Component.Tools;
using PrileDor.Component.Restapi.XStar;

namespace DraneTor
{
    public class XstarRestApi : IRestApi
    {
        //api key
        private XStarRestApi xstar = new XStarRestApi("", "");

        //日志
        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 设置key
        /// </summary>
        /// <param name="sec_key"></param>
        /// <param name="api_key"></param>
        /// <param name="extend1"></param>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            xstar = new XStarRestApi(sec_key, api_key);
        }

        /// <summary>
        /// Returns null both on an exception and when either side has no level, so callers have to
        /// check for null rather than expect zeros.
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
                // Request five levels per side; ticker then reads index 0 of each list, the best
                // entry.
                DepthModel dm = depth(symbol, "5");
                // If either side came back empty, or depth returned null, null is returned.
                if ((dm != null) && (dm.asks.Count > 0) && (dm.bids.Count > 0))
                {
                    // Bids are sorted highest first and asks lowest first, so index 0 is the top
                    // of book on each side.
                    model.buy = StrHelper.ToDouble(dm.bids[0].price.ToString());
                    model.buy_amount = StrHelper.ToDouble(dm.bids[0].amount.ToString());
                    model.sell = StrHelper.ToDouble(dm.asks[0].price.ToString());
                    model.sell_amount = StrHelper.ToDouble(dm.asks[0].amount.ToString());
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed quote looks the same to
                // callers as an empty book.
                log.Error("XStar_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 买卖盘
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel dm = new DepthModel();
                string re = "";
                //买盘
                string path = "xstar_ticker_" + symbol + "_buy";
                // Each side is cached under its own key, for example btc_usdt gives
                // xstar_ticker_btc_usdt_buy and xstar_ticker_btc_usdt_sell, so the two sides are
                // read and refreshed independently.
                var value = RedisCommon.GetDepth(path);
                if (!string.IsNullOrEmpty(value))
                {
                    re = value;
                }
                else
                {
                    // On a cache miss the client is asked for side 0 here and side 1 for asks
                    // below, and the reply is stored before it is checked.
                    re = xstar.getDepth(symbol, 0);
                    //write to cache
                    RedisCommon.SetDepth(path, re);
                }
                // An empty bid reply ends the call with null. The ask side has no such check, so
                // an empty ask reply makes JObject.Parse throw, and the catch then also returns
                // null.
                if (re == "")
                {
                    return null;
                }
                //买盘
                List<bidsmodel> bidlist = new List<bidsmodel>();
                JObject obj = JObject.Parse(re);
                // site is the number of levels kept per side, so "5" becomes Take(5); a
                // non-numeric site throws here and the call returns null.
                int num = Convert.ToInt32(site);
                // A code other than "0" logs the raw reply and returns the partly built model
                // rather than null, with lists this method has not set.
                if (StrHelper.ToString(obj["code"]) == "0")
                {
                    foreach (JToken dr in obj["data"])
                    {
                        bidlist.Add(new bidsmodel() { price = dr["price"].ToString().ToDecimal(), amount = dr["lastQuantity"].ToString().ToDecimal() });
                    }
                    // Levels are collected in reply order and sorted here. For example, prices 9,
                    // 11 and 10 with site "2" keep 11 then 10.
                    dm.bids = bidlist.OrderByDescending(s => s.price).Take(num).ToList();
                }
                else
                {
                    log.Error("xstar_depth:" + re);
                    return dm;
                }

                //卖盘
                string resell = "";
                string pathsell = "xstar_ticker_" + symbol + "_sell";
                var valuesell = RedisCommon.GetDepth(pathsell);
                if (!string.IsNullOrEmpty(valuesell))
                {
                    resell = valuesell;
                }
                else
                {
                    resell = xstar.getDepth(symbol, 1);
                    //write to cache
                    RedisCommon.SetDepth(pathsell, resell);
                }
                JObject objsell = JObject.Parse(resell);
                // If the ask side fails, the bids already set stay in the returned model.
                if (StrHelper.ToString(objsell["code"]) == "0")
                {
                    List<bidsmodel> asklist = new List<bidsmodel>();
                    foreach (JToken dr in objsell["data"])
                    {
                        asklist.Add(new bidsmodel() { price = dr["price"].ToString().ToDecimal(), amount = dr["lastQuantity"].ToString().ToDecimal() });
                    }
                    // Asks are sorted ascending, so the same Take keeps the cheapest levels.
                    dm.asks = asklist.OrderBy(s => s.price).Take(num).ToList();
                }
                else
                {
                    log.Error("xstar_depth:" + resell);
                    return dm;
                }
                return dm;
            }
            catch (Exception ex)
            {
                log.Error("xstar_depth:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 撤销订单
        /// </summary>
        /// <param name="symbol">btc_cny,ltc_btc,eth_btc..</param>
        /// <param name="orderid">序列号</param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel com = new CancelOrderModel();
            try
            {
                // Only the order id is sent to the client.
                var returnvalue = DynamicJson.Parse(xstar.cancelOrder(orderid));
                log.Info("xstar_cancel_order:" + returnvalue.ToString());
                // Success is judged only by code being "0", and it is reported through the strings
                // "true" and "false" rather than a bool.
                if (StrHelper.ToString(returnvalue.code) == "0")
                {
                    com.result = "true";
                    com.order_id = orderid;
                    return com;
                }
                else
                {
                    com.result = "false";
                    com.error = returnvalue.msg.ToString();
                    return com;
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged at Debug level, and the exception text is returned in
                // error.
                log.Debug("xstar_cancel_order" + ex.Message);
                com.result = "false";
                com.error = ex.Message;
                return com;
            }
        }

        /// <summary>
        /// 订单详情
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                OrderInfoModel oim = new OrderInfoModel();
                // Reports status "2" for any order id without calling the client.
                oim.status = "2";
                return oim;
            }
            catch (Exception ex)
            {
                log.Debug("xstar_orderinfo" + ex.Message);
                return null;
            }
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel tm = new TradeModel();
            try
            {
                string dir = "buy";
                // The four accepted types map to a direction plus an order kind: buy and sell give
                // "0", and the _market variants give "1". For example, sell_market calls asks with
                // 1.
                switch (type)
                {
                    case "buy":
                        dir = "buy";
                        type = "0";
                        break;
                    case "sell":
                        dir = "sell";
                        type = "0";
                        break;
                    case "buy_market":
                        dir = "buy";
                        type = "1";
                        break;
                    case "sell_market":
                        dir = "sell";
                        type = "1";
                        break;
                    default:
                        type = "";
                        break;
                }
                // Any other type is rejected before any request is sent.
                if (type == "")
                {
                    tm.status = "-1";
                    tm.data = "参数错误！";
                    return tm;
                }
                log.Info("xstar下单参数->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);
                string re = "";
                if (dir == "buy")
                {
                    re = xstar.bids(symbol, Convert.ToInt32(type), price.ToDecimal(), amount.ToDecimal());
                }
                else
                {
                    re = xstar.asks(symbol, Convert.ToInt32(type), price.ToDecimal(), amount.ToDecimal());
                }
                // An empty reply counts as a failure and is not parsed.
                if (re == "")
                {
                    tm.status = "-1";
                    tm.data = "下单失败！";
                    return tm;
                }
                log.Info("xstar下单:" + re);
                //解析json
                var returnvalue = DynamicJson.Parse(re);
                if (StrHelper.ToString(returnvalue.code) == "0")
                {
                    tm.status = "0";
                    // On success data holds the value read from orderKey.data in the reply.
                    tm.data = returnvalue.orderKey.data.ToString();
                }
                else
                {
                    tm.status = "-1";
                    tm.data = returnvalue.msg.ToString();
                }
                return tm;
            }
            catch (Exception ex)
            {
                // Errors from number conversion, the request or parsing also end up here, coming
                // back as status "-1" with the exception text.
                log.Error("xstar_trade" + ex.Message);
                tm.status = "-1";
                tm.data = ex.Message;
                return tm;
            }
        }

        /// <summary>
        /// *难度
        /// </summary>
        /// <returns></returns>
        public string difficulty()
        {
            // Returns an empty string without calling the client.
            return "";
        }

        /// <summary>
        /// K线数据
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="period"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            // Returns an empty list whatever the arguments.
            return new List<KlineInfo>();
        }

        /// <summary>
        /// 获取余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            // Returns an empty list without querying balances.
            return new List<BalanceInfo>();
        }
        /// <summary>
        /// 当前委托
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Returns an empty list whatever the arguments.
            return new List<OrderListModel>();
        }
    }
}
