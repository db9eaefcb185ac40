/*
 * Fetches the user's current orders from BITZ through Bitzapi.queryUserOrder, parses the JSON
 * reply dynamically and turns each entry under data.data into an OrderListModel. The reply's
 * status is looked up in the shared errorKey table before any data is read, and only the success
 * entry yields a list. Every other path, including exceptions, logs and returns null, so callers
 * must tell null apart from an empty list.
 */
using System;
using System.Collections.Generic;
using DraneTor.Common;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using NLog;

namespace DraneTor
{
    /// <summary>
    /// BITZ web接口
    /// apiURL:https://www.bit-z.com/api/v1/
    /// </summary>
    public partial class bitzRestApi : IRestApi
    {
        /// <summary>
        ///获取当前委托
        /// </summary>
        public List<DraneTor.Entity.OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                var order = Bitzapi.queryUserOrder(before, limit);

                // A null or empty reply returns null straight away, before anything is logged or
                // parsed.
                if (string.IsNullOrEmpty(order))
                {
                    return null;
                }
                log.Info("bitz_orderlist:" + order.ToString());
               
                List<DraneTor.Entity.OrderListModel> OrderList = new List<OrderListModel>();

                dynamic ordersDynamic = DynamicJson.Parse(order);
                // A status code missing from errorKey skips to the raw-response log below and
                // returns null.
                if (errorKey.ContainsKey(StrHelper.ToString(ordersDynamic.status)))
                {
                    // A known status code that is not the success entry is logged by its mapped
                    // text and returns null.
                    if (errorKey[StrHelper.ToString(ordersDynamic.status)] == "成功")
                    {
                        // 获取data数据
                        foreach (var PlatformOrders in ordersDynamic.data.data)
                        {
                            string status = (string)(PlatformOrders.status).ToString();
                            switch (status)
                            {
                                case "0":
                                    status = "0";
                                    break;
                                case "1":
                                    status = "1";
                                    break;
                                case "2":
                                    status = "2";
                                    break;
                                case "3":
                                    status = "3";
                                    break;
                                case "-1":
                                    status = "-1";
                                    break;
                            }

                            // The response field number becomes amount and numberDeal becomes
                            // deal_amount. The created value goes through GetTime before it is
                            // turned into a string.
                            OrderList.Add(new OrderListModel()
                            {
                                price = (string)(PlatformOrders.price).ToString(),
                                amount = (string)(PlatformOrders.number).ToString(),
                                order_id = (string)(PlatformOrders.id).ToString(),
                                deal_amount = (string)(PlatformOrders.numberDeal).ToString(),
                                create_date = (string)Convert.ToString(GetTime(PlatformOrders.created.ToString())),
                                status = status
                            });
                        }

                        // This list is empty, not null, when data.data has no entries.
                        return OrderList;
                    }

                    log.Info("获取bitz_orderlist:" + errorKey[StrHelper.ToString(ordersDynamic.status)]);
                    return null;
                }

                log.Info("获取bitz_orderlist:" + order.ToString());
                return null;
            }
            catch (Exception ex)
            {
                // Dynamic member access throws at runtime when a field is missing, so malformed
                // data also ends here and is logged only at Debug level.
                log.Debug("获取bitz_orderlist" + ex.Message);
                return null;
            }
        }
    }
}
