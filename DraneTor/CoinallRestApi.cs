/*
 * Adapts an exchange REST client to the IRestApi interface by turning its raw JSON strings into
 * the program's ticker, depth, order, balance and candle models. Each method calls one method on
 * the shared coinallapi field, parses the text with Json.NET or DynamicJson, and copies fields
 * into a fresh model. SetKey replaces that shared client, so it affects every later call on the
 * instance. Both order-book sides are sorted locally, and depth responses also pass through
 * RedisCommon. Failures are caught in each method and logged, then reported as null by the query
 * methods or as a status of -1 or a result of false by trade and cancel_order.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.CoinAll;
using Newtonsoft.Json.Linq;

namespace DraneTor
{
    public class CoinallRestApi : IRestApi
    {
        /// <summary>
        /// Shared client used by every method below; it starts with three empty arguments and is
        /// replaced as a whole by SetKey.
        /// </summary>
        CoinAllRestApi coinallapi = new CoinAllRestApi("","","");
        private Logger log = LogManager.GetCurrentClassLogger();
        #region 设置key和seckey
        /// <summary>
        /// 设置key和seckey
        /// </summary>
        /// <param name="sec_key"></param>
        /// <param name="api_key"></param>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // A new client is built instead of changing the old one, and sec_key, api_key and
            // extend1 are passed to the constructor in that order.
            coinallapi = new CoinAllRestApi(sec_key, api_key, extend1);
        }

        #endregion

        #region 获取最新深度行情
        /// <summary>
        /// 获取最新深度行情
        /// </summary>
        /// <param name="symbol">交易对名称：btc_usdt</param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
                // The ticker always asks for 20 levels and never goes through the Redis cache that
                // depth uses.
                string result = coinallapi.getDepth(symbol, "20");
                JObject obj = JObject.Parse(result);
                List<bidsmodel> bids = new List<bidsmodel>();
                // count is always 20 here, which matches the depth requested above, so Take keeps
                // at most 20 levels per side.
                int count = Convert.ToInt32("20");
                foreach (var item in obj["bids"])
                {
                    bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Sorting the highest price first makes bids[0] the best bid. An empty bids array
                // makes bids[0] throw, and the catch turns that into a null result.
                bids = bids.OrderByDescending(s => s.price).Take(count).ToList();
                // Price and amount are held as decimal, then converted to string and parsed again
                // as double for the model.
                model.buy = StrHelper.ToDouble(bids[0].price.ToString());
                model.buy_amount = StrHelper.ToDouble(bids[0].amount.ToString());
                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var item in obj["asks"])
                {
                    asks.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Sorting the lowest price first makes asks[0] the best ask, the counterpart of
                // bids[0] above.
                asks = asks.OrderBy(s => s.price).Take(count).ToList();
                model.sell = StrHelper.ToDouble(asks[0].price.ToString());
                model.sell_amount = StrHelper.ToDouble(asks[0].amount.ToString());
                return model;
            }
            catch (Exception ex)
            {
                log.Error("coinall_ticker"+ex.Message);
                return null;
            }
        }
        #endregion
        #region 获取市场深度
        /// <summary>
        /// 获取市场深度
        /// </summary>
        /// <param name="symbol">交易对名称：btc_usdt</param>
        /// <param name="site">深度条数（5,10,20,50,100,200）,获取条数</param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel model = new DepthModel();
                string result = "";
                // The depth cache is keyed by symbol and site, so a cached entry serves only a
                // request for the same depth size.
                string redisKey = "coinallapi_depth_" + symbol + "_" + site;
                // Cached text is used as is. On a miss the client is called and its response is
                // stored under the same key. For example, btc_usdt with site 20 uses the key
                // coinallapi_depth_btc_usdt_20.
                string value = RedisCommon.GetDepth(redisKey);
                if (!string.IsNullOrEmpty(value))
                {
                    result = value;
                }
                else
                {
                    result = coinallapi.getDepth(symbol, site);
                    RedisCommon.SetDepth(redisKey, result);
                }
              
                // An empty string from either the cache or the client returns null here, before
                // any parsing.
                if (result == "")
                {
                    return null;
                }
                JObject obj = JObject.Parse(result);
                List<bidsmodel> bids = new List<bidsmodel>();
                // site is both the depth size sent to the client and the cap applied below. Site
                // 20 keeps at most 20 levels per side, and a non-numeric site throws, which the
                // catch turns into null.
                int count = Convert.ToInt32(site);
                foreach (var item in obj["bids"])
                {
                    bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Bids are ordered from the highest price down, so the first entry is the best
                // bid.
                model.bids = bids.OrderByDescending(s => s.price).Take(count).ToList();
                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var item in obj["asks"])
                {
                    asks.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });
                }
                // Asks are ordered from the lowest price up, so the first entry is the best ask.
                model.asks = asks.OrderBy(s => s.price).Take(count).ToList();
                return model;
            }
            catch (Exception ex)
            {
                log.Error("coinallapi_depth_:" + ex.Message);
                return null;
            }

        }
        #endregion
        #region 下单
        /// <summary>
        /// 下单
        /// </summary>
        /// <param name="symbol">交易市场:btc_usdt</param>
        /// <param name="type">buy/sell/buy_market/sell_market/ 买卖订单类型（限价/市价） limit/market</param> 
        /// <param name="price">买卖价格</param> 
        /// <param name="amount">下单数量</param> 
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                string side = "buy";
                // Each caller type is split into an order type and a side. For example,
                // sell_market becomes type market with side sell.
                switch (type)
                {
                    case "buy":
                        type = "limit";//limit/market
                        side = "buy";//sell/buy
                        break;
                    case "sell":
                        type = "limit";//limit/market
                        side = "sell";//sell/buy
                        break;
                    case "buy_market":
                        type = "market";//limit/market
                        side = "buy";//sell/buy
                        break;
                    case "sell_market":
                        type = "market";//limit/market
                        side = "sell";//sell/buy
                        break;
                    // An unrecognised type leaves type empty and side at buy. The request then
                    // takes the else branch below and is sent like a market buy.
                    default:
                        type = "";
                        break;
                }
                string res = "";
                // Limit orders and market sells pass amount in the same argument position. Market
                // buys pass an empty string there and move amount to the last argument.
                if (type.Equals("limit"))
                {
                    res = coinallapi.newOrders(type, side, symbol, "1", price, amount, "");
                }
                else
                {
                    //卖出市价单
                    if (side.Equals("sell"))
                    {
                        res = coinallapi.newOrders(type, side, symbol, "1", price, amount, "");
                    }
                    else {
                        res = coinallapi.newOrders(type, side, symbol, "1", price, "", amount);
                    }
                }

                // Whether the response contains order_id decides success. The parsed response is
                // logged at Info level whatever the outcome.
                dynamic result = DynamicJson.Parse(res);
                log.Info("coinall下单:" + result.ToString());
                // Status 0 carries the exchange order id in data. Status -1 carries the exchange's
                // message, or the raw response when there is no message.
                if (result.IsDefined("order_id"))
                {
                    model.status = "0";
                    model.data = result.order_id.ToString();
                    return model;
                }
                else if (result.IsDefined("message"))
                {
                    model.status = "-1";
                    model.data = result.message.ToString();
                    return model;
                }
                else {
                    model.status = "-1";
                    model.data = result.ToString();
                    return model;
                }
            }
            catch(Exception e)
            {
                // An exception is logged at Debug level and the caller gets a fixed error text, so
                // the exception detail appears only in the log.
                log.Debug("coinall trade:" + e.Message);
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }
        #endregion
        #region 撤销订单
        /// <summary>
        /// 撤销订单
        /// </summary>
        /// <param name="symbol">交易对</param>
        /// <param name="orderid">订单号</param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                
                // The client takes orderid first and symbol second, the reverse of this method's
                // parameter order.
                dynamic result = DynamicJson.Parse(coinallapi.cancel(orderid, symbol));
                log.Info("coinall_cancel_order:" + result.ToString());
                // When order_id is present the cancel counts as accepted, and the id returned to
                // the caller is the one it passed in, not the id read from the response.
                if (result.IsDefined("order_id"))
                {
                    model.result = "true";
                    model.order_id = orderid;
                    return model;
                }
                else {
                    model.result = "false";
                    model.error = result.message.ToString();
                    return model;
                }

            }
            catch (Exception ex)
            {
                log.Debug("coinall_cancel_order"+ex.Message);
                model.result = "false";
                model.error = ex.Message;
                return model;
            }
        }
        #endregion
        #region 查询订单状态
        /// <summary>
        /// 查询订单状态
        /// </summary>
        /// <param name="symbol">交易对</param>
        /// <param name="orderid">orderid.</param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // As in cancel_order, the client receives orderid before symbol.
                dynamic result = DynamicJson.Parse(coinallapi.getOrder(orderid, symbol));
                OrderInfoModel model = new OrderInfoModel();
                // This check is a substring test on the whole serialised response, so the text
                // order_id appearing anywhere in it passes.
                if (Convert.ToString(result.ToString()).Contains("order_id"))
                {
                    model.price = result.price.ToString();
                    model.amount = result.size.ToString();
                    model.order_id = result.order_id.ToString();
                    // The average price is executed_value divided by filled_size; with nothing
                    // filled it is 0.
                    model.avg_price = StrHelper.ToString(StrHelper.ToDouble(result.filled_size.ToString()) > 0 ? StrHelper.ToDouble(result.executed_value.ToString()) / StrHelper.ToDouble(result.filled_size.ToString()) : 0);
                    // deal_amount is the same filled_size used as the divisor above. For example,
                    // executed_value 100 with filled_size 4 gives an avg_price of 25.
                    model.deal_amount = result.filled_size.ToString();
                    // create_date is always returned as an empty string because the response's
                    // creation time is not mapped.
                    model.create_date = "";
                    // open, done, part_filled and cancelled are mapped. Any other status leaves
                    // model.status at its default, so callers cannot tell an unmapped state from
                    // an unset one.
                    switch ((string)result.status.ToString())
                    {
                        case "open":
                            model.status = "0";
                            break;
                        case "done":
                            model.status = "2";
                            break;
                        case "part_filled":
                            model.status = "1";
                            break;
                        case "cancelled":
                            model.status = "-1";
                            break;
                    }
                    return model;
                }
                else {
                    // A response without order_id is logged at Info level and returns null, the
                    // same result as an exception, so null alone does not show which happened.
                    log.Info("获取coinall_orderinfo:" + result.ToString());
                    return null;
                }

            }
            catch (Exception ex)
            {
                log.Debug("获取coinall_orderinfo" + ex.Message);
                return null;
            }
        }
        #endregion
        #region 账户余额
        /// <summary>
        /// 账户余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balanceinfo = new List<BalanceInfo>();
                string result = coinallapi.getWallets();
                // The wallet response is a bare JSON array, which JObject.Parse rejects. Replacing
                // the brackets turns [{...}] into {"result":[{...}]} so the list can be read
                // through the result property.
                result = result.ToString().Replace("[", "{\"result\":[").Replace("]", "]}");
                JObject resultobj = JObject.Parse(result);
                // When no currency text appears, for example with an empty wallet array, an empty
                // list is returned. That differs from the null returned on an exception.
                if (StrHelper.ToString(resultobj.ToString()).Contains("currency"))
                {
                    if (resultobj.ToString().Contains("currency"))
                    {
                        foreach (var item in resultobj["result"])
                        {
                            // Currency codes are upper-cased, and holds is reported as frozen next
                            // to the total balance.
                            balanceinfo.Add(new BalanceInfo
                            {
                                symbol = item["currency"].ToString().ToUpper(),
                                balance = StrHelper.ToDecimal(item["balance"].ToString()),
                                frozen = StrHelper.ToDecimal(item["holds"].ToString())
                            });
                        }

                    }
                    return balanceinfo;
                }
                else {
                    return balanceinfo;
                }
            }
            catch (Exception e)
            {
                log.Error("coinall_get_balance:"+e.Message);
                return null;
            }
           

        }
        #endregion
        #region K线数据
        /// <summary>
        ///k线数据查询
        /// </summary>
        /// <param name="symbol">交易对:eth_btc</param>
        /// <param name="period">周期（秒）：60, 180, 300, 900, 1800, 3600, 7200, 14400, 21600, 43200, 86400, 604800</param>
        /// <param name="limit">获取数量1=50</param>
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> models = new List<KlineInfo>();

                // The window in UTC spans limit candles of period seconds.
                string result = coinallapi.getCandles(symbol, period, DateTime.UtcNow.AddSeconds(-Convert.ToDouble(period) * Convert.ToDouble(limit)), DateTime.UtcNow, limit);
                // The response must be a JSON array of arrays. In each row, index 1 is open, 2 is
                // high, 3 is low, 4 is close and 5 is the traded amount, and index 0 is not read.
                JArray array = JArray.Parse(result);
                if (array.Count > 0)
                {
                    foreach (var item in array)
                    {
                        // id is always 0. vol is amount times close, so an amount of 2 at a close
                        // of 300 gives a vol of 600.
                        models.Add(new KlineInfo
                        {
                            id = Convert.ToInt32(0),
                            open = StrHelper.ToDecimal(item[1].ToString()),
                            close = StrHelper.ToDecimal(item[4].ToString()),
                            high = StrHelper.ToDecimal(item[2].ToString()),
                            low = StrHelper.ToDecimal(item[3].ToString()),
                            vol = StrHelper.ToDecimal(item[5].ToString()) * StrHelper.ToDecimal(item[4].ToString()),
                            amount = StrHelper.ToDecimal(item[5].ToString()),

                        });
                    }
                }
                // An empty candle array yields an empty list, while a parse or conversion failure
                // yields null from the catch.
                return models;
            }
            catch (Exception ex)
            {
                log.Error("coinex_get_lineinfo:"+ ex.Message);
                return null;
            }
           
        }
        #endregion
        /// <summary>
        /// 查询订单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="after"></param>
        /// <param name="before"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            return null;
        }

        public string difficulty()
        {
            return null;
        }
    }
}
