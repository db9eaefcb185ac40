using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PrileDor.Component.Restapi.Coinmex
{
    /// <summary>
    /// Client for the CoinMEX spot REST API. Every call carries the ACCESS-KEY, ACCESS-SIGN,
    /// ACCESS-TIMESTAMP and ACCESS-PASSPHRASE headers; the sign is the base64 HMAC-SHA256 of
    /// timestamp + METHOD + requestPath (+ "?" + query) + body, keyed with the secret. Each
    /// method returns the raw response body text. Codes are lower case with an underscore, e.g.
    /// btc_usdt.
    /// </summary>
    public class CoinmexRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private String passphrase = "";
        public static String apiUrl = "https://www.coinmex.com";

        /// <summary>
        /// The secret comes first, then the API key, then the passphrase.
        /// </summary>
        public CoinmexRestApi(string sec_key, string api_key, string extend1)
        {
            secretKey = sec_key;
            apiKey = api_key;
            passphrase = extend1;
        }

        //获取深度
        public string getDepth(String code)
        {
            return httpRequest(Method.GET, "/api/v1/spot/public/products/" + code + "/orderbook", new Dictionary<string, string>(), null);
        }

        //获取K线 type：1min/1hour/day/week/month；从一天前到现在
        public string getkline(String code, String type)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("type", type);
            paras.Add("start", DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            paras.Add("end", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            return httpRequest(Method.GET, "/api/v1/spot/public/products/" + code + "/candles", paras, null);
        }

        /// <summary>
        /// Places an order: side buy or sell, type limit or market. size is the base amount (a
        /// limit order or a market sell), funds the quote amount of a market buy; empty values
        /// are sent as empty strings.
        /// </summary>
        public string newOrder(String code, String side, String type, String size, String price, String funds)
        {
            JObject body = new JObject();
            body.Add("code", code);
            body.Add("side", side);
            body.Add("type", type);
            body.Add("size", size);
            body.Add("price", price);
            body.Add("funds", funds);
            return httpRequest(Method.POST, "/api/v1/spot/ccex/orders", new Dictionary<string, string>(), body.ToString(Newtonsoft.Json.Formatting.None));
        }

        //按订单号查询
        public string queryOrderId(String code, String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("code", code);
            return httpRequest(Method.GET, "/api/v1/spot/ccex/orders/" + orderId, paras, null);
        }

        //按状态查询订单 status：open,filled,canceled,cancel,partially-filled
        public string queryOrder(String code, String status)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("code", code);
            paras.Add("status", status);
            return httpRequest(Method.GET, "/api/v1/spot/ccex/orders", paras, null);
        }

        //撤销指定订单，成功时回复为空
        public string cancel(String code, String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("code", code);
            return httpRequest(Method.DELETE, "/api/v1/spot/ccex/orders/" + orderId, paras, null);
        }

        //获取账户资产
        public string getBalance()
        {
            return httpRequest(Method.GET, "/api/v1/spot/ccex/account/assets", new Dictionary<string, string>(), null);
        }

        /// <summary>
        /// Sends one signed request: query in the query string, body (if any) as JSON. The body
        /// text comes back unparsed, error replies included.
        /// </summary>
        private string httpRequest(Method method, string path, Dictionary<string, string> query, string body)
        {
            string strRet = "";
            try
            {
                string queryString = string.Join("&", query.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
                string requestPath = path + (queryString == "" ? "" : "?" + queryString);
                string timestamp = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000m).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
                string sign = HmacSha256(timestamp + method.ToString().ToUpper() + requestPath + (body ?? ""), secretKey);

                var client = new RestClient(apiUrl + requestPath);
                var request = new RestRequest(method);
                request.AddHeader("ACCESS-KEY", apiKey);
                request.AddHeader("ACCESS-SIGN", sign);
                request.AddHeader("ACCESS-TIMESTAMP", timestamp);
                request.AddHeader("ACCESS-PASSPHRASE", passphrase);
                request.AddHeader("Content-Type", "application/json");
                if (body != null)
                {
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                IRestResponse response = client.Execute(request);
                strRet = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        //HMAC-SHA256，base64
        private static string HmacSha256(string message, string secret)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));
            }
        }
    }
}
