/*
 * Adapts one exchange's REST client to the IRestApi interface by parsing its JSON replies into the
 * program's ticker, depth, order, balance and kline models. Every method calls the wrapped client
 * held in attapi, which SetKey replaces once credentials are known, so SetKey has to run before
 * any signed call. The depth method alone reads from and writes to a Redis cache keyed by symbol.
 * Most failures are caught and logged, and the method then returns null or a model marked "-1" or
 * "false" rather than throwing, while orderlist and difficulty always throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;
using System.Linq;
using NLog;
using Newtonsoft.Json;

namespace DraneTor
{
    public class AtthreeRestApi : IRestApi
    {
        /// <summary>
        /// Built with empty keys so public calls such as depth and kline work before SetKey; signed
        /// calls need SetKey first.
        /// </summary>
        private PrileDor.Component.Restapi.AtThree.AtThreeRestApi attapi = new PrileDor.Component.Restapi.AtThree.AtThreeRestApi("", "");
        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Swaps in a new client with these credentials; extend1 is accepted for the interface but
        /// not used here.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            attapi = new PrileDor.Component.Restapi.AtThree.AtThreeRestApi(sec_key, api_key);
        }

        //返回简易行情
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel tick = new TickerModel();
                // Uses the full "step0" depth reply and takes the first bid and the first ask in
                // the order the reply lists them, without sorting.
                string _temp = attapi.getDepth(symbol, "step0");
                log.Error("atthree_ticker" + _temp);
                JObject jsonObject = JObject.Parse(_temp);

                List<bidsmodel> _bids = new List<bidsmodel>();

                foreach (JToken row in jsonObject["data"]["tick"]["bids"])
                {
                    _bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(row[0].ToString()),
                        amount = StrHelper.ToDecimal(row[1].ToString())
                    });
                }
                // If the reply has no bids, _bids[0] throws ArgumentOutOfRangeException, which the
                // catch below turns into a null result.
                tick.buy = StrHelper.ToDouble(Convert.ToDouble(_bids[0].price.ToString()).ToString());
                tick.buy_amount = StrHelper.ToDouble(_bids[0].amount.ToString());

                List<bidsmodel> _asks = new List<bidsmodel>();
                foreach (JToken row in jsonObject["data"]["tick"]["asks"])
                {
                    _asks.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(row[0].ToString()),
                        amount = StrHelper.ToDecimal(row[1].ToString())
                    });
                }

                tick.sell = StrHelper.ToDouble(Convert.ToDouble(_asks[0].price.ToString()).ToString());
                tick.sell_amount = StrHelper.ToDouble(_asks[0].amount.ToString());

                return tick;
            }
            catch (Exception ex)
            {
                log.Error("atthree_ticker" + ex.Message);
                // Any parse, lookup or index failure yields null, so callers must check for it.
                return null;
            }
        }

        //返回深度信息
        public DepthModel depth(string symbol, string site)
        {
            try
            {
                DepthModel depthModel = new DepthModel();
                string _temp = "";
                // One cache entry per symbol, shared by every caller of depth whatever their site
                // value.
                string key = "atthreeapi_depth_" + symbol;
                // A cache hit skips the network; on a miss the fresh reply is stored, so later
                // calls reuse it while the cache keeps it.
                string cachedDepth = RedisCommon.GetDepth(key);
                if (!string.IsNullOrEmpty(cachedDepth))
                    _temp = cachedDepth;
                else
                {
                    _temp = attapi.getDepth(symbol, "step0");
                    RedisCommon.SetDepth(key, _temp);
                }
                // An empty reply, from the cache or the client, returns null before any parsing.
                if (_temp == "")
                    return null;
                log.Error("atthree_depth" + _temp);
                JObject jsonObject = JObject.Parse(_temp);

                List<bidsmodel> _bids = new List<bidsmodel>();
                // site is the number of levels to keep per side; a non-numeric value throws here
                // and the method returns null.
                int count = Convert.ToInt32(site);
                foreach (JToken row in jsonObject["data"]["tick"]["bids"])
                {
                    _bids.Add(new bidsmodel
                    {
                        price = StrHelper.ToDecimal(row[0].ToString()),
                        amount = StrHelper.ToDecimal(row[1].ToString())
                    });
                }
                // Bids are sorted highest first and cut to count, so prices 10, 12, 11 with site
                // "2" give 12 then 11.
                depthModel.bids = _bids.OrderByDescending(s => s.price).Take(count).ToList();
                List<bidsmodel> _asks = new List<bidsmodel>();
                foreach (JToken row in jsonObject["data"]["tick"]["asks"])
                {
                    _asks.Add(new bidsmodel
                    {

                        price = StrHelper.ToDecimal(row[0].ToString()),
                        amount = StrHelper.ToDecimal(row[1].ToString())
                    });
                }
                // Asks are sorted lowest first so the best offer comes first; prices 5, 3, 4 with
                // site "2" give 3 then 4.
                depthModel.asks = _asks.OrderBy(s => s.price).Take(count).ToList();

                return depthModel;
            }
            catch (Exception ex)
            {
                log.Error("atthreeapi_depth_:" + ex.Message);
                return null;
            }

        }

        //下单
        public TradeModel trade(string symbol, string type, string price, string amount)
        {

            TradeModel trademodel = new TradeModel();
            try
            {
                // Limit orders map to type "1" and market orders to "2", with side upper-cased. An
                // unknown type leaves type "" and side "buy" in lowercase, so it reaches the final
                // else branch below and is sent with the raw amount.
                string side = "buy";
                switch (type)
                {
                    case "buy":
                        type = "1";
                        side = "BUY";
                        break;
                    case "sell":
                        type = "1";
                        side = "SELL";
                        break;
                    case "buy_market":
                        type = "2";
                        side = "BUY";
                        break;
                    case "sell_market":
                        type = "2";
                        side = "SELL";
                        break;
                    default: type = ""; break;
                }
                // The symbol list is fetched on every trade to read that pair's price and amount
                // precision; if the symbol is not listed, both stay 0 and values round to whole
                // numbers.
                JObject jsonObject = (JObject)JsonConvert.DeserializeObject(attapi.getSymbols());
                JArray symbols = (JArray)jsonObject["data"];
                int priceplac = 0;
                int amountplac = 0;
                foreach (JToken item in symbols)
                {
                    if (item["symbol"].ToString().Equals(symbol))
                    {
                        priceplac = Convert.ToInt32(item["price_precision"].ToString());
                        amountplac = Convert.ToInt32(item["amount_precision"].ToString());
                        break;
                    }
                }
                // Math.Round on decimal defaults to round-half-to-even, so 0.125 at 2 places gives
                // 0.12 and 0.135 gives 0.14; Convert.ToDecimal parses using the current culture.
                price = Math.Round(Convert.ToDecimal(price), priceplac).ToString();
                amount = Math.Round(Convert.ToDecimal(amount), amountplac).ToString();

                string _temp = "";
                if (type.Equals("1"))
                {
                    _temp = attapi.newOrder(side, type, amount, price, symbol);
                }
                else
                {
                    if (side.Equals("BUY"))
                    {
                        // A market buy sends a quote-currency total instead of a quantity: amount
                        // 2 and price 10.5 with price precision 1 sends 21.0, using the price
                        // precision for rounding.
                        _temp = attapi.newOrder(side, type, Math.Round((Convert.ToDecimal(amount) * Convert.ToDecimal(price)), priceplac).ToString(), price, symbol);

                    }
                    else
                    {
                        _temp = attapi.newOrder(side, type, amount, price, symbol);
                    }
                }
                log.Info("atthree_neworder:" + _temp);
                dynamic result = DynamicJson.Parse(_temp);
                // The "suc" check ignores case here; success stores the order id with status "0",
                // anything else stores the reply message with status "-1".
                if (StrHelper.ToString(result.msg).ToLower() == "suc")
                {
                    trademodel.status = "0";
                    trademodel.data = result.data.order_id.ToString();
                }
                else
                {
                    trademodel.status = "-1";
                    trademodel.data = result.msg.ToString();
                }
                return trademodel;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed symbol lookup or an unparsable reply, returns
                // status "-1" with a fixed message instead of throwing.
                log.Debug("atthree trade:" + ex.Message);
                trademodel.status = "-1";
                trademodel.data = "下单异常！";
                return trademodel;
            }

        }
        //查询订单状态
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            try
            {
                var _temp = DynamicJson.Parse(attapi.getOrder(orderid, symbol));
                log.Info("获取atthree_orderinfo:" + _temp.ToString());
                OrderInfoModel orderinfo = new OrderInfoModel();
                // This comparison is case-sensitive, unlike the one in trade.
                if (Convert.ToString(_temp.msg) == "suc")
                {
                    orderinfo.price = _temp.data.order_info.price.ToString();
                    orderinfo.amount = _temp.data.order_info.volume.ToString();
                    orderinfo.order_id = _temp.data.order_info.id.ToString();
                    orderinfo.avg_price = _temp.data.order_info.avg_price.ToString();
                    orderinfo.deal_amount = _temp.data.order_info.deal_volume.ToString();
                    // The reply fields read here carry no creation time, so create_date is left
                    // empty.
                    orderinfo.create_date = "";
                    // Maps the exchange's status text to "0" unfilled, "1" partly filled, "2"
                    // fully filled and "-1" cancelled; any other text leaves status unset by this
                    // method.
                    switch ((string)_temp.data.order_info.status_msg.ToString())
                    {
                        case "未成交":
                            orderinfo.status = "0";
                            break;
                        case "完全成交":
                            orderinfo.status = "2";
                            break;
                        case "部分成交":
                            orderinfo.status = "1";
                            break;
                        case "已撤单":
                            orderinfo.status = "-1";
                            break;
                    }
                    return orderinfo;
                }
                else
                {
                    log.Info("获取atthree_orderinfo:" + _temp.ToString());
                    // A non-"suc" reply and an exception both return null, so callers cannot tell
                    // them apart.
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("获取atthree_orderinfo" + ex.Message);
                return null;
            }
        }

        //取消订单
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel model = new CancelOrderModel();
            try
            {
                var _temp = DynamicJson.Parse(attapi.cancel(orderid, symbol));
                log.Info("atthree_cancel_order:" + _temp.ToString());
                // Success is decided only by msg equal to "suc", compared case-sensitively.
                if (_temp.msg.ToString() == "suc")
                {
                    model.result = "true";
                    // The id echoed back is the caller's orderid, not one read from the reply.
                    model.order_id = orderid;
                    return model;
                }
                else
                {
                    model.result = "false";
                    model.error = _temp.msg.ToString();
                    return model;
                }
            }
            catch (Exception ex)
            {
                log.Debug("atthree_cancel_order" + ex.Message);
                model.result = "false";
                model.error = ex.Message;
                return model;
            }
        }

        //获取账户余额
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> model = new List<BalanceInfo>();

                string _temp = attapi.getAccount();

                JObject jsonObject = JObject.Parse(_temp);
                // If msg is not "suc", an empty list is returned rather than null; null means an
                // exception occurred.
                if (StrHelper.ToString(jsonObject["msg"]).ToLower() == "suc")
                {
                    foreach (JToken row in jsonObject["data"]["coin_list"])
                    {
                        // Coin names are upper-cased, "normal" becomes the available balance and
                        // "locked" becomes the frozen part.
                        model.Add(new BalanceInfo
                        {
                            symbol = row["coin"].ToString().ToUpper(),
                            balance = StrHelper.ToDecimal(row["normal"].ToString()),
                            frozen = StrHelper.ToDecimal(row["locked"].ToString())
                        });
                    }
                }
                return model;
            }
            catch (Exception ex)
            {
                log.Error("atthree_get_balance:" + ex.Message);
                return null;
            }
        }

        //获取k线数据
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                List<KlineInfo> models = new List<KlineInfo>();
                string _temp = attapi.getKline(symbol, period, limit);
                JObject jsonObject = JObject.Parse(_temp);
                if (StrHelper.ToString(jsonObject["msg"]).ToLower() == "suc")
                {
                    // Each row is read by position as 0 id, 1 open, 2 high, 3 low, 4 close, 5
                    // amount; vol is close times field 5, so close 2 and field 5 equal to 3 give
                    // vol 6. An id beyond the Int32 range throws and the method returns null.
                    foreach (JToken row in jsonObject["data"])
                    {
                        models.Add(new KlineInfo
                        {
                            id = Convert.ToInt32(row[0].ToString()),
                            open = StrHelper.ToDecimal(row[1].ToString()),
                            close = StrHelper.ToDecimal(row[4].ToString()),
                            high = StrHelper.ToDecimal(row[2].ToString()),
                            low = StrHelper.ToDecimal(row[3].ToString()),
                            vol = StrHelper.ToDecimal(row[4].ToString()) * StrHelper.ToDecimal(row[5].ToString()),
                            amount = StrHelper.ToDecimal(row[5].ToString())
                        });
                    }
                }
                return models;
            }
            catch (Exception ex)
            {
                log.Error("atthree_get_lineinfo:" + ex.Message);
                return null;
            }
        }
        //查询当前委托
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            // This exchange adapter has no open-order listing, so callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }
        //获取难度值
        public string difficulty()
        {
            // Not available for this exchange; always throws NotSupportedException.
            throw new NotSupportedException();
        }


    }

}
