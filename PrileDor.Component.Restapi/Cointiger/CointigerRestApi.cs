using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace PrileDor.Component.Restapi.Cointiger
{
    /// <summary>
    /// Client for the CoinTiger REST API. Every call carries api_key; private calls also carry a
    /// millisecond "time" and a "sign", the HMAC-SHA512 of every other parameter as name+value in
    /// name order followed by the secret. Each method returns the raw response body text.
    /// Symbols are lower case without separator, e.g. ethbtc.
    /// </summary>
    public class CointigerRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private String extend = "";
        public static String apiUrl = "https://api.cointiger.com/exchange/trading/api";

        /// <summary>
        /// The secret comes first and the API key second; extend1 is kept but CoinTiger needs no
        /// third key.
        /// </summary>
        public CointigerRestApi(string sec_key, string api_key, string extend1)
        {
            secretKey = sec_key;
            apiKey = api_key;
            extend = extend1;
        }

        //获取深度 type：step0, step1, step2
        public string getDepth(String symbol, String type)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("type", type);
            return httpRequest(Method.GET, "/market/depth", paras, null, false);
        }

        //获取K线 period：1min,5min,15min,30min,60min,1day,1week,1month；size：1-2000
        public string getkline(String symbol, String period, String size)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("period", period);
            paras.Add("size", size);
            return httpRequest(Method.GET, "/market/history/kline", paras, null, false);
        }

        /// <summary>
        /// Places an order: side BUY or SELL, type 1 limit or 2 market. volume is the base amount,
        /// except for a market buy where it is the quote amount to spend. The order fields go in
        /// a form body; api_key, time and sign stay in the query.
        /// </summary>
        public string newOrder(String symbol, String side, String type, String volume, String price)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            form.Add("symbol", symbol);
            form.Add("price", type == "2" ? "" : price);
            form.Add("volume", volume);
            form.Add("side", side);
            form.Add("type", type);
            return httpRequest(Method.POST, "/v2/order", new Dictionary<string, string>(), form, true);
        }

        //撤单
        public string cancel(String symbol, String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("order_id", orderId);
            paras.Add("symbol", symbol);
            return httpRequest(Method.DELETE, "/order", paras, null, true);
        }

        //查询资产
        public string getBalance()
        {
            return httpRequest(Method.GET, "/user/balance", new Dictionary<string, string>(), null, true);
        }

        //当前委托（含已成交及未成交） offset 从1开始
        public string queryOrder(String symbol, String offset, String limit)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("offset", offset);
            paras.Add("limit", limit);
            return httpRequest(Method.GET, "/order/new", paras, null, true);
        }

        //查询订单详情
        public string queryOrderId(String symbol, String orderId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("symbol", symbol);
            paras.Add("order_id", orderId);
            return httpRequest(Method.GET, "/v2/order/details", paras, null, true);
        }

        /// <summary>
        /// Sends query (plus api_key and, when signed, time and sign over query and form together)
        /// in the query string and form, if any, as a form body. The body text comes back
        /// unparsed, error replies included.
        /// </summary>
        private string httpRequest(Method method, string path, Dictionary<string, string> query, Dictionary<string, string> form, bool signed)
        {
            string strRet = "";
            try
            {
                if (signed)
                {
                    query.Add("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
                    IEnumerable<KeyValuePair<string, string>> all = form == null ? query : query.Concat(form);
                    string text = string.Concat(all.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + p.Value)) + secretKey;
                    query.Add("sign", HmacSha512(text, secretKey));
                }
                query.Add("api_key", apiKey);

                var client = new RestClient(apiUrl + path);
                var request = new RestRequest(method);
                request.AddHeader("Language", "en_US");
                foreach (KeyValuePair<string, string> para in query)
                {
                    request.AddQueryParameter(para.Key, para.Value);
                }
                if (form != null)
                {
                    foreach (KeyValuePair<string, string> para in form)
                    {
                        request.AddParameter(para.Key, para.Value, ParameterType.GetOrPost);
                    }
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

        //HMAC-SHA512，小写十六进制
        private static string HmacSha512(string message, string secret)
        {
            using (HMACSHA512 hmac = new HMACSHA512(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
