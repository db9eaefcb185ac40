/*
 * Adapts the PrileDor Poloniex client to the IRestApi interface. Each method calls one client
 * method, parses the JSON reply with Newtonsoft or DynamicJson, and maps it into the project's
 * entity models. The one shared client starts with empty keys and is replaced by SetKey, so
 * account calls (trade, orderinfo, cancel_order, get_balance) should come after SetKey. ticker and
 * depth read the order book, and depth also caches the raw reply in Redis per symbol. Caught
 * failures are logged through NLog; most methods then return null, while trade and cancel_order
 * return a model marked as failed.
 */
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Common;
using PrileDor.Component.Restapi.BasicManage;
using NLog;

namespace DraneTor
{
    public class PoloniexRestApi : IRestApi
    {
        /// <summary>
        /// poloniex的实体
        /// </summary>
        PrileDor.Component.Restapi.PoloNiex.PoloNiexRestApi poloapi = new PrileDor.Component.Restapi.PoloNiex.PoloNiexRestApi("", "");

        /// <summary>
        /// 日志对象
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 设置密钥
        /// </summary>
        /// <param name="sec_key">私密key或密码</param>
        /// <param name="api_key">api_key</param>
        /// <param name="extend1">扩展字段</param>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Replaces the whole client rather than changing the existing one, so every later call
            // on this instance signs with the new keys.
            this.poloapi = new PrileDor.Component.Restapi.PoloNiex.PoloNiexRestApi(sec_key, api_key);
        }

        /// <summary>
        /// 获取ticker行情
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel ticker = new TickerModel();
                // Asks for 20 levels per side and, unlike depth, goes straight to the exchange
                // without using the Redis cache.
                var json = poloapi.getOrderBook(symbol, "20");
                JObject book = JObject.Parse(json);
                List<bidsmodel> bidsmodel = new List<bidsmodel>();
                int site = Convert.ToInt32("20");
                foreach (var item in book["bids"])
                {
                    bidsmodel.Add(new bidsmodel
                    {
                        price = item[0].ToString().ToDecimal(),
                        amount = item[1].ToString().ToDecimal()
                    });
                }
                bidsmodel.OrderByDescending(s => s.price).Take(site).ToList();
                // buy comes from the first bid in the order the reply lists them. An empty bids
                // array makes the index throw, and the catch returns null. Values go from decimal
                // to string to double.
                ticker.buy = bidsmodel[0].price.ToString().ToDouble();
                ticker.buy_amount = bidsmodel[0].amount.ToString().ToDouble();

                List<bidsmodel> asksmodel = new List<bidsmodel>();
                foreach (var item in book["asks"])
                {
                    asksmodel.Add(new bidsmodel
                    {
                        price = item[0].ToString().ToDecimal(),
                        amount = item[1].ToString().ToDecimal()
                    });
                }
                asksmodel.OrderBy(s => s.price).Take(site).ToList();
                // sell comes from the first ask in reply order. An empty asks array throws the
                // same way and also ends in null.
                ticker.sell = asksmodel[0].price.ToString().ToDouble();
                ticker.sell_amount = asksmodel[0].amount.ToString().ToDouble();

                return ticker;
            }
            catch (Exception ex)
            {
                log.Error("poloniex_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取market深度
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="site">显示深度条数</param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
               
                DepthModel depth = new DepthModel();
                var json = "";
                // One cache entry per symbol, so symbol X gives the key poloniexapi_depth_X. The
                // entry always holds the 20-level reply, whatever site is.
                var key = "poloniexapi_depth_" + symbol;
                string val = RedisCommon.GetDepth(key);
                // A non-empty cached value is used as is and no request is made.
                if (!string.IsNullOrEmpty(val))
                {
                    json = val;
                }
                else
                {
                    json = poloapi.getOrderBook(symbol, "20");
                    RedisCommon.SetDepth(key, json);
                }
              
                // An empty reply from the exchange returns null before parsing. It has already
                // been written to the cache, and the cache check above treats an empty value as a miss.
                if (json == "")
                {
                    return null;
                }
                JObject book = JObject.Parse(json);
                List<bidsmodel> bidsmodel = new List<bidsmodel>();
                // site must be numeric: "abc" throws and the method returns null. With site "5"
                // and 20 bids, only the 5 highest bids are returned. A site larger than a side's
                // entry count returns every entry of that side.
                int num = Convert.ToInt32(site);
                foreach (var item in book["bids"])
                {
                    bidsmodel.Add(new bidsmodel
                    {
                        price = item[0].ToString().ToDecimal(),
                        amount = item[1].ToString().ToDecimal()
                    });
                }
                // Bids are sorted highest price first and asks lowest first, so index 0 of each
                // side is the price closest to the other side.
                depth.bids = bidsmodel.OrderByDescending(s => s.price).Take(num).ToList();

                List<bidsmodel> asksmodel = new List<bidsmodel>();
                foreach (var item in book["asks"])
                {
                    asksmodel.Add(new bidsmodel
                    {
                        price = item[0].ToString().ToDecimal(),
                        amount = item[1].ToString().ToDecimal()
                    });
                }
                depth.asks = asksmodel.OrderBy(s => s.price).Take(num).ToList();

                return depth;
            }
            catch (Exception ex)
            {
                log.Error("poloniexapi_depth_:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 委托交易
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="type">order_type 买，卖类型：buy/sell</param>
        /// <param name="price">price   委托价格</param>
        /// <param name="amount">amount  委托数量</param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // remoteType is the value sent to the client. The market variants map to the same
                // plain buy or sell, so buy_market and buy send identical requests with the given
                // price.
                var remoteType = "buy";
                var order_type = type;
                switch (order_type)
                {
                    case "buy":
                        order_type = "buy";
                        remoteType = "buy";
                        break;
                    case "sell":
                        order_type = "sell";
                        remoteType = "sell";
                        break;
                    case "buy_market":
                        order_type = "buy";
                        remoteType = "buy";
                        break;
                    case "sell_market":
                        order_type = "sell";
                        remoteType = "sell";
                        break;
                    default:
                        // This is thrown inside the try, so an unknown type comes back as status
                        // -1 with the generic message rather than as an exception.
                        throw new ArgumentException("unknown order type: " + type);
                }

                var res = poloapi.newOrder(remoteType, symbol, price, amount);
                log.Info("poloniex_neworder:" + res);
                dynamic json = DynamicJson.Parse(res);
                // Success is decided by searching the serialized reply for the text error. Status
                // 0 carries orderNumber in data; status -1 carries the reply's error field.
                if (!Convert.ToString(json).Contains("error"))
                {
                    model.status = "0";
                    model.data = json.orderNumber.ToString();
                }
                else
                {
                    model.status = "-1";
                    model.data = json.error.ToString();
                }

                return model;
            }
            catch (Exception ex)
            {
                // Parse and request failures are logged at Debug level and return status -1 with a
                // fixed message, so the underlying reason appears only in the log.
                log.Debug("poloniex trade:" + ex.Message);
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="orderid">orderid</param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // Trades are looked up by order id alone; symbol is used only for the open-orders
                // request below.
                var json = poloapi.getOrderTrades(orderid);
                dynamic j = DynamicJson.Parse(json);
                log.Info("获取poloniex_orderinfo:"+j.ToString());
                OrderInfoModel orderInfo = new OrderInfoModel();
                //正确
                if (!Convert.ToString(j).Contains("error"))
                {
                    // price and avg_price are both read from rate, and amount and deal_amount both
                    // from amount, directly on the parsed reply object.
                    orderInfo.price = j.rate.ToString();
                    orderInfo.amount = j.amount.ToString();
                    orderInfo.order_id = orderid;
                    orderInfo.avg_price = j.rate.ToString();//成交均价
                    orderInfo.deal_amount = j.amount.ToString();//成交数量
                    orderInfo.create_date = "";//下单时间
                    // The order has trades: still among the open orders it is partly filled, gone
                    // from them it is filled.
                    var open = JArray.Parse(poloapi.getOpenOrders(symbol)).Any(o => o["orderNumber"].ToString() == orderid);
                    switch (open ? "1" : "2")
                    {
                        // -1已撤销  0未成交  1部分成交  2完全成交
                        case "0":
                            orderInfo.status = "0";
                            break;
                        case "2":
                            orderInfo.status = "2";
                            break;
                        case "1":
                            orderInfo.status = "1";
                            break;
                        case "-1":
                            orderInfo.status = "-1";
                            break;
                    }
                    return orderInfo;
                }
                //错误
                log.Info("获取poloniex_orderinfo:"+ j.ToString());
                // An error reply is logged and returns null, the same as an exception, so callers
                // cannot tell the two apart.
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("获取poloniex_orderinfo" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="orderid">订单ID</param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                // Only orderid is sent to the client; symbol plays no part in cancelling.
                var result = poloapi.cancelOrder(orderid);
                dynamic json = DynamicJson.Parse(result);
                log.Info("poloniex_cancel_order:" + json.ToString());
                // Uses the same text search for error as trade. The result is the string "true" or
                // "false", not a bool.
                if (!Convert.ToString(json).Contains("error"))
                {
                    model.result = "true";
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    model.error = json.error.ToString();
                    return model;
                }

            }
            catch (Exception ex)
            {
                log.Debug("poloniex_cancel_order" + ex.Message);
                model.result = "false";
                // Unlike trade, the exception message is passed back to the caller in error.
                model.error = ex.Message;
                return model;
            }
        }

        /// <summary>
        /// 查询账户余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                var json = poloapi.getCompleteBalances();
                JObject balances = JObject.Parse(json);
                // The reply is parsed before the error check. Invalid JSON therefore goes to the
                // catch and returns null, while a JSON reply containing error returns an empty
                // list.
                if (!Convert.ToString(json).Contains("error"))
                {
                    foreach (KeyValuePair<string, JToken> item in balances)
                    {
                        // Each value is an object holding available and onOrders. available
                        // becomes balance, onOrders becomes frozen, and the currency key is
                        // upper-cased.
                        dynamic j = DynamicJson.Parse(item.Value.ToString());
                        list.Add(new BalanceInfo()
                        {
                            symbol = item.Key.ToString().ToUpper(),
                            balance = Common.StrHelper.ToDecimal(j.available.ToString()),
                            frozen = Common.StrHelper.ToDecimal(j.onOrders.ToString())
                        });
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error("atthree_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 查询K线趋势
        /// </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="period">周期（秒）：300 900 1800 7200 14400 86400</param>
        /// <param name="limit">返回个数：</param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();
                // The reply is keyed by each candle's start time in seconds.
                var json = poloapi.getKline(symbol, period, limit);
                //{"1511884500":{"date":1511884500,"high":0.068,"low":0.0678,"open":0.068,"close":0.068,"volume":0,"quoteVolume":0,"weightedAverage":0}
                JObject candles = JObject.Parse(json);
                // The list keeps the key order of the reply, one entry per candle.
                foreach (KeyValuePair<string, JToken> item in candles)
                {
                    dynamic j = DynamicJson.Parse(item.Value.ToString());
                    list.Add(new KlineInfo()
                    {
                        id = Convert.ToInt32(j.date.ToString()),
                        open = Common.StrHelper.ToDecimal(j.open.ToString()),
                        close = Common.StrHelper.ToDecimal(j.close.ToString()),
                        low = Common.StrHelper.ToDecimal(j.low.ToString()),
                        high = Common.StrHelper.ToDecimal(j.high.ToString()),
                        vol = Common.StrHelper.ToDecimal(j.volume.ToString()),
                        amount = Common.StrHelper.ToDecimal(j.quoteVolume.ToString()),
                    });
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error("poloniex_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Callers get a NotSupportedException here instead of null, so they must catch it
            // themselves.
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}
