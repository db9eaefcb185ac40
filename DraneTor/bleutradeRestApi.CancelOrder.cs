/*
 * Cancels an order through the bleuTradeapi client and turns its JSON reply into a
 * CancelOrderModel whose result is the text "true" or "false".
 */
using PrileDor.Component.Restapi.BleuTrade;
using PrileDor.Component.Restapi.BasicManage;
using System;
using DraneTor.Entity;
using NLog;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class bleutradeRestApi
        : DraneTor.IRestApi
    {
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel ret = new CancelOrderModel();
            try
            {
                var cancel_ret = bleuTradeapi.cancel(orderid);
                // An empty reply returns null instead of a model, so callers must check for null
                // as well as result.
                if (cancel_ret == "")
                {
                    return null;
                }
                log.Info("bleuTradeapi_cancel_order:" + cancel_ret);
                var jsonparse = DynamicJson.Parse(cancel_ret);
                log.Info("bleuTradeapi_cancel_order:" + jsonparse.ToString());
                // Lowercasing lets a JSON true or the text "True" both count as success; on
                // failure the raw reply is kept as the error.
                if (jsonparse.success.ToString().ToLower() == "true")
                {
                    ret.result = "true";
                    ret.order_id = orderid;
                }
                else
                {
                    ret.result = "false";
                    ret.error = cancel_ret.ToString();
                }
                return ret;
            }
            catch (Exception e)
            {
                // Any exception from the call, the parse or the success check becomes a failed
                // model holding its message.
                log.Debug("bleuTradeapi_cancel_order:" + e.Message);
                ret.result = "false";
                ret.error = e.Message;
                return ret;
            }
        }
    }
}
