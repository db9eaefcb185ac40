/*
 * Builds one list of balances by calling Kucoinapi.getBalance with the arguments 1 through 10 and
 * appending every entry it returns. Each coin symbol is upper-cased, and balance and frozen
 * amounts become decimals. An empty response, an unsuccessful reply or an exception returns null
 * and drops any entries already gathered.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PrileDor.Component.Restapi;
using DraneTor.Entity;
using DraneTor.Common;
using NLog;
namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> result = new List<BalanceInfo>();
                for (int i = 1; i <= 10; i++)
                {
                    var jsonStr = Kucoinapi.getBalance(i.ToString());
                    // An empty string returns null without logging anything.
                    if (jsonStr == "") return null;
                    dynamic obj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(jsonStr);
                    // The success flag is compared as lower-cased text, so both a boolean true and
                    // the string "True" pass.
                    if (obj.success.ToString().ToLower() == "true")
                    {
                        foreach (var v in obj.data.datas)
                        {
                            var coin = v.coinType;
                            var fbalance = v.freezeBalance;
                            var balance = v.balance;
                            result.Add(new BalanceInfo { symbol = coin.ToUpper(), balance = StrHelper.ToDecimal(balance.ToString()), frozen = StrHelper.ToDecimal(fbalance.ToString()) });
                        }
                    }
                    else
                    {
                        log.Error("Kucoinapi_get_balance:" + StrHelper.ToString(jsonStr));
                        return null;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                log.Error("Kucoinapi_get_balance:" + e.Message);
                return null;
            }
        }
    }

}
