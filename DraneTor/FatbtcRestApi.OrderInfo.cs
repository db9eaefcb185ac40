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
                dynamic res = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(info);
                // Success is judged by the reply's status, 1 for success.
                if (StrHelper.ToString(res.status) == "1")
                {
                    // trades holds the order's fills, none while it is open: the last one gives the
                    // fields read below, and their volumes add up to the amount dealt.
                    dynamic trade = null;
                    decimal volume = 0;
                    foreach (var item in res.trades)
                    {
                        trade = item;
                        volume += StrHelper.ToDecimal(StrHelper.ToString(item.volume));
                    }
                    OrderInfoModel orderInfo = new OrderInfoModel
                    {
                        price = StrHelper.ToString(trade?.price),
                        amount = volume.ToString(),
                        order_id = StrHelper.ToString(trade?.o_id ?? orderid),
                        avg_price = StrHelper.ToString(trade?.prize),
                        deal_amount = volume.ToString(),
                        create_date = StrHelper.ToString(res.time),
                    };
                    string state = "1";
                    // A fill (it has a done_time) makes the order at least partly filled, status
                    // "1"; without one the order is open, status "0". The fills alone do not tell a
                    // filled order from a partly filled one.
                    if (StrHelper.ToString(trade?.done_time) != "")
                    {
                        state = "2";
                    }
                    switch (state)
                    {
                        case "1":
                            orderInfo.status = "0";
                            break;
                        case "2":
                            orderInfo.status = "1";
                            break;
                        case "3":
                            orderInfo.status = "2";
                            break;
                        case "4":
                            orderInfo.status = "-1";
                            break;
                    }
                    return orderInfo;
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
