/*
 * Fetches one order from the exchange API, parses the JSON reply dynamically and copies its fields
 * into an OrderInfoModel, turning the exchange's status codes into the 0/1/2/-1 scheme. A non-"0"
 * reply code or any exception makes the method log and return null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;//正则

using Autofac;
using Newtonsoft.Json.Linq;
using DraneTor;
using DraneTor.Entity;

namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        /// <summary>
        /// Returns null rather than throwing on failure, so callers must null-check the result.
        /// </summary>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            Dictionary<string, OrderInfoModel> dict = new Dictionary<string, OrderInfoModel>();
            OrderInfoModel order_model = new OrderInfoModel();
            try
            {
                //查询单个订单
                string cointiger_orderinfo = cointigerapi.queryOrderId(symbol, orderid);
                dynamic json_d = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(cointiger_orderinfo);
                // The reply code is compared as the string "0", so only that exact value counts as
                // success.
                if (json_d.code == "0")
                {
                    order_model.price = (json_d.data.price).ToString();// 价格
                    order_model.amount = (json_d.data.volume).ToString();// 数量
                    order_model.order_id = (json_d.data.id).ToString();// ID
                    order_model.avg_price = (json_d.data.avg_price).ToString();// 成交均价
                    order_model.deal_amount = (json_d.data.deal_volume).ToString();// 成交数量
                    order_model.create_date = Convert.ToString(GetTime((json_d.data.ctime).ToString()));// 创建时间
                    //状态转换为：0 1 2 -1
                    switch ((json_d.data.status).ToString())
                    {
                        // The exchange's codes are not in the same order as the result codes: for
                        // example, exchange "3" (part filled) becomes "1" and exchange "2"
                        // (filled) becomes "2". Any other status leaves order_model.status
                        // unassigned.
                        case "1":/*"open";*/
                            order_model.status = "0";
                            break;
                        case "3":/*"part_filled";*/
                            order_model.status = "1";
                            break;
                        case "2":/*"filled";*/
                            order_model.status = "2";
                            break;
                        case "4":/*"canceled";*/
                            order_model.status = "-1";
                            break;
                    }

                }
                else
                {
                    // Logs the raw reply so that the rejected response can be inspected.
                    log.Info("cointiger_orderinfo:" + cointiger_orderinfo);
                    return null;
                }
            }
            catch(Exception e)
            {
                // This also catches failures from the request, the parse and dynamic member
                // access, such as a missing data field, and logs only the message.
                log.Debug("cointiger_orderinfo:" + e.Message);
                return null;
            }
            return order_model;
        }
    }
}
