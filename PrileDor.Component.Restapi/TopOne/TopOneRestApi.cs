using System;
using System.Collections;
using System.Text;
using RestSharp;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace PrileDor.Component.Restapi.TopOne
{
    /// <summary>
    /// Client for top.one. A short-lived apitoken is fetched over GET, then each private call posts
    /// a JSON-RPC style body carrying that token as its first parameter.
    /// </summary>
    public class TopOneRestApi
    {
        private String appId = "";
        private String appKey = "";

        /// <summary>
        /// Unlike the other two clients, the id comes first here and the key second.
        /// </summary>
        public TopOneRestApi(string app_id, string app_key)
        {
            appKey = app_key;
            appId = app_id;
        }

        //生成Token
        public string getApiToken()
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                // Unix seconds as a string; the (int) cast holds until 2038.
                String time = Convert.ToString((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
                //生成一个六位随机码，保持每次请求的随机码不一致
                Random random = new Random();
                int num = random.Next(100000, 999999);
                //构可签名串
                String sig = "appkey=" + appKey + "&random=" + num + "&time=" + time ;
                //进行加密处理
                sig = sHA256Encrypt(sig);

                paraskey.Add("1", "appid");
                parasvalue.Add("appid", appId);
                paraskey.Add("2", "time");
                parasvalue.Add("time", time);
                paraskey.Add("3", "random");
                parasvalue.Add("random", num);
                paraskey.Add("4", "sig");
                parasvalue.Add("sig", sig);

                result = httpGet("https://server.top.one/api/apiToken", paraskey, parasvalue);

                // This assumes a response shaped like {"data":{"apitoken":...}}; an error response
                // without those fields throws here.
                JObject obj = JObject.Parse(result);
                result = obj["data"]["apitoken"].ToString();
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        //获取深度数据
        public string getTickers(String market)
        {
            String result = "";
            try
            {
                // Bodies are built by string concatenation with no JSON escaping, so a market
                // containing quotes would break the body. The depth limit is fixed at 10.
                string body = "{\"method\":\"depth.query\",\"params\":[\"" + market + "\",10], \"id\": 0}";
                result = httpPost("https://depth.top.one/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //获取资产信息
        public string getBalance(String market)
        {
            String result = "";
            try
            {
                string body = "";
                if (String.IsNullOrEmpty(market))
                {
                    // Every private method requests a fresh token first, so each call makes two
                    // HTTP round trips.
                    body = "{\"method\":\"balance.query\",\"params\":[\"" + getApiToken() + "\"], \"id\": 0}";
                }
                else
                {
                    body = "{\"method\":\"balance.query\",\"params\":[\"" + getApiToken() + "\", \"" + market + "\", \"TOP\"], \"id\": 0}";
                }
                result = httpPost("https://trade.top.one/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //获取用户订单
        public string getOrders(String begin, String after)
        {
            String result = "";
            try
            {
                // begin and after are inserted without quotes and must already be numeric text.
                string body = "{\"method\":\"order.query\",\"params\":[\"" + getApiToken() + "\"," + begin + "," + after + "], \"id\": 0}";
                result = httpPost("https://trade.top.one/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //创建订单
        public string newOrders(String method, String market, String side, String quantity, String price)
        {
            String result = "";
            try
            {
                string body = "";
                if (method.Equals("limit"))
                {
                    //限价单
                    body = "{ \"method\":\"order.limit\", \"params\":[ \"" + getApiToken() + "\", \"" + market + "\"," + side + ",\"" + quantity + "\", \"" + price + "\", 0 ], \"id\":0}";
                }
                else
                {
                    //市价单
                    body = "{ \"method\":\"order.market\", \"params\":[ \"" + getApiToken() + "\", \"" + market + "\"," + side + ",\"" + quantity + "\", 0 ], \"id\":0}";
                }
                result = httpPost("https://trade.top.one/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //取消订单
        public string cencel(string market, string id)
        {
            String result = "";
            try
            {
                string body = "{\"method\":\"order.cancel\",\"params\":[\"" + getApiToken() + "\",\"" + market + "\"," + id + "], \"id\": 0}";
                result = httpPost("https://trade.top.one/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //查询历史委托
        public string hisOrders(String market, String begintime, String endtime)
        {
            String result = "";
            try
            {
                // The trailing 0,100 are sent as fixed values after the time range.
                string body = "{\"method\":\"order.history\",\"params\":[\"" + getApiToken() + "\",\"" + market + "\"," + begintime + "," + endtime + ",0,100], \"id\": 0}";
                result = httpPost("https://trade.top.one/history/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        //查询历史成交记录
        public string hisDeals(String market, String begintime, String endtime)
        {
            String result = "";
            try
            {
                string body = "{\"method\":\"deals.history\",\"params\":[\"" + getApiToken() + "\",\"" + market + "\"," + begintime + "," + endtime + ",0,100], \"id\": 0}";
                result = httpPost("https://trade.top.one/history/", body);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private string httpGet(String url, Hashtable paraskey, Hashtable parasvalue)
        {
            String result = "";
            try
            {
                //创建请求
                RestSharp.RestClient client = new RestSharp.RestClient(url);
                //创建request
                RestRequest request = new RestRequest(Method.GET);


                foreach (String key in paraskey.Keys)
                {
                    request.AddParameter(paraskey[key].ToString(), parasvalue[paraskey[key]], ParameterType.QueryString);
                }

                //获取数据
                IRestResponse response = client.Execute(request);

                //获取文本结果
                result = response.Content.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        private string httpPost(String url, String body)
        {

            String result = "";

            try
            {
                //创建请求
                RestSharp.RestClient client = new RestSharp.RestClient(url);
                //创建request
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("Content-type", "application/json");
                request.AddParameter("application/json", body, ParameterType.RequestBody);

                //获取数据
                IRestResponse response = client.Execute(request);

                //获取文本结果
                result = response.Content.ToString();

            }
            catch (Exception e)
            {
                throw e;
            }

            return result;

        }

        public static String sHA256Encrypt(string strIN)
        {
            byte[] SHA256Data;
            SHA256 Sha256 = new SHA256Managed();

            SHA256Data = Sha256.ComputeHash(GetKeyByteArray(strIN));
            StringBuilder Result = new StringBuilder();

            for (int i = 0; i < SHA256Data.Length; i++)
            {
                Result.Append(SHA256Data[i].ToString("x2"));
            }
            Sha256.Clear();
            return Result.ToString();
        }

        private static string GetStringValue(byte[] Byte)
        {
            string result = "";
            System.Text.UTF8Encoding sc = new System.Text.UTF8Encoding();
            result = sc.GetString(Byte);
            return result;
        }

        private static byte[] GetKeyByteArray(string strKey)
        {
            System.Text.UTF8Encoding sc = new System.Text.UTF8Encoding();
            int len = strKey.Length;
            // The array allocated here is immediately replaced by GetBytes; an empty input throws
            // here because the length would be -1.
            byte[] byteArray = new byte[len - 1];
            byteArray = sc.GetBytes(strKey);
            return byteArray;
        }
    }
}
