using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.AtThree
{
    /// <summary>
    /// AtThree open API client. Each call carries api_key, time and sign: the MD5 of the sorted
    /// name-value pairs joined without separators, followed by the secret key. The raw reply text
    /// is returned.
    /// </summary>
    public class AtThreeRestApi
    {
        public static string apiUrl = "https://api.atthree.com/open/api";

        string apiKey = "";
        string secretKey = "";

        public AtThreeRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Order book of a market such as "btcusdt"; type is the merge step, "step0" for none.
        /// </summary>
        public string getDepth(string symbol, string type)
        {
            return httpRequest(Method.GET, "/market_dept", new SortedDictionary<string, string> { { "symbol", symbol }, { "type", type } });
        }

        /// <summary>
        /// Candles of a market, period minutes each (1, 5, 15, 30, 60, ...), the last size of them.
        /// </summary>
        public string getKline(string symbol, string period, string size)
        {
            return httpRequest(Method.GET, "/get_records", new SortedDictionary<string, string> { { "symbol", symbol }, { "period", period }, { "size", size } });
        }

        /// <summary>
        /// Every market with its price and amount precision.
        /// </summary>
        public string getSymbols()
        {
            return httpRequest(Method.GET, "/common/symbols", new SortedDictionary<string, string>());
        }

        public string getAccount()
        {
            return httpRequest(Method.GET, "/user/account", new SortedDictionary<string, string>());
        }

        /// <summary>
        /// Places an order: side "BUY" or "SELL", type "1" limit or "2" market.
        /// </summary>
        public string newOrder(string side, string type, string volume, string price, string symbol)
        {
            return httpRequest(Method.POST, "/create_order", new SortedDictionary<string, string>
            {
                { "side", side }, { "type", type }, { "volume", volume }, { "price", price }, { "symbol", symbol },
            });
        }

        public string getOrder(string orderId, string symbol)
        {
            return httpRequest(Method.GET, "/order_info", new SortedDictionary<string, string> { { "order_id", orderId }, { "symbol", symbol } });
        }

        public string cancel(string orderId, string symbol)
        {
            return httpRequest(Method.POST, "/cancel_order", new SortedDictionary<string, string> { { "order_id", orderId }, { "symbol", symbol } });
        }

        private string httpRequest(Method method, string path, SortedDictionary<string, string> param)
        {
            param["api_key"] = apiKey;
            param["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(param.Select(p => p.Key + p.Value)) + secretKey));
                param["sign"] = BitConverter.ToString(hash).Replace("-", "").ToLower();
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
