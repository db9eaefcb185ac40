/*
 * Places a spot order through huobirest and reports the outcome as a TradeModel. Its status is "0"
 * on success, "10010" for a balance error code, "-2" when no usable account is found and "-1" for
 * any other failure, and data holds the reply or a message. The steps run in a fixed order: fill
 * the shared symbolslist field if it is empty, round price and amount to the pair's precision, map
 * the order type, find the account, then send the order and read the reply. Any exception along
 * the way is logged and turned into status "-1".
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.HuoBi;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{ 
    /// <summary>
    /// 火币交易接口
    /// </summary>
    public partial class HuobiRestApi : IRestApi
    {

        /// <summary>
        /// 交易(symbol:币对类型，type：buy，sell，buy_market，sell_market)
        /// </summary>
        /// <param name="symbol">币对(btcusdt)</param>
        /// <param name="type">类型</param>
        /// <param name="price">单价(0为市价)</param>
        /// <param name="amount">买币或者卖币的数量(买币=单价*amount)</param>
        /// <returns></returns>
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            TradeModel tm = new TradeModel();

            try
            {
            #region 获取币对精度
            // The precision list is loaded once and reused by later calls; it is only fetched
            // again while it is still empty, and it is kept only once every entry has been read.
            if (symbolslist == null || symbolslist.Count == 0)
            {
                string symbolinfo =  huobirest.getsymbols();
                // An empty reply ends the call with status -1 and leaves symbolslist unset, so the
                // next call fetches the list again.
                if (symbolinfo == "")
                {
                    tm.status = "-1";
                    tm.data = "获取币对精度错误！";
                    return tm;
                }
                JObject symbolJson = JObject.Parse(symbolinfo);
                JArray jsonObj = JArray.Parse(symbolJson["data"].ToString());
                List<HBsymbols> loaded = new List<HBsymbols>();
                foreach (JToken item in jsonObj)
                {
                    HBsymbols sl = new HBsymbols();
                    sl.base_currency = item["base-currency"].ToString();
                    sl.quote_currency = item["quote-currency"].ToString();
                    sl.price_precision = item["price-precision"].ToString();
                    sl.amount_precision = item["amount-precision"].ToString();
                    sl.symbol_partition = item["symbol-partition"].ToString();
                    // The key is base plus quote with no separator, e.g. "btc" and "usdt" give
                    // "btcusdt", the same form the symbol argument is matched against.
                    sl.symbol = item["base-currency"].ToString() + item["quote-currency"].ToString();
                    loaded.Add(sl);
                }
                symbolslist = loaded;
            }
            HBsymbols hbsymbols = symbolslist.FirstOrDefault(s => s.symbol == symbol);
            // A pair missing from the list is not an error; price and amount then go on exactly as
            // given.
            if (hbsymbols != null)
            {
                price = Math_String(price, hbsymbols.price_precision);
                amount = Math_String(amount, hbsymbols.amount_precision);
            }
            #endregion

                #region 类型转换
                switch (type)
                {
                    case "buy": type = "buy-limit"; break;
                    case "sell": type = "sell-limit"; break;
                    case "buy_market": type = "buy-market"; break;
                    case "sell_market": type = "sell-market"; break;
                    // Any other type, null included, becomes "" and the check below returns -1
                    // before any account lookup or order is made.
                    default: type = ""; break;

                }
                if (type == "")
                {
                    tm.status = "-1";
                    tm.data = "参数错误！";
                    return tm;
                }
                // A market buy is sized in quote currency, so amount becomes the total cost from
                // the already rounded values: price "2" and amount "3" give "6".
                if (type == "buy-market")  //市价买单
                {
                    amount = (StrHelper.ToDecimal(price) * StrHelper.ToDecimal(amount)).ToString();
                }

                // Market orders send an empty price, so for a market buy the price only serves to
                // work out the amount above.
                if (type == "sell-market" || type == "buy-market")
                {
                    price = "";
                }
                #endregion

                #region 获取账户信息
                List<Account> accountlist = huobirest.GetAccount();
                // Only the first account whose type is spot and whose state is working is used; if
                // there is none, the id is null and the order is not sent.
                long? accountid = accountlist.FirstOrDefault(a => a.Type == "spot" && a.State == "working")?.Id;

                if (accountid == null || accountid <= 0)
                {
                    tm.status = "-2";
                    tm.data = "用户信息错误！";
                    return tm;
                }
                #endregion

                log.Info("火币下单参数:" + symbol + "|" + type + "|" + price + "|" + amount);

                dynamic ret = DynamicJson.Parse(huobirest.trade(accountid.ToString(), symbol, type, price, amount));
                log.Info("火币下单:" + ret.ToString());

                if (ret.status.ToString() == "ok")
                {
                    tm.status = "0";
                    tm.data = ret.data.ToString();
                    return tm;
                }
                // These three exchange error codes share the single status 10010, with the code
                // itself in data, so callers can tell a balance shortfall from other failures.
                if (ret["err-code"].ToString() == "account-frozen-balance-insufficient-error"
                     || ret["err-code"].ToString() == "order-accountbalance-error"
                     || ret["err-code"].ToString() == "account-transfer-balance-insufficient-error")
                {
                    tm.status = "10010";
                    tm.data = ret["err-code"].ToString();
                    return tm;
                }
                tm.status = "-1";
                tm.data = ret.data.ToString();

            }
            catch (Exception ex)
            {
                // Only the message is logged, at Debug level, and the caller sees just the fixed
                // text in data.
                log.Debug("trade:" + ex.Message);
                tm.status = "-1";
                tm.data = "异常信息";
               
            }
            return tm;
        }
    }
}
