/*
 * Gets Gate.io market data and places, queries and cancels orders. Market calls build a URL and go
 * through httpGet unsigned. Private calls fill two Hashtables: paraskey maps a running number to a
 * field name, and parasvalue maps that name to its value. httpPost joins them into a form body,
 * signs it with HMACSHA512Encrypt and posts it. getCandlestick2 first turns its period into
 * seconds with PeriodSeconds.
 */
using System;
using System.Collections;
using System.Text;
using RestSharp;
using System.Security.Cryptography;

namespace PrileDor.Component.Restapi.GateIo
{
    /// <summary>
    /// Client for Gate.io (API v2). Market data are GETs on the data host with the pair in the
    /// path; private calls are form POSTs to /private/..., signed by HMAC-SHA512 over the exact
    /// body, with the key and signature sent as the KEY and SIGN headers.
    /// </summary>
    public class GateIoRestApi
    {
        /// <summary>
        /// Sent unchanged as the KEY header of each private call.
        /// </summary>
        private String apiKey = "";
        /// <summary>
        /// Only used as the HMAC-SHA512 key; it is never sent.
        /// </summary>
        private String secretKey = "";

        /// <summary>
        /// Static, so changing either URL affects every instance.
        /// </summary>
        public static String apiUrl = "https://data.gateio.co/api2/1";
        public static String privateUrl = "https://api.gateio.co/api2/1/private";

        /// <summary>
        /// The secret comes first, as in the other clients.
        /// </summary>
        public GateIoRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度数据
        public string getOrderBook(String symbol)
        {
            // The pair goes straight into the path unescaped, for example "/orderBook/eth_btc".
            return httpGet(apiUrl + "/orderBook/" + symbol);
        }

        /// <summary>
        /// Candles of period ("1min", "5min", "60min", "1day", "1week", ...) covering the last
        /// limit periods: group_sec is the period in seconds, range_hour the hours that span.
        /// </summary>
        public string getCandlestick2(String symbol, String limit, String period)
        {
            long groupSec = PeriodSeconds(period);
            // This rounds up to whole hours. For limit "100" and "5min": 100*300 = 30000, plus
            // 3599 gives 33599, divided by 3600 gives 9 hours. A limit of "0" gives 0 and is
            // raised to 1. A non-numeric limit makes Convert.ToInt64 throw.
            long rangeHour = Math.Max(1, (Convert.ToInt64(limit) * groupSec + 3599) / 3600);
            return httpGet(apiUrl + "/candlestick2/" + symbol + "?group_sec=" + groupSec + "&range_hour=" + rangeHour);
        }

        public string getBalances()
        {
            // Both tables are empty, so the signed body is the empty string.
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            return httpPost(privateUrl + "/balances", paraskey, parasvalue);
        }

        public string buy(String symbol, String price, String amount)
        {
            // buy and sell differ only in the path that newOrder appends to privateUrl.
            return newOrder("/buy", symbol, price, amount);
        }

        public string sell(String symbol, String price, String amount)
        {
            return newOrder("/sell", symbol, price, amount);
        }

        public string getOrder(String orderNumber, String symbol)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            // The numbered keys only pair each field with its value. The field order in the body
            // follows how the Hashtable enumerates its keys.
            paraskey.Add("1", "orderNumber");
            parasvalue.Add("orderNumber", orderNumber);
            paraskey.Add("2", "currencyPair");
            parasvalue.Add("currencyPair", symbol);
            return httpPost(privateUrl + "/getOrder", paraskey, parasvalue);
        }

        public string cancelOrder(String orderNumber, String symbol)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "orderNumber");
            parasvalue.Add("orderNumber", orderNumber);
            paraskey.Add("2", "currencyPair");
            parasvalue.Add("currencyPair", symbol);
            return httpPost(privateUrl + "/cancelOrder", paraskey, parasvalue);
        }

        /// <summary>
        /// The price goes out under the field name "rate".
        /// </summary>
        private string newOrder(String path, String symbol, String price, String amount)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "currencyPair");
            parasvalue.Add("currencyPair", symbol);
            paraskey.Add("2", "rate");
            parasvalue.Add("rate", price);
            paraskey.Add("3", "amount");
            parasvalue.Add("amount", amount);
            return httpPost(privateUrl + path, paraskey, parasvalue);
        }

        private static long PeriodSeconds(String period)
        {
            // The leading digits are the count and the rest is the unit. "5min" gives unit "min"
            // and count 5. "day" has no digits, so its count defaults to 1.
            String unit = period.TrimStart("0123456789".ToCharArray());
            long count = period.Length > unit.Length ? Convert.ToInt64(period.Substring(0, period.Length - unit.Length)) : 1;
            switch (unit)
            {
                case "hour": return count * 3600;
                case "day": return count * 86400;
                case "week": return count * 604800;
                case "mon": return count * 2592000;
                // "min" and any unknown unit are counted as minutes, so "5min" gives 300 and "abc"
                // gives 60.
                default: return count * 60;
            }
        }

        private string httpGet(String url)
        {
            RestSharp.RestClient client = new RestSharp.RestClient(url);
            RestRequest request = new RestRequest(Method.GET);
            // Asks for a fresh reply from the server rather than a cached copy.
            request.AddHeader("cache-control", "no-cache");
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private string httpPost(String url, Hashtable paraskey, Hashtable parasvalue)
        {
            RestSharp.RestClient client = new RestSharp.RestClient(url);
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddHeader("KEY", apiKey);

            string args = "";
            // The body is built once and used both for signing and as the request body.
            foreach (String key in paraskey.Keys)
            {
                // Only the values are percent-escaped; field names are added as they are. The
                // first pair has no leading "&", for example "currencyPair=eth_btc&rate=0.05".
                args = (args == "" ? "" : args + "&") + paraskey[key].ToString() + "=" + Uri.EscapeDataString(parasvalue[paraskey[key]].ToString());
            }
            request.AddHeader("SIGN", HMACSHA512Encrypt(args, secretKey));
            // The body is sent exactly as it was signed, so the server can check the SIGN header
            // against it.
            request.AddParameter("application/x-www-form-urlencoded", args, ParameterType.RequestBody);

            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        private string HMACSHA512Encrypt(string input, string key)
        {
            // The key and the input are UTF-8 encoded, and the 64-byte digest comes out as 128
            // lower-case hex characters.
            var data = new HMACSHA512(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
    }
}
