using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.FatBtc
{
    /// <summary>
    /// FatBTC REST client. Private calls carry site_id, api_key, timestamp, sign_type and sign, the
    /// MD5 of the sorted name=value pairs followed by the secret key. The raw reply text is
    /// returned.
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
        /// tradeType is "buy" or "sell", type "limit" or "market".
        /// </summary>
        public string newOrder(string tradeType, string type, string symbol, string price, string amount)
        {
            return httpRequest(Method.POST, "/order/api/order", new SortedDictionary<string, string>
            {
                { "symbol", symbol }, { "trade_type", tradeType }, { "order_type", type }, { "price", price }, { "amount", amount },
            });
        }

        public string getOrderDetail(string symbol, string orderid)
        {
            return httpRequest(Method.GET, "/order/api/order/" + siteId + "/" + symbol + "/" + orderid, new SortedDictionary<string, string>());
        }

        public string cancelOrder(string symbol, string orderid)
        {
            return httpRequest(Method.DELETE, "/order/api/order/" + siteId + "/" + symbol + "/" + orderid, new SortedDictionary<string, string>());
        }

        /// <summary>
        /// The account's orders in a market, page after, limit per page.
        /// </summary>
        public string getOrderList(string symbol, string after, string limit)
        {
            return httpRequest(Method.GET, "/order/api/orders/" + siteId + "/" + symbol, new SortedDictionary<string, string>
            {
                { "page", after }, { "page_size", limit },
            });
        }

        public string getCurrencyList()
        {
            return httpRequest(Method.GET, "/user/api/balances/" + siteId, new SortedDictionary<string, string>());
        }

        private string httpRequest(Method method, string path, SortedDictionary<string, string> param)
        {
            param["site_id"] = siteId;
            param["api_key"] = apiKey;
            param["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            param["sign_type"] = "MD5";
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join("&", param.Select(p => p.Key + "=" + p.Value)) + secretKey));
                param["sign"] = BitConverter.ToString(hash).Replace("-", "").ToUpper();
            }
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(method);
            foreach (var item in param)
            {
                request.AddParameter(item.Key, item.Value);
            }
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
    }
}
