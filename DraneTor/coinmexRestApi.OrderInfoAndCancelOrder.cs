/*
 * Wraps two order operations on the class's coinmexapi client and reports them through its log.
 * orderinfo fetches one order, reads the reply as dynamic JSON and copies its fields into an
 * OrderInfoModel, turning the text status into a numeric code. cancel_order sends a cancel request
 * and reports the outcome as a CancelOrderModel. On failure, orderinfo returns null, while
 * cancel_order returns a model whose result is "false".
 */
using PrileDor.Component.Restapi.Coinmex;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    public partial class coinmexRestApi : IRestApi
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                OrderInfoModel orderinfo = new OrderInfoModel();
                string result = coinmexapi.queryOrderId(symbol, orderid);

                dynamic d = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(result);
                // Success is judged by the substring "orderId" appearing anywhere in the raw
                // reply, not by a parsed field. Any other reply is logged and gives null.
                if (result.Contains("orderId"))
                {
                    orderinfo.price = d.price.ToString();
                    orderinfo.amount = d.volume.ToString();
                    orderinfo.order_id = d.orderId.ToString();
                    orderinfo.avg_price = d.averagePrice.ToString();
                    orderinfo.deal_amount = d.filledVolume.ToString();
                    // createdDate is converted through GetTime and stored as a string.
                    orderinfo.create_date = Convert.ToString(GetTime(d.createdDate.ToString()));
                    //Side "status":  0 未成交 1 部分成交 2 全部成交 -1 撤单成功 3撤单处理中
                    switch ((string)d.status.ToString())
                    {
                        case "open":
                            orderinfo.status = "0";//未成交
                            break;
                        case "partially-filled":
                            orderinfo.status = "1";//部分成交
                            break;
                        case "filled":
                            orderinfo.status = "2";//全部成交
                            break;
                        // "cancel" means a cancel is still in progress and maps to 3, which is
                        // distinct from "canceled" at -1.
                        case "cancel":
                            orderinfo.status = "3";// 撤单中
                            break;
                        case "canceled":
                            orderinfo.status = "-1";//撤单
                            break;
                        // An unknown status string leaves orderinfo.status unset by this method,
                        // and the model is still returned.
                        default:

                            break;
                    }
                    return orderinfo;
                }
                else
                {
                    //查询coinmex  订单失败
                    log.Info("coinmex_orderinfo:" + result.ToString());
                    return null;
                }

            }
            catch (Exception ex)
            {
                // A thrown error, such as a missing member on the dynamic object, also yields
                // null. Callers therefore cannot tell it apart from a rejected query.
                log.Debug("获取coinmex_orderinfo" + ex.Message);
                return null;
            }
        }

        
        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            // Created before the try so the catch block can fill and return the same object.
            CancelOrderModel cancelorder_result = new CancelOrderModel();

            try
            {
                string cancelorder_ret = coinmexapi.cancel(symbol, orderid);
                // An empty or null reply counts as success. Any non-empty text is treated as the
                // error and copied into error with result "false".
                if (string.IsNullOrEmpty(cancelorder_ret))
                {
                    cancelorder_result.result = "true";
                    cancelorder_result.order_id = orderid;
                    return cancelorder_result;
                }
                else
                {
                    cancelorder_result.result = "false";
                    cancelorder_result.error = cancelorder_ret;
                    return cancelorder_result;
                }
            }
            catch (Exception ex)
            {
                log.Debug("coinmex_cancel_order" + ex.Message);
                cancelorder_result.result = "false";
                cancelorder_result.error = ex.Message;
                return cancelorder_result;
            }
        }
    }
}
