/*
 * Places an order through the fatbtcapi client and turns the JSON reply into a TradeModel. The
 * caller's four order kinds map to a side and a limit or market type. Status "0" with the reply's
 * data means success; "-1" with the exchange message or a fixed text means failure, so callers get
 * a model, not an exception.
 */
using System;
using System.Linq;
using PrileDor.Component.Restapi.BasicManage;
using NLog;
using DraneTor.Common;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        public Entity.TradeModel trade(string symbol, string type, string price, string amount)
        {
            Entity.TradeModel tm = new Entity.TradeModel();
            try
            {
                string tradeType = "buy";
                // The type parameter is reused to hold the exchange order type; for example
                // "sell_market" becomes type "market" with side "sell".
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        tradeType = "buy";
                        break;

                    case "sell":
                        type = "limit";
                        tradeType = "sell";
                        break;

                    case "buy_market":
                        type = "market";
                        tradeType = "buy";
                        break;

                    case "sell_market":
                        type = "market";
                        tradeType = "sell";
                        break;
                    // An unknown kind sends no order; the catch below returns the failure.
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }
                string order = fatbtcapi.newOrder(tradeType, type, symbol, price, amount);
                log.Info("fatbtcapi_neworder:" + order);
                dynamic json = DynamicJson.Parse(order);
                // Success is judged by the reply's status, 1 for success.
                if (StrHelper.ToString(json.status) == "1")
                {
                    // The exchange's status 1 becomes the model's "0".
                    tm.status = "0";
                    tm.data = json.data.ToString();
                }
                else
                {
                    tm.status = "-1";
                    tm.data = json.msg.ToString();
                }
                return tm;
            }
            catch (Exception ex)
            {
                // Network errors, unparsable replies and missing fields such as msg also end here,
                // and are logged only at Debug level.
                log.Debug("fatbtcapi trade:" + ex.Message);
                tm.status = "-1";
                tm.data = "下单异常！";
                return tm;
            }
        }
    }
}
