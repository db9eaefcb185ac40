/*
 * Wraps an exchange's REST endpoints behind IRestApi, turning each JSON reply into the program's
 * model types. Public market data (depth, ticker, klines) goes through a key-less client, and
 * account calls (trade, order info, cancel, balance) go through a signed client that SetKey
 * rebuilds. Replies carrying an "error_code" field are treated as failures. Most methods catch
 * every exception, log it, and return null or a model with a failure status instead of throwing.
 * ticker alone shares state beyond the instance, reading and writing a RedisCommon entry keyed by
 * symbol.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.OKex;
using PrileDor.Component.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public class OkexRestApi :IRestApi
    {
        Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Client with no keys, used only for the public market-data calls in depth, ticker and
        /// get_lineinfo.
        /// </summary>
        private StockRestApi getRequest = new StockRestApi("https://www.okex.com");
        /// <summary>
        /// Starts with empty keys, so any account call made before SetKey is sent with those empty
        /// credentials.
        /// </summary>
        private StockRestApi postRequest = new StockRestApi("https://www.okex.com", "", "");
        public void SetKey(string sec_key, string api_key,string extend1)
        {
            // Swaps in a new signed client; the third argument is accepted for the interface but
            // not used here.
            postRequest = new StockRestApi("https://www.okex.com", sec_key, api_key);
        }
        //获取报价
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel s = new TickerModel();
                // The cache key uses the symbol as passed, while the request below lowercases it,
                // so "BTC_USDT" and "btc_usdt" hit the same market but keep separate cache
                // entries.
                string redisname = "okex_ticker_" + symbol;
                string cached = RedisCommon.GetDepth(redisname);
                // A cached value is returned as-is; nothing here checks its age, so freshness
                // depends on how RedisCommon stores it.
                if (!string.IsNullOrEmpty(cached))
                {
                    s = JsonConvert.DeserializeObject<TickerModel>(cached);
                    return s;
                }
                // Asks for a depth of one level, so the best bid and best ask become the ticker's
                // buy and sell.
                string res = getRequest.depth(symbol.ToLower(),"1");
                dynamic json = DynamicJson.Parse(res);
                if (json.IsDefined("error_code"))
                {
                    log.Error("okex_ticker:" + symbol + "->" + res);
                    return null;
                }
                else
                {
                    // Each depth level is a [price, amount] pair, so index 0 is the price and
                    // index 1 the size at that level.
                    s.buy = Convert.ToDouble(json.bids[0][0].ToString());
                    s.buy_amount = Convert.ToDouble(json.bids[0][1].ToString());
                    s.sell = Convert.ToDouble(json.asks[0][0].ToString());
                    s.sell_amount = Convert.ToDouble(json.asks[0][1].ToString());
                    // Only a successful reply is cached; error replies and exceptions leave the
                    // cache untouched.
                    RedisCommon.SetDepth(redisname, JsonConvert.SerializeObject(s)); //设置redis缓存
                    return s;
                }
            }
            catch (Exception ex)
            {
                log.Error("okex_ticker" + ex.Message);
                return null;
            }

        }
        //获取委托深度
        public DepthModel depth(string symbol,string site)
        {
            try
            {
                // The site argument is passed straight through as the depth size the exchange
                // should return.
                string res = getRequest.depth(symbol.ToLower(), site);
                JObject jsonObj = JObject.Parse(res);

                DepthModel model = new DepthModel();
                // When the reply has an error_code, the model is still returned, but its bids and
                // asks are never assigned.
                if (jsonObj.Property("error_code") == null)
                {
                    List<bidsmodel> bids = new List<bidsmodel>();
                    foreach (JToken jtk in jsonObj["bids"])
                    {
                        // Values go through ToString before Convert.ToDecimal so the JSON number
                        // is parsed as text rather than cast.
                        bids.Add(new bidsmodel() { price = Convert.ToDecimal(((JValue)jtk[0]).ToString()), amount = Convert.ToDecimal(((JValue)jtk[1]).ToString()) });
                    }
                    model.bids = bids;
                    List<bidsmodel> ask = new List<bidsmodel>();
                    foreach (JToken jtk in jsonObj["asks"])
                    {
                        ask.Add(new bidsmodel() { price = Convert.ToDecimal(((JValue)jtk[0]).ToString()), amount = Convert.ToDecimal(((JValue)jtk[1]).ToString()) });
                    }
                    model.asks = ask;
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Error("okex_depth:" + ex.Message);
                return null;
            }
        }
        //交易
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            log.Info("okex下单参数:" + symbol + "|" + type + "|" + price + "|" + amount);
            TradeModel s = new TradeModel();
            try
            {
                // A market sell is sized by amount alone, so the price is sent empty.
                if (type== "sell_market")
                {
                    price = "";
                }
                if (type == "buy_market")
                {
                    // A market buy is sized in the quote currency: price 2.5 and amount 4 send 2.5
                    // × 4 as the price and an empty amount.
                    price = (StrHelper.ToDecimal(price) * StrHelper.ToDecimal(amount)).ToString();//amount为交易币种数额,price为结算币种数额
                    amount = "";
                }
                string res = postRequest.trade(symbol, type, price, amount);
                dynamic json = DynamicJson.Parse(res);
                log.Info("okex下单:"+ json.ToString());
                if (json.IsDefined("error_code"))
                {
                    // Both codes 10010 and 1002 report status "10010", so callers can tell them
                    // apart from other errors, which give "-1"; data keeps the raw code either
                    // way.
                    if (json.error_code.ToString() == "10010" || json.error_code.ToString() == "1002")
                    {
                        s.status = "10010";
                        s.data = json.error_code.ToString();
                        return s;
                    }
                    s.status = "-1";
                    s.data = json.error_code.ToString();
                    return s;
                }
                // Status "0" with the order id in data is the only success result; a false result
                // gives "-1" with data unset.
                if (json.result)
                {
                    JObject jsonObj = JObject.Parse(res);
                    s.data = jsonObj["order_id"].ToString();
                    s.status = "0";
                    return s;
                }
                else
                {
                    s.status = "-1";
                    return s;
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are logged at Debug level, not Error like the market-data
                // methods, and still give status "-1".
                log.Debug("okextrade:" + ex.Message);
                s.status = "-1";
                return s;
            }
        }
        //订单信息
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                dynamic json = DynamicJson.Parse(postRequest.order_info(symbol, orderid));
                log.Info("获取okex_orderinfo:" + json);
                OrderInfoModel s = new OrderInfoModel();
                if (json.IsDefined("error_code"))
                {
                    // An error response (logged above) gives null, like any other failure.
                    return null;
                }
                else
                {
                    // Only the first entry of the orders array is read, so the reply is expected
                    // to describe the single order asked for.
                    if (json.result)
                    {
                        s.amount = json.orders[0].amount.ToString();
                        s.order_id = json.orders[0].order_id.ToString();
                        s.price = json.orders[0].price.ToString();
                        s.avg_price = json.orders[0].avg_price.ToString();
                        s.deal_amount = json.orders[0].deal_amount.ToString();
                        s.fill_fees = "0";//ok平台无手续费
                        // The exchange's timestamp is turned into a local date string by
                        // UnixTimestampToDateTime.
                        s.create_date = UnixTimestampToDateTime(json.orders[0].create_date.ToString());
                        s.status = json.orders[0].status.ToString();
                        return s;
                    }
                    else
                    {
                        log.Debug("okex_orderinfo" + json);
                    }
                }
                // Reached when result is false; a failed lookup and an error reply both give null
                // to the caller.
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("okex_orderinfo" + ex.Message);
                return null;
            }
        }
        //撤销订单
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel s = new CancelOrderModel();
            try
            {
                dynamic json = DynamicJson.Parse(postRequest.cancel_order(symbol, orderid));
                log.Info("撤销订单OKExCancel_Order:" + json);
                // Without an error_code the reply is answered once; with one, the retry loop below
                // runs.
                if (!json.IsDefined("error_code"))
                {
                    if (json.result)
                    {
                        s.result = json.result.ToString().ToLower();
                        s.order_id = json.order_id.ToString();
                    }
                    else
                    {
                        s.error = json.error_code.ToString();
                    }
                    
                }
                else
                {
                    // Retries up to 20 times, one second apart, so a cancel that keeps failing can
                    // block the calling thread for about 20 seconds.
                    for (int i = 0; i < 20; i++)
                    {
                        json = DynamicJson.Parse(postRequest.cancel_order(symbol, orderid));
                        if (!json.IsDefined("error_code"))
                        {
                            if (json.result)
                            {
                                s.result = json.result.ToString().ToLower();
                                s.order_id = json.order_id.ToString();
                                // The first successful retry returns at once; if all attempts
                                // fail, the model comes back with result and order_id unset.
                                return s;
                            }
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                return s;
            }
            catch (Exception ex)
            {
                log.Debug("okex_cancel_order" + ex.Message);
                // Unlike other failure paths, an exception sets result to "false" and puts the
                // message in error.
                s.result = "false";
                s.error = ex.Message;
                return s;
            }
        }
        /// <summary>
        /// Returns a formatted date string rather than a DateTime, because OrderInfoModel stores
        /// create_date as text.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            var dt = DateTime.MinValue;
            // The epoch is shifted to local time once, so both second and millisecond values come
            // out in local time.
            var start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            try
            {
                // A 10-character value is read as seconds, any other length as milliseconds:
                // "1500000000" adds seconds, "1500000000000" adds milliseconds.
                dt = timestamp.Length == 10 ? start.AddSeconds(long.Parse(timestamp)) : start.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception)
            {
                // An unparsable timestamp gives the local epoch string instead of failing the
                // order lookup.
                return start.ToString();
            }
            return dt.ToString();
        }
        //获取K线数据
        public List<KlineInfo> get_lineinfo(string symbol,string period,string limit)
        {
            try
            {
                List<KlineInfo> s = new List<KlineInfo>();
                // Unlike depth, the symbol is not lowercased here, so callers must pass it in the
                // form the endpoint expects.
                string res = getRequest.kline(symbol, period, limit, "");
                // An empty reply is treated as failure before any parsing is tried.
                if (res == "") return null;
                dynamic json = DynamicJson.Parse(res);
                if (json.IsDefined("error_code"))
                {
                    log.Error("okex_get_lineinfo:" + res);
                    return null;
                }
                else
                {
                    JArray jsonObj = JArray.Parse(res);
                    foreach (JToken jtk in jsonObj)
                    {
                        // Each row is read by position: 0 is the time id, 1 to 4 are open, high,
                        // low and close, and 5 goes into amount; vol is always zero.
                        s.Add(new KlineInfo() { id = Convert.ToInt64(((JValue)jtk[0]).ToString()), open = StrHelper.ToDecimal(((JValue)jtk[1]).ToString()), high = StrHelper.ToDecimal(((JValue)jtk[2]).ToString()), low = StrHelper.ToDecimal(((JValue)jtk[3]).ToString()), close = StrHelper.ToDecimal(((JValue)jtk[4]).ToString()), vol = decimal.Zero, amount = StrHelper.ToDecimal(((JValue)jtk[5]).ToString()) });
                    }
                    return s;
                }
            }
            catch (Exception ex)
            {
                log.Error("okex_get_lineinfo:" + ex.Message);
                return null;
            }
        }
        //获取用户资产
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> s = new List<BalanceInfo>();
                string res = postRequest.userinfo();
                if (res == "")
                {
                    return null;
                }
                JObject jsonObj = JObject.Parse(res);
                if (jsonObj.Property("error_code") != null)
                {
                    log.Error("okex_balance:" + res);
                    return null;
                }
                else
                {
                    // The result flag must be true even when no error_code is present, otherwise
                    // the reply is logged and null returned.
                    if ((bool)jsonObj["result"])
                    {
                        // Only the free balances are read, one entry per currency under
                        // info.funds.free, so frozen is always reported as zero.
                        foreach (JProperty jp in jsonObj["info"]["funds"]["free"])
                        {
                            string name = jp.Name;
                            JToken jtk = jp.Value;
                            // Currency names are uppercased so they match the symbol form used by
                            // the rest of the program.
                            s.Add(new BalanceInfo() { symbol = name.ToUpper(), balance = StrHelper.ToDecimal(((JValue)jtk).ToString()), frozen = decimal.Zero });
                        }
                        return s;
                    }
                    else
                    {
                        log.Error("okex_balance:" + res);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("okex_balance:" + ex.Message);
                return null;
            }
        }
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Order listing is not available for this exchange; any caller through IRestApi gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
        public string difficulty()
        {
            // No difficulty value exists for this exchange, so an empty string is returned.
            return "";
        }
    }
}
