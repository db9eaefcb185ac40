/*
 * Fetches account balances from the exchange client, parses the JSON reply dynamically and maps
 * each account to a BalanceInfo with an upper-cased symbol, available balance and frozen balance.
 * A non-success reply or any exception is logged and returns null rather than an empty list, so
 * callers must check for null.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.FatBtc;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        private FatBtcRestApi fatbtcapi = new FatBtcRestApi("", "");
        private Logger log = LogManager.GetCurrentClassLogger();

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> ret = new List<BalanceInfo>();

                string result = fatbtcapi.getCurrencyList();
                dynamic json = DynamicJson.Parse(result);

                // Success is judged case-insensitively, so "SUCCESS" passes, while any other msg
                // value takes the error branch.
                if (json.msg.ToString().ToLower() == "success")
                {
                    foreach (var item in json.accounts)
                    {
                        var frozen = item.frozen_balance;
                        var avail = item.available_balance;

                        // The currency is upper-cased, so "btc" becomes "BTC", and both amounts go
                        // through their string form into StrHelper.ToDecimal.
                        ret.Add(new BalanceInfo { symbol = item.currency.ToUpper(), balance = StrHelper.ToDecimal(avail.ToString()), frozen = StrHelper.ToDecimal(frozen.ToString()) });
                    }
                }
                else
                {
                    log.Error("fatbtcapi_get_balance:" + StrHelper.ToString(result));
                    return null;
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the raw reply.
                log.Error("fatbtcapi_get_balance:" + ex.Message);
                return null;
            }
        }
    }
}
