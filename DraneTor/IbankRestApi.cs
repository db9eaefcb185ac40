/*
 * Adapts the IBank exchange client to the IRestApi interface by turning its JSON replies into the
 * program's models for quotes, depth, orders, balances and candles. SetKey must run first: it
 * replaces the client built with empty keys and fills the error-code table that turns failure
 * codes into messages. Each public method calls one client method, parses the reply with
 * DynamicJson or Json.NET and logs the raw text. Apart from difficulty, which always throws,
 * failures come back as return values: query methods return null, while trade and cancel_order
 * return a model that carries a failure flag and a message. depth also reads and writes a Redis
 * cache through RedisCommon.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft;
using Newtonsoft.Json.Linq;
using NLog;
using PrileDor.Component.Tools;
using System.Collections.Generic;
using System.Timers;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.IBank;
using DraneTor.Common;
using DraneTor.Entity;

namespace DraneTor
{
    public class IbankRestApi:IRestApi
    {

        /// <summary>
        /// Built with empty keys so the field is never null before SetKey; SetKey swaps in a client
        /// built from the caller's keys.
        /// </summary>
        IBankRestApi ibankapi = new IBankRestApi("", "");
        NLog.Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 错误码
        ///            {"10000":"内部错误", "10001":"必要参数不能为空","10002":"验证不通过",
        ///        "10003":"非法参数", "10004":"用户请求过于频繁", "10005":"秘钥不存在", "10006":"用户不存在",
        ///        "10007":"无效签名", "10008":"此货币对不支持", "10009":"限价单不能缺少下单价格和下单数量",
        ///        "10010":"下单价格或下单数量必须大于0", "10013":"小于头寸的最小买卖额度0.001",
        /// "10014":"账户币数量不足", "10015":"订单类型错误", "10016":"账户余额不足", "10017":"服务器异常",
        /// "10018":"订单查询条数不能大于50条小于1条", "10019":"撤单条数不能大于3条小于1条",
        /// "10020":"小于金额的最小买卖额度0.001", "10021":"小于限价单交易价格的最小交易额度0.01",
        /// "10022":"秘钥权限不足", "10023":"不支持市价交易", "10024":"用户无法交易该交易对",
        /// "10025":"订单已被成交", "10026":"订单已被撤销", "10027":"订单正在撤销处理中",
        /// "10028":"暂停交易","10100":"无提币权限","10101":"提币费率不对","10102":"提币额度小于单笔最小",
        /// "10103":"提币额度超出每日上限","10104":"该笔订单已经被处理，无法撤销","10105":"该笔订单已经被撤销"}
        /// </summary>
        Hashtable errorKey = new Hashtable();

        /// <summary>
        /// Sets nothing itself; the error table stays empty and the client keyless until SetKey
        /// runs.
        /// </summary>
        public IbankRestApi()
        {

        }
        /// <summary>
        /// 设置key和秘钥
        /// </summary>
        /// <param name="sec_key"></param>
        /// <param name="api_key"></param>
        public void SetKey(string sec_key, string api_key,string extend1="")
        {
            // The table is emptied first, so a second SetKey on the same instance fills it again
            // instead of throwing on a duplicate key.
            ibankapi = new IBankRestApi(sec_key, api_key);
            //错误码
            errorKey.Clear();
            // Until this table is filled, trade and cancel_order have no message to look up and
            // report the bare error code instead.
            errorKey.Add("10000", "内部错误");
            errorKey.Add("10001", "必要参数不能为空");
            errorKey.Add("10002", "验证不通过");
            errorKey.Add("10003", "非法参数");
            errorKey.Add("10004", "用户请求过于频繁");
            errorKey.Add("10005", "秘钥不存在");
            errorKey.Add("10006", "用户不存在");
            errorKey.Add("10007", "无效签名");
            errorKey.Add("10008", "此货币对不支持");
            errorKey.Add("10009", "限价单不能缺少下单价格和下单数量");
            errorKey.Add("10010", "下单价格或下单数量必须大于0");
            errorKey.Add("10013", "小于头寸的最小买卖额度0.001");
            errorKey.Add("10014", "账户币数量不足");
            errorKey.Add("10015", "订单类型错误");
            errorKey.Add("10016", "账户余额不足");
            errorKey.Add("10017", "服务器异常");
            errorKey.Add("10018", "订单查询条数不能大于50条小于1条");
            errorKey.Add("10019", "撤单条数不能大于3条小于1条");
            errorKey.Add("10020", "小于金额的最小买卖额度0.001");
            errorKey.Add("10021", "小于限价单交易价格的最小交易额度0.01");
            errorKey.Add("10022", "秘钥权限不足");
            errorKey.Add("10023", "不支持市价交易");
            errorKey.Add("10024", "用户无法交易该交易对");
            errorKey.Add("10025", "订单已被成交");
            errorKey.Add("10026", "订单已被撤销");
            errorKey.Add("10027", "订单正在撤销处理中");
            errorKey.Add("10028", "暂停交易");
            errorKey.Add("10100", "无提币权限");
            errorKey.Add("10101", "提币费率不对");
            errorKey.Add("10102", "提币额度小于单笔最小");
            errorKey.Add("10103", "提币额度超出每日上限");
            errorKey.Add("10104", "该笔订单已经被处理，无法撤销");
            errorKey.Add("10105", "该笔订单已经被撤销");

        }
        

        /// <summary>
        /// 获取行情数据
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        
        public TickerModel ticker(string symbol)
        {
            // Derives the best bid and best ask from a 20-level depth reply; it does not call a
            // separate ticker endpoint.
            try
            {
                TickerModel tickerInfo = new TickerModel();
                string tickerstr = ibankapi.getDepth(symbol, "20", "0");
                var tickerObj = DynamicJson.Parse(tickerstr);
                log.Error("ibank_ticker:" + tickerstr);
                var listbuy = new List<bidsmodel>();
                var takebuy = Convert.ToInt32("20");
                // Each bid entry is read as a two-element array: index 0 is the price and index 1
                // is the amount.
                foreach (var s in tickerObj.bids)
                {
                    var bid = new bidsmodel();
                    bid.price = StrHelper.ToDecimal(s[0].ToString());
                    bid.amount = StrHelper.ToDecimal(s[1].ToString());
              
                    listbuy.Add(bid);
                }
                // Sorting by descending price puts the best bid first. For example, bids at 9.8,
                // 10.1 and 9.9 give buy = 10.1.
                var sortedBids = listbuy.OrderByDescending(s => s.price).Take(takebuy).ToList();

                // An empty bids array makes sortedBids[0] throw; the catch below then returns null
                // instead of a half-filled ticker.
                tickerInfo.buy = StrHelper.ToDouble(sortedBids[0].price.ToString());
                tickerInfo.buy_amount = StrHelper.ToDouble(sortedBids[0].amount.ToString());

                var listsell = new List<bidsmodel>();
                foreach (var s in tickerObj.asks)
                {
                    var ask = new bidsmodel();
                    ask.price = StrHelper.ToDecimal(s[0].ToString());
                    ask.amount = StrHelper.ToDecimal(s[1].ToString());
                
                    listsell.Add(ask);
                }
                // Ascending order puts the lowest ask first, so sell is the cheapest offer. An
                // empty asks array throws and returns null in the same way as bids.
                var sortedAsks = listsell.OrderBy(s => s.price).Take(takebuy).ToList();
                tickerInfo.sell = StrHelper.ToDouble(sortedAsks[0].price.ToString());
                tickerInfo.sell_amount = StrHelper.ToDouble(sortedAsks[0].amount.ToString());
                return tickerInfo;
            }
            catch (Exception ex)
            {
                // Any parse or index failure lands here, so callers must treat a null ticker as
                // "no quote".
                log.Error("ibank_ticker:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取盘口深度
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel depth = new DepthModel();
                string strcache = "";
                // The cache key includes the symbol and site, so a cached book serves only a request
                // for the same depth.
                string keyCahce = "ibankapi_depth:" + symbol + ":" + site;
                // A cache hit skips the exchange call entirely. The parsing below is the same
                // whether the text came from the cache or from the API.
                var strdepth = RedisCommon.GetDepth(keyCahce);
                if (!string.IsNullOrEmpty(strdepth))
                {
                    strcache = strdepth;

                }
                else
                {
                    // On a miss the raw reply is fetched with site levels and stored under the
                    // same key, so the next call can be served from the cache.
                    strcache = ibankapi.getDepth(symbol, site, "0");
                    log.Error("ibank_ticker:" + strcache);
                    RedisCommon.SetDepth(keyCahce, strcache);
                }

                // An empty reply yields null rather than an empty book.
                if (strcache == "")
                    return null;

                var tickerObj = DynamicJson.Parse(strcache);
                var bidlist = new List<bidsmodel>();
                // site sets both the requested level count and the number of levels kept. A
                // non-numeric site throws a FormatException, and the method returns null.
                var take = Convert.ToInt32(site);
                foreach (var s in tickerObj.bids)
                {
                    var bid = new bidsmodel();
                    bid.price = StrHelper.ToDecimal(s[0].ToString());
                    bid.amount = StrHelper.ToDecimal(s[1].ToString());
               
                    bidlist.Add(bid);
                }
                // Best bids come first. For example, site "5" keeps the five highest bid prices.
                depth.bids = bidlist.OrderByDescending(s => s.price).Take(take).ToList();

                var alistsell = new List<bidsmodel>();
                foreach (var s in tickerObj.asks)
                {
                    var ask = new bidsmodel();
                    ask.price = StrHelper.ToDecimal(s[0].ToString());
                    ask.amount = StrHelper.ToDecimal(s[1].ToString());

                    alistsell.Add(ask);
                }
                // Asks are kept lowest-first and trimmed to the same count as the bids.
                depth.asks = alistsell.OrderBy(s => s.price).Take(take).ToList();
                return depth;
            }
            catch (Exception ex)
            {
                log.Error("ibank_depth:" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// 获取交易信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="type"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            // Created before the try so the catch can fill and return the same object.
            TradeModel result = new TradeModel();
            try
            {
                string typestr = "buy";
                // newOrder gets the side (typestr) and the limit or market choice (type).
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        typestr = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        typestr = "sell";
                        break;
                    case "buy_market":
                        type = "market";
                        typestr = "buy";
                        break;
                    case "sell_market":
                        type = "market";
                        typestr = "sell";
                        break;
                    default:
                        // An unrecognised type is caught below and reported as the generic order
                        // failure message, not rethrown.
                        throw new ArgumentException("unknown order type: " + type);
                }
                
                // Argument order matters here: the side string is passed third and the limit or
                // market mode last.
                var tradestr = ibankapi.newOrder(symbol, typestr, price, amount, type);
                log.Info("ibank_neworder:" + tradestr); 
                var tradeobj = DynamicJson.Parse(tradestr);
                // The result field is converted to a string and lower-cased, so both a JSON
                // boolean true and the text "true" count as success.
                if (StrHelper.ToString(tradeobj.result).ToLower() == "true")
                {
                    result.status = "0";
                    // On success, data holds the exchange's order id; on failure, it holds a
                    // message or a code.
                    result.data = tradeobj.order_id.ToString();
                }
                else
                {
                    result.status = "-1";
                    // A known code is replaced by its message from errorKey; any other code is
                    // returned as-is.
                    if (errorKey.Contains(tradeobj.error_code.ToString()))
                    {
                        result.data = errorKey[tradeobj.error_code.ToString()].ToString();
                    }
                    else
                    {
                        result.data = tradeobj.error_code.ToString();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                log.Debug("ibank trade:" + ex.Message);
                // status "-1" marks failure on both the rejected path and the exception path.
                result.status = "-1";
                result.data = "下单异常！";
                return result;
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
                // Queries a single order by id.
                var tradestr = ibankapi.queryOrderId(symbol, orderid);
                log.Info("ibank_orderinfo:" + tradestr);
                var tradeobj = DynamicJson.Parse(tradestr);
                if (StrHelper.ToString(tradeobj.result).ToLower() == "true")
                {
                    // A successful reply that contains no order_id text is treated as "not found"
                    // and returns null.
                    if (Convert.ToString(tradestr.ToString()).Contains("order_id"))
                    {
                        OrderInfoModel model = new Entity.OrderInfoModel();
                        // Removing every square bracket turns a one-element orders array into a
                        // plain object, so so["orders"]["price"] can index it directly.
                        JObject so = JObject.Parse(tradestr.Replace("[", "").Replace("]", ""));
                        model.price = so["orders"]["price"].ToString();
                        model.amount = so["orders"]["amount"].ToString();
                        model.order_id = so["orders"]["order_id"].ToString();
                        model.avg_price = so["orders"]["avg_price"].ToString();
                        model.deal_amount = so["orders"]["deal_amount"].ToString();
                        // create_time is converted through GetTime as a millisecond timestamp and
                        // then formatted with Convert.ToString.
                        model.create_date = Convert.ToString(GetTime(so["orders"]["create_time"].ToString()));

                        // Exchange status 4 is reported as 3, and 0, 1, 2 and -1 are copied
                        // unchanged. Any other value leaves model.status unset.
                        switch(so["orders"]["status"].ToString())
                        {
                            case "0":
                                model.status = "0";
                                break;
                            case "1":
                                model.status = "1";
                                break;
                            case "2":
                                model.status = "2";
                                break;
                            case "4":
                                model.status = "3";
                                break;
                            case "-1":
                                model.status = "-1";
                                break;
                        }
                    
                        return model;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // An unknown code finds no entry, so the log line ends with an empty message.
                    log.Info("获取ibank_orderinfo:" + errorKey[StrHelper.ToString(tradeobj.error_code)]);
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Debug level and reported to the caller as null.
                log.Debug("获取ibank_orderinfo:" + ex.Message);
                return null;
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
            // Created before the try so that both the failure path and the catch can return it.
            CancelOrderModel result = new CancelOrderModel();
            try
            {
                var tradestr = ibankapi.cancel(symbol, orderid);
                var tradeobj = DynamicJson.Parse(tradestr);
                log.Info("ibank_cancel_order:"+ tradeobj.ToString());
                if (StrHelper.ToString(tradeobj.result).ToLower() == "true")
                {
                    result.result = "true";
                    // The returned order id is the caller's argument, not a value read from the
                    // reply.
                    result.order_id = orderid; 
                    return result;
                }
                else
                {
                    result.result = "false";
                    
                    // Known codes become messages; unknown codes are passed back unchanged in
                    // error.
                    if (errorKey.Contains(tradeobj.error_code.ToString()))
                    {
                        result.error = errorKey[tradeobj.error_code.ToString()].ToString();
                    }
                    else
                    {
                        result.error = tradeobj.error_code.ToString();
                    }
              
                    return result;
                }

            }
            catch (Exception ex)
            {
                log.Debug("ibank_cancel_order"+ex.Message);
                result.result = "false";
                // On an exception, the exception message becomes the error text.
                result.error = ex.Message;
                return result;
            }


        }

        /// <summary>
        /// 获取交易账户信息
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balancelist = new List<BalanceInfo>();
                // Takes no symbol, so the reply covers every currency in the account.
                var tradestr = ibankapi.getBalance();
                var tradeobj = DynamicJson.Parse(tradestr);
                Hashtable dict = new Hashtable();
                Hashtable freezeDict = new Hashtable();
                if (StrHelper.ToString(tradeobj.result).ToLower() == "true")
                {
                    // info.asset is walked as key/value pairs of currency name and available
                    // amount.
                    foreach (var s in tradeobj.info.asset)
                    {
                        dict.Add(s.Key.ToString(), s.Value.ToString());
                    }
                    // info.freeze holds the frozen amount for each currency, keyed the same way as
                    // asset.
                    foreach (var s in tradeobj.info.freeze)
                    {
                        freezeDict.Add(s.Key.ToString(), s.Value.ToString());
                    }
                
                    // One BalanceInfo is produced for each asset key, with the symbol upper-cased.
                    // If a key is missing from freeze, freezeDict[key] is null, ToString throws,
                    // and the whole call returns null.
                    foreach (string key in dict.Keys)
                    {
                        balancelist.Add(new BalanceInfo()
                        {
                            symbol = key.ToString().ToUpper(),
                            balance = StrHelper.ToDecimal(dict[key].ToString()),
                            frozen = StrHelper.ToDecimal(freezeDict[key].ToString())
                        });
                    }
                    return balancelist;
                }
                else
                {
                    // The lookup uses the dynamic error_code value directly as the key; a miss
                    // adds nothing to the log line.
                    log.Error("ibank_get_balance:" + errorKey[tradeobj.error_code]);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("ibank_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取k线信息
        /// </summary>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol,string period,string limit)
        {
            try
            {
                List<KlineInfo> linelist = new List<KlineInfo>();
                // period is the exchange's kline type (min1, min5, min15, min30, hour1, hour4, day1,
                // week1) and limit the number of candles.
                var tradestr = ibankapi.getkline(symbol, limit, period);
                // The reply must be a top-level JSON array of candles; any other shape throws and
                // the method returns null.
                JArray ja = JArray.Parse(tradestr);
                if (tradestr.Contains("["))
                {
                    foreach (JToken jt in ja)
                    {
                        // Each candle is read by position: 0 is the time, 1 open, 2 high, 3 low, 4
                        // close and 5 volume. vol is volume times close; for example, 10 units at
                        // a close of 2.5 give vol 25. The time must fit in an Int32, otherwise it
                        // throws.
                        linelist.Add(new KlineInfo()
                        {
                            id = System.Convert.ToInt32(jt[0].ToString()),
                            open = StrHelper.ToDecimal(jt[1].ToString()),
                            close = StrHelper.ToDecimal(jt[4].ToString()),
                            high = StrHelper.ToDecimal(jt[2].ToString()),
                            low = StrHelper.ToDecimal(jt[3].ToString()),
                            vol = StrHelper.ToDecimal(jt[5].ToString()) * StrHelper.ToDecimal(jt[4].ToString()),
                            amount = StrHelper.ToDecimal(jt[5].ToString())
                        });
                    }
                }
                // An array with no candles yields an empty list, not null.
                return linelist;
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The exchange has no difficulty figure here, so this member always throws
        /// NotSupportedException.
        /// </summary>
        public string difficulty()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 时间戳的转换
        /// </summary>
        /// <param name="timeStamp">时间戳 13位</param>
        /// <returns>返回（日期格式2015-11-05 15:15）</returns>
        public static DateTime GetTime(string timeStamp)
        {
            // The Unix epoch is shifted to the machine's local time zone, so the result is a local
            // time.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));


            // Appending four zeros multiplies milliseconds by 10,000, which gives ticks of 100 ns.
            // For example, "1000" becomes 10,000,000 ticks, which is one second. A non-numeric
            // timestamp throws a FormatException to the caller's catch.
            long lTime = long.Parse(timeStamp + "0000"); //100l*10000
            TimeSpan toNow = new TimeSpan(lTime); //定义格式
            return dtStart.Add(toNow);//时间的相加方法
        }

       
        
        /// <summary>
        /// 获取未完成得订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {

            try
            {
                // before and limit go to the exchange query as paging arguments.
                var tradestr = ibankapi.queryOrder(symbol, before, limit);
                log.Info("ibank_orderlist:" + tradestr.ToString());
                List<Entity.OrderListModel> list = new List<Entity.OrderListModel>();
                // A reply without any order_id text returns null, not an empty list. Callers must
                // handle null for "no open orders".
                if (Convert.ToString(tradestr.ToString()).Contains("order_id"))
                {

                    // Each entry of the "orders" array becomes one order of the list.
                    JObject so = JObject.Parse(tradestr);
                    foreach (JToken order in so["orders"])
                    {
                        // The same status mapping as orderinfo (4 becomes 3), except that an
                        // unlisted status keeps its raw value here.
                        var status = order["status"].ToString();
                        switch (status)
                        {
                            case "0":
                                status = "0";
                                break;
                            case "1":
                                status = "1";
                                break;
                            case "2":
                                status = "2";
                                break;
                            case "4":
                                status = "3";
                                break;
                            case "-1":
                                status = "-1";
                                break;
                        }

                        list.Add(new Entity.OrderListModel
                        {
                            price = order["price"].ToString(),
                            amount = order["amount"].ToString(),
                            order_id = order["order_id"].ToString(),
                            avg_price = order["avg_price"].ToString(),
                            deal_amount = order["deal_amount"].ToString(),
                            create_date = Convert.ToString(GetTime(order["create_time"].ToString())),
                            status = status,
                        });
                    }

                    return list;
                }
                else
                {
                    log.Info("获取ibank_orderlist:" + tradestr.ToString());
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Any parse failure, such as a missing field on one order, drops the whole list
                // and returns null.
                log.Debug("获取ibank_orderlist" + ex.Message);
                return null;
            }
        }
    }
}
