/*
 * Turns the raw balance response into a list of BalanceInfo, one per asset. The response text is
 * parsed as dynamic JSON and its code is looked up in errorKey. Only the one accepted status
 * string lets the free and frozen maps be merged per asset key and converted. Every failure path
 * returns null, so callers must treat null as failure rather than as an empty wallet.
 */
using PrileDor.Component.Restapi.BasicManage;
using DraneTor.Common;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        public List<BalanceInfo> get_balance()
        {
            try
            {
                List<BalanceInfo> lbalanceInfo = new List<BalanceInfo>();
                // Keyed by asset name; each inner map holds "free" and "frozen" as strings so both
                // source maps can be merged before conversion.
                Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
                string response = DigiFinexapi.getBalance();
                // An empty response returns null without logging, unlike the other failure paths.
                if (response == "")
                    return null;
                dynamic dynObj = DynamicJson.Parse(response);
                if (errorKey.ContainsKey(StrHelper.ToString(dynObj.code)))
                {
                    if (errorKey[StrHelper.ToString(dynObj.code)] == "成功")
                    {
                        // The first pass seeds each asset with its free amount and a frozen of
                        // "0". A repeated key keeps its first value.
                        foreach (dynamic row in (IEnumerable)dynObj.free)
                        {
                            var prop = row.Key;
                            if (!data.ContainsKey(prop))
                            {
                                Dictionary<string, string> entry = new Dictionary<string, string>();
                                entry.Add("free", row.Value.ToString());
                                entry.Add("frozen","0");
                                data.Add(prop, entry);
                            }
                        }

                        // The second pass fills in frozen amounts, and assets that appear only
                        // here get a free of "0". Example: free {btc:1} and frozen {eth:2} yield
                        // btc 1/0 and eth 0/2.
                        foreach (dynamic row in (IEnumerable)dynObj.frozen)
                        {
                            var prop = row.Key;
                            if (data.ContainsKey(prop))
                            {
                                data[prop]["frozen"] = row.Value.ToString();
                            }
                            else
                            {
                                Dictionary<string, string> entry = new Dictionary<string, string>();
                                entry.Add("free", "0");
                                entry.Add("frozen", row.Value.ToString());
                                data.Add(prop, entry);
                            }
                        }

                        foreach (KeyValuePair<string, Dictionary<string, string>> item in data)
                        {
                            // Symbols are lowercased, and amounts are converted by
                            // StrHelper.ToDecimal.
                            lbalanceInfo.Add(new BalanceInfo()
                            {
                                symbol = item.Key.ToLower(),
                                balance = StrHelper.ToDecimal(item.Value["free"]),
                                frozen = StrHelper.ToDecimal(item.Value["frozen"])
                            });
                        }
                    }
                    else
                    {
                        // Known non-success codes log their mapped message.
                        log.Error("DigiFinex_get_balance:" + errorKey[StrHelper.ToString(dynObj.code)]);
                        return null;
                    }
                }
                else
                {
                    // Codes missing from errorKey log the whole response instead.
                    log.Error("DigiFinex_get_balance:" + StrHelper.ToString(response));
                    return null;
                }
                return lbalanceInfo;
            }
            catch (System.Exception s)
            {
                // Any exception during parsing or conversion is logged by message only.
                log.Error("DigiFinex_get_balance:" + s.Message);
                return null;
            }
        }
    }
}
