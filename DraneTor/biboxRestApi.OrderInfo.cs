/*
 * Looks up one order on the exchange by its id and turns the JSON reply into an OrderInfoModel.
 * The raw reply is fetched, logged and parsed, then fields of its first result are copied across
 * with the exchange's status codes renumbered. Callers get null for an empty reply, a reply
 * containing "error", or any exception.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;

namespace DraneTor
{
    //币币交易API接口
    public partial class biboxRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string order_info = BiBoxapi.queryOrderId(orderid);
                // An empty reply has nothing to parse, so returning here skips logging and
                // parsing.
                if (order_info == "")
                {
                    return null;
                }
                log.Info("BiBox_orderinfo:"+order_info);
                var jarr = DynamicJson.Parse(order_info);
               
                OrderInfoModel orderInfoModel = new OrderInfoModel();
                // A match anywhere in the raw text, not only in an error field, sends the reply to
                // the null branch.
                if (!order_info.Contains("error"))
                {
                    string status = jarr.result[0].result.status.ToString();
                    orderInfoModel.price = StrHelper.ToDecimal(jarr.result[0].result.price.ToString()).ToString();

                    orderInfoModel.amount = jarr.result[0].result.amount.ToString();
                    orderInfoModel.order_id = jarr.result[0].result.id.ToString();

					// Average price is set only for codes 2 and 3, which are mapped to 1 and 2
					// below: deal_money 50 over deal_amount 0.5 gives 100.
					if (status == "2" || status == "3")
					{
						orderInfoModel.avg_price = StrHelper.ToString(StrHelper.ToDecimal(jarr.result[0].result.deal_money.ToString()) / StrHelper.ToDecimal(jarr.result[0].result.deal_amount.ToString()));
					}
					orderInfoModel.deal_amount = jarr.result[0].result.deal_amount.ToString();
                    orderInfoModel.create_date = Convert.ToString(GetTime(jarr.result[0].result.createdAt.ToString()));
                    // Codes are renumbered to the model's scheme, and any code not listed leaves
                    // status as the model set it.
                    switch (status)
                    {
                        case "1":
                            orderInfoModel.status = "0";
                            break;
                        case "2":
                            orderInfoModel.status = "1";
                            break;
                        case "3":
                            orderInfoModel.status = "2";
                            break;
                        case "6":
                            orderInfoModel.status = "3";
                            break;
                        case "5":
                            orderInfoModel.status = "-1";
                            break;
                    }
                    return orderInfoModel;
                }
                else
                {
                    log.Info("BiBox_orderinfo:"+order_info.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("BiBox_orderinfo:" + ex.Message);
                return null;
            }
        } 
    }
}
