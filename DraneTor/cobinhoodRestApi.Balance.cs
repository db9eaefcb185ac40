/*
 * Fetches account balances from the exchange API and maps each currency in the JSON reply to a
 * BalanceInfo; an empty reply, a false success flag or any exception yields null.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.Cobinhood;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> balance_list = new List<BalanceInfo>();

                string data = Cobinhoodapi.getBalance();

                // An empty reply returns null without logging.
                if (data == "")
                {
                    return null;
                }

                dynamic result = DynamicJson.Parse(data);

                // The flag is compared as lowercased text, so both true and "True" pass.
                if (result.success.ToString().ToLower() == "true")
                {
                    foreach (dynamic info in result.result.balances)
                    {
                        dynamic symbol = info.currency;
                        BalanceInfo get = new BalanceInfo();
                        get.symbol = symbol.ToUpper();
                        get.balance = StrHelper.ToDecimal(info.total);
                        // Total and on_order are copied as given, with no subtraction between
                        // them.
                        get.frozen = StrHelper.ToDecimal(info.on_order);

                        balance_list.Add(get);
                    }
                }
                else
                {
                    log.Error("Cobinhoodapi_get_balance:" + StrHelper.ToString(data));
                    // The raw reply is logged so the error payload can be inspected.
                    return null;
                }
                // A successful reply with no balances gives an empty list, not null, so callers
                // can tell holding nothing from failure.
                return balance_list;
            }
            catch (Exception ex)
            {
                // Parse errors and missing JSON fields end here, and only the exception message is
                // logged.
                log.Error("Cobinhoodapi_get_balance:" + ex.Message);
                return null;
            }
        }
    }
}
