/*
 * Cancels an order through the dragapi client and maps its JSON reply into a CancelOrderModel
 * whose result is the string "true" or "false". On failure the reply code is looked up in errorKey
 * for a message, falling back to the server's msg. Exceptions end in the same failed model.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.DragonEx;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel corModel = new CancelOrderModel();
            try
            {
                string respose = dragapi.cancelOrder(symbol, orderid);
                var jsonres = DynamicJson.Parse(respose);
                log.Info("dragapi_cancel_order:" + jsonres.ToString());
                // The ok field is lowercased before comparison, so "True" and "true" both count as
                // success.
                if (StrHelper.ToString(jsonres.ok).ToLower() == "true")
                {
                    corModel.result = "true";
                    corModel.order_id = orderid;
                    return corModel;
                }
                else
                {
                    corModel.result = "false";

                    if (errorKey.Contains(jsonres.code.ToString()))
                    {
                        corModel.error = errorKey[jsonres.code.ToString()].ToString();
                    }
                    else
                    {
                        corModel.error = jsonres.msg.ToString();
                    }
                }

                return corModel;
            }
            catch (Exception ex)
            {
                // A transport or parse exception is returned as a failed model rather than
                // rethrown.
                log.Debug("dragapi_cancel_order" + ex.Message);
                corModel.result = "false";
                corModel.error = ex.Message;
                return corModel;
            }
        }
    }
}
