/*
 * Fetches candles for a symbol and period from Cobinhoodapi.getkline and turns each entry of the
 * JSON reply's result.candles into a KlineInfo. An empty reply, a success flag other than true, or
 * any exception gives null; the last two are logged.
 */
using Autofac;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.WebSockets;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {

        public List<KlineInfo> get_lineinfo(string symbol, string period, string size)
        {
            try
            {
                List<KlineInfo> li = new List<KlineInfo>();

                string retStr = Cobinhoodapi.getkline(symbol, period);

                if (retStr != "")
                {
                    dynamic result = DynamicJson.Parse(retStr);

                    // Lowercasing lets a boolean that prints as "True" still match.
                    if (result.success.ToString().ToLower() == "true")
                    {
                        foreach (dynamic candles in result.result.candles)
                        {
                            // The timestamp is parsed as a double first, and Convert.ToInt64 then
                            // rounds it to the nearest whole number, so "1.5" becomes 2.
                            li.Add(new KlineInfo { id = Convert.ToInt64(double.Parse(candles.timestamp.ToString())), open = StrHelper.ToDecimal(candles.open.ToString()), close = StrHelper.ToDecimal(candles.close.ToString()), high = StrHelper.ToDecimal(candles.high.ToString()), low = StrHelper.ToDecimal(candles.low.ToString()), vol = StrHelper.ToDecimal(candles.volume.ToString()) });
                        }
                    }
                    else
                    {
                        log.Error("Cobinhoodapi_get_lineinfo:" + StrHelper.ToString(retStr));
                        return null;
                    }
                }
                else
                {
                    // A null return here differs from an empty list, which a successful reply with
                    // no candles yields.
                    return null;
                }
                return li;

            }
            catch (Exception e)
            {
                // Parse and conversion failures end up here, and only the message is logged.
                log.Error("Cobinhoodapi_get_lineinfo:" + e.Message);
                return null;
            }
        }
    }
}
