/*
 * Sends requests to an exchange's REST API and returns each reply body as text. The order-book
 * read is unsigned. Placing, looking up and cancelling orders all go through signedRequest, which
 * adds the key and a millisecond tonce to a key-sorted parameter set, signs it, and sends every
 * parameter in the query string. Each call builds a new RestClient, so no connection state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.Ocx
{
    /// <summary>
    /// OCX REST client (v2). Signed calls carry access_key, tonce and an HMAC-SHA256 signature of
    /// "METHOD|path|sorted query"; the raw reply text is returned.
    /// </summary>
    public class OcxRestApi
    {
        public static string apiUrl = "https://openapi.ocx.com";
        public static string apiVersion = "/api/v2";

        string apiKey = "";
        string secretKey = "";

        public OcxRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Order book of a market such as "btcusdt".
        /// </summary>
        public string getDepth(string symbol)
        {
            // The symbol goes into the URL as given, with no signing or extra parameters.
            var client = new RestClient(apiUrl + apiVersion + "/depth?market_code=" + symbol);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        /// <summary>
        /// Places a limit order; side is "buy" or "sell".
        /// </summary>
        public string newOrders(string symbol, string side, string price, string volume)
        {
            return signedRequest(Method.POST, "/orders", new SortedDictionary<string, string>
            {
                { "market_code", symbol }, { "side", side }, { "price", price }, { "volume", volume },
            });
        }

        public string getOrdersId(string orderId)
        {
            return signedRequest(Method.GET, "/orders/" + orderId, new SortedDictionary<string, string>());
        }

        public string cancel(string orderId)
        {
            return signedRequest(Method.POST, "/orders/" + orderId + "/cancel", new SortedDictionary<string, string>());
        }

        /// <summary>
        /// The caller's dictionary gains access_key and tonce. Because it stays sorted by key, the
        /// same text is both signed and sent.
        /// </summary>
        private string signedRequest(Method method, string path, SortedDictionary<string, string> param)
        {
            param["access_key"] = apiKey;
            // The tonce is the current Unix time in milliseconds, so it differs between calls.
            param["tonce"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            string query = string.Join("&", param.Select(p => p.Key + "=" + p.Value));
            // For example, cancelling order 5 signs
            // "POST|/api/v2/orders/5/cancel|access_key=K&tonce=T", since access_key sorts before
            // tonce.
            string payload = method.ToString() + "|" + apiVersion + path + "|" + query;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
            {
                // The result is a 64-character lowercase hex digest.
                string signature = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).Replace("-", "").ToLower();
                // The signature is appended after the signed query, so it is not part of its own
                // input.
                var client = new RestClient(apiUrl + apiVersion + path + "?" + query + "&signature=" + signature);
                return client.Execute(new RestRequest(method)).Content.ToString();
            }
        }
    }
}
