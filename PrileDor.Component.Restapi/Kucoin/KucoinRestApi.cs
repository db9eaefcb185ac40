using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.Kucoin
{
    /// <summary>
    /// Client for the KuCoin REST API v1. Public calls carry no keys; private calls send KC-API-KEY,
    /// KC-API-NONCE (milliseconds) and KC-API-SIGNATURE, the hex HMAC-SHA256 with the secret of
    /// base64(endpoint + "/" + nonce + "/" + the parameters sorted by name). Every method returns the
    /// raw response body text.
    /// </summary>
    public class KucoinRestApi
    {
        public static string apiUrl = "https://api.kucoin.com";

        string apiKey = "";
        string secretKey = "";

        /// <summary>
        /// The secret key comes first and the API key second; extend1 is accepted for callers that
        /// pass a third value and is not used.
        /// </summary>
        public KucoinRestApi(string secret_key, string api_key, string extend1)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取买卖盘 symbol 样例：KCS-BTC
        public string getDepth(string symbol)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            try
            {
                return httpRequest(Method.GET, "/v1/open/orders", paras, false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //获取K线 type：1min, 5min, 15min, 30min, 1hour, 8hour, 1day, 1week
        public string getkline(string symbol, string type, string limit)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            paras.Add("limit", limit);
            try
            {
                return httpRequest(Method.GET, "/v1/open/kline", paras, false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //下单 type：BUY 或 SELL
        public string newOrder(string symbol, string type, string price, string amount)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            paras.Add("price", price);
            paras.Add("amount", amount);
            try
            {
                return httpRequest(Method.POST, "/v1/order", paras, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //订单详情 type：BUY 或 SELL
        public string queryOrderId(string symbol, string type, string orderOid)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            paras.Add("orderOid", orderOid);
            try
            {
                return httpRequest(Method.GET, "/v1/order/detail", paras, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //当前挂单 type：BUY 或 SELL
        public string queryOrder(string symbol, string type)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            try
            {
                return httpRequest(Method.GET, "/v1/order/active", paras, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //撤单 type：BUY 或 SELL
        public string cancel(string symbol, string type, string orderOid)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            paras.Add("orderOid", orderOid);
            try
            {
                return httpRequest(Method.POST, "/v1/cancel-order", paras, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //币种余额，分页 page 从 1 开始，每页 20 条
        public string getBalance(string page)
        {
            SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);
            paras.Add("limit", "20");
            paras.Add("page", page);
            try
            {
                return httpRequest(Method.GET, "/v1/account/balances", paras, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// GET parameters go in the query string, POST parameters as a form body; private calls
        /// add the three KC-API headers.
        /// </summary>
        private string httpRequest(Method method, string endpoint, SortedDictionary<string, string> paras, bool auth)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(apiUrl + endpoint);
                RestRequest request = new RestRequest(method);
                if (auth)
                {
                    string nonce = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                    string query = string.Join("&", paras.Select(p => p.Key + "=" + p.Value));
                    request.AddHeader("KC-API-KEY", apiKey);
                    request.AddHeader("KC-API-NONCE", nonce);
                    request.AddHeader("KC-API-SIGNATURE", sign(endpoint + "/" + nonce + "/" + query));
                }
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

        private string sign(string text)
        {
            string signatureStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureStr));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
