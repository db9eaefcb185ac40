/*
 * Fetches account balances through Bitzapi and turns the JSON reply into BalanceInfo entries. The
 * reply is parsed dynamically and its status is looked up in errorKey, and only one mapped status
 * text leads to reading data.info. Any other outcome returns null: an empty reply, a status
 * missing from errorKey, a different mapped text, or an exception.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.BitZ;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class bitzRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                string json = Bitzapi.getBalance();
                // An empty reply returns null without logging anything.
                if (json == "")
                {
                    return null;
                }
                dynamic mydata = DynamicJson.Parse(json);
                if (errorKey.ContainsKey(StrHelper.ToString(mydata.status)))
                {
                    if (errorKey[StrHelper.ToString(mydata.status)] == "成功")
                    {
                        foreach (var item in mydata.data.info)
                        {
                            var symbol_balance = item.name;
                            // The field is read through an indexer because lock is a C# keyword.
                            var locked = item["lock"];
                            var over = item.over;
                            // The symbol is uppercased, over becomes the balance and lock becomes
                            // the frozen amount.
                            BalanceInfo balanceInfo = new BalanceInfo
                            {
                                symbol = symbol_balance.ToUpper(),
                                balance = StrHelper.ToDecimal(over.ToString()),
                                frozen = StrHelper.ToDecimal(locked.ToString())
                            };
                            list.Add(balanceInfo);
                        }
                    }
                    else
                    {
                        log.Error("bitz_get_balance:" + StrHelper.ToString(json));
                        return null;
                    }
                }
                else
                {
                    log.Error("bitz_get_balance:" + StrHelper.ToString(json));
                    return null;
                }
                // An empty data.info yields an empty list, which callers can tell apart from the
                // null returned on failure.
                return list;
            }
            catch (Exception e)
            {
                log.Error("bitz_get_balance:" + e.Message);
                return null;
            }
        }
    }
}
