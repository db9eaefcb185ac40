using System;
using System.Collections;
using System.Linq;
using System.Text;
using RestSharp;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace PrileDor.Component.Restapi.BitMart
{
    /// <summary>
    /// Client for BitMart (open API v2). Market data are plain GETs. Private calls first get a
    /// bearer token from /authentication (client_secret: HMAC-SHA256 of "key:secret:memo"), then
    /// send it as X-BM-AUTHORIZATION with X-BM-TIMESTAMP; a POST or DELETE also carries
    /// X-BM-SIGNATURE, the HMAC-SHA256 of its parameters sorted by name as a query string.
    /// </summary>
    public class BitMartRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private String memo = "";
        private String accessToken = "";

        public static String apiUrl = "https://openapi.bitmart.com/v2";

        /// <summary>
        /// The secret comes first, as in the other clients.
        /// </summary>
        public BitMartRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度数据
        public string getOrderBook(String symbol)
        {
            return httpRequest(Method.GET, "/symbols/" + symbol + "/orders", null, false);
        }

        //K线，交易所默认的周期和区间
        public string getKline(String symbol, String step, String from, String to)
        {
            return httpRequest(Method.GET, "/symbols/" + symbol + "/kline?step=" + step + "&from=" + from + "&to=" + to, null, false);
        }

        public string getWallet()
        {
            return httpRequest(Method.GET, "/wallet", null, true);
        }

        public string newOrder(String symbol, String side, String price, String amount)
        {
            Hashtable parasvalue = new Hashtable();
            parasvalue.Add("symbol", symbol);
            parasvalue.Add("side", side);
            parasvalue.Add("price", price);
            parasvalue.Add("amount", amount);
            return httpRequest(Method.POST, "/orders", parasvalue, true);
        }

        public string cancel(String entrust_id)
        {
            Hashtable parasvalue = new Hashtable();
            parasvalue.Add("entrust_id", entrust_id);
            return httpRequest(Method.DELETE, "/orders/" + entrust_id, parasvalue, true);
        }

        //全部状态的订单，第一页
        public string getOrders(String symbol)
        {
            return httpRequest(Method.GET, "/orders?symbol=" + symbol + "&status=0&offset=0&limit=100", null, true);
        }

        public string getOrdersInfor(String entrust_id)
        {
            return httpRequest(Method.GET, "/orders/" + entrust_id, null, true);
        }

        /// <summary>
        /// The bearer token, got once per client; an empty one when the exchange refuses the key.
        /// </summary>
        private String getAccessToken()
        {
            if (accessToken == "")
            {
                RestSharp.RestClient client = new RestSharp.RestClient(apiUrl + "/authentication");
                RestRequest request = new RestRequest(Method.POST);
                request.AddParameter("grant_type", "client_credentials");
                request.AddParameter("client_id", apiKey);
                request.AddParameter("client_secret", HMACSHA256Encrypt(apiKey + ":" + secretKey + ":" + memo, secretKey));
                IRestResponse response = client.Execute(request);
                JToken token = JObject.Parse(response.Content)["access_token"];
                accessToken = token == null ? "" : token.ToString();
            }
            return accessToken;
        }

        private string httpRequest(Method method, String path, Hashtable parasvalue, bool signed)
        {
            RestSharp.RestClient client = new RestSharp.RestClient(apiUrl + path);
            RestRequest request = new RestRequest(method);
            request.AddHeader("cache-control", "no-cache");
            if (signed)
            {
                request.AddHeader("X-BM-TIMESTAMP", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString());
                request.AddHeader("X-BM-AUTHORIZATION", "Bearer " + getAccessToken());
            }
            if (parasvalue != null)
            {
                // The signature is over the parameters sorted by name; the body is the same
                // parameters as JSON.
                string message = string.Join("&", parasvalue.Keys.Cast<String>().OrderBy(k => k, StringComparer.Ordinal)
                    .Select(k => k + "=" + Uri.EscapeDataString(parasvalue[k].ToString())));
                request.AddHeader("X-BM-SIGNATURE", HMACSHA256Encrypt(message, secretKey));
                JObject body = new JObject();
                foreach (String key in parasvalue.Keys) body[key] = parasvalue[key].ToString();
                request.AddParameter("application/json", body.ToString(Newtonsoft.Json.Formatting.None), ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private string HMACSHA256Encrypt(string input, string key)
        {
            var data = new HMACSHA256(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
    }
}
