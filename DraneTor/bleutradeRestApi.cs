/*
 * Turns a raw order-book (depth) response into a ticker holding the best bid and best ask with
 * their amounts. SetKey must run first, because it builds the client that ticker calls for the
 * depth data. An unsuccessful response or any exception is logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Entity;
using DraneTor.Common;

namespace DraneTor
{
    /// <summary>
    /// Adapter from the bleutrade order book to a TickerModel.
    /// </summary>
    public partial class bleutradeRestApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Replaces any earlier client, so later ticker calls use the newest keys.
            bleuTradeapi = new PrileDor.Component.Restapi.BleuTrade.BleuTradeRestApi(sec_key, api_key, extend1);
        }
        public TickerModel ticker(string symbol)
        {
            try
            {
                var ticker = new TickerModel();

                var tickerRet = bleuTradeapi.getDepth(symbol);
                dynamic jRetobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(tickerRet);
                // The success flag is compared as lower-cased text, so "True" and "true" both
                // pass.
                if (jRetobj.success.ToString().ToLower() == "true")
                {


                    List<bidsmodel> buyList = new List<bidsmodel>();
                    int Row = Convert.ToInt32("10");

                    foreach (dynamic item in jRetobj.result.buy)
                    {
                        buyList.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(item.Rate),
                            amount = StrHelper.ToDecimal(item.Quantity)
                        });
                    }
                    // Descending order puts the highest bid first: rates 0.5, 0.7, 0.6 give
                    // buyList[0].price 0.7. Only that first entry is read.
                    buyList = buyList.OrderByDescending(s => s.price).Take(Row).ToList();

                    List<bidsmodel> sellList = new List<bidsmodel>();
                    // An empty buy side makes index 0 throw, which the catch turns into null.
                    ticker.buy = StrHelper.ToDouble(buyList[0].price.ToString());
                    ticker.buy_amount = StrHelper.ToDouble(buyList[0].amount.ToString());

                    foreach (dynamic item in jRetobj.result.sell)
                    {
                        sellList.Add(new bidsmodel()
                        {
                            price = StrHelper.ToDecimal(item.Rate),
                            amount = StrHelper.ToDecimal(item.Quantity)
                        });
                    }
                    // Ascending order puts the lowest ask first.
                    sellList = sellList.OrderBy(s => s.price).Take(Row).ToList();
                    ticker.sell = StrHelper.ToDouble(sellList[0].price.ToString());
                    ticker.sell_amount = StrHelper.ToDouble(sellList[0].amount.ToString());
                    return ticker;
                }
                else
                {
                    // The raw response text is logged to show why it was rejected.
                    log.Error("bleuTradeapi_ticker" + tickerRet);
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("bleuTradeapi_ticker" + ex.Message);
                return null;
            }
        }
    }
}
