using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PrileDor.Component.Restapi.Cobinhood
{
    /// <summary>
    /// Client for the COBINHOOD REST API (v1). Private calls carry the API key token in the
    /// "authorization" header; POST and DELETE also carry a millisecond "nonce" header. Every
    /// method returns the raw response body text.
    /// </summary>
    public class CobinhoodRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private String extend = "";
        public static String apiUrl = "https://api.cobinhood.com";

        /// <summary>
        /// The secret comes first and the API key second. COBINHOOD signs nothing: the API key
        /// token alone authenticates, so the secret and extend1 are kept but not sent.
        /// </summary>
        public CobinhoodRestApi(string sec_key, string api_key, string extend1)
        {
            secretKey = sec_key;
            apiKey = api_key;
            extend = extend1;
        }

        //获取深度 trading_pair_id 样例：BTC-USDT
        public string getDepth(String symbol, String limit)
        {
            Hashtable paras = new Hashtable();
            paras.Add("limit", limit);
            return httpRequest(Method.GET, "/v1/market/orderbooks/" + symbol, paras, null);
        }

        //获取K线 timeframe：1m, 5m, 15m, 30m, 1h, 3h, 6h, 12h, 1D, 7D, 14D, 1M
        public string getkline(String symbol, String timeframe)
        {
            Hashtable paras = new Hashtable();
            paras.Add("timeframe", timeframe);
            return httpRequest(Method.GET, "/v1/chart/candles/" + symbol, paras, null);
        }

        /// <summary>
        /// Places an order. type is limit or market, side is bid or ask; a market order sends no
        /// price.
        /// </summary>
        public string newOrder(String symbol, String type, String side, String price, String size)
        {
            JObject body = new JObject();
            body.Add("trading_pair_id", symbol);
            body.Add("side", side);
            body.Add("type", type);
            if (type != "market")
            {
                body.Add("price", price);
            }
            body.Add("size", size);
            return httpRequest(Method.POST, "/v1/trading/orders", new Hashtable(), body.ToString(Newtonsoft.Json.Formatting.None));
        }

        //查询单个订单
        public string queryOrderId(String orderId)
        {
            return httpRequest(Method.GET, "/v1/trading/orders/" + orderId, new Hashtable(), null);
        }

        /// <summary>
        /// The user's current orders in a trading pair, at most limit of them. The v1 API pages by
        /// limit only, so before is not sent.
        /// </summary>
        public string queryOrder(String symbol, String limit, String before)
        {
            Hashtable paras = new Hashtable();
            paras.Add("trading_pair_id", symbol);
            if (!String.IsNullOrEmpty(limit))
            {
                paras.Add("limit", limit);
            }
            return httpRequest(Method.GET, "/v1/trading/orders", paras, null);
        }

        //撤单
        public string cancel(String orderId)
        {
            return httpRequest(Method.DELETE, "/v1/trading/orders/" + orderId, new Hashtable(), null);
        }

        //获取钱包余额
        public string getBalance()
        {
            return httpRequest(Method.GET, "/v1/wallet/balances", new Hashtable(), null);
        }

        /// <summary>
        /// Sends one request with the authorization header (and a nonce for anything but GET),
        /// the query parameters in paras and, when given, body as JSON. Returns the body text,
        /// error replies included.
        /// </summary>
        private string httpRequest(Method method, string path, Hashtable paras, string body)
        {
            string strRet = "";
            try
            {
                var client = new RestClient(apiUrl + path);
                var request = new RestRequest(method);
                request.AddHeader("authorization", apiKey);
                if (method != Method.GET)
                {
                    request.AddHeader("nonce", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
                }
                foreach (string key in paras.Keys)
                {
                    request.AddQueryParameter(key, paras[key].ToString());
                }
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
    }
}
