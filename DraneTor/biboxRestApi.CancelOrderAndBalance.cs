/*
 * Cancels an order and reads account balances through the BiBox REST client, turning its raw JSON
 * strings into the program's order and balance models. Both methods return null on an empty
 * response, and judge failure by whether the raw text contains "error" rather than by a parsed
 * field. After an exception, cancel still returns a model marked "false", while balance returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileDor.Component.Restapi.BiBox;
using DraneTor.Entity;
using DraneTor.Common;
using NLog;
using PrileDor.Component.Restapi.BasicManage;
namespace DraneTor
{
    public partial class biboxRestApi : IRestApi
    {
        /// <summary>
        /// Result is null for an empty reply; otherwise result is "true" with the id, or "false"
        /// with the raw reply as error.
        /// </summary>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel cmodel = new CancelOrderModel();
            try
            {
                string str = BiBoxapi.cancel(orderid);
                if (str == "")
                {
                    return null;
                }
                else
                {
                    log.Info("BiBox_cancel_order:" + str);
                    // Malformed JSON throws here, which the catch turns into a "false" model
                    // instead of propagating.
                    dynamic dy = DynamicJson.Parse(str);
                    log.Info("BiBox_cancel_order:" + dy.ToString());
                    // Any occurrence of "error" in the text, even inside another value, counts as
                    // a failed cancel.
                    if(!str.Contains("error"))
                    {
                        cmodel.result = "true";
                        cmodel.order_id = orderid;
                    }
                    else
                    {
                        cmodel.result = "false";
                        cmodel.error = str.ToString();
                    }
                    return cmodel;                   
                }

            }
            catch (Exception ex)
            {
                log.Debug("BiBox_cancel_order:" + ex.Message);
                cmodel.result = "false";
                cmodel.error = ex.Message;
                return cmodel;                
            }
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balancelist = new List<BalanceInfo>();
                String balance = BiBoxapi.getBalance();
                if (balance == "")
                {
                    return null;
                }
                dynamic b = DynamicJson.Parse(balance);
                

                if (!balance.Contains("error"))
                {
                    // Assets sit under result[0].result.assets_list; coin_symbol "btc" becomes
                    // "BTC", and freeze maps to frozen.
                    foreach (var result in b.result[0].result.assets_list)
                    {
                        var asset = result.coin_symbol;
                        balancelist.Add(new BalanceInfo()
                        {
                            symbol = (String)asset.ToUpper(),
                            balance = StrHelper.ToDecimal(result.balance.ToString()),
                            frozen = StrHelper.ToDecimal(result.freeze.ToString())
                        });
                    }
                }
                else
                {
                    log.Error("BiBox_get_balance:" + StrHelper.ToString(balance));
                    // Error replies, empty replies and exceptions all yield null, so callers
                    // cannot tell them apart.
                    return null;
                }
                return balancelist;
            }
            catch (Exception ex)
            {
                log.Error("BiBox_get_balance:" + ex.Message);
                return null;
            }
        }


    }
}
