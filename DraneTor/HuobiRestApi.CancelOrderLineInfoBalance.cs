/*
 * Wraps the Huobi exchange behind the IRestApi members shown here, sending each request through
 * one shared HuoBiRestApi client and turning its raw JSON replies into the program's entity
 * models. Cancelling sends a cancel request and, if it fails, polls the order's status and resends
 * the request while the order is in one of three status codes. The kline and balance queries read
 * the reply's "status" field and build lists from its data. They return null for an empty reply, a
 * non-OK status or any exception, and log the error.
 */
using PrileDor.Component.Restapi.HuoBi;
using PrileDor.Component.Tools;
using DraneTor.Common;
using DraneTor.Entity;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class HuobiRestApi:IRestApi
    {
        /// <summary>
        /// Every method here sends its requests through this one client instance.
        /// </summary>
        HuoBiRestApi huobirest = new HuoBiRestApi("", "");
        /// <summary>
        /// A 10-character string is read as seconds and any other length as milliseconds, both
        /// added to the 1970 epoch converted to local time; for example "1500000000" adds
        /// 1,500,000,000 seconds. If parsing fails, the formatted epoch itself is returned instead
        /// of an error.
        /// </summary>
        private string UnixTimestampToDateTime(string timestamp)
        {
            DateTime dt = DateTime.MinValue;
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            try
            {
                dt = timestamp.Length == 10 ? dtStart.AddSeconds(long.Parse(timestamp)) : dtStart.AddMilliseconds(long.Parse(timestamp));
            }
            catch (Exception ex)
            {
                return dtStart.ToString();
            }
            return dt.ToString();
        }
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            CancelOrderModel cancel_model = new CancelOrderModel();
            try
            {
                dynamic Data = DynamicJson.Parse(huobirest.submitcancel(orderid));
                log.Info("火币cancel_order:" + Data.ToString());
                // On success the reply's data field is taken as the order id.
                if (Data.status.ToString() == "ok")
                {
                    cancel_model.result = "true";
                    cancel_model.order_id= Data.data.ToString();
                    return cancel_model;
                }
                else
                {
                    // Up to 20 passes: each reads the order's status and resends the cancel only
                    // for status "0", "1" or "5". Any other status ends the loop at once.
                    for (var i = 0; i < 20; i++)
                    {
                        var info = orderinfo(symbol, orderid);
                        // A failed status lookup (null) is tried again on the next pass.
                        if (info == null) continue;
                        if (info.status == "0" || info.status == "1"||info.status=="5")
                        {
                            Data =  DynamicJson.Parse(huobirest.submitcancel(orderid));
                            if (Data.status.ToString() == "ok")
                            {
                                cancel_model.result = "true";
                                cancel_model.order_id = Data.data.ToString();
                                return cancel_model;
                            }
                            else
                            { 
                                // The one-second pause applies only after a resend that failed, so
                                // a pass whose status lookup returns null moves straight on to the
                                // next pass.
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    cancel_model.result = "false";
                    // After a failed retry loop or an early break, the error holds the err-msg of
                    // the last cancel response.
                    cancel_model.error = Data["err-msg"].ToString();
                    return cancel_model;
                }
            }
            catch (Exception ex)
            {
                // Errors thrown while sending or parsing, including a reply that lacks an expected
                // field, end up here as result "false" with the exception message.
                log.Debug("火币cancel_order：" + ex.Message);
                cancel_model.result = "false";
                cancel_model.error = ex.Message;
                return cancel_model;
            }
        }

        /// <summary>
        /// Static, so every instance shares the same list.
        /// </summary>
        public static List<HBsymbols> symbolslist = new List<HBsymbols>();
        public List<Entity.KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            try
            {
                // A "3min" request is swapped for "5min", so callers get 5-minute candles.
                if (period == "3min") period = "5min";
                List<Entity.KlineInfo> model = new List<KlineInfo>();
                string temp= huobirest.kline(symbol, period, limit);
                // An empty reply gives null, while an OK reply with no entries gives an empty
                // list.
                if (temp=="")
                {
                    return null;
                }
                JObject data_json = JObject.Parse(temp);
                // ToUpper makes the status check ignore case, so "ok" and "OK" both pass.
                if(StrHelper.ToString(data_json["status"]).ToUpper()== "OK")
                {
                    foreach (var item in data_json["data"])
                    {
                        // Convert.ToInt64 throws on a non-numeric id, and the catch then discards
                        // the whole list and returns null.
                        model.Add(new KlineInfo
                        {
                            id = Convert.ToInt64(item["id"].ToString()),
                            open = StrHelper.ToDecimal(item["open"].ToString()),
                            close = StrHelper.ToDecimal(item["close"].ToString()),
                            high = StrHelper.ToDecimal(item["high"].ToString()),
                            low = StrHelper.ToDecimal(item["low"].ToString()),
                            vol = StrHelper.ToDecimal(item["vol"].ToString()),
                            amount = StrHelper.ToDecimal(item["amount"].ToString())
                        });
                    }
                }
                else
                {
                    log.Error("huobi_get_lineinfo:" + temp);
                    return null;
                }

                return model;
            }
            catch (Exception ex)
            {
                log.Error("huobi_get_lineinfo:" + ex.Message);
                return null;
            }
        }

        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> lists = new List<BalanceInfo>();
                var accounts = huobirest.GetAccount();

                // Only the first account that is both "spot" and "working" is used.
                long? account_id =accounts.FirstOrDefault(a => a.Type == "spot" && a.State == "working")?.Id;
                if (account_id <= 0) return null;
                string temp = huobirest.balance(account_id.ToString());
                if (temp == "") return null;
                JObject data_json = JObject.Parse(temp);
                if (StrHelper.ToString(data_json["status"]).ToUpper() == "OK")
                {
                    foreach (var item in data_json["data"]["list"])
                    {
                        // Only entries of type "trade" are kept and other entry types are skipped,
                        // which is why frozen is always set to 0.
                        if (item["type"].ToString()== "trade")
                        {
                            var symbol = item["currency"].ToString();
                            var amount= item["balance"].ToString();
                            lists.Add(new BalanceInfo
                            {
                                symbol = symbol.ToUpper(),
                                balance = StrHelper.ToDecimal(amount),
                                frozen = 0
                            });
                        }
                    }
                }
                else
                {
                    log.Error("huobi_get_balance:" + temp);
                    return null;
                }

                return lists;
            }
            catch (Exception ex)
            {
                log.Error("huobi_get_balance:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Code that calls orderlist through IRestApi gets a NotSupportedException from this class
        /// and has to expect it.
        /// </summary>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}
