/*
 * Cancels an order through zbrest, reading the JSON reply dynamically and treating code "1000" as
 * success. A failed first reply triggers up to 20 more attempts one second apart; any exception
 * turns into a failed result.
 */
using System;
using System.Threading;
using PrileDor.Component.Restapi.ZB;
using System.Security.Cryptography;
using PrileDor.Component.Tools;
using DraneTor.Entity;
using NLog;
namespace DraneTor
{
    public partial class ZBRestApi: IRestApi
    {
        /// <summary>
        /// 取消订单
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel m = new CancelOrderModel();
            try
            {
                dynamic order = DynamicJson.Parse(zbrest.cancelOrder(symbol, orderid));
                log.Info("zb_order:" + order.ToString());
                // The code is compared as text, so "1000" matches whether the reply holds it as a
                // number or a string.
                if (order.code.ToString() == "1000")
                {
                    m.result = "true";
                    m.order_id = orderid;
                    return m;
                }
                else
                {
                    // Up to 20 retries after the first call, each followed by a one-second sleep,
                    // blocking the caller for about 20 seconds at worst.
                    for (int i = 0; i < 20; i++)
                    {
                        order = DynamicJson.Parse(zbrest.cancelOrder(symbol, orderid));
                        if (order.code.ToString() == "1000")
                        {
                            m.result = "true";
                            m.order_id = orderid;
                            return m;
                        }
                        Thread.Sleep(1000);

                    }
                    m.result = "false";
                    // The error comes from the last retry's reply.
                    m.error = (string)order.message.ToString();
                    return m;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown during a retry also land here and end the retry loop early.
                log.Debug("zb_cancel_order" + ex.Message);
                m.result = "false";
                m.error = ex.Message;
                return m;
            }
            
        }

    }
}
