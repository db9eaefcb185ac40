/*
 * Wraps two exchange calls, cancelling an order and reading balances, and turns their JSON replies
 * into the program's models. Both methods parse the reply with DynamicJson and treat a code of "0"
 * as success. Neither method lets an exception escape: cancel_order reports failure inside its
 * model, while get_balance returns null.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.Cointiger;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
namespace DraneTor
{
    public partial class cointigerRestApi: IRestApi
    {
        public CancelOrderModel cancel_order(string symbol,string orderid)
        {
            CancelOrderModel cancelOrder = new CancelOrderModel();
            try
            {
                string jsonstr = cointigerapi.cancel(symbol, orderid);
                dynamic res = DynamicJson.Parse(jsonstr);
                // Only the string "0" counts as success, and the outcome is stored as the strings
                // "true" or "false" rather than a bool.
                if (res.code == "0")
                {
                    cancelOrder.result = "true";
                    // The id returned is the caller's argument, not a value read from the reply.
                    cancelOrder.order_id = orderid;
                    return cancelOrder;
                }
                else
                {
                    cancelOrder.result = "false";
                    // The whole raw reply is kept as the error, so callers see the exchange's own
                    // code and message.
                    cancelOrder.error = jsonstr;
                    return cancelOrder;
                }
            }
            catch (Exception ex)
            {
                // Network and parse errors become a failure model here instead of propagating.
                log.Debug("cointiger_cancel_order" + ex.Message);
                cancelOrder.result = "false";
                cancelOrder.error = ex.Message;
                return cancelOrder;
            }
        }
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> lst = new List<BalanceInfo>();
                string jsonstr = cointigerapi.getBalance();
                dynamic res = DynamicJson.Parse(jsonstr);
                Hashtable hasht = new Hashtable();
                dynamic content = new Hashtable();
                if (res.code == "0")
                {
                    foreach (dynamic item in res.data)
                    {
                        // The @ is required because lock is a C# keyword; normal becomes balance
                        // and lock becomes frozen.
                        lst.Add(new BalanceInfo()
                        {
                            symbol=item.coin,
                            balance=StrHelper.ToDecimal(item.normal),
                            frozen=StrHelper.ToDecimal(item.@lock)
                        });
                    }
                    return lst;
                }
                else
                {
                    log.Error("cointiger_get_balance:"+jsonstr);
                    // Failure yields null rather than an empty list, so callers must tell an error
                    // apart from an account with no coins.
                    return null;
                }
            }
            catch(Exception ex)
            {
                log.Error("cointiger_get_balance:" + ex.Message);
                return null;
            }
        }
    }
}
