/*
 * Fetches a symbol's orders from the exchange, parses the JSON reply and maps each entry to an
 * OrderListModel with a normalised status code and a computed average fill price. Null is returned
 * when the reply is empty, its result code is not "1", or any step throws.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    public partial class zbgRestApi:IRestApi
    {

        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // Only symbol, before and limit are passed on to the query.
                string res = ZBGapi.queryOrder(symbol, before, limit);
                if (string.IsNullOrEmpty(res))
                { return null; }
                log.Info("ZBGapi_orderlist:" + res.ToString());
                List<OrderListModel> listmodel = new List<OrderListModel>();
                dynamic list = DynamicJson.Parse(res);
               
                // A result code of "1" is the only one treated as success; every other code falls
                // through to the logging and null return below.
                if (list.resMsg.code == "1")
                {
                    foreach (var obj in list.datas.entrustList)
                    {
                        string status = obj.status.ToString();
                        // Exchange status "3" becomes "1" and "1" becomes "-1", while "0" and "2"
                        // keep their values; any other value passes through unchanged.
                        switch (status)
                        {
                            case "0":
                                status = "0";
                                break;
                            case "3":
                                status = "1";
                                break;
                            case "2":
                                status = "2";
                                break;
                            case "1":
                                status = "-1";
                                break;
                        }
                        string avgPrice = "0";
                        // The guard skips the division when nothing has filled. For example, a
                        // completed total of 50 over an amount of 2 gives 25.
                        if (obj.completeAmount.ToString() != "0")
                        {
                            avgPrice = (StrHelper.ToDecimal(obj.completeTotalMoney) / StrHelper.ToDecimal(obj.completeAmount)).ToString();
                        }
                        listmodel.Add(new OrderListModel()
                        {
                            price = obj.price.ToString(),
                            amount = obj.amount.ToString(),
                            order_id = obj.entrustId.ToString(),
                            avg_price = avgPrice,
                            deal_amount = obj.completeAmount.ToString(),
                            create_date = Convert.ToString(GetTime(obj.createTime.ToString())),
                            status = status

                        });
                    }
                    return listmodel;
                }



            
               // On a non-success code, the raw reply is logged again before returning null.
               log.Info("ZBGapi_orderlist:" + res.ToString());
                return null;
            }
            catch (Exception ex)
            {
                // Parse errors and missing JSON members also land here, giving null instead of a
                // partial list.
                log.Debug("ZBGapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
