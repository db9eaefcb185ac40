/*
 * Adapts a Binance REST client to the IRestApi contract, turning the exchange's raw JSON replies
 * into the program's own models for quotes, order books, orders, candles and balances. SetKey
 * replaces the client, so every later call runs with the keys given there. ticker and depth read
 * Redis through RedisCommon first and fetch from the exchange only when nothing is cached, then
 * store the raw or serialised reply under a per-symbol key. Each public method catches its own
 * exceptions, logs them, and returns null or a failure model instead of throwing, except
 * difficulty and orderlist.
 */
using PrileDor.Component.Restapi.BiAn;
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
    /// <summary>
    /// Keeps one client instance per adapter object, so keys set on one instance do not reach
    /// another.
    /// </summary>
    public class BiAnRestApi : IRestApi
    {
        /// <summary>
        /// Holds empty keys until SetKey runs. Every exchange call in this class goes through this
        /// field.
        /// </summary>
        private BinanceRestApi bianrest = new BinanceRestApi("", "");
        /// <summary>
        /// Shared by every method to record requests, replies and caught exceptions.
        /// </summary>
        private Logger log = LogManager.GetCurrentClassLogger();
        #region 币安
        /// <summary>
        /// 设置key
        /// </summary>
        /// <param name="sec_key"></param>
        /// <param name="api_key"></param>
        /// <param name="extend1"></param>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // extend1 is accepted for the interface but not used. The whole client is rebuilt
            // rather than updated.
            bianrest = new BinanceRestApi(sec_key, api_key);
        }
        /// <summary>
        /// 行情信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                // Stays empty until it is filled from either the cache or a fresh book.
                TickerModel tickerInfo = new TickerModel();
                //先判断redis
                var key = "bian_ticker_" + symbol;
                // A cached value is returned as it is, with no fresh exchange call.
                var redisstr = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(redisstr))
                {
                    tickerInfo = JsonConvert.DeserializeObject<TickerModel>(redisstr);
                    return tickerInfo;
                }
                // The best quote is taken from the order book rather than a ticker call. Passing
                // "" as the second argument leaves the book size to the client.
                var depth = bianrest.getdepth(symbol, "");
                var res = DynamicJson.Parse(depth);
                // Index [0] is read as the best level without any sorting, so this relies on the
                // exchange listing bids from highest price and asks from lowest. An empty side
                // throws, which the catch turns into a null result.
                tickerInfo.buy = Convert.ToDouble(res.bids[0][0].ToString());
                tickerInfo.buy_amount = Convert.ToDouble(res.bids[0][1].ToString());
                tickerInfo.sell = Convert.ToDouble(res.asks[0][0].ToString());
                tickerInfo.sell_amount = Convert.ToDouble(res.asks[0][1].ToString());
                var restr = JsonConvert.SerializeObject(tickerInfo);
                // The next ticker call for this symbol is answered from this stored JSON.
                RedisCommon.SetDepth(key, restr);
                return tickerInfo;
            }
            catch (Exception ex)
            {
                log.Error("bian_ticker" + ex.Message);
                // Callers must handle null for any failure, including a missing bid or ask level.
                return null;
            }
        }
        /// <summary>
        /// 盘口信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site">盘口层数</param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                string result = "";
                //先判断redis
                var key = "bian_depth_" + symbol;
                // The cache key holds no site value, so calls with different depths share one
                // cached book and differ only in how many levels Take keeps below.
                var redisstr = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(redisstr))
                {
                    result = redisstr;
                }
                else
                {
                    // The raw book is cached under its own "bian_depth_" key, apart from the
                    // ticker that ticker caches. The ",[]" removal drops empty trailing elements
                    // from the raw text before it is parsed.
                    result = bianrest.getdepth(symbol, "20").Replace(",[]", "");
                    RedisCommon.SetDepth(key, result);
                }
                // An empty reply yields null, and in that case nothing usable was parsed.
                if (result == "") return null;
                JObject job = JObject.Parse(result);
                log.Error($"bian_depth:{job}");
                DepthModel md = new DepthModel();
                // Without a "bids" member the model comes back with bids and asks left unset
                // instead of null.
                if (result.Contains("bids"))
                {
                    // site sets the levels kept per side. For example, "5" keeps five levels, null
                    // converts to 0 and gives empty lists, and a non-numeric value throws and ends
                    // in the catch.
                    int number = Convert.ToInt32(site);
                    List<bidsmodel> lst = new List<bidsmodel>();
                    foreach (var item in job["bids"])
                    {
                        lst.Add(new bidsmodel()
                        {
                            price = Convert.ToDecimal(item[0].ToString()),
                            amount = Convert.ToDecimal(item[1].ToString())
                        });
                    }
                    // Bids are sorted highest first. For prices 10, 12 and 11 with site "2", the
                    // result is 12 then 11.
                    md.bids = lst.OrderByDescending(s => s.price).Take(number).ToList();
                    List<bidsmodel> lsta = new List<bidsmodel>();
                    foreach (var item in job["asks"])
                    {
                        lsta.Add(new bidsmodel()
                        {
                            price = Convert.ToDecimal(item[0].ToString()),
                            amount = Convert.ToDecimal(item[1].ToString())
                        });
                    }
                    // Asks are sorted lowest first, so the best offer is always at index 0.
                    md.asks = lsta.OrderBy(s => s.price).Take(number).ToList();
                }
                return md;
            }
            catch (Exception e)
            {
                log.Error("bian_depth:" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// 交易
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="type">buy买入,sell卖出,buy_market市价买单,sell_market市价卖单</param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // Starts as "buy" and is overwritten by each known type.
                string side = "buy";
                // The caller's type sets both order type and side. For example, "sell_market"
                // becomes MARKET with side sell, and anything unknown becomes "".
                switch (type)
                {
                    case "buy":
                        type = "LIMIT";
                        side = "buy";
                        break;
                    case "sell":
                        type = "LIMIT";
                        side = "sell";
                        break;
                    case "buy_market":
                        type = "MARKET";
                        side = "buy";
                        break;
                    case "sell_market":
                        type = "MARKET";
                        side = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }
                // An unknown type returns status "-1" before any request is sent.
                if (type == "")
                {
                    model.status = "-1";
                    model.data = "参数错误！";
                    return model;
                }
                log.Info($"bian下单参数->symbol:{symbol},type:{type},side:{side},price:{price},amount:{amount}");
                var timeInForce = "GTC";
                // A market order sends no price and no time-in-force, so any price the caller
                // passed is dropped.
                if (type == "MARKET")
                {
                    timeInForce = "";
                    price = "";
                }
                var result = bianrest.postNewOrder(symbol, side, type, timeInForce, amount, price, "", "", "", "", "30000");
                var obj = DynamicJson.Parse(result);
                log.Info("bian下单:" + obj);
                // A reply with "msg" is treated as a rejection. Otherwise the order is taken as
                // placed and its orderId is returned.
                if (obj.IsDefined("msg"))
                {
                    var code = Convert.ToString(obj.code);
                    // Only exchange code "-2010" gets the separate status "10010". Every other
                    // error code becomes "-1". In both cases the exchange message is passed back.
                    if (code == "-2010")
                    {
                        model.status = "10010";
                        model.data = Convert.ToString(obj.msg);
                        return model;
                    }
                    model.status = "-1";
                    model.data = Convert.ToString(obj.msg);
                }
                else
                {
                    // Status "0" with the orderId in data is the success shape that callers test
                    // for.
                    model.status = "0";
                    model.data = Convert.ToString(obj.orderId);
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Debug("bian trade:" + ex.Message);
                // A thrown error, such as an unparsable reply, is reported like a rejected order
                // with a fixed message.
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }
        /// <summary>
        /// 撤销订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                var result = bianrest.cancelOrder(symbol, orderid, "", "", "30000");
                dynamic obj = DynamicJson.Parse(result);
                log.Info("撤销订单bian_cancel_order:" + obj);
                // Any reply that carries "code" counts as a failed cancel. The error text is read
                // from its "msg" field.
                if (obj.IsDefined("code"))
                {
                    model.result = "false";
                    model.error = Convert.ToString(obj.msg);
                    return model;
                }
                // On success the orderId echoed by the exchange is returned, not the orderid the
                // caller passed.
                model.result = "true";
                model.order_id = Convert.ToString(obj.orderId);
                return model;
            }
            catch (Exception ex)
            {
                log.Debug("bian_cancel_order" + ex.Message);
                model.result = "false";
                // Unlike a rejected cancel, the error text here is the exception message and not
                // an exchange message.
                model.error = ex.Message;
                return model;
            }
        }
        /// <summary>
        /// 订单信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var result = bianrest.getQueryOrder(symbol, orderid, "", "5000");
                var obj = DynamicJson.Parse(result);
                log.Info("获取bian_orderinfo:" + obj);
                OrderInfoModel info = new OrderInfoModel();
                // An error reply gives null, the same result as an exception, so callers cannot
                // tell the two apart.
                if (obj.IsDefined("code"))
                {
                    return null;
                }
                info.amount = Convert.ToString(obj.origQty);
                info.order_id = Convert.ToString(obj.orderId);
                info.price = Convert.ToString(obj.price);
                decimal avg = 0;
                // The average fill price is quote spent divided by quantity filled. For example,
                // 150 over 3 gives 50. With nothing spent it stays 0 and no division is attempted.
                if (StrHelper.ToDecimal(Convert.ToString(obj.cummulativeQuoteQty)) > 0)
                {
                    avg = (StrHelper.ToDecimal(Convert.ToString(obj.cummulativeQuoteQty))) / (StrHelper.ToDecimal(Convert.ToString(obj.executedQty)));
                }
                info.avg_price = avg.ToString();
                /*NEW(新建未成交)
                PARTIALLY_FILLED(部分成交)
                PENDING_CANCEL(等待撤销)
                FILLED(全部成交)
                CANCELED(用户撤销)*/
                info.deal_amount = Convert.ToString(obj.executedQty);
                // The order time becomes a local date string through the helper below.
                info.create_date = UnixTimestampToDateTime(Convert.ToString(obj.time));
                // The exchange status is mapped to this program's codes. Any status not listed
                // leaves info.status at its default.
                switch (Convert.ToString(obj.status))
                {
                    case "NEW":
                        info.status = "0";
                        break;
                    case "PARTIALLY_FILLED":
                        info.status = "1";
                        break;
                    case "PENDING_CANCEL":
                        info.status = "5";//特殊类型：等待撤销；
                        break;
                    case "FILLED":
                        info.status = "2";
                        break;
                    case "CANCELED":
                        // A cancelled order reports "-1", the same code trade uses for failure.
                        info.status = "-1";
                        break;

                }
                return info;
            }
            catch (Exception ex)
            {
                log.Debug("bian_orderinfo" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Turns a Unix timestamp string into a local-time DateTime string formatted by the current
        /// culture.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            var start = DateTime.MinValue;
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); // 当地时区
            try
            {
                // A 10-character value is read as seconds. Any other length, such as 13 digits, is
                // read as milliseconds.
                if (timestamp.Length == 10)
                {
                    start = startTime.AddSeconds(long.Parse(timestamp));
                }
                else
                {
                    start = startTime.AddMilliseconds(long.Parse(timestamp));
                }
            }
            catch (Exception)
            {
                // Unparsable or null input does not throw. It returns the epoch itself as text.
                return startTime.ToString();
            }
            return start.ToString();
        }
        /// <summary>
        /// Not offered for this exchange. Callers through IRestApi get NotSupportedException.
        /// </summary>
        public string difficulty()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// k线
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="period"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                string period_s = "1m";
                // Maps this program's period names to exchange intervals. For example, "60min"
                // becomes "1h" and "1mon" becomes "1M", while any unknown period falls back to one
                // minute.
                switch (period)
                {
                    case "1min":

                        period_s = "1m";

                        break;
                    case "3min":

                        period_s = "3m";

                        break;
                    case "5min":

                        period_s = "5m";

                        break;
                    case "15min":

                        period_s = "15m";

                        break;
                    case "30min":

                        period_s = "30m";

                        break;
                    case "60min":

                        period_s = "1h";

                        break;
                    case "1day":

                        period_s = "1d";

                        break;
                    case "1week":

                        period_s = "1w";

                        break;
                    case "1mon":

                        period_s = "1M";

                        break;
                    default:
                        period_s = "1m";
                        break;
                }
                List<KlineInfo> list = new List<KlineInfo>();
                var result = bianrest.getKlines(symbol, period_s, limit, "", "");
                // An empty reply gives null before any parsing is tried.
                if (result == "") return null;
                dynamic o = DynamicJson.Parse(result);
                // Candles arrive as a JSON array, so an object carrying "code" marks an error,
                // which is logged with the raw reply and returned as null.
                if (o.IsDefined("code"))
                {
                    log.Error("bian_get_lineinfo:" + result);
                    return null;
                }
                // The same text is parsed a second time as a JArray so each candle can be read by
                // position.
                JArray job = JArray.Parse(result);
                foreach (var item in job)
                {
                    // Each candle is read by position: item[0] is the open time, used as id, items
                    // 1 to 5 are open, high, low, close and volume, and item[7], the quote
                    // volume, fills amount.
                    list.Add(new KlineInfo()
                    {
                        id = Convert.ToInt64(item[0].ToString()),
                        open = item[1].ToString().ToDecimal(),
                        high = item[2].ToString().ToDecimal(),
                        low = item[3].ToString().ToDecimal(),
                        close = item[4].ToString().ToDecimal(),
                        vol = item[5].ToString().ToDecimal(),
                        amount = item[7].ToString().ToDecimal()
                    });
                }
                return list;
            }
            catch (Exception e)
            {
                log.Error("Fcoin_get_lineinfo:" + e.Message);
                // Any candle that fails to convert discards the whole list and returns null.
                return null;
            }
        }
        /// <summary>
        /// 余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> lstbalance = new List<BalanceInfo>();
                var result = bianrest.accountInfor("5000");
                // A reply without "balances", such as an error object, gives an empty list rather
                // than null, so an empty result does not prove zero holdings.
                if (StrHelper.ToString(result).Contains("balances"))
                {
                    dynamic obj = DynamicJson.Parse(result);
                    foreach (var item in obj.balances)
                    {
                        // Asset names are upper-cased. Free funds go to balance and locked funds
                        // go to frozen.
                        lstbalance.Add(new BalanceInfo()
                        {
                            symbol = item.asset.ToString().ToUpper(),
                            balance = StrHelper.ToDecimal(item.free),
                            frozen = StrHelper.ToDecimal(item.locked),
                        });
                    }
                }
                return lstbalance;
            }
            catch (Exception ex)
            {
                log.Error("bian_get_balance:" + ex.Message);
                // Only a thrown exception produces null here.
                return null;
            }

        }
        /// <summary>
        /// Not offered for this exchange. It always throws NotSupportedException.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
