/*
 * Each method returns the exchange's raw reply text and leaves parsing to the caller. Market-data
 * calls build a query string and go through HttpGet. Account and order calls fill a body
 * dictionary and go through HttpPost, which wraps it in a one-element command list, signs it with
 * the key pair set in the constructor and sends it as a form post. apiUrl is static, so changing
 * it affects every instance. Failures from GetResponse, such as HTTP error statuses, are not
 * caught here and reach the caller as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace PrileDor.Component.Restapi.BiBox
{
    /// <summary>
    /// Client for bibox.com (API v1). Symbols are COIN_CURRENCY, e.g. "BIX_BTC". Market data is a
    /// GET of /v1/mdata?cmd=...; the private calls post cmds (a JSON list of {cmd, body}), apikey and
    /// sign = hex HMAC-MD5 of cmds with the secret key.
    /// </summary>
    public class BiBoxRestApi
    {
        private string secretKey = "";
        private string apiKey = "";

        /// <summary>
        /// extend1 is not used by bibox.
        /// </summary>
        public BiBoxRestApi(string secret_key, string api_key, string extend1)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        //深度
        public string getDepth(string pair, string size)
        {
            // pair and size are appended without URL escaping, so they must already be URL-safe.
            return HttpGet(apiUrl + "v1/mdata", "cmd=depth&pair=" + pair + "&size=" + size);
        }

        //K线 period: 1min, 5min, 15min, 30min, 1hour, ..., day, week
        public string getkline(string pair, string size, string period)
        {
            return HttpGet(apiUrl + "v1/mdata", "cmd=kline&pair=" + pair + "&period=" + period + "&size=" + size);
        }

        //下单 order_type: 1=市价, 2=限价; order_side: 1=买, 2=卖
        public string newOrder(string pair, string order_type, string order_side, string price, string amount, string money)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("pair", pair);
            // account_type and pay_bix are always 0 and go out as JSON numbers, while the caller's
            // strings such as price and amount go out as JSON strings, because the dictionary
            // keeps each value's own type.
            body.Add("account_type", 0);
            body.Add("order_type", order_type);
            body.Add("order_side", order_side);
            body.Add("pay_bix", 0);
            body.Add("price", price);
            body.Add("amount", amount);
            body.Add("money", money);
            return HttpPost(apiUrl + "v1/orderpending", "orderpending/trade", body);
        }

        //撤单
        public string cancel(string orderid)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("orders_id", orderid);
            return HttpPost(apiUrl + "v1/orderpending", "orderpending/cancelTrade", body);
        }

        //订单详情
        public string queryOrderId(string orderid)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("id", orderid);
            body.Add("account_type", 0);
            return HttpPost(apiUrl + "v1/orderpending", "orderpending/order", body);
        }

        //历史委托, page从1开始
        public string queryOrder(string page)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("account_type", 0);
            body.Add("page", page);
            // The page size is fixed at 50, so page 2 starts at the 51st entry.
            body.Add("size", 50);
            return HttpPost(apiUrl + "v1/orderpending", "orderpending/pendingHistoryList", body);
        }

        //币币账户资产
        public string getBalance()
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("select", 1);
            return HttpPost(apiUrl + "v1/transfer", "transfer/assets", body);
        }

        private string HttpGet(string url, string parameters)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "?" + parameters);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private string HttpPost(string url, string cmd, Dictionary<string, object> body)
        {
            // For example, cancel("123") gives cmds =
            // [{"cmd":"orderpending/cancelTrade","body":{"orders_id":"123"}}].
            string cmds = JsonConvert.SerializeObject(new[] { new { cmd = cmd, body = body } });
            // The signature is computed over the unescaped cmds string, the same text that is
            // escaped into the form, so the exchange checks it against the JSON it decodes.
            string postData = "cmds=" + Uri.EscapeDataString(cmds) + "&apikey=" + Uri.EscapeDataString(apiKey)
                + "&sign=" + HmacMD5(cmds, secretKey);
            byte[] requestData = Encoding.UTF8.GetBytes(postData);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // All parts of postData are escaped or hex, so they are ASCII and the byte count
            // equals the character count.
            request.ContentLength = requestData.Length;
            request.GetRequestStream().Write(requestData, 0, requestData.Length);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static string HmacMD5(string text, string key)
        {
            byte[] hash = new HMACMD5(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, so a byte of 10 becomes "0a" and
                // the 16-byte MD5 becomes 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The base URL ends with a slash, so the paths above are appended without a leading one.
        /// </summary>
        public static string apiUrl = "https://api.bibox.com/";
    }
}
