/*
 * Fetches one order by symbol and id through apiClient, parses the JSON reply dynamically and
 * copies its fields into an OrderInfoModel, mapping the exchange's order state to the model's
 * status code. Any failure, whether a false success flag, a missing field or a thrown call, yields
 * null instead of an exception.
 */
using System;
using DraneTor;
using System.Security.Cryptography;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using NLog;
using DraneTor.Entity;
namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi
    {


        public OrderInfoModel orderinfo(string symbol,string orderid)
        {
            try
            {
                // Fields are read as dynamic members, so a reply lacking any of them throws and
                // lands in the catch.
                dynamic d = DynamicJson.Parse(apiClient.getOrderInfo(symbol, orderid));
                log.Info("获取BitforexApi_orderinfo:" + d.ToString());
                OrderInfoModel ret = new OrderInfoModel();
                if (d.success)
                {
                    dynamic order = d.data;
                    // Numbers are kept as their ToString text rather than parsed.
                    ret.amount = order.orderAmount.ToString();
                    ret.order_id = order.orderId.ToString();
                    ret.price = order.orderPrice.ToString();
                    ret.deal_amount = order.dealAmount.ToString();
                    ret.create_date = order.createTime.ToString();
                    ret.avg_price = order.avgPrice.ToString();
                    ret.fill_fees = order.tradeFee.ToString();
                    // States 0 to 3 pass through unchanged, 4 becomes -1, and any other value
                    // leaves status as the model initialises it.
                    switch (order.orderState.ToString())
                    {
                        case "0":
                            ret.status = "0";
                            break;
                        case "1":
                            ret.status = "1";
                            break;
                        case "2":
                            ret.status = "2";
                            break;
                        case "3":
                            ret.status = "3";
                            break;
                        case "4":
                            ret.status = "-1";
                            break;
                        default:
                            break;
                    }
                    return ret;
                }
                // A reply whose success flag is false (an unknown order, an error) returns null,
                // as the catch below does.
                return null;
            }
            catch (Exception e)
            {

                // Only the message is logged, at Debug rather than the Info level used for each
                // reply.
                log.Debug("BitforexApi_orderinfo" + e.Message);
                return null;
            }

        }
    }
}
