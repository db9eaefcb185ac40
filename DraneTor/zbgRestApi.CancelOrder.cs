/*
 * Cancels an order through ZBGapi and turns the raw reply into a CancelOrderModel holding success,
 * the API's error text or an exception message.
 */
using PrileDor.Component.Restapi.ZBG;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel result = new CancelOrderModel();
            try
            {
                var re = ZBGapi.cancel(orderid, symbol);
                // An empty reply returns null instead of a model, so callers must check for null
                // as well as result "false".
                if (re == "")
                {
                    return null;
                }
                log.Info("ZBGapi_cancel_order:" + re);
                dynamic item = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(re);
                log.Info("ZBGapi_cancel_order:" + item.ToString());
                // Only a resMsg.code of "1" counts as success; any other code stores the whole raw
                // reply as the error.
                if (item.resMsg.code == "1")
                {
                    result.result = "true";
                    result.order_id = orderid;
                }
                else
                {
                    result.result = "false";
                    result.error = re.ToString();
                }

                return result;
            }
            catch (Exception err)
            {
                // Any exception from the call, the parse or the member access ends here and yields
                // "false" with its message.
                log.Debug("ZBGapi_cancel_order:" + err.Message);
                result.result = "false";
                result.error = err.Message;
                return result;
            }
        }
    }
}
