/*
 * Fetches an account's orders from the exchange client, parses the JSON reply and converts each
 * order into an OrderListModel, with the exchange's state text turned into the numeric codes
 * listed above the class. An empty reply, a reply whose success flag is not true, and any
 * exception all give null rather than a list.
 */
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using PrileDor.Component.Tools;
using PrileDor.Component.Restapi.BasicManage;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using PrileDor.Component.Restapi;

namespace DraneTor
{
    //0=挂出 1=部分成交 2=全部成交 3=撤单中 -1=撤单
    /// <summary>
    /// cobin有关订单部分
    /// </summary>
    public partial class cobinhoodRestApi : IRestApi
    {

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // The query receives symbol, limit and before, in that order.
                var json = Cobinhoodapi.queryOrder(symbol, limit, before);
                // An empty reply returns null before anything is logged.
                if (string.IsNullOrEmpty(json)) return null;
                log.Info("Cobinhoodapi_orderlist:" + json.ToString());
                List<OrderListModel> order_List = new List<OrderListModel>();
                dynamic resData = DynamicJson.Parse(json);
                // The flag is compared as lower-cased text, so "True" and "true" both count as
                // success.
                if (resData.success.ToString().ToLower() == "true")
                {
                    foreach (var item in resData.result.orders)
                    {
                        string status = item.state.ToString();
                        // Maps state text to a status code, e.g. "partially_filled" becomes "1".
                        // Any state not listed keeps its original text.
                        switch (status)
                        {
                            case "open":
                                status = "0";
                                break;
                            case "partially_filled":
                                status = "1";
                                break;
                            case "filled":
                                status = "2";
                                break;
                            case "pending_cancellation":
                                status = "3";
                                break;
                            case "cancelled":
                                status = "-1";
                                break;
                        }
                        order_List.Add(new OrderListModel
                        {
                            price = item.price.ToString(),
                            amount = item.size.ToString(),
                            order_id = item.id.ToString(),
                            avg_price = item.eq_price.ToString(),
                            deal_amount = item.filled.ToString(),
                            create_date = Convert.ToString(GetTime(item.timestamp.ToString())),
                            status = status,  //對應資料庫狀態
                            fees_type = item.type.ToString(),
                        });
                    }
                    return order_List;
                }
                else
                {
                    // A failed reply is logged whole, so the exchange's error body can be seen in
                    // the log.
                    log.Info("Cobinhoodapi_orderlist:" + json.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing field on an item, discards the partly built
                // list.
                log.Debug("Cobinhoodapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
