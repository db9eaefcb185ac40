/*
 * Adapts one exchange's REST client to the IRestApi interface, turning its JSON replies into the
 * program's ticker, depth, trade, cancel and order-info models. Every call goes through the shared
 * ttexapi client, which SetKey replaces when credentials change. Depth replies are cached in Redis
 * under a per-symbol key, so the client is only asked when the cache has nothing. Failures are
 * caught and logged; read methods then return null, while trade and cancel return a model carrying
 * a failure status.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    /// <summary>
    /// Ttex API接口类
    /// </summary>
    public class Ttexx : IRestApi
    {


        /// <summary>
        /// Until SetKey runs, calls go through this client built with empty credentials; afterwards
        /// each call uses whichever instance SetKey last stored.
        /// </summary>
        PrileDor.Component.Restapi.Ttex.TtexRestApi ttexapi = new PrileDor.Component.Restapi.Ttex.TtexRestApi("", "");

        Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 设置密钥
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            // Replaces the whole client rather than updating it, so later calls use the new keys;
            // extend1 plays no part here.
            ttexapi = new PrileDor.Component.Restapi.Ttex.TtexRestApi(sec_key, api_key);

        }




        /// <summary>
        /// 分析ticker接口返回的结果，格式：api控制器中定义，当前ticker_model,而对应交易所ticker接口返回的结果，就是ticker的构造json
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel ret = new TickerModel();
                string ticker = ttexapi.getMarkets(symbol);
                // The reply is parsed dynamically, so a missing ticker, buy or sell member throws
                // at lookup and the catch returns null.
                var curresult = DynamicJson.Parse(ticker);

                // A null parse still returns a model, with buy and sell left at their defaults
                // rather than null.
                if (curresult != null)
                {
                    ret.buy = StrHelper.ToDouble(curresult.ticker.buy.ToString());
                    ret.sell = StrHelper.ToDouble(curresult.ticker.sell.ToString());
                    return ret;
                }

                else
                    return ret;
            }
            catch (Exception ex)
            {
                log.Error("exxbig_ticker" + ex.Message);
                // Callers get null on any parse or conversion error, unlike the empty model
                // returned above.
                return null;

            }
        }

        /// <summary>
        /// 分析depth接口返回的结果，格式：api控制器中定义，当前depth_model,而对应交易所depth接口返回的结果，就是depth的构造json
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel ret = new DepthModel();
                string depth = "";
                // The cache key is built from the symbol alone, so every caller asking for the
                // same symbol shares one cached reply.
                string key = "ttexapi_depth_" + symbol;

                // A non-empty cached value is used as is; otherwise the exchange is asked for 20
                // levels and that raw reply is written back to the cache.
                string result = DraneTor.Common.RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(result))
                {
                    depth = result;

                }
                else
                {
                    depth = ttexapi.getDepth(symbol, "20");
                    DraneTor.Common.RedisCommon.SetDepth(key, depth);
                }



                // An empty reply from either source means no book, reported as null.
                if (depth == "")
                {
                    return null;
                }
                var curresult = JObject.Parse(depth);
                log.Debug("ttexapi_depth:" + depth.ToString());

                List<bidsmodel> bids = new List<bidsmodel>();
                // site sets how many levels to keep on each side; a non-numeric value throws here
                // and the catch returns null.
                int listcount = Convert.ToInt32(site);
                foreach (var item in curresult["bids"])
                {
                    // Each entry is read as an array whose element 0 is the price and element 1
                    // the amount.
                    bids.Add(new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    }
                    );
                }
                // Bids are sorted highest price first before trimming, so the best bids are kept:
                // prices 10, 12, 11 with site "2" give 12 then 11.
                ret.bids = bids.OrderByDescending(s => s.price).Take(listcount).ToList();

                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var item in curresult["asks"])
                {
                    asks.Add(new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    }
                    );
                }
                // Asks are sorted lowest price first, so the cheapest offers survive the trim.
                ret.asks = asks.OrderBy(s => s.price).Take(listcount).ToList();
                return ret;
            }
            catch (Exception ex)
            {
                log.Error("ttexapi_depth:" + ex.Message);
                return null;

            }
        }

        /// <summary>
        /// 交易
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="type"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel ret = new TradeModel();
            try
            {
                String trade = "";
                string tradetype = "";

                // The four checks run in turn, but each match rewrites type to "market" or
                // "trade", which no later check matches, so at most one branch applies; any other
                // type is sent unchanged with an empty trade side.
                if (type.Equals("buy_market"))
                {
                    type = "market";
                    tradetype = "buy";
                }
                if (type.Equals("sell_market"))
                {
                    type = "market";
                    tradetype = "sell";
                }

                if (type.Equals("buy"))
                {
                    type = "trade";
                    tradetype = "buy";
                }
                if (type.Equals("sell"))
                {
                    type = "trade";
                    tradetype = "sell";
                }


                trade = ttexapi.newOrder(type, tradetype, symbol, price, amount);

                
                var curresult = DynamicJson.Parse(trade);
         

                // Reply code "3000" means the order was placed, and txNo becomes the order id;
                // "3009" is reported as status "10010" for insufficient balance, and any other
                // code as "-1" carrying the raw code.
                if (curresult.result.ToString() != "3000")
                {
                    if (curresult.result.ToString() == "3009")
                    {
                        ret.status = "10010";
                        ret.data = "账户余额不足";
                        return ret;
                    }
                    ret.status = "-1";
                    ret.data = curresult.result.ToString();
                }
                else
                {
                    ret.status = "0";
                    ret.data = curresult.txNo.ToString();

                }

                return ret;
            }
            catch (Exception ex)
            {
                // A null type, a failed call or a reply without result or txNo ends here with
                // status "-1".
                log.Debug("ttex trade:" + ex.Message);
                ret.status = "-1";
                ret.data = "下单异常！";
                return ret;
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
            CancelOrderModel ret = new CancelOrderModel();
            try
            {
                var curresult = DynamicJson.Parse(ttexapi.cancel(orderid));

                log.Info("ttex_cancel_order:" + curresult.ToString());
                // Only a result of "success" counts as cancelled; otherwise the exchange's msg
                // becomes the error text, and a missing msg throws into the catch, which uses the
                // exception message instead.
                if (curresult.result.ToString() == "success")
                {
                    ret.result = "true";
                    ret.order_id= orderid;
                    return ret;
                }
                else
                {
                    ret.result = "false";
                    ret.error = curresult.msg.ToString();
                    return ret;

                }
            }
            catch (Exception ex)
            {
                log.Debug("ttex_cancel_order" + ex.Message);
                ret.result = "false";
                ret.error = ex.Message;
                return ret;


            }
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
              
                string neworderinfo = ttexapi.findOrder(orderid);

                var curresult = DynamicJson.Parse(neworderinfo);

                log.Info("ttexapi_orderinfo" + curresult.ToString());
                OrderInfoModel neworder = new OrderInfoModel();

                // Fields are only read on "success"; any other result is logged and null is
                // returned.
                if (curresult.result.ToString() == "success")
                {

                    neworder.amount = curresult.data.entrustNumber.ToString();



                    neworder.order_id = orderid.ToString();
                    neworder.avg_price = curresult.data.averagePrice.ToString();
                    neworder.deal_amount = curresult.data.turnoverQuantity.ToString();
                    neworder.create_date = curresult.data.createTimeString.ToString();
                    // The exchange's tradeStatus codes collapse onto the local set: 0 and 1 give
                    // "0", 2 gives "1", 3 gives "2", 4 and 5 give "-1"; an unlisted code leaves
                    // status unset.
                    switch ((string)curresult.data.tradeStatus.ToString())
                    {
                        case "0"://报单中
                            neworder.status = "0";//未成交
                            break;
                        case "1"://已成交
                            neworder.status = "0";//未成交
                            break;
                        case "2"://已成交
                            neworder.status = "1";//已成交
                            break;
                        case "3"://已撤单
                            neworder.status = "2";//已撤单
                            break;
                        case "4"://废单
                            neworder.status = "-1";//废单
                            break;
                        case "5"://撤单处理中
                            neworder.status = "-1";//废单
                            break;
                    }

                    return neworder;
                }
                else
                {
                    log.Info("获取dranolor_orderinfo:" + curresult.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("dranolor_orderinfo" + ex.Message);
                // Any parse failure, including a missing data field, yields null, the same as an
                // unsuccessful reply.
                return null;

            }

        }




        

        /// <summary>
        /// 获取帐户资金余额
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {

            

            // Callers receive null here, not an empty list, so they must check for null.
            return null;
        }

        /// <summary>
        /// 爬虫
        /// </summary>
        /// <returns></returns>
        public string difficulty()
        {

            return "";

        }
    
        /// <summary>
        /// Both order listing and kline queries throw NotSupportedException, so callers must not
        /// route these requests to this exchange.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            throw new NotSupportedException();
        }
    }
}
