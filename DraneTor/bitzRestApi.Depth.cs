/*
 * Fetches an order book for one symbol from the Bitz API and turns it into a DepthModel trimmed to
 * the requested number of levels per side. The raw JSON is parsed, its status code is checked
 * against the shared errorKey table, and the bid and ask arrays are converted into bidsmodel
 * entries. Every failure path logs where it applies and returns null rather than throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.IO.Compression;
using NLog;
using DraneTor.Common;
using DraneTor.Entity;
using Autofac;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BasicManage;
using System.Linq;

namespace DraneTor
{
    public partial class bitzRestApi: IRestApi
    {
        public DepthModel depth(string symbol,string site)
        {
            try
            {
                DepthModel cmm = new DepthModel();
                string DepthValues = "";
                DepthValues = Bitzapi.getDepth(symbol);
                // An empty response returns null without logging anything.
                if (DepthValues != "")
                {
                    var depthJson = DynamicJson.Parse(DepthValues);
                    // A status missing from errorKey is logged with the whole parsed response; a
                    // known status other than the success entry is logged with its mapped message.
                    if (errorKey.ContainsKey(StrHelper.ToString(depthJson.status)))
                    {
                        if (errorKey[StrHelper.ToString(depthJson.status)] == "成功")
                        {
                            List<bidsmodel> Bids = new List<bidsmodel>();
                            // site is the number of levels kept per side; non-numeric text throws
                            // here and ends in the catch below.
                            int count = Convert.ToInt32(site);
                            foreach (var x in depthJson.data.bids)
                            {
                                Bids.Add(new bidsmodel
                                {
                                    price = StrHelper.ToDecimal(x[0].ToString()),
                                    amount = StrHelper.ToDecimal(x[1].ToString()),
                                });
                            }
                            // Bids are sorted highest price first, so Take keeps the best bids:
                            // prices 10, 12, 11 with site "2" give 12, 11.
                            cmm.bids = Bids.OrderByDescending(s => s.price).Take(count).ToList();
                            List<bidsmodel> Asks = new List<bidsmodel>();
                            foreach (var x in depthJson.data.asks)
                            {
                                Asks.Add(new bidsmodel
                                {
                                    price = StrHelper.ToDecimal(x[0].ToString()),
                                    amount = StrHelper.ToDecimal(x[1].ToString()),
                                });
                            }
                            // Asks are sorted lowest price first, so the cheapest offers are kept.
                            cmm.asks = Asks.OrderBy(s => s.price).Take(count).ToList();
                            return cmm;
                        }
                        else
                        {
                            log.Error("Bitzapi_depth" + errorKey[StrHelper.ToString(depthJson.status)]);
                            return null;
                        }
                    }
                    else
                    {
                        log.Error("Bitzapi_depth" + StrHelper.ToString(depthJson));
                        return null;
                    }                  
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Errors from the fetch, parsing or conversion all end here, so callers only ever
                // see null on failure.
                log.Error("Coinexapi_depth:" + ex.Message);
                return null;
            }
        }
    }
}
