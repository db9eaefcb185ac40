/*
 * Builds a ticker holding the best bid and best ask, with their amounts, from an order book
 * fetched for the symbol at depth "10". The JSON reply is parsed dynamically and its success flag
 * checked before the bids and asks are read. Any failed reply or thrown exception is logged and
 * yields null instead of a model.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;

namespace DraneTor
{
      public partial class cobinhoodRestApi : IRestApi
      {
            public TickerModel ticker(string symbol)
            {
                  TickerModel tickerModel;
                  try
                  {
                        TickerModel model = new TickerModel();
                        string str = Cobinhoodapi.getDepth(symbol, "10");
                        dynamic obj = DynamicJson.Parse(str);
                        // The flag is compared as lower-cased text, so a boolean true and a string
                        // "True" both pass.
                        if (obj.success.ToString().ToLower() == "true")
                        {
                              List<bidsmodel> bidsmodels = new List<bidsmodel>();
                              // This limit is parsed from the same "10" passed as the requested
                              // depth.
                              int num = Convert.ToInt32("10");
                              foreach (dynamic row in obj.result.orderbook.bids)
                              {
                                    bidsmodel bid = new bidsmodel();
                                    // Each order book entry is an array holding the price at index
                                    // 0, the order count at 1 and the amount at index 2.
                                    bid.price = Convert.ToDecimal(StrHelper.ToDecimal(row[0]));
                                    bid.amount = Convert.ToDecimal(StrHelper.ToDecimal(row[2]));
                                    bidsmodels.Add(bid);
                              }
                              // Sorting descending puts the highest bid first, e.g. prices 0.5,
                              // 0.7, 0.6 become 0.7, 0.6, 0.5, so buy becomes 0.7.
                              bidsmodels = bidsmodels.OrderByDescending(s => s.price).Take(num).ToList();
                              List<bidsmodel> asks = new List<bidsmodel>();
                              // With no bids, index 0 throws, and the catch below turns that into
                              // a null result.
                              model.buy = StrHelper.ToDouble(bidsmodels[0].price.ToString());
                              model.buy_amount = StrHelper.ToDouble(bidsmodels[0].amount.ToString());
                              foreach (dynamic row in obj.result.orderbook.asks)
                              {
                                    bidsmodel ask = new bidsmodel();
                                    ask.price = Convert.ToDecimal(StrHelper.ToDecimal(row[0]));
                                    ask.amount = Convert.ToDecimal(StrHelper.ToDecimal(row[2]));
                                    asks.Add(ask);
                              }
                              // Ascending order makes asks[0] the lowest ask, which becomes the
                              // sell price; an empty ask list throws here and ends in the catch.
                              asks = asks.OrderBy(s => s.price).Take(num).ToList();
                              model.sell = StrHelper.ToDouble(asks[0].price.ToString());
                              model.sell_amount = StrHelper.ToDouble(asks[0].amount.ToString());
                              tickerModel = model;
                        }
                        else
                        {
                              // The whole raw response is logged so the failing reply can be
                              // inspected.
                              log.Error(string.Concat("Cobinhoodapi_ticker", str));
                              tickerModel = null;
                        }
                  }
                  catch (Exception exception)
                  {
                        log.Error(string.Concat("Cobinhoodapi_ticker", exception.Message));
                        tickerModel = null;
                  }
                  return tickerModel;
            }
      }
}
