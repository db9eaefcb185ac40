/*
 * Adapts a DragonEx REST client to the IRestApi interface. SetKey must run first, since it creates
 * the dragapi client that ticker calls and refills the errorKey table that maps exchange result
 * codes to Chinese messages. ticker turns the order-book depth into a TickerModel holding the best
 * bid and the best ask. orderlist is not supported, and difficulty returns an empty string.
 */
using Autofac;
using PrileDor.Component.Restapi.DragonEx;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Replaces any earlier client, so calling SetKey again switches credentials; extend1
            // is not used.
            dragapi = new DragonExRestApi(sec_key, api_key);
            // Clearing first lets SetKey run again without the codes already being present in the
            // table.
            errorKey.Clear();
            errorKey.Add("1", "ok");
            errorKey.Add("2", "超时");
            errorKey.Add("3", "网络错误");
            errorKey.Add("4", "数据库错误");
            errorKey.Add("5", "缓存错误");
            errorKey.Add("6", "服务器错误");
            errorKey.Add("7", "无内容");
            errorKey.Add("8", "参数错误");
            errorKey.Add("9001", "密钥已存在");
            errorKey.Add("9002", "密钥不存在");
            errorKey.Add("9003", "密钥无效");
            errorKey.Add("9004", "签名错误");
            errorKey.Add("9005", "无效token");
            errorKey.Add("9006", "token过期");
            errorKey.Add("9007", "用户凭据无效");
            errorKey.Add("9008", "操作过于频繁");
            errorKey.Add("9009", "IP被禁用");
            errorKey.Add("9010", "密钥创建失败");
            errorKey.Add("9011", "没有权限");
            errorKey.Add("9014", "操作过于频繁");
            errorKey.Add("9015", "不在绑定的IP中");
            errorKey.Add("9016", "超过单日可获取的最大次数");
            errorKey.Add("9017", "获取新token失败");
            errorKey.Add("9018", "密钥已过期");
            errorKey.Add("9019", "Headers中没有date字段");
            errorKey.Add("9020", "Headers中的date字段不符合要求");
            errorKey.Add("9021", "传入的时间不在15分钟内");
            errorKey.Add("9022", "token被下线");
        }

        /// <summary>
        /// 行情函数
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            // Any failure, such as a parse error or one side of the book being empty, is logged
            // and turns into a null result instead of an exception.
            try
            {
                TickerModel model = new TickerModel();
                var res = dragapi.getDepth(symbol);
                dynamic json = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(res);
                log.Error("Dragonex_ticker:" + res);
                List<bidsmodel> bids = new List<bidsmodel>();
                // Each side of the book is cut to at most 20 price levels after sorting.
                int index = Convert.ToInt32("20");
                foreach (var b in json.buys.data)
                {
                    bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(b["price"].ToString()),
                        amount = StrHelper.ToDecimal(b["volume"].ToString()),
                    });
                }
                // Sorting in descending order puts the highest bid first, so bids[0] is the best
                // buy. For example, bids at 10.2 and 10.5 give buy = 10.5. If buys has no data,
                // bids[0] throws and the catch returns null.
                bids = bids.OrderByDescending(s => s.price).Take(index).ToList();
                // The price goes from decimal to string to double through StrHelper.
                model.buy = StrHelper.ToDouble(bids[0].price.ToString());
                model.buy_amount = StrHelper.ToDouble(bids[0].amount.ToString());

                List<bidsmodel> asks = new List<bidsmodel>();
                foreach (var a in json.sells.data)
                {
                    asks.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(a["price"].ToString()),
                        amount = StrHelper.ToDecimal(a["volume"].ToString()),
                    });
                }
                // Sorting in ascending order puts the lowest ask first, so asks[0] is the best
                // sell. For example, asks at 10.8 and 10.6 give sell = 10.6.
                asks = asks.OrderBy(s => s.price).Take(index).ToList();
                model.sell = StrHelper.ToDouble(asks[0].price.ToString());
                model.sell_amount = StrHelper.ToDouble(asks[0].amount.ToString());

                return model;
            }
            catch (Exception ex)
            {
                log.Error("Dragonex_ticker:" + ex.Message);
                return null;
            }

        }
    
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // Callers get NotSupportedException whatever arguments they pass.
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}
