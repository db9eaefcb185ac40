/*
 * Places an order through the apiClient and turns the outcome into a TradeModel: status "0" with
 * the order id, or "-1" with an error text. Every path, including failed number conversion,
 * request or parsing, returns a model instead of throwing.
 */
using PrileDor.Component.Restapi.Bitforex;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using NLog;
using System;

using System.Runtime.CompilerServices;

namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi
    {
        public TradeModel trade(string symbol, string type, string price,string amount)
        {
            TradeModel model = new TradeModel();
            try
            {
                // Any type containing "buy" is sent as side 1 and one containing "sell" as side 2;
                // any other type places no order.
                if (type.Contains("buy"))
                {
                    type = "1";
                }
                else if (type.Contains("sell"))
                {
                    type = "2";
                }
                else
                {
                    // The catch below turns this into status "-1" carrying this message.
                    throw new ArgumentException("unknown order type: " + type);
                }

                string result = apiClient.createOrder(symbol, Convert.ToDouble(price), Convert.ToDouble(amount), Convert.ToInt32(type));
                log.Info("BitforexApi下单:" + result);
                // An empty response is reported as a failed request before any JSON parsing.
                if (result == "")
                {
                    model.status = "-1";
                    model.data = "下单请求失败！";
                    return model;
                }
                dynamic resultModel = DynamicJson.Parse(result);
                // The success flag selects which field is read: data.orderId or message.
                if (resultModel.success)
                {
                    model.status = "0";
                    model.data = resultModel.data.orderId.ToString();
                }
                else
                {
                    model.status = "-1";
                    model.data = resultModel.message.ToString();
                }
                return model;
            }
            catch (Exception e)
            {
                log.Error("BitforexApi_trade"+e.Message);
                model.status = "-1";
                model.data =  e.Message;
                return model;
            }
        }
    }
}
