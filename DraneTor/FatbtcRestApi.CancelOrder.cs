/*
 * Cancels an order through fatbtcapi and turns its JSON reply, or any exception, into a
 * CancelOrderModel whose result is the string "true" or "false".
 */
using PrileDor.Component.Restapi;
using NLog;
using System;
using PrileDor.Component.Tools;
using BasicManage = PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        public Entity.CancelOrderModel cancel_order(string symbol, string orderid)
        {

            Entity.CancelOrderModel cancelorderinf = new Entity.CancelOrderModel();

            try
            {

                string ret = fatbtcapi.cancelOrder(symbol, orderid);

                dynamic obj = BasicManage.DynamicJson.Parse(ret);
                log.Info("fatbtcapi_cancel_order:" + obj.ToString());

                // The reply's status is 1 when the cancel succeeded; any other reply is a failure.
                if (Common.StrHelper.ToString(obj.status) == "1")
                {

                    cancelorderinf.result = "true";
                    // The requested id is echoed back, because the reply is not read for one.
                    cancelorderinf.order_id = orderid;

                    return cancelorderinf;

                }
                else
                {
                    cancelorderinf.result = "false";

                    // The message is copied only when the reply's text contains "msg" anywhere, so
                    // a failure without it leaves error unset.
                    if (Common.StrHelper.ToString(obj).ToString().Contains("msg"))
                    {
                        cancelorderinf.error = obj.msg.ToString();
                    }

                    return cancelorderinf;

                }

            }
            catch (Exception ex)
            {
                // Failures in the call, parsing or field access are returned in the model instead
                // of being thrown, with the exception message as the error.
                log.Debug("fatbtcapi_cancel_order" + ex.Message);

                cancelorderinf.result = "false";
                cancelorderinf.error = ex.Message;

                return cancelorderinf;
            }
        }
    }
}
