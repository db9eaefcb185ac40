/*
 * Adapts one exchange's REST client to the IRestApi interface, turning its JSON replies into the
 * shared ticker, depth, trade, order and cancel models. Each method calls the single IQuantRestApi
 * field, which SetKey must replace with a keyed client before any signed call. Failures come back
 * as null or as models flagged with "-1"/"false", and exceptions are logged rather than thrown.
 * Depth reads go through RedisCommon first, and an order-book fetch is stored there on a miss.
 * Balance, kline, order-list and difficulty calls are not supported.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.IQuant;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    /// <summary>
    /// <br>for : RestApi服务对接IQuantex交易所接口.</br>
    /// </summary>
    public class IQuantRestapi : IRestApi
    {
        /// <summary>
        /// Starts with empty keys, so calls before SetKey go out unauthenticated.
        /// </summary>
        private IQuantRestApi IQuantapi = new IQuantRestApi("", "");
        private Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaces the whole client; extend1 is accepted only to fit the interface and is ignored.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            IQuantapi = new IQuantRestApi(sec_key, api_key);
        }
        public TickerModel ticker(string symbol)
        {
            try
            {
                var model = new TickerModel();
                // The price is read from the order-book (entrusted record) reply, so best bid and
                // ask come from the same call depth uses.
                string result = IQuantapi.getentrustedRecord(symbol);
                var r = DynamicJson.Parse(result);
                if (r.success)//成功
                {
                    // Takes the first entry of each side exactly as the exchange returns it;
                    // unlike depth, nothing is sorted here.
                    model.buy = StrHelper.ToDouble(r.data.buyOrderList[0].price.ToString());
                    model.buy_amount = StrHelper.ToDouble(r.data.buyOrderList[0].num.ToString());
                    model.sell = StrHelper.ToDouble(r.data.sellOrderList[0].price.ToString());
                    model.sell_amount = StrHelper.ToDouble(r.data.sellOrderList[0].num.ToString());
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including a reply missing these fields, is logged and turned into
                // null.
                log.Error("IQuantapi_ticker" + ex.Message);
                return null;
            }
        }

        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel result = new DepthModel();
                string deep = "";
                // The key uses the "iquant_ticker_" prefix even though it holds order-book JSON;
                // other readers of this cache must use the same key.
                string Cachekey = "iquant_ticker_" + symbol;
                // A cached value skips the network call entirely, so how fresh it is depends on
                // RedisCommon's expiry.
                var redisdepth = RedisCommon.GetDepth(Cachekey);
                if (!string.IsNullOrEmpty(redisdepth))
                {
                    deep = redisdepth;
                }
                else
                {
                    deep = IQuantapi.getentrustedRecord(symbol);
                    // Whatever came back is cached, including an unsuccessful reply.
                    RedisCommon.SetDepth(Cachekey, deep);
                }

                // An empty string, from the cache miss path or the client, means no data and
                // returns null.
                if (deep == "")
                {
                    return null;
                }
                var djson = JObject.Parse(deep);
                // When success is false, the method logs the reply and returns an empty
                // DepthModel, not null, so callers can tell it apart from an exception.
                if ((bool)djson["success"])
                {
                    List<bidsmodel> bids = new List<bidsmodel>();//买单
                    ///具体张数
                    int site_num = Convert.ToInt32(site);
                    foreach (var item in djson["data"]["buyOrderList"])
                    {
                        bids.Add(new bidsmodel() { price = StrHelper.ToDecimal(item["price"].ToString()), amount = StrHelper.ToDecimal(item["num"].ToString()) });
                    }
                    // Best bids are highest prices first, e.g. site "2" with bids 10, 12, 11 keeps
                    // 12 then 11; a site of 0 or less yields an empty list.
                    result.bids = bids.OrderByDescending(s => s.price).Take(site_num).ToList();//买 


                    List<bidsmodel> asks = new List<bidsmodel>();//卖方
                    foreach (var item in djson["data"]["sellOrderList"])
                    {
                        asks.Add(new bidsmodel() { price = StrHelper.ToDecimal(item["price"].ToString()), amount = StrHelper.ToDecimal(item["num"].ToString()) });
                    }
                    // Asks are ordered lowest first, so both sides start at the spread.
                    result.asks = asks.OrderBy(s => s.price).Take(site_num).ToList();//卖   
                    return result;
                }
                else
                {
                    log.Error("iquant_depth:" + deep);
                    return result;
                }
            }
            catch (Exception ex)
            {
                log.Error("iquant_depth:" + ex.Message);
                return null;
            }
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // The market variants collapse to plain buy and sell and are still sent with the
                // given price, so the exchange sees them like limit orders.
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
                // Unknown types return "-1" before any request is sent.
                if (type == "")
                {
                    model.status = "-1";
                    model.data = "参数错误！";
                    return model;
                }
                #region 交易
                // Converts the shared pair format to the exchange's, e.g. "btc_usdt" becomes
                // "btc/usdt".
                string pairName = symbol.Replace('_', '/');

                log.Info("IQuantapi下单参数->symbol:" + pairName + ",type:" + type + ",price:" + price + ",amount:" + amount);
                string r = IQuantapi.submitOrder(price, amount, type, pairName);
                log.Info("IQuantapi下单:" + r);
                // An empty reply is treated as a failed request rather than parsed.
                if (r == "")
                {
                    model.status = "-1";
                    model.data = "下单请求失败！";
                    return model;
                }
                var j = DynamicJson.Parse(r);
                if (j.success)
                {
                    string orderid = j.data.ToString();//交易返回的ID
                    // Success on submit alone is not enough; a follow-up status query must also
                    // succeed before status "0" is returned with the order id.
                    j = DynamicJson.Parse(IQuantapi.getOrderStatus(orderid));//状态
                    if (!j.success)
                    {
                        model.status = "-1";
                        model.data = j.msg.ToString();
                        return model;
                    }
                    else
                    {
                        model.status = "0";
                        model.data = orderid;
                        return model;
                    }
                }
                else
                {
                    model.status = "-1";
                    model.data = j.msg.ToString();
                    return model;
                }

                #endregion
            }
            catch (Exception ex)
            {
                log.Error("IQuantapi_trade" + ex.Message);
                model.status = "-1";
                model.data = ex.Message;
                return model;
            }
        }

        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var r = DynamicJson.Parse(IQuantapi.getOrderStatus(orderid));
                log.Info("获取IQuantapi_orderinfo:" + r.ToString());

                OrderInfoModel model = new OrderInfoModel();
                if (r.success)
                {
                    var data = r.data;
                    model.amount = data.num.ToString();
                    model.order_id = orderid;
                    model.price = data.price.ToString();
                    model.deal_amount = data.tradeNum.ToString();
                    // No separate average fill price is read, so avg_price repeats the order
                    // price.
                    model.avg_price = data.price.ToString();
                    // Status comes from the reply's msg text: unfilled maps to "0", partially
                    // filled to "1", fully filled to "2", cancelled to "-1". Any other text leaves
                    // status at the model's default.
                    switch (r.msg.ToString())
                    {
                        case "未成交":
                            model.status = "0";
                            break;
                        case "部分成交"://已经有部分申报数量被撮合成功
                            model.status = "1";
                            break;
                        case "已完全成交":
                            model.status = "2";
                            break;
                        case "已撤销"://撤单操作成功
                            model.status = "-1";
                            break;
                    }
                    return model; ;
                }
                else
                {
                    return null;//获取订单状态失败！
                }

            }
            catch (Exception ex)
            {
                // Logged at Debug, unlike the Error level used by ticker and depth.
                log.Debug("IQuantapi__orderinfo" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unsupported members throw NotSupportedException instead of returning an empty result.
        /// </summary>
        public string difficulty()
        {
            throw new NotSupportedException();
        }

        public List<BalanceInfo> get_balance()
        {
            throw new NotSupportedException();
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            throw new NotSupportedException();
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                // The order status is queried first; if that query fails, no cancel is sent and
                // the status message becomes the error.
                var s = DynamicJson.Parse(IQuantapi.getOrderStatus(orderid));
                if (!s.success)//该申报单已撤销
                {
                    model.result = "false";
                    model.error = s.msg.ToString();
                    return model;
                }
                s = DynamicJson.Parse(IQuantapi.iqtexCancelOrder(orderid));
                log.Info("IQuantapi_cancel_order:" + s.ToString());
                // Results are the strings "true" and "false", and order_id is set only on success.
                if (s.success)
                {
                    model.result = "true";
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    model.error = s.msg.ToString();
                    return model;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Coinexapi_cancel_order" + ex.Message);
                model.result = "false";
                model.error = ex.Message;
                return model;
            }
        }
    }
}
