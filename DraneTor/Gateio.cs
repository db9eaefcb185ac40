/*
 * Adapts the Gate.io REST client to the IRestApi shape. Each public method makes one client
 * request, parses the JSON text it returns with Json.NET or DynamicJson, and copies fields into
 * the program's own model types. All requests go through the single gateapi instance, so SetKey
 * must run before any call whose request depends on the keys. Order books read by depth are shared
 * through a Redis entry per symbol, while ticker reads the book directly. Market and account reads
 * log failures and return null, whereas trade and cancel_order always return a model carrying a
 * failure status and message.
 */
using Autofac;
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.GateIo;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public class Gateio : IRestApi
    {
        /// <summary>
        /// Holds a client built with empty keys until SetKey replaces the whole instance; every
        /// method reads this field at call time, so a key change applies to later calls.
        /// </summary>
        private GateIoRestApi gateapi = new GateIoRestApi("", "");

        private Logger log = LogManager.GetCurrentClassLogger();

        public void SetKey(string sec_key, string api_key, string extend1)
        {
            gateapi =new GateIoRestApi(sec_key, api_key);
        }

        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
                string str = gateapi.getOrderBook(symbol);
                JObject one = JObject.Parse(str);
                List<bidsmodel> bids = new List<bidsmodel>();
                // Only the first entry of each side is used below, so this cap of 20 levels just
                // bounds the sorted lists.
                int count = Convert.ToInt32("20");
                foreach (JToken j in one["bids"])
                {
                    bids.Add(new bidsmodel { price = j[0].ToString().ToDecimal(), amount = j[1].ToString().ToDecimal() });
                }
                // Descending order puts the highest bid first: for bids [[10.1,2],[10.3,1]] the
                // best buy is 10.3 with amount 1. An empty bid side makes bid_data[0] throw, which
                // the catch turns into a null result.
                var bid_data = bids.OrderByDescending(s => s.price).Take(count).ToList();
                // The decimal price is converted to double through its string form to fit the
                // model's field.
                model.buy = bid_data[0].price.ToString().ToDouble();
                model.buy_amount = bid_data[0].amount.ToString().ToDouble();
                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (JToken j in one["asks"])
                {
                    asks.Add(new bidsmodel { price = j[0].ToString().ToDecimal(), amount = j[1].ToString().ToDecimal() });
                }
                // Ascending order puts the lowest ask first as the best sell price; an empty ask
                // side throws and yields null, as with the bids.
                var ask_data = asks.OrderBy(s => s.price).Take(count).ToList();
                model.sell = ask_data[0].price.ToString().ToDouble();
                model.sell_amount = ask_data[0].amount.ToString().ToDouble();
                return model;
            }
            catch (Exception ex)
            {
                log.Error("gateio_ticker" + ex.Message);
                return null;
            }
            
        }

        public DepthModel depth(string symbol,string site)
        {
            try
            {
                DepthModel model = new DepthModel();

                string str = "";
                // One cache entry per symbol, shared with any other reader of the same key; symbol
                // x gives the key gateioapi_depth_x.
                string keyname = "gateioapi_depth_" + symbol;
                string strRedis = DraneTor.Common.RedisCommon.GetDepth(keyname);
                // A non-empty cached book is used as is, so the freshness of the result depends on
                // how RedisCommon keeps these entries.
                if (!string.IsNullOrEmpty(strRedis))
                {
                    str = strRedis;
                }
                else
                {
                    str = gateapi.getOrderBook(symbol);
                    // The fetched text is written to the cache before it is checked or parsed.
                    DraneTor.Common.RedisCommon.SetDepth(keyname, str);
                }
                // Reachable only with an empty fresh reply, since a cached value is used only when
                // non-empty.
                if (str == "")
                    return null;
                JObject one = JObject.Parse(str);
                List<bidsmodel> bids = new List<bidsmodel>();
                // site is the number of levels kept per side; site "5" keeps the five best prices
                // on each side. Non-numeric text throws FormatException and the method returns
                // null, while a null site converts to 0 and leaves both sides empty.
                int count = Convert.ToInt32(site);
                foreach (JToken j in one["bids"])
                {
                    bids.Add(new bidsmodel { price = j[0].ToString().ToDecimal(), amount = j[1].ToString().ToDecimal() });
                }
                // Bids are stored best first, highest price at index 0, the same order ticker
                // reads.
                model.bids = bids.OrderByDescending(s => s.price).Take(count).ToList();

                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (JToken j in one["asks"])
                {
                    asks.Add(new bidsmodel { price = j[0].ToString().ToDecimal(), amount = j[1].ToString().ToDecimal() });
                }
                // Asks are stored lowest price first.
                model.asks = asks.OrderBy(s => s.price).Take(count).ToList();
                return model;
            }
            catch (Exception ex)
            {
                log.Error("gateioapi_depth_:" + ex.Message);
                return null;
            }
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            // Created before the try so the catch can fill and return it; this method never
            // returns null.
            TradeModel model = new TradeModel();
            try
            {
               
                // Any type containing "buy" (for example "buy_market") becomes a buy order, and
                // one containing "sell" a sell; any other type places no order.
                if (type.Contains("buy"))
                {
                    // Because buy is tested first, a type containing both words is treated as a
                    // buy.
                    type = "buy";
                }
                else if (type.Contains("sell"))
                {
                    type = "sell";
                }
                else
                {
                    // This exception is caught below, so an unknown type returns status -1 with
                    // the fixed error text instead of reaching the caller.
                    throw new ArgumentException("unknown order type: " + type);
                }
                string reply = "";
                if (type.Equals("buy"))
                {
                    reply = DynamicJson.Parse(gateapi.buy(symbol, price, amount));
                }
                else
                {
                    reply = DynamicJson.Parse(gateapi.sell(symbol, price, amount));
                }
                // The reply's result field decides the outcome: the text false gives status -1
                // with the exchange message as data, any other value gives status 0 with
                // orderNumber as data.
                dynamic tradedynamjson = DynamicJson.Parse(reply);
                if (tradedynamjson.result.ToString() == "false")
                {
                    model.status = "-1";
                    model.data = tradedynamjson.message.ToString();
                }
                else
                {
                    model.status = "0";
                    model.data = tradedynamjson.orderNumber.ToString();
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Debug("gateio trade:" + ex.Message);
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }

        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // The client takes the order id before the symbol, the reverse of this method's
                // parameter order.
                dynamic oresult = DynamicJson.Parse(gateapi.getOrder(orderid, symbol));
                OrderInfoModel model = new OrderInfoModel();
                // Only a result of exactly true counts as success; anything else is logged at Info
                // level and null is returned.
                if (Convert.ToString(oresult.result) == "true")
                {
                    // Fields are mapped by name: initialRate to price, initialAmount to amount,
                    // rate to avg_price and amount to deal_amount; no creation time is taken from
                    // the reply.
                    model.price = oresult.initialRate.ToString();
                    model.amount = oresult.initialAmount.ToString();
                    model.order_id = oresult.id.ToString();
                    model.avg_price = oresult.rate.ToString();
                    model.deal_amount = oresult.amount.ToString();
                    model.create_date = "";
                    // Status codes: open becomes 0, done 2 and cancelled -1; any other status
                    // leaves model.status as the new model had it.
                    switch ((string)oresult.status.ToString())
                    {
                        case "open":
                            model.status = "0";
                            break;
                        case "done":
                            model.status = "2";
                            break;
                        case "cancelled":
                            model.status = "-1";
                            break;
                    }
                    return model;
                }
                else
                {
                    log.Info("获取gateio_orderinfo:" + oresult.ToString());
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("获取gateio_orderinfo" + ex.Message);
                return null;
            }
        }

        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            // Built outside the try so every path, including exceptions, returns a model.
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                dynamic result = DynamicJson.Parse(gateapi.cancelOrder(orderid, symbol));
                log.Info("gateio_cancel_order:" + result.ToString());
                // On success order_id echoes the id passed in, not a value read from the reply.
                if (result.result.ToString() == "true")
                {
                    model.result = "true";
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    model.error = result.message.ToString();
                    return model;
                }
            }
            catch (Exception ex)
            {
                log.Debug("gateio_cancel_order" + ex.Message);
                model.result = "false";
                // The exception message becomes the error text returned to the caller.
                model.error = ex.Message;
                return model;
            }
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                string str = gateapi.getBalances();
                JObject json = JObject.Parse(str);
                // A result other than true in any letter case returns an empty list, while any
                // exception returns null.
                if (DraneTor.Common.StrHelper.ToString(json["result"]).ToUpper() == "TRUE")
                {
                    string available = json["available"].ToString();
                    string resultlock = json["locked"].ToString();
                    // Flattens the object to text and strips braces, quotes, spaces and line
                    // breaks, so {"BTC": "1.5", "ETH": "2"} becomes BTC:1.5,ETH:2 and splits into
                    // BTC:1.5 and ETH:2.
                    string[] availableItems = available.Replace("{", "").Replace("}", "").Replace("\"", "").Replace(" ", "").Replace(Environment.NewLine, "").Split(',');
                    string[] lockedItems = resultlock.Replace("{", "").Replace("}", "").Replace("\"", "").Replace(" ", "").Replace(Environment.NewLine, "").Split(',');
                    // Available and locked items are paired by position, not by currency name, so
                    // both objects must list the same currencies in the same order; a shorter
                    // locked list throws and the method returns null.
                    int index = 0;
                    foreach (string restr in availableItems)
                    {
                        // For BTC:1.5, resqe[0] is BTC and resqe[1] is 1.5. An empty available
                        // object leaves one empty item with no colon, so resqe[1] throws and null
                        // is returned.
                        string[] resqe = restr.Split(':');
                        string[] resloc = lockedItems[index].ToString().Split(':');
                        list.Add(new BalanceInfo
                        {
                            symbol = resqe[0].ToString().ToUpper(),
                            balance = resqe[1].ToString().ToDecimal(),
                            frozen = resloc[1].ToString().ToDecimal()
                        });
                        index++;
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error("dranolor_get_balance:" + ex.Message);
                return null;
            }
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();

                // The client takes limit before period, the reverse of this method's parameter
                // order.
                string result = gateapi.getCandlestick2(symbol, limit, period);
                JObject json = JObject.Parse(result);
                // A result other than true in any letter case returns an empty list rather than
                // null.
                if (DraneTor.Common.StrHelper.ToString(json["result"]).ToLower() == "true")
                {
                    // Each data row is an array read by position: 0 is the id, 1 feeds both vol
                    // and amount, 2 close, 3 high, 4 low and 5 open; for a row
                    // [t,7,1.2,1.3,1.1,1.15] open is 1.15 and close 1.2.
                    foreach (JToken j in json["data"])
                    {
                        list.Add(new KlineInfo
                        {
                            id = Convert.ToInt64(j[0].ToString()),
                            open = j[5].ToString().ToDecimal(),
                            close = j[2].ToString().ToDecimal(),
                            high = j[3].ToString().ToDecimal(),
                            low = j[4].ToString().ToDecimal(),
                            vol = j[1].ToString().ToDecimal(),
                            amount = j[1].ToString().ToDecimal()
                        });
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Nothing catches this here, so callers receive NotSupportedException directly.
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}
