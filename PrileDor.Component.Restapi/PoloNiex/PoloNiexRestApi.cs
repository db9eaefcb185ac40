using System;
using System.Collections;
using System.Text;
using RestSharp;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace PrileDor.Component.Restapi.PoloNiex
{
    /// <summary>
    /// Client for Poloniex. Public calls are GETs with the query built into the URL; trading calls
    /// are form POSTs to /tradingApi, signed by HMAC-SHA512 over the exact body, with the signature
    /// and key sent as headers.
    /// </summary>
    public class PoloNiexRestApi
    {
        private String apiKey = "";
        private String secretKey = "";
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static String apiUrl = "https://poloniex.com";

        /// <summary>
        /// The secret comes first, as in the ttex client.
        /// </summary>
        public PoloNiexRestApi(string secret_key,string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }


        //获取24小时行情
        public string get24Ticker()
        {

            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
 

            try
            {
                // The parameter tables are passed in but httpGet ignores them; every argument must
                // already be in the URL.
                result = httpGet(apiUrl + @"/public?command=returnTicker", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        //获取深度数据
        public string getOrderBook(String symbol, String depth)
        {

            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
 

            try
            {
                result = httpGet(apiUrl + @"/public?command=returnOrderBook&currencyPair="+symbol+"&depth="+depth, paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        //获取K线图数据 period：300, 900, 1800, 7200, 14400, 86400 秒 limit：条数
        public string getKline(String symbol, String period, String limit)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                // This requests the candles of the last limit periods, so up to limit points.
                DateTime startTime = DateTime.UtcNow.AddSeconds(-Convert.ToDouble(period) * Convert.ToDouble(limit));
                String start = GetTimeStamp(true, startTime);
                String end = GetTimeStamp(true, DateTime.UtcNow);
                result = httpGet(apiUrl + @"/public?command=returnChartData&currencyPair="+symbol+"&start="+start+"&end="+end+"&period="+period, paraskey, parasvalue);
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        public string getBalances()
        {

            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "returnBalances");

                paraskey.Add("2", "nonce");
                // The nonce is in milliseconds, so each private call sends a greater one than the
                // last, as the exchange requires.
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string getOpenOrders(String symbol)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "returnOpenOrders");

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                paraskey.Add("3", "currencyPair");
                parasvalue.Add("currencyPair", symbol);

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string getCompleteBalances()
        {

            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();
            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "returnCompleteBalances");

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string getTradeHistory(String symbol)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "returnTradeHistory");

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                paraskey.Add("3", "currencyPair");
                parasvalue.Add("currencyPair", symbol);

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string getOrderTrades(String orderNumber)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "returnOrderTrades");

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                paraskey.Add("3", "orderNumber");
                parasvalue.Add("orderNumber", orderNumber);

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string newOrder(String side, String currencyPair, String rate, String amount)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "command");
                // side is sent directly as the command name, so it must be the exact trading
                // command the API accepts.
                parasvalue.Add("command", side);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                paraskey.Add("3", "currencyPair");
                parasvalue.Add("currencyPair", currencyPair);

                paraskey.Add("4", "rate");
                parasvalue.Add("rate", rate);

                paraskey.Add("5", "amount");
                parasvalue.Add("amount", amount);

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        public string cancelOrder(String orderNumber)
        {
            String result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "command");
                parasvalue.Add("command", "cancelOrder");

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GetTimeStamp(false, DateTime.UtcNow));

                paraskey.Add("3", "orderNumber");
                parasvalue.Add("orderNumber", orderNumber);

                result = httpPost(apiUrl + @"/tradingApi", paraskey, parasvalue);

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

                request.AddHeader("cache-control", "no-cache");
   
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

        private string httpPost(String url,Hashtable paraskey,Hashtable parasvalue)
        {
            String result = "";

            try
            {
                //创建请求
                RestSharp.RestClient client = new RestSharp.RestClient(url);
                //创建request
                RestRequest request = new RestRequest(Method.POST);

                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                request.AddHeader("Key", apiKey);

                string args = "";
                // The body string is built once and used both for signing and as the request body,
                // so the order of parameters (undefined for a Hashtable) cannot cause a mismatch.
                // Values are not URL-encoded.
                foreach (String key in paraskey.Keys)
                {
                    if (args.Equals(""))
                    {
                        args = paraskey[key].ToString() + "=" + parasvalue[paraskey[key]].ToString();
                    }
                    else
                    {
                        args = args + "&" + paraskey[key].ToString() + "=" + parasvalue[paraskey[key]].ToString();
                    }
                }
                // The signature must be computed over the exact bytes sent, so args must not
                // change after this line.
                request.AddHeader("Sign", HMACSHA512Encrypt(args, secretKey));

                request.AddParameter("application/x-www-form-urlencoded", args, ParameterType.RequestBody);

                IRestResponse response = client.Execute(request);

                result = response.Content.ToString();
           
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        public string HMACSHA512Encrypt(string input,string key)
        {
            return HashEncrypt(new HMACSHA512(Encoding.GetEncoding("UTF-8").GetBytes(key)), input);
        }

        private string HashEncrypt(HashAlgorithm hashAlgorithm, string input)
        {
            var data = hashAlgorithm.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(input));
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }

        /// <summary>
        /// bflag true gives seconds and false gives milliseconds. Subtraction ignores the kind,
        /// so this is only Unix time when now is UTC, as it is at every call site shown.
        /// </summary>
        public static String GetTimeStamp(Boolean bflag, DateTime now)
        {
            TimeSpan ts = now - Epoch;

            string ret = string.Empty;

            if (bflag)
                ret = Convert.ToInt64(ts.TotalSeconds).ToString();
            else
                ret = Convert.ToInt64(ts.TotalMilliseconds).ToString();

            return ret;

            
        }
    }
}
