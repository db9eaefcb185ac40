/*
 * Fetches candlestick rows for a symbol from the exchange client, parses the JSON reply and maps
 * each row into a KlineInfo. An empty reply, a non-"1" result code or any exception all return
 * null, and the last two are logged.
 */
using System;
using System.Collections.Generic;

using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        /// <summary>
        /// 向交易所发起get请求，获取kline数据
        /// </summary>
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> result = new List<KlineInfo>();

                // The client takes the count before the period.
                string res = ZBGapi.getkline(symbol, limit, period);

                if (res == "")
                {
                    return null;
                }

                dynamic json = DynamicJson.Parse(res);
                // Only code "1" counts as success. Each row is read by position: 3 id, 4 open, 5
                // high, 6 low, 7 close, 8 amount.
                if (json.resMsg.code == "1")
                {
                    // The id is parsed as a double, then rounded to a long, so "1500.7" becomes
                    // 1501.
                    foreach (var item in json.datas)
                    {
                        //在返回值列表中添加一个元素，代表一个时间段的K线
                        result.Add(new KlineInfo() { id = Convert.ToInt64(double.Parse(item[3].ToString())), open = StrHelper.ToDecimal(item[4].ToString()),close = StrHelper.ToDecimal(item[7].ToString()),
                                                     high = StrHelper.ToDecimal(item[5].ToString()),low = StrHelper.ToDecimal(item[6].ToString()),amount = StrHelper.ToDecimal(item[8].ToString())});
                    }
                }
                else
                {
                    log.Error("ZBGapi_get_lineinfo:"+StrHelper.ToString(res));
                    return null;
                }

                // A success reply with no rows gives an empty list, not null.
                return result;
            }
            catch(Exception er)
            {
                // Malformed JSON or a short row also ends here as null.
                log.Error("ZBGapi_get_lineinfo:"+er.Message);
                return null;
            }
        }
    }
}
