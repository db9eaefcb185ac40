/*
 * Fetches one order from the CoinW API by its id and maps the reply into an OrderInfoModel,
 * returning null when the reply is not treated as a success or any step throws. The symbol
 * argument is not used.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string res = coinwapi.getOrderInfor(orderid);
                log.Info("coinwapi_orderinfo:" + res);
                dynamic R = DynamicJson.Parse(res);
                // The check is on the whole raw reply text, so "200" appearing anywhere in it
                // counts as success.
                if (StrHelper.ToString(res.ToString()).Contains("200"))//成功才解析
                {
                    // Removing every square bracket turns a one-element data array such as [{...}]
                    // into a bare object so its fields can be read directly.
                    var jsonobj = DynamicJson.Parse(Convert.ToString(R.data).Replace("[", "").Replace("]", ""));
                    OrderInfoModel ord = new OrderInfoModel();
                    ord.price = StrHelper.ToString(jsonobj.prize);
                    ord.amount = StrHelper.ToString(jsonobj.count);
                    ord.order_id = StrHelper.ToString(jsonobj.id);
                    // Average price is filled from the same prize field as price.
                    ord.avg_price = StrHelper.ToString(jsonobj.prize);
                    ord.deal_amount = StrHelper.ToString(jsonobj.success_count);
                    // The creation date comes from the reply's top-level time, not from the order
                    // object.
                    ord.create_date = StrHelper.ToString(R.time);
                    // Maps the exchange codes 1 to 4 onto the local values 0, 1, 2 and -1; any
                    // other code leaves status at its default.
                    switch (StrHelper.ToString(jsonobj.status))
                    {
                        case "1":
                            ord.status = "0";//待成交
                            break;
                        case "2":
                            ord.status = "1";//部分成交
                            break;
                        case "3":
                            ord.status = "2";//全成交
                            break;
                        case "4":
                            ord.status = "-1";//撤销
                            break;
                    }

                    return ord;
                }
                else
                {
                    log.Info("获取coinwapi_orderinfo:" + StrHelper.ToString(R.msg));
                    return null;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged only at Debug level and returned as null, the same
                // result as a failed reply.
                log.Debug("获取coinwapi_orderinfo:" + e.Message);
                return null;
            }
        }
    }
}
