/*
 * Wraps the AEX v1 HTTP endpoints and returns each reply as raw text without parsing it. getDepth
 * sends an unsigned GET. The order, cancel, open-order, trade-history and balance calls each start
 * from a fresh SignedParams dictionary, add their own fields, and hand it to HttpPost as a form
 * body. The symbol-taking calls split a coin_market symbol on the underscore, sending the part
 * after it as mk_type and the part before it as the coin. The constructor's credentials are the
 * only instance state, while apiUrl is static, so changing it redirects every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.AEX
{
    /// <summary>
    /// Client for aex.com (API v1). Symbols are coin_market, e.g. "btc_cnc"; the private calls are
    /// form posts carrying key, time and md5 = md5("{key}_{user_id}_{skey}_{time}").
    /// </summary>
    public class AEXRestApi
    {
        /// <summary>
        /// secretKey and userId are never sent on their own; they only feed the md5 in
        /// SignedParams, while apiKey also goes out as the key field.
        /// </summary>
        private string secretKey = "";
        private string apiKey = "";
        private string userId = "";

        public AEXRestApi(string secret_key, string api_key, string user_id)
        {
            secretKey = secret_key;
            apiKey = api_key;
            userId = user_id;
        }

        //获取深度
        public string getDepth(string symbol)
        {
            // For "BTC_CNC" this gives pair[0] = "btc" (sent as c) and pair[1] = "cnc" (sent as
            // mk_type); a symbol without an underscore throws IndexOutOfRangeException on pair[1],
            // and any parts after the second are ignored.
            string[] pair = symbol.ToLower().Split('_');
            return HttpGet(apiUrl + "depth.php", "mk_type=" + pair[1] + "&c=" + pair[0]);
        }

        //挂单 type: 1=买, 2=卖
        public string newOrder(string symbol, string type, string price, string amount)
        {
            string[] pair = symbol.ToLower().Split('_');
            // A new dictionary per call gives every request its own time and md5; the fields added
            // after it must not reuse the names key, time or md5, or Add throws.
            Dictionary<string, string> paras = SignedParams();
            paras.Add("mk_type", pair[1]);
            paras.Add("coinname", pair[0]);
            paras.Add("type", type);
            paras.Add("price", price);
            paras.Add("amount", amount);
            return HttpPost(apiUrl + "submitOrder.php", paras);
        }

        //撤单
        public string cancel(string symbol, string orderid)
        {
            string[] pair = symbol.ToLower().Split('_');
            Dictionary<string, string> paras = SignedParams();
            paras.Add("mk_type", pair[1]);
            paras.Add("coinname", pair[0]);
            paras.Add("order_id", orderid);
            return HttpPost(apiUrl + "cancelOrder.php", paras);
        }

        //我的挂单
        public string queryOrderId(string symbol)
        {
            string[] pair = symbol.ToLower().Split('_');
            Dictionary<string, string> paras = SignedParams();
            paras.Add("mk_type", pair[1]);
            paras.Add("coinname", pair[0]);
            return HttpPost(apiUrl + "getOrderList.php", paras);
        }

        //我的成交记录, page从0开始
        public string queryOrder(string symbol, string page)
        {
            string[] pair = symbol.ToLower().Split('_');
            Dictionary<string, string> paras = SignedParams();
            paras.Add("mk_type", pair[1]);
            paras.Add("coinname", pair[0]);
            paras.Add("page", page);
            return HttpPost(apiUrl + "getMyTradeList.php", paras);
        }

        //我的账户余额
        public string getBalance()
        {
            return HttpPost(apiUrl + "getMyBalance.php", SignedParams());
        }

        /// <summary>
        /// Time is whole Unix seconds, so calls within one second share time and md5; with key "K",
        /// user "U", secret "S" and time 1000, md5 is taken over "K_U_S_1000".
        /// </summary>
        private Dictionary<string, string> SignedParams()
        {
            string time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("key", apiKey);
            paras.Add("time", time);
            paras.Add("md5", GetMD5(apiKey + "_" + userId + "_" + secretKey + "_" + time));
            return paras;
        }

        /// <summary>
        /// parameters is appended after '?' exactly as given, with no escaping.
        /// </summary>
        private string HttpGet(string url, string parameters)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "?" + parameters);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private string HttpPost(string url, Dictionary<string, string> paras)
        {
            StringBuilder postData = new StringBuilder();
            // Keys are written as they stand and only values are percent-escaped, so "0.5 btc" is
            // sent as 0.5%20btc; pairs are joined with '&'.
            foreach (string key in paras.Keys)
            {
                if (postData.Length > 0)
                    postData.Append("&");
                postData.Append(key + "=" + Uri.EscapeDataString(paras[key]));
            }
            byte[] requestData = Encoding.UTF8.GetBytes(postData.ToString());
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be the UTF-8 byte count of the body, which differs from its
            // character count if it has any non-ASCII text.
            request.ContentLength = requestData.Length;
            request.GetRequestStream().Write(requestData, 0, requestData.Length);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Returns the 16-byte digest as 32 lowercase hex characters, two per byte through "x2".
        /// </summary>
        private static string GetMD5(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Static and public, so every instance builds its URLs from the same base, which must end
        /// with '/'.
        /// </summary>
        public static string apiUrl = "https://api.aex.com/";
    }
}
