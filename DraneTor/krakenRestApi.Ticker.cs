/*
 * Builds a ticker for a Kraken symbol by requesting ten levels of order-book depth, parsing the
 * JSON reply and copying the first collected bid and ask into a TickerModel. Any API error or
 * exception is logged and produces a null result.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        public TickerModel ticker(string symbol)
        {
            // Any exception is caught below and yields null instead of propagating, including an
            // index error when no bids or asks came back.
            try
            {
                TickerModel tick = new TickerModel();
                var str = Krakenapi.getDepth(symbol, "10");
                dynamic myjson = DynamicJson.Parse(str);
                // Only an error array whose string form is exactly "[]" counts as success.
                if (myjson.error.ToString() == "[]")
                {
                    //用内存计算
                    List<bidsmodel> mylistbidall = new List<bidsmodel>();
                    int count = Convert.ToInt32("10");
                    // Bids from every entry under result are merged into one list. Each level's
                    // first element is read as price and its second as amount.
                    foreach (var pp in myjson.result)
                    {
                        foreach (var ss in pp.Value.bids)
                        {
                            mylistbidall.Add(new bidsmodel { price = StrHelper.ToDecimal(ss[0]), amount = StrHelper.ToDecimal(ss[1]) });
                        }
                    }
                    mylistbidall.OrderByDescending(s => s.price).Take(count).ToList();

                    //用内存计算
                    List<bidsmodel> mylistaskall = new List<bidsmodel>();
                    foreach (var pp in myjson.result)
                    {
                        foreach (var ss in pp.Value.asks)
                        {
                            mylistaskall.Add(new bidsmodel { price = StrHelper.ToDecimal(ss[0]), amount = StrHelper.ToDecimal(ss[1]) });
                        }
                    }
                    mylistaskall.OrderBy(s => s.price).Take(count).ToList();

                    // Index 0 is the first bid in the order it was collected from the reply.
                    tick.buy = mylistbidall[0].price.ToString().ToDouble();
                    tick.buy_amount = mylistbidall[0].amount.ToString().ToDouble();

                    // Index 0 is the first ask in the order it was collected; an empty list throws
                    // here and ends in the catch.
                    tick.sell = mylistaskall[0].price.ToString().ToDouble();
                    tick.sell_amount = mylistaskall[0].amount.ToString().ToDouble();
                    return tick;
                }
                else
                {
                    // The raw reply is logged so the API's error text is kept.
                    log.Error("Krakenapi_ticker" + str);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("Krakenapi_ticker" + ex.Message);
                return null;
            }
        }
    }
}
