/*
 * Cancels an order and reads account balances by calling Krakenapi, parsing its JSON reply
 * dynamically and treating an error field that prints as "[]" as success. Both methods return null
 * when the raw reply is empty. On other failures, cancel_order returns a CancelOrderModel with
 * result "false", while get_balance returns null.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.Kraken;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        /// <summary>
        /// The result field is the string "true" or "false", not a bool. Exceptions are logged at
        /// Debug level and their message goes into error.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol,string orderid)
        {
            CancelOrderModel cancelOrderModel = new CancelOrderModel();
            try
            {
                string result = Krakenapi.cancel(orderid);
                if (result == "")
                {
                    return null;
                }
                log.Info("Krakenapi_cancel_order:" + result);
                dynamic data = DynamicJson.Parse(result);
                log.Info("Krakenapi_cancel_order:" + data.ToString());
                // The error array is compared by its printed text, so only an empty array counts
                // as success. On failure, the whole raw reply is kept in error.
                if (data.error.ToString() == "[]")
                {
                    cancelOrderModel.result = "true";
                    cancelOrderModel.order_id = orderid;
                }
                else
                {
                    cancelOrderModel.result = "false";
                    cancelOrderModel.error = result.ToString();
                }
                return cancelOrderModel;
            }
            catch (Exception ex)
            {
                log.Debug("Krakenapi_cancel_order:" + ex.Message);
                cancelOrderModel.result = "false";
                cancelOrderModel.error = ex.Message;
                return cancelOrderModel;
            }
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balanceItemList = new List<BalanceInfo>();
                string result = Krakenapi.getBalance();
                if (result == "")
                {
                    return null;
                }
                dynamic data = DynamicJson.Parse(result);
                if (data.error.ToString() == "[]")
                {
                    // Each key of the result object becomes an upper-cased symbol, with its value
                    // converted by StrHelper.ToDecimal; for example, a key "zusd" with value
                    // "10.5" gives symbol "ZUSD" and balance 10.5.
                    foreach (dynamic item in data.result)
                    {
                        var key = item.Key;
                        balanceItemList.Add(new BalanceInfo
                        {
                            symbol = key.ToUpper(),
                            balance = StrHelper.ToDecimal(item.Value)
                        }) ;
                    }
                }
                else
                {
                    log.Error("Krakenapi_get_balance:"+StrHelper.ToString(result));
                    // Returning null rather than an empty list lets callers tell a failed call
                    // from an account that holds no assets.
                    return null;
                }
                return balanceItemList;
            }
            catch (Exception ex)
            {
                log.Error("Krakenapi_get_balance:" + ex.Message);
                return null ;
            }
        }
    }
}
