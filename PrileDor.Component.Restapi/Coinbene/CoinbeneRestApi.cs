using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace PrileDor.Component.Restapi.Coinbene
{
    /// <summary>
    /// CoinBene REST client (v1). Trade calls are POSTs of a JSON body holding apiid, timestamp and
    /// sign: the MD5 of the sorted "name=value" pairs, secret included, joined with "&amp;" and
    /// upper-cased; the secret itself is not sent. The raw reply text is returned.
    /// </summary>
    public class CoinbeneRestApi
    {
        public static string apiUrl = "https://api.coinbene.com/v1";

        string apiKey = "";
        string secretKey = "";

        public CoinbeneRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Order book of a market such as "btcusdt", depth levels each side.
        /// </summary>
        public string getOrderBook(string symbol, string depth)
        {
            var client = new RestClient(apiUrl + "/market/orderbook?symbol=" + symbol + "&depth=" + depth);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        /// <summary>
        /// Places a limit order; type is "buy-limit" or "sell-limit".
        /// </summary>
        public string newOrder(string price, string quantity, string symbol, string type)
        {
            return signedPost("/trade/order/place", new SortedDictionary<string, string>
            {
                { "price", price }, { "quantity", quantity }, { "symbol", symbol }, { "type", type },
            });
        }

        public string orderInfo(string orderid)
        {
            return signedPost("/trade/order/info", new SortedDictionary<string, string> { { "orderid", orderid } });
        }

        public string cancel(string orderid)
        {
            return signedPost("/trade/order/cancel", new SortedDictionary<string, string> { { "orderid", orderid } });
        }

        private string signedPost(string path, SortedDictionary<string, string> param)
        {
            param["apiid"] = apiKey;
            param["secret"] = secretKey;
            param["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            string text = string.Join("&", param.Select(p => p.Key + "=" + p.Value)).ToUpper();
            using (var md5 = MD5.Create())
            {
                param["sign"] = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
            param.Remove("secret");
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(param), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
    }
}
