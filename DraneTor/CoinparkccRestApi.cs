/*
 * Adapts a Coinpark REST client to the IRestApi interface by turning the client's raw JSON strings
 * into the program's ticker, depth, order, trade and cancel models. SetKey rebuilds the shared
 * client, and every call that reaches the exchange goes through that one instance. ticker is built
 * on depth. depth serves order books from a Redis cache keyed by symbol, and on a miss it fetches
 * 20 levels from the exchange. Failures come back as null or as status and error fields in the
 * returned models, and exceptions are caught and logged. The kline, balance and order-list methods
 * are the exception: they throw NotSupportedException.
 */
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    /// <summary>
    /// coinpark接口
    /// </summary>
    public class CoinparkccRestApi : IRestApi
    {
        /// <summary>
        /// The shared exchange client. SetKey replaces it, and calls made before SetKey use the
        /// instance built here.
        /// </summary>
        private PrileDor.Component.Restapi.Coinpark.CoinparkRestApi coinparkapi = new PrileDor.Component.Restapi.Coinpark.CoinparkRestApi("", "");
        NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only sec_key and api_key reach the new client; extend1 is not used.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            coinparkapi = new PrileDor.Component.Restapi.Coinpark.CoinparkRestApi(sec_key, api_key);
        }

        /// <summary>
        /// 获取行情
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            // Any exception, including one from depth's parsing, is logged and turns into a null
            // result.
            try
            {
                TickerModel t = new TickerModel();
                // Five levels are requested, and each price and amount is read from index 0, the
                // best entry on each side.
                DepthModel d = this.depth(symbol, "5");
                // When the book is missing or a side is empty, null is returned, as on an
                // exception.
                if (d != null && d.asks.Count > 0 && d.bids.Count > 0)
                {
                    // The decimal depth values are turned into text and then parsed to double,
                    // because the ticker model holds doubles.
                    t.buy = StrHelper.ToDouble(d.bids[0].price.ToString());
                    t.buy_amount = StrHelper.ToDouble(d.bids[0].amount.ToString());
                    t.sell = StrHelper.ToDouble(d.asks[0].price.ToString());
                    t.sell_amount = StrHelper.ToDouble(d.asks[0].amount.ToString());
                    
                    return t;
                }
                return null;
            }
            catch (Exception e)
            {
                log.Error("coinpark_ticker"+e.Message);
                return null;
            }
        }
        /// <summary>
        /// 市场深度
        /// </summary>
        /// <param name="symbol">eth_btc</param>
        /// <param name="site">5</param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            // Gets the book from the cache or the exchange, parses it, and returns the top site
            // levels per side. It returns null on a blank response or an exception. It returns a
            // model with unset lists when the JSON has an error property.
            try
            {
                DepthModel m = new DepthModel();
                string res = "";
                // The cache key depends only on symbol, so every depth call for the same symbol
                // shares one cached book whatever its site value.
                string key = "coinpark_ticker_" + symbol;
                var cached = DraneTor.Common.RedisCommon.GetDepth(key);
                // A null or empty cached value counts as a miss and triggers a live fetch.
                if (!string.IsNullOrEmpty(cached))
                {
                    res = cached;
                }
                else
                {
                    // Twenty levels are always fetched and cached, so a later call with any site
                    // up to 20 can be trimmed from the same cached book.
                    res= coinparkapi.getDepth(symbol, "20");
                    DraneTor.Common.RedisCommon.SetDepth(key, res);
                }
                // A blank string from the client or the cache ends the call with null before any
                // JSON parsing.
                if (res == "")
                {
                    return null;
                }
                else
                {
                    JObject ob = JObject.Parse(res);
                    // The response is treated as valid only when it has no top-level error
                    // property; the levels are then read from result.bids and result.asks.
                    if (ob.Property("error") == null)
                    {
                        List<bidsmodel> bid = new List<bidsmodel>();
                        // A non-numeric site makes Convert.ToInt32 throw, which the catch below
                        // turns into null.
                        int num = Convert.ToInt32(site);
                        //买
                        foreach (var item in ob["result"]["bids"])
                        {
                            bid.Add(new bidsmodel() { price = DraneTor.Common.StrHelper.ToDecimal(item["price"].ToString()), amount = DraneTor.Common.StrHelper.ToDecimal(item["volume"].ToString()) });
                        }
                        // Bids are ordered highest price first, so index 0 is the best bid. For
                        // example, 20 cached levels with site "5" leave the five highest bids.
                        m.bids = bid.OrderByDescending(s => s.price).Take(num).ToList();
                        //卖
                        List<bidsmodel> ask = new List<bidsmodel>();
                        foreach (var item in ob["result"]["asks"])
                        {
                            ask.Add(new bidsmodel() { price = DraneTor.Common.StrHelper.ToDecimal(item["price"].ToString()), amount = DraneTor.Common.StrHelper.ToDecimal(item["volume"].ToString()) });
                        }
                        // Asks are ordered lowest price first, so index 0 is the best ask.
                        m.asks = ask.OrderBy(s => s.price).Take(num).ToList();
                        return m;
                    }
                    else
                    {
                        log.Error("coinpark_depth:"+res);
                        // On an error response only the raw text is logged, and the returned
                        // model's bids and asks are left unset.
                        return m;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("coinpark_depth:" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// 查询定单信息
        /// </summary>
        /// <param name="symbol"></param>
        ///<param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // The client's JSON text is wrapped in a dynamic object, so the member reads below
                // are resolved at run time. A missing member throws into the catch.
                var res = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(coinparkapi.orderInfo(orderid));
                log.Info("获取coinpar_orderinfo:" +res.ToString());
                OrderInfoModel o = new OrderInfoModel();
                if (!res.IsDefined("error"))
                {
                    // Only the result of the first command is read.
                    var r = res.result[0].result;
                    o.amount = r.amount.ToString();
                    o.order_id = r.id.ToString();
                    o.deal_amount = r.deal_amount.ToString();
                    // createdAt goes through UnixTimestampToDateTime, so create_date holds a
                    // local-time string, not a number.
                    o.create_date = this.UnixTimestampToDateTime((r.createdAt.ToString()));
                    // avg_price is filled from the order's price field.
                    o.avg_price = r.price.ToString();
                    // The exchange status codes 1 to 6 are mapped to the model's codes: 1→0, 2→1,
                    // 3→2, 4→4, 5→-1, 6→6. Any other value leaves status unset.
                    switch (r.status.ToString())
                    {
                        case "1":
                            o.status = "0";
                            break;
                        case "2":
                            o.status = "1";
                            break;
                        case "3":
                            o.status = "2";
                            break;
                        case "4":
                            o.status = "4";
                            break;
                        case "5":
                            o.status = "-1";
                            break;
                        case "6":
                            o.status = "6";
                            break;
                    }

                    return o;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                // Exceptions here are logged at Debug level, unlike the Error level used by
                // ticker, depth and trade.
                log.Debug("coinpar_orderinfo" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// 交易接口                                                 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel t = new TradeModel();
            try
            {
                // The limit and market variants of each side map to the same code: buy and
                // buy_market become "1", sell and sell_market become "2". Any other type becomes
                // empty and is rejected below without calling the exchange.
                switch (type)
                {
                    case "buy":
                        type = "1";//现价买单
                        break;
                    case "sell":
                        type = "2";//现价卖单 
                        break;
                    case "buy_market":
                        type = "1";//现价买单
                        break;
                    case "sell_market":
                        type = "2";//现价卖单
                        break;
                    default:
                        type = "";
                        break;
                }
                // A rejected type returns status -1 with a parameter-error message.
                if (type == "")
                {
                    t.status = "-1";
                    t.data = "参数错误！";
                    return t;
                }
                log.Info("coinpark下单参数->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);
                // price, amount, symbol and the mapped side are passed to newOrder along with the
                // fixed arguments "2" and "0".
                var res = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(coinparkapi.newOrder(price, amount, symbol, type, "2", "0"));
                log.Info("coinpark下单:" +res.ToString());
                if (!res.IsDefined("error"))
                {
                    t.status = "0";
                    // On success, data holds the result of the first command, the order id.
                    t.data = res.result[0].result.ToString();
                }
                else
                {
                    // Error code 2027 is reported with status 10010 so callers can tell
                    // insufficient balance from other failures, which get -1. Both carry the
                    // exchange's message in data.
                    if (res.error.code.ToString() == "2027")//余额不足错误
                    {
                        t.status = "10010";
                        t.data = res.error.msg.ToString();
                        return t;
                    }
                    else
                    {
                        t.status = "-1";
                        t.data = res.error.msg.ToString();
                        return t;
                    }
                }
                return t;
            }
            catch (Exception e)
            {
                // An exception during mapping, the request or parsing also yields status -1, with
                // the exception message as data.
                log.Error("coinpark_trade"+e.Message);
                t.status = "-1";
                t.data = e.Message;
                return t;
            }
        }
        /// <summary>
        /// 取消委托
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel m = new CancelOrderModel();
            try
            {
                // symbol is not passed on; the cancel request carries only orderid.
                var res = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(coinparkapi.cancel(orderid));
                log.Info("coinpark_cancel_order:" + res.ToString());
                if (!res.IsDefined("error"))
                {
                    // Success is judged only by the absence of an error property, and the caller's
                    // own orderid is echoed back.
                    m.result = "true";
                    m.order_id = orderid;
                }
                else
                {
                    // On failure, or on an exception below, result is "false" and error holds the
                    // exchange or exception message.
                    m.result = "false";
                    m.error = res.error.msg.ToString();
                }
                return m;
            }
            catch (Exception e)
            {
                log.Debug("coinpark_cancel_order" + e.Message);
                m.result = "false";
                m.error = e.Message;
                return m;
            }
        }
        /// <summary>
        /// 未定义的是
        /// </summary>
        /// <returns></returns>
        public string difficulty()
        {
            return "";
        }
        /// <summary>
        /// Converts a Unix timestamp string to a local-time string. A 10-character value is read as
        /// seconds and anything else as milliseconds: "1500000000" adds seconds, while a 13-digit
        /// value adds milliseconds.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dtDateTime = DateTime.MinValue;
            // The epoch is shifted into the machine's local time zone, so the result is local time
            // and not UTC.
            DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                if (timestamp.Length == 10)
                {
                    dtDateTime = startTime.AddSeconds(long.Parse(timestamp));
                }
                else
                {
                    dtDateTime = startTime.AddMilliseconds(long.Parse(timestamp));
                }
            }
            catch (Exception)
            {
                // A value that long.Parse rejects yields the local epoch string instead of an
                // exception.
                return startTime.ToString();
            }
            return dtDateTime.ToString();
        }
        /// <summary>
        /// 获取k线
        /// </summary>
        /// <param name="symbol">btc_usd btc_cny</param>
        /// <param name="period">1min，3min，5min，15min，30min，1day，3day，1hour，2hour，4hour，6hour，12hour，1week</param>
        /// <param name="limit">默认为200，最大2000</param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            // This interface member is not supported for this exchange, so callers get an
            // exception rather than an empty list.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获取钱包余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            // Balance queries are not supported for this exchange and throw, unlike the methods
            // above, which return null or error models.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获取委单列表
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="before">查询该订单号之前（比订单号大）</param>
        /// <param name="after">查询该订单号之后（比订单号小）</param>
        /// <param name="limit">每页查询条数</param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Order listing also throws NotSupportedException, so callers must handle it.
            throw new NotSupportedException();
        }
    }
}
