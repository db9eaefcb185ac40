using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi.BasicManage;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using PrileDor.Component.Tools;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using DraneTor.Entity;
using DraneTor.Common;

namespace DraneTor
{
    public partial class cointigerRestApi: IRestApi
    {
        /// <summary>
        /// Fetches candles for a symbol through cointigerapi.getkline and maps them to KlineInfo.
        /// It returns null on a non-"0" code or on any exception, so callers must tell null
        /// (failure) apart from an empty list (success with no candles).
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> datalist = new List<KlineInfo>();
                var resulttemp = cointigerapi.getkline(symbol, period, limit);
                dynamic resultobj = DynamicJson.Parse(resulttemp);
                // The code is compared with the string "0"; any other value is treated as an error
                // and the raw response text is logged.
                if (resultobj.code == "0")
                {
                    foreach (var item in resultobj.data.kline_data)
                    {
                        // Prices and volumes pass through StrHelper.ToDecimal on their string
                        // form; id goes through Convert.ToInt64, which throws on a non-numeric id
                        // and lands in the catch below.
                        datalist.Add(new KlineInfo() { id = Convert.ToInt64(item.id), open = StrHelper.ToDecimal(item.open.ToString()), close = StrHelper.ToDecimal(item.close.ToString()), high = StrHelper.ToDecimal(item.high.ToString()), low = StrHelper.ToDecimal(item.low.ToString()), vol = StrHelper.ToDecimal(item.amount.ToString()), amount = StrHelper.ToDecimal(item.vol.ToString()) });
                    }
                    return datalist;
                }
                else
                {
                    log.Error("cointiger_get_lineinfo:" + resulttemp);
                    return null;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, so the stack trace of parse or request failures is
                // lost.
                log.Error("cointiger_get_lineinfo:" + e.Message);
                return null;
            }
        }
    }
}
