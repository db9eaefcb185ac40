/*
 * Adapts a BitMart REST client to the program's IRestApi interface. Each method sends one client
 * request, parses the JSON text that comes back with Newtonsoft or DynamicJson, and maps its
 * fields into the program's own models. SetKey swaps in a client built with the given keys, so it
 * must run before the trading, balance and order calls for them to use those keys. Only depth
 * reads and writes a Redis cache; the other methods call the client directly. Each method catches
 * its own failures and returns null or a model marked as failed, so callers should check results
 * rather than catch exceptions.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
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
    public class BitmartRestApi : IRestApi
    {
        /// <summary>
        /// Built with empty keys when the adapter is created. SetKey replaces the whole instance
        /// rather than changing it, so every later call uses the keys given last.
        /// </summary>
        private PrileDor.Component.Restapi.BitMart.BitMartRestApi bitMartapi =
            new PrileDor.Component.Restapi.BitMart.BitMartRestApi("", "");

        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 设置key
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            bitMartapi = new PrileDor.Component.Restapi.BitMart.BitMartRestApi(sec_key, api_key);
        }

        /// <summary>
        /// 行情
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                var entity = new TickerModel();
                // ticker sends the same order book request as depth but skips the cache, so each
                // call uses a fresh response.
                string result = bitMartapi.getOrderBook(symbol);

                var depthjo = JObject.Parse(result.ToString());

                // Each level's price and amount are read through their string form and converted
                // with StrHelper.
                var buylists = (from p in depthjo["buys"]
                    select new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(p["price"].ToString()),
                        amount = StrHelper.ToDecimal(p["amount"].ToString())
                    }).ToList();

                // Takes the first buy entry in the order the response gives, with no sorting. An
                // empty buys array makes [0] throw, and the catch turns that into null. The
                // decimal is turned back into a string and then into a double, so the model
                // carries double precision.
                entity.buy = Common.StrHelper.ToDouble(buylists[0].price.ToString());
                entity.buy_amount = Common.StrHelper.ToDouble(buylists[0].amount.ToString());

                var selllists = (from p in depthjo["sells"]
                    select new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(p["price"].ToString()),
                        amount = StrHelper.ToDecimal(p["amount"].ToString())
                    }).ToList();

                // Same rule for sells: the first listed entry is used, and an empty array ends in
                // null.
                entity.sell = Common.StrHelper.ToDouble(selllists[0].price.ToString());
                entity.sell_amount = Common.StrHelper.ToDouble(selllists[0].amount.ToString());

                return entity;
            }
            catch (Exception e)
            {
                // Failures log at Error here and in depth, balance and kline. Trade and order
                // calls log theirs at Debug.
                log.Error("bitmartapi_ticker" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取委托买单和卖单深度
        /// </summary>
        /// <param name="symbol">交易对，如btc_usdt</param>
        /// <param name="site">GET返回买卖深度个数</param>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                var entity = new DepthModel();
                string result = "";
                string redisKey = "bitmartapi_depth_" + symbol;
                // The cache key has this exchange's own prefix and the symbol, so each pair gets its
                // own cached book, apart from HbRestApi's book of the same symbol. A cached non-empty string is used as is, with no new
                // request. A fresh response is written back even when it is empty.
                var depth = RedisCommon.GetDepth(redisKey);
                if (!string.IsNullOrEmpty(depth))
                {
                    result = depth;
                }
                else
                {
                    result = bitMartapi.getOrderBook(symbol);
                    RedisCommon.SetDepth(redisKey, result);
                }

                // Only an exactly empty string returns null early. Other text that is not a JSON
                // object fails in Parse and reaches the catch, which also returns null.
                if (result == "")
                {
                    return null;
                }

                var depthjo = JObject.Parse(result.ToString());

                var bidslist = (from p in depthjo["buys"]
                    select new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(p["price"].ToString()),
                        amount = StrHelper.ToDecimal(p["amount"].ToString())
                    }).ToList();

                // site is parsed once for each side, and text that is not an integer throws and
                // ends in null. Example: site "5" with 20 buys keeps the 5 highest bid prices; a
                // side with fewer than 5 levels keeps all of them.
                int subbidscount = Convert.ToInt32(site);
                // Bids are sorted here instead of relying on response order, highest first, so
                // bids[0] is the best bid.
                var sublistbid = bidslist.OrderByDescending(s => s.price).Take(subbidscount).ToList();

                entity.bids = sublistbid.ToList();

                var askslist = (from p in depthjo["sells"]
                    select new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(p["price"].ToString()),
                        amount = StrHelper.ToDecimal(p["amount"].ToString())
                    }).ToList();

                int subaskscount = Convert.ToInt32(site);
                // Asks are sorted lowest first, so asks[0] is the best ask, and both sides are cut
                // to the same count.
                var sublistask = askslist.OrderBy(b => b.price).Take(subaskscount).ToList();

                entity.asks = sublistask.ToList();

                return entity;
            }
            catch (Exception e)
            {
                log.Error("bitmartapi_depth_:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 下单
        /// </summary>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            var entity = new TradeModel();
            try
            {
                string stype = "buy";
                // Only "buy" and "sell" are mapped; any other type places no order, and the catch
                // below returns the failure. The local type value is not passed to newOrder.
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        stype = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        stype = "sell";
                        break;
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }

                // Price and amount go through as the caller's strings with no parsing here, so
                // their format and precision are set by the caller.
                string result = bitMartapi.newOrder(symbol, stype, price, amount);
                dynamic tradejo = DynamicJson.Parse(result);
                log.Info("bitmartapi下单:" + tradejo.ToString());
                // Success is judged by the text entrust_id appearing anywhere in the serialized
                // reply, not by a parsed field. On success, data holds the order id that
                // cancel_order and orderinfo take as orderid.
                if (tradejo.ToString().Contains("entrust_id"))
                {
                    entity.status = "0";
                    entity.data = tradejo.entrust_id.ToString();
                }
                else
                {
                    // Any other reply counts as a rejection: status -1, with the exchange's
                    // message field as data.
                    entity.status = "-1";
                    entity.data = tradejo.message.ToString();
                }

                return entity;
            }
            catch (Exception e)
            {
                log.Debug("bitmart trade:" + e.Message);
                // Status -1 matches the rejected-order path, so callers see one failure code
                // whether the exchange refused the order or the call threw.
                entity.status = "-1";
                entity.data = "下单异常！";
                return entity;
            }
        }

        /// <summary>
        /// 撤销订单
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            var entity = new CancelOrderModel();
            try
            {
                // The cancel request takes the order id alone.
                string result = bitMartapi.cancel(orderid);
                dynamic jo = DynamicJson.Parse(result);
                log.Info("bitmart_cancel_order:" + jo.ToString());
                // An empty JSON object is the only reply counted as a successful cancel. Any other
                // body yields result "false" with an empty error.
                if (jo.ToString() == "{}")
                {
                    entity.result = "true";
                    entity.order_id = orderid;
                    return entity;
                }
                else
                {
                    entity.result = "false";
                    entity.error = "";
                    return entity;
                }
            }
            catch (Exception e)
            {
                log.Debug("bitmart_cancel_order" + e.Message);
                entity.result = "false";
                // Unlike the refused case, a thrown exception passes its message through as error.
                entity.error = e.Message;
                return entity;
            }
        }

        /// <summary>
        /// 订单详情
        /// </summary>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string result = bitMartapi.getOrdersInfor(orderid);

                dynamic jo = DynamicJson.Parse(result);
                var entity = new OrderInfoModel();

                // Same substring test as trade: the reply must contain entrust_id somewhere.
                // Otherwise it is logged at Info and null is returned.
                if (Convert.ToString(jo.ToString()).Contains("entrust_id"))
                {
                    entity.price = jo.price.ToString();
                    entity.amount = jo.original_amount.ToString();
                    entity.order_id = jo.entrust_id.ToString();
                    // avg_price is filled from the same price field as price, so the two always
                    // match.
                    entity.avg_price = Common.StrHelper.ToString(jo.price.ToString());
                    entity.deal_amount = jo.executed_amount.ToString();
                    // create_date stays empty for a single order, while orderlist fills it from
                    // the timestamp.
                    entity.create_date = "";

                    string status = jo.status.ToString();
                    // Exchange codes become the program's statuses: 0 to 3, 2 to 1, 3 to 2, and
                    // both 4 and 6 to -1. Any other code matches no case and leaves status at the
                    // model's default.
                    switch (status)
                    {
                        case "0":
                            entity.status = "3";
                            break;
                        case "2":
                            entity.status = "1";
                            break;
                        case "3":
                            entity.status = "2";
                            break;
                        case "4":
                            entity.status = "-1";
                            break;
                        case "6":
                            entity.status = "-1";
                            break;
                    }

                    return entity;
                }
                else
                {
                    log.Info("获取bitmart_orderinfo:" + jo.ToString());
                    return null;
                }
            }
            catch (Exception e)
            {
                log.Debug("获取bitmart_orderinfo" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 用户资产
        /// </summary>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                var result = bitMartapi.getWallet();
                // The wallet reply must be a JSON array; an object or other text fails here and
                // the method returns null.
                var jo = JArray.Parse(result.ToString());
                // A plain substring test. If the text has no "id" anywhere, an empty list is
                // returned, whereas a parse failure returns null.
                if (jo.ToString().Contains("id"))
                {
                    foreach (var item in jo)
                    {
                        // The currency id is upper-cased, so btc becomes BTC. available goes to
                        // balance and frozen to frozen.
                        list.Add(new BalanceInfo()
                        {
                            symbol = item["id"].ToString().ToUpper(),
                            balance = Common.StrHelper.ToDecimal(item["available"].ToString()),
                            frozen = Common.StrHelper.ToDecimal(item["frozen"].ToString())
                        });
                    }
                }

                return list;
            }
            catch (Exception e)
            {
                log.Error("bitmart_get_balance:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 返回k线图
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();
                // period is the candle length in minutes (the exchange's step); the window, in
                // milliseconds up to now, spans limit candles of it.
                long to = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Example: period "15" and limit "100" give a start of to − 15 × 60000 × 100 = to
                // − 90,000,000 ms, which is 25 hours back. A period or limit that is not numeric
                // throws, and the method returns null.
                dynamic result = DynamicJson.Parse(bitMartapi.getKline(symbol, period, (to - Convert.ToInt64(period) * 60000 * Convert.ToInt64(limit)).ToString(), to.ToString()));
                // The candles are read from the reply's data member, which must parse as an array.
                var jo = JArray.Parse(result.data.ToString());
                if (jo.ToString().Contains("timestamp"))
                {
                    foreach (var item in jo)
                    {
                        // id is the candle's timestamp. vol is volume times current_price, which
                        // uses the candle's close, while amount keeps the raw volume; for example,
                        // volume 2 at close 30000 gives vol 60000.
                        list.Add(new KlineInfo()
                        {
                            id = Convert.ToInt64(item["timestamp"].ToString()),
                            open = Common.StrHelper.ToDecimal(item["open_price"].ToString()),
                            close = Common.StrHelper.ToDecimal(item["current_price"].ToString()),
                            high = Common.StrHelper.ToDecimal(item["highest_price"].ToString()),
                            low = Common.StrHelper.ToDecimal(item["lowest_price"].ToString()),
                            vol = Common.StrHelper.ToDecimal(item["volume"].ToString()) *
                                  Common.StrHelper.ToDecimal(item["current_price"].ToString()),
                            amount = Common.StrHelper.ToDecimal(item["volume"].ToString())
                        });
                    }
                }

                return list;
            }
            catch (Exception e)
            {
                log.Error("bitmart_get_lineinfo:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 返回列表
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                string result = bitMartapi.getOrders(symbol);
                // The raw reply is logged in full at Info before any check.
                log.Info("bitmart_orderlist:" + result.ToString());
                var list = new List<OrderListModel>();

                // A reply with no entrust_id text returns null rather than an empty list. Callers
                // therefore cannot tell an empty order set from a failed call by the result alone.
                if (Convert.ToString(result.ToString()).Contains("entrust_id"))
                {
                    var jo = JObject.Parse(result.ToString());
                    foreach (var item in jo["orders"])
                    {
                        string status = item["status"].ToString();
                        // Same mapping as orderinfo. Here an unmatched code is kept as the
                        // exchange's raw value, because status starts out holding it.
                        switch (status)
                        {
                            case "0":
                                status = "3";
                                break;
                            case "2":
                                status = "1";
                                break;
                            case "3":
                                status = "2";
                                break;
                            case "4":
                                status = "-1";
                                break;
                            case "6":
                                status = "-1";
                                break;
                        }

                        // avg_price again mirrors price, and create_date is the reply's timestamp
                        // text unchanged.
                        list.Add(new OrderListModel()
                        {
                            price = item["price"].ToString(), amount = item["original_amount"].ToString(),
                            order_id = item["entrust_id"].ToString(), avg_price = item["price"].ToString(),
                            deal_amount = item["executed_amount"].ToString(),
                            create_date = Convert.ToString(item["timestamp"].ToString()), status = status
                        });
                    }

                    return list;
                }
                else
                {
                    log.Info("获取bitmart_orderlist:" + result.ToString());
                    return null;
                }
            }
            catch (Exception e)
            {
                log.Debug("获取bitmart_orderlist" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Always throws NotSupportedException, so callers holding an IRestApi must not call
        /// difficulty on this adapter.
        /// </summary>
        public string difficulty()
        {
            throw new NotSupportedException();
        }
    }
}
