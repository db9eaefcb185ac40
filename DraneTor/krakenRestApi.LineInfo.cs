/*
 * Fetches candle data through Krakenapi.getkline and turns each row into a KlineInfo. The JSON is
 * read dynamically: result holds one array of rows per pair plus a "last" entry, which is skipped.
 * An empty response, a non-empty error array or any exception makes the method return null, so
 * callers must check for it.
 */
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
        public List<KlineInfo> get_lineinfo(string symbol, string period, string size)
        {
            try
            {
                List<KlineInfo> klines = new List<KlineInfo>();
                string json = Krakenapi.getkline(symbol, period);
                // An empty response returns null without logging, unlike the other failure paths.
                if (json == "") { return null; }
                dynamic data = DynamicJson.Parse(json);
                // Only an error array that prints as "[]" counts as success; otherwise the raw
                // JSON is logged.
                if (data.error.ToString() == "[]")
                {
                    foreach (dynamic entry in data.result)
                    {
                        if (entry.Key == "last") { continue; }//pair:pairname list.except last
                        foreach (var candle in entry.Value)
                        {
                            // The time column is parsed as a double and rounded to long, so
                            // "1688671200.0" becomes 1688671200; only columns zero to four are
                            // read.
                            klines.Add(new KlineInfo()
                            {
                                id = Convert.ToInt64(double.Parse(candle[0].ToString())),
                                open = StrHelper.ToDecimal(candle[1]),
                                high = StrHelper.ToDecimal(candle[2]),
                                low = StrHelper.ToDecimal(candle[3]),
                                close = StrHelper.ToDecimal(candle[4]),
                            });
                        }
                    }
                }
                else
                {
                    log.Error("Krakenapi_get_lineinfo:" + StrHelper.ToString(json));
                    return null;
                }
                return klines;
            }
            catch (Exception ex)
            {
                // Parse errors and missing dynamic members land here too.
                log.Error("Krakenapi_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    }
}
