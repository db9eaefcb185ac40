using System;
using System.Text;
using RestSharp;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace PrileDor.Component.Restapi.BigOne
{
    /// <summary>
    /// Client for BigONE (API v2). Market data are plain GETs; private calls send
    /// "Authorization: Bearer" with a JWT signed by HMAC-SHA256 with the secret, whose payload
    /// holds the type "OpenAPI", the API key as sub and a nonce in nanoseconds.
    /// </summary>
    public class BigOneRestApi
    {
        private String apiKey = "";
        private String secretKey = "";

        public static String apiUrl = "https://big.one/api/v2";

        /// <summary>
        /// The secret comes first, as in the other clients.
        /// </summary>
        public BigOneRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度数据
        public string getOrderBook(String symbol)
        {
            return httpRequest(Method.GET, "/markets/" + symbol + "/depth", null);
        }

        //下单，side 为 BID 或 ASK
        public string newOrders(String symbol, String side, String price, String amount)
        {
            JObject body = new JObject();
            body["market_id"] = symbol;
            body["side"] = side;
            body["price"] = price;
            body["amount"] = amount;
            return httpRequest(Method.POST, "/viewer/orders", body);
        }

        public string cancel(String order_id)
        {
            return httpRequest(Method.POST, "/viewer/orders/" + order_id + "/cancel", new JObject());
        }

        private string httpRequest(Method method, String path, JObject body)
        {
            RestSharp.RestClient client = new RestSharp.RestClient(apiUrl + path);
            RestRequest request = new RestRequest(method);
            request.AddHeader("cache-control", "no-cache");
            if (body != null)
            {
                request.AddHeader("Authorization", "Bearer " + createToken());
                request.AddParameter("application/json", body.ToString(Newtonsoft.Json.Formatting.None), ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private string createToken()
        {
            long nonce = (DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks * 100;
            string header = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}");
            string payload = Base64Url("{\"type\":\"OpenAPI\",\"sub\":\"" + apiKey + "\",\"nonce\":" + nonce + "}");
            byte[] signature = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)).ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload));
            return header + "." + payload + "." + Base64Url(signature);
        }

        private static string Base64Url(string text)
        {
            return Base64Url(Encoding.UTF8.GetBytes(text));
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
