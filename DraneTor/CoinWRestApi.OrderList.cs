/*
 * Fetches the recent orders for a symbol through coinwapi.getLastEntrust, parses the JSON reply
 * and turns each entry into an OrderListModel with renumbered status codes. It returns null for an
 * empty reply, for a reply carrying an "error" key, or when any exception occurs.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        //order record
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                string value = coinwapi.getLastEntrust(symbol);

                // An empty reply yields null rather than an empty list, so callers must check for
                // null.
                if (string.IsNullOrEmpty(value))
                    return null;

                log.Info("coinwapi_orderlist:" + value.ToString());

                List<OrderListModel> result = new List<OrderListModel>();

                dynamic resultData = DynamicJson.Parse(value);
                // Without an "error" key, even an empty data array returns an empty list.
                if (!resultData.IsDefined("error"))
                {
                    foreach (var item in resultData.data)
                    {
                        // Strips every square bracket from the item's text so it parses as a
                        // single object.
                        dynamic orderData = DynamicJson.Parse(Convert.ToString(item).Replace("[", "").Replace("]", ""));

                        string status = orderData.status.ToString();
                        // API statuses 1, 2, 3 and 4 become 0, 1, 2 and -1; any other value passes
                        // through unchanged, for example "3" becomes "2".
                        switch (status)
                        {
                            case "1": status = "0"; break;
                            case "2": status = "1"; break;
                            case "3": status = "2"; break;
                            case "4": status = "-1"; break;
                        }
                        string avg_price = "0";
                        // The check runs on the remapped status, so only API status 3 or an
                        // unmapped "3" copies prize into avg_price; other orders report "0".
                        if (status == "2" || status == "3")
                        {
                            avg_price = StrHelper.ToString(orderData.prize);
                        }

                        result.Add(new OrderListModel()
                        {
                            price = orderData.prize.ToString(), //价格
                            amount = orderData.count.ToString(),//挂单总量
                            order_id = orderData.id.ToString(), //订单id
                            avg_price = avg_price,//成交均价
                            deal_amount = orderData.success_count.ToString(), //成交量
                            create_date = Convert.ToString(orderData.time),
                            status = status,
                        });
                    }
                    return result;
                }

                log.Info("coinwapi_orderlist:" + value.ToString());

                return null;
            }
            catch (Exception ex)
            {
                // Any parsing or call failure is logged at Debug level and swallowed.
                log.Debug("coinwapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
