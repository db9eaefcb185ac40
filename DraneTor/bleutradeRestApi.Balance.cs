/*
 * Fetches account balances through the exchange client, parses the JSON reply and maps each result
 * entry to a BalanceInfo. It returns null instead of a list on an empty reply, an unsuccessful
 * response or any exception.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System.Collections.Generic;


namespace DraneTor
{
    public partial class bleutradeRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> Balancelist = new List<BalanceInfo>();

                string str = bleuTradeapi.getBalance();
                // An empty reply counts as failure and is not logged.
                if (str == "")
                {
                    return null;
                }
                dynamic obj = DynamicJson.Parse(str);

                // Lowercasing the flag's text lets both "True" and "true" pass.
                if (obj.success.ToString().ToLower() == "true")
                {
                    foreach (var item in obj.result)
                    {
                        // Currency codes are uppercased, and the Pending amount is stored as
                        // frozen.
                        BalanceInfo balanceinfo = new BalanceInfo
                        {
                            symbol = item.Currency.ToUpper(),
                            balance = StrHelper.ToDecimal(item.Balance.ToString()),
                            frozen = StrHelper.ToDecimal(item.Pending.ToString()),
                        };
                        Balancelist.Add(balanceinfo);
                    }


                }
                else
                {
                    log.Error("bleuTradeapi_get_balance:" + StrHelper.ToString(str));
                    return null;
                }


                return Balancelist;
            }
            catch (System.Exception ex)
            {

                // Errors from parsing or missing JSON members end up here, and only the exception
                // message is logged.
                log.Error("bleuTradeapi_get_balance:" + ex.Message);
                return null;
            }
        }
    }
}
