/*
 * Submits a Kucoin order and reports the outcome as a TradeModel. The type is reduced to a side,
 * Kucoinapi.newOrder's reply is parsed as JSON, and status "0" carries the order id while "-1"
 * carries the raw reply or a fixed error text.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.Kucoin;
using PrileDor.Component.Tools;
using DraneTor.Entity;
using NLog;
using System;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel orderInfo = new TradeModel();
            try
            {
                // "buy" and "buy_market" both become "BUY" (likewise for sell), so the market
                // suffix is dropped; any other value passes on unchanged.
                switch (type)
                {
                    case "buy":
                    case "buy_market":
                        type = "BUY";
                        break;
                    case "sell":
                    case "sell_market":
                        type = "SELL";
                        break;
                    default:
                        break;
                }
                string result = Kucoinapi.newOrder(symbol, type, price, amount);
                // An empty reply gives null rather than a TradeModel, so callers must check for
                // null as well as status.
                if (result == "")
                {
                    return null;
                }
                log.Info("Kucoin_neworder:" + result);
                var json = DynamicJson.Parse(result);
                if (json.success.ToString().ToLower() == "true")
                {
                    orderInfo.status = "0";
                    orderInfo.data = json.data.orderOid.ToString();
                }
                else
                {
                    orderInfo.status = "-1";
                    orderInfo.data = result.ToString();
                }
                return orderInfo;
            }
            catch (Exception err)
            {
                // Any exception, such as a success reply lacking data.orderOid, is logged at Debug
                // and reported as status "-1".
                log.Debug("Kucoin_neworder:" + err.Message);
                orderInfo.status = "-1";
                orderInfo.data = "下单异常！";
                return orderInfo;
            }
        }
    }
}
