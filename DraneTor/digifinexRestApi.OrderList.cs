/*
 * Fetches one symbol's orders from DigiFinex, logs the raw reply and turns each returned order
 * into an OrderListModel. The reply's code is looked up in errorKey, and the list is built only
 * when that code's message is "成功". Every failure path returns null instead of throwing, including
 * an empty reply, an unknown or non-success code, and any exception.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
   public partial class digifinexRestApi: IRestApi
    {
        /// <summary>
        /// Callers must check for null. An empty list comes back only when the reply succeeds with
        /// no orders.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                string result = DigiFinexapi.queryOrder(symbol);
                if (string.IsNullOrEmpty(result)) return null;
                log.Info("DigiFinex_orderlist:" + result.ToString());
                List<OrderListModel> list = new List<OrderListModel>();
                dynamic json = DynamicJson.Parse(result);
                // Codes missing from errorKey are logged with the whole raw reply, since there is
                // no message to show.
                if (errorKey.ContainsKey(StrHelper.ToString(json.code)))
                {
                    if (errorKey[StrHelper.ToString(json.code)] == "成功")
                    {
                        foreach (var item in json.orders)
                        {
                            string status = item.status.ToString();//0等待成交 1部分成交 2完全成交 3撤销
                            // Only "3" is remapped, becoming "-1". Any other value, including one
                            // outside 0 to 3, passes through as is, so "2" stays "2".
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
                                    status = "-1";
                                    break;
                            }
                            list.Add(new OrderListModel
                            {
                                price = item.price.ToString(),
                                amount = item.amount.ToString(),
                                order_id = item.order_id.ToString(),
                                avg_price= item.avg_price.ToString(),
                                deal_amount = item.executed_amount.ToString(),
                                create_date = Convert.ToString(GetTime(item.created_date.ToString())),
                                status = status
                            });
                        }
                        return list;
                    }
                    log.Info("获取DigiFinex_orderlist:" + errorKey[StrHelper.ToString(json.code)]);
                    return null;
                }
                else
                {
                    log.Info("获取DigiFinex_orderlist:" + result.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A single order missing a field fails the whole call here, so no partial list is
                // returned.
                log.Debug("获取DigiFinex_orderlist" + ex.Message);
                return null;
            }
        }
    }
}
