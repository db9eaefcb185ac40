/*
 * Gets balances as a JSON string from coinmexapi.getBalance, parses it with DynamicJson and turns
 * each entry into a BalanceInfo carrying currency code, balance and frozen amount. Any exception
 * along the way is logged and yields null.
 */
using PrileDor.Component.Restapi.Coinmex;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class coinmexRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                var list = new List<BalanceInfo>();
                var retdatastr = coinmexapi.getBalance();
                var retdata = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(retdatastr);
                foreach (var item in retdata)
                {
                    // Each currency's "frozen" amount becomes frozen; balance is copied from the
                    // reply's balance field as is.
                    list.Add(new BalanceInfo()
                    {
                        symbol = item.currencyCode.ToString(),
                        balance = StrHelper.ToDecimal(item.balance.ToString()),
                        frozen = StrHelper.ToDecimal(item.frozen.ToString()),
                    });
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error("ibank_get_balance:" + ex.Message);
                // Null marks a failure, while a reply with no entries gives an empty list, so
                // callers must check for null before use.
                return null;
            }
        }
    }
}
