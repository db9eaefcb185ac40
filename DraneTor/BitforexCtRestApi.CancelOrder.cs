/*
 * Cancels one order through the exchange client and turns the JSON reply into a CancelOrderModel
 * whose result is the string "true" or "false", reporting failures through the model rather than
 * by throwing.
 */
using DraneTor.Entity;
using NLog;
using System;
using PrileDor.Component.Restapi.Bitforex;

using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    //币蜂
    public partial class BitforexCtRestApi:IRestApi
    {

        //取消订单
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {

                var reply = apiClient.cancelOrder(symbol, orderid);
                var result = DynamicJson.Parse(reply);
                log.Info("BitforexApi_cancel_order:" + result.ToString());
                // The reply's success flag picks the branch; only on success is order_id filled,
                // echoing the id passed in.
                if (result.success)
                {

                    model.result = "true";
                    model.order_id = orderid;
                    return model;


                }
                else
                {
                    model.result = "false";
                    model.error = result.message.ToString();
                    return model;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the call or from parsing lands here, and its message becomes
                // the model's error.
                log.Debug("BitforexApi_cancel_order" + ex.Message);
                model.result = "false";
                model.error = ex.Message;
                return model;
            }

        }
    }
}
