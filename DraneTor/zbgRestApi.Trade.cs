/*
 * Places an order on ZBG. It turns the caller's side string into the two codes that
 * ZBGapi.newOrder takes, sends the order, and reads the JSON reply into a TradeModel whose status
 * is "0" on success and "-1" on failure.
 */
using PrileDor.Component.Restapi.ZBG;
using System;
using DraneTor.Entity;
using NLog;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    public partial class zbgRestApi:IRestApi
    {
        public TradeModel trade(string symbol,string type,string price,string amount)
        {
            TradeModel t = new TradeModel();
            try
            {
                // The default "buy" is never overwritten for unknown types, so those orders go out
                // with an empty type code and wayType "buy".
                string wayType = "buy";
                switch(type)
                {
                    // Each of the four known types sends type "0". wayType "1" marks the buy sides
                    // and "0" marks the sell sides, so a market order is sent the same way as the
                    // limit order on its side.
                    case "buy":
                        type = "0";
                        wayType = "1";
                        break;
                    case "sell":
                        type = "0";
                        wayType = "0";
                        break;
                    case "buy_market":
                        type = "0";
                        wayType = "1";
                        break;
                    case "sell_market":
                        type = "0";
                        wayType = "0";
                        break;
                    default:
                        type = "";                       
                        break;
                }
                string result = ZBGapi.newOrder(symbol, type, wayType, price, amount);
                // An empty reply gives null rather than a failed TradeModel, so callers must check
                // for null.
                if (result == "")
                    return null;
                log.Info("ZBGapi_neworder:" + result);
                dynamic resultJson = DynamicJson.Parse(result);
                // Only resMsg.code "1" counts as accepted. On success, data holds the entrust id.
                if (resultJson.resMsg.code == "1")
                {
                    t.status = "0";
                    t.data = resultJson.datas.entrustId;
                }
                else
                {
                    // On rejection, the whole raw reply is kept so the exchange's message can be
                    // read.
                    t.status = "-1";
                    t.data = result.ToString();
                }                  
                               
                return t;
            }
            catch (Exception e)
            {
                // Network or parse errors are logged at Debug level only, and the caller gets
                // status "-1" with a fixed message.
                log.Debug("ZBGapi_neworder:" + e.Message);
                t.status = "-1";
                t.data = "下单异常！";
                return t;
            }
        }
    }
}
