/*
 * Adapts an exchange REST client to the shared IRestApi contract, turning its raw JSON replies
 * into the program's common models for tickers, order books, orders, balances and candles. Each
 * method calls one method on the wrapped client, parses the reply with DynamicJson, and treats any
 * reply containing the substring "error" as a failure. Failures and exceptions are logged and
 * become null, or a model with a failure status. Order-book replies are also cached through
 * RedisCommon under a per-symbol key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Common;
using NLog;
using DraneTor.Entity;
namespace DraneTor
{
    public class hitbtcRestApi : IRestApi
    {
        /// <summary>
        /// Built with empty credentials so public calls work straight after construction; SetKey
        /// swaps in a keyed client, and every method reads this field at call time.
        /// </summary>
        private PrileDor.Component.Restapi.Hitbtc.HitbtcRestApi hitbtcapi = new PrileDor.Component.Restapi.Hitbtc.HitbtcRestApi("", "", "");
        private Logger log = LogManager.GetCurrentClassLogger();

        public hitbtcRestApi()
        {

        }


        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Replaces the whole client rather than updating it, so all later calls, including
            // public market-data calls, go through the new credentials.
            hitbtcapi = new PrileDor.Component.Restapi.Hitbtc.HitbtcRestApi(sec_key, api_key, extend1);
        }
        public TickerModel ticker(string symbol)
        {
            // Only buy, buy_amount, sell and sell_amount are filled in.
            TickerModel result = new TickerModel();
            try
            {
                // Reads the order book directly, not through the Redis cache that depth uses, and
                // derives the ticker from the top of that book.
                string ret = hitbtcapi.getDepth(symbol);
                // Treats both null and empty replies as no data.
                if (string.IsNullOrEmpty(ret))
                {
                    return null;
                }
                // Parsing happens before the error check, so a reply that is not valid JSON throws
                // here and ends in the catch block, returning null.
                dynamic depth = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {

                    List<bidsmodel> bids = new List<bidsmodel>();
                    // A fixed book size of 20; it plays no part in which entry supplies the ticker
                    // prices.
                    int ticker_size = Convert.ToInt32("20");
                    foreach (var bid in depth.bid)
                    {
                        bids.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(bid.price),
                            amount = StrHelper.ToDecimal(bid.size),
                        });
                    }
                    bids.OrderByDescending(s => s.price).Take(ticker_size).ToList();
                    // Takes price and size from the entry at index 0 of the bid list; an empty bid
                    // side makes this index throw, and the method returns null.
                    result.buy = StrHelper.ToDouble(bids[0].price.ToString());
                    result.buy_amount = StrHelper.ToDouble(bids[0].amount.ToString());
                    List<bidsmodel> asks = new List<bidsmodel>();
                    foreach (var ask in depth.ask)
                    {
                        asks.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(ask.price),
                            amount = StrHelper.ToDecimal(ask.size),
                        });
                    }
                    asks.OrderBy(s => s.price).Take(ticker_size).ToList();
                    // The ask side follows the same rule, reading the entry at index 0.
                    result.sell = StrHelper.ToDouble(asks[0].price.ToString());
                    result.sell_amount = StrHelper.ToDouble(asks[0].amount.ToString());
                    return result;
                }
                else
                {
                    log.Error("hitbtcapi_ticker:" + ret);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("hitbtcapi_ticker:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns both sides of the order book, each trimmed to the number of levels given in
        /// site.
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            DepthModel result = new DepthModel();

            try
            {
                string ret = "";
                // The cache key includes the symbol, so each market has its own cached book.
                string key = "hitbtcapi_depth_" + symbol;
                // A non-empty cached value skips the HTTP call entirely; how long entries live is
                // decided by RedisCommon.
                string depth_hit = Common.RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(depth_hit))
                {
                    ret = depth_hit;
                }
                else
                {
                    ret = hitbtcapi.getDepth(symbol);
                    // Stores the fresh reply before it is checked, so whatever the exchange
                    // returned becomes the cached value for this key.
                    Common.RedisCommon.SetDepth(key, ret);
                }

                // Only the exact empty string is rejected here; other bad replies reach the parser
                // or the "error" check.
                if (ret == "")
                {
                    return null;
                }
                dynamic depth = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {


                    List<bidsmodel> bids = new List<bidsmodel>();
                    // site must be numeric text; something like "abc" makes Convert.ToInt32 throw,
                    // which is caught and gives null.
                    int ticker_size = Convert.ToInt32(site);
                    foreach (var bid in depth.bid)
                    {
                        bids.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(bid.price),
                            amount = StrHelper.ToDecimal(bid.size),
                        });
                    }
                    // Sorting by price, highest first, then taking ticker_size gives the best
                    // bids. For example, with site "2" and bids at 10.1, 10.3 and 10.2, the result
                    // holds 10.3 and 10.2.
                    result.bids = bids.OrderByDescending(s => s.price).Take(ticker_size).ToList();
                    List<bidsmodel> asks = new List<bidsmodel>();
                    foreach (var ask in depth.ask)
                    {
                        asks.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(ask.price),
                            amount = StrHelper.ToDecimal(ask.size),
                        });
                    }
                    // Asks are sorted lowest first, so the cheapest offers are kept. With site "2"
                    // and asks at 10.6, 10.4 and 10.5, the result holds 10.4 and 10.5.
                    result.asks = asks.OrderBy(s => s.price).Take(ticker_size).ToList();
                    return result;

                }
                else
                {
                    log.Error("cointiger_depth:" + ret);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("hitbtcapi_depth:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 下单
        /// </summary>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            // status "0" marks success and "-1" failure; data holds either the order id or the
            // failure text.
            TradeModel result = new TradeModel();
            try
            {
                // Any type other than the four listed cases leaves side at "buy".
                string side = "buy";
                switch (type)
                {
                    case "buy":
                        side = "buy";
                        break;
                    case "sell":
                        side = "sell";
                        break;
                    // Market variants map to the same side as limit orders; price is still passed
                    // to newOrder unchanged.
                    case "buy_market":
                        side = "buy";
                        break;
                    case "sell_market":
                        side = "sell";
                        break;
                }
                // The raw reply is logged before parsing, so even malformed replies are recorded.
                string ret = hitbtcapi.newOrder(symbol, side, price, amount);
                log.Info("hitbtc_neworder:" + ret);
                dynamic dy_trade = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {
                    result.status = "0";
                    // Returns the clientOrderId from the reply; orderinfo and cancel_order take
                    // this id as their orderid argument.
                    result.data = dy_trade.clientOrderId.ToString();
                }
                else
                {
                    result.status = "-1";
                    // On an "error" reply the raw JSON is passed back as data so the caller can
                    // inspect it.
                    result.data = ret;
                }
                return result;
            }
            catch (Exception ex)
            {
                log.Debug("hitbtc_neworder:" + ex.Message);
                result.status = "-1";
                // A fixed message replaces the exception text on exceptions; the exception itself
                // is only logged at Debug level.
                result.data = "下单异常！";
                return result;
            }

        }

        //查询订单详情
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {

            try
            {
                OrderInfoModel orderinfo = new OrderInfoModel();
                // symbol is not used; the lookup goes by order id alone.
                string ret = hitbtcapi.queryOrderId(orderid);
                dynamic dy_orderinfo = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {
                    // The reply is read as an array and only element 0 is used; an empty array
                    // throws on indexing and the method returns null.
                    orderinfo.price = dy_orderinfo[0].price.ToString();
                    orderinfo.amount = dy_orderinfo[0].quantity.ToString();
                    orderinfo.order_id = dy_orderinfo[0].clientOrderId.ToString();
                    // avg_price is copied from the order price, not computed from fills.
                    orderinfo.avg_price = dy_orderinfo[0].price.ToString();
                    orderinfo.deal_amount = dy_orderinfo[0].cumQuantity.ToString();
                    orderinfo.create_date = dy_orderinfo[0].createdAt.ToString();
                    // Maps exchange status strings to codes: new to "0", partiallyFilled to "1",
                    // filled to "2", canceled to "-1". Any other status leaves status at the
                    // model's initial value.
                    switch (dy_orderinfo[0].status.ToString())
                    {
                        case "new":
                            orderinfo.status = "0";
                            break;
                        case "partiallyFilled":
                            orderinfo.status = "1";
                            break;
                        case "filled":
                            orderinfo.status = "2";
                            break;
                        case "canceled":
                            orderinfo.status = "-1";
                            break;
                    }
                    return orderinfo;
                }
                else
                {
                    log.Info("hitbtc_neworder:" + ret);
                    return null;
                }
            }
            catch (Exception ex)
            {

                log.Debug("hitbtc_neworder:" + ex.Message);
                return null;
            }
        }
        //取消订单
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel result = new CancelOrderModel();
            try
            {
                // Cancels by order id only; symbol is not sent.
                string ret = hitbtcapi.cancel(orderid);
                dynamic m = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {
                    result.result = "true";
                    // Echoes the caller's id instead of reading one from the reply.
                    result.order_id = orderid;
                    return result;
                }
                else
                {
                    result.result = "false";
                    result.error = ret;
                    return result;
                }
            }
            catch (Exception ex)
            {
                log.Debug("hitbtc_cancel_order" + ex.Message);
                result.result = "false";
                // On exceptions the error field carries the exception message, while an "error"
                // reply puts the raw JSON there instead.
                result.error = ex.Message;
                return result;
            }

        }
        //查询余额
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> result = new List<BalanceInfo>();
                string ret = hitbtcapi.getBalance();
                dynamic dy_balance = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {

                    // Each array element is one currency: available becomes balance and reserved
                    // becomes frozen.
                    foreach (var item in dy_balance)
                    {
                        result.Add(new BalanceInfo()
                        {
                            symbol = item.currency,
                            balance = StrHelper.ToDecimal(item.available),
                            frozen = StrHelper.ToDecimal(item.reserved)
                        });
                    }
                    // Currencies whose amounts are zero are still included; no filtering is done.
                    return result;
                }
                else
                {
                    log.Error("cointiger_get_balance:" + ret);
                    return null;
                }

            }
            catch (Exception ex)
            {
                log.Error("cointiger_get_balance:" + ex.Message);
                return null;
            }
        }
        //获取k线线

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> result = new List<KlineInfo>();
                // period and limit are passed through unchanged to the client.
                string ret = hitbtcapi.getkline(symbol, period, limit);
                dynamic dy_ret = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))

                {
                    foreach (var item in dy_ret)
                    {
                        // Field names are remapped: max to high, min to low, volume to vol, and
                        // volumeQuote to amount.
                        result.Add(new KlineInfo()
                        {
                            open = StrHelper.ToDecimal(item.open.ToString()),
                            close = StrHelper.ToDecimal(item.close.ToString()),
                            high = StrHelper.ToDecimal(item.max.ToString()),
                            low = StrHelper.ToDecimal(item.min.ToString()),
                            vol = StrHelper.ToDecimal(item.volume.ToString()),
                            amount = StrHelper.ToDecimal(item.volumeQuote.ToString()),
                        });
                    }
                    return result;
                }
                else
                {
                    log.Error("hitbtc_get_lineinfo:" + ret);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("cointiger_get_lineinfo:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <param name="timeStamp">Unix时间戳格式</param>
        /// <returns>C#格式时间</returns>
        public static DateTime GetTime(string timeStamp)
        {
            // The 1970-01-01 epoch is moved to local time first, so the result is a local time.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending four zeros multiplies the value by 10000, turning milliseconds into
            // 100-nanosecond ticks. For example, "1500" becomes 15000000 ticks, which is 1.5
            // seconds after the epoch. Non-numeric input makes long.Parse throw.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime targetDt = dtStart.Add(toNow);
            return targetDt;
        }

        //获取订单列表
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {

            try
            {
                List<OrderListModel> result = new List<OrderListModel>();
                OrderListModel orderinfo = new OrderListModel();
                // Only symbol is sent to the client.
                string ret = hitbtcapi.queryOrder(symbol);
                dynamic dy_orderinfo = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                if (!ret.Contains("error"))
                {
                    foreach (var item in dy_orderinfo)
                    {
                        // A fresh model is made for each item so that every list entry is a
                        // separate object.
                        orderinfo = new OrderListModel();
                        orderinfo.price = item.price.ToString();
                        orderinfo.amount = item.quantity.ToString();
                        orderinfo.order_id = item.clientOrderId.ToString();
                        orderinfo.deal_amount = item.cumQuantity.ToString();
                        orderinfo.create_date = item.createdAt.ToString();
                        // Uses the same status mapping as orderinfo; avg_price is not set for list
                        // entries.
                        switch (item.status.ToString())
                        {
                            case "new":
                                orderinfo.status = "0";
                                break;
                            case "partiallyFilled":
                                orderinfo.status = "1";
                                break;
                            case "filled":
                                orderinfo.status = "2";
                                break;
                            case "canceled":
                                orderinfo.status = "-1";
                                break;
                        }
                        result.Add(orderinfo);
                    }
                    return result;
                }
                else
                {
                    log.Debug("cointiger_orderinfo:" + ret);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("cointiger_orderinfo:" + ex.Message);
                return null;
            }
        }

        public string difficulty()
        {
            // Always returns an empty string.
            return "";
        }
    }
}
