/*
 * Fetches trade history through Krakenapi.queryOrder and turns each returned trade into an
 * OrderListModel. The raw JSON text is logged, parsed dynamically, and used only when its error
 * field renders as an empty array. An empty response, an error payload or any exception gives null
 * instead of a list.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;

namespace DraneTor
{
    /// <summary>
    /// Kraken-Restapi访问类。此类中可以二次开发各个交易所的限价单、撤单、以及查询订单的API
    /// </summary>
    public partial class krakenRestApi : IRestApi
    {
       public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                string orderlist = Krakenapi.queryOrder(before);
                if (string.IsNullOrEmpty(orderlist)) return null;
                log.Info("Krakenapi_orderlist:" + orderlist.ToString());
                List<OrderListModel> model = new List<OrderListModel>();
                dynamic dy_result = DynamicJson.Parse(orderlist);
                if (dy_result.error.ToString() == "[]")
                {
                    // Each trade is read through Item.Value, so the trades object is enumerated as
                    // name/value members.
                    IEnumerable trades = dy_result.result.trades;
                    foreach (dynamic Item in trades)
                    {
                        // Both the order fields and the average/deal fields come from price and
                        // vol. The time value passes through GetTime before string conversion, and
                        // ordertype is stored in fees_type.
                        model.Add(new OrderListModel
                        {
                            price = Item.Value.price.ToString(),
                            amount = Item.Value.vol.ToString(),
                            order_id = Item.Value.ordertxid.ToString(),
                            avg_price = Item.Value.price.ToString(),
                            deal_amount = Item.Value.vol.ToString(),
                            create_date = Convert.ToString(GetTime(Item.Value.time.ToString())),
                            fees_type = Item.Value.ordertype.ToString(),
                            fill_fees = Item.Value.fee.ToString(),
                        });
                    }
                    return model;
                }
                else
                {
                    log.Info("Krakenapi_orderlist:" + orderlist.ToString());
                    return null;
                }
               

            }
            catch (Exception ex)
            {
                // Parse errors or missing dynamic members end here as null, so callers cannot tell
                // them apart from an error response.
                log.Debug("Krakenapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
