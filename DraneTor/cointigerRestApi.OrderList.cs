/*
 * Fetches a symbol's orders through the cointigerapi client, parses the JSON reply dynamically and
 * maps each entry of data.list into an OrderListModel. A reply whose code is not "0", or any
 * exception thrown while calling or mapping, is logged and gives null, so callers must check for
 * null; an empty data list gives an empty list.
 */
using System;
using System.Collections.Generic;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {

                List<OrderListModel> list = new List<OrderListModel>();
                OrderListModel listmodle = new OrderListModel();
                string result = cointigerapi.queryOrder(symbol, "1", "200");
                var order = DynamicJson.Parse(result);

                // Only a code equal to "0" counts as success; any other reply is logged whole
                // before returning null.
                if (order.code == "0")
                {
                    foreach (var od in order.data.list)
                    {
                        // A new model per entry is needed, since reusing one instance would fill
                        // the list with the same object holding the last entry's values.
                        listmodle = new OrderListModel();
                        listmodle.price = od.price.amount.ToString();
                        listmodle.amount = od.volume.amount.ToString();
                        listmodle.order_id = od.id.ToString();
                        listmodle.avg_price = od.age_price.amount.ToString();
                        listmodle.deal_amount = od.deal_volume.amount.ToString();
                        // created_at goes through GetTime as a string, and the result is stored as
                        // a string.
                        listmodle.create_date = Convert.ToString(GetTime(od.created_at.ToString()));
                        listmodle.status = od.label.go.ToString();
                        list.Add(listmodle);
                    }
                    return list;
                }
                log.Debug("cointiger_orderinfo:" + result);
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("cointiger_orderinfo:" + ex.Message);
                return null;
            }
        }
    }
}
