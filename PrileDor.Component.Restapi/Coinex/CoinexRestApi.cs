using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace PrileDor.Component.Restapi.Coinex
{
    /// <summary>
    /// CoinEx REST client (v1). Signed calls carry access_id and tonce; the authorization header is
    /// the upper-case MD5 of the sorted "name=value" pairs joined with "&amp;" and followed by
    /// "&amp;secret_key=" and the secret. GET and DELETE send the parameters in the query, POST as a
    /// JSON body. The raw reply text is returned.
    /// </summary>
    public class CoinexRestApi
    {
        public static string apiUrl = "https://api.coinex.com/v1";

        string apiKey = "";
        string secretKey = "";

        public CoinexRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        public string getTicker(string market)
        {
            return publicGet("/market/ticker?market=" + market);
        }

        /// <summary>
        /// Order book of a market such as "BTCUSDT", limit levels each side, merged by the merge step ("0": none).
        /// </summary>
        public string getDepth(string market, string limit, string merge)
        {
            return publicGet("/market/depth?market=" + market + "&limit=" + limit + "&merge=" + merge);
        }

        /// <summary>
        /// The last limit candles of a market; type is the period, such as "1min" or "1hour".
        /// </summary>
        public string getkline(string market, string limit, string type)
        {
            return publicGet("/market/kline?market=" + market + "&limit=" + limit + "&type=" + type);
        }

        public string getBalance()
        {
            return signedRequest(Method.GET, "/balance/info", new SortedDictionary<string, string>());
        }

        /// <summary>
        /// Places an order: side "buy" or "sell", type "limit" or "market" (a market buy's amount is
        /// the quote amount to spend).
        /// </summary>
        public string newOrder(string market, string side, string type, string price, string amount)
        {
            var param = new SortedDictionary<string, string> { { "market", market }, { "type", side }, { "amount", amount } };
            if (type == "limit") param["price"] = price;
            return signedRequest(Method.POST, "/order/" + type, param);
        }

        public string queryOrderId(string market, string id)
        {
            return signedRequest(Method.GET, "/order", new SortedDictionary<string, string> { { "market", market }, { "id", id } });
        }

        public string cancel(string market, string id)
        {
            return signedRequest(Method.DELETE, "/order/pending", new SortedDictionary<string, string> { { "market", market }, { "id", id } });
        }

        private string publicGet(string pathAndQuery)
        {
            var client = new RestClient(apiUrl + pathAndQuery);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        private string signedRequest(Method method, string path, SortedDictionary<string, string> param)
        {
            param["access_id"] = apiKey;
            param["tonce"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            string query = string.Join("&", param.Select(p => p.Key + "=" + p.Value));
            string authorization;
            using (var md5 = MD5.Create())
            {
                authorization = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(query + "&secret_key=" + secretKey))).Replace("-", "").ToUpper();
            }
            var client = new RestClient(apiUrl + path + (method == Method.POST ? "" : "?" + query));
            var request = new RestRequest(method);
            request.AddHeader("authorization", authorization);
            if (method == Method.POST)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(param), ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
    }
}
