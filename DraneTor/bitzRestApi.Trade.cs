/*
 * Converts a caller's order type into the exchange's side and order-type fields, sends the order
 * through Bitzapi.newOrder, and turns the JSON reply into a TradeModel. The reply's status is
 * looked up in errorKey. Only a status mapped to "成功" gives status "0" with the new order id. Any
 * other outcome gives "-1" with the mapped text or the raw reply. An empty reply returns null, and
 * any exception, including an unknown type, returns "-1" with a fixed message.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.BitZ;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;

namespace DraneTor
{
    public partial class bitzRestApi : IRestApi
    {
        #region 委托下单
        /// <summary>
        /// 委托下单
        /// </summary>
        /// <param name="symbol">交易货币</param>
        /// <param name="type">类型</param>
        /// <param name="price">价格</param>
        /// <param name="amount">数量</param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel result = new TradeModel();
            try
            {
                // The side starts at "1" (buy); a type not matched below throws and sends nothing.
                string side = "1";//交易方向，1买,2卖
                //（market：市价交易，limit：限价交易）
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        side = "1";
                        break;
                    case "sell":
                        type = "limit";
                        side = "2";
                        break;
                    // buy_market sends price times amount as the amount, so price 2.5 and amount 4
                    // send 10, while sell_market keeps the given amount.
                    case "buy_market":
                        type = "market";
                        side = "1";
                        // A market buy spends a quote total: price times amount.
                        amount = (StrHelper.ToDecimal(price) * StrHelper.ToDecimal(amount)).ToString();
                        break;
                    case "sell_market":
                        type = "market";
                        side = "2";
                        break;
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }
                string msg = Bitzapi.newOrder(symbol, side, price, amount, type);
                // An empty reply returns null rather than a TradeModel, so callers must check for
                // null before reading status.
                if (msg == "")
                    return null;
                log.Info("ibank_neworder:" + msg);
                // The reply is read dynamically, so a missing status or data.id throws and ends in
                // the catch block.
                dynamic p = DynamicJson.Parse(msg);

                if (errorKey.ContainsKey(StrHelper.ToString(p.status)))
                {
                    // Success needs the status listed in errorKey and mapped to "成功"; only then
                    // is data the new order id.
                    if (errorKey[StrHelper.ToString(p.status)] == "成功") {
                        result.status = "0";
                        result.data = p.data.id.ToString();
                    }
                    else
                    {
                        result.status = "-1";
                        result.data = errorKey[StrHelper.ToString(p.status)];
                    }
                }
                else
                {
                    // A status absent from errorKey returns the whole raw reply as data.
                    result.status = "-1";
                    result.data = msg.ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                // The exception message reaches only the debug log, and callers see the fixed
                // text.
                log.Debug("bitz trade:" + ex.Message);
                result.status = "-1";
                result.data = "下单异常！";
                return result;
            }
        }
        #endregion
    }
}
