using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        /// <summary>
        /// Returns null on an empty response, an exchange error or any exception; otherwise a list,
        /// which may be empty.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string size)
        {
            try
            {
                List<KlineInfo> out1 = new List<KlineInfo>();
                string string1 = Krakenapi.getkline(symbol, period);
                if (string1 == "") { return null; }
                dynamic d1 = DynamicJson.Parse(string1);
                // An empty error array means success; anything else is logged with the raw
                // response and yields null.
                if (d1.error.ToString() == "[]")
                {
                    foreach (dynamic l0 in d1.result)
                    {
                        // The result object holds one array per pair name plus a "last" cursor
                        // value, which is not a candle list, so it must be skipped before
                        // iterating values.
                        if (l0.Key == "last") { continue; }//pair:pairname list.except last
                        foreach (var l1 in l0.Value)
                        {
                            out1.Add(new KlineInfo()
                            {
                                id = Convert.ToInt64(double.Parse(l1[0].ToString())),
                                open = StrHelper.ToDecimal(l1[1]),
                                high = StrHelper.ToDecimal(l1[2]),
                                low = StrHelper.ToDecimal(l1[3]),
                                close = StrHelper.ToDecimal(l1[4]),
                            });
                        }
                    }
                }
                else
                {
                    log.Error("Krakenapi_get_lineinfo:" + StrHelper.ToString(string1));
                    return null;
                }
                return out1;
            }
            catch (Exception ex)
            {
                log.Error("Krakenapi_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    }
}
