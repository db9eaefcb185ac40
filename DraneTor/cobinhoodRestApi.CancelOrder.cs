/*
 * Cancels an order through the Cobinhoodapi client and turns its JSON reply into a
 * CancelOrderModel whose result is "true" or "false".
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using System;
using Microsoft.CSharp.RuntimeBinder;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            var outModel = new CancelOrderModel();
            try
            {
                var ret = Cobinhoodapi.cancel(orderid);
                // An empty reply returns null instead of a model, so callers must null-check
                // before reading result.
                if (ret == "")
                {
                    return null;
                }
                log.Info("Cobinhoodapi_cancel_order:" + ret);
                dynamic retObj = DynamicJson.Parse(ret);
                log.Info("Cobinhoodapi_cancel_order:" + retObj.ToString());
                // Success is compared as lowercase text, so JSON true and "True" both count.
                if (retObj.success.ToString().ToLower() == "true")
                {
                    outModel.result = "true";
                    outModel.order_id = orderid;
                }
                else
                {
                    outModel.result = "false";
                    // The whole raw reply is kept as the error text.
                    outModel.error = ret.ToString();
                }
                return outModel;
            }
            catch (Exception e)
            {
                // Unparseable JSON or a reply without a success member ends here as a "false"
                // result with the exception message.
                log.Debug("Cobinhoodapi_cancel_order:" + e.Message);
                outModel.result = "false";
                outModel.error = e.Message;
                return outModel;
            }
        }
    }
}
