/*
 * Fetches one order from the exchange client, parses the JSON reply and copies the first row of
 * its data array into an OrderInfoModel, translating the exchange's status codes. A reply whose ok
 * flag is not "true", a reply without order_id, or an exception all make the method return null.
 * Only the first two cases write an Info log.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var result = dragapi.getOrderDetail2(symbol, orderid);
                log.Info("dragapi_orderinfo:" + result);
                dynamic data = DynamicJson.Parse(result);
                // ok is read as text and lowercased, so a boolean true and the string "true" both
                // pass.
                if (StrHelper.ToString(data.ok).ToLower() == "true")
                {
                    // data is a list of the order's rows; a successful reply without an order_id
                    // field still yields null.
                    if (StrHelper.ToString(result.ToString()).Contains("order_id"))
                    {
                        OrderInfoModel model = new OrderInfoModel();
                        // Only data[0] is read, so any further rows are ignored.
                        model.price = StrHelper.ToString(data.data[0].price);

                        model.amount = StrHelper.ToString(data.data[0].volume);
                        model.order_id = StrHelper.ToString(data.data[0].order_id);
                        model.avg_price= StrHelper.ToString(data.data[0].price);
                        model.deal_amount= StrHelper.ToString(data.data[0].trade_volume);
                        model.create_date= StrHelper.ToString(data.data[0].timestamp);
                        // Example: status 1 becomes 0, 2 stays 2, and 3 and 4 both become -1. Any
                        // other code leaves status unset.
                        switch (StrHelper.ToString(data.data[0].status))
                        {
                            case "1":
                                model.status = "0";
                                break;
                            case "2":
                                model.status = "2";
                                break;
                            case "3":
                                model.status = "-1";
                                break;
                            case "4":
                                model.status = "-1";
                                break;
                        }
                        return model;
                    }
                    return null;
                }
                else
                {
                    log.Info("获取dragapi_orderinfo:" + StrHelper.ToString(data.msg));
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the call, the parse or the field reads are logged at Debug
                // level, and callers see null as for the other failures.
                log.Debug("获取dragapi_orderinfo:" + ex.Message);
                return null;
            }
        }


    }
}
