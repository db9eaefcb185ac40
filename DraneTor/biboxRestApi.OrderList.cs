/*
 * Fetches orders from BiBox through BiBoxapi.queryOrder and turns the JSON reply into
 * OrderListModel rows. It maps BiBox status codes onto the caller's scheme and derives an average
 * price for filled orders. Callers get null for an empty reply, an error reply or any exception,
 * and a list otherwise.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace DraneTor
{
    /// <summary>
    /// biBox交易所API调用
    /// </summary>
    public partial class biboxRestApi : IRestApi
    {
        public List<OrderListModel> orderlist(string symbol, 
            string before, string after, string limit)
        {
            try
            {
                var result = BiBoxapi.queryOrder(before);
                if (string.IsNullOrEmpty(result)) return null;

                log.Info("BiBox_orderlist:" + result.ToString());

                List<OrderListModel> list = new List<OrderListModel>();

                // Parsing runs before the error check, so a malformed reply throws and ends in the
                // catch, returning null.
                var json = DynamicJson.Parse(result);

                //判断API返回是否正常
                if (!result.Contains("error"))
                {
                    //委托单数据集
                    foreach (var item in json.result[0].result.items)
                    {
                        //订单状态
                        string status = item.status.ToString();
                        // BiBox codes map 1→0, 2→1, 3→2, 6→3 and 5→-1; any other code, such as 4,
                        // is kept as it is.
                        if(status == "1")
                        {
                            status = "0";
                        }
                        else if (status == "2")
                        {
                            status = "1";
                        }
                        else if (status == "3")
                        {
                            status = "2";
                        }
                        else if (status == "6")
                        {
                            status = "3";
                        }
                        else if (status == "5")
                        {
                            status = "-1";
                        }

                        string avg_price = "0";
                        // This tests the mapped codes, so only BiBox 3 and 6 get an average, and
                        // every other order keeps "0". For example, deal_money 50 and deal_amount
                        // 10 give 5.
                        if (status == "2" || status == "3")
                            avg_price = StrHelper.ToString(StrHelper.ToDecimal(item.deal_money) / StrHelper.ToDecimal(item.deal_amount));

                        list.Add(new OrderListModel()
                        {
                            price = item.price.ToString(),                       //委托价格
                            amount = item.amount.ToString(),                    //委托数量
                            order_id = item.id.ToString(),//委托单ID
                            create_date = Convert.ToString(GetTime(item.createdAt.ToString())),  //委托时间
                            status = status,                   //订单状态
                            avg_price = avg_price,              //平均成交
                            deal_amount = item.deal_amount.ToString(),          //成交数量
                        });
                    }

                    // A reply with no items gives an empty list, not null.
                    return list;
                }
                 else
                {
                    // A reply whose text contains "error" anywhere is treated as a failure.
                    log.Info("BiBox_orderlist:" + result.ToString());
                    return null;
                }

            }
            catch (Exception ex)
            {
                // An exception also gives null, so the caller cannot tell it apart from an error
                // reply.
                log.Debug("BiBox_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
