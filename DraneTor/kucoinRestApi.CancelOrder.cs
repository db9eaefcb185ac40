/*
 * Cancels a Kucoin order by first trying a BUY-side cancel and, if the reply's success field is
 * not "true", a SELL-side cancel, turning the JSON reply into a CancelOrderModel. An empty reply
 * from either attempt returns null, and an exception returns a model with result "false" and the
 * exception message.
 */
using PrileDor.Component.Restapi.Kucoin;
using DraneTor.Entity;
using NLog;
using Newtonsoft.Json;
using System;
using BasicManage = PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
   public partial class kucoinRestApi:IRestApi
    {
        public CancelOrderModel cancel_order(string symbol,string orderid)
        {
            CancelOrderModel cancelModel = new CancelOrderModel();
            try
            {
                string s = Kucoinapi.cancel(symbol, "BUY", orderid);
                // An empty response returns null instead of a failed model, so callers must check
                // for null as well as for result.
                if (s == "") {
                    return null;
                } log.Info("Kucoin_cancel_order:" + s);
                dynamic jsonobj = BasicManage.DynamicJson.Parse(s);
                log.Info("Kucoin_cancel_order:" + jsonobj.ToString());
                // The success value is compared as lowercased text, so "True" and "true" both
                // count as success.
                if (jsonobj.success.ToString().ToLower() == "true")
                {
                    cancelModel.result = "true";
                    cancelModel.order_id = orderid;
                    return cancelModel;
                }
                else {
                    cancelModel.result = "false";
                    // Error holds the raw response text of the BUY attempt until the SELL attempt
                    // overwrites it.
                    cancelModel.error = s.ToString();
                }
                // Only a failed BUY attempt goes on to SELL, so the returned result and error
                // then reflect this second call alone.
                s = Kucoinapi.cancel(symbol, "SELL", orderid);
                if (s == "")
                {
                    return null;
                }
                log.Info("Kucoin_cancel_order:" + s);
                jsonobj = BasicManage.DynamicJson.Parse(s);
                log.Info("Kucoin_cancel_order:" + jsonobj.ToString());
                if (jsonobj.success.ToString().ToLower() == "true")
                {
                    cancelModel.result = "true";
                    cancelModel.order_id = orderid;
                    // Clears the BUY failure text left in error by the first attempt.
                    cancelModel.error="";
                }
                else
                {
                    cancelModel.result = "false";
                    cancelModel.error = s.ToString();
                }
                return cancelModel;
            }
            catch(Exception ex)
            {
                // Any exception, including one from parsing, is logged and reported as a failed
                // cancel rather than rethrown.
                log.Debug("bitz_cancel_order" + ex.Message);
                cancelModel.result = "false";
                cancelModel.error = ex.Message;
                return cancelModel;
            }
        }

    }
}
