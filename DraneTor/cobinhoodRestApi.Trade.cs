/*
 * Places an order through Cobinhoodapi by mapping the caller's order kind to a type and side pair,
 * then turns the JSON reply into a TradeModel carrying a status code and either the order id or
 * error text.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using NLog;
using System;



namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel ret = new TradeModel();
            try
            {
                // An unrecognized kind keeps this initial side and gets an empty type, so "hold"
                // is sent as type "" with side "buy".
                string side = "buy";
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        side = "bid";
                        break;
                    case "sell":
                        type = "limit";
                        side = "ask";
                        break;
                    case "buy_market":
                        type = "market";
                        side = "bid";
                        break;
                    case "sell_market":
                        type = "market";
                        side = "ask";
                        break;
                    default:
                        type = "";
                        break;
                }
                var Json = Cobinhoodapi.newOrder(symbol,type, side, price, amount);
                // An empty reply is the only case that returns null rather than a TradeModel.
                if (Json == "")
                {
                    return null;
                }
                log.Info("Cobinhoodapi_neworder:" + Json);
                dynamic data = DynamicJson.Parse(Json);
                // Comparing the lowercased text accepts both a boolean and the string "true".
                if (data.success.ToString().ToLower() == "true")
                {
                    ret.status = "0";
                    ret.data = data.result.order.id;
                }
                else
                {
                    ret.status = "-1";
                    ret.data = Json.ToString();
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error, is logged at Debug level and reported with
                // status "-1" and a fixed message.
                log.Debug("Cobinhoodapi_neworder:" + ex.Message);
                ret.status = "-1";
                ret.data = "下单异常！";
                return ret;
            }

        }
    }
}
