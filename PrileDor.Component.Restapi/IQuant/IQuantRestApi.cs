using System;
using RestSharp;

namespace PrileDor.Component.Restapi.IQuant
{
    /// <summary>
    /// IQuant exchange REST client. Every call is a form POST carrying the access token and the API
    /// version; the raw reply text is returned.
    /// </summary>
    public class IQuantRestApi
    {
        public static string apiUrl = "https://api.5iquant.org/api";
        public static string apiVersion = "01";

        string apiKey = "";
        string secretKey = "";

        public IQuantRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// The resting buy and sell orders of a pair such as "LTC_USDT".
        /// </summary>
        public string getentrustedRecord(string symbol)
        {
            return httpPost("/market/entrustedRecord", "currencyName=" + symbol);
        }

        /// <summary>
        /// Places an order; type is "buy" or "sell", symbol a pair such as "ltc/usdt".
        /// </summary>
        public string submitOrder(string price, string amount, string type, string symbol)
        {
            return httpPost("/trade/submitOrder", "pairName=" + symbol + "&type=" + type + "&price=" + price + "&num=" + amount);
        }

        public string getOrderStatus(string orderId)
        {
            return httpPost("/trade/getOrderStatus", "orderId=" + orderId);
        }

        public string iqtexCancelOrder(string orderId)
        {
            return httpPost("/trade/cancelOrder", "orderId=" + orderId);
        }

        private string httpPost(string path, string param)
        {
            var client = new RestClient(apiUrl + path);
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddParameter("application/x-www-form-urlencoded",
                "access_token=" + apiKey + "&version=" + apiVersion + "&" + param, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
    }
}
