/*
 * Fetches candlestick data through zbrest.kline, parses the JSON reply and turns each row into a
 * KlineInfo. It returns null if the reply is empty, has no "symbol" field, or any step throws; the
 * last two cases are logged.
 */
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
namespace DraneTor
{
    public partial class ZBRestApi: IRestApi
    {
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> lineinfolist = new List<KlineInfo>();
                string strkline = zbrest.kline(symbol, period, limit, "");
                // An empty reply gives null, not an empty list, so callers must check for null.
                if (strkline == "")
                {
                    return null;
                }
                dynamic jokline = DynamicJson.Parse(strkline);
                // A reply without a "symbol" key is treated as an error payload and logged whole.
                if (!jokline.IsDefined("symbol"))
                {
                    log.Error("zb_get_lineinfo:" + strkline);
                    return null;
                }
                // Rows are read by position. A row with fewer than six entries throws, and the
                // catch then discards every row already parsed.
                foreach (var item in jokline.data)
                {
                    KlineInfo kline = new KlineInfo();
                    // Convert.ToInt64 throws on text that is not an integer, which also ends in
                    // the catch.
                    kline.id = Convert.ToInt64(item[0].ToString());                 //K线时间
                    kline.open = StrHelper.ToDecimal(item[1].ToString());             //开盘价
                    kline.high = StrHelper.ToDecimal(item[2].ToString());             //最高价
                    kline.low = StrHelper.ToDecimal(item[3].ToString());              //最低价
                    kline.close = StrHelper.ToDecimal(item[4].ToString());            //收盘价
                    kline.vol = StrHelper.ToDecimal(item[5].ToString());               //以基础币单位计价的交易量
                    kline.amount = StrHelper.ToDecimal(item[5].ToString());            //以基础币单位计价的交易量
                    lineinfolist.Add(kline);
                }

                return lineinfolist;
            }
            catch (Exception ex)
            {
                log.Error("zb_get_lineinfo:" + ex.Message);
                return null;
            }
        }

  
    }
}
