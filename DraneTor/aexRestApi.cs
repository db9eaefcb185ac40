/*
 * Adapts an exchange REST client (AEXRestApi) to the program's IRestApi interface. Each public
 * method calls the client, gets back JSON or plain text, parses JSON with DynamicJson, and maps
 * the result into the program's models. Order-book text fetched by depth is kept in Redis under a
 * per-symbol key through RedisCommon. Errors are caught and logged through NLog. Query methods
 * return null on failure, while trade and cancel_order return a model marked as failed.
 */
using PrileDor.Component.Restapi.BasicManage;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.AEX;

namespace DraneTor
{
    public class aexRestApi : IRestApi
    {


        /// <summary>
        /// Starts with empty credentials; SetKey swaps in a whole new client, so calls made before
        /// SetKey use the empty-key instance.
        /// </summary>
        private AEXRestApi AEXapi = new AEXRestApi("", "", "");

        private Logger log = LogManager.GetCurrentClassLogger();

        //key = 0, success, code:异常信息
        //key = -1, 网络错误, code:空
        //key = 1001, "必选参数不能为空." , code: :请将必选参数填写完整
        //key = 1002, "请求参数非法.", code:请检查参数合法性
        //key = 1003, "太频繁的调用.", code:请降低调用该接口的频率。
        //key = 1004, "验证失败.", code:验证出现问题，
        //key = 1005, "系统异常", code:系统异常
        Dictionary<string, string> errorKey = new Dictionary<string, string>();

        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            AEXapi = new AEXRestApi(sec_key, api_key, extend1);
        }
        /// <summary>
        /// Reads the full order book through getDepth without the Redis cache that depth uses, and
        /// keeps only the best level of each side. Example: bids priced 5, 7, 6 sort to 7, 6, 5, so
        /// buy is 7; asks 9, 8 sort to 8, 9, so sell is 8.
        /// </summary>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel s = new TickerModel();
                string jsonStr = AEXapi.getDepth(symbol);
                // Parsing happens before the "bids" check, so text that is not JSON throws and
                // ends in the catch with a null result.
                var keyValuePairs = DynamicJson.Parse(jsonStr);
                if (jsonStr.Contains("bids"))
                {
                    var listb = new List<bidsmodel>();
                    // Fixed limit of ten levels; only the first element of each sorted list is
                    // read below.
                    int bidsCount = Convert.ToInt32("10");
                    //排序
                    foreach (var item in keyValuePairs.bids)
                    {
                        listb.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(StrHelper.ToString(item[0])),
                            amount = StrHelper.ToDecimal(StrHelper.ToString(item[1])),
                        });
                    }
                    listb = listb.OrderByDescending(b => b.price).Take(bidsCount).ToList();

                    var lista = new List<bidsmodel>();
                    // If the bids array is empty, listb[0] throws ArgumentOutOfRangeException and
                    // the catch returns null; the same holds for asks.
                    s.buy = StrHelper.ToDouble(listb[0].price.ToString());
                    s.buy_amount = StrHelper.ToDouble(listb[0].amount.ToString());

                    foreach (var item in keyValuePairs.asks)
                    {
                        lista.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(StrHelper.ToString(item[0])),
                            amount = StrHelper.ToDecimal(StrHelper.ToString(item[1])),
                        });
                    }
                    lista = lista.OrderBy(b => b.price).Take(bidsCount).ToList();
                    s.sell = StrHelper.ToDouble(lista[0].price.ToString());
                    s.sell_amount = StrHelper.ToDouble(lista[0].amount.ToString());

                    return s;
                }
                else
                {
                    //异常日志
                    log.Error("AEXapi_ticker" + jsonStr);
                    return null;
                }
            }
            catch (Exception ex)
            {
                //异常日志
                log.Error("AEXapi_ticker" + ex.Message);
                return null;
            }
        }
        //返回10条
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                // Serves order-book text from Redis when a cached copy exists, otherwise fetches
                // it and stores whatever came back, then sorts and trims both sides to the
                // requested depth.
                DepthModel Mbook = new DepthModel();
                string jsonStr = "";
                string cachekey = "AEXapi_depth:" + symbol;
                string depth_str = RedisCommon.GetDepth(cachekey);
                //获取买一卖一
                if (!string.IsNullOrEmpty(depth_str))
                {
                    jsonStr = depth_str;
                }
                else
                {
                    jsonStr = AEXapi.getDepth(symbol);
                    // The response is stored before any check, so an error response is cached
                    // under the same key as a good one.
                    RedisCommon.SetDepth(cachekey, jsonStr);
                }
                // A cached or fetched empty string ends here with null before any parsing.
                if (jsonStr == "")
                {
                    return null;
                }
                var keyValuePairs = DynamicJson.Parse(jsonStr);
                if (jsonStr.Contains("bids"))
                {
                    var listb = new List<bidsmodel>();
                    // site is the number of levels kept per side; a non-numeric value throws
                    // FormatException and the catch returns null. Example: site "5" keeps the five
                    // highest bids and the five lowest asks.
                    int bidsCount = Convert.ToInt32(site);
                    //排序
                    foreach (var item in keyValuePairs.bids)
                    {
                        listb.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(StrHelper.ToString(item[0])),
                            amount = StrHelper.ToDecimal(StrHelper.ToString(item[1])),
                        });
                    }
                    // Take returns every item when a side has fewer levels than requested, so no
                    // padding occurs.
                    Mbook.bids = listb.OrderByDescending(s => s.price).Take(bidsCount).ToList();
                    var lista = new List<bidsmodel>();
                    foreach (var item in keyValuePairs.asks)
                    {
                        lista.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(StrHelper.ToString(item[0])),
                            amount = StrHelper.ToDecimal(StrHelper.ToString(item[1])),
                        });
                    }
                    Mbook.asks = lista.OrderBy(s => s.price).Take(bidsCount).ToList();
                    return Mbook;
                }
                else
                {
                    //异常日志
                    log.Error("AEXapi_depth:" + StrHelper.ToString(keyValuePairs));
                    return null;
                }
            }
            catch (Exception ex)
            {
                //异常日志
                log.Error("AEXapi_depth:" + ex.Message);
                return null;
            }
        }
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel trade = new TradeModel();
            try
            {
                // Market and limit variants map to the same side codes, "1" for buy and "2" for
                // sell, and price is forwarded unchanged; any other type is sent as an empty
                // string.
                switch (type)
                {
                    case "buy":
                        type = "1";
                        break;
                    case "sell":
                        type = "2";
                        break;
                    case "buy_market":
                        type = "1";
                        break;
                    case "sell_market":
                        type = "2";
                        break;
                    default:
                        type = "";
                        break;
                }
                string jsonStr = AEXapi.newOrder(symbol, type, price, amount);
                // An empty response yields null rather than a failed TradeModel.
                if (jsonStr == "")
                {
                    return null;
                }
                log.Info("AEXapi_neworder:" + jsonStr);
                // Success is detected by the substring "succ". Example: "succ|12345" splits into
                // two parts, so data becomes "12345"; "succ" alone gives "0000".
                if (jsonStr.Contains("succ"))
                {
                    trade.status = "0";
                    if (jsonStr.Split('|').Length == 2)
                        trade.data = jsonStr.Split('|')[1];
                    else
                        trade.data = "0000";

                }
                else
                {
                    trade.status = "-1";
                    trade.data = jsonStr.ToString();
                }
                return trade;
            }
            catch (Exception ex)
            {
                // Logged at Debug level, unlike the Error level used in ticker and depth.
                log.Debug("AEXapi_neworder:" + ex.Message);
                trade.status = "-1";
                trade.data = "下单异常！";
                return trade;
            }
        }


        public OrderInfoModel orderinfo(string symbol, string orderid)
        {

 
            try
            {
                // Called with the symbol only; the result is scanned as a list of orders carrying
                // id, price, amount and time to find the requested order.
                string jsonStr = AEXapi.queryOrderId(symbol);
                if (jsonStr == "")
                {
                    return null;
                }
                log.Info("AEXapi_orderinfo:" + jsonStr);
                OrderInfoModel ordInfo = new OrderInfoModel();
                // Both sentinel strings are compared exactly, including the leading space in "
                // no_order".
                if (jsonStr != "[]" && jsonStr != " no_order")
                {
                    var keyValuePairs = DynamicJson.Parse(jsonStr);
                    foreach (var item in keyValuePairs)
                    {
                        // A match in this list is reported as status "0" with deal_amount "0".
                        if (item.id.ToString() == orderid)
                        {
                            ordInfo.price = StrHelper.ToDecimal(item.price.ToString()).ToString();
                            ordInfo.amount = item.amount.ToString();
                            ordInfo.order_id = orderid;
                            ordInfo.avg_price = ordInfo.price;
                            ordInfo.deal_amount = "0";
                            ordInfo.create_date = item.time.ToString();
                            ordInfo.status = "0";
                            return ordInfo;
                        }
                    }
                }
                //EXorderinfo 市场委托可以查询到，挂单查询不到，应该反向查询已经成交的
                //当当前挂单查询没有时，再查询历史委托，查询出来都是已完成
                int i = 0;
                // Pages through queryOrder with i = 0, 1, 2 and so on. A match here is reported as
                // status "2" with deal_amount equal to its volume. The loop stops only on a match,
                // on the exact text " []", or on an exception.
                while (true)
                {
                    jsonStr = AEXapi.queryOrder(symbol, i.ToString());
                    // Parsing comes before the " []" check, so a page that is not JSON throws and
                    // the method returns null.
                    var keyValuePairs = DynamicJson.Parse(jsonStr);
                    if (jsonStr == " []")
                    {
                        break;
                    }
                    foreach (var item in keyValuePairs)
                    {
                        if (item.id.ToString() == orderid)
                        {
                            ordInfo.price = StrHelper.ToDecimal(item.price.ToString()).ToString();
                            ordInfo.amount = item.volume.ToString();
                            ordInfo.order_id = orderid;
                            ordInfo.avg_price = ordInfo.price;
                            ordInfo.deal_amount = ordInfo.amount;
                            ordInfo.create_date = item.time.ToString();
                            ordInfo.status = "2";
                            return ordInfo;
                        }
                    }
                    i += 1;
                }
                // Reached only through the break, when the pages run out without a match.
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("AEXapi_orderinfo:" + ex.Message);
                return null;
            }
        }
       
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel cancel = new CancelOrderModel();
            try
            {
                string jsonStr = AEXapi.cancel(symbol, orderid);
                if (jsonStr == "")
                {
                    return null;
                }
                log.Info("AEXapi_cancel_order:" + jsonStr);
                // Only the exact text "succ" counts as success; any other text is returned as the
                // error string.
                if (jsonStr == "succ")
                {
                    cancel.result = "true";
                    cancel.order_id = orderid;
                }
                else
                {
                    cancel.result = "false";
                    cancel.error = jsonStr.ToString();
                }
                return cancel;
            }
            catch (Exception ex)
            {
                log.Debug("AEXapi_cancel_order:" + ex.Message);
                cancel.result = "false";
                // Errors from the call itself are returned in the model, not as null.
                cancel.error = ex.Message;
                return cancel;
            }
        }
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                string jsonStr = AEXapi.getBalance();
                if (jsonStr == "")
                {
                    return null;
                }
                var keyValuePairs = DynamicJson.Parse(jsonStr);
                // Success is detected by the substring "balance"; other text is logged and gives
                // null.
                if (jsonStr.Contains("balance"))
                {
                    //AEX返回值不太好反序列话
                    Dictionary<string, Dictionary<string, string>> dict = new Dictionary<string, Dictionary<string, string>>();
                    // Folds the flat key/value pairs into one entry per prefix. A key with two
                    // '_'-separated parts creates the entry and its balance; a key with more parts
                    // adds frozen to the entry named by its first part. Example: "x_y" creates x,
                    // then "x_y_z" sets x's frozen.
                    foreach (var item in keyValuePairs)
                    {
                        //Item_type是冻结和equ   item_name是符号名称 item_num:数量
                        string[] item_kv = item.Key.Split('_');
                        //过滤开头的标识
                        if (item_kv.Length == 2)
                        {
                            Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                            dictInfo.Add("balance", item.Value);
                            // A repeated two-part prefix makes Add throw ArgumentException, and
                            // the catch returns null.
                            dict.Add(item_kv[0], dictInfo);
                        }
                        else
                        {
                            // Requires the two-part key for the same prefix to come earlier;
                            // otherwise the lookup throws KeyNotFoundException and the catch
                            // returns null.
                            dict[item_kv[0]].Add("frozen", item.Value);
                        }
                    }

                    // Every entry needs both values here; an entry with no frozen value throws
                    // KeyNotFoundException and the whole result becomes null.
                    foreach (var item in dict)
                    {
                        list.Add(new BalanceInfo()
                        {
                            symbol = item.Key,
                            balance = StrHelper.ToDecimal(item.Value["balance"]),
                            frozen = StrHelper.ToDecimal(item.Value["frozen"])
                        });
                    }
                }
                else
                {
                    log.Error("AEXapi_get_balance:" + StrHelper.ToString(jsonStr));
                    return null;

                }
                return list;
            }
            catch (Exception ex)
            {
                //异常日志
                log.Error("AEXapi_get_balance:" + ex.Message);
                return null;
            }
        }
        public List<KlineInfo> get_lineinfo(string symbol, string size, string period)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();
                // Returns a new empty list without making a request, so the catch below cannot
                // run.
                return list;
            }
            catch (Exception ex)
            {
                //异常日志
                log.Error("AEXapi_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        public string difficulty()
        {
            try
            {
                // Returns an empty string on both paths.
                return "";
            }
            catch (Exception)
            {
                return "";
            }

        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // before is passed as the page argument of queryOrder, the same call that
                // orderinfo uses for paging.
                string jsonStr = AEXapi.queryOrder(symbol, before);
                if (string.IsNullOrEmpty(jsonStr)) return null;
                log.Info("AEXapi_orderlist:" + jsonStr.ToString());
                List<OrderListModel> list = new List<OrderListModel>();
                // The exact text " []" marks no orders and yields null rather than an empty list.
                if (jsonStr.ToString() != " []")
                {
                    var keyValuePairs = DynamicJson.Parse(jsonStr);
                    foreach (var item in keyValuePairs)
                    {

                        // avg_price and deal_amount copy price and volume.
                        list.Add(new OrderListModel()
                        {
                            price = item.price.ToString(),
                            amount = item.volume.ToString(),
                            order_id = item.id.ToString(),
                            //暂无此数据
                            avg_price = item.price.ToString(),
                            deal_amount = item.volume.ToString(),
                            create_date = item.time.ToString()
                        });
                    }
                    return list;
                }
                else
                {
                    log.Info("AEXapi_orderlist:" + jsonStr.ToString());
                    return null;
                }
            }
            catch (Exception e)
            {
                //异常日志
                log.Debug("AEXapi_orderlist:" + e.Message);
                return null;
            }
        }


        //Unix时间戳转日期
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dateTime = DateTime.MinValue;
            // The epoch is converted with the machine's time zone, so results depend on where the
            // code runs.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try
            {
                // Length alone chooses the unit. Example: "1500000000" has ten characters and is
                // read as seconds; "1500000000000" is read as milliseconds.
                dateTime = timestamp.Length == 10 ?
                    //从1970-1-1零时到目标时间的时间间隔(单位是秒)
                    startTime.AddSeconds(Int64.Parse(timestamp)) :
                    //从1970-1-1零时到目标时间的时间间隔(单位是毫秒)
                    startTime.AddMilliseconds(Int64.Parse(timestamp));
            }
            catch (Exception)
            {
                // A non-numeric value, or one whose added span falls outside DateTime's range,
                // returns the epoch string instead of throwing.
                return startTime.ToString();
            }
            // Formatted with the current culture's default DateTime format.
            return dateTime.ToString();
        }

        public decimal ChangeDataToD(string strData)
        {
            decimal s = 0.0M;
            // NumberStyles.Float reads plain decimals, such as "0.5", as well as either exponent
            // form.
            //返回值是科学计数法，将科学计数法转化成真实数据
            s = decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float);
            return s;
        }

        /// <summary>
        /// 时间截转时间  
        /// </summary>  
        /// <param name="timeStamp">时间戳</param>  
        /// <returns>时间</returns>  
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Drops any fraction and appends seven zeros, turning whole seconds into
            // 100-nanosecond ticks. Example: "1500000000.9" becomes 15000000000000000 ticks, which
            // is 1500000000 seconds. Non-numeric input throws FormatException.
            long lTime = long.Parse(timeStamp.Split('.')[0] + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }
    }
}
