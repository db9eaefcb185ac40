/*
 * Fetches one symbol's ticker from DigiFinex through DigiFinexapi.getTicker, parses the JSON reply
 * and maps its code through errorKey. Only a code whose errorKey entry is "成功" yields a filled
 * TickerModel. Unknown codes, other mapped codes and exceptions are logged and return null, so
 * callers must check for null.
 */
using System;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
namespace DraneTor
{
    /// <summary>
    /// digifinex的行情处理
    /// </summary>
    public partial class digifinexRestApi: IRestApi
    {
        #region 获取最新价格
        public Entity.TickerModel ticker(string symbol)
        {

            try
            {

                string htmlRepData = DigiFinexapi.getTicker(symbol);

                dynamic jsonDe = DynamicJson.Parse(htmlRepData);

                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(htmlRepData);

                Entity.TickerModel tm = new Entity.TickerModel();


                // A code missing from errorKey logs the whole parsed reply instead of a mapped
                // message.
                if (errorKey.ContainsKey(StrHelper.ToString(jsonDe.code)))
                {
                    if (errorKey[StrHelper.ToString(jsonDe.code)] == "成功")
                    {
                        // Prices are read from the ticker object under the same symbol string that
                        // was requested; a missing key or field throws and is handled by the catch
                        // below.
                        tm.buy = StrHelper.ToDouble(jsonDe.ticker[symbol].buy.ToString());
                        tm.sell = StrHelper.ToDouble(jsonDe.ticker[symbol].sell.ToString());
                        tm.last = StrHelper.ToDouble(jsonDe.ticker[symbol].last.ToString());
                        tm.high = StrHelper.ToDouble(jsonDe.ticker[symbol].high.ToString());
                        tm.low = StrHelper.ToDouble(jsonDe.ticker[symbol].low.ToString());
                        tm.vol = StrHelper.ToDouble(jsonDe.ticker[symbol].vol.ToString());
                        return tm;
                    }
                    else
                    {
                        log.Error("DigiFinexapi_ticker" + errorKey[StrHelper.ToString(jsonDe.code)]);
                        return null;
                    }
                }

                else
                {
                    log.Error("DigiFinexapi_ticker" + StrHelper.ToString(jsonDe));
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Request, parse and conversion failures all end here.
                log.Error("DigiFinexapi_ticker" + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
