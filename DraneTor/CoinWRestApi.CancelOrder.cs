/*
 * Cancels a CoinW order by id and reports the outcome as a CancelOrderModel whose result is the
 * string "true" or "false" rather than throwing.
 */
using PrileDor.Component.Restapi.Coinw;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    public partial class CoinWRestApi:IRestApi
    {
        public Entity.CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel cancelOrder = new CancelOrderModel();

            try
            {


                string res = coinwapi.cancelOrder(orderid);
                dynamic dy =  PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(res);

                log.Info("coinwapi_cancel_order:" + dy.ToString());

                // Success is decided by searching the serialized response text for a fixed phrase,
                // not by reading a status field.
                if (StrHelper.ToString(dy).ToString().Contains("撤单成功"))
                {
                    cancelOrder.result = "true";
                    cancelOrder.order_id = orderid;
                    return cancelOrder;
                }
                else
                {

                    cancelOrder.result = "false";
                    // The check searches the text, so dy.msg is only read when that member
                    // appears.
                    if (StrHelper.ToString(dy).ToString().Contains("msg"))
                    {
                        cancelOrder.error = dy.msg.ToString();
                    }
                    return cancelOrder;
                }

                
            }
            catch (Exception ex)
            {
                // Call or parse failures come here and return a failed result carrying the
                // exception message.
                log.Debug("coinwapi_cancel_order" + ex.Message);
                cancelOrder.result = "false";
                cancelOrder.error = ex.Message;
                return cancelOrder;
            }
        }
    }
}
