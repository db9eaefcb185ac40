/*
 * Public market calls send their parameters as a GET query, while trading and asset calls build a
 * fresh parameter dictionary that HttpPost extends with credentials, signs and posts as a form
 * body. Both paths return the response body as raw text and do not parse it. GetResponse throws a
 * WebException for an error status, so failures reach the caller as exceptions rather than
 * strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.BitZ
{
    /// <summary>
    /// Client for bit-z.com (API v2). Symbols are coin_market, e.g. "eth_btc". The private calls
    /// are form posts carrying apiKey, timeStamp, nonce and sign = md5 of the parameters sorted by
    /// name, joined as a query string, with the secret key appended.
    /// </summary>
    public class BitzRestApi
    {
        private string secretKey = "";
        private string apiKey = "";
        /// <summary>
        /// Only limit orders send the trade password, as an ordinary parameter that is included in
        /// the signed set.
        /// </summary>
        private string tradePwd = "";

        public BitzRestApi(string secret_key, string api_key, string trade_pwd)
        {
            secretKey = secret_key;
            apiKey = api_key;
            tradePwd = trade_pwd;
        }

        //行情
        public string getTicker(string symbol)
        {
            return HttpGet(apiUrl + "Market/ticker", "symbol=" + symbol);
        }

        //深度
        public string getDepth(string symbol)
        {
            return HttpGet(apiUrl + "Market/depth", "symbol=" + symbol);
        }

        //K线 resolution: 1min, 5min, 15min, 30min, 60min, 4hour, 1day, 5day, 1week, 1mon
        public string getkline(string symbol, string resolution, string size)
        {
            return HttpGet(apiUrl + "Market/kline", "symbol=" + symbol + "&resolution=" + resolution + "&size=" + size);
        }

        //下单 type: 1=买, 2=卖; orderType: limit, or market (number is then the total: quote to spend on a buy, quantity of a sell)
        public string newOrder(string symbol, string type, string price, string number, string orderType)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("type", type);
            // Any orderType other than "market" takes the limit path below. The market path
            // ignores price, sends number as total, omits tradePwd and posts to a different
            // endpoint.
            if (orderType == "market")
            {
                paras.Add("total", number);
                paras.Add("symbol", symbol);
                return HttpPost(apiUrl + "Trade/MarketTrade", paras);
            }
            paras.Add("price", price);
            paras.Add("number", number);
            paras.Add("symbol", symbol);
            paras.Add("tradePwd", tradePwd);
            return HttpPost(apiUrl + "Trade/addEntrustSheet", paras);
        }

        //撤单
        public string cancel(string entrustSheetId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("entrustSheetId", entrustSheetId);
            return HttpPost(apiUrl + "Trade/cancelEntrustSheet", paras);
        }

        //委托详情
        public string queryOrderId(string entrustSheetId)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("entrustSheetId", entrustSheetId);
            return HttpPost(apiUrl + "Trade/getEntrustSheetInfo", paras);
        }

        //当前委托
        public string queryUserOrder(string page, string pageSize)
        {
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("page", page);
            paras.Add("pageSize", pageSize);
            return HttpPost(apiUrl + "Trade/getUserNowEntrustSheet", paras);
        }

        //资产
        public string getBalance()
        {
            // With an empty dictionary, the signature covers only the apiKey, timeStamp and nonce
            // that HttpPost adds.
            return HttpPost(apiUrl + "Assets/getUserAssets", new Dictionary<string, string>());
        }

        private string HttpGet(string url, string parameters)
        {
            // The parameters are appended exactly as given, without escaping, so callers must pass
            // URL-safe values.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "?" + parameters);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private string HttpPost(string url, Dictionary<string, string> paras)
        {
            // These calls modify the caller's dictionary, and Add throws if any of these keys is
            // already present. That is why every public method passes a newly built dictionary.
            paras.Add("apiKey", apiKey);
            paras.Add("timeStamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            // The upper bound of Next is exclusive, so the nonce is a six-digit number from 100000
            // to 999998.
            paras.Add("nonce", new Random().Next(100000, 999999).ToString());
            // For a market order, the ordinal sort gives apiKey, nonce, symbol, timeStamp, total,
            // type, because "timeStamp" precedes "total" ('i' < 'o'). The values here are
            // unescaped.
            string query = string.Join("&", paras.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            // The body keeps insertion order and escapes its values, so it differs from the signed
            // string. The sign is appended last and is not part of the hashed text.
            string postData = string.Join("&", paras.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)))
                + "&sign=" + GetMD5(query + secretKey);
            byte[] requestData = Encoding.UTF8.GetBytes(postData);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = requestData.Length;
            request.GetRequestStream().Write(requestData, 0, requestData.Length);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static string GetMD5(string text)
        {
            // A 16-byte MD5 digest becomes 32 lowercase hex characters through "x2".
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The trailing slash is needed because endpoint paths such as "Market/ticker" are appended
        /// directly.
        /// </summary>
        public static string apiUrl = "https://apiv2.bitz.com/";
    }
}
