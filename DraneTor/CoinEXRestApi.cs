/*
 * Adapts a Coinex REST client to the program's IRestApi interface. It turns the client's JSON
 * replies into the program's ticker, depth, order, balance and kline models. Most methods call one
 * client method, parse the reply, and treat a "message" equal to "OK" in any letter case as
 * success. Other replies and caught exceptions are logged and returned as null or as a model
 * carrying an error status. All methods share one client field that SetKey replaces, and depth
 * replies are cached through RedisCommon under a key built from the symbol.
 */
using PrileDor.Component.Restapi.Coinex;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using Newtonsoft.Json.Linq;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using Autofac;
using NLog;

namespace DraneTor
{
    public class CoinEXRestApi : IRestApi
    {

        /// <summary>
        /// Shared by every method; it starts with empty key strings and is only swapped out by
        /// SetKey, so each call uses whichever keys were set last.
        /// </summary>
        PrileDor.Component.Restapi.Coinex.CoinexRestApi Coinexapi = new CoinexRestApi("", "");
        NLog.Logger log = LogManager.GetCurrentClassLogger();
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // The secret key is passed first and the API key second, in the same order the method
            // receives them; extend1 is ignored.
            Coinexapi = new CoinexRestApi(sec_key, api_key);
        }
        /// <summary>
        /// Returns null both when the reply message is not OK and when anything throws, such as a
        /// missing ticker field, so callers cannot tell the two apart.
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel tickerModel = new TickerModel();
                string str = Coinexapi.getTicker(symbol);
                dynamic data = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(str);
                if (StrHelper.ToString(data.message).ToUpper() == "OK")
                {
                    tickerModel.buy = StrHelper.ToDouble(data.data.ticker.buy.ToString());
                    tickerModel.buy_amount = StrHelper.ToDouble(data.data.ticker.buy_amount.ToString());
                    tickerModel.sell = StrHelper.ToDouble(data.data.ticker.sell.ToString());
                    tickerModel.sell_amount = StrHelper.ToDouble(data.data.ticker.sell_amount.ToString());
                    tickerModel.last = StrHelper.ToDouble(data.data.ticker.last.ToString());
                    return tickerModel;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("Coinexapi_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// site is the number of price levels kept on each side; it is parsed with Convert.ToInt32,
        /// so non-numeric text throws and the method returns null.
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {

            try
            {

                DepthModel Models = new DepthModel();
                string json = "";
                // The key depends only on the symbol, so calls with different site values share
                // one cached reply and only the truncation below differs.
                string rdkey = "coinpark_ticker_" + symbol;
                string depth = RedisCommon.GetDepth(rdkey);
                if (!string.IsNullOrEmpty(depth))
                {
                    json = depth;
                }
                else
                {
                    // The fetched reply is written to the cache as it is, before it is checked, so
                    // an empty or non-OK reply is stored the same way as a good one.
                    json = Coinexapi.getDepth(symbol, "20", "0");
                    RedisCommon.SetDepth(rdkey, json);
                }
                // An empty reply, whether from the cache path or the client, yields null before
                // any JSON parsing.
                if (json == "" ) 
                {
                    return null;
                }
                JObject data = JObject.Parse(json);
                if (StrHelper.ToString(data["message"]).ToUpper() == "OK")
                {
                    List<bidsmodel> bids = new List<bidsmodel>();
                    int count = Convert.ToInt32(site);
                    foreach (var item in data["data"]["bids"])
                    {

                        bids.Add(new bidsmodel
                        {
                            price = StrHelper.ToDecimal(item[0].ToString()),
                            amount = StrHelper.ToDecimal(item[1].ToString()),

                        });
                    }
                    // Bids are sorted highest price first and then cut to count; for example, site
                    // "5" with 20 bids keeps the 5 best, a count above the list size keeps all,
                    // and a negative count keeps none.
                    Models.bids = bids.OrderByDescending(s => s.price).Take(count).ToList();

                    List<bidsmodel> Asks = new List<bidsmodel>();
                    foreach (var item in data["data"]["asks"])
                    {

                        Asks.Add(new bidsmodel
                        {
                            price = StrHelper.ToDecimal(item[0].ToString()),
                            amount = StrHelper.ToDecimal(item[1].ToString())

                        });
                    }
                    // Asks are sorted lowest price first, so index 0 of each side is the best
                    // price on that side.
                    Models.asks = Asks.OrderBy(s => s.price).Take(count).ToList();
                    return Models;
                }

                // A parsed but non-OK reply returns the empty model with bids and asks unset,
                // unlike the exception path, which returns null.
                log.Error("Coinexapi_depth:" + json);
                return Models;
            }
            catch(Exception ex)
            {
                log.Error("Coinexapi_depth:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// type must be one of buy, sell, buy_market or sell_market; it is split into a side (s)
        /// and an order kind (limit or market) that the client receives separately.
        /// </summary>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel tradeModel = new TradeModel();
            try
            {
                string s = "buy";
                switch (type)
                {
                    case "buy": s = "buy"; type = "limit"; break;
                    case "sell": s = "sell"; type = "limit"; break;
                    case "buy_market": s = "buy"; type = "market"; break;
                    case "sell_market": s = "sell"; type = "market"; break;
                    default: type = ""; break;
                }
                // Any other type is rejected with status "-1" and a parameter-error message,
                // without calling the exchange.
                if (type == "")
                {
                    tradeModel.status = "-1";
                    tradeModel.data = "参数错误！";
                    return tradeModel;
                }
                if (type == "market" && s == "buy")
                {

                    // For a market buy the amount sent becomes price times amount, a total to
                    // spend; for example, price "2.5" and amount "4" send amount "10.0". Market
                    // sells keep the original amount.
                    amount = (StrHelper.ToDecimal(price) * StrHelper.ToDecimal(amount)).ToString();
                }
                log.Info("Coinexapi下单参数->symbol:"+symbol+ ",type:" + type + ",price:" + price + ",amount:" + amount);
                // price is passed even for market orders; only the amount is changed above.
                string str = Coinexapi.newOrder(symbol, s, type, price, amount);
                log.Info("Coinexapi下单:"+ str);
                // An empty reply is reported as status "-1" with a request-failed message instead
                // of being parsed.
                if (str == "")
                {
                    tradeModel.status = "-1";
                    tradeModel.data = "下单请求失败！";
                    return tradeModel;
                }
                dynamic data = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(str);
                // Status mapping: "0" with the new order id in data on OK, "10010" with the
                // exchange message when the reply has code 107, and "-1" with the message
                // otherwise.
                if (StrHelper.ToString(data.message).ToUpper() == "OK")
                {
                    tradeModel.status = "0";
                    tradeModel.data = data.data.id.ToString();
                }
                else if (data.IsDefined("code") && data.code.ToString() == "107")
                {
                    tradeModel.status = "10010";
                    tradeModel.data = data.message.ToString();
                }
                else
                {
                    tradeModel.status = "-1";
                    tradeModel.data = data.message.ToString();
                }
                return tradeModel;
            }
            catch (Exception ex)
            {
                // Exceptions never escape; they become status "-1" with the exception text as
                // data.
                log.Error("Coinexapi_trade" + ex.Message);
                tradeModel.status = "-1";
                tradeModel.data = ex.Message;
                return tradeModel;
            }
        }

        /// <summary>
        /// Returns a filled model on OK, a model holding only status "2" for code 600, and null for
        /// other replies or any exception.
        /// </summary>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {

            try
            {
                // The reply is parsed without an empty-string check, so an empty or malformed
                // reply throws and ends in the catch block's null.
                dynamic data = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(Coinexapi.queryOrderId(symbol, orderid));
                log.Info("获取Coinexapi_orderinfo:" + data.ToString());
                OrderInfoModel orderInfoModel = new OrderInfoModel();
                if (StrHelper.ToString(data.message).ToUpper() == "OK")
                {
                    var myData = data.data;
                    orderInfoModel.amount = myData.amount.ToString();
                    orderInfoModel.order_id = myData.id.ToString();
                    orderInfoModel.price = myData.price.ToString();
                    orderInfoModel.deal_amount = myData.deal_amount.ToString();
                    // create_time goes through UnixTimestampToDateTime, so the model receives a
                    // formatted local date string, not a number.
                    orderInfoModel.create_date = UnixTimestampToDateTime(myData.create_time.ToString());
                    orderInfoModel.avg_price = myData.avg_price.ToString();
                    orderInfoModel.fill_fees = myData.deal_fee.ToString();
                    // Exchange states map to "0" unfilled, "1" partly filled, "2" done and "-1"
                    // cancelled; any other state leaves status at the model's default.
                    switch ((string)myData.status.ToString())
                    {
                        case "not_deal": orderInfoModel.status = "0"; break;
                        case "part_deal": orderInfoModel.status = "1"; break;
                        case "done": orderInfoModel.status = "2"; break;
                        case "cancel": orderInfoModel.status = "-1"; break;
                    }
                    return orderInfoModel;
                }
                else if (data.code.ToString() == "600")
                {
                    orderInfoModel.status = "2";
                    return orderInfoModel;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Logged at Debug level, while most other methods here log failures at Error.
                log.Debug("Coinexapi_orderinfo" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// result is the string "true" or "false"; order_id is set only on success and error only
        /// on failure, including caught exceptions.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel cancelOrderModel = new CancelOrderModel();
            try
            {
                dynamic data = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(Coinexapi.cancel(symbol, orderid));
                log.Info("Coinexapi_cancel_order:" + data.ToString());
                if (StrHelper.ToString(data.message).ToUpper() == "OK")
                {
                    cancelOrderModel.result = "true";
                    cancelOrderModel.order_id = orderid;
                    return cancelOrderModel;
                }
                else
                {
                    cancelOrderModel.result = "false";
                    cancelOrderModel.error = data.message.ToString();
                    return cancelOrderModel;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Coinexapi_cancel_order"+ex.Message);
                cancelOrderModel.result = "false";
                cancelOrderModel.error = ex.Message;
                return cancelOrderModel;
            }
        }

        /// <summary>
        /// A 10-character timestamp is read as seconds and any other length as milliseconds; for
        /// example, "1500000000" adds seconds and "1500000000000" adds milliseconds to the epoch.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            // The epoch is shifted into the machine's local time zone, so the returned text shows
            // local time formatted with the current culture.
            var dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 01, 01));
            DateTime dt = DateTime.MinValue;
            try
            {
                dt = (timestamp.Length == 10) ? dtStart.AddSeconds(long.Parse(timestamp)) : dtStart.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // On unparsable input the epoch itself is returned as text rather than an error.
                return dtStart.ToString();
            }
            return dt.ToString();
        }

        /// <summary>
        /// limit is passed to getkline before period. Each row is an array read by position as
        /// time, open, close, high, low, volume and amount.
        /// </summary>
        public List<Entity.KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<Entity.KlineInfo> Models = new List<Entity.KlineInfo>();       
                string json = Coinexapi.getkline(symbol, limit, period);
                if(json == "")
                {
                    return null;
                }
                JObject data = JObject.Parse(json);

                if (StrHelper.ToString(data["message"]).ToUpper() == "OK")
                {

                    foreach (var item in data["data"])
                    {
                        Models.Add(new Entity.KlineInfo
                        {
                            id = Convert.ToInt32(item[0].ToString()),
                            open = StrHelper.ToDecimal(item[1].ToString()),
                            close = StrHelper.ToDecimal(item[2].ToString()),
                            high = StrHelper.ToDecimal(item[3].ToString()),
                            low = StrHelper.ToDecimal(item[4].ToString()),
                            vol = StrHelper.ToDecimal(item[5].ToString()),
                            amount = StrHelper.ToDecimal(item[6].ToString()),

                        });
                    }

                    return Models;


                }
                else
                {
                    // Only the exchange message is logged on a non-OK reply, and null is returned
                    // just as for an empty reply or an exception.
                    log.Error(StrHelper.ToString(data["message"]));
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// data must be a JSON object keyed by currency name; each property becomes one entry with
        /// the name upper-cased, "available" as balance and "frozen" as frozen.
        /// </summary>
        public List<Entity.BalanceInfo> get_balance()
        {
            try
            {
                List<Entity.BalanceInfo> Models = new List<Entity.BalanceInfo>();
                string json = Coinexapi.getBalance();      
                if (json == "")
                {
                    return null;
                }
                JObject data = JObject.Parse(json);
                if (StrHelper.ToString(data["message"]).ToUpper() == "OK")
                {
                    foreach (var item in data["data"])
                    {
                        var name = ((JProperty)item).Name;
                        var value = ((JProperty)item).Value;
                        Models.Add(new Entity.BalanceInfo
                        {
                            symbol = name.ToUpper(),
                            balance = StrHelper.ToDecimal(value["available"].ToString()),
                            frozen = StrHelper.ToDecimal(value["frozen"].ToString()),
                        });
                    }
                }
                else
                {
                    log.Error("coinex_get_balance:" + StrHelper.ToString(json));
                    return null;
                }
                return Models;
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Always throws, and since there is no catch here the exception reaches the caller, unlike
        /// the other members.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string difficulty()
        {
            return "";
        }
    }

}
