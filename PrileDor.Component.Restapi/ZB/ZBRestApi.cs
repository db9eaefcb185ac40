using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.ZB
{
    /// <summary>
    /// Client for the zb REST API. Market data is read from apiUrl; private calls go to tradeUrl
    /// with accesskey, an HMAC-MD5 "sign" keyed with the SHA-1 hex digest of the secret, and a
    /// millisecond "reqTime". Every method returns the raw response body text.
    /// </summary>
    public class ZBRestApi
    {
        private string apiKey = "";
        private string secretKey = "";
        public static string apiUrl = "https://api.zb.com/data/v1";
        public static string tradeUrl = "https://trade.zb.com/api";

        /// <summary>
        /// The secret comes first and the API key second.
        /// </summary>
        public ZBRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// 市场深度 market: btc_usdt, size: 档位数 1-50
        /// </summary>
        public string depth(string market, string size)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("market", market);
            sortDic.Add("size", size);
            return httpGet(apiUrl + "/depth", sortDic);
        }

        /// <summary>
        /// K线 type: 1min, 3min, 5min, 15min, 30min, 1hour, 2hour, 4hour, 6hour, 12hour, 1day, 3day, 1week
        /// </summary>
        public string kline(string market, string type, string size, string since)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("market", market);
            sortDic.Add("type", type);
            sortDic.Add("size", size);
            if (!string.IsNullOrEmpty(since))
            {
                sortDic.Add("since", since);
            }
            return httpGet(apiUrl + "/kline", sortDic);
        }

        /// <summary>
        /// 委托下单 tradeType: 1买 0卖
        /// </summary>
        public string trade(string currency, string tradeType, string price, string amount)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("amount", amount);
            sortDic.Add("currency", currency);
            sortDic.Add("method", "order");
            sortDic.Add("price", price);
            sortDic.Add("tradeType", tradeType);
            return signedGet("order", sortDic);
        }

        /// <summary>
        /// 取消委托
        /// </summary>
        public string cancelOrder(string currency, string id)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("currency", currency);
            sortDic.Add("id", id);
            sortDic.Add("method", "cancelOrder");
            return signedGet("cancelOrder", sortDic);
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
            sortDic.Add("method", "getOrder");
            return signedGet("getOrder", sortDic);
        }

        /// <summary>
        /// 获取用户信息(资产)
        /// </summary>
        public string getAccount()
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("accesskey", apiKey);
            sortDic.Add("method", "getAccountInfo");
            return signedGet("getAccountInfo", sortDic);
        }

        /// <summary>
        /// Signs the parameters in ASCII order as "k1=v1&amp;k2=v2...", then adds sign and reqTime,
        /// which are not part of the signed text.
        /// </summary>
        private string signedGet(string method, SortedDictionary<string, object> sortDic)
        {
            StringBuilder sbPost = new StringBuilder();
            foreach (var key in sortDic.Keys)
            {
                sbPost.AppendFormat(sbPost.Length > 0 ? "&{0}={1}" : "{0}={1}", key, sortDic[key]);
            }
            string sign = HmacMD5(sbPost.ToString(), Sha1(secretKey));
            sortDic.Add("sign", sign);
            sortDic.Add("reqTime", GenerateTimeStamp());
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

        private static string Sha1(string secret)
        {
            byte[] data = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(secret));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }

        private static string HmacMD5(string str, string secret)
        {
            HMACMD5 hmacMD5 = new HMACMD5(Encoding.UTF8.GetBytes(secret));
            byte[] hash = hmacMD5.ComputeHash(Encoding.UTF8.GetBytes(str));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }

        private static long GenerateTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
