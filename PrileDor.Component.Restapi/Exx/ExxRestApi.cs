/*
 * Wraps the exx REST endpoints, and each method returns the reply text without parsing it. The
 * public depth call sends its parameters straight to httpGet against apiUrl. Private calls fill a
 * fresh SortedDictionary with accesskey, a nonce and their own fields. They then hand it to
 * signedGet, which adds the HMAC signature and calls httpGet against tradeUrl plus the method
 * name. httpGet turns every entry into a request parameter, so one dictionary defines both the
 * signed text and what is sent.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.Exx
{
    /// <summary>
    /// Client for the exx REST API. Market data is read from apiUrl; private calls go to tradeUrl
    /// with accesskey and a millisecond nonce, signed as HMAC-SHA512 of the parameters in ASCII
    /// order and sent as "signature". Every method returns the raw response body text.
    /// </summary>
    public class ExxRestApi
    {
        private string apiKey = "";
        private string secretKey = "";
        public static string apiUrl = "https://api.exx.com/data/v1";
        public static string tradeUrl = "https://trade.exx.com/api";

        /// <summary>
        /// The secret comes first and the API key second.
        /// </summary>
        public ExxRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// 市场深度 currency: eth_btc
        /// </summary>
        public string getDepth(string currency)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("currency", currency);
            return httpGet(apiUrl + "/depth", sortDic);
        }

        /// <summary>
        /// 委托下单 type: buy/sell
        /// </summary>
        public string newOrder(string currency, string type, string price, string amount)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("amount", amount);
            sortDic.Add("currency", currency);
            // The nonce is stored as a long. It reaches the signed text through AppendFormat and
            // the request through ToString, both times as plain digits.
            sortDic.Add("nonce", GenerateTimeStamp());
            sortDic.Add("price", price);
            sortDic.Add("type", type);
            return signedGet("order", sortDic);
        }

        /// <summary>
        /// 取消委托
        /// </summary>
        public string cancel(string currency, string id)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("currency", currency);
            sortDic.Add("id", id);
            sortDic.Add("nonce", GenerateTimeStamp());
            return signedGet("cancel", sortDic);
        }

        /// <summary>
        /// 获取委托单
        /// </summary>
        public string getOrder(string currency, string id)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("currency", currency);
            sortDic.Add("id", id);
            sortDic.Add("nonce", GenerateTimeStamp());
            return signedGet("getOrder", sortDic);
        }

        /// <summary>
        /// 获取用户资产
        /// </summary>
        public string getBalance()
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("nonce", GenerateTimeStamp());
            return signedGet("getBalance", sortDic);
        }

        /// <summary>
        /// Signs "k1=v1&amp;k2=v2..." in ASCII order and adds it as signature.
        /// </summary>
        private string signedGet(string method, SortedDictionary<string, object> sortDic)
        {
            StringBuilder sbPost = new StringBuilder();
            foreach (var key in sortDic.Keys)
            {
                // Keys are walked in the dictionary's sort order, and only the first pair gets no
                // leading "&". For example, accesskey "k" and nonce 123 give
                // "accesskey=k&nonce=123".
                sbPost.AppendFormat(sbPost.Length > 0 ? "&{0}={1}" : "{0}={1}", key, sortDic[key]);
            }
            // signature is added only after the text is built, so it is not part of what is
            // signed. The caller's dictionary is changed in place, and Add throws on an existing
            // key, so a dictionary can be passed here only once.
            sortDic.Add("signature", HashHmac(sbPost.ToString(), secretKey));
            return httpGet(tradeUrl + "/" + method, sortDic);
        }

        private string httpGet(string url, SortedDictionary<string, object> sortDic)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);
                foreach (var key in sortDic.Keys)
                {
                    // ToString runs on every value, so a null value throws before any request is
                    // made. Exceptions inside the try reach the caller through the rethrow.
                    request.AddParameter(key, sortDic[key].ToString());
                }
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        private static string HashHmac(string message, string secret)
        {
            using (HMACSHA512 hmac = new HMACSHA512(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
                // The 64 hash bytes become 128 lower-case hex characters once BitConverter's
                // dashes are removed.
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }

        private static long GenerateTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, so two calls within the same millisecond
            // get the same nonce.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
