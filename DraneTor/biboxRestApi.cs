/*
 * Builds a BiBox REST client from API keys and reads the best bid and ask from its order book.
 * SetKey must run before ticker, because ticker calls the client that SetKey stores. ticker asks
 * for ten depth levels, sorts each side, and returns the top price and amount of each side, or
 * null after logging on any failure.
 */
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.BiBox;
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.Entity;
using NLog;
using DraneTor.Common;

namespace DraneTor
{
    public partial class biboxRestApi : IRestApi
    {
        /// <summary>
        /// Each call replaces the stored client, so later ticker calls use the newest keys.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            BiBoxapi = new BiBoxRestApi(sec_key, api_key, extend1);
        }

        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel returnvalue = new TickerModel();

                var response = BiBoxapi.getDepth(symbol, "10");
                dynamic json = DynamicJson.Parse(response);

                // Errors are found by a substring match on the raw text; JSON that fails to parse
                // above is caught below instead.
                if (!response.Contains("error"))
                {
                    List<bidsmodel> deep = new List<bidsmodel>();
                    int depth = Convert.ToInt32("10");
                    //FIRST-买
                    foreach (var tt in json.result.bids)
                    {
                        deep.Add(new bidsmodel
                        {
                            price = StrHelper.ToDecimal(tt.price),
                            amount = StrHelper.ToDecimal(tt.volume)
                        });
                    }
                    // Sorting bids high to low puts the best bid first: bids 5.1 and 5.3 give buy
                    // 5.3.
                    deep = deep.OrderByDescending(s => s.price).Take(depth).ToList();

                    List<bidsmodel> sell_deep = new List<bidsmodel>();
                    // An empty bids list throws here, and the catch turns that into null.
                    returnvalue.buy = deep[0].price.ToString().ToDouble();
                    returnvalue.buy_amount = deep[0].amount.ToString().ToDouble();
                    //SECOND-卖
                    foreach (var tt in json.result.asks)
                    {
                        sell_deep.Add(new bidsmodel
                        {
                            price = StrHelper.ToDecimal(tt.price),
                            amount = StrHelper.ToDecimal(tt.volume)
                        });
                    }
                    // Asks are sorted low to high, so the lowest ask becomes sell.
                    sell_deep = sell_deep.OrderBy(s => s.price).Take(depth).ToList();

                    returnvalue.sell = sell_deep[0].price.ToString().ToDouble();
                    returnvalue.sell_amount = sell_deep[0].amount.ToString().ToDouble();
                    return returnvalue;
                }
                else
                {
                    log.Error("BiBoxapi_ticker" + response);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Callers must handle null, which covers both API errors and exceptions.
                log.Error("BiBoxapi_ticker" + ex.Message);
                return null;
            }
        }
    }
}
