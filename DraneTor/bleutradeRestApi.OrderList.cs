/*
 * Fetches orders from the bleuTradeapi client as JSON text and converts each entry into an
 * OrderListModel, translating the exchange's status words into numeric codes and returning null
 * whenever the response is empty, unsuccessful or cannot be read.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using NLog;
using System;
using System.Collections.Generic;


namespace DraneTor
{
    using DraneTor.Common;

    public partial class bleutradeRestApi : IRestApi
    {
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                string msg = bleuTradeapi.queryOrder();
                if (string.IsNullOrEmpty(msg))
                {
                    return null;
                }
                else
                {
                    log.Info("bleuTradeapi_orderlist:" + msg.ToString());
                    var result = new List<OrderListModel>();
                    dynamic json = DynamicJson.Parse(msg);
                    // The success flag is compared as lower-cased text, so both a boolean true and
                    // the string "True" pass; any other value logs the body and yields null rather
                    // than an empty list.
                    if (json.success.ToString().ToLower() == "true")
                    {
                        foreach (var item in json.result)
                        {
                            string status = item.Status.ToString();
                            // Only these three words are translated; any other status text is
                            // stored unchanged.
                            switch (status)
                            {
                                case "OPEN":
                                    status = "0";
                                    break;
                                case "OK":
                                    status = "2";
                                    break;
                                case "CANCELED":
                                    status = "-1";
                                    break;
                            }
                            // deal_amount is the filled part, Quantity minus QuantityRemaining: an
                            // order of 10 with 4 remaining gives 6. avg_price reuses the order
                            // price.
                            result.Add(new OrderListModel
                            {
                                price=item.Price.ToString(),
                                amount=item.Quantity.ToString(),
                                order_id=item.OrderId.ToString(),
                                avg_price=item.Price.ToString(),
                                deal_amount=(StrHelper.ToDecimal(item.Quantity.ToString()) - StrHelper.ToDecimal(item.QuantityRemaining.ToString())).ToString(),
                                create_date=item.Created,
                                status = status
                            });
                        }
                        // An empty result array gives an empty list, not null.
                        return result;
                    }
                    else
                    {
                        log.Info("bleuTradeapi_orderlist:" + msg.ToString());
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing field on one item, discards the whole list and
                // returns null.
                log.Debug("bleuTradeapi_orderlist:" + ex.Message);
                return null;
            }
        }
    }
}
