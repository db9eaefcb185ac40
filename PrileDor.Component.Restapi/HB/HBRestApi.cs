using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.HB
{
    /// <summary>
    /// HB REST client. Private calls carry api_key, timestamp and sign, the hex HMAC-SHA256 of the
    /// sorted name=value pairs keyed with the secret key. The raw reply text is returned. This
    /// exchange's published API could not be found: the host and paths are the ones this client
    /// defines, with the replies that HbRestApi reads.
    /// </summary>
    public class HBRestApi
    {
        public static string apiUrl = "https://api.hb.top/v1";

        string apiKey = "";
        string secretKey = "";

        public HBRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Buy and sell levels of a market such as "btc_usdt", size levels each.
        /// </summary>
        public string getDepth(string symbol, string size)
        {
            return httpRequest(Method.GET, "/market/depth", new SortedDictionary<string, string> { { "symbol", symbol }, { "size", size } }, false);
        }

        /// <summary>
        /// The last size candles of a period: 1min, 5min, 15min, 30min, 60min, 1day or 1week.
        /// </summary>
        public string getKline(string symbol, string period, string size)
        {
            return httpRequest(Method.GET, "/market/kline", new SortedDictionary<string, string> { { "symbol", symbol }, { "period", period }, { "size", size } }, false);
        }

        /// <summary>
        /// Places an order; side is "buy" or "sell", type "limit" or "market" (a market order's price is not used).
        /// </summary>
        public string newOrder(string symbol, string side, string type, string price, string amount)
        {
            return httpRequest(Method.POST, "/order/place", new SortedDictionary<string, string>
            {
                { "symbol", symbol }, { "side", side }, { "type", type }, { "price", price }, { "amount", amount },
            }, true);
        }

        public string cancelOrder(string orderid)
        {
            return httpRequest(Method.POST, "/order/cancel", new SortedDictionary<string, string> { { "order_id", orderid } }, true);
        }

        public string getOrderInfor(string orderid)
        {
            return httpRequest(Method.GET, "/order/info", new SortedDictionary<string, string> { { "order_id", orderid } }, true);
        }

        public string getOrderList(string symbol)
        {
            return httpRequest(Method.GET, "/order/list", new SortedDictionary<string, string> { { "symbol", symbol } }, true);
        }

        public string getAccountBalance()
        {
            return httpRequest(Method.GET, "/account/balance", new SortedDictionary<string, string>(), true);
        }

        private string httpRequest(Method method, string path, SortedDictionary<string, string> param, bool signed)
        {
            if (signed)
            {
                param["api_key"] = apiKey;
                param["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
                {
                    string text = string.Join("&", param.Select(p => p.Key + "=" + p.Value));
                    param["sign"] = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
                }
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
