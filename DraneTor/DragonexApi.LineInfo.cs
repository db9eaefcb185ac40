/*
 * Fetches candles for a symbol from the market API and turns each JSON row into a KlineInfo by
 * fixed column positions. A reply whose ok flag is not true gives an empty list, while any
 * exception is logged and gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using DraneTor.Common;
using DraneTor.Entity;
namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> lists = new List<KlineInfo>();
                // From now (st 0) backwards (direction 2): limit candles of the period, given as
                // DragonEx's kline_type.
                string dataresult = dragapi.getMarketKLine(symbol, "0", "2", limit, period);
                dynamic obj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(dataresult);
                // The flag is compared as lowercased text, so a boolean true or the string "True"
                // both pass.
                if (Convert.ToString(obj.ok).ToLower().ToString() == "true")
                {
                    JArray dtArray = JArray.Parse(Convert.ToString(obj.data.lists));
                    if (Convert.ToString(obj.data.lists).Contains("["))
                    {
                        foreach (var item in dtArray)
                        {
                            KlineInfo model = new KlineInfo();
                            // Each row is a positional array: index 6 is id, 2 high, 4 open, 1
                            // close, 3 low, 0 volume, 8 amount.
                            model.id = Convert.ToInt32(item[6].ToString());
                            model.high = StrHelper.ToDecimal(item[2].ToString());
                            model.open = StrHelper.ToDecimal(item[4].ToString());
                            model.close = StrHelper.ToDecimal(item[1].ToString());
                            model.low = StrHelper.ToDecimal(item[3].ToString());
                            model.vol = StrHelper.ToDecimal(item[0].ToString());
                            model.amount = StrHelper.ToDecimal(item[8].ToString());
                            lists.Add(model);
                        }
                    }
                }
                return lists;
            }
            catch (Exception e)
            {
                log.Error("coinex_get_lineinfo:" + e.Message);
                // Null marks a failed call, unlike the empty list returned when the reply is not
                // ok.
                return null;
            }

        }
    }
}
