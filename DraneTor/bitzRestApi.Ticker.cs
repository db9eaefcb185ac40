/*
 * Fetches one symbol's ticker through Bitzapi, parses the JSON reply dynamically, and copies its
 * bid, ask, last, high, low and volume fields into a TickerModel. The reply's status is looked up
 * in the shared errorKey table. Only an entry whose text is "成功" yields a model; every other
 * outcome is logged and returns null.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;

namespace DraneTor
{
    public partial class bitzRestApi : IRestApi
    {
       
        public TickerModel ticker(string symbol)

        {
            try
            {
                //symbol < string =三要参数中的一个 > ticker/btc_usdt

                TickerModel tickerModel = new TickerModel();

                string json = Bitzapi.getTicker(symbol);


                dynamic jObject = DynamicJson.Parse(json);
               
                // A status code missing from errorKey skips this block, and the whole reply is
                // logged instead.
                if (errorKey.ContainsKey(StrHelper.ToString(jObject.status)))
                {
                    if (errorKey[StrHelper.ToString(jObject.status)] == "成功")
                    {
                        tickerModel.buy = StrHelper.ToDouble(jObject.data.bidPrice);
                        tickerModel.buy_amount = StrHelper.ToDouble(jObject.data.bidQty);
                        tickerModel.sell = StrHelper.ToDouble(jObject.data.askPrice);
                        tickerModel.sell_amount = StrHelper.ToDouble(jObject.data.askQty);
                        tickerModel.last = StrHelper.ToDouble(jObject.data.now);
                        tickerModel.high = StrHelper.ToDouble(jObject.data.high);
                        tickerModel.low = StrHelper.ToDouble(jObject.data.low);
                        tickerModel.vol = StrHelper.ToDouble(jObject.data.volume);
                        return tickerModel;
                    }
                    else
                    {
                        log.Error("Bitzapi_ticker" + errorKey[StrHelper.ToString(jObject.status)]);
                        return null;
                    }
                       
                    
                }

                log.Error("Bitzapi_ticker" + StrHelper.ToString(jObject));
                
                return null;
            }
            catch (Exception e)
            {

                // Any exception thrown by the fetch, the parse or the field mapping ends here, so
                // callers get null rather than an exception.
                log.Error("Bitzapi_ticker" + e.Message);
                return null;
            }
            
        }
    }
}
