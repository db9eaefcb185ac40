/*
 * Looks up one order by id through huobirest.orders, reads the JSON reply dynamically and maps it
 * onto an OrderInfoModel, turning the exchange's state text into a numeric status code. Failures
 * are logged and come back as null, so callers must check for null.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;
using System;
using NLog;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace DraneTor
{
    public partial class HuobiRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // Hyphens become underscores across the whole reply so keys such as field-amount
                // can be read as dynamic members; state values like partial-filled change the same
                // way, which is why the switch below matches underscore forms.
                dynamic obj = DynamicJson.Parse(huobirest.orders(orderid).Replace("-", "_"));
                OrderInfoModel result = new OrderInfoModel();
                string order_state;

                if (obj.status == "ok")
                {
                    result.amount = obj.data.amount.ToString();
                    result.order_id = obj.data.id.ToString();
                    result.price = obj.data.price.ToString();
                    order_state = obj.data.state.ToString();
                    decimal avg_price = 0;
                    // Average price is cash amount over filled amount, e.g. 200 / 4 gives 50; with
                    // nothing filled it stays 0, avoiding division by zero.
                    if (StrHelper.ToDecimal(obj.data.field_amount.ToString()) > 0)
                    {
                        avg_price = StrHelper.ToDecimal(obj.data.field_cash_amount.ToString()) / StrHelper.ToDecimal(obj.data.field_amount.ToString());
                    }
                    result.avg_price = avg_price.ToString();
                    result.fill_fees = obj.data.field_fees.ToString();
                    result.deal_amount = obj.data.field_amount.ToString();
                    result.create_date = UnixTimestampToDateTime(obj.data.created_at.ToString());
                    // Any state not listed here leaves status unassigned.
                    switch (order_state)
                    {
                        case "submitted":
                            result.status = "0";
                            break;
                        case "partial_filled":
                            result.status = "1";
                            break;
                        case "partial_canceled":
                            result.status = "5";
                            break;
                        case "filled":
                            result.status = "2";
                            break;
                        case "canceled":
                            result.status = "-1";
                            break;
                    }

                    return result;
                }
                else
                {
                    log.Info("火币查询订单错误：" + obj.ToString());
                    return null;
                }

            }catch (Exception ex)
            {
                // Parse errors, missing members or unreadable numbers all end here and yield null.
                log.Debug("火币OrderInfoModel："+ex.Message);
                return null;
            }
        }
    }
}
