using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.DigiFinex
{
    /// <summary>
    /// Client for the DigiFinex open API (v2). Every call, public ones included, carries apiKey, a
    /// second timestamp and an MD5 "sign" over the parameter values sorted by name with apiSecret
    /// among them; each method returns the raw response body text. Symbols put the quote asset
    /// first, e.g. usdt_btc.
    /// </summary>
    public class DigiFinexRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private String extend = "";
        public static String apiUrl = "https://openapi.digifinex.com";

        /// <summary>
        /// The secret comes first and the API key second; extend1 is kept but DigiFinex needs no
        /// third key.
        /// </summary>
        public DigiFinexRestApi(string sec_key, string api_key, string extend1)
        {
            secretKey = sec_key;
            apiKey = api_key;
            extend = extend1;
        }

        //获取行情
        public string getTicker(String symbol)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            return httpRequest(Method.GET, "/v2/ticker", paras);
        }

        //获取深度
        public string getDepth(String symbol)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            return httpRequest(Method.GET, "/v2/depth", paras);
        }

        //获取K线 type：kline_1m/kline_5m/kline_15m/kline_30m/kline_1h/kline_1d/kline_1w
        public string getkline(String symbol, String type)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            return httpRequest(Method.GET, "/v2/kline", paras);
        }

        //限价下单 type：buy/sell
        public string newOrder(String symbol, String type, String price, String amount)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("price", price);
            paras.Add("amount", amount);
            paras.Add("type", type);
            return httpRequest(Method.POST, "/v2/trade", paras);
        }

        //查询订单详情
        public string queryOrderId(String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("order_id", orderId);
            return httpRequest(Method.GET, "/v2/order_detail", paras);
        }

        //当前委托（未成交及部分成交），第一页
        public string queryOrder(String symbol)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            return httpRequest(Method.GET, "/v2/open_orders", paras);
        }

        //撤单，多个订单号以逗号分隔
        public string cancel(String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("order_id", orderId);
            return httpRequest(Method.POST, "/v2/cancel_order", paras);
        }

        //获取资产
        public string getBalance()
        {
            return httpRequest(Method.GET, "/v2/myposition", new Dictionary<string, string>());
        }

        /// <summary>
        /// Adds apiKey, timestamp and sign to paras and sends them as the query (GET) or as a form
        /// body (POST). The body text comes back unparsed, error replies included.
        /// </summary>
        private string httpRequest(Method method, string path, Dictionary<string, string> paras)
        {
            string strRet = "";
            try
            {
                paras.Add("apiKey", apiKey);
                paras.Add("timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
                // The signed text is the values of every parameter and apiSecret, in the
                // order of their names.
                Dictionary<string, string> signed = new Dictionary<string, string>(paras);
                signed.Add("apiSecret", secretKey);
                string text = string.Concat(signed.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value));
                paras.Add("sign", MD5Encrypt(text));

                var client = new RestClient(apiUrl + path);
                var request = new RestRequest(method);
                foreach (KeyValuePair<string, string> para in paras)
                {
                    // RestSharp puts parameters in the query for GET and in a form body for POST.
                    request.AddParameter(para.Key, para.Value);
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

        //MD5，小写十六进制
        private static string MD5Encrypt(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
