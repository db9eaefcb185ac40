/*
 * Wraps the BXRestApi client behind the IRestApi interface: it cancels orders with retries,
 * reports an order's status by searching the open buy and sell order lists, reads the best bid and
 * ask through a Redis cache, places trades, and parses balances. SetKey should run before any
 * account call, because the default client is built with empty keys. Results come back as model
 * objects whose status and result fields are string codes. Most failures are logged and then
 * returned as null. The depth, difficulty, kline and order-list members return null.
 */
using PrileDor.Component.Restapi.BX;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public class BxRestApi : IRestApi
    {
        /// <summary>
        /// Built with empty keys until SetKey replaces it, so account calls made before SetKey go
        /// out without credentials.
        /// </summary>
        private BXRestApi bxapi = new BXRestApi("", "");
        Logger log = LogManager.GetCurrentClassLogger();
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // Replaces the whole client; extend1 is not used.
            bxapi = new BXRestApi(sec_key, api_key);
        }

        /// <summary>
        /// Returns result "true" and order_id "-1" on success. orderinfo treats order_id "-1" as
        /// its own status code.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel info = new CancelOrderModel();
            try
            {
                var json = DynamicJson.Parse(bxapi.cancelOrder(symbol, orderid));
                log.Info("bx_cancel_order:"+json.ToString());
                // The success flag is compared through its string form, so a boolean true prints
                // as "True".
                if (json.success.ToString() == "True")
                {
                    info.result = "true";
                    info.order_id = "-1";
                    return info;
                }
                else
                {
                    // After a failed first attempt, up to 20 more cancels are tried one second
                    // apart. A complete failure blocks the caller for about 20 seconds.
                    for (int i = 0; i < 20; i++)
                    {
                        json = DynamicJson.Parse(bxapi.cancelOrder(symbol, orderid));
                        if (json.success.ToString() == "True")
                        {
                            info.result = "true";
                            info.order_id = "-1";
                            return info;
                        }
                        // The sleep also runs after the last failed retry, before the error is
                        // reported.
                        System.Threading.Thread.Sleep(1000);
                    }
                    info.result = "false";
                    // The error text comes from the last retry's response, not the first.
                    info.error = json.error.ToString();
                }
                return info;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing success or error property, becomes result
                // "false" with the exception message.
                log.Debug("bx_cancel_order"+ex.Message);
                info.result = "false";
                info.error = ex.Message;
                return info;
            }
        }
        
        /// <summary>
        /// 获取订单详细信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // The status is derived only from the open buy and sell order lists: an order that
                // no longer appears there is reported as status "2".
                log.Info("bx->orderinfo:" + symbol + "," + orderid);
                var json_buy = DynamicJson.Parse(bxapi.getorders(symbol, "buy"));
                var json_sell = DynamicJson.Parse(bxapi.getorders(symbol, "sell"));
                log.Info("bx->rest:" + json_buy.ToString());
                log.Info("bx->sellrest:" + json_sell.ToString());
                OrderInfoModel info = new OrderInfoModel();
                // The code goes on when either list call succeeded. If one failed, reading its
                // orders property may throw and lead to the catch, which returns null.
                if (json_buy.success.ToString() == "True" || json_sell.success.ToString() == "True")
                {
                    info.flag = "1";
                    info.deal_amount = "0";
                    info.order_id = orderid;
                    // "0" and "-1" are handled as sentinel ids without a lookup: "0" maps to
                    // status "2" and "-1" maps to status "-1".
                    if (orderid == "0")
                    {
                        info.status = "2";
                        return info;
                    }
                    else if (orderid == "-1")
                    {
                        info.status = "-1";
                        return info;
                    }
                    else
                    {
                        var result_buy = DynamicJson.Parse(json_buy.orders.ToString());
                        // The parsed order array is cast to orders[] so it can be filtered by
                        // order_id with LINQ.
                        int b = ((orders[])result_buy).Where(s => s.order_id == orderid).Count();
                        var result_sell = DynamicJson.Parse(json_sell.orders.ToString());
                        int s_ = ((orders[])result_sell).Where(s => s.order_id == orderid).Count();
                        log.Info("bx->count:"+b);
                        log.Info("bx->sellcount:" + s_);
                        // An id in neither list gives status "2" with deal_amount "0".
                        if (b == 0 && s_ == 0)
                        {
                            info.status = "2";
                            return info;
                        }
                        if (b > 0)
                        {
                            var _order = ((orders[])result_buy).Where(s => s.order_id == orderid).First();
                            log.Info("bx->orderdata:" + JsonConvert.SerializeObject(_order));
                            info.deal_amount = _order.amount.ToString();
                        }
                        // If the id appears in both lists, the sell order's amount overwrites the
                        // buy order's amount.
                        if (s_ > 0)
                        {
                            var _order = ((orders[])result_sell).Where(s => s.order_id == orderid).FirstOrDefault();
                            info.deal_amount = _order.amount.ToString();
                        }
                        // Status "0" means the order is still open. deal_amount holds the order's
                        // amount field.
                        info.status = "0";
                        return info;
                    }
                }
                else
                {
                    // Only the buy response is logged, even when both calls failed.
                    log.Error("bx_orderinfo:" + json_buy.ToString());
                    return null;
                }

            }
            catch (Exception ex)
            {
                log.Debug("bx_orderinfo:" + ex.Message);
                return null;
            }
        }

        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel info = new TickerModel();
                // Redis is checked first under "bx_ticker_" plus the symbol. On a miss, the
                // freshly read ticker is stored there.
                string key = "bx_ticker_" + symbol;
                var _rec_info = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(_rec_info))
                {
                    info = JsonConvert.DeserializeObject<TickerModel>(_rec_info);
                    return info;
                }
                else
                {
                    var book = bxapi.orderbook(symbol);
                    var json = DynamicJson.Parse(book);
                    // Each book level is read as [price, amount]. For example, bids [[100.5, 2]]
                    // gives buy 100.5 and buy_amount 2. An empty side throws, and the method
                    // returns null.
                    info.buy = Convert.ToDouble(json.bids[0][0].ToString());
                    info.buy_amount = Convert.ToDouble(json.bids[0][1].ToString());
                    info.sell = Convert.ToDouble(json.asks[0][0].ToString());
                    info.sell_amount = Convert.ToDouble(json.asks[0][1].ToString());
                    string ss = JsonConvert.SerializeObject(info);
                    RedisCommon.SetDepth(key, ss);
                    return info;
                }

            }
            catch (Exception ex)
            {
                log.Error("bx_ticker"+ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Not implemented; always returns null.
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            return null;
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            try
            {
                TradeModel info = new TradeModel();
                // The market variants map to the same side as the limit types, so every order is
                // sent with the given price. Any other type returns status "-1".
                switch (type)
                {
                    case "buy":
                        type = "buy";
                        break;
                    case "sell":
                        type = "sell";
                        break;
                    case "buy_market":
                        type = "buy";
                        break;
                    case "sell_market":
                        type = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }

                if (type == "")
                {
                    info.status = "-1";
                    info.data = "参数错误！";
                    return info;
                }
                // For a buy, the quantity becomes the total cost. For example, price "10" and
                // amount "3" send 30. A sell sends the amount itself. Non-numeric strings throw,
                // and the method returns null.
                decimal _amount = Convert.ToDecimal(price) * Convert.ToDecimal(amount);
                if (type == "sell")
                {
                    _amount = Convert.ToDecimal(amount);
                }
                log.Info("bx下单参数->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);
                var json = DynamicJson.Parse(bxapi.trade(symbol, type, price, _amount.ToString()));
                
                log.Info("bx下单:" + json.ToString());
                if (json.success.ToString() == "True")
                {
                    // On success, data carries the exchange order id that orderinfo and
                    // cancel_order use later.
                    info.status = "0";
                    info.data = json.order_id.ToString();
                }
                else
                {
                    string _error = json.error.ToString();
                    // An error text containing this phrase is reported as status "10010" so
                    // callers can tell it apart from other errors, which get "-1".
                    if (_error.Contains("Amount entered in more than your"))
                    {
                        info.status = "10010";
                        info.data = json.error.ToString();
                        return info;
                    }
                    info.status = "-1";
                    info.data = json.error.ToString();
                }
                return info;
            }
            catch (Exception ex)
            {
                log.Debug("bx:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Not implemented; always returns null.
        /// </summary>
        public string difficulty()
        {
            return null;
        }

        /// <summary>
        /// Not implemented; always returns null.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            return null;
        }

        /// <summary>
        /// 获取用户资产
        /// </summary>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> info = new List<BalanceInfo>();
                string result = bxapi.balance();
                // An empty response returns null rather than an empty list.
                if (result == "") return null;
                JObject json = JObject.Parse(result);
                if ((bool)json["success"])
                {
                    // Each property of "balance" is one currency. Its name is upper-cased, so
                    // "thb" becomes "THB". "available" fills balance, and "withdrawals" fills
                    // frozen.
                    foreach (var item in json["balance"])
                    {
                        string key = ((Newtonsoft.Json.Linq.JProperty)(item)).Name;
                        var value = ((Newtonsoft.Json.Linq.JProperty)(item)).Value;
                        info.Add(new BalanceInfo()
                        {
                            symbol = key.ToUpper(),
                            balance = Common.StrHelper.ToDecimal(value["available"].ToString()),
                            frozen = Common.StrHelper.ToDecimal(value["withdrawals"].ToString())
                        });
                    }
                    return info;
                }
                else
                {
                    // A response whose success flag is false is logged in full and returns null.
                    log.Error("bx_get_balance:" + result);
                    return null;
                }

            }
            catch (Exception ex)
            {
                log.Error("bx_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Not implemented; always returns null.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            return null;
        }
    }


}
