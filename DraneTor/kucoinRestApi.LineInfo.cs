/*
 * Fetches candlestick data for a symbol through the Kucoin wrapper and turns each JSON array row
 * into a KlineInfo. It returns null after an empty reply, an unsuccessful status or any exception.
 */
using DraneTor;
using NLog;
using System;
using System.Collections.Generic;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;

namespace DraneTor
{
    /**
     * Kucoin
     **/


    public partial class kucoinRestApi : IRestApi
    {
        #region 获取K线
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> list = new List<KlineInfo>();
                string s = Kucoinapi.getkline(symbol, period, limit);
                if (s == "")
                {
                    // An empty reply returns null without logging, unlike the failure branch
                    // below.
                    return null;
                }
                dynamic x = DynamicJson.Parse(s);
                // The flag is compared as lower-cased text, so both a JSON boolean true and the
                // string "true" pass.
                if (x.success.ToString().ToLower() == "true")
                {
                    foreach (var i in x.data)
                    {
                        KlineInfo k = new KlineInfo();
                        // Rows are positional: 0 id, 1 open, 2 high, 3 low, 4 close, 5 amount, 6
                        // vol.
                        k.id = Convert.ToInt64(StrHelper.ToString(i[0]));
                        k.open = StrHelper.ToDecimal(StrHelper.ToString(i[1]));
                        k.close = StrHelper.ToDecimal(StrHelper.ToString(i[4]));
                        k.high = StrHelper.ToDecimal(StrHelper.ToString(i[2]));
                        k.low = StrHelper.ToDecimal(StrHelper.ToString(i[3]));
                        k.vol = StrHelper.ToDecimal(StrHelper.ToString(i[6]));
                        k.amount = StrHelper.ToDecimal(StrHelper.ToString(i[5]));
                        list.Add(k);
                    }
                }
                else
                {
                    log.Error("Kucoin_get_lineinfo:" + StrHelper.ToString(s));
                    return null;
                }
                // A successful reply with no rows gives an empty list, not null.
                return list;
            }
            catch (Exception ex)
            {
                // Parse and conversion errors land here and are logged by message only.
                log.Error("Kucoin_get_lineinfo:" + ex.Message);
                return null;
            }
        }
        #endregion

    }
}
