/*
 * Places an order through bleuTradeapi.newOrder and turns its JSON reply into a TradeModel: status
 * "0" with the order id when the reply reports success, otherwise status "-1" with the raw reply
 * or a fixed error message.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BleuTrade;
using System;
using NLog;

namespace DraneTor
{
    public partial class bleutradeRestApi : IRestApi
    {        
        //交易 type：buy\sell symbol：交易对 volume：交易量 rate：交易价格
        public TradeModel trade(string symbol,string type,string price, string amount)
        {
            TradeModel tradeModel = new TradeModel();
            try
            {
                // Market variants collapse to plain buy or sell, so "buy_market" still sends the
                // given price; any other type is passed on as an empty string.
                switch (type)
                {
                    case "buy":
                    case "buy_market":
                        type = "buy";
                        break;
                    case "sell":
                    case "sell_market":
                        type = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }
                string order = bleuTradeapi.newOrder(symbol, type, price, amount);
                // An empty reply returns null instead of a model, so callers must check for null
                // as well as status.
                if (order == "")
                {
                    return null;
                }
                      
                log.Info("bleuTradeapi_neworder:" + order);
                dynamic data = DynamicJson.Parse(order);

                // Comparing the lowercased text accepts both True and true.
                if (data.success.ToString().ToLower() == "true")
                {
                    tradeModel.status = "0";
                    tradeModel.data = data.result.orderid;
                }
                else 
                {
                    tradeModel.status = "-1";
                    tradeModel.data = order.ToString();                
                }

                return tradeModel;
            }
            catch (Exception e)
            {
                // Parse failures or a missing result field also land here, giving status "-1".
                log.Debug("bleuTradeapi_neworder:" + e.Message);         
                tradeModel.status = "-1";
                tradeModel.data = "下单异常！";
                return tradeModel;

            }
            
        }     

      
    }

}
