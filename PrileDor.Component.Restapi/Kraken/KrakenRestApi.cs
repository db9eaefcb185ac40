using System;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.Kraken
{
    /// <summary>
    /// Client for the Kraken REST API (version 0). Public calls are GETs; private calls are form
    /// POSTs with a millisecond nonce, the API key in the API-Key header and API-Sign, the
    /// HMAC-SHA512 (keyed with the base64-decoded secret) of the path followed by the SHA-256 of
    /// nonce plus body. Every method returns the raw response body text.
    /// </summary>
    public class KrakenRestApi
    {
        public static string apiUrl = "https://api.kraken.com";
        public static string apiVersion = "0";

        string apiKey = "";
        string secretKey = "";

        /// <summary>
        /// The secret key comes first and the API key second; extend1 is accepted for callers that
        /// pass a third value and is not used.
        /// </summary>
        public KrakenRestApi(string secret_key, string api_key, string extend1)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度 pair 样例：XBTUSD count 每边档数
        public string getDepth(string pair, string count)
        {
            try
            {
                return httpGet("/" + apiVersion + "/public/Depth?pair=" + pair + "&count=" + count);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //获取K线 interval 分钟数：1, 5, 15, 30, 60, 240, 1440, 10080, 21600
        public string getkline(string pair, string interval)
        {
            try
            {
                return httpGet("/" + apiVersion + "/public/OHLC?pair=" + pair + "&interval=" + interval);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //下单 type：buy 或 sell，ordertype：limit 或 market（市价单不带价格）
        public string newOrder(string pair, string type, string ordertype, string price, string volume)
        {
            string param = "pair=" + pair + "&type=" + type + "&ordertype=" + ordertype;
            if (ordertype != "market")
            {
                param = param + "&price=" + price;
            }
            param = param + "&volume=" + volume;
            try
            {
                return httpPost("/" + apiVersion + "/private/AddOrder", param);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //按交易号查询订单
        public string queryOrderId(string txid)
        {
            try
            {
                return httpPost("/" + apiVersion + "/private/QueryOrders", "txid=" + txid);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //成交历史 start 起始时间（Unix 秒，或成交号），为空时不限
        public string queryOrder(string start)
        {
            string param = "";
            if (!string.IsNullOrEmpty(start))
            {
                param = "start=" + start;
            }
            try
            {
                return httpPost("/" + apiVersion + "/private/TradesHistory", param);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //撤单
        public string cancel(string txid)
        {
            try
            {
                return httpPost("/" + apiVersion + "/private/CancelOrder", "txid=" + txid);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //账户余额
        public string getBalance()
        {
            try
            {
                return httpPost("/" + apiVersion + "/private/Balance", "");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private string httpGet(string pathAndQuery)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(apiUrl + pathAndQuery);
                RestRequest request = new RestRequest(Method.GET);
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Puts the nonce first in the form body, signs path and body, and posts them.
        /// </summary>
        private string httpPost(string path, string param)
        {
            string result = "";
            try
            {
                string nonce = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                string body = "nonce=" + nonce + (param == "" ? "" : "&" + param);
                RestClient client = new RestClient(apiUrl + path);
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("API-Key", apiKey);
                request.AddHeader("API-Sign", sign(path, nonce, body));
                request.AddParameter("application/x-www-form-urlencoded", body, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private string sign(string path, string nonce, string body)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (HMACSHA512 hmac = new HMACSHA512(Convert.FromBase64String(secretKey)))
            {
                byte[] pathBytes = Encoding.UTF8.GetBytes(path);
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(nonce + body));
                byte[] message = new byte[pathBytes.Length + hash.Length];
                pathBytes.CopyTo(message, 0);
                hash.CopyTo(message, pathBytes.Length);
                return Convert.ToBase64String(hmac.ComputeHash(message));
            }
        }
    }
}
