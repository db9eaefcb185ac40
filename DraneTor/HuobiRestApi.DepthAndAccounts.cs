/*
 * Fetches an order book and an account id by parsing JSON returned by the huobirest client. depth
 * copies bids and asks into a DepthModel only when status is "ok", returns an empty model
 * otherwise, and returns null on any exception. AllAccount returns the first account's id as text,
 * or "" on a non-ok status or an exception, logging the exception's message.
 */
using System;
using PrileDor.Component.Restapi.HuoBi;
using PrileDor.Component.Tools;
using Newtonsoft.Json;
using DraneTor.Entity;
using NLog;

namespace DraneTor
{
    public partial class HuobiRestApi : IRestApi
    {
        public DepthModel depth(string symbol,string site)
        {
            try
            {

           

                var result = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(huobirest.depth(symbol,"step1"));


                // The lists are created up front so a non-ok status still returns a model whose
                // bids and asks are empty rather than null.
                DepthModel de = new DepthModel { bids = new System.Collections.Generic.List<bidsmodel>(), asks = new System.Collections.Generic.List<bidsmodel>() };
              
                    if (result.status == "ok")
                    {

                        // The book is under tick. Each entry is treated as a [price, amount] pair.
                        foreach (var item in result.tick.bids)
                        {
                            var dt = new bidsmodel();
                            // Any exception from these conversions reaches the catch, so the whole
                            // book becomes null rather than partial.
                            dt.price = (decimal)item[0];
                            dt.amount = (decimal)item[1];
                            de.bids.Add(dt);
                        }
                        foreach (var item in result.tick.asks)
                        {
                            var dt = new bidsmodel();
                            dt.price = (decimal)item[0];
                            dt.amount = (decimal)item[1];
                            de.asks.Add(dt);
                        }

                       
                    }
                    return de;
                
            }
            catch (Exception ex)
            {

                // Callers must tell null (an exception) apart from an empty model (a non-ok
                // status).
                return null;
            }
          
        }

        public string AllAccount()
        {

            try
            {
                var result = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(huobirest.GetAllAccount());
              
              
                if (result.status == "ok")
                {

                    // Only the first account in data is used.
                    return result.data[0].id.ToString();
                   
                }
                // An empty string stands for failure on both a non-ok status and an exception.
                return "";
            }
            catch (Exception ex)
            {
                log.Debug("AllAccount:" + ex.Message);
                return "";
            }
           
        }
    }
}
