/*
 * Adapts an exchange REST client to the program's IRestApi interface. Most methods make one call
 * on the client, parse its JSON reply and copy the fields they need into the program's own model
 * types. SetKey replaces the client, so calls that need an account should follow it; before that,
 * the field holds a client built with empty strings. Depth replies are cached in Redis per symbol.
 * Failures are caught and logged through NLog, then returned as null or as a model marked as
 * failed, so callers test the result rather than catch exceptions.
 */
using DraneTor.Entity;
using System; using Autofac; using System.Configuration; using Newtonsoft.Json; using Newtonsoft.Json.Linq; using System.Collections.Generic; using NLog; using System.Linq; using System.Text; using System.Net; using System.Threading.Tasks; using DraneTor.Common; using System.Security.Cryptography;using System.IO;
using PrileDor.Component.Tools;
namespace DraneTor
{
    public class dranoLorRestApi : IRestApi
    {
        /// <summary>
        /// Created with empty keys. SetKey swaps in a new instance, and every later call on this
        /// object goes through that instance.
        /// </summary>
        private PrileDor.Component.Restapi.DranoLor.DranoLorRestApi coinapi = new PrileDor.Component.Restapi.DranoLor.DranoLorRestApi("","");

        private Logger log = LogManager.GetCurrentClassLogger();
        public static string apiUrl = "https://www.dranolor.com";
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // The secret key is passed first and the api key second. Because the whole client is
            // replaced, keys from any earlier SetKey call stop being used.
            coinapi = new PrileDor.Component.Restapi.DranoLor.DranoLorRestApi(sec_key, api_key);
            
        }
        //公共接口
        //ticker 公共请求，act=(getTicker) 币币交易symbol (required) string,交易对 , 如 “eth_usdt”
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
               
                // Only buy and sell are read from data.ticker. The other fields in the sample
                // reply below are ignored, and if the parse yields null, a model with default
                // prices is returned.
                string res = coinapi.getTicker(symbol);
                dynamic str = DynamicJson.Parse(res);
                if (str != null)
                {
                    model.buy = StrHelper.ToDouble(str.data.ticker.buy.ToString());
                    model.sell = StrHelper.ToDouble(str.data.ticker.sell.ToString());
                    /*
                             {
                                 "date": "1493346369",
                                 "ticker": {
                                     "high": "233.99",
                                     "low": "233.99",
                                     "buy": "233.99",
                                     "sell": "5.09",
                                     "last": "233.99",
                                     "change": "0.02",
                                     "changePercentage": "0.02%",
                                     "vol": "39996.1994",
                                     "volValue": "18.855124856",
                                     "time": "1493346364523"
                                 }
                           */
                }
                return model;
            }
            catch (Exception  ex)
            {
                log.Error("dranolor_ticker" + ex.Message);
                // A reply that lacks data.ticker.buy or data.ticker.sell throws on the dynamic
                // access and ends up here, so callers receive null instead of a partly filled
                // model.
                return null;
            }
        }


        //depth 公共请求，act=(getDepth)  symbol (required) string,交易对 , 如 “btc_usdt” , count (required)   盘口价格档数
        public DepthModel depth(string symbol, string site)
        {
            DepthModel model;
            try
            {
                model = new DepthModel();
                
                string res = "";

                // The key holds only the symbol, so one cached reply is shared by callers asking
                // for different site counts.
                string cache_key = "coinapi_depth_" + symbol;

                string cache = RedisCommon.GetDepth(cache_key);
                if (!string.IsNullOrEmpty(cache))
                {
                    res = cache;
                }
                else
                {
                    // Twenty price levels are always requested. A site value above 20 can
                    // therefore get no more levels than the reply holds.
                    res = coinapi.getDepth(symbol, "20");
                    // Only a reply that holds data.bids is stored, so an error reply is not served
                    // from the cache.
                    if (res != "" && JObject.Parse(res)["data"]?["bids"] != null) RedisCommon.SetDepth(cache_key, res);
                }
                log.Error("coinapi_depthx:" + res);
                if (res == "")
                {
                    // Without this check, JObject.Parse would throw on an empty reply. Returning
                    // null here gives the same result as a failure.
                    return null;
                }
                var obj = JObject.Parse(res);

                List<bidsmodel> tList_bids = new List<bidsmodel>();
                // site must be numeric text. For example, "abc" throws FormatException, which the
                // catch turns into a null result.
                int take_count = Convert.ToInt32(site);

                foreach (var item in obj["data"]["bids"])
                {
                    // Each level is an array of two values, with the price at index 0 and the
                    // amount at index 1.
                    tList_bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Bids are sorted highest price first, so the best bid leads. For example, bids at
                // 10.5, 10.7 and 10.6 with site "2" keep 10.7 and then 10.6.
                model.bids = tList_bids.OrderByDescending(s => s.price).Take(take_count).ToList();

                List<bidsmodel> tList_asks = new List<bidsmodel>();
                foreach (var item in obj["data"]["asks"])
                {
                    tList_asks.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Asks are sorted lowest price first, so the cheapest ask leads, and they are cut
                // to the same count as the bids.
                model.asks = tList_asks.OrderBy(s => s.price).Take(take_count).ToList();
            }
            catch (Exception ex)
            {
                log.Error("coinapi_depth:" + ex.Message);
                return null;
            }
            
            return model;
        }


        /* 交易 

   trade 私有请求，act=(NewOrder)  symbol (required)   string,交易对 如“eth_usdt”
            type (required)   string,交易类型     buy/sell
           price (required)   string,价格     当type 等于 sell 时，price 小於 已有卖单价格 即確認交易，否則掛單
         amount (required)   string,交易数量    交易数量
       请求返回：
        data(object)   data.order_id （int）所下订单ID null:无
         code (string)    错误代码（请参考错误代码）

            请求 https://api.dranolor.com/api/web/webApi.do?symbol=eth_usdt&type=buy&price=0.84f&amount=0.1f&pageIndex=1&act=NewOrder
            返回 {
                "date": "1542107009",
                "code": "0",
                "msg": "",
                "data": {
                "order_id": "11978801"}}
        */
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                string res = "";

                // The four strings are passed to the client unchanged. type is expected to be buy
                // or sell, as the notes above say.
                res=coinapi.newOrder(symbol, type, price, amount);
                log.Info("dranolor下单:" + res);
                dynamic str = DynamicJson.Parse(res);
                // A code of "0" means the order was accepted. In that case data carries the order
                // id; otherwise status "-1" is returned with the exchange's msg text.
                if (str.code.ToString() != "0")
                {
                    model.status = "-1";
                    model.data = str.msg.ToString();
                }
                else
                {
                    model.status = "0";
                    model.data = str.data.order_id.ToString();
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Debug("coin trade:" + ex.Message);                
                // An exception gives the same status "-1" as a rejected order, but data holds a
                // fixed message instead of the exchange's text.
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }

        //orderinfo 私有请求，act=(getOrderInfo)  symbol (required)   string,交易对
        //orderid    (required)   string 订单ID 如“orderid: 4268090”
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // Only the order id is sent to the client, so the symbol argument has no effect on
                // the lookup.
                dynamic str = DynamicJson.Parse(coinapi.getOrderinfo(orderid));
                OrderInfoModel s = new OrderInfoModel();
                if (Convert.ToInt32(str.code) == 0)
                {
                    s.amount = str.data.orderinfo.count.ToString();
                    s.order_id = str.data.orderinfo.order_id.ToString();
                    s.avg_price = str.data.orderinfo.avg_price.ToString();
                    // The filled amount is the total count minus leftCount. For example, count 2
                    // and leftCount 0.5 give "1.5".
                    s.deal_amount = (Convert.ToDouble(str.data.orderinfo.count.ToString()) - Convert.ToDouble(str.data.orderinfo.leftCount.ToString())).ToString();
                    // create_date is stored as formatted text, not as a DateTime.
                    s.create_date = UnixTimestampToDateTime(str.data.orderinfo.create_date.ToString());

                    // Maps exchange status codes to the model's codes: 1 to 0, 2 to 1, 5 to 5, 6
                    // to 2 and 4 to -1. Any other code leaves s.status at the model's initial
                    // value.
                    switch ((string)str.data.orderinfo.status.ToString())
                    {
                        case "1":
                            s.status = "0";
                            break;
                        case "2":
                            s.status = "1";
                            break;
                        case "5":
                            s.status = "5";
                            break;
                        case "6":
                            s.status = "2";
                            break;
                        case "4":
                            s.status = "-1";
                            break;
                    }
                    return s;
                }
                else
                {
                    // A non-zero code logs the whole reply and falls through to return null.
                    log.Info("获取dranolor_orderinfo:" + str.ToString());
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("dranolor_orderinfo" + ex.Message);
                return null;
            }
        }


        //cancel_order 私有请求，act=[cancelOrder]
        //symbol (required)   string,交易对
        //orderid    (required)   string 订单ID 如“orderid: 4268090”
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                // As in orderinfo, only the order id reaches the client.
                dynamic str = DynamicJson.Parse(coinapi.cancelOrder(orderid));
                log.Info("dranolor_cancel_order:" + str.ToString());
                if (str.code.ToString() == "0")
                {
                    model.result = "true";
                    // The id echoed back is the caller's own input, not a value read from the
                    // reply.
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    model.error = str.msg.ToString();
                    return model;
                }
            }
            catch (Exception ex)
            {
                log.Debug("dranolor_cancel_order" + ex.Message);
                model.result = "false";
                // On an exception the caller gets result "false" with the exception message
                // instead of the exchange's msg.
                model.error = ex.Message;
                return model;
            }
        }

        public string difficulty()
        {
            return "";
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();

                string res = coinapi.getUserinfo();
                JObject js = JObject.Parse(res);

                // A non-zero code skips the parsing and returns an empty list, while an exception
                // returns null. Callers can tell the two cases apart this way.
                if (StrHelper.ToString(js["code"]).ToUpper() == "0")
                {
                    //获取可用币种数据
                    string free = js["data"]["info"]["free"].ToString();

                    //获取冻结币种数据
                    string freezed = js["data"]["info"]["freezed"].ToString();

                    // The JSON text of the free object is turned into "coin:amount" pairs by
                    // stripping braces, quotes, spaces and newlines and then splitting on commas.
                    // For example, {"btc": "0.5", "usdt": "10"} becomes ["btc:0.5", "usdt:10"].
                    string[] final_free = free.Replace("{", "").Replace("}", "").Replace("\"","").Replace(" ","").Replace(Environment.NewLine, "").Split(',');
                    string[] final_freez = freezed.Replace("{", "").Replace("}", "").Replace("\"", "").Replace(" ", "").Replace(Environment.NewLine, "").Split(',');
                    int order_index = 0;
                    foreach (string fre in final_free)
                    {
                        string[] item = fre.Split(':');

                        // Frozen amounts are matched by position, not by coin name, so freezed
                        // must list the same coins in the same order as free. If freezed has fewer
                        // entries, this throws, and the catch returns null.
                        string[] frozenItem = final_freez[order_index].ToString().Split(':');
                        list.Add(new BalanceInfo
                        {
                            symbol = item[0].ToString().ToUpper(),
                            balance = StrHelper.ToDecimal(item[1].ToString()),
                            frozen = StrHelper.ToDecimal(frozenItem[1].ToString())
                        });
                        order_index = order_index + 1;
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
            // Callers get an exception here rather than null or an empty list.
            throw new NotSupportedException();
        }

        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dtDateTime = DateTime.MinValue;
            // The 1970 epoch is shifted by the local time zone, so the text produced below is in
            // local time.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            try
            {
                // A 10-digit string is read as seconds and any other length as milliseconds. For
                // example, "1493346369" is read as seconds and "1493346364523" as milliseconds.
                dtDateTime = (timestamp.Length == 10 ? dtStart.AddSeconds(long.Parse(timestamp)) : dtStart.AddMilliseconds(long.Parse(timestamp)));

            }
            catch (Exception)
            {
                // Text that cannot be parsed yields the epoch's own text instead of an exception,
                // so orderinfo still returns a model.
                return dtStart.ToString();
            }
            // Formatted with DateTime.ToString, so the layout follows the current culture.
            return dtDateTime.ToString();
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Same behaviour as get_lineinfo: the call always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
