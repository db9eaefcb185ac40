using Newtonsoft.Json;
using PrileDor.Component.Restapi.BasicManage;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PrileDor.Component.Restapi.ZBG
{
    /// <summary>
    /// Client for the zbg REST API. Market data is read by market name from klineUrl; account
    /// calls go to apiUrl by market id, with the headers Apiid, Timestamp, Clienttype and
    /// Sign = md5(Apiid + Timestamp + parameters + secret), where the parameters are the JSON body
    /// of a POST, or key1value1key2value2... in key order for a GET. Every method returns the raw
    /// response body text.
    /// </summary>
    public class ZBGRestApi
    {
        private string apiKey = "";
        private string secretKey = "";
        private string passphrase = "";
        public static string apiUrl = "https://www.zbg.com";
        public static string klineUrl = "https://kline.zbg.com";

        /// <summary>
        /// Market name (btc_usdt) to market id, read once from the market list.
        /// </summary>
        private Dictionary<string, string> marketIds = null;

        /// <summary>
        /// The secret comes first, then the API id and the API passphrase.
        /// </summary>
        public ZBGRestApi(string secret_key, string api_key, string pass_phrase)
        {
            secretKey = secret_key;
            apiKey = api_key;
            passphrase = pass_phrase;
        }

        /// <summary>
        /// 市场深度 symbol: btc_usdt
        /// </summary>
        public string getDepth(string symbol)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("marketName", symbol);
            sortDic.Add("dataSize", "50");
            return httpGet(klineUrl + "/api/data/v1/entrusts", sortDic, false);
        }

        /// <summary>
        /// K线 period: 1M, 5M, 15M, 30M, 1H, 1D, 1W; size: 条数
        /// </summary>
        public string getkline(string symbol, string size, string period)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("marketName", symbol);
            sortDic.Add("type", period);
            sortDic.Add("dataSize", size);
            return httpGet(klineUrl + "/api/data/v1/klines", sortDic, false);
        }

        /// <summary>
        /// 委托下单 rangeType: 0限价 1市价; type: 1买 0卖
        /// </summary>
        public string newOrder(string symbol, string rangeType, string type, string price, string amount)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("amount", amount);
            sortDic.Add("rangeType", rangeType);
            sortDic.Add("type", type);
            sortDic.Add("marketId", marketId(symbol));
            sortDic.Add("price", price);
            return httpPost(apiUrl + "/exchange/entrust/controller/website/EntrustController/addEntrust", sortDic);
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public string cancel(string entrustId, string symbol)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("marketId", marketId(symbol));
            sortDic.Add("entrustId", entrustId);
            return httpPost(apiUrl + "/exchange/entrust/controller/website/EntrustController/cancelEntrust", sortDic);
        }

        /// <summary>
        /// 获取委托单详情
        /// </summary>
        public string queryOrderId(string symbol, string entrustId)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("marketId", marketId(symbol));
            sortDic.Add("entrustId", entrustId);
            return httpGet(apiUrl + "/exchange/entrust/controller/website/EntrustController/getEntrustById", sortDic, true);
        }

        /// <summary>
        /// 获取用户委托记录(分页) pageIndex: 页码, pageSize: 每页条数
        /// </summary>
        public string queryOrder(string symbol, string pageIndex, string pageSize)
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("marketId", marketId(symbol));
            sortDic.Add("pageIndex", pageIndex);
            sortDic.Add("pageSize", pageSize);
            return httpGet(apiUrl + "/exchange/entrust/controller/website/EntrustController/getUserEntrustRecordFromCacheWithPage", sortDic, true);
        }

        /// <summary>
        /// 获取用户资产 (币种按 currencyTypeId 给出)
        /// </summary>
        public string getBalance()
        {
            SortedDictionary<string, object> sortDic = new SortedDictionary<string, object>();
            sortDic.Add("pageNum", 1);
            sortDic.Add("pageSize", 100);
            return httpPost(apiUrl + "/exchange/fund/controller/website/fundcontroller/findbypage", sortDic);
        }

        /// <summary>
        /// The market id of a market name, from the market list (getByWebId), read on first use.
        /// </summary>
        private string marketId(string symbol)
        {
            if (marketIds == null)
            {
                dynamic markets = DynamicJson.Parse(httpPost(apiUrl + "/exchange/config/controller/website/marketcontroller/getByWebId", null));
                Dictionary<string, string> ids = new Dictionary<string, string>();
                foreach (var market in markets.datas)
                {
                    ids[market.name.ToString()] = market.marketId.ToString();
                }
                marketIds = ids;
            }
            return marketIds[symbol.ToLower()];
        }

        private string httpGet(string url, SortedDictionary<string, object> sortDic, bool signed)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);
                StringBuilder sbParams = new StringBuilder();
                foreach (var key in sortDic.Keys)
                {
                    request.AddParameter(key, sortDic[key].ToString());
                    sbParams.Append(key).Append(sortDic[key]);
                }
                if (signed)
                {
                    AddSignHeaders(request, sbParams.ToString());
                }
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        private string httpPost(string url, SortedDictionary<string, object> sortDic)
        {
            string result = "";
            try
            {
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.POST);
                string body = sortDic == null ? "" : JsonConvert.SerializeObject(sortDic);
                AddSignHeaders(request, body);
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                result = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        private void AddSignHeaders(RestRequest request, string paramsText)
        {
            string timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            request.AddHeader("Apiid", apiKey);
            request.AddHeader("Timestamp", timestamp);
            request.AddHeader("Clienttype", "5");
            request.AddHeader("Sign", MD5Encrypt(apiKey + timestamp + paramsText + secretKey));
            if (!string.IsNullOrEmpty(passphrase))
            {
                request.AddHeader("Passphrase", MD5Encrypt(timestamp + passphrase));
            }
        }

        private static string MD5Encrypt(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }
    }
}
