/*
 * Wraps the IBank v1 REST endpoints. Each public method fills a SortedDictionary with ordinal key
 * order, then hands it to httpGet for unsigned market data or to httpPost for trading and account
 * calls. httpPost adds api_key, computes sign over every parameter present at that moment, and
 * only then adds sign. Because the dictionary stays sorted by name, the signed text and the sent
 * fields follow the same name order whatever order the Adds happen in. Replies come back as raw
 * body text, and exceptions are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.IBank
{
    /// <summary>
    /// Client for the IBank REST API (v1). Market data are public GETs; trading and account calls
    /// are form POSTs carrying api_key and an MD5 "sign" over the parameters sorted by name with
    /// secret_key appended. Every method returns the raw response body text.
    /// </summary>
    public class IBankRestApi
    {
        /// <summary>
        /// Every endpoint path is appended to this base, as in apiUrl + "/depth.do".
        /// </summary>
        public static string apiUrl = "https://www.ibankex.io/api/v1";

        string apiKey = "";
        string secretKey = "";

        /// <summary>
        /// The secret key comes first and the API key second.
        /// </summary>
        public IBankRestApi(string secret_key, string api_key)
        {
            // The order is secret first, API key second; callers passing them the other way round
            // would sign with the API key.
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度 symbol 样例：ltc_btc size 1-200 merge 合并深度
        public string getDepth(string symbol, string size, string merge)
        {
            // Ordinal comparison sorts by character code, so the pairs go out as merge, size,
            // symbol whatever order they were added in.
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("size", size);
            paras.Add("merge", merge);
            try
            {
                return httpGet(apiUrl + "/depth.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //获取K线 type：min1, min5, min15, min30, hour1, hour4, day1, week1
        public string getkline(string symbol, string size, string type)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            // Adding type before size changes nothing: the dictionary still yields size, symbol,
            // type.
            paras.Add("type", type);
            paras.Add("size", size);
            try
            {
                return httpGet(apiUrl + "/kline.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //下单 type：buy 或 sell，order_type：limit 或 market（市价单不用 price）
        public string newOrder(string symbol, string type, string price, string amount, string order_type)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            paras.Add("order_type", order_type);
            // price is sent for every order_type. With an empty price the signed text still holds
            // "price=", sorted between order_type and symbol.
            paras.Add("price", price);
            paras.Add("amount", amount);
            try
            {
                return httpPost(apiUrl + "/trade.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //查询订单
        public string queryOrderId(string symbol, string order_id)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("order_id", order_id);
            try
            {
                return httpPost(apiUrl + "/order_info.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //查询未完成的订单 current_page 当前页数 page_length 每页条数
        public string queryOrder(string symbol, string current_page, string page_length)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            // status is fixed at "0"; callers of queryOrder cannot choose another value.
            paras.Add("status", "0");
            paras.Add("current_page", current_page);
            paras.Add("page_length", page_length);
            try
            {
                return httpPost(apiUrl + "/order_history.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //撤单
        public string cancel(string symbol, string order_id)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("order_id", order_id);
            try
            {
                return httpPost(apiUrl + "/cancel_order.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //获取用户资产
        public string getBalance()
        {
            // An empty dictionary still gets signed: the text becomes
            // "api_key=<key>&secret_key=<secret>".
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            try
            {
                return httpPost(apiUrl + "/userinfo.do", paras);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// No api_key or sign is added here; the pairs are sent as given, in ordinal name order.
        /// </summary>
        private string httpGet(string url, SortedDictionary<string, string> paras)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);
                foreach (var para in paras)
                {
                    request.AddParameter(para.Key, para.Value);
                }
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Adds api_key, signs every parameter and posts them as a form body.
        /// </summary>
        private string httpPost(string url, SortedDictionary<string, string> paras)
        {
            string result = "";
            try
            {
                // api_key must be added before sign is computed so that the signature covers it.
                // Add throws ArgumentException if the passed dictionary already holds "api_key" or
                // "sign", and the caller's dictionary is modified in place.
                paras.Add("api_key", apiKey);
                // sign is computed before its own entry exists, so it never signs itself; once
                // added it sorts among the other names when the form is built.
                paras.Add("sign", sign(paras));
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                foreach (var para in paras)
                {
                    request.AddParameter(para.Key, para.Value);
                }
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// MD5 of "k1=v1&amp;k2=v2...&amp;secret_key=..." with the names sorted, as uppercase hex.
        /// </summary>
        private string sign(SortedDictionary<string, string> paras)
        {
            // secret_key is appended after the sorted pairs, not sorted in. For example,
            // {api_key:K, symbol:ltc_btc} with secret S gives
            // "api_key=K&symbol=ltc_btc&secret_key=S". Values are joined unencoded.
            string text = string.Join("&", paras.Select(p => p.Key + "=" + p.Value)) + "&secret_key=" + secretKey;
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                // BitConverter yields "AB-CD-..."; removing the dashes and uppercasing gives 32
                // hex characters for the 16-byte MD5.
                return BitConverter.ToString(hash).Replace("-", "").ToUpper();
            }
        }
    }
}
