/*
 * Places an order by mapping the caller's order type to exchange type and side codes, computing
 * the order value, sending it through BiBoxapi and turning the JSON reply into a TradeModel.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;

namespace DraneTor
{
    public partial class biboxRestApi : IRestApi
    {
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel trademodel = new TradeModel();
            try
            {
                // Side stays "1" for buy cases and becomes "2" for sell cases; an unknown type
                // keeps side "1" and sends an empty type.
                string side = "1";
                switch (type)
                {
                    case "buy":
                    case "buy_market":

                        type = "2";
                        break;
                    case "sell":
                    case "sell_market":
                        type = "2";
                        side = "2";
                        break;
                    default:
                        type = "";
                        break;

                }
                // For example, price "0.5" and amount "10" give an order value of 5.
                decimal value = StrHelper.ToDecimal(price) * StrHelper.ToDecimal(amount);
                var ordervalue = StrHelper.ToString(value);
                string ordermodeljson = BiBoxapi.newOrder(symbol, type, side, price, amount, ordervalue);
                // An empty reply returns null rather than a TradeModel.
                if (ordermodeljson == "")
                {
                    return null;
                }
                log.Info("BiBox_neworder:" + ordermodeljson);
                dynamic resultjson = DynamicJson.Parse(ordermodeljson);
                // Success means the reply text has no "error" substring; then data takes
                // result[0].result.
                if (!ordermodeljson.Contains("error"))
                {
                    trademodel.status = "0";  
                    trademodel.data = resultjson.result[0].result.ToString();
                }
                else
                {
                    trademodel.status = "-1";
                    trademodel.data= ordermodeljson.ToString();

                }
                return trademodel;
            }
            catch (Exception ex)
            {
                log.Debug("BiBox_neworder:" +ex.Message);

                // Exceptions, including missing result fields, become status "-1" with a fixed
                // message.
                trademodel.status = "-1";
                trademodel.data = "下单异常！";
                return trademodel;
            }

        }
    }
}
