using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.OKex
{
    /// <summary>
    /// OKEx spot REST API v1 (www.okex.com/api/v1/*.do). Public calls are plain GETs; signed calls
    /// are form POSTs carrying api_key and an MD5 sign over the sorted parameters and the secret.
    /// </summary>
    public class StockRestApi
    {
        public static string apiVersion = "/api/v1/";

        private string url_prex = "";
        private string secret_key = "";
        private string api_key = "";

        /// <summary>Public market data only: no keys.</summary>
        public StockRestApi(string url_prex)
        {
            this.url_prex = url_prex;
        }

        public StockRestApi(string url_prex, string secret_key, string api_key)
        {
            this.url_prex = url_prex;
            this.secret_key = secret_key;
            this.api_key = api_key;
        }

        /// <summary>Order book of symbol (e.g. ltc_usdt), size levels a side.</summary>
        public string depth(string symbol, string size)
        {
            var paras = new Dictionary<string, string> { { "symbol", symbol } };
            if (!string.IsNullOrEmpty(size)) paras.Add("size", size);
            return httpGet("depth.do", paras);
        }

        /// <summary>Candles: type is the period (1min, 5min, 1hour, 1day, ...), size how many, since a start in ms.</summary>
        public string kline(string symbol, string type, string size, string since)
        {
            var paras = new Dictionary<string, string> { { "symbol", symbol }, { "type", type } };
            if (!string.IsNullOrEmpty(size)) paras.Add("size", size);
            if (!string.IsNullOrEmpty(since)) paras.Add("since", since);
            return httpGet("kline.do", paras);
        }

        /// <summary>type is buy, sell, buy_market (price = quote total) or sell_market (amount only).</summary>
        public string trade(string symbol, string type, string price, string amount)
        {
            var paras = new Dictionary<string, string> { { "symbol", symbol }, { "type", type } };
            if (!string.IsNullOrEmpty(price)) paras.Add("price", price);
            if (!string.IsNullOrEmpty(amount)) paras.Add("amount", amount);
            return httpPost("trade.do", paras);
        }

        public string order_info(string symbol, string order_id)
        {
            return httpPost("order_info.do", new Dictionary<string, string> { { "symbol", symbol }, { "order_id", order_id } });
        }

        public string cancel_order(string symbol, string order_id)
        {
            return httpPost("cancel_order.do", new Dictionary<string, string> { { "symbol", symbol }, { "order_id", order_id } });
        }

        /// <summary>The account's free and frozen funds.</summary>
        public string userinfo()
        {
            return httpPost("userinfo.do", new Dictionary<string, string>());
        }

        private string httpGet(string path, Dictionary<string, string> paras)
        {
            var client = new RestClient(url_prex + apiVersion + path);
            var request = new RestRequest(Method.GET);
            foreach (var para in paras) request.AddParameter(para.Key, para.Value);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        /// <summary>Adds api_key and sign, and posts the parameters as a form.</summary>
        private string httpPost(string path, Dictionary<string, string> paras)
        {
            paras.Add("api_key", api_key);
            paras.Add("sign", buildSign(paras));
            var client = new RestClient(url_prex + apiVersion + path);
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            foreach (var para in paras) request.AddParameter(para.Key, para.Value);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        /// <summary>Upper-case MD5 of "k1=v1&amp;k2=v2...&amp;secret_key=..." with the keys sorted.</summary>
        private string buildSign(Dictionary<string, string> paras)
        {
            string text = string.Join("&", paras.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value))
                + "&secret_key=" + secret_key;
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToUpper();
            }
        }
    }
}
