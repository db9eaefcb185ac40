/*
 * Adapts an order-book client to the IRestApi interface; SetKey must run before ticker, because it
 * creates the client that ticker calls. ticker fetches a symbol's depth book as JSON, sorts both
 * sides, and reports the best bid and best ask with their amounts. Any failure along the way is
 * logged and yields null.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using PrileDor.Component.Restapi.Coinw;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {


        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {


            // Each call replaces the client, so later ticker calls use the newest keys.
            coinwapi = new CoinwRestApi(sec_key, api_key);


        }

        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel model = new TickerModel();
              
                 var s=     coinwapi.getDepth(symbol);

                var json = DynamicJson.Parse(s);


                log.Error("CoinW_ticker:" + s);
               


                List<bidsmodel> bid = new List<bidsmodel>();
                var n = Convert.ToInt32("20");
                // Every bid entry must carry price and amount keys; a missing key throws and lands
                // in the catch.
                foreach (var item in json.data.bids)
                {
                    bid.Add(new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(item["price"].ToString()),

                        amount = StrHelper.ToDecimal(item["amount"].ToString())
                    });
                }
                // Sorting descending puts the highest bid first: bids 10.1, 10.3, 10.2 give buy
                // 10.3.
                bid = bid.OrderByDescending(b => b.price).Take(n).ToList();

                // An empty bids array makes bid[0] throw, which the catch turns into null.
                model.buy = StrHelper.ToDouble(bid[0].price.ToString());
                model.buy_amount = StrHelper.ToDouble(bid[0].amount.ToString());

                List<bidsmodel> ask = new List<bidsmodel>();


                foreach (var item in json.data.asks)
                {
                    ask.Add(new bidsmodel()
                    {
                        price = StrHelper.ToDecimal(item["price"].ToString()),

                        amount = StrHelper.ToDecimal(item["amount"].ToString())
                    });
                }
                // Ascending order puts the lowest ask first, so asks 5.2, 5.0 give sell 5.0.
                ask = ask.OrderBy(b => b.price).Take(n).ToList();
                model.sell = StrHelper.ToDouble(ask[0].price.ToString());
                model.sell_amount = StrHelper.ToDouble(ask[0].amount.ToString());


                return model;
            }
            catch (Exception w)
            {
                log.Error("CoinW_ticker:" + w.Message);
                // Callers must treat null as no quote.
                return null;
            }



        }

        public string difficulty()
        {
            return "";
        }

    }
}
