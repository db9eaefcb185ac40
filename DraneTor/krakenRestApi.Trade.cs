/*
 * Places an order on Kraken by mapping the caller's order kind to an order type and side, sending
 * it through Krakenapi.newOrder, and wrapping the reply in a TradeModel whose status is "0" on
 * success or "-1" on failure.
 */
using PrileDor.Component.Restapi.Kraken;
using System;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        public Entity.TradeModel trade(string symbol,string type, string price, string amount)
        {
            Entity.TradeModel TradeResult = new Entity.TradeModel();
            try
            {
                string sideType = "buy";
                // Example: "sell_market" becomes type "market" with side "sell"; plain "buy" or
                // "sell" become limit orders.
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        sideType = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        sideType = "sell";
                        break;
                    case "buy_market":
                        type = "market";
                        sideType = "buy";
                        break;
                    case "sell_market":
                        type = "market";
                        sideType = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }
                string res = Krakenapi.newOrder(symbol, sideType, type, price, amount);
                // An empty reply returns null instead of a TradeModel, so callers must check for
                // null as well as status.
                if (res == "") {
                    return null; ;
                }
                log.Info("Krakenapi_neworder:" + res);
                dynamic json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(res);

                // Success requires the error field to serialize to an empty array, and the first
                // transaction id is then returned.
                if (json.error.ToString() == "[]")
                {
                    TradeResult.status = "0";
                    TradeResult.data = json.result.txid[0];
                }
                else
                {
                    TradeResult.status = "-1";
                    TradeResult.data = res.ToString();
                }
                return TradeResult;
            }
            catch (Exception e)
            {
                // Any exception, such as a parse failure or a missing txid, yields status "-1"
                // with a fixed message.
                log.Debug("Krakenapi_neworder:" + e.Message);
                TradeResult.status = "-1";
                TradeResult.data = "下单异常！";
                return TradeResult;
            }
        }
        
    }
}
