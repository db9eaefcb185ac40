/*
 * Fetches one order by its id through Krakenapi, logs the raw response and parses it as dynamic
 * JSON. If the error field is empty, it fills an OrderInfoModel from the entry keyed by the order
 * id. An empty response, a reported error or any exception yields null.
 */
using System;
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;


namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        /// <summary>
        /// Query one order by orderId
        /// 返回：
        /// OrderInfoModel 订单详细类
        /// </summary>
        public Entity.OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var responseString = Krakenapi.queryOrderId(orderid);
                // An empty response returns null before anything is logged.
                if (responseString == "")
                {
                    return null;
                }
                log.Info("Krakenapi_orderinfo:" + responseString);
                dynamic orderData = DynamicJson.Parse(responseString);
                var model = new Entity.OrderInfoModel();
                // The error array is compared as its text form, so only an empty array "[]" counts
                // as success; anything else is logged and returns null.
                if (orderData.error.ToString() == "[]")
                {
                    model.price = Common.StrHelper.ToDecimal(orderData.result[orderid].descr.price.ToString()).ToString();
                    model.amount = orderData.result[orderid].vol.ToString();
                    model.order_id = orderid;
                    model.avg_price = Common.StrHelper.ToDecimal(orderData.result[orderid].price.ToString()).ToString();
                    model.deal_amount = orderData.result[orderid].vol_exec.ToString();
                    model.create_date = Convert.ToString(GetTime(orderData.result[orderid].opentm.ToString()));
                    // Maps open to "0", closed to "2" and canceled to "-1"; any other status
                    // leaves model.status unset.
                    switch ((string)orderData.result[orderid].status.ToString())
                    {
                        case "open":
                            model.status = "0";
                            break;
                        case "closed":
                            model.status = "2";
                            break;
                        case "canceled":
                            model.status = "-1";
                            break;
                    }
                    return model;
                }
                log.Info("Krakenapi_orderinfo:" + responseString.ToString());
                return null;
            }
            catch (Exception failure)
            {
                // Exceptions, such as a result without the orderid key, are logged at Debug level
                // and return null.
                log.Debug("Krakenapi_orderinfo:" + failure.Message);
                return null;
            }
        }
    }
}
