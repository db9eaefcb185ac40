/*
 * Builds a best-bid/best-ask ticker for a symbol from the exchange's order-book depth. The depth
 * response is parsed as dynamic JSON. Buy levels are sorted by price descending and ask levels
 * ascending, so index 0 of each list holds the top of the book. An empty response, a non-zero code
 * or any exception yields null; the latter two are logged.
 */
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        #region 获取全部交易信息
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel ret = new TickerModel();
                string apiContent = cointigerapi.getDepth(symbol, "step0");//获取交易信息
                // A null or empty response returns null without logging anything.
                if (!string.IsNullOrEmpty(apiContent))
                {
                    dynamic jarr = DynamicJson.Parse(apiContent);//获取交易成功后，结果进行转换
                    if (StrHelper.ToString(jarr.code) == "0") //code为0代表请求成功
                    {
                        List<bidsmodel> buys = new List<bidsmodel>();//用于临时保存买方信息
                        int qty = Convert.ToInt32("20");//前20条
                        // Each level is a [price, amount] pair, read by position.
                        foreach (var item in jarr.data.depth_data.tick.buys)//保存买方信息
                        {
                            buys.Add(new bidsmodel()
                            {
                                price = StrHelper.ToDecimal(item[0].ToString()),
                                amount = StrHelper.ToDecimal(item[1].ToString())
                            });
                        }
                        // Sorting descending puts the highest bid first; bids 99.5 and 100.1
                        // become [100.1, 99.5], so buy is 100.1. With no bid levels, buys[0]
                        // throws and the catch returns null.
                        buys = buys.OrderByDescending(s => s.price).Take(qty).ToList();//为buys排序后，保存buys的前20条

                        //=======获取上面保存信息中的最高价格＝=========
                        ret.buy = StrHelper.ToDouble(buys[0].price.ToString());
                        ret.buy_amount = StrHelper.ToDouble(buys[0].amount.ToString()); ;

                        //======卖方=======
                        List<bidsmodel> sells = new List<bidsmodel>();

                        foreach (var item in jarr.data.depth_data.tick.asks)
                        {
                            sells.Add(new bidsmodel()
                            {
                                price = StrHelper.ToDecimal(item[0].ToString()),
                                amount = StrHelper.ToDecimal(item[1].ToString())
                            });
                        }

                        // Ascending order makes the lowest ask the first entry; an empty ask list
                        // throws at sells[0] and ends in the catch.
                        sells = sells.OrderBy(s => s.price).Take(qty).ToList();

                        ret.sell = StrHelper.ToDouble(sells[0].price.ToString());
                        ret.sell_amount = StrHelper.ToDouble(sells[0].amount.ToString());

                        return ret;
                    }
                    else
                    {
                        log.Error("cointiger_ticker:" + apiContent);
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
                // Only the message is logged, so the stack trace is not recorded.
                log.Error("cointiger_ticker:" + ex.Message);
                return null;
            }
        }
        #endregion

    }
}
