/*
 * Cancels an order by id through Bitzapi and turns the JSON reply into a CancelOrderModel, looking
 * up the reply's status in errorKey to choose success or an error text; exceptions become a failed
 * result instead of propagating.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.BitZ;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class bitzRestApi:IRestApi
    {
        /// <summary>
        /// symbol is not used; only orderid reaches the cancel call and the result.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            var co = new CancelOrderModel();
            try { 

                var reply = Bitzapi.cancel(orderid);
                // An empty reply returns null rather than a failed model, so callers must check
                // for null.
                if (reply == "")
                    return null;
                log.Info("ibank_neworder:" + reply);
                dynamic ret = DynamicJson.Parse(reply);
                log.Info("bitz_cancel_order:" + ret.ToString());
                if (errorKey.ContainsKey(Common.StrHelper.ToString(ret.status)))
                {
                    if (errorKey[Common.StrHelper.ToString(ret.status)] == "成功")
                    {
                        co.result = "true";
                        co.order_id = orderid;
                    }
                    else
                    {
                        co.result = "false";
                        co.error = errorKey[Common.StrHelper.ToString(ret.status)];
                    }
                }
                else
                {
                    // A status missing from errorKey reports the whole raw reply as the error.
                    co.result = "false";
                    co.error = reply.ToString();
                }
            
            }
            catch (Exception ex)
            {
                // Call or parse failures are logged and returned as result "false" carrying the
                // exception message.
                log.Debug("bitz_cancel_order"+ex.Message);
                co.result = "false";
                co.error = ex.Message;

            }
            return co;
        }

      
    }
}
