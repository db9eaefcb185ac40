/*
 * Looks up one order on the exchange by its id and maps the JSON reply into an OrderInfoModel. The
 * raw reply is logged, then its top-level status is checked against the shared errorKey table.
 * Only the success entry yields a model; every other path, including thrown exceptions, returns
 * null after logging.
 */
using System;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using DraneTor.Common;
using NLog;
using System.Dynamic;
using Newtonsoft.Json;
using PrileDor.Component.Tools;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class bitzRestApi:IRestApi
    {
        public Entity.OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var restr = Bitzapi.queryOrderId(orderid);
                // An empty reply means the query gave nothing to parse, so null is returned before
                // any logging.
                if (restr == "")
                {
                    return null;
                }
                log.Info("bitz_orderinfo:" + restr);
                dynamic restrJson = DynamicJson.Parse(restr);
                OrderInfoModel orderinfo = new OrderInfoModel();
                // Status codes missing from errorKey are logged with the full raw reply instead of
                // a mapped message.
                if (errorKey.ContainsKey(StrHelper.ToString(restrJson.status)))
                {
                    if (errorKey[StrHelper.ToString(restrJson.status)] == "成功")
                    {
                        orderinfo.price = restrJson.data.price.ToString();
                        orderinfo.amount = restrJson.data.number.ToString();
                        orderinfo.order_id = restrJson.data.id.ToString();
                        orderinfo.avg_price = restrJson.data.averagePrice.ToString();
                        orderinfo.deal_amount = restrJson.data.numberDeal.ToString();
                        // The creation time passes through GetTime before being stored as a
                        // string.
                        orderinfo.create_date = Convert.ToString(GetTime(restrJson.data.created.ToString()));
                        // Only the five listed codes are copied; any other code leaves status at
                        // the model's initial value.
                        switch ((string)restrJson.data.status.ToString())
                        {
                            case "0": orderinfo.status = "0"; break;
                            case "1": orderinfo.status = "1"; break;
                            case "2": orderinfo.status = "2"; break;
                            case "3": orderinfo.status = "3"; break;
                            case "-1":orderinfo.status = "-1"; break;
                        }
                        return orderinfo;
                    }
                    log.Info("获取bitz_orderinfo:" + errorKey[StrHelper.ToString(restrJson.status)]);
                    return null;
                }
                else
                {
                    log.Info("获取bitz_orderinfo:" + restr.ToString());
                    return null;
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including a missing JSON field on the dynamic object, ends here and
                // returns null.
                log.Debug("获取bitz_orderinfo" + ex.Message);
                return null;
            }
        }

    }
}
