/*
 * Looks up one order by symbol and order id, parses the JSON reply and maps its fields onto an
 * OrderInfoModel. Callers get null for an empty reply, a reply whose code is not "1", or any
 * exception.
 */
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using System;
using NLog;
using DraneTor.Common;
using System.Web;
using System.Diagnostics;
using Newtonsoft.Json;
using PrileDor.Component.Restapi;
namespace DraneTor
{
    public partial class zbgRestApi:IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string resultjson = ZBGapi.queryOrderId(symbol, orderid);
                // An empty reply is not logged; null is returned at once.
                if (resultjson == "")
                {
                    return null;
                }
                else
                {
                    log.Info("ZBGapi_orderinfo:" + resultjson);
                    dynamic deserialiseJson = DynamicJson.Parse(resultjson);
                    OrderInfoModel oim = new OrderInfoModel();
                    // Only code "1" counts as success; any other code logs the raw reply and
                    // returns null.
                    if (deserialiseJson.resMsg.code == "1")
                    {
                        oim.price = StrHelper.ToDecimal(deserialiseJson.datas.price).ToString();
                        oim.amount = deserialiseJson.datas.amount;
                        oim.order_id = deserialiseJson.datas.entrustId;
                        // This guard avoids dividing by zero, so avg_price stays unset when
                        // nothing has filled; for example, a total of 50 over an amount of 2 gives
                        // 25.
                        if (deserialiseJson.datas.completeAmount.ToString() != "0")
                        {
                            oim.avg_price = (StrHelper.ToDecimal(deserialiseJson.datas.completeTotalMoney) / StrHelper.ToDecimal(deserialiseJson.datas.completeAmount)).ToString();
                        }
                        oim.deal_amount = deserialiseJson.datas.completeAmount;
                        oim.create_date = Convert.ToString(GetTime(deserialiseJson.datas.createTime.ToString()));
                        // Reply status 0 maps to 0, 3 to 1, 2 to 2 and 1 to -1; any other value
                        // leaves status unset.
                        switch (deserialiseJson.datas.status.ToString())
                        {
                            case "0":
                                oim.status = "0";
                                break;
                            case "3":
                                oim.status = "1";
                                break;
                            case "2":
                                oim.status = "2";
                                break;
                            case "1":
                                oim.status = "-1";
                                break;
                        }

                    }
                    else
                    {
                        log.Info("ZBGapi_orderinfo:" + resultjson.ToString());
                        return null;
                    }
                    return oim;
                }
            }
            catch (Exception ex)
            {
                // An exception from the query, parsing or mapping is logged at Debug level, and
                // null is returned.
                log.Debug("ZBGapi_orderinfo:" + ex.Message);
                return null;
            }

        }
    }
}
