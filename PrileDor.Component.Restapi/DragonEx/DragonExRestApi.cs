using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PrileDor.Component.Restapi.DragonEx
{
    /// <summary>
    /// DragonEx open API client (v1). Every request is signed in the auth header as
    /// "key:signature", the Base64 HMAC-SHA1 of method, Content-Sha1, Content-Type, Date and
    /// path, and carries Date. Private calls are JSON POSTs that also carry the token got from
    /// /api/v1/token/new/, got anew once it expires. Markets are named by their symbol_id. The raw
    /// reply text is returned.
    /// </summary>
    public class DragonExRestApi
    {
        public static string apiUrl = "https://openapi.dragonex.io";

        const string tokenPath = "/api/v1/token/new/";

        string apiKey = "";
        string secretKey = "";
        string token = "";
        long tokenExpire = 0;

        public DragonExRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// The buy and the sell side of the book, as {"buys": reply, "sells": reply}.
        /// </summary>
        public string getDepth(string symbol)
        {
            string buys = httpGet("/api/v1/market/buy/?symbol_id=" + symbol);
            string sells = httpGet("/api/v1/market/sell/?symbol_id=" + symbol);
            return "{\"buys\":" + buys + ",\"sells\":" + sells + "}";
        }

        public string getMarketKLine(string symbol, string st, string direction, string count, string kline_type)
        {
            return httpGet("/api/v1/market/kline/?symbol_id=" + symbol + "&st=" + st + "&direction=" + direction
                + "&count=" + count + "&kline_type=" + kline_type);
        }

        public string buyOrder(string symbol, string price, string volume)
        {
            return httpPost("/api/v1/order/buy/", new JObject { ["symbol_id"] = symbol, ["price"] = price, ["volume"] = volume });
        }

        public string sellOrder(string symbol, string price, string volume)
        {
            return httpPost("/api/v1/order/sell/", new JObject { ["symbol_id"] = symbol, ["price"] = price, ["volume"] = volume });
        }

        public string cancelOrder(string symbol, string orderid)
        {
            return httpPost("/api/v1/order/cancel/", new JObject { ["symbol_id"] = symbol, ["order_id"] = orderid });
        }

        public string getOrderDetail2(string symbol, string orderid)
        {
            return httpPost("/api/v1/order/detail2/", new JObject { ["symbol_id"] = symbol, ["order_id"] = orderid });
        }

        /// <summary>
        /// The exchange's markets, each symbol with its symbol_id.
        /// </summary>
        public string getAllSymbols()
        {
            return httpGet("/api/v1/symbol/all/");
        }

        /// <summary>
        /// The account's coins, each with its total volume and the part of it frozen.
        /// </summary>
        public string getUserOwn()
        {
            return httpPost("/api/v1/user/own/", new JObject());
        }

        private string httpGet(string path)
        {
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            sign(request, "GET", "", path.Split('?')[0]);
            return client.Execute(request).Content.ToString();
        }

        private string httpPost(string path, JObject body)
        {
            string content = body.ToString(Newtonsoft.Json.Formatting.None);
            string contentSha1;
            using (var sha1 = SHA1.Create())
            {
                contentSha1 = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace("-", "").ToLower();
            }
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(Method.POST);
            if (path != tokenPath)
            {
                if (token == "" || DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= tokenExpire)
                {
                    newToken();
                }
                request.AddHeader("token", token);
            }
            request.AddHeader("Content-Sha1", contentSha1);
            sign(request, "POST", contentSha1, path);
            request.AddParameter("application/json", content, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        /// <summary>
        /// Gets a new token, which replaces the key's earlier one; a refused request leaves none.
        /// </summary>
        private void newToken()
        {
            var reply = JObject.Parse(httpPost(tokenPath, new JObject()));
            if (reply.Value<bool>("ok"))
            {
                token = (string)reply["data"]["token"];
                tokenExpire = (long)reply["data"]["expire_time"];
            }
        }

        /// <summary>
        /// Adds the Date header and auth, "key:signature".
        /// </summary>
        private void sign(RestRequest request, string method, string contentSha1, string path)
        {
            string date = DateTime.UtcNow.ToString("r");
            string signature;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey)))
            {
                string text = method + "\n" + contentSha1 + "\napplication/json\n" + date + "\n" + path;
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
            request.AddHeader("auth", apiKey + ":" + signature);
            request.AddHeader("Date", date);
        }
    }
}
