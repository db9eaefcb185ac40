/*
 * Adapts a FatBtc REST client to IRestApi: SetKey replaces the fatbtcapi client, and ticker reads
 * the depth book through it and reduces the book to the top bid and top ask with their amounts.
 */
using NLog;
using PrileDor.Component.Restapi.FatBtc;
using DraneTor.Entity;
using DraneTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class FatbtcRestApi : IRestApi
    {
        /// <summary>
        /// This must be called before ticker. Until then fatbtcapi holds empty keys. extend1 is
        /// accepted but not used.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Each call builds a new client, which every later call then uses.
            this.fatbtcapi = new PrileDor.Component.Restapi.FatBtc.FatBtcRestApi(sec_key, api_key);
        }
        public TickerModel ticker(string symbol)
        {
            // Any failure below, including a parse error or an empty side of the book, lands in
            // the catch and yields null instead of a partial ticker.
            TickerModel o = new TickerModel();
            try
            {

                var result = this.fatbtcapi.getDepth(symbol);
                dynamic data = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(result);
                log.Error("FatBtc_ticker:" + result);
                List<bidsmodel> buylist = new List<bidsmodel>();
                var levels = Convert.ToInt32("20");
                // Each entry is read as [price, amount], index 0 then 1.
                foreach (var item in data.bids)
                {
                    buylist.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });

                }
                // Descending order puts the highest bid first, so bids 101, 103, 102 give 103 as
                // buy; an empty bid list makes bids[0] throw.
                var bids = buylist.OrderByDescending(s => s.price).Take(levels).ToList();
                o.buy = bids[0].price.ToString().ToDouble();
                o.buy_amount = bids[0].amount.ToString().ToDouble();

                List<bidsmodel> selllist = new List<bidsmodel>();
                foreach (var item in data.asks)
                {
                    selllist.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(item[0].ToString()),
                        amount = StrHelper.ToDecimal(item[1].ToString())
                    });

                }
                // Ascending order puts the lowest ask first, so asks 105, 104 give 104 as sell;
                // Take(levels) never changes the first element.
                var asks = selllist.OrderBy(s => s.price).Take(levels).ToList();
                o.sell = asks[0].price.ToString().ToDouble();
                o.sell_amount = asks[0].amount.ToString().ToDouble();
            }
            catch (Exception e)
            {
                log.Error("FatBtc_ticker:" + e.Message);
                // A null return is the only failure signal callers get.
                o = null;
            }
            return o;
        }
    
        public string difficulty()
        {
            return "";
        }

        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            // Kline data cannot be fetched through this adapter, so callers get an exception.
            throw new NotSupportedException();
        }
    }
}
