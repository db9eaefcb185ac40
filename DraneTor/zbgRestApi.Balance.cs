/*
 * Fetches account balances from the ZBG API, parses the JSON reply and turns each listed entry
 * into a BalanceInfo. The entry's currency id is mapped to a symbol through CurrencyIds. An empty
 * reply, a result code other than "1" or an exception all give null instead of a list; only the
 * latter two are logged.
 */
using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json;
using DraneTor.Entity;
using PrileDor.Component.Restapi.ZBG;
using DraneTor.Common;
using NLog;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        /// <summary>
        /// 获得现有余额-BR101
        /// </summary>
        /// <returns></returns>
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> list = new List<BalanceInfo>();
                string response = ZBGapi.getBalance();
                // An empty reply returns null without logging.
                if (response == "")
                {
                    return null;
                }
                dynamic json = DynamicJson.Parse(response);
                // Only code "1" counts as success; any other code logs the raw response.
                if (json.resMsg.code == "1")
                {
                    foreach (var data in json.datas.list)
                    {
                        // The id is looked up by its string form, and the mapped name is
                        // upper-cased for the symbol.
                        var currencyType = CurrencyIds[data.currencyTypeId.ToString()];
                        
                        list.Add(new BalanceInfo
                        {
                            symbol = currencyType.ToUpper(),
                            balance = StrHelper.ToDecimal(data.amount.ToString()),
                            frozen = StrHelper.ToDecimal(data.freeze.ToString())
                        });
                    }
                }
                else
                {
                    log.Error("ZBGapi_get_balance:" + StrHelper.ToString(response));
                    return null;
                }
                return list;
            }
            catch (Exception e)
            {
                // Parse errors or missing fields end here, so callers see the same null as for
                // other failures.
                log.Error("ZBGapi_get_balance:" + e.Message);
                return null;
            }
        }
    }
}
