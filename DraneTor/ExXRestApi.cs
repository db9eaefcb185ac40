/*
 * Adapts an exchange REST client to the IRestApi interface, turning its raw JSON strings into the
 * program's model types. Order-book reads go through a Redis cache keyed by symbol, and ticker is
 * built from depth, so both share that cache. Trading, order lookup, cancellation and balance each
 * make one client call and map the response's code or status fields onto the program's status
 * strings. SetKey replaces the client held in a field, and every call after it uses the new keys.
 * Most methods catch exceptions, log them and return null or a failure model instead of throwing.
 */
using Autofac;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.Exx;
using PrileDor.Component.Tools;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class ExXRestApi : IRestApi
    {
        Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts with empty keys; calls made before SetKey go through this empty-key client.
        /// </summary>
        ExxRestApi exxapi = new ExxRestApi("", "");

        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // A new client instance is made instead of changing the old one, so later calls pick
            // up the new keys.
            exxapi = new ExxRestApi(sec_key, api_key);
        }

        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
                // Asks for five levels, but only level 0 of each side is read. The request goes
                // through depth and its cache, so it can return a cached book.
                DepthModel depthModel = depth(symbol, "5");
                if (depthModel != null && depthModel.asks.Count > 0 && depthModel.bids.Count > 0)
                {
                    // Reads the best level of each side; a missing book or an empty side gives
                    // null, as the catch below does.
                    model.buy = StrHelper.ToDouble(depthModel.bids[0].price.ToString());
                    model.buy_amount = StrHelper.ToDouble(depthModel.bids[0].amount.ToString());

                    model.sell = StrHelper.ToDouble(depthModel.asks[0].price.ToString());
                    model.sell_amount = StrHelper.ToDouble(depthModel.asks[0].amount.ToString());
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Error("exxbig_ticker" + ex.Message);
                return null;
            }
        }

        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel model = new DepthModel();
                string result = "";
                // The level count is not part of the key. The cached value is the whole response,
                // and trimming to `site` levels happens after parsing, so calls with different
                // counts share one entry.
                string key = "exxapi_depth_" + symbol;
                string jsonString = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(jsonString))
                {
                    result = jsonString;
                }
                else
                {
                    result = exxapi.getDepth(symbol);
                    // The fresh response is stored before it is parsed.
                    RedisCommon.SetDepth(key, result);
                }
                if (result == "")
                    return null;

                JObject jobject = JObject.Parse(result);
                List<bidsmodel> lstbids = new List<bidsmodel>();
                // `site` is a level count given as text, e.g. "5" gives 5. Text that isn't a
                // number throws here, and the catch turns that into null.
                int count = Convert.ToInt32(site);

                foreach (var item in jobject["bids"])
                {
                    lstbids.Add(new bidsmodel
                    {
                        price = DraneTor.Common.StrHelper.ToDecimal(item[0].ToString()),
                        amount = DraneTor.Common.StrHelper.ToDecimal(item[1].ToString()),
                    });
                }
                // Sorting bids from high to low puts the best bid at index 0. For example, bids
                // 10.1, 10.3 and 10.2 with a count of 2 keep 10.3 and 10.2.
                model.bids = lstbids.OrderByDescending(s => s.price).Take(count).ToList();
                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var item in jobject["asks"])
                {
                    asks.Add(new bidsmodel
                    {
                        price = DraneTor.Common.StrHelper.ToDecimal(item[0].ToString()),
                        amount = DraneTor.Common.StrHelper.ToDecimal(item[1].ToString()),
                    });
                }
                // Sorting asks from low to high puts the lowest ask at index 0, which is the level
                // ticker reads as the sell price.
                model.asks = asks.OrderBy(s => s.price).Take(count).ToList();
                return model;
            }
            catch (Exception ex)
            {
                log.Error("exxapi_depth:" + ex.Message);
                return null;
            }
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                string result = "";
                // Market types are turned into plain buy or sell, and the given price is passed on
                // unchanged with them.
                if (type == "buy_market")
                {
                    type = "buy";
                }
                if (type == "sell_market")
                    type = "sell";
                result = exxapi.newOrder(symbol, type, price, amount);

                // An empty response gives the same failure model as an exception, with status
                // "-1".
                if (result == "")
                {
                    model.status = "-1";
                    model.data = "下单异常！";
                    return model;
                }
                log.Info("exxtrade:" + result);
                dynamic s = DynamicJson.Parse(result);
                // A code of "100" means the order was accepted. Status "0" then carries the new
                // order id in data; any other code carries the response message.
                if (s.code.ToString() != "100")
                {
                    model.status = "-1";
                    model.data = s.message.ToString();
                }
                else
                {
                    model.status = "0"; ;
                    model.data = s.id.ToString();
                }

                return model;
            }
            catch (Exception ex)
            {
                log.Debug("exx trade:" + ex.Message);
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }

        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // The raw response is parsed before any check, so a body that isn't JSON goes
                // straight to the catch and gives null.
                dynamic result = DynamicJson.Parse(exxapi.getOrder(symbol, orderid));
                log.Info("exx_orderinfo:" + result.ToString());
                OrderInfoModel model = new OrderInfoModel();
                // This is a substring test on the whole JSON text. It passes if "id" appears
                // anywhere in it, not only as a field name.
                if (!result.ToString().Contains("id"))
                {
                    log.Info("获取exx_orderinfo:" + result.ToString());
                    return null;
                }
                model.amount = result.total_amount.ToString();
                model.order_id = result.id.ToString();
                model.avg_price = result.price.ToString();
                model.deal_amount = result.trade_amount.ToString();
                // The exchange timestamp is turned into a display string by the helper at the end
                // of the class.
                model.create_date = UnixTimestampToDateTime(result.trade_date.ToString());
                // Exchange codes are mapped to program codes: 0 to 0, 3 to 1, 5 to 5, 2 to 2 and 1
                // to -1. Any other code leaves status at the model's default.
                switch (result.status.ToString())
                {
                    case "0":
                        model.status = "0";
                        break;
                    case "3":
                        model.status = "1";
                        break;
                    case "5":
                        model.status = "5";
                        break;
                    case "2":
                        model.status = "2";
                        break;
                    case "1":
                        model.status = "-1";
                        break;
                    default:
                        break;
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Debug("dranolor_orderinfo" + ex.Message);
                return null;
            }
        }

        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                dynamic result = DynamicJson.Parse(exxapi.cancel(symbol, orderid));
                log.Info("exx_cancel_order:" + result.ToString());
                // Code "100" means the cancel was accepted, and the model echoes back the order id
                // that was asked for. On any other code the exchange message becomes the error.
                if (result.code.ToString() == "100")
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
                log.Debug("dranolor_cancel_order" + ex.Message);
                model.result = "false";
                // On an exception the error text is the exception message, not an exchange
                // message.
                model.error = ex.Message;
                return model;
            }
        }

        public string difficulty()
        {
            return "";
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            throw new NotSupportedException();
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balances = new List<BalanceInfo>();
                string balance = exxapi.getBalance();

                JObject jsonObject = JObject.Parse(balance);
                // Funds are parsed only when present, so a response without funds gives an empty
                // list, not null.
                if (StrHelper.ToString(jsonObject["funds"]).ToString() != "")
                {
                    JObject funds = (JObject)jsonObject["funds"];
                    foreach (KeyValuePair<string, JToken> keyValuePair in funds)
                    {
                        // A coin without a balance or freeze field reports "0" for it.
                        string available = "0";
                        string frozen = "0";
                        JObject coin = JObject.Parse(keyValuePair.Value.ToString());
                        var childList = ((JToken)coin).Children();
                        foreach (JToken jo in childList)
                        {
                            JProperty jp = (JProperty)jo;
                            string propertyName = jp.Name;
                            var result = jp.Value;
                            if (propertyName.Equals("balance"))
                            {
                                available = jp.Value.ToString();
                            }
                            if (propertyName.Equals("freeze"))
                            {
                                frozen = jp.Value.ToString();
                            }
                        }
                        // The coin key is upper-cased, so callers look up symbols in upper case.
                        balances.Add(new BalanceInfo { symbol = keyValuePair.Key.ToUpper(), balance = StrHelper.ToDecimal(available), frozen = StrHelper.ToDecimal(frozen) });
                    }
                }
                return balances;
            }
            catch (Exception ex)
            {
                log.Error("Exx_get_balance:" + ex.Message);
                // Returns null on failure, which callers can tell apart from the empty list
                // returned when there are no funds.
                return null;
            }

        }

        /// <summary>
        /// Reads the length of the text to choose the unit. Ten characters are taken as seconds
        /// (e.g. "1500000000"), and any other length as milliseconds (e.g. a 13-digit value).
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            var d = DateTime.MinValue;
            // The epoch base is passed through a local-time conversion, so the result is shown in
            // the machine's time zone.
            var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                d = timestamp.Length == 10 ? startTime.AddSeconds(long.Parse(timestamp)) : startTime.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {

                // Text that won't parse returns the epoch base string instead of throwing to
                // orderinfo.
                return startTime.ToString();
            }
            return d.ToString();
        }
    }
}
