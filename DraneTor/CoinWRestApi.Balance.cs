/*
 * Fetches the account's CoinW user info and turns the free and frozen balance objects into
 * symbol-to-amount tables by splitting their text. It then pairs the two tables into BalanceInfo
 * entries, keyed on the free-balance symbols. Any exception is logged and returns null, so callers
 * must tell a null result (failure) apart from an empty list.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.Coinw;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> vListBalanceInfo = new List<BalanceInfo>();
                string vBalanceReslut = coinwapi.getUserInfor();
                //解析成json对象
                dynamic vBalancejson = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(vBalanceReslut);
                Hashtable vBalance = new Hashtable();
                Hashtable vFrozens = new Hashtable();
                // The text is cut on commas and then on colons, with braces and quotes stripped;
                // for example {"btc":"0.5","eth":"2"} gives btc→0.5 and eth→2. A repeated key
                // makes Add throw.
                string[] vData = Convert.ToString(vBalancejson.data.free).Split(',');
                foreach (string one in vData)
                {
                    var vRow = Convert.ToString(one).Split(':');
                    vBalance.Add(vRow[0].ToString().Replace("{", "").Replace("}", "").Replace("\"", ""), vRow[1].ToString().Replace("{", "").Replace("}", "").Replace("\"", ""));
                }

                string[] vFrozen = Convert.ToString(vBalancejson.data.frozen).Split(',');
                foreach (string one in vFrozen)
                {
                    var vRow = Convert.ToString(one).Split(':');
                    vFrozens.Add(vRow[0].ToString().Replace("{", "").Replace("}", "").Replace("\"", ""), vRow[1].ToString().Replace("{", "").Replace("}", "").Replace("\"", ""));
                }

                // Hashtable enumeration order is unspecified, so the list has no set order. A
                // symbol missing from frozen makes that lookup null, which ends in the catch.
                foreach (DictionaryEntry de in vBalance)
                {
                    vListBalanceInfo.Add(new BalanceInfo()
                    {
                        symbol = de.Key.ToString().ToUpper(),
                        balance = StrHelper.ToDecimal(de.Value.ToString()),
                        frozen = StrHelper.ToDecimal(vFrozens[de.Key].ToString())
                    });
                }

                return vListBalanceInfo;
            }
            catch (Exception ex)
            {
                log.Error("CoinW_get_balance:" + ex.Message);
                return null;
            }
        }
    }
}
