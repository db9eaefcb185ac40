/*
 * Fetches candlestick bars for a symbol through Bitzapi.getkline and converts the JSON reply into
 * KlineInfo objects. Callers get null for an empty reply, for a status that is not mapped to the
 * success entry in errorKey, or for any exception; each of these failures except the empty reply
 * is logged.
 */
using System;
using System.Collections.Generic;

using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class bitzRestApi:IRestApi
    {
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {

                List<KlineInfo> list = new List<KlineInfo>();
                string result = Bitzapi.getkline(symbol, period, limit);
                // An empty reply returns before parsing, without logging.
                if (result == "")
                {
                    return null;
                }

                dynamic dy = DynamicJson.Parse(result);
                // The status must be both known to errorKey and mapped to the success text; an
                // unknown status takes the else branch.
                if (errorKey.ContainsKey(StrHelper.ToString(dy.status)) && errorKey[StrHelper.ToString(dy.status)] == "成功")
                {
                    foreach (var s in dy.data.bars)
                    {
                        // id turns the millisecond time into seconds, rounded by Convert.ToInt32,
                        // so 5000 becomes 5 and 1500 becomes 2.
                        list.Add(new KlineInfo
                        {
                            id = Convert.ToInt32(double.Parse(s.time) / 1000),
                            open = StrHelper.ToDecimal(s.open),
                            close = StrHelper.ToDecimal(s.close),
                            high = StrHelper.ToDecimal(s.high),
                            low = StrHelper.ToDecimal(s.low),
                            amount = StrHelper.ToDecimal(s.volume)
                        });
                    }
                }
                else
                {
                    log.Error("bitz_get_lineinfo:" + StrHelper.ToString(result));
                    return null;
                }

                // With zero bars this is an empty list, not null.
                return list;
            }
            catch (Exception ex)
            {
                log.Error("bitz_get_lineinfo:" + ex.Message);
                return null;
            }
        }
    }
}
