/*
 * Places a buy or sell order through dragapi and turns the exchange's JSON reply into a
 * TradeModel. The caller's order kind is first split into a limit or market type and a buy or sell
 * direction. The direction picks which dragapi call is made. Success gives status "0" with the
 * order id. A rejected order gives status "-1" with a message. Any exception gives "-1" with a
 * fixed failure text.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.DragonEx;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.Linq;

namespace DraneTor
{
    /// <summary>
    /// 狄龙交易所接口
    /// </summary>
    public partial class DragonexApi:IRestApi
    {
        /// <summary>
        /// 下单接口
        /// </summary>
        /// <param name="symbol">货币对</param>
        /// <param name="type">买卖交易方式</param>
        /// <param name="price">下单价格</param>
        /// <param name="amount">下单数量</param>
        /// <returns>成功失败的商定信息</returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel tradeModel = new TradeModel();
            try
            {
                // Each accepted case below sets direction explicitly, so this default only stands
                // until the switch runs.
                string direction = "buy";
                //处理市价交易
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        direction = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        direction = "sell";
                        break;
                    case "buy_market":
                        type = "market";
                        direction = "buy";
                        break;
                    case "sell_market":
                        type = "market";
                        direction = "sell";
                        break;
                    // An unknown kind sends no order; the catch below returns the failure.
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }
                string order = "";
                //下单买
                if (direction.Equals("buy"))
                {
                    // Both the buy and the sell call receive the same symbol, price and amount;
                    // only the direction decides which one is made.
                    order = dragapi.buyOrder(symbol, price, amount);
                }
                else//下单卖
                {
                    order = dragapi.sellOrder(symbol, price, amount);
                }
                log.Info("ibank_neworder:" + order);
                // Any exception while parsing or reading this reply is caught below and reported
                // as the generic failure.
                dynamic orderJson = DynamicJson.Parse(order);
                //添加下单返回的订单数据和状态值
                if (StrHelper.ToString(orderJson.ok).ToLower() == "true")
                {
                    tradeModel.status = "0";
                    tradeModel.data = orderJson.data.order_id.ToString();
                }
                else
                {
                    //下单调用失败
                    tradeModel.status = "-1";
                    //错误码
                    if (errorKey.Contains(orderJson.code.ToString()))
                    {
                        tradeModel.data = errorKey[orderJson.code.ToString()].ToString();
                    }
                    else
                    {
                        tradeModel.data = orderJson.msg.ToString();
                    }

                }
                return tradeModel;
            }
            catch (Exception e)
            {
                //出现其他错误,如参数为空
                log.Debug("ibank trade:" + e.Message);
                // The exception's message is only logged at Debug, so callers always see this
                // fixed text instead.
                tradeModel.status = "-1";
                tradeModel.data = "下单异常！";
                return tradeModel;
            }
           
        }

    }
}
