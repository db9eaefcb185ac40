using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace PrileDor.Component.Restapi.FatBtc
{
    /// <summary>
    /// FatBTC REST client, as FatBTC's REST API document describes it. Private calls carry api_key,
    /// timestamp (seconds), sign_type and sign: the first 28 characters of the lower-case MD5 of the
    /// sorted non-empty name=value pairs joined by "&amp;", followed by "&amp;apiSecret=" and the secret.
    /// POST and DELETE send them in a JSON body; GET signs api_key, sign_type and timestamp and puts
    /// them at the end of the path. The raw reply text is returned.
    /// </summary>
    public class FatBtcRestApi
    {
        public static string apiUrl = "https://www.fatbtc.com";
        public static string siteId = "1";

        string apiKey = "";
        string secretKey = "";

        public FatBtcRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        public string getDepth(string symbol)
        {
            var client = new RestClient(apiUrl + "/m/depth/" + symbol);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        /// <summary>
        /// tradeType is "buy" or "sell", type "limit" or "market". o_no, the client's order
        /// number, is new for each order.
        /// </summary>
        public string newOrder(string tradeType, string type, string symbol, string price, string amount)
        {
            return httpRequest(Method.POST, "/order/api/order", new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "symbol", symbol }, { "o_type", tradeType }, { "o_price_type", type }, { "price", price }, { "volume", amount },
                { "o_no", Guid.NewGuid().ToString("N") },
            });
        }

        /// <summary>
        /// The order's trades (fills).
        /// </summary>
        public string getOrderDetail(string symbol, string orderid)
        {
            return httpGet("/m/api/o/order/trades/" + symbol + "/" + orderid);
        }

        public string cancelOrder(string symbol, string orderid)
        {
            return httpRequest(Method.DELETE, "/order/api/order", new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "symbol", symbol }, { "id", orderid },
            });
        }

        /// <summary>
        /// The account's orders in a market, all states (status 2), page after, limit per page.
        /// </summary>
        public string getOrderList(string symbol, string after, string limit)
        {
            return httpGet("/m/api/o/orders/" + symbol + "/" + after + "/" + limit + "/2");
        }

        public string getCurrencyList()
        {
            return httpGet("/m/api/a/accounts/" + siteId);
        }

        private string httpGet(string path)
        {
            var param = sign(new SortedDictionary<string, string>(StringComparer.Ordinal));
            var client = new RestClient(apiUrl + path + "/" + apiKey + "/" + param["timestamp"] + "/" + param["sign_type"] + "/" + param["sign"]);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        private string httpRequest(Method method, string path, SortedDictionary<string, string> param)
        {
            param["site_id"] = siteId;
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(method);
            request.AddParameter("application/json", JsonConvert.SerializeObject(sign(param)), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private SortedDictionary<string, string> sign(SortedDictionary<string, string> param)
        {
            param["api_key"] = apiKey;
            param["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            param["sign_type"] = "MD5";
            string text = string.Concat(param.Where(p => p.Value != "" && p.Key != "sign").Select(p => p.Key + "=" + p.Value + "&")) + "apiSecret=" + secretKey;
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                param["sign"] = BitConverter.ToString(hash).Replace("-", "").ToLower().Substring(0, 28);
            }
            return param;
        }
    }
}
