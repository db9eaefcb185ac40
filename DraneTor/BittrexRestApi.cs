/*
 * Adapts a Bittrex client to the IRestApi interface, turning its JSON replies into the DraneTor
 * entity models. Until SetKey replaces it, the client holds empty keys. ticker serves a
 * top-of-book quote from a Redis cache and refills that cache for ten seconds on a miss. trade,
 * cancel_order and orderinfo parse each reply's success flag and map it into string status codes.
 * Failures are logged and returned as null or as a failure model instead of being thrown; depth
 * returns null and difficulty, get_lineinfo, get_balance and orderlist throw
 * NotSupportedException.
 */
using DraneTor.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using PrileDor.Component.Tools;

namespace DraneTor
{
    public class BittrexRestApi : IRestApi
    {
        /// <summary>
        /// One client is shared by every call and is replaced wholesale by SetKey, so any call made
        /// before SetKey goes out with empty keys.
        /// </summary>
        PrileDor.Component.Restapi.Bittrex.BittrexRestApi bittrex = new PrileDor.Component.Restapi.Bittrex.BittrexRestApi("", "");
        NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// extend1 is ignored; the secret key and the api key reach the client constructor in the
        /// same order as they arrive here.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1)
        {
            bittrex = new PrileDor.Component.Restapi.Bittrex.BittrexRestApi(sec_key, api_key);
        }

        public TickerModel ticker(string symbol)
        {
            try
            {
              
                TickerModel result = new TickerModel();
                // The cache key is built per symbol, so symbol "BTC-LTC" is stored under
                // "bittrex_ticker_BTC-LTC".
                string key = "bittrex_ticker_" + symbol;
                string res = PrileDor.Component.Tools.RedisHelper.GetString(key);

                // A non-empty cached JSON string skips the REST call entirely; a missing or empty
                // value falls through and fetches the order book.
                if (!string.IsNullOrEmpty(res))
                {
                    result = JsonConvert.DeserializeObject<TickerModel>(res);
                    return result;
                }

                // Only the first entry on each side of the book is read, and it is taken as the
                // best bid and the best ask with their quantities.
                var orderBook = bittrex.getOrderBook(symbol, "both");
                dynamic jsonordebook = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(orderBook);
                result.buy = Convert.ToDouble(jsonordebook.result.buy[0].Rate.ToString());
                result.buy_amount = Convert.ToDouble(jsonordebook.result.buy[0].Quantity.ToString());
                result.sell = Convert.ToDouble(jsonordebook.result.sell[0].Rate.ToString());
                result.sell_amount = Convert.ToDouble(jsonordebook.result.sell[0].Quantity.ToString());

                // A ten-second lifetime means every ticker call for the same symbol within that
                // window returns the same cached quote.
                TimeSpan dt = new TimeSpan(0, 0, 0, 10);

                string value = JsonConvert.SerializeObject(result);
                PrileDor.Component.Tools.RedisHelper.Set(key, value, dt);  //10秒 存入缓存

                return result;   
            }
            catch (Exception ex)
            {
                // Any Redis, network or parse failure ends here and yields null, so callers must
                // check ticker's result for null.
                log.Error("bittrex" + ex.Message);
                return null;
            }
          
        }

        public DepthModel depth(string symbol, string site)
        {
            return null;
        }

        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel result = new TradeModel();
            try
            {
                log.Info("bittrex->symbol:" + symbol + ",type:" + type + ",price:" + price + ",amount:" + amount);

                string reqresult = "";
                // The market variants use the same limit call with the given price, so a price
                // must also be supplied for them.
                if (type == "buy"||type=="buy_market")
                {
                    reqresult = bittrex.buyLimit(symbol, amount, price);
                    
                    log.Info("bittrex买入:" + reqresult.ToString());

                }
                else if (type == "sell"|| type == "sell_market")
                {
                    reqresult = bittrex.sellLimit(symbol, amount, price);

                    log.Info("bittrex 卖出:" + reqresult.ToString());
                   
                }
              
                // For a type other than the four handled above, reqresult is still the empty
                // string when it is parsed here.
                dynamic json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(reqresult);

                if (!json.success)
                {
                    var state = json.message.ToString();
                    // Only the insufficient-funds message gets its own code, 10010; every other
                    // rejection becomes -1, and both carry the exchange message in data.
                    if (state == "INSUFFICIENT_FUNDS")
                    {
                        result.status = "10010"; //余额不足
                        result.data = json.message.ToString();

                        return result;
                    }
                    result.status = "-1"; //下单失败
                    result.data = json.message.ToString();
                }
                else
                {
                    result.status = "0";
                    // On success the status is 0 and data holds the uuid field of the reply's
                    // result.
                    result.data = json.result.uuid.ToString();  //bittrex ,data里面不是真正订单id
                }
                return result;

            }
            catch (Exception ex)
            {
                // Exceptions, including a reply that lacks a message or uuid field, become status
                // -1 with a fixed text in data.
                log.Debug("bittrex trade:" + ex.Message);

                result.status = "-1";
                result.data = "下单异常！";

                return result;
            }
        }

        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel result = new CancelOrderModel();
            try
            {
               
                string content = this.bittrex.cancel(orderid);

               dynamic reslut =  PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(content);

                log.Info("撤销订单bittrex_order:"+reslut.ToString());

                // Only the success flag decides the outcome. A failure returns "false" with
                // message, and an exception returns "false" with the exception message.
                if (!reslut.success)
                {
                    result.result = "false";
                    result.error = reslut.message.ToString();

                    return result;
                }
                result.result = "true";
                // order_id echoes the id passed in and is not read from the reply.
                result.order_id = orderid;
       
                return result;

            }
            catch (Exception ex)
            {
                log.Debug("bittrex_cancel_order"+ex.Message);

                result.result = "false";
                result.error = ex.Message;

                return result;
             }
        }

        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
             

                string content = this.bittrex.getOrder(orderid);
                dynamic reply = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(content);

                log.Info("获取bittrex_orderinfo:" + reply.ToString());

                OrderInfoModel model = new OrderInfoModel();
                // An unsuccessful reply returns null, the same as an exception does, so a null
                // result means the order's state is unknown.
                if (!reply.success)
                {
                    return null;
                }
        
                model.amount = reply.result.Quantity.ToString();
                model.order_id = reply.result.OrderUuid.ToString();
            
                // A null PricePerUnit is reported as an average price of "0".
                if (reply.result.PricePerUnit == null)
                {
                    model.avg_price = "0";
                }
                else
                {
                    model.avg_price = reply.result.PricePerUnit.ToString();
                }

                  
                // The filled amount is Quantity minus QuantityRemaining; for example, 10 ordered
                // with 4 remaining gives 6.
                model.deal_amount = Convert.ToString(reply.result.Quantity - reply.result.QuantityRemaining);
                model.create_date = reply.result.Opened.ToString();
             
                //流程: 1.下单后是等待中状态 || confirming || 2.部分成交 || 3.完全成交 || 4已撤消

                if (reply.result.IsOpen)
                {
                    model.status = "0";  //状态，(0:未成交， 1:部分成交， 2:完全成交， 3:取消订单,)

                    return model;
                }
                // The checks run in order and the first match wins: an open order is 0 even if
                // partly filled, then cancel-in-progress gives -1, then a conditional order gives
                // 1.
                if (reply.result.CancelInitiated)
                {
                    model.status = "-1";  //取消中

                    return model;
                }
                if (reply.result.IsConditional)
                {
                    model.status = "1";  //部分交易

                    return model;
                }
                // A closed order with no cancel, immediate-or-cancel or conditional flag counts as
                // fully filled (2); a closed order whose only set flag is ImmediateOrCancel falls
                // through to 3.
                if (reply.result.IsOpen == false &&
                    reply.result.CancelInitiated == false &&
                    reply.result.ImmediateOrCancel == false &&
                    reply.result.IsConditional == false)
                {
                    model.status = "2";   //全部交易

                    return model;
                }

                model.status = "3";  //从新下单

                return model;

            }
            catch (Exception ex)
            {
                log.Debug("bittrex_orderinfo"+ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Calling this member or any of the three below it on this adapter always throws
        /// NotSupportedException.
        /// </summary>
        public string difficulty()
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

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }
    }
}
