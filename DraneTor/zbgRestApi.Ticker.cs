/*
 * Builds a best-bid/best-ask ticker for a symbol from the ZBG order-book depth response. The raw
 * JSON is parsed into price/amount pairs, bids are sorted highest first and asks lowest first, and
 * the top entry of each fills the model. A response code other than "1", or any exception, is
 * logged and yields null.
 */
using PrileDor.Component.Restapi.ZBG;
using NLog;
using DraneTor.Common;
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel mod = new TickerModel();

                string result = ZBGapi.getDepth(symbol);
                dynamic result_json = DynamicJson.Parse(result);
                // Only code "1" counts as success; otherwise the raw response text is logged.
                if (result_json.resMsg.code == "1" )
                {
                    List<bidsmodel> buy = new List<bidsmodel>();


                    Int32 buycount = Convert.ToInt32("10");
                    foreach (var data in result_json.datas.bids)
                    {

                        buy.Add(new bidsmodel() { price = StrHelper.ToDecimal(data[0]), amount = StrHelper.ToDecimal(data[1]) });
                    }
                    // Sorting descending puts the highest bid first: bids 5.1, 5.3, 5.2 give
                    // buy[0] with price 5.3.
                    buy = buy.OrderByDescending(s => s.price).Take(buycount).ToList();

                    List<bidsmodel> sell = new List<bidsmodel>();

                    // With no bids, this indexing throws and the catch below returns null.
                    mod.buy = StrHelper.ToDouble(buy[0].price.ToString());
                    mod.buy_amount = StrHelper.ToDouble(buy[0].amount.ToString());

                    foreach (var data in result_json.datas.asks)
                    {
                        sell.Add(new bidsmodel() { price =StrHelper.ToDecimal (data[0]), amount =StrHelper.ToDecimal (data[1]) });
                    }
                    // Ascending order puts the lowest ask first.
                    sell = sell.OrderBy(s=>s.price).Take(buycount).ToList();

                    mod.sell = StrHelper.ToDouble(sell[0].price.ToString());
                    mod.sell_amount = StrHelper.ToDouble(sell[0].amount.ToString());

                    return mod;
                }
                else
                {
                    log.Error("ZBGapi_ticker" + result);

                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("ZBGapi_ticker" + ex.Message);

                return null;

            }
        }
    }
}
