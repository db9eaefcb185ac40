/*
 * Adapts one exchange's REST client to the IRestApi interface and turns its JSON replies into the
 * program's shared models. SetKey swaps in a client built from the given keys, and the request
 * methods send their calls through whichever client the field holds at that moment. depth fetches
 * the order book or reuses a copy cached in Redis under a per-symbol key, and ticker builds its
 * quote from that depth. orderinfo, trade and cancel_order each send one request and treat a reply
 * without an "error" property as success. They turn failures and exceptions into null or an error
 * model instead of throwing.
 */
using PrileDor.Component.Restapi.Ocx;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public class ocxRestApi : IRestApi
    {
        /// <summary>
        /// Holds the client that every request goes through. SetKey replaces the whole instance and
        /// does not update this one.
        /// </summary>
        OcxRestApi ocxapi = new OcxRestApi("", "");
        /// <summary>
        /// 日志
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 设置私钥和公钥
        /// </summary>
        /// <param name="sec_key"></param>
        /// <param name="api_key"></param>
        /// <param name="extend1"></param>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            ocxapi = new OcxRestApi(sec_key, api_key);
        }
        /// <summary>
        /// ticker最新行情
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel Ticker = new TickerModel();
                // The ticker is derived from five levels of depth, not from a ticker endpoint.
                // Both sides must hold at least one level; otherwise null is returned.
                DepthModel depth = this.depth(symbol, "5");
                if (depth != null && depth.asks.Count > 0 && depth.bids.Count > 0)
                {
                    // The quote is read from the top of the book on each side.
                    Ticker.buy = StrHelper.ToDouble(depth.bids[0].price.ToString());
                    Ticker.buy_amount = StrHelper.ToDouble(depth.bids[0].amount.ToString());
                    Ticker.sell = StrHelper.ToDouble(depth.asks[0].price.ToString());
                    Ticker.sell_amount = StrHelper.ToDouble(depth.asks[0].amount.ToString());
                    return Ticker;
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Error("ocx_ticker" + ex.Message);
                // Null here means the depth could not be read or indexed, as for an empty book.
                return null;
            }
        }
        /// <summary>
        /// 深度信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel depthmodel = new DepthModel();
                string Depth = "";
                // The cache key depends only on the symbol, so a cached book is reused whatever
                // site is asked for. The level count is applied only after parsing.
                string RedisKey = "ocx_ticker_" + symbol;
                string redisvalue = RedisCommon.GetDepth(RedisKey);
                if (!string.IsNullOrEmpty(redisvalue))
                {
                    Depth = redisvalue;
                }
                else
                {
                    // On a cache miss the raw reply is stored before it is parsed or checked. A
                    // reply that carries an error is therefore cached as it is.
                    Depth = ocxapi.getDepth(symbol);
                    RedisCommon.SetDepth(RedisKey, Depth);
                }
                // An empty reply yields null, which is the same result callers get when an
                // exception occurs.
                if (Depth == "")
                    return null;
                JObject jo = JObject.Parse(Depth);
                // A reply with an "error" property skips parsing entirely. It falls through to log
                // the raw text and return a model whose lists are not assigned here.
                if (jo.Property("error") == null)
                {
                    List<bidsmodel> bidslist = new List<bidsmodel>();
                    // A non-numeric site makes Convert.ToInt32 throw, and the catch turns that
                    // into null. A site of 0 keeps no levels on either side.
                    int site_val = Convert.ToInt32(site);
                    // Each level is read as a [price, amount] array.
                    foreach (var item in jo["data"]["bids"])
                    {
                        bidslist.Add(new bidsmodel() { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                    }
                    // Bids are sorted from high to low, so index 0 is the best bid. For example,
                    // prices 99, 101, 100 with site 2 keep 101 and 100.
                    depthmodel.bids = bidslist.OrderByDescending(s => s.price).Take(site_val).ToList();

                    List<bidsmodel> askslist = new List<bidsmodel>();
                    foreach (var item in jo["data"]["asks"])
                    {
                        askslist.Add(new bidsmodel() { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                    }
                    // Asks are sorted from low to high, so index 0 is the lowest ask, which ticker
                    // reads as the sell price.
                    depthmodel.asks = askslist.OrderBy(s => s.price).Take(site_val).ToList();
                    return depthmodel;
                }
                log.Error("ocx_depth:" + Depth);
                return depthmodel;
            }
            catch (Exception ex)
            {
                log.Error("ocx_depth:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取订单信息=
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // The order id alone selects the order. The reply is read dynamically, so a
                // missing field such as data throws and ends in the catch.
                dynamic orderinfo = DynamicJson.Parse(ocxapi.getOrdersId(orderid));

                log.Info("获取ocx_orderinfo:" + orderinfo.ToString());

                OrderInfoModel model = new OrderInfoModel();
                // A reply with an error property yields null, just as an exception does, so the
                // caller sees the same result for both.
                if (!orderinfo.IsDefined("error"))
                {
                    model.order_id = orderinfo.data.id.ToString();//转换为统一字符串
                    
                    model.amount = orderinfo.data.volume.ToString();
                    
                    model.deal_amount = orderinfo.data.executed_volume.ToString();
                  
                    model.create_date = orderinfo.data.created_at.ToString();
                    
                    model.avg_price = orderinfo.data.avg_price.ToString();
                    //wait-挂单中，done-已成交,cancel-撤单，
                    string state = orderinfo.data.state.ToString();
                    // The remaining volume is used only to split waiting orders into unfilled and
                    // partly filled.
                    double remaining_amount = StrHelper.ToDouble(orderinfo.data.remaining_volume.ToString());
                    // The state maps to 0 for open, 1 for partly filled, 2 for done and -1 for
                    // cancelled. Any other state leaves status at the model's default.
                    switch (state)
                    {
                        case "wait":
                            model.status = "0";
                            // The order counts as partly filled when some volume remains and some
                            // has executed. For example, with volume 10, executed 2 and remaining
                            // 8 the status becomes "1".
                            if (remaining_amount > 0 && StrHelper.ToDouble(orderinfo.data.executed_volume) > 0)
                            {
                                model.status = "1";
                            }
                            break;
                        case "done":
                            model.status = "2";
                            break;
                        case "cancel":
                            model.status = "-1";
                            break;
                        default:
                            break;
                    }
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Exceptions here are logged at Debug level, while ticker, depth and trade log
                // theirs at Error level.
                log.Debug("ocx_orderinfo" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 下单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="type"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // Market types map to the same side as limit types, and price is still passed on.
                // So buy and buy_market send identical requests for the same arguments.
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
                // An unrecognised type returns status -1 without contacting the exchange.
                if (type == "")
                {
                    model.status = "-1";
                    model.data = "参数错误！";
                    return model;
                }
                log.Info("ocx下单参数->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);
                // The symbol, price and amount strings are handed to the client exactly as the
                // caller gave them.
                dynamic trade = DynamicJson.Parse(ocxapi.newOrders(symbol, type, price, amount));

                log.Info("ocx下单:" + trade.ToString());
                // On success, data holds the new order id. On an error reply it holds the
                // exchange's message, and on an exception it holds the exception text.
                if (!trade.IsDefined("error"))
                {
                    model.status = "0";
                    model.data = trade.data.id.ToString();
                }
                else
                {
                    model.status = "-1";
                    model.data = trade.error.message.ToString();
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Error("ocx_trade" + ex.Message);
                model.status = "-1";
                model.data = ex.Message;
                return model;
            }
        }
        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                // Only the order id is sent. The outcome is reported as the strings "true" and
                // "false", not as a bool.
                dynamic result = DynamicJson.Parse(ocxapi.cancel(orderid));
                log.Info("ocx_cancel_order:" + result.ToString());
                if (!result.IsDefined("error"))
                {
                    model.result = "true";
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    // A rejected cancel carries the exchange's message, and an exception carries
                    // its own message. Either way order_id is left unset.
                    model.error = result.error.message.ToString();
                    return model;
                }
            }
            catch (Exception ex)
            {
                log.Debug("ocx_cancel_order" + ex.Message);
                model.result = "false";
                model.error = ex.Message;
                return model;
            }

        }

        /// <summary>
        /// Returns an empty string on every call.
        /// </summary>
        public string difficulty()
        {
            return "";
        }

        /// <summary>
        /// Candles, balances and order lists are not offered by this adapter, and each of them
        /// throws NotSupportedException on any call.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            throw new NotSupportedException();
        }

        public List<BalanceInfo> get_balance()
        {
            throw new NotSupportedException();
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }
    }
}
