/*
 * Reads the account's balances through the Bitforex REST client and turns each entry of the
 * reply's data array into a BalanceInfo holding currency, active amount and frozen amount. Any
 * failure ends in null, with the reply or the exception message logged; orderlist is not
 * supported.
 */
using PrileDor.Component.Restapi.Bitforex;
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi
    {
        BitforexRestApi apiClient = new BitforexRestApi("", "");
        Logger log = LogManager.GetCurrentClassLogger();

        public List<BalanceInfo> get_balance()
        {           
            try
            {
                List<BalanceInfo> balances = new List<BalanceInfo>();
                var balance = apiClient.getAllBalance();
                // An empty reply returns null before parsing, so callers get the same result as
                // for an error.
                if (balance == "") return null;
                dynamic obj = DynamicJson.Parse(balance);
                // When success is false, the whole reply is logged and null is returned, never a
                // partial list.
                if (obj.success)
                {
                    foreach (dynamic ss in obj.data)
                    {
                        // The active amount becomes balance and frozen stays frozen, both parsed
                        // as decimals.
                        balances.Add(new BalanceInfo
                        {
                            symbol = ss.currency.ToString(),
                            balance = StrHelper.ToDecimal(ss.active.ToString()),
                            frozen = StrHelper.ToDecimal(ss.frozen.ToString())
                        });
                    }
                }
                else
                {
                    log.Error("BitforexApi_get_balance:" + StrHelper.ToString(obj));
                    return null;
                }
                return balances;
            }
            catch (Exception ex)
            {
                log.Error("BitforexApi_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Every call throws NotSupportedException, so callers cannot rely on this method.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}
