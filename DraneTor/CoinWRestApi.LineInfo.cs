using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DraneTor.Common;

namespace DraneTor
{
  public partial class CoinWRestApi : IRestApi
  {
    //获取K线数据
    public List<Entity.KlineInfo> get_lineinfo( string symbol, string period, string limit)
    {
      try
      {
        List<Entity.KlineInfo> lineResult = new List<Entity.KlineInfo>();
        string apiResult = coinwapi.getKline(symbol, period);
        dynamic dynamicobj = DynamicJson.Parse(apiResult);
        dynamic dataArray = JArray.Parse(Convert.ToString(dynamicobj.data));
        // Records are built only when the text of data contains "["; otherwise an empty list is
        // returned, not null.
        if (Convert.ToString(dynamicobj.data).Contains("["))
        {
          foreach (var item in dataArray)
          {
            // Each item is read by position: 0 time, 1 open, 2 high, 3 low, 4 close, 5 amount. Vol
            // is close times amount, so close 2 and amount 10 give vol 20.
            lineResult.Add(new Entity.KlineInfo()
            {
              id = Convert.ToInt64(item[0].ToString()),
              open = StrHelper.ToDecimal(item[1].ToString()),
              close = StrHelper.ToDecimal(item[4].ToString()),
              high = StrHelper.ToDecimal(item[2].ToString()),
              low = StrHelper.ToDecimal(item[3].ToString()),
              vol = StrHelper.ToDecimal(item[4].ToString())*StrHelper.ToDecimal(item[5].ToString()),
              amount = StrHelper.ToDecimal(item[5].ToString())
            });
          }
        }
        return lineResult;
      }
      catch (Exception ex)
      {
         log.Error("coinwapi_get_lineinfo:" + ex.Message);
         // Null means failure, such as bad JSON or a time that is not a whole number. An empty list
         // means no data.
         return null;
      }
    }
  }
}
