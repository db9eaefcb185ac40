/*
 * Fetches candlestick data for a symbol through the shared apiClient, parses the JSON reply
 * dynamically and maps each element of its data array into a KlineInfo, returning null rather than
 * throwing when anything fails.
 */
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using PrileDor.Component.Restapi.BasicManage;
using System.Web;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi     

    {
       
        /// <summary>
        /// 获取kLine
        /// </summary>
        /// <param name="symbol"></param>"BTC-USDT"
        /// <param name="ktype"></param>"1min" "1day"
        /// <param name="size"></param>"60"
        /// <returns></returns>
        public List<KlineInfo> get_lineinfo(string symbol, string ktype, string size)
        {
            try
            {
                List<KlineInfo> result = new List<KlineInfo>();
                // size must be numeric text, because Convert.ToInt32 throws on input such as "6o",
                // and the catch below turns that into a logged null result.
                var data = apiClient.getKlineInfo(symbol, ktype, Convert.ToInt32(size));
                // An empty reply returns null without logging, unlike the failure branch.
                if (data != "")
                {
                    dynamic obj = DynamicJson.Parse(data);
                    // A reply whose success flag is false is logged in full and yields null, so
                    // callers cannot tell it apart from an empty reply.
                    if (obj.success)
                    {
                        foreach (var item in obj.data)
                        {
                            // Each element's time becomes id, and a non-numeric time throws, which
                            // discards the whole list.
                            result.Add(new KlineInfo()
                            {
                                id = Convert.ToInt64(item.time.ToString()),
                                open = StrHelper.ToDecimal(item.open.ToString()),
                                close = StrHelper.ToDecimal(item.close.ToString()),
                                high = StrHelper.ToDecimal(item.high.ToString()),
                                low = StrHelper.ToDecimal(item.low.ToString()),
                                vol = StrHelper.ToDecimal(item.vol.ToString()),
                            });
                        }
                    }
                    else
                    {
                        log.Error(StrHelper.ToString(data));
                        return null;
                    }
                }
                else
                {
                    return null;
                }
                return result;
            }
            catch (Exception ex)
            {
                log.Error("BitforexApi_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    }
}
