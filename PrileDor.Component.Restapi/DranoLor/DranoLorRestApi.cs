using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.DranoLor
{
    /// <summary>
    /// DranoLor REST client. Every call is a GET on webApi.do naming its action in act; private
    /// actions add api_key and sign, the MD5 of the sorted name=value pairs followed by
    /// secret_key. The raw reply text is returned.
    /// </summary>
    public class DranoLorRestApi
    {
        public static string apiUrl = "https://api.dranolor.com/api/web/webApi.do";

        string apiKey = "";
        string secretKey = "";

        public DranoLorRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        public string getTicker(string symbol)
        {
            return httpGet("getTicker", new SortedDictionary<string, string> { { "symbol", symbol } }, false);
        }

        /// <summary>
        /// count is the number of price levels on each side.
        /// </summary>
        public string getDepth(string symbol, string count)
        {
            return httpGet("getDepth", new SortedDictionary<string, string> { { "symbol", symbol }, { "count", count } }, false);
        }

        /// <summary>
        /// type is "buy" or "sell".
        /// </summary>
        public string newOrder(string symbol, string type, string price, string amount)
        {
            return httpGet("NewOrder", new SortedDictionary<string, string>
            {
                { "symbol", symbol }, { "type", type }, { "price", price }, { "amount", amount },
            }, true);
        }

        public string getOrderinfo(string orderid)
        {
            return httpGet("getOrderInfo", new SortedDictionary<string, string> { { "orderid", orderid } }, true);
        }

        public string cancelOrder(string orderid)
        {
            return httpGet("cancelOrder", new SortedDictionary<string, string> { { "orderid", orderid } }, true);
        }

        public string getUserinfo()
        {
            return httpGet("getUserInfo", new SortedDictionary<string, string>(), true);
        }

        private string httpGet(string act, SortedDictionary<string, string> param, bool signed)
        {
            if (signed)
            {
                param["api_key"] = apiKey;
                string text = string.Join("&", param.Select(p => p.Key + "=" + p.Value)) + "&secret_key=" + secretKey;
                using (var md5 = MD5.Create())
                {
                    param["sign"] = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
                }
            }
            param["act"] = act;
            var client = new RestClient(apiUrl);
            var request = new RestRequest(Method.GET);
            foreach (var item in param)
            {
                request.AddParameter(item.Key, item.Value);
            }
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
    }
}
