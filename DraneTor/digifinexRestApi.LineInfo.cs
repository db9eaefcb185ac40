/*
 * Fetches candlestick rows for one symbol and resolution through DigiFinexapi.getkline, parses the
 * JSON reply and maps each row of its data array into a KlineInfo. The list is returned only when
 * the reply's code maps in errorKey to the success text. An empty reply, a non-success or unknown
 * code, or any thrown exception yields null instead of a partial list.
 */
using Autofac;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        public List<KlineInfo> get_lineinfo(string symbol, string resolution, string size)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();
                string returnResult = DigiFinexapi.getkline(symbol, resolution);
                if (returnResult == "")
                {
                    return null;
                }
                dynamic RESULT = DynamicJson.Parse(returnResult);
                // The numeric code is turned into a string so it can be looked up as an errorKey
                // key.
                if (errorKey.ContainsKey(StrHelper.ToString(RESULT.code)))
                {
                    if (errorKey[StrHelper.ToString(RESULT.code)] == "成功")
                    {
                        foreach (var item in RESULT.data)
                        {
                            // Columns are read by position: 0 id, 1 amount, 2 close, 3 high, 4
                            // low, 5 open. The id is parsed as a double and rounded by
                            // Convert.ToInt32, so "7.5" gives 8 and "2.5" gives 2. A value out of
                            // int range throws and is handled by the catch.
                            list.Add(
                            new KlineInfo
                            {
                                id = Convert.ToInt32(double.Parse(item[0].ToString())),
                                open = StrHelper.ToDecimal(item[5].ToString()),
                                close = StrHelper.ToDecimal(item[2].ToString()),
                                high = StrHelper.ToDecimal(item[3].ToString()),
                                low = StrHelper.ToDecimal(item[4].ToString()),
                                amount = StrHelper.ToDecimal(item[1].ToString())
                            }
                            );
                        }
                    }
                    else
                    {
                        log.Error("DigiFinex_get_lineinfo:" + errorKey[StrHelper.ToString(RESULT.code)]);
                        return null;
                    }
                }
                else
                {
                    // The code has no errorKey entry, so the raw reply is logged.
                    log.Error("DigiFinex_get_lineinfo:" + StrHelper.ToString(returnResult));
                    return null;
                }
                return list;
            }
            catch (Exception es)
            {
                // A parse failure, a short row or a conversion error discards every row gathered
                // so far.
                log.Error("DigiFinex_get_lineinfo:" + es.Message);
                return null;
            }
        }
    }
}
