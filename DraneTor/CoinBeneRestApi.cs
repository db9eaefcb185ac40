/*
 * Adapts a Coinbene REST client to the IRestApi interface, turning its JSON string responses into
 * the project's entity models. The depth method first tries a Redis cache keyed by symbol and
 * otherwise fetches 20 order-book levels live and caches the raw text. It then parses the response
 * and sorts and trims each side. The ticker method builds top-of-book prices from depth. Cancel,
 * order-info and trade calls parse each response and map exchange status strings to the project's
 * numeric status codes. Failures are logged, and most methods then return null.
 */
using PrileDor.Component.Restapi.Coinbene;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DraneTor
{
    public class CoinBeneRestApi : IRestApi
    {
        /// <summary>
        /// Every call goes through this field. SetKey replaces it, so until SetKey runs, calls use
        /// a client built with empty strings for both keys.
        /// </summary>
        CoinbeneRestApi coinapi = new CoinbeneRestApi("", "");
        Logger log = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// The secret is passed first and the API key second, matching the constructor's argument
        /// order. extend1 is ignored.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            coinapi = new CoinbeneRestApi(sec_key, api_key);
        }

        public DraneTor.Entity.TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel tm = new TickerModel();
                // "5" becomes the number of levels depth keeps per side, but only level 0 of each
                // side is read here. Decimal prices are turned into text and then parsed to
                // double.
                DepthModel dm = depth(symbol, "5");
                if (dm != null && dm.asks.Count > 0 && dm.bids.Count > 0)
                {
                    // Bids are sorted highest first and asks lowest first, so index 0 is the top
                    // of the book. A missing book or an empty side returns null.
                    tm.buy = StrHelper.ToDouble(dm.bids[0].price.ToString());
                    tm.buy_amount = StrHelper.ToDouble(dm.bids[0].amount.ToString());
                    tm.sell = StrHelper.ToDouble(dm.asks[0].price.ToString());
                    tm.sell_amount = StrHelper.ToDouble(dm.asks[0].amount.ToString());

                    return tm;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("coinbene_ticker" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取买卖盘
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                string res = "";

                // The key depends only on the symbol, not on site. Calls asking for different
                // level counts therefore share one cached book, which always holds the raw
                // 20-level response and is trimmed afterwards.
                string mem_key = $"coinben_ticker_{symbol}";
                //从缓存读
                string mem_value = RedisCommon.GetDepth(mem_key);
                // A null or empty cache value falls through to a live request.
                if (!string.IsNullOrEmpty(mem_value))
                {
                    res = mem_value;
                }
                else
                {
                    //从接口读
                    res = coinapi.getOrderBook(symbol, "20");
                    //插入缓存
                    RedisCommon.SetDepth(mem_key, res);
                }

                // An empty response returns null instead of an empty model.
                if (res == "")
                {
                    return null;
                }
                JObject o = JObject.Parse(res);

                DepthModel dm = new DepthModel();

                // If the status is anything other than "ok", the model is returned without its
                // bids or asks being filled.
                if (Convert.ToString(o["status"]) == "ok")
                {
                    // A non-numeric site throws, and the catch below turns that into null. Take
                    // returns the whole list when si exceeds its length, and nothing when si is
                    // zero or negative.
                    int si = Convert.ToInt32(site);

                    List<bidsmodel> bid_list = new List<bidsmodel>();
                    foreach (var item in o["orderbook"]["bids"])
                    {
                        bid_list.Add(new bidsmodel() { price = Convert.ToDecimal(item["price"].ToString()), amount = Convert.ToDecimal(item["quantity"].ToString()) });
                    }

                    // Example: bids at 9.8, 10.1 and 10.0 with site "2" become 10.1 then 10.0, the
                    // two highest.
                    dm.bids = bid_list.OrderByDescending(s => s.price).Take(si).ToList();

                    List<bidsmodel> ask_list = new List<bidsmodel>();
                    foreach (var item in o["orderbook"]["asks"])
                    {
                        ask_list.Add(new bidsmodel() { price = Convert.ToDecimal(item["price"].ToString()), amount = Convert.ToDecimal(item["quantity"].ToString()) });
                    }
                    // Example: asks at 10.3, 10.2 and 10.4 with site "2" become 10.2 then 10.3,
                    // the two lowest.
                    dm.asks = ask_list.OrderBy(s => s.price).Take(si).ToList();
                }

                return dm;
            }
            catch (Exception ex)
            {
                log.Error("coinapi_depth:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 委托撤销
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public DraneTor.Entity.CancelOrderModel cancel_order(string symbol, string orderid)
        {
            // The result is created before the try so the catch can fill it, which means this
            // method returns a model rather than null.
            CancelOrderModel result = new CancelOrderModel();
            try
            {
                // Only the order id reaches the exchange call, and symbol is not used.
                dynamic res = DynamicJson.Parse(coinapi.cancel(orderid));

                log.Info("coin_cancel_order:" + res.ToString());

                if (res.status == "ok")
                {
                    result.result = "true";
                    result.order_id = orderid;
                    return result;
                }
                else
                {
                    result.result = "false";
                    // On a non-ok status, the exchange's description text becomes the error.
                    result.error = res.description.ToString();
                    return result;
                }
            }
            catch (Exception ex)
            {
                log.Debug("coin_cancel_order" + ex.Message);
                result.result = "false";
                result.error = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 订单详情
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public DraneTor.Entity.OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // As in cancel_order, only the order id is sent and symbol is unused.
                dynamic res = DynamicJson.Parse(coinapi.orderInfo(orderid));

                log.Info("获取coin_orderinfo:" + res.ToString());

                DraneTor.Entity.OrderInfoModel result = new DraneTor.Entity.OrderInfoModel();

                if (res.status == "ok")
                {
                    result.amount = res.order.orderquantity.ToString();
                    result.order_id = res.order.orderid.ToString();
                    result.deal_amount = res.order.filledquantity.ToString();

                    // The creation time goes through UnixTimestampToDateTime, so it arrives as a
                    // local-time string.
                    result.create_date = UnixTimestampToDateTime(res.order.createtime.ToString());//创建时间  eg:2017-11-16 11:23:49

                    result.avg_price = res.order.price.ToString();

                    // The mapping is unfilled to 0, partialFilled to 1, filled to 2,
                    // partialCanceled to 5 and canceled to -1. Any other value leaves status
                    // unset.
                    switch ((string)res.order.orderstatus.ToString())
                    {
                        case "unfilled":
                            result.status = "0";
                            break;
                        case "partialFilled":
                            result.status = "1";
                            break;
                        case "partialCanceled":
                            result.status = "5";
                            break;
                        case "filled":
                            result.status = "2";
                            break;
                        case "canceled":
                            result.status = "-1";
                            break;
                    }

                    return result;
                }
                else
                {
                    // A non-ok status returns null, the same as an exception, so callers cannot
                    // tell the two apart.
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("coin_orderinfo" + ex.Message);
                return null;
            }
        }

        public DraneTor.Entity.TradeModel trade(string symbol, string type, string price, string amount)
        {
            try
            {
                TradeModel result = new TradeModel();

                // Both market types are sent as limit orders, so the price argument still acts as
                // the limit price.
                switch (type)
                {
                    case "buy":
                        type = "buy-limit";
                        break;
                    case "sell":
                        type = "sell-limit";
                        break;
                    case "buy_market":
                        type = "buy-limit";
                        break;
                    case "sell_market":
                        type = "sell-limit";
                        break;
                    default:
                        type = "";
                        break;
                }

                // An unknown type returns a -1 result before any request is made.
                if (type == "")
                {
                    result.status = "-1";
                    result.data = "参数错误！";
                    return result;
                }

                log.Info($"coinbene下单参数->symbol:{symbol},type:{type},price:{price},amount:{amount}");

                dynamic res = DynamicJson.Parse(coinapi.newOrder(price, amount, symbol, type));
                log.Info("conibene下单:" + res.ToString());

                if (res.status == "ok")
                {
                    result.status = "0";
                    result.data = res.orderid.ToString();
                }
                else
                {
                    // Only this exact description maps to 10010. Other failures give -1, and
                    // success gives 0 with the order id in data.
                    if (res.description.ToString() == "Insufficient balance of assets")
                    {
                        result.status = "10010";
                        result.data = res.description.ToString();
                        return result;
                    }
                    else
                    {
                        result.status = "-1";
                        result.data = res.description.ToString();
                    }
                }


                return result;
            }
            catch (Exception ex)
            {
                // An exception returns null here, unlike cancel_order, which returns a failed
                // model.
                log.Debug("conibene_trade:" + ex.Message);
                return null;
            }
        }



        /// <summary>
        /// A 10-character string is read as seconds and any other length as milliseconds. For
        /// example, "1510802629" adds seconds, while "1510802629000" adds milliseconds. A parse
        /// failure returns the epoch itself. The epoch is shifted to local time, and the text is
        /// formatted by the current culture.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dt = DateTime.MinValue;

            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            try
            {
                if (timestamp.Length == 10)
                {
                    dt = startTime.AddSeconds(long.Parse(timestamp));
                }
                else
                {
                    dt = startTime.AddMilliseconds(long.Parse(timestamp));
                }
            }
            catch (Exception)
            {
                return startTime.ToString();
            }

            return dt.ToString();
        }

        public string difficulty()
        {
            // An empty string is always returned.
            return "";
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            // This member and the two after it throw NotSupportedException.
            throw new NotSupportedException();
        }

        public List<BalanceInfo> get_balance()
        {
            throw new NotSupportedException();
        }

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }
    }
}
