using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PrileDor.Component.Restapi.HuoBi
{
    /// <summary>
    /// Client for the Huobi REST API (v1). Private calls carry AccessKeyId, SignatureMethod,
    /// SignatureVersion and Timestamp in the query, signed with HMAC-SHA256 (signature version 2);
    /// each method returns the raw reply text, except GetAccount, which returns the account list.
    /// </summary>
    public class HuoBiRestApi
    {
        private string apiKey = "";
        private string secretKey = "";
        public static string apiUrl = "https://api.huobi.pro";

        public HuoBiRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// All trading pairs with their precisions.
        /// </summary>
        public string getsymbols()
        {
            return httpGet("/v1/common/symbols", new Dictionary<string, string>(), false);
        }

        /// <summary>
        /// Order book; type is the merge step, "step0" (none) to "step5".
        /// </summary>
        public string depth(string symbol, string type)
        {
            return httpGet("/market/depth", new Dictionary<string, string> { { "symbol", symbol }, { "type", type } }, false);
        }

        /// <summary>
        /// Merged ticker: best bid and ask with their amounts, and the 24-hour figures.
        /// </summary>
        public string ticker(string symbol)
        {
            return httpGet("/market/detail/merged", new Dictionary<string, string> { { "symbol", symbol } }, false);
        }

        /// <summary>
        /// Candles; period is 1min, 5min, 15min, 30min, 60min, 1day, 1mon, 1week or 1year, size 1 to 2000.
        /// </summary>
        public string kline(string symbol, string period, string size)
        {
            return httpGet("/market/history/kline", new Dictionary<string, string> { { "symbol", symbol }, { "period", period }, { "size", size } }, false);
        }

        public string GetAllAccount()
        {
            return httpGet("/v1/account/accounts", new Dictionary<string, string>(), true);
        }

        /// <summary>
        /// The accounts of the key; an error reply gives an empty list.
        /// </summary>
        public List<Account> GetAccount()
        {
            var reply = JObject.Parse(GetAllAccount());
            if (reply["status"]?.ToString() != "ok") return new List<Account>();
            return reply["data"].ToObject<List<Account>>();
        }

        public string balance(string accountid)
        {
            return httpGet("/v1/account/accounts/" + accountid + "/balance", new Dictionary<string, string>(), true);
        }

        /// <summary>
        /// Places an order; type is buy-limit, sell-limit, buy-market or sell-market. A market buy's
        /// amount is in the quote currency, and market orders send no price.
        /// </summary>
        public string trade(string accountid, string symbol, string type, string price, string amount)
        {
            var body = new Dictionary<string, string> { { "account-id", accountid }, { "amount", amount } };
            if (!string.IsNullOrEmpty(price)) body.Add("price", price);
            body.Add("source", "api");
            body.Add("symbol", symbol);
            body.Add("type", type);
            return httpPost("/v1/order/orders/place", JsonConvert.SerializeObject(body));
        }

        public string orders(string orderid)
        {
            return httpGet("/v1/order/orders/" + orderid, new Dictionary<string, string>(), true);
        }

        public string submitcancel(string orderid)
        {
            return httpPost("/v1/order/orders/" + orderid + "/submitcancel", "");
        }

        #region private method
        /// <summary>
        /// The signed query: the parameters with AccessKeyId, SignatureMethod, SignatureVersion and
        /// Timestamp, sorted by name, URL-encoded, and then Signature, the base64 HMAC-SHA256 of
        /// "METHOD\nhost\npath\nquery".
        /// </summary>
        private string signedQuery(string method, string path, Dictionary<string, string> paras)
        {
            paras.Add("AccessKeyId", apiKey);
            paras.Add("SignatureMethod", "HmacSHA256");
            paras.Add("SignatureVersion", "2");
            paras.Add("Timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss"));
            var query = string.Join("&", paras.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + UrlEncode(p.Value)));
            var payload = method + "\n" + new Uri(apiUrl).Host + "\n" + path + "\n" + query;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
            {
                return query + "&Signature=" + UrlEncode(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))));
            }
        }

        private static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>
        /// Sends a GET, signed when sign is true, and returns the raw body text.
        /// </summary>
        private string httpGet(string path, Dictionary<string, string> paras, bool sign)
        {
            var query = sign ? signedQuery("GET", path, paras) : string.Join("&", paras.Select(p => p.Key + "=" + UrlEncode(p.Value)));
            var client = new RestClient(apiUrl + path + (query == "" ? "" : "?" + query));
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        /// <summary>
        /// Sends a signed POST with body as its JSON body and returns the raw body text.
        /// </summary>
        private string httpPost(string path, string body)
        {
            var client = new RestClient(apiUrl + path + "?" + signedQuery("POST", path, new Dictionary<string, string>()));
            var request = new RestRequest(Method.POST);
            request.AddParameter("application/json", body == "" ? "{}" : body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
        #endregion
    }
}
