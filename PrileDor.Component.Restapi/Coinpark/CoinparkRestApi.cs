using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace PrileDor.Component.Restapi.Coinpark
{
    /// <summary>
    /// Coinpark REST client (v1). Market data is a GET of mdata with cmd in the query; account calls
    /// POST a form of cmds (a JSON array of {cmd, body}), apikey and sign, the HMAC-MD5 of cmds with
    /// the secret key. The raw reply text is returned.
    /// </summary>
    public class CoinparkRestApi
    {
        public static string apiUrl = "https://api.coinpark.cc/v1";

        string apiKey = "";
        string secretKey = "";

        public CoinparkRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Order book of a pair such as "ETH_BTC", size levels each side.
        /// </summary>
        public string getDepth(string pair, string size)
        {
            var client = new RestClient(apiUrl + "/mdata?cmd=depth&pair=" + pair + "&size=" + size);
            return client.Execute(new RestRequest(Method.GET)).Content.ToString();
        }

        /// <summary>
        /// Places an order: order_side "1" buy or "2" sell, order_type "2" limit, account_type "0" the
        /// ordinary account.
        /// </summary>
        public string newOrder(string price, string amount, string pair, string order_side, string order_type, string account_type)
        {
            decimal money = decimal.Parse(price, CultureInfo.InvariantCulture) * decimal.Parse(amount, CultureInfo.InvariantCulture);
            return command("/orderpending", "orderpending/trade", new Dictionary<string, string>
            {
                { "pair", pair }, { "account_type", account_type }, { "order_type", order_type }, { "order_side", order_side },
                { "pay_bix", "0" }, { "price", price }, { "amount", amount }, { "money", money.ToString(CultureInfo.InvariantCulture) },
            });
        }

        public string orderInfo(string id)
        {
            return command("/orderpending", "orderpending/order", new Dictionary<string, string> { { "id", id } });
        }

        public string cancel(string orders_id)
        {
            return command("/orderpending", "orderpending/cancelTrade", new Dictionary<string, string> { { "orders_id", orders_id } });
        }

        private string command(string path, string cmd, Dictionary<string, string> body)
        {
            string cmds = JsonConvert.SerializeObject(new[] { new { cmd, body } });
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(secretKey)))
            {
                string sign = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(cmds))).Replace("-", "").ToLower();
                var client = new RestClient(apiUrl + path);
                var request = new RestRequest(Method.POST);
                request.AddParameter("cmds", cmds);
                request.AddParameter("apikey", apiKey);
                request.AddParameter("sign", sign);
                IRestResponse response = client.Execute(request);
                return response.Content.ToString();
            }
        }
    }
}
