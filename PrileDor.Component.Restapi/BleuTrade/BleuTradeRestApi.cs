using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.BleuTrade
{
    /// <summary>
    /// Client for bleutrade.com (API v2). Markets are COIN_BASE, e.g. "ETH_BTC". Every call is a GET;
    /// the private ones add apikey and nonce to the query and send apisign = hex HMAC-SHA512 of the
    /// whole URI with the secret key.
    /// </summary>
    public class BleuTradeRestApi
    {
        private string secretKey = "";
        private string apiKey = "";

        /// <summary>
        /// extend1 is not used by bleutrade.
        /// </summary>
        public BleuTradeRestApi(string secret_key, string api_key, string extend1)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //深度
        public string getDepth(string market)
        {
            return HttpGet(apiUrl + "public/getorderbook?market=" + market + "&type=ALL&depth=20");
        }

        //K线 period: 1m, 2m, 3m, 4m, 5m, 6m, 10m, 12m, 15m, 20m, 30m, 1h, 2h, 3h, 4h, 6h, 8h, 12h, 1d
        public string getkline(string market, string count, string period, string lasthours)
        {
            string url = apiUrl + "public/getcandles?market=" + market + "&period=" + period + "&count=" + count;
            if (!string.IsNullOrEmpty(lasthours))
                url += "&lasthours=" + lasthours;
            return HttpGet(url);
        }

        //限价下单 type: buy, sell
        public string newOrder(string market, string type, string rate, string quantity)
        {
            return HttpSignedGet(apiUrl + "market/" + type + "limit?market=" + market + "&rate=" + rate + "&quantity=" + quantity);
        }

        //撤单
        public string cancel(string orderid)
        {
            return HttpSignedGet(apiUrl + "market/cancel?orderid=" + orderid);
        }

        //订单详情
        public string queryOrderId(string orderid)
        {
            return HttpSignedGet(apiUrl + "account/getorder?orderid=" + orderid);
        }

        //全部订单
        public string queryOrder()
        {
            return HttpSignedGet(apiUrl + "account/getorders?market=ALL&orderstatus=ALL&ordertype=ALL");
        }

        //余额
        public string getBalance()
        {
            return HttpSignedGet(apiUrl + "account/getbalances?");
        }

        private string HttpSignedGet(string url)
        {
            string uri = url + (url.EndsWith("?") ? "" : "&") + "apikey=" + apiKey + "&nonce=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            byte[] hash = new HMACSHA512(Encoding.UTF8.GetBytes(secretKey)).ComputeHash(Encoding.UTF8.GetBytes(uri));
            StringBuilder sign = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sign.Append(hash[i].ToString("x2"));
            }
            return HttpGet(uri, sign.ToString());
        }

        private string HttpGet(string url, string apisign = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (apisign != null)
                request.Headers.Add("apisign", apisign);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public static string apiUrl = "https://bleutrade.com/api/v2/";
    }
}
