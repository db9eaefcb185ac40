/*
 * Fetches one DigiFinex order by its id and turns the JSON reply into an OrderInfoModel, or null.
 * The raw reply is logged, parsed dynamically, and its code is looked up in the shared errorKey
 * table; only the entry "成功" yields a filled model. Any exception is logged at Debug level and
 * becomes null.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                string msg = DigiFinexapi.queryOrderId(orderid);
                // An empty reply means no result and returns null without logging.
                if (msg == "")
                {
                    return null;
                }
                else
                {
                    log.Info("DigiFinex_orderinfo:" + msg);
                    dynamic obj = DynamicJson.Parse(msg);
                    OrderInfoModel entity = new OrderInfoModel();
                    // A code missing from errorKey logs the whole reply and returns null; a known
                    // code other than success logs its errorKey text instead.
                    if (errorKey.ContainsKey(StrHelper.ToString(obj.code)))
                    {
                        if (errorKey[StrHelper.ToString(obj.code)] == "成功")
                        {
                            // Price and average price pass through StrHelper.ToDecimal and back to
                            // string, while amount and executed_amount are copied as given.
                            entity.price = StrHelper.ToDecimal(obj.price.ToString()).ToString();
                            entity.amount = obj.amount.ToString();
                            entity.order_id = obj.order_id.ToString();
                            entity.avg_price = StrHelper.ToDecimal(obj.avg_price.ToString()).ToString();
                            entity.deal_amount = obj.executed_amount.ToString();
                            // created_date is converted by GetTime and stored as its string form.
                            entity.create_date = Convert.ToString(GetTime(obj.created_date.ToString()));

                            // Cancelled (3) becomes "-1"; 0, 1 and 2 keep their values; any other
                            // status leaves entity.status unset.
                            switch ((string)obj.status.ToString())
                            {
                                case "0"://等待成交
                                    entity.status = "0";
                                    break;
                                case "1"://部分成交
                                    entity.status = "1";
                                    break;
                                case "2"://已成交
                                    entity.status = "2";
                                    break;
                                case "3"://已撤单
                                    entity.status = "-1";
                                    break;
                                default:
                                    break;
                            }
                            return entity;
                        }
                        log.Info("获取DigiFinex_orderinfo:" + errorKey[StrHelper.ToString(obj.code)]);
                    }
                    else
                    {
                        log.Info("获取DigiFinex_orderinfo:" + msg.ToString());
                        return null;
                    }

                    // Reached only for a known code other than success.
                    return null;
                }


            }
            catch (Exception ex)
            {
                log.Debug("获取bitz_orderinfo" + ex.Message);
                return null;
            }

           
           
        }
    }
}
