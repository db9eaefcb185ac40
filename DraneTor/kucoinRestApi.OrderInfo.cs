/*
 * Looks up an order by id, first as a buy order and, if the exchange reports success but returns
 * no data, again as a sell order, mapping the JSON reply into an OrderInfoModel. Status is derived
 * from the pending and dealt amounts. Null is returned for an empty reply, an unsuccessful reply,
 * an order found on neither side, or any exception.
 */
using DraneTor.Entity;
using System;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                // One model serves both lookups; it is filled and returned only by whichever side
                // finds data.
                OrderInfoModel re = new OrderInfoModel();
                #region 买单
                string info = Kucoinapi.queryOrderId(symbol, "BUY", orderid);
                if (info == "")
                {
                    return null;
                }
                log.Info("Kucoin_orderinfo:" + info);
                dynamic obj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(info);

                // Success is compared as lowercase text. An unsuccessful buy reply returns null
                // straight away, so the sell query is never tried.
                if (obj.success.ToString().ToLower() == "true")
                {
                    // Empty data falls through to the sell query instead of returning.
                    if (!string.IsNullOrEmpty(Common.StrHelper.ToString(obj.data)))
                    {
                        re.price = obj.data.orderPrice.ToString();
                        re.order_id = obj.data.orderOid.ToString();
                        re.avg_price = obj.data.dealPriceAverage.ToString();
                        re.deal_amount = obj.data.dealAmount.ToString();
                        re.create_date = Convert.ToString(GetTime(obj.data.createdAt.ToString()));
                        // The comparisons are on text, so only the exact string "0" counts as
                        // zero. For example, pending "0" gives status "2"; pending "3" with dealt
                        // "0" gives "0"; pending "1" with dealt "2" gives "1".
                        if (obj.data.pendingAmount.ToString() == "0")
                            re.status = "2";
                        else if (re.deal_amount == "0")
                            re.status = "0";
                        else
                        if (re.deal_amount != "0" && obj.data.pendingAmount.ToString() != "0")
                            re.status = "1";
                        return re;
                    }
                }
                else
                {
                    log.Info("Kucoin_orderinfo:" + info.ToString());
                    return null;
                }
                #endregion
                #region 卖单
                info = Kucoinapi.queryOrderId(symbol, "SELL", orderid);
                if (info == "")
                {
                    return null;
                }
                log.Info("Kucoin_orderinfo:" + info);
                obj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(info);

                if (obj.success.ToString().ToLower() == "true")
                {
                    if (!string.IsNullOrEmpty(Common.StrHelper.ToString(obj.data)))
                    {
                        // Unlike the buy side, price and average price are passed through
                        // ToDecimal before being stored as text.
                        re.price = Common.StrHelper.ToDecimal(obj.data.orderPrice.ToString()).ToString();
                        re.order_id = obj.data.orderOid.ToString();
                        re.avg_price = Common.StrHelper.ToDecimal(obj.data.dealPriceAverage.ToString()).ToString();
                        re.deal_amount = obj.data.dealAmount.ToString();
                        re.create_date = Convert.ToString(GetTime(obj.data.createdAt.ToString()));
                        if (obj.data.pendingAmount.ToString() == "0")
                            re.status = "2";
                        else if (re.deal_amount == "0")
                            re.status = "0";
                        else
                        if (re.deal_amount != "0" && obj.data.pendingAmount.ToString() != "0")
                            re.status = "1";
                        return re;
                    }
                }
                else
                {
                    log.Info("Kucoin_orderinfo:" + info.ToString());
                    return null;
                }
                #endregion
                // Reached when both queries succeeded but neither carried order data.
                log.Info("Kucoin_orderinfo:没有找到此ID" + orderid);
                return null;
            }
            catch (Exception ex)
            {
                // Every exception ends here and yields null, so callers cannot tell a failure from
                // an order that was not found.
                log.Debug("Kucoin_orderinfo:" + ex.Message);
                return null;
            }

        }
    }
}
