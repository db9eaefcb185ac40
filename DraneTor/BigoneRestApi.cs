/*
 * Adapts a wrapped exchange client to the IRestApi interface. Market data comes through depth,
 * which reads a raw order book either from a Redis cache or from the client, parses it, and trims
 * each side to the requested number of levels; ticker then reads the top level of a five-level
 * depth. trade and cancel_order send requests through the same client and decide success by
 * whether the JSON reply has an "errors" property. SetKey swaps in the shared client instance that
 * every call reads; until it runs, that instance is built with empty keys. orderinfo and
 * difficulty return fixed values, and the last three members throw NotSupportedException.
 */
using PrileDor.Component.Restapi.BigOne;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public class BigoneRestApi : IRestApi
    {
        private Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 设置key
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // extend1 is not used, and the new instance replaces the one every other method calls.
            bigonerestapi = new BigOneRestApi(sec_key, api_key);
        }
        /// <summary>
        /// 实例对象
        /// </summary>
        private PrileDor.Component.Restapi.BigOne.BigOneRestApi bigonerestapi = new PrileDor.Component.Restapi.BigOne.BigOneRestApi("", "");

        #region 市场API
        /// <summary>
        /// 获取最新价格
        /// </summary>
        public TickerModel ticker(string symbol)
        {

            try
            {
                TickerModel tickerModel = new TickerModel();
                // Five levels are requested but only index 0 of each side is read.
                var depthModel = depth(symbol, "5");
                // A null result from depth, or an empty side, goes to the null branch.
                if (depthModel != null && depthModel.asks.Count > 0 && depthModel.bids.Count > 0)
                {
                    //取第一档
                    tickerModel.buy = StrHelper.ToDouble(depthModel.bids[0].price.ToString()); ;
                    // Each decimal becomes a double by way of its string form.
                    tickerModel.buy_amount = StrHelper.ToDouble(depthModel.bids[0].amount.ToString());
                    tickerModel.sell = StrHelper.ToDouble(depthModel.asks[0].price.ToString());
                    tickerModel.sell_amount = StrHelper.ToDouble(depthModel.asks[0].amount.ToString());
                    return tickerModel;
                }
                else
                {
                    // An empty side returns null, as any exception does.
                    return null;
                }
            }
            catch (Exception ex)
            {

                log.Error("bigonerestapi_ticker" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取当前深度订单
        /// </summary>
        /// <param name="symbol">币对</param>
        /// <param name="site">请求档数</param>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                string depthjson = "";
                // The cache holds the whole raw response per symbol, so calls with different site
                // values parse the same cached text.
                string depthkey = "bigone_ticker_" + symbol;
                var depth = RedisCommon.GetDepth(depthkey);
                if (!string.IsNullOrEmpty(depth))
                {
                    depthjson = depth;
                }
                else
                {
                    depthjson = bigonerestapi.getOrderBook(symbol);
                    // The response is cached as returned, before it has been checked for emptiness
                    // or errors.
                    RedisCommon.SetDepth(depthkey, depthjson);
                }
                // A null response passes this check, then makes Parse throw, so the catch also
                // returns null.
                if (depthjson == "")
                {
                    return null;
                }
                var obj = Newtonsoft.Json.Linq.JObject.Parse(depthjson);
                DepthModel depthModel = new DepthModel();
                // When "errors" is present, the model is returned without bids or asks being
                // assigned.
                if (obj.Property("errors") == null)
                {
                    // A non-numeric site throws here, and the catch turns that into a null result.
                    int num = Convert.ToInt32(site);
                    List<bidsmodel> tick_buy = new List<bidsmodel>();
                    foreach (var item in obj["data"]["bids"])
                    {
                        tick_buy.Add(new bidsmodel()
                        {
                            price = Convert.ToDecimal(item["price"].ToString()),
                            amount = Convert.ToDecimal(item["amount"].ToString())
                        });
                    }
                    // Bids are sorted with the highest price first, so index 0 is the best bid.
                    // For example, bids 10.1, 10.3 and 10.2 with site "2" keep 10.3 and 10.2.
                    depthModel.bids = tick_buy.OrderByDescending(s => s.price).Take(num).ToList();
                    List<bidsmodel> tick_sell = new List<bidsmodel>();
                    foreach (var item in obj["data"]["asks"])
                    {
                        tick_sell.Add(new bidsmodel()
                        {
                            price = Convert.ToDecimal(item["price"].ToString()),
                            amount = Convert.ToDecimal(item["amount"].ToString())
                        });
                    }
                    // Asks are sorted with the lowest price first, so index 0 is the best ask.
                    depthModel.asks = tick_sell.OrderBy(s => s.price).Take(num).ToList();
                }
                return depthModel;
            }
            catch (Exception ex)
            {
                log.Error("bigone_depth:" + ex.Message);
                return null;
            }
        }



        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="symbol">关键字</param>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                OrderInfoModel orderInfo = new OrderInfoModel();
                // Every order id gets status "2" without any exchange call.
                orderInfo.status = "2";
                return orderInfo;
            }
            catch (Exception ex)
            {

                log.Debug("coinpar_orderinfo" + ex.Message);
                return null;
            }

        }


        #endregion
        #region 交易API
        /// <summary>
        /// 现价交易
        /// </summary>
        /// <param name="symbol">币对</param>
        /// <param name="type">类型</param>
        /// <param name="price">价格</param>
        /// <param name="amount">数量</param>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            try
            {
                TradeModel TradeModel = new TradeModel();
                // Market and limit types map to the same side, and the price is still passed
                // unchanged.
                switch (type)
                {
                    case "buy": type = "BID"; break;
                    case "sell": type = "ASK"; break;
                    case "buy_market": type = "BID"; break;
                    case "sell_market": type = "ASK"; break;
                    default: type = ""; break;
                }
                // An unknown type returns status "-1" before any request is sent.
                if (type == "")
                {
                    TradeModel.status = "-1";
                    TradeModel.data = "参数错误！";
                    return TradeModel;
                }
                log.Info("bigone下单参数->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);


                // If the reply cannot be parsed, the catch returns null rather than a TradeModel.
                dynamic data = DynamicJson.Parse(bigonerestapi.newOrders(symbol, type, price, amount));
                log.Info("bigone下单:" + data.ToString());
                if (!data.IsDefined("errors"))
                {
                    TradeModel.status = "0";
                    // On success, status is "0" and data carries the order id from the reply.
                    TradeModel.data = data.id.ToString();
                    
                }
                else
                {

                    // Only the first error is read. Code 30004 maps to status "10010", and any
                    // other code maps to "-1"; both keep the exchange's message.
                    if (data.errors[0].code.ToString() == "30004")
                    {
                        TradeModel.status = "10010";
                        TradeModel.data = data.errors[0].message.ToString();
                        return TradeModel;
                    }
                    TradeModel.status = "-1";
                    TradeModel.data = data.errors[0].message.ToString();
                    
                }

                return TradeModel;

            }
            catch (Exception ex)
            {
                log.Debug("conibene_trade:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="symbol">币对</param>
        /// <param name="orderid">订单号</param>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            // The model is created outside the try so the catch can fill it, which means this
            // method never returns null.
            CancelOrderModel cancelOrderModel = new CancelOrderModel();
            try
            {
                // Only orderid is sent; symbol is not used.
                dynamic data = DynamicJson.Parse(bigonerestapi.cancel(orderid));
                log.Info("bigone_cancel_order:" + data.ToString());
                if (!data.IsDefined("errors"))
                {
                    cancelOrderModel.result = "true";
                    cancelOrderModel.order_id = orderid;
                    return cancelOrderModel;
                }
                else
                {
                    cancelOrderModel.result = "false";
                    cancelOrderModel.error = data.errors[0].message.ToString();
                    return cancelOrderModel;
                }
            }
            catch (Exception ex)
            {
                log.Debug("bigone_cancel_order" + ex.Message);
                cancelOrderModel.result = "false";
                cancelOrderModel.error = ex.Message;
                return cancelOrderModel;
            }
        }






        #endregion
        #region 私有方法
        /// <summary>
        /// 获取挖矿难度（火币如果返回空或0，则会作预约处理）
        /// </summary>
        public string difficulty()
        {
            // This always returns an empty string.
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
            throw new NotSupportedException();
        }

        #endregion
    }
}
