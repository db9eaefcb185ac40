/*
 * Places a DigiFinex order and turns the reply into a TradeModel. The order type is reduced to
 * "buy" or "sell", the reply is logged and parsed, and its code is looked up in errorKey to give
 * status "0" with the order id or "-1" with a message.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.DigiFinex;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // Market variants send the same side as limit orders, so "buy_market" and "buy"
                // are identical here; any other type sends an empty type.
                switch (type)
                {
                    case "buy":
                        type = "buy";
                        break;
                    case "sell":
                        type = "sell";
                        break;
                    case "buy_market":
                        type = "buy";
                        break;
                    case "sell_market":
                        type = "sell";
                        break;
                    default:
                        type = "";
                        break;
                }
                string result = DigiFinexapi.newOrder(symbol, type, price, amount);
                // An empty reply returns null instead of a model, so callers must check for null
                // as well as status.
                if (result == "")
                {
                    return null;
                }
                log.Info("DigiFinex_neworder:" + result);
                dynamic json = DynamicJson.Parse(result);
                if (errorKey.ContainsKey(StrHelper.ToString(json.code)))
                {
                    if (errorKey[StrHelper.ToString(json.code)] == "成功")
                    {
                        model.status = "0";
                        model.data = json.order_id.ToString();
                    }
                    else
                    {
                        model.status = "-1";
                        model.data = errorKey[StrHelper.ToString(json.code)];
                    }
                }
                else
                {
                    // A code missing from errorKey puts the whole raw reply in data.
                    model.status = "-1";
                    model.data = result.ToString();
                }
                return model;
            }
            catch (Exception ex)
            {
                // Any exception gives status "-1" with a fixed message.
                log.Debug("DigiFinex_neworder:" + ex.Message);
                model.status = "-1";
                model.data = "下单异常！";
                return model;
            }
        }
    }
}
