/*
 * Adapts the HBRestApi client to the IRestApi interface: each method makes one client call, parses
 * the JSON reply with Newtonsoft JObject or DynamicJson, and copies fields into the program's
 * entity models. One client field serves every call; it is built with empty keys, so calls made
 * before SetKey go through that keyless client. Errors are caught and logged. The market-data and
 * query methods then return null, while trade and cancel_order return their model marked as
 * failed. Only depth reads and writes a cache, through RedisCommon.
 */
using PrileDor.Component.Restapi.HB;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DraneTor
{
    public class HbRestApi : IRestApi
    {
        /// <summary>
        /// Shared by every method; SetKey replaces it, so the keys in use are whatever the most
        /// recent SetKey call passed.
        /// </summary>
        private HBRestApi hbapi = new HBRestApi("", "");

        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Swaps in a new client built from the given keys; the old client is simply replaced.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            hbapi = new HBRestApi(sec_key, api_key);
        }

        /// <summary>
        /// 获取行情信息
        /// </summary>
        /// <param name="symbol">btc_usdt</param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel _t = new TickerModel();
                // The best bid and ask are taken from a 20-level depth request rather than a
                // separate ticker call.
                string replyText = hbapi.getDepth(symbol, "20");
                var reply = JObject.Parse(replyText);
                //买盘
                var bids = new List<bidsmodel>();
                // Both sides are cut to this many levels after sorting.
                int site = Convert.ToInt32("20");
                foreach (var item in reply["data"]["buy"])
                {
                    bids.Add(new bidsmodel()
                    {
                        price = ((object)item["price"]).ToString().ToDecimal(),
                        amount = ((object)item["volume"]).ToString().ToDecimal(),
                    });
                }
                // Sorting highest first puts the best bid at index 0; e.g. buys at 100, 101 and 99
                // give buy = 101.
                bids = (bids.OrderByDescending(s => s.price).Take(site)).ToList();
                // If the reply has no buy entries, bids[0] throws and the catch returns null, so
                // an empty book side yields no ticker.
                _t.buy = Convert.ToString(bids[0].price).ToDouble();
                _t.buy_amount = Convert.ToString(bids[0].amount).ToDouble();

                ///卖盘
                var asks = new List<bidsmodel>();
                foreach (var item in reply["data"]["sell"])
                {
                    asks.Add(new bidsmodel()
                    {
                        price = ((object)item["price"]).ToString().ToDecimal(),
                        amount = ((object)item["volume"]).ToString().ToDecimal(),
                    });
                }
                // Sorting lowest first puts the best ask at index 0; e.g. sells at 102, 103 and
                // 101 give sell = 101.
                asks = (asks.OrderBy(s => s.price).Take(site)).ToList();
                _t.sell = Convert.ToString(asks[0].price).ToDouble();
                _t.sell_amount = Convert.ToString(asks[0].amount).ToDouble();
                return _t;
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error or an empty side, ends here and the caller
                // receives null.
                log.Error("hbapi_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取深度
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site">20</param>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel _dm = new DepthModel();
                string replyText = "";
                string redisKey = "hbapi_depth_" + symbol;
                // The cache key depends only on the symbol, so one cached reply serves every site
                // value for that symbol.
                string cachedReply = RedisCommon.GetDepth(redisKey);
                if (!string.IsNullOrEmpty(cachedReply))
                {
                    replyText = cachedReply;
                }
                else
                {
                    // On a cache miss, 20 levels are fetched whatever site is asked for, and the
                    // reply is stored for later calls.
                    replyText = hbapi.getDepth(symbol, "20");
                    RedisCommon.SetDepth(redisKey, replyText);
                }
                // An empty reply returns null before parsing. Because empty text counts as a cache
                // miss, the next call fetches again.
                if (replyText == "")
                {
                    return null;
                }
                var reply = JObject.Parse(replyText);
                //买盘
                var bids = new List<bidsmodel>();
                // A non-numeric site makes Convert.ToInt32 throw, which the catch turns into null.
                int Site = Convert.ToInt32(site);
                foreach (var item in reply["data"]["buy"])
                {
                    bids.Add(new bidsmodel()
                    {
                        price = ((object)item["price"]).ToString().ToDecimal(),
                        amount = ((object)item["volume"]).ToString().ToDecimal(),
                    });
                }
                // Bids are ordered best (highest) first and cut to Site levels; e.g. site "5"
                // keeps the five highest bids out of the 20 fetched.
                _dm.bids = (bids.OrderByDescending(s => s.price).Take(Site)).ToList();

                ///卖盘
                var asks = new List<bidsmodel>();
                foreach (var item in reply["data"]["sell"])
                {
                    asks.Add(new bidsmodel()
                    {
                        price = ((object)item["price"]).ToString().ToDecimal(),
                        amount = ((object)item["volume"]).ToString().ToDecimal(),
                    });
                }
                // Asks are ordered best (lowest) first, so asks[0] and bids[0] are the inside of
                // the book.
                _dm.asks = (asks.OrderBy(s => s.price).Take(Site)).ToList();

                return _dm;
            }
            catch (Exception ex)
            {
                log.Error("hbapi_depth_:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="type">1：buy-market,sell-market：市价类型挂单</param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            // Created before the try so the catch can still fill in and return a failure result.
            TradeModel trades = new TradeModel();
            try
            {
                string _type = "buy";
                // Splits the caller's single type into a side (buy or sell) and an order kind
                // (limit or market); e.g. "sell-market" becomes side "sell" and kind "market".
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        _type = "buy";
                        break;

                    case "sell":
                        type = "limit";
                        _type = "sell";
                        break;

                    case "buy-market":
                        type = "market";
                        _type = "buy";
                        break;

                    case "sell-market":
                        type = "market";
                        _type = "sell";
                        break;

                    // Any other type places no order: the catch below returns the failure result.
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }

                // Argument order is symbol, side, kind, price, amount; the reply text is parsed
                // dynamically below.
                string replyText = hbapi.newOrder(symbol, _type, type, price, amount);
                dynamic reply = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(replyText);
                log.Info("hbapi下单:" + reply.ToString());
                // A code of "0" means the order was accepted; status "0" and the new order id are
                // returned to the caller.
                if (reply.code.ToString() == "0")
                {
                    trades.status = "0";
                    trades.data = reply.data.id.ToString();
                }
                else
                {
                    trades.status = "-1";
                    // When the reply holds both detailMsg and errorMsg, errorMsg is checked second
                    // and so overwrites detailMsg in data.
                    if (reply.ToString().Contains("detailMsg"))
                    {
                        trades.data = reply.detailMsg.ToString();
                    }
                    if (reply.ToString().Contains("errorMsg"))
                    {
                        trades.data = reply.errorMsg.ToString();
                    }
                }

                return trades;
            }
            catch (Exception ex)
            {
                log.Debug("hbapi trade:" + ex.Message);
                trades.status = "-1";
                // A thrown exception, including an unknown type, gives status "-1" with a fixed
                // message instead of the exception text.
                trades.data = "下单异常！";
                return trades;
            }
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            // Created before the try so both failure paths can return it with result "false".
            CancelOrderModel cancel = new CancelOrderModel();
            try
            {
                // The cancel request is identified by orderid alone.
                string replyText = hbapi.cancelOrder(orderid);
                dynamic reply = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(replyText);
                log.Info("hbapi_cancel_order:" + reply.ToString());
                if (reply.code.ToString() == "0")
                {
                    // result is the string "true" or "false", and order_id echoes the id the
                    // caller passed in.
                    cancel.result = "true";
                    cancel.order_id = orderid;
                }
                else
                {
                    cancel.result = "false";
                    cancel.error = reply.detailMsg.ToString();
                }

                return cancel;
            }
            catch (Exception ex)
            {
                log.Debug("hbapi_cancel_order" + ex.Message);
                cancel.result = "false";
                // Here the exception message becomes the error text, unlike trade, which uses a
                // fixed message.
                cancel.error = ex.Message;
                return cancel;
            }
        }

        /// <summary>
        /// 查询订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string replyText = hbapi.getOrderInfor(orderid);
                dynamic reply = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(replyText);
                OrderInfoModel orderinfos = new OrderInfoModel();
                // The raw reply text must contain "id"; otherwise the reply is logged and null
                // comes back.
                if (Convert.ToString(reply.ToString()).Contains("id"))
                {
                    var orderData = JObject.Parse(replyText);
                    // The data object is reparsed as a JObject because the fill fields have
                    // hyphenated names, which C# dynamic member access cannot spell, so they are
                    // read with the string indexer.
                    orderData = JObject.Parse(orderData["data"].ToString());
                    // price, amount, id and state are read from the data object, as are the fill
                    // figures.
                    orderinfos.price = reply.data.price.ToString();
                    orderinfos.amount = reply.data.amount.ToString();
                    orderinfos.order_id = reply.data.id.ToString();
                    // Average fill price is field-cash-amount divided by field-amount, e.g. 300 /
                    // 2 = 150; an unfilled order (field-amount 0) gets 0.
                    orderinfos.avg_price = StrHelper.ToString(orderData["field-amount"].ToString().ToDouble() > 0 ? orderData["field-cash-amount"].ToString().ToDouble() / orderData["field-amount"].ToString().ToDouble() : 0);
                    // deal_amount is the filled quantity taken as text, next to the amount
                    // ordered.
                    orderinfos.deal_amount = orderData["field-amount"].ToString();
                    orderinfos.create_date = "";
                    // Maps the exchange state to the program's codes: "0" stays "0", "1" becomes
                    // "2" and "2" becomes "-1". Any other state leaves status unassigned.
                    switch ((string)reply.data.state.ToString())
                    {
                        case "0":
                            orderinfos.status = "0";
                            break;

                        case "1":
                            orderinfos.status = "2";
                            break;

                        case "2":
                            orderinfos.status = "-1";
                            break;
                    }

                    return orderinfos;
                }
                else
                {
                    log.Info("获取hbapi_orderinfo:" + reply.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("获取hbapi_orderinfo" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取可用余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<Entity.BalanceInfo> bs = new List<BalanceInfo>();
                string replyText = hbapi.getAccountBalance();
                var reply = JObject.Parse(replyText);
                // The data list is read only when the reply text contains "balance"; otherwise an
                // empty list is returned, not null.
                if (reply.ToString().Contains("balance"))
                {
                    // Each entry becomes one BalanceInfo, and the ticker is upper-cased so symbols
                    // compare the same whatever case the reply uses.
                    foreach (var item in reply["data"]["data"])
                    {
                        bs.Add(new BalanceInfo()
                        {
                            symbol = ((object)item["ticker"]).ToString().ToUpper(),
                            balance = ((object)item["balance"]).ToString().ToDecimal(),
                            frozen = ((object)item["frozenBalance"]).ToString().ToDecimal(),
                        });
                    }
                }

                return bs;
            }
            catch (Exception ex)
            {
                log.Error("hb_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取k线
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> kline = new List<KlineInfo>();
                // period (1min, 5min, 15min, 30min, 60min, 1day, 1week) and limit, the number of
                // candles, are passed on.
                dynamic lineinfo = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(hbapi.getKline(symbol, period, limit));
                // Each candle is an array read by index: 0 id, 1 open, 2 high, 3 close, 4 low, 5
                // traded amount.
                dynamic candles = JArray.Parse(lineinfo.data.ToString());
                // The list only gets filled when the reply holds "data". Otherwise an empty list
                // comes back, not null.
                if (lineinfo.IsDefined("data"))
                {
                    foreach (dynamic item in candles)
                    {
                        kline.Add(
                            new KlineInfo()
                            {
                                id = Convert.ToInt32(item[0].ToString()),
                                open = StrHelper.ToDecimal(item[1].ToString()),
                                close = StrHelper.ToDecimal(item[3].ToString()),
                                high = StrHelper.ToDecimal(item[2].ToString()),
                                low = StrHelper.ToDecimal(item[4].ToString()),
                                vol = StrHelper.ToDecimal(item[5].ToString()) * StrHelper.ToDecimal(item[3].ToString()),
                                amount = StrHelper.ToDecimal(item[5].ToString())
                            });
                    }
                }
                return kline;
            }
            catch (Exception ex)
            {
                log.Error("hbapi_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // Only the symbol is sent, so the client call decides which orders come back.
                string _orderlist = hbapi.getOrderList(symbol);

                log.Info("hb_orderlist:" + _orderlist.ToString());
                List<OrderListModel> _olm = new List<OrderListModel>();
                // The list is built only when the raw text contains "order_id"; otherwise the
                // reply is logged and null is returned, not an empty list.
                if (Convert.ToString(_orderlist.ToString()).Contains("order_id"))
                {
                    var reply = JObject.Parse(_orderlist);
                    foreach (var item in reply["data"]["list"])
                    {
                        // The order's state is mapped as in orderinfo: "0" open, "1" filled, "2"
                        // cancelled.
                        string _status = ((object)item["state"]).ToString();
                        switch (_status)
                        {
                            case "0":
                                _status = "0";
                                break;

                            case "1":
                                _status = "2";
                                break;

                            case "2":
                                _status = "-1";
                                break;
                        }
                        // avg_price is filled from the order price, not from a fill average as in
                        // orderinfo, and amount and deal_amount come from totalVolume and
                        // tradedVolume.
                        _olm.Add(new OrderListModel()
                        {
                            price = ((object)item["price"]).ToString(),
                            amount = ((object)item["totalVolume"]).ToString(),
                            order_id = ((object)item["id"]).ToString(),
                            avg_price = ((object)item["price"]).ToString(),
                            deal_amount = ((object)item["tradedVolume"]).ToString(),
                            create_date = Convert.ToString(((object)item["date"]).ToString()),
                            status = _status,
                        });
                    }
                    return _olm;
                }
                else
                {
                    log.Info("获取hb_orderlist:" + _orderlist.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("获取hb_orderlist" + ex.Message);
                return null;
            }
        }
    
        /// <summary>
        /// Always returns an empty string without contacting the client.
        /// </summary>
        public string difficulty()
        {
            return "";
        }
    }
}
