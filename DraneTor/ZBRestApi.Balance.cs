/*
 * Fetches the account from the ZB REST client and turns each coin entry into a BalanceInfo with an
 * upper-cased symbol, the available amount and the frozen amount. A response without "coins" gives
 * an empty list, and any exception is logged and gives null.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Timers;
using PrileDor.Component.Restapi.ZB;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
        PrileDor.Component.Restapi.ZB.ZBRestApi zbrest = new PrileDor.Component.Restapi.ZB.ZBRestApi("", "");
        NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                var jsonstr = zbrest.getAccount();
                // This plain substring check gates parsing, so a response without the coins key
                // returns an empty list without being parsed.
                if (StrHelper.ToString(jsonstr).Contains("coins"))
                {
                    dynamic json = DynamicJson.Parse(jsonstr);
                    foreach (dynamic item in json.result.coins)
                    {
                        BalanceInfo dbitem = new BalanceInfo();
                        dbitem.symbol = item.enName.ToString().ToUpper();
                        dbitem.balance = StrHelper.ToDecimal(item.available);
                        dbitem.frozen = StrHelper.ToDecimal(item.freez);
                        list.Add(dbitem);
                    }
                }
                return list;

            }
            catch (Exception ex)
            {
                log.Error("zb_get_balance:"+ex.Message);
                // Callers must tell null (failure) apart from an empty list (no coins field).
                return null;
            }
        }

    }
}
