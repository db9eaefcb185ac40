using System;
using System.Collections;
using RestSharp;
using RestSharp.Authenticators;

namespace PrileDor.Component.Restapi.Hitbtc
{
    /// <summary>
    /// Client for the HitBTC REST API v2. Market data calls are public GETs; trading and account
    /// calls authenticate with HTTP Basic (API key as user, secret key as password). Every method
    /// returns the raw response body text.
    /// </summary>
    public class HitbtcRestApi
    {
        public static string apiUrl = "https://api.hitbtc.com/api/2";

        string apiKey = "";
        string secretKey = "";

        /// <summary>
        /// The secret key comes first and the API key second; extend1 is accepted for callers that pass
        /// a third value and is not used.
        /// </summary>
        public HitbtcRestApi(string secret_key, string api_key, string extend1)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //获取深度 symbol 样例：ETHBTC
        public string getDepth(string symbol)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                return httpRequest(Method.GET, apiUrl + "/public/orderbook/" + symbol, paraskey, parasvalue, false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //获取K线 period：M1, M3, M5, M15, M30, H1, H4, D1, D7, 1M
        public string getkline(string symbol, string period, string limit)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "period");
            parasvalue.Add("period", period);
            paraskey.Add("2", "limit");
            parasvalue.Add("limit", limit);
            try
            {
                return httpRequest(Method.GET, apiUrl + "/public/candles/" + symbol, paraskey, parasvalue, false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //下单 side：buy 或 sell，限价单
        public string newOrder(string symbol, string side, string price, string quantity)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "symbol");
            parasvalue.Add("symbol", symbol);
            paraskey.Add("2", "side");
            parasvalue.Add("side", side);
            paraskey.Add("3", "type");
            parasvalue.Add("type", "limit");
            paraskey.Add("4", "quantity");
            parasvalue.Add("quantity", quantity);
            paraskey.Add("5", "price");
            parasvalue.Add("price", price);
            try
            {
                return httpRequest(Method.POST, apiUrl + "/order", paraskey, parasvalue, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //按 clientOrderId 查询订单，返回订单数组
        public string queryOrderId(string clientOrderId)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "clientOrderId");
            parasvalue.Add("clientOrderId", clientOrderId);
            try
            {
                return httpRequest(Method.GET, apiUrl + "/history/order", paraskey, parasvalue, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //查询交易对的订单历史
        public string queryOrder(string symbol)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            paraskey.Add("1", "symbol");
            parasvalue.Add("symbol", symbol);
            try
            {
                return httpRequest(Method.GET, apiUrl + "/history/order", paraskey, parasvalue, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //撤单
        public string cancel(string clientOrderId)
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                return httpRequest(Method.DELETE, apiUrl + "/order/" + clientOrderId, paraskey, parasvalue, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //交易账户余额
        public string getBalance()
        {
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                return httpRequest(Method.GET, apiUrl + "/trading/balance", paraskey, parasvalue, true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends the request; GET parameters go in the query string, POST parameters as a form
        /// body. Private calls carry the keys as HTTP Basic credentials.
        /// </summary>
        private string httpRequest(Method method, string url, Hashtable paraskey, Hashtable parasvalue, bool auth)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(url);
                if (auth)
                {
                    client.Authenticator = new HttpBasicAuthenticator(apiKey, secretKey);
                }
                RestRequest request = new RestRequest(method);
                foreach (string key in paraskey.Keys)
                {
                    request.AddParameter(paraskey[key].ToString(), parasvalue[paraskey[key]]);
                }
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
    }
}
