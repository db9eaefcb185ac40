/*
 * Fetches a symbol's orders through the exchange client, parses the JSON reply and turns each
 * order into an OrderListModel with the exchange's status codes remapped. An empty reply, a reply
 * whose status is not 1, or any exception yields null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.NetworkInformation;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DraneTor.Common;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        /// <summary>
        /// 查询订单状态
        /// </summary>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                var res = fatbtcapi.getOrderList(symbol, after, limit);

                // A null or empty reply returns null before anything is logged.
                if (string.IsNullOrEmpty(res))
                    return null;
                log.Info(@"fatbtcapi_orderlist:" + res.ToString());
                List<OrderListModel> list = new List<OrderListModel>();
                var jobj = DynamicJson.Parse(res);
                if (StrHelper.ToString(jobj.status) == "1")
                {
                    foreach (var objNode in jobj.orders)
                    {
                        // Each node is re-parsed from its text, so its fields can be read
                        // dynamically.
                        var order = DynamicJson.Parse(Convert.ToString(objNode));
                        string status = order.status.ToString();

                        // Remaps exchange status codes: raw 1 becomes 0, 2 becomes 1, 3 becomes 2
                        // and 4 becomes -1, while any other code passes through unchanged, so a
                        // raw 5 stays 5.
                        switch (status)
                        {
                            case "1":
                                status = "0";
                                break;
                            case "2":
                                status = "1";
                                break;
                            case "3":
                                status = "2";
                                break;
                            case "4":
                                status = "-1";
                                break;
                        }
                        // Orders whose mapped status is not 2 keep an average price of 0.
                        string avg_price = "0";
                        // A raw 3 always maps to 2, so in practice only code 2 takes the order
                        // price as the average.
                        if (status == "2" || status == "3")
                            avg_price = StrHelper.ToString(order.prize);

                        // Both price and avg_price come from the prize field, and deal_amount
                        // comes from success_count.
                        list.Add(new OrderListModel
                        {
                            order_id = order.id.ToString(),
                            price = order.prize.ToString(),
                            amount = order.count.ToString(),

                            avg_price = avg_price,
                            deal_amount = order.success_count.ToString(),
                            create_date = Convert.ToString(order.time),
                            status = status,
                        });
                    }
                    // A status-1 reply with no orders returns an empty list, which callers can
                    // tell apart from the null of a failure.
                    return list;
                }
                else
                {
                    // Any reply whose status is not 1 is logged and returns null.
                    log.Info(@"fatbtcapi_orderlist:" + res.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at debug level only, and the caller gets the same null as
                // for a rejected reply.
                log.Debug(@"fatbtcapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
