using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var info = fatbtcapi.getOrderDetail(symbol,orderid);
                log.Info("fatbtcapi_orderinfo:" + info);
                // Every square bracket is stripped before parsing, so a one-element trades array
                // reads as a plain object and res.trades.price can be reached directly.
                dynamic res = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(info.Replace("[", "").Replace("]", ""));
                // Success is judged by the word "success" appearing anywhere in the raw reply
                // text, not by a parsed field.
                if (StrHelper.ToString(info.ToString()).Contains("success"))
                {
                    OrderInfoModel msg = new OrderInfoModel
                    {
                        price = StrHelper.ToString(res.trades.price),
                        amount = StrHelper.ToString(res.trades.volume),
                        order_id = StrHelper.ToString(res.trades.o_id),
                        avg_price = StrHelper.ToString(res.trades.prize),
                        deal_amount = StrHelper.ToString((res.trades.volume)),
                        create_date = StrHelper.ToString(res.time),
                    };
                    string ss = "0";
                    // A non-empty done_time is the only signal read; through the switch it becomes
                    // status "1". Otherwise ss stays "0", no case matches, and status is left
                    // unset.
                    if (StrHelper.ToString(res.trades.done_time) != "")
                    {
                        ss = "2";
                    }
                    switch (ss)
                    {
                        case "1":
                            msg.status = "0";
                            break;
                        case "2":
                            msg.status = "1";
                            break;
                        case "3":
                            msg.status = "2";
                            break;
                        case "4":
                            msg.status = "-1";
                            break;
                    }
                    return msg;
                }
                else
                {
                    log.Info("获取fatbtcapi_orderinfo:" + StrHelper.ToString(res.msg));
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a field missing from the dynamic reply, is logged at
                // Debug level and gives null, the same result as an unsuccessful reply.
                log.Debug("获取fatbtcapi_orderinfo:" + ex.Message);
                return null;
            }
        }
    }
}
