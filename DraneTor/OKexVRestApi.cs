/*
 * Adapts an OKEx REST client to the IRestApi interface: each method calls one endpoint of the
 * wrapped client, parses the JSON reply with Json.NET or the client's DynamicJson helper, and maps
 * it onto the program's own models. SetKey replaces the wrapped client, and every method reads the
 * field at call time, so new credentials apply from the next call on. Depth replies are cached
 * through RedisCommon under a key per symbol and level count, while ticker always fetches fresh.
 * Failures are logged with NLog and returned as null or as a model marked failed, except
 * orderlist, which throws NotSupportedException.
 */
namespace DraneTor
{
    using DraneTor.Common;
    using DraneTor.Entity;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using NLog;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PrileDor.Component.Restapi;
    using PrileDor.Component.Restapi.OKEx;

    public partial class OKexVRestApi : IRestApi
    {
        /// <summary>
        /// Built with empty credentials until SetKey replaces it with a new instance.
        /// </summary>
        private PrileDor.Component.Restapi.OKEx.OKExRestApi okexapi = new PrileDor.Component.Restapi.OKEx.OKExRestApi("", "", "");

        private Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The three arguments go to the client constructor in the order secret key, api key,
        /// extend1, and the previous instance is dropped.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            okexapi = new PrileDor.Component.Restapi.OKEx.OKExRestApi(sec_key, api_key, extend1);
        }

        /// <summary>
        /// Reads a 20-level order book and reports the first bid and first ask of the parsed lists
        /// with their amounts, passing each value through decimal and then double.
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel t = new TickerModel();
                // Goes to the client directly and does not read or fill the Redis cache that depth
                // uses.
                string jsonstr = okexapi.getDepth(symbol, "20");
                JObject json = JObject.Parse(jsonstr);

                List<bidsmodel> buy = new List<bidsmodel>();

                int site = Convert.ToInt32("20");
                // Each level is an array whose element 0 is the price and element 1 the amount.
                foreach (var item in json["bids"])
                {
                    buy.Add(new bidsmodel { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                }
                buy.OrderByDescending(s => s.price).Take(site).ToList();
                // If the reply has no bids, indexing element 0 throws, and the catch below turns
                // that into a null ticker; the same holds for asks.
                t.buy = StrHelper.ToDouble(buy[0].price.ToString());
                t.buy_amount = StrHelper.ToDouble(buy[0].amount.ToString());

                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var item in json["asks"])
                {
                    asks.Add(new bidsmodel { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                }
                asks.OrderBy(s => s.price).Take(site).ToList();
                t.sell = StrHelper.ToDouble(asks[0].price.ToString());
                t.sell_amount = StrHelper.ToDouble(asks[0].amount.ToString());

                return t;
            }
            catch (Exception ex)
            {
                log.Error("okexapi_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// site is the number of levels, both sent to the endpoint and used to trim the parsed
        /// lists; if it does not parse as an integer, Convert.ToInt32 throws and null is returned.
        /// </summary>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel md = new DepthModel();
                string jsonstr = "";
                // The cache key holds the symbol and site, so a cached body serves only a request
                // for the same number of levels.
                string key = "okexapi_depth_" + symbol + "_" + site;
                // A non-empty cached body is used as is; otherwise a live request is made and its
                // body stored, so later calls with the same key read it.
                string cachedata = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(cachedata))
                {
                    jsonstr = cachedata;
                }
                else
                {
                    jsonstr = okexapi.getDepth(symbol, site);
                    RedisCommon.SetDepth(key, jsonstr);
                }

                // An empty body yields null; a body without bids or asks makes the foreach throw,
                // which also ends as null through the catch.
                if (jsonstr == "")
                {
                    return null;
                }
                else
                {
                    JObject json = JObject.Parse(jsonstr);

                    List<bidsmodel> buy = new List<bidsmodel>();

                    int iSite = Convert.ToInt32(site);
                    foreach (var item in json["bids"])
                    {
                        buy.Add(new bidsmodel { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                    }
                    // Bids sort highest price first and asks lowest first, so index 0 of each list
                    // is the best quote; Take keeps at most iSite levels, e.g. site "5" with 20
                    // bids returns the top 5.
                    md.bids = buy.OrderByDescending(s => s.price).Take(iSite).ToList();

                    List<bidsmodel> asks = new List<bidsmodel>();
                    foreach (var item in json["asks"])
                    {
                        asks.Add(new bidsmodel { price = StrHelper.ToDecimal(item[0].ToString()), amount = StrHelper.ToDecimal(item[1].ToString()) });
                    }
                    md.asks = asks.OrderBy(s => s.price).Take(iSite).ToList();

                    return md;
                }
            }
            catch (Exception ex)
            {
                log.Error("okexapi_depth_:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Translates the program's order type into an OKEx type and side pair and places the
        /// order; status "0" with the order id in data means accepted, and "-1" with a message
        /// means rejected or failed.
        /// </summary>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel md = new TradeModel();
            try
            {
                string side = "buy";

                switch (type)
                {
                    case "buy":
                        type = "limit";
                        side = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        side = "sell";
                        break;
                    case "buy_market":
                        type = "market";
                        side = "buy";
                        break;
                    case "sell_market":
                        type = "market";
                        side = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }
                string jsonstr = "";

                //限价 限数量 市场挡位
                if (type.Equals("limit"))
                {
                    jsonstr = okexapi.newOrders(type, side, symbol, "1", price, amount, "");
                }
                else
                {
                    //市价卖单 限数量 市场挡位
                    if (side.Equals("sell"))
                    {
                        jsonstr = okexapi.newOrders(type, side, symbol, "1", price, amount, "");
                    }
                    //市价买单 限金额 市场挡位
                    else
                    {
                        // A market buy is sized by funds rather than quantity: price times amount,
                        // e.g. price 50 and amount 2 send funds "100" with an empty size. A
                        // non-numeric price or amount throws here and ends in the catch.
                        jsonstr = okexapi.newOrders(type, side, symbol, "1", price, "", Convert.ToString(Convert.ToDouble(price) * Convert.ToDouble(amount)));
                    }
                }

                var json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(jsonstr);
                log.Info("okexapi下单:" + json.ToString());
                // order_id in the reply marks success; otherwise the exchange message, or the
                // whole reply when there is no message, becomes the error text.
                if (json.IsDefined("order_id"))
                {
                    md.status = "0";
                    md.data = json.order_id.ToString();
                }
                else if (json.IsDefined("message"))
                {
                    md.status = "-1";
                    md.data = json.message.ToString();
                }
                else
                {
                    md.status = "-1";
                    md.data = json.ToString();
                }

                return md;
            }
            catch (Exception ex)
            {
                // Parse or network errors are logged at Debug level and reported as a failed trade
                // with a fixed error text.
                log.Debug("okexapi trade:" + ex.Message);
                md.status = "-1";
                md.data = "下单异常！";
                return md;
            }
        }

        /// <summary>
        /// result is the string "true" or "false"; on success the caller's own orderid is echoed
        /// back, not the id read from the reply.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel md = new CancelOrderModel();
            try
            {
                var json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(okexapi.cancel(orderid, symbol));

                log.Info("okexapi_cancel_order:" + json.ToString());

                if (json.IsDefined("order_id"))
                {
                    md.result = "true";
                    md.order_id = orderid;
                    return md;
                }
                else
                {
                    md.result = "false";
                    md.error = json.message.ToString();
                    return md;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from reading message, is reported with its text in
                // error.
                log.Debug("okexapi_cancel_order" + ex.Message);
                md.result = "false";
                md.error = ex.Message;
                return md;
            }
        }

        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                OrderInfoModel md = new OrderInfoModel();
                var json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(okexapi.getOrder(orderid, symbol));

                // The check is a substring test on the whole reply text, so any reply containing
                // order_id is read as an order record.
                if (Convert.ToString(json.ToString()).Contains("order_id"))
                {
                    md.price = json.price.ToString();
                    md.amount = json.size.ToString();
                    md.order_id = json.order_id.ToString();
                    // The average fill price is executed value over filled size, for example 150
                    // over 3 gives 50; with nothing filled it is 0.
                    md.avg_price = StrHelper.ToString(StrHelper.ToDouble(json.filled_size.ToString()) > 0 ? StrHelper.ToDouble(json.executed_value.ToString()) / StrHelper.ToDouble(json.filled_size.ToString()) : 0);
                    md.deal_amount = json.filled_size.ToString();
                    // create_date is always left empty.
                    md.create_date = "";

                    ///订单状态 0 等待成交 挂单中 1 部分成交 2 交易完成 -1 订单取消
                    switch (json.status.ToString())
                    {
                        case "open":
                            md.status = "0";
                            break;
                        case "done":
                            md.status = "2";
                            break;
                        case "part_filled":
                            md.status = "1";
                            break;
                        case "cancelled":
                            md.status = "-1";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Replies without an order record are logged at Info level and give null, the
                    // same as an exception does.
                    log.Info("获取okexapi_orderinfo:" + json.ToString());
                    return null;
                }

                return md;
            }
            catch (Exception ex)
            {
                log.Debug("获取okexapi_orderinfo" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns one BalanceInfo per currency, with hold reported as frozen; the list is empty
        /// when the reply mentions no currency, and null when parsing fails.
        /// </summary>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> md = new List<BalanceInfo>();
                var jsonstr = okexapi.getAccounts();
                /*返回结果
                 {"result":[{
                 "currency": "USD",
                    "balance": 81358.19,
                    "available": 80532.19,
                    "hold": 826.00,
                    "profit-real": "0.00",
                    "profit-unreal": "0.00",
                    "profit-ratio": "0.00000000"
                    },
                    {
                 "title": "Ethereum",
                 "currency": "ETH",
                    "symbol": "ETH",
                    "balance": 7.54727248,
                    "available": 7.54521771,
                    "hold": 0.00205477,
                    "profit-real": "0.00",
                    "profit-unreal": "0.00",
                    "profit-ratio": "0.00000000"
                    }]}
                */
                jsonstr = jsonstr.ToString().Replace("[", "{\"result\":[").Replace("]", "]}");

                // The accounts endpoint returns a bare array, which the Replace calls above wrap
                // into an object with a result property so JObject can parse it; each [ and ] in
                // the text is rewritten, not only the outer pair.
                JObject json = JObject.Parse(jsonstr);

                if (StrHelper.ToString(json.ToString()).Contains("currency"))
                {
                    if (json.ToString().Contains("currency"))
                    {
                        foreach (var item in json["result"])
                        {
                            // Currency codes are upper-cased so callers can compare symbols
                            // regardless of the case the exchange uses.
                            md.Add(new BalanceInfo { symbol = item["currency"].ToString().ToUpper(), balance = StrHelper.ToDecimal(item["balance"].ToString()), frozen = StrHelper.ToDecimal(item["hold"].ToString()) });
                        }
                    }

                    return md;
                }
                else
                {
                    return md;
                }
            }
            catch (Exception ex)
            {
                log.Error("coinall_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns candles for the window ending now; null on any failure and an empty list when
        /// the exchange sends none.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> md = new List<KlineInfo>();
                // period is the candle length in seconds (60, 3600, 86400, ...); the window in UTC
                // spans limit candles of it, and limit caps how many come back.
                var jsonstr = okexapi.getCandles(symbol, period, DateTime.UtcNow.AddSeconds(-Convert.ToDouble(period) * Convert.ToDouble(limit)), DateTime.UtcNow, limit);
                //[["2018-01-31T08:49:00.000Z","4",2,3,0.579,1.33,5],} 
                //日期 开 高 低 收 可交易币数量 主交易币数量 计价币数量
                JArray json = JArray.Parse(jsonstr);

                // An empty array yields an empty list, not null.
                if (json.Count > 0)
                {
                    foreach (var item in json)
                    {
                        // Columns read are time, open, high, low, close and volume; vol is volume
                        // times close, e.g. volume 2 at close 50 gives 100, amount is the raw
                        // volume, and id is always 0.
                        md.Add(new KlineInfo { id = Convert.ToInt32(0), open = StrHelper.ToDecimal(item[1].ToString()), close = StrHelper.ToDecimal(item[4].ToString()), high = StrHelper.ToDecimal(item[2].ToString()), low = StrHelper.ToDecimal(item[3].ToString()), vol = StrHelper.ToDecimal(item[5].ToString()) * StrHelper.ToDecimal(item[4].ToString()), amount = StrHelper.ToDecimal(item[5].ToString()) });
                    }
                }

                return md;
            }
            catch (Exception ex)
            {
                log.Error("okexapi_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Not provided by this adapter; callers get NotSupportedException rather than an empty
            // list.
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            // Always returns an empty string for this exchange.
            return "";
        }
    }
}
