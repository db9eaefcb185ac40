/*
 * Places an order through cointigerapi.newOrder and wraps the reply in a TradeModel. The caller's
 * type string is mapped to a side and a numeric order-type code, with the amount adjusted to
 * match. The JSON reply is parsed: code "0" gives status "0" with the order id, and anything else
 * gives status "-1" with the reply's msg. Any exception gives status "-1" with fixed error text.
 */
using DraneTor.Common;
using System;

namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        public Entity.TradeModel trade(string symbol, string type, string price, string amount)
        {
            Entity.TradeModel result = new Entity.TradeModel();
            try
            {
                // If type matches no case, type is sent unchanged and the side stays lowercase
                // "buy".
                string sidetype = "buy";
                switch (type)
                {
                    case "buy":
                        {
                            type = "1";
                            sidetype = "BUY";
                            break;
                        }
                    case "sell":
                        {
                            type = "1";
                            sidetype = "SELL";
                            // Sell amounts are floored to whole units, so 12.7 becomes 12.
                            amount = StrHelper.ToString(Math.Floor(amount.ToDecimal()));
                            break;
                        }
                    case "buy_market":
                        {
                            type = "2";
                            sidetype = "BUY";
                            // For market buys, the amount sent is price times amount: price 2.5
                            // and amount 4 send 10.
                            amount = StrHelper.ToString(price.ToDecimal() * amount.ToDecimal());
                            break;
                        }
                    case "sell_market":
                        {
                            type = "2";
                            sidetype = "SELL";
                            amount = StrHelper.ToString(Math.Floor(amount.ToDecimal()));
                            break;
                        }
                }
                string ret = cointigerapi.newOrder(symbol, sidetype, type, amount, price);
                log.Info("cointiger_neworder:" + ret);
                dynamic retdata = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(ret);
                // The reply's code is compared with the string "0".
                if (retdata.code == "0")
                {
                    result.status = "0";
                    result.data = retdata.data.order_id.ToString();
                }
                else
                {
                    result.status = "-1";
                    result.data = retdata.msg;
                }
                return result;
            }
            catch (Exception err)
            {
                // This catches a failed request, a parse error, or a missing field in the reply.
                log.Debug("ibank trade:" + err.Message);
                result.status = "-1";
                result.data = "下单异常！";
                return result;
            }
        }
    }
}
