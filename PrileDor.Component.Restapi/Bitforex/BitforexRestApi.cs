/*
 * Wraps Bitforex v1. Ticker, depth and kline requests go through httpGet as unsigned GETs, with
 * the query already in the path. The order, cancel, order-info and balance calls each build a new
 * Hashtable of fields and pass it to httpPost. httpPost adds the access key and a millisecond
 * nonce, sorts all fields by name, and signs the path together with that query. It then posts with
 * every field, and the signature last, in the URL and no body. Responses come back as raw text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using RestSharp;
using System.Security.Cryptography;

namespace PrileDor.Component.Restapi.Bitforex
{
    /// <summary>
    /// Client for Bitforex (API v1). Symbols are "coin-quote-base", e.g. coin-usdt-btc. Market data
    /// are GETs; private calls are POSTs whose parameters, with accessKey and a millisecond nonce,
    /// go in the query string, signed by signData: the HMAC-SHA256 of "path?params sorted by name".
    /// </summary>
    public class BitforexRestApi
    {
        /// <summary>
        /// apiKey is sent as accessKey; secretKey is only the HMAC key and never leaves the client.
        /// </summary>
        private String apiKey = "";
        private String secretKey = "";

        public static String apiUrl = "https://api.bitforex.com";

        /// <summary>
        /// The secret comes first, as in the other clients.
        /// </summary>
        public BitforexRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //24小时行情
        public string getTickerInfo(String symbol)
        {
            return httpGet("/api/v1/market/ticker?symbol=" + symbol);
        }

        //深度
        public string getDepthInfo(String symbol, int size)
        {
            return httpGet("/api/v1/market/depth?symbol=" + symbol + "&size=" + size);
        }

        //K线，ktype: 1min 5min 15min 30min 1hour 2hour 4hour 12hour 1day 1week 1month
        public string getKlineInfo(String symbol, String ktype, int size)
        {
            return httpGet("/api/v1/market/kline?symbol=" + symbol + "&ktype=" + ktype + "&size=" + size);
        }

        //下单，tradeType 1 买入 2 卖出
        public string createOrder(String symbol, double price, double amount, int tradeType)
        {
            Hashtable parasvalue = new Hashtable();
            parasvalue.Add("symbol", symbol);
            // InvariantCulture keeps '.' as the decimal mark, so 0.5 becomes "0.5" even where the
            // machine culture writes "0,5".
            parasvalue.Add("price", price.ToString(CultureInfo.InvariantCulture));
            parasvalue.Add("amount", amount.ToString(CultureInfo.InvariantCulture));
            parasvalue.Add("tradeType", tradeType.ToString());
            return httpPost("/api/v1/trade/placeOrder", parasvalue);
        }

        public string cancelOrder(String symbol, String orderId)
        {
            Hashtable parasvalue = new Hashtable();
            parasvalue.Add("symbol", symbol);
            parasvalue.Add("orderId", orderId);
            return httpPost("/api/v1/trade/cancelOrder", parasvalue);
        }

        /// <summary>
        /// Same fields as cancelOrder; only the path differs.
        /// </summary>
        public string getOrderInfo(String symbol, String orderId)
        {
            Hashtable parasvalue = new Hashtable();
            parasvalue.Add("symbol", symbol);
            parasvalue.Add("orderId", orderId);
            return httpPost("/api/v1/trade/orderInfo", parasvalue);
        }

        public string getAllBalance()
        {
            // With an empty table, the signed text holds just the added fields, e.g.
            // "/api/v1/fund/allAccount?accessKey=K&nonce=N".
            return httpPost("/api/v1/fund/allAccount", new Hashtable());
        }

        /// <summary>
        /// No signature or key is added, so this only suits the public market endpoints.
        /// </summary>
        private string httpGet(String path)
        {
            RestSharp.RestClient client = new RestSharp.RestClient(apiUrl + path);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("cache-control", "no-cache");
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private string httpPost(String path, Hashtable parasvalue)
        {
            // This changes the caller's table, and Add throws ArgumentException if it already
            // holds accessKey or nonce, so a table cannot be passed twice.
            parasvalue.Add("accessKey", apiKey);
            parasvalue.Add("nonce", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString());
            // The ordinal sort compares character codes; for placeOrder it gives accessKey,
            // amount, nonce, price, symbol, tradeType. Values are not escaped, so the signed text
            // matches the URL text exactly.
            string args = string.Join("&", parasvalue.Keys.Cast<String>().OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => k + "=" + parasvalue[k].ToString()));
            // The signed text includes the path, e.g.
            // "/api/v1/trade/cancelOrder?accessKey=K&nonce=N&orderId=O&symbol=S"; signData is
            // appended afterwards and is not part of it.
            string signData = HMACSHA256Encrypt(path + "?" + args, secretKey);

            RestSharp.RestClient client = new RestSharp.RestClient(apiUrl + path + "?" + args + "&signData=" + signData);
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("cache-control", "no-cache");
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        /// <summary>
        /// The 32-byte HMAC is returned as 64 lowercase hex characters, with the dashes of
        /// BitConverter removed.
        /// </summary>
        private string HMACSHA256Encrypt(string input, string key)
        {
            var data = new HMACSHA256(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
    }
}
