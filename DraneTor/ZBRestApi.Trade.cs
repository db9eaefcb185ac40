/*
 * Places an order through the class's zbrest client and turns the exchange's JSON reply into a
 * TradeModel holding a status and a data string. The trade method first converts the order side
 * into "1" or "0" and stops early if the side is not recognised. It then sends the request, parses
 * the reply, logs it and branches on the reply's code.
 */
using Autofac;
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;
using DraneTor.Entity;
using System;


namespace DraneTor
{
    /// <summary>
    /// zb交易所restapi
    /// </summary>
    public partial class ZBRestApi : IRestApi
    {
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
            try
            {
                TradeModel model = new TradeModel();
                // Market and limit variants map to the same side code, so "buy_market" and "buy"
                // both send "1" and the order kind itself is not forwarded.
                switch (type)
                {
                    case "buy":
                        type = "1";
                        break;
                    case "sell":
                        type = "0";
                        break;
                    case "buy_market":
                        type = "1";
                        break;
                    case "sell_market":
                        type = "0";
                        break;
                    default:
                        type = "";
                        break;
                }
                // An unrecognised type returns status "-1" here, before any request is made.
                if (type == "")
                {
                    model.status = "-1";
                    model.data = "参数错误！";
                    return model;
                }
                var infos = DynamicJson.Parse(zbrest.trade(symbol, type, price, amount));
                log.Info("zb下单:" + infos.ToString());
                // Code "1000" gives status "0" with the exchange's order id as data.
                if (infos.code.ToString() == "1000")
                {
                    model.status = "0";
                    model.data = infos.id.ToString();
                }
                else if (infos.code.ToString() == "2009" || infos.code.ToString() == "2002" || infos.code.ToString() == "2003" || infos.code.ToString() == "2005" || infos.code.ToString() == "2006")
                {
                    // These five reply codes share status "10010" with the exchange message, and
                    // any other code falls through to status "-1".
                    model.status = "10010";
                    model.data = infos.message.ToString();
                }
                else
                {
                    model.status = "-1";
                    model.data = infos.message.ToString();
                }
                return model;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed parse or a missing field in the reply, is
                // logged at debug level and the caller receives null instead of a model.
                log.Debug("zb:" + ex.Message);
                return null;
            }
        }
    }
}
