using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.Coinw
{
    /// <summary>
    /// CoinW appApi client. Every call is a POST of appApi.html with action and its parameters in the
    /// query; account calls add api_key and sign, the upper-case MD5 of the sorted "name=value"
    /// pairs (action left out) joined with "&amp;" and followed by "&amp;secret_key=" and the secret.
    /// The raw reply text is returned.
    /// </summary>
    public class CoinwRestApi
    {
        public static string apiUrl = "https://api.coinw.com/appApi.html";

        string apiKey = "";
        string secretKey = "";

        public CoinwRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Order book of a market such as "BTC_USDT".
        /// </summary>
        public string getDepth(string symbol)
        {
            return httpRequest("depth", new SortedDictionary<string, string> { { "symbol", symbol } }, false);
        }

        /// <summary>
        /// Candles of a market; step is the period in seconds ("60": one minute).
        /// </summary>
        public string getKline(string symbol, string step)
        {
            return httpRequest("kline", new SortedDictionary<string, string> { { "symbol", symbol }, { "step", step } }, false);
        }

        /// <summary>
        /// Places a limit order; type is "0" buy or "1" sell.
        /// </summary>
        public string newOrder(string symbol, string type, string price, string amount)
        {
            return httpRequest("trade", new SortedDictionary<string, string>
            {
                { "symbol", symbol }, { "type", type }, { "price", price }, { "amount", amount },
            }, true);
        }

        public string cancelOrder(string id)
        {
            return httpRequest("cancel_entrust", new SortedDictionary<string, string> { { "id", id } }, true);
        }

        public string getOrderInfor(string id)
        {
            return httpRequest("order", new SortedDictionary<string, string> { { "id", id } }, true);
        }

        /// <summary>
        /// The latest ten orders of a market.
        /// </summary>
        public string getLastEntrust(string symbol)
        {
            return httpRequest("lastentrust", new SortedDictionary<string, string> { { "symbol", symbol } }, true);
        }

        public string getUserInfor()
        {
            return httpRequest("userinfo", new SortedDictionary<string, string>(), true);
        }

        private string httpRequest(string action, SortedDictionary<string, string> param, bool signed)
        {
            if (signed)
            {
                param["api_key"] = apiKey;
                using (var md5 = MD5.Create())
                {
                    string text = string.Join("&", param.Select(p => p.Key + "=" + p.Value)) + "&secret_key=" + secretKey;
                    param["sign"] = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToUpper();
                }
            }
            var client = new RestClient(apiUrl + "?action=" + action + string.Concat(param.Select(p => "&" + p.Key + "=" + p.Value)));
            IRestResponse response = client.Execute(new RestRequest(Method.POST));
            return response.Content.ToString();
        }
    }
}
