/*
 * Fetches the account's per-coin holdings through dragapi, parses the JSON reply dynamically and
 * turns each entry of its data array into a BalanceInfo. On success the caller gets the list; on a
 * rejected reply or an exception it gets null, with the reason logged.
 */
using PrileDor.Component.Restapi.DragonEx;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        /// <summary>
        /// Failure yields null rather than an empty list, so callers must check for null before
        /// using the result.
        /// </summary>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> lstbalance = new List<BalanceInfo>();

                string restr = dragapi.getUserOwn();

                //实现JSON转Object   
                dynamic resobj= PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(restr);
                System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
                System.Collections.Hashtable hashtable2 = new System.Collections.Hashtable();

                // Lower-casing makes "True" and "true" both count as success.
                if (DraneTor.Common.StrHelper.ToString(resobj.ok).ToLower() == "true")
                {
                    foreach ( var item in resobj.data)
                    {
                        string coinpair = item["code"];

                        // balance holds the free amount, so volume 10 with frozen 3 gives 7.
                        lstbalance.Add(new BalanceInfo
                        {
                            symbol = item["code"].ToString().ToUpper(),
                            // volume is the coin's total, frozen included.
                            balance = DraneTor.Common.StrHelper.ToDecimal(item["volume"].ToString()) - DraneTor.Common.StrHelper.ToDecimal(item["frozen"].ToString()),
                            frozen = DraneTor.Common.StrHelper.ToDecimal(item["frozen"].ToString())
                        });
                    }
                    return lstbalance; 
                }
                else {
                    log.Error("ibank_get_balance:" + errorKey[resobj.code]);
                    return null;                    
                }
            }
            catch (Exception e) {
                 // A parse failure or a missing field also ends here.
                 log.Error("ibank_get_balance:" + e.Message);
                 return null;
            }
            
        }
    }
}
