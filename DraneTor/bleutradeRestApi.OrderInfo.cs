/*
 * Looks up one order by id through the Bleutrade client and turns its JSON reply into an
 * OrderInfoModel. An empty reply, an unsuccessful response or any exception yields null, so
 * callers must check for null.
 */
using System;
using DraneTor.Entity;
using DraneTor.Common;
using Newtonsoft.Json.Linq;
using PrileDor.Component.Restapi.BasicManage;
using NLog;

namespace DraneTor
{
    public partial class bleutradeRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string restr = bleuTradeapi.queryOrderId(orderid);
                // An empty reply means no data, so it stops before parsing.
                if (restr == "")
                {
                    return null;
                }
                log.Info("bleuTradeapi_orderinfo:" + restr);
                dynamic MyData = DynamicJson.Parse(restr);
                OrderInfoModel result = new OrderInfoModel();
                // ToString plus ToLower matches both a JSON boolean true and a string such as
                // "True".
                if (MyData.success.ToString().ToLower() == "true")
                {
                    result.price = (StrHelper.ToDecimal(MyData.result.Price)).ToString();
                    result.amount = MyData.result.Quantity;
                    result.order_id = MyData.result.OrderId;
                    // The average price is copied from the order price.
                    result.avg_price = result.price;
                    // Filled amount is Quantity minus QuantityRemaining, so 10 and 4 give "6".
                    result.deal_amount = (StrHelper.ToDecimal(MyData.result.Quantity) - StrHelper.ToDecimal(MyData.result.QuantityRemaining)).ToString();
                    result.create_date = MyData.result.Created;
                    string status = MyData.result.Status.ToString();
                    // OPEN maps to "0", OK to "2" and CANCELED to "-1"; any other status leaves
                    // status unset.
                    switch (status)
                    {
                        case "OPEN":
                            result.status = "0";
                            break;
                        case "OK":
                            result.status = "2";
                            break;
                        case "CANCELED":
                            result.status = "-1";
                            break;
                        default:
                            break;
                    }

                    return result;
                }
                log.Info("bleuTradeapi_orderinfo:" + restr.ToString());

                return null;
            }

            catch (Exception ex)
            {
                // A missing field on the dynamic object also lands here and gives null.
                log.Debug("bleuTradeapi_orderinfo:" + ex.Message);
                return null;
            }
        }
    }
}
