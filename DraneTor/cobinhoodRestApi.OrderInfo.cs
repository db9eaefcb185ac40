/*
 * Looks up one order on the exchange by its id, parses the JSON reply and maps it into an
 * OrderInfoModel. Prices go through StrHelper.ToDecimal, the timestamp through GetTime, and the
 * exchange's state text becomes a numeric status string. An empty reply, a reply whose success
 * flag is not true, or any exception all give null.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public DraneTor.Entity.OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string value = Cobinhoodapi.queryOrderId(orderid);
                // An empty reply returns null before any JSON parsing or logging.
                if (value == "")
                {
                    return null;
                }

                log.Info("Cobinhoodapi_orderinfo:" + value);
                dynamic v = DynamicJson.Parse(value);
                OrderInfoModel orderInfo = new OrderInfoModel();

                // The flag is compared as lowercased text, so a JSON boolean true and the string
                // "true" both pass.
                if (v.success.ToString().ToLower() == "true")
                {
                    orderInfo.price = DraneTor.Common.StrHelper.ToDecimal(v.result.order.price).ToString();
                    orderInfo.amount = v.result.order.size;
                    orderInfo.order_id = v.result.order.id;

                    orderInfo.avg_price = DraneTor.Common.StrHelper.ToDecimal(v.result.order.eq_price).ToString();
                    orderInfo.deal_amount = v.result.order.filled;
                    orderInfo.create_date = Convert.ToString(GetTime(v.result.order.timestamp.ToString()));
                    // A state not listed here leaves status unset, while the order is still
                    // returned.
                    switch ((string)v.result.order.state)
                    {
                        case "open":  // 挂单中
                            orderInfo.status = "0";
                            break;
                        case "partially_filled":
                            orderInfo.status = "1";
                            break;
                        case "filled":
                            orderInfo.status = "2";
                            break;
                        case "pending_cancellation":   //取消挂单中
                            orderInfo.status = "3";
                            break;
                        case "cancelled":
                            // Cancelled maps to -1, below open (0), partially filled (1), filled
                            // (2) and pending cancellation (3).
                            orderInfo.status = "-1";
                            break;
                    }
                    return orderInfo;
                }
                log.Info("Cobinhoodapi_orderinfo:" + value.ToString());
                return null;

            }
            catch (Exception ex)
            {
                // A missing field in a dynamic access or a failed conversion ends here and is
                // logged only at Debug level.
                log.Debug("Cobinhoodapi_orderinfo:" + ex.Message);
                return null;
            }
        }
    }
}
