using System;
using System.Collections.Generic;
using NLog;
using DraneTor.Common;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class bleutradeRestApi : IRestApi
    {
        /// <summary>
        /// Returns null, not an empty list, when the reply is empty, reports failure or cannot be
        /// parsed; an empty list means the call succeeded with no bars. Note the argument order:
        /// limit goes before period in the getkline call.
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> tempList = new List<KlineInfo>();
                string strKline = bleuTradeapi.getkline(symbol, limit, period, "");
                if (strKline == "")
                {
                    return null;
                }

                dynamic jsonKline = DynamicJson.Parse(strKline);
                // The success flag is compared as lower-cased text, so both a JSON boolean and the
                // string "True" count as success.
                if (jsonKline.success.ToString().ToLower() == "true")
                {
                    foreach (dynamic item in jsonKline.result)
                    {
                        // Any missing field or unparsable timestamp throws, and the catch below
                        // then drops the whole batch rather than that one bar.
                        tempList.Add(new KlineInfo
                        {
                            id = GetTimeStamp((DateTime.Parse(item.TimeStamp))),
                            open = StrHelper.ToDecimal(item.Open.ToString()),
                            close = StrHelper.ToDecimal(item.Close.ToString()),
                            high = StrHelper.ToDecimal(item.High.ToString()),
                            low = StrHelper.ToDecimal(item.Low.ToString()),
                            vol = StrHelper.ToDecimal(item.Volume.ToString())
                        });
                    }
                }
                else
                {
                    log.Error("bleuTradeapi_get_lineinfo:" + StrHelper.ToString(strKline));

                    return null;
                }
                return tempList;
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the raw reply is not kept for parse failures.
                log.Error("bleuTradeapi_get_lineinfo:" + ex.Message);
                return null;
            }
        } 
    }
}
