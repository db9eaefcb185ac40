/*
 * Wraps a trading REST service that has public GET endpoints and signed POST endpoints. A static
 * list maps pair names to pairing ids; the constructor fills it from the ticker response once,
 * while the list is still empty. Each trading method looks up the pairing id for the given symbol
 * and builds its parameters. Private calls add key, nonce and a SHA-256 signature before HttpPost
 * sends them as a form body. Every method returns the raw response text for the caller to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;


namespace PrileDor.Component.Restapi.BX
{
    public class BXRestApi
    {

        /// <summary>
        /// Credentials used only by the signed POST calls; SetKey can replace both after
        /// construction.
        /// </summary>
        private string apiKey = "";
        private string secretKey = "";
        /// <summary>
        /// The symbol list is static, so only the first instance built while it is empty sends the
        /// ticker request. Any exception from that request or from parsing is caught and dropped,
        /// which leaves the list as it was.
        /// </summary>
        public BXRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
          
            try
            {
                if (symbolslist.Count==0 || symbolslist==null)
                {
                    symbolslist = get_symbol();
                }
               

            }
            catch (Exception ex)
            {
              
            }
        }
        /// <summary>
        /// Changes only this instance's credentials; the shared symbol list is not reloaded.
        /// </summary>
        public void SetKey(string sec_key, string api_key)
        {
            apiKey = api_key;
            secretKey = sec_key;
        }

        /// <summary>
        /// Each top-level property of the ticker JSON becomes one entry. The name joins primary and
        /// secondary currency with an underscore, so "THB" and "BTC" give "THB_BTC". Lookups
        /// elsewhere upper-case their input before comparing against these names.
        /// </summary>
        public List<symbols> get_symbol()
        {
            List<symbols> sl = new List<symbols>();
            var html = ticker();
            JObject jdatas = JObject.Parse(html);
            foreach (KeyValuePair<string, JToken> item in jdatas)
            {
                symbols s = new symbols();
                s.pairing_id = item.Value["pairing_id"].ToString();
                s.symbol = item.Value["primary_currency"].ToString() +"_"+ item.Value["secondary_currency"].ToString();
                sl.Add(s);
            }
            return sl;
        }

        /// <summary>
        /// Sends a GET to the bare base address with no query string and returns the JSON that
        /// get_symbol parses.
        /// </summary>
        public string ticker()
        {
            string ret = "";
            try
            {

                string parameters = "";
                ret = HttpGet(apiUrl, parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// An empty or null symbol sends the request with no pairing parameter. A symbol missing
        /// from the list makes First throw, and the catch rethrows it to the caller.
        /// </summary>
        public string orderbook(string symbol)
        {
            string html = "";
            try
            {

                string parameters = "";
                if (!string.IsNullOrEmpty(symbol))
                {
                    string pairing = symbolslist.First(s => s.symbol == symbol.ToUpper()).pairing_id.ToString();
                    if (!parameters.Equals(""))
                        parameters += "&";
                    parameters = parameters + "pairing=" + pairing;
                }
                html = HttpGet(apiUrl + "orderbook/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return html;
        }

        public string Historical_Trade(string symbol)
        {
            string html = "";
            try
            {

                string parameters = "";
                if (!string.IsNullOrEmpty(symbol))
                {
                    string pairing = symbolslist.First(s => s.symbol == symbol.ToUpper()).pairing_id.ToString();
                    if (!parameters.Equals(""))
                        parameters += "&";
                    // The date is always the local current date, so "yyyy-MM-dd" produces a value
                    // such as 2000-01-31 for that day's trades.
                    parameters = parameters + "pairing=" + pairing+ "&date="+ DateTime.Now.ToString("yyyy-MM-dd") ;
                }
                html = HttpGet(apiUrl + "tradehistory/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return html;
        }

        /// <summary>
        /// Each of pairing, type, rate and amount is sent only when its argument is non-empty. The
        /// price argument goes out under the name "rate".
        /// </summary>
        public string trade(string symbol, string type, string price, string amount)
        {
            string html = "";
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(symbol))
                {
                    string pairing = symbolslist.First(s => s.symbol == symbol.ToUpper()).pairing_id.ToString();
                    parameters.Add("pairing", pairing);
                }
                if (!string.IsNullOrEmpty(type))
                {
                    parameters.Add("type", type);
                }
                if (!string.IsNullOrEmpty(price))
                {
                    parameters.Add("rate", price);
                }

                if (!string.IsNullOrEmpty(amount))
                {
                    parameters.Add("amount", amount);
                }
                // The millisecond Unix time is multiplied by 1000, so a reading of 5 ms gives the
                // nonce 5000. The same string is used both as the nonce field and inside the
                // signature.
                long unixTime = DateTimeOffset.Now.ToUnixTimeMilliseconds() * 1000;
                parameters.Add("key", apiKey);
                parameters.Add("nonce", unixTime.ToString());
                // The signature is the hex SHA-256 of key, nonce and secret joined with no
                // separator. For example, key "k", nonce "5000" and secret "s" hash the string
                // "k5000s".
                parameters.Add("signature", GetSHA256HashFromString(apiKey + unixTime.ToString() + secretKey));

                html = HttpPost(apiUrl + "order/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return html;
        }

        /// <summary>
        /// Uses the same signing steps as trade, with pairing and order_id added only when they are
        /// given.
        /// </summary>
        public string cancelOrder(string symbol, string orderid)
        {
            string ret = "";
            try
            {

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(symbol))
                {
                    string pairing = symbolslist.First(s => s.symbol == symbol.ToUpper()).pairing_id.ToString();
                    parameters.Add("pairing", pairing);
                }
                if (!string.IsNullOrEmpty(orderid))
                {
                    parameters.Add("order_id", orderid);
                }
                long unixTime = DateTimeOffset.Now.ToUnixTimeMilliseconds() * 1000;
                parameters.Add("key", apiKey);
                parameters.Add("nonce", unixTime.ToString());
                parameters.Add("signature", GetSHA256HashFromString(apiKey + unixTime.ToString() + secretKey));

                ret = HttpPost(apiUrl + "cancel/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        


        /// <summary>
        /// Sends no parameters except the three signing fields.
        /// </summary>
        public string balance()
        {
            string ret = "";
            try
            {
                
                Dictionary<string, string> parameters = new Dictionary<string, string>();

                long unixTime = DateTimeOffset.Now.ToUnixTimeMilliseconds() * 1000;
                parameters.Add("key", apiKey);
                parameters.Add("nonce", unixTime.ToString());
                parameters.Add("signature", GetSHA256HashFromString(apiKey + unixTime.ToString() + secretKey));

                ret = HttpPost(apiUrl + "balance/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Pairing and type filters are optional and are left out when empty.
        /// </summary>
        public string getorders(string symbol ,string type)
        {
            string html = "";
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(symbol))
                {
                    string pairing = symbolslist.First(s => s.symbol == symbol.ToUpper()).pairing_id.ToString();
                    parameters.Add("pairing", pairing);
                }
                if (!string.IsNullOrEmpty(type))
                {
                    parameters.Add("type", type);
                }
                
                long unixTime = DateTimeOffset.Now.ToUnixTimeMilliseconds() * 1000;
                parameters.Add("key", apiKey);
                parameters.Add("nonce", unixTime.ToString());
                parameters.Add("signature", GetSHA256HashFromString(apiKey + unixTime.ToString() + secretKey));

                html = HttpPost(apiUrl + "getorders/", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return html;
        }


        /// <summary>
        /// The query string is appended after "?" only when parameters is non-empty; otherwise the
        /// URL is requested unchanged. An empty body comes back as "". The finally block closes the
        /// response and reader on both success and failure.
        /// </summary>
        private string HttpGet(string url, string parameters = "")
        {
            string html = "";
            HttpWebResponse response = null;
            StreamReader reader = null;
            try
            {
                
                if (parameters != null&&!parameters.Equals(""))
                {
                    url = url + "?" + parameters;
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                
                response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                if (reader == null) return "";
                html = reader.ReadToEnd();
                if (html == null || "".Equals(html))
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return html;
        }

        public string HttpPost(string url, Dictionary<string, string> paras)
        {


            string html = "";
            HttpWebResponse response = null;
            StreamReader reader = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                if (paras != null && paras.Count > 0)
                {
                    StringBuilder postData = new StringBuilder();
                    int i = 0;
                    // Pairs are written as key=value in the dictionary's enumeration order. Only
                    // the first pair has no leading "&".
                    foreach (string key in paras.Keys)
                    {
                        if (i > 0)
                            postData.AppendFormat("&{0}={1}", key, paras[key]);
                        else
                            postData.AppendFormat("{0}={1}", key, paras[key]);
                        i++;
                    }
                    // When paras is null or empty, this block is skipped and the POST is sent with
                    // no body.
                    byte[] requestData = Encoding.UTF8.GetBytes(postData.ToString());
                    request.ContentLength = requestData.Length;
                    request.GetRequestStream().Write(requestData, 0, requestData.Length);
                }

                response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                html = reader.ReadToEnd();
                // The response and reader are closed here and again in finally. That second call
                // runs on the success path as well as on errors.
                response.Close();
                reader.Close();
                if (html == null || "".Equals(html))
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return html;
        }


        /// <summary>
        /// Encodes the input as UTF-8, hashes it, and writes each byte as two lowercase hex digits,
        /// giving 64 characters. Any failure is rethrown as a plain Exception that keeps only the
        /// original message.
        /// </summary>
        public string GetSHA256HashFromString(string strData)
        {
            byte[] bytValue = System.Text.Encoding.UTF8.GetBytes(strData);
            try
            {
                var sha256 = new SHA256CryptoServiceProvider();
                byte[] retVal = sha256.ComputeHash(bytValue);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetSHA256HashFromString() fail,error:" + ex.Message);
            }
        }

        /// <summary>
        /// Endpoint paths such as "orderbook/" and "order/" are appended directly, so this value
        /// must end with a slash.
        /// </summary>
        public static string apiUrl = "https://bx.in.th/api/";

        /// <summary>
        /// Shared by all instances and filled by the constructor. Every symbol-based method
        /// searches it with First, so it must hold the pair before such a call.
        /// </summary>
        public static List<symbols> symbolslist = new List<symbols>();

    }

    /// <summary>
    /// One tradable pair: the upper-case "PRIMARY_SECONDARY" name and the id the service expects as
    /// "pairing".
    /// </summary>
    public class symbols
    {
        public string symbol { get; set; }

        public string pairing_id { get; set; }
    }

  
}
