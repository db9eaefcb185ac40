/*
 * Wraps the exchange's v1.1 REST endpoints as methods that each return the raw response body as a
 * string, without parsing it. Every public method fills two Hashtables and passes them to one of
 * the two httpGet overloads, together with a URL built from the shared static base and version
 * fields. The first table maps a position label such as "1" to a parameter name, and the second
 * maps that name to its value. Market-data calls use the unsigned overload. Market and account
 * calls first add the API key and a seconds-based nonce, then use the signed overload, which
 * HMAC-SHA512-signs the URL plus query with the secret key and sends the digest in an apisign
 * header.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using RestSharp;
using System.Collections;
using Newtonsoft.Json;

namespace PrileDor.Component.Restapi.Bittrex
{
    /// <summary>
    /// Each instance holds one key pair. The endpoint base and version strings are static, so they
    /// are shared by every instance.
    /// </summary>
    public class BittrexRestApi
    {
        #region "constructor"

        /// <summary>
        /// The secret comes first and the API key second. Swapping them would send the secret as
        /// the apikey query value and sign with the other key.
        /// </summary>
        public BittrexRestApi(String secret_key,String api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;

        }

        #endregion

        #region "public interface"

        public string getMarkets()
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                // Both tables stay empty, so the request carries no query parameters and goes to
                // apiUrl/v1.1/public/getmarkets.
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getmarkets", paraskey, parasvalue);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getCurrencies()
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                // Like getMarkets, this is unsigned and parameterless, so it needs no keys at all.
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getcurrencies", paraskey, parasvalue);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getTicker(String market)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            // A null or empty market adds nothing, so the request still goes out, just without a
            // market parameter, rather than failing here.
            if (!String.IsNullOrEmpty(market))
            {
                paraskey.Add("1", "market");
                parasvalue.Add("market", market);
            }

            try
            {
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getticker", paraskey, parasvalue);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getMarketSummaries()
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getmarketsummaries", paraskey, parasvalue);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getMarketSummary(String market)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                // The same emptiness rule as getTicker applies, so an empty market sends a bare
                // getmarketsummary request.
                if (!String.IsNullOrEmpty(market))
                {
                    paraskey.Add("1", "market");
                    parasvalue.Add("market", market);
                }

                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getmarketsummary", paraskey, parasvalue);

            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        public string getOrderBook(String market, String type)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                if (!String.IsNullOrEmpty(market))
                {
                    paraskey.Add("1", "market");
                    parasvalue.Add("market", market);
                }

                if (!String.IsNullOrEmpty(type))
                {
                    // The labels "1" and "2" only give each name a unique key in paraskey. httpGet
                    // reads the name back through the label and then the value through the name.
                    paraskey.Add("2", "type");
                    parasvalue.Add("type", type);
                }
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getorderbook", paraskey, parasvalue);

            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        public string getMarketHistory(String market)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            if (!String.IsNullOrEmpty(market))
            {
                paraskey.Add("1", "market");
                parasvalue.Add("market", market);
            }

            try
            {
                // Unsigned, like the other public endpoints, so no nonce or API key is attached.
                Result = httpGet(apiUrl + "/" + apiPublicVersion + "/public/getmarkethistory", paraskey, parasvalue);

            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        //Market Index
        public string buyLimit(String market, String quantity, String rate)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            // The API key and nonce are added first and unconditionally because the signed
            // overload puts every entry of these tables into the signed string. Market, quantity
            // and rate follow only when non-empty.
            paraskey.Add("1", "apikey");
            parasvalue.Add("apikey", apiKey);

            paraskey.Add("2", "nonce");
            parasvalue.Add("nonce", GenerateNonce());

            if (!String.IsNullOrEmpty(market))
            {
                paraskey.Add("3", "market");
                parasvalue.Add("market", market);
            }

            // Quantity and rate are passed through as the caller's strings, with no numeric
            // parsing or formatting here.
            if (!String.IsNullOrEmpty(quantity))
            {
                paraskey.Add("4", "quantity");
                parasvalue.Add("quantity", quantity);
            }

            if (!String.IsNullOrEmpty(rate))
            {
                paraskey.Add("5", "rate");
                parasvalue.Add("rate", rate);
            }


            try
            {
                // Passing true makes httpGet compute the apisign header over this URL plus the
                // query it builds from these same tables.
                Result = httpGet(apiUrl + "/" + apiMarketVersion + "/market/buylimit", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        public string sellLimit(String market, String quantity, String rate)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            paraskey.Add("1", "apikey");
            parasvalue.Add("apikey", apiKey);

            paraskey.Add("2", "nonce");
            parasvalue.Add("nonce", GenerateNonce());

            if (!String.IsNullOrEmpty(market))
            {
                paraskey.Add("3", "market");
                parasvalue.Add("market", market);
            }

            if (!String.IsNullOrEmpty(quantity))
            {
                paraskey.Add("4", "quantity");
                parasvalue.Add("quantity", quantity);
            }

            if (!String.IsNullOrEmpty(rate))
            {
                paraskey.Add("5", "rate");
                parasvalue.Add("rate", rate);
            }


            try
            {
                // Identical to buyLimit apart from the selllimit path, including which optional
                // fields are skipped when empty.
                Result = httpGet(apiUrl + "/" + apiMarketVersion + "/market/selllimit", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        public string cancel(String uuid)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            paraskey.Add("1", "apikey");
            parasvalue.Add("apikey", apiKey);

            paraskey.Add("2", "nonce");
            parasvalue.Add("nonce", GenerateNonce());

            // With an empty uuid the call is still signed and sent, just without a uuid parameter.
            if (!String.IsNullOrEmpty(uuid))
            {
                paraskey.Add("3", "uuid");
                parasvalue.Add("uuid", uuid);
            }

            try
            {
                Result = httpGet(apiUrl + "/" + apiMarketVersion + "/market/cancel", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        public string getOpenOrders(String market)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            paraskey.Add("1", "apikey");
            parasvalue.Add("apikey", apiKey);

            paraskey.Add("2", "nonce");
            parasvalue.Add("nonce", GenerateNonce());

            // Leaving market empty omits the filter entirely, so only apikey and nonce are signed
            // and sent.
            if (!String.IsNullOrEmpty(market))
            {
                paraskey.Add("3", "market");
                parasvalue.Add("market", market);
            }

            try
            {
                Result = httpGet(apiUrl + "/" + apiMarketVersion + "/market/getopenorders", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return Result;
        }

        //Accounts Index
        public string getBalances()
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                // This goes to the account path and uses apiAccountVersion rather than
                // apiMarketVersion.
                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getbalances", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getBalance(String currency)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                // Unlike the market methods, currency is added without an emptiness check. A null
                // value stays in the table and contributes "currency=" to the signed string, since
                // concatenating a null object yields an empty string.
                paraskey.Add("3", "currency");
                parasvalue.Add("currency", currency);

                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getbalance", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getDepositAddress(String currency)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                paraskey.Add("3", "currency");
                parasvalue.Add("currency", currency);

                // The parameters are built exactly as in getBalance; only the path differs.
                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getdepositaddress", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string withDraw(String currency, String quantity, String address, String paymentid)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                if (!String.IsNullOrEmpty(currency))
                {
                    paraskey.Add("3", "currency");
                    parasvalue.Add("currency", currency);
                }

                if (!String.IsNullOrEmpty(quantity))
                {
                    paraskey.Add("4", "quantity");
                    parasvalue.Add("quantity", quantity);
                }

                if (!String.IsNullOrEmpty(address))
                {
                    paraskey.Add("5", "address");
                    parasvalue.Add("address", address);
                }

                // paymentid is sent only when non-empty, so callers leave it out by passing null
                // or an empty string.
                if (!String.IsNullOrEmpty(paymentid))
                {
                    paraskey.Add("6", "paymentid");
                    parasvalue.Add("paymentid", paymentid);
                }


                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/withdraw", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getOrder(String uuid)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                paraskey.Add("3", "uuid");
                parasvalue.Add("uuid", uuid);

                // Although it reads a single order, this call goes to the account path with
                // apiAccountVersion, not the market path.
                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getorder", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getOrderHistory(String market)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                // Market is added unconditionally here, as currency is in getBalance, so a null
                // market still appears as "market=" in the signed string.
                paraskey.Add("3", "market");
                parasvalue.Add("market", market);


                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getorderhistory", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getWithDrawalHistory(String currency)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                // currency is unconditional, so the signed string always contains a currency
                // entry, empty or not.
                paraskey.Add("3", "currency");
                parasvalue.Add("currency", currency);


                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getwithdrawalhistory", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        public string getDepositHistory(String currency)
        {
            String Result = "";
            Hashtable paraskey = new Hashtable();
            Hashtable parasvalue = new Hashtable();

            try
            {
                paraskey.Add("1", "apikey");
                parasvalue.Add("apikey", apiKey);

                paraskey.Add("2", "nonce");
                parasvalue.Add("nonce", GenerateNonce());

                // The construction matches getWithDrawalHistory; only the endpoint path differs.
                paraskey.Add("3", "currency");
                parasvalue.Add("currency", currency);


                Result = httpGet(apiUrl + "/" + apiAccountVersion + "/account/getdeposithistory", paraskey, parasvalue, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        #endregion

        #region "private interface"

        /// <summary>
        /// Both are set only by the constructor. apiKey travels as a query parameter on signed
        /// calls, while secretKey is used only as the HMAC key inside the signed httpGet.
        /// </summary>
        private String apiKey = "";
        private String secretKey = "";

        /// <summary>
        /// These are public, static and writable, so changing one redirects every instance. Each
        /// URL is apiUrl + "/" + version + path, for example apiUrl/v1.1/account/getbalance.
        /// </summary>
        public static string apiUrl = "https://bittrex.com/api";
        public static string apiPublicVersion = "v1.1";
        public static string apiMarketVersion = "v1.1";
        public static string apiAccountVersion = "v1.1";


        //HTTP method    
        private String httpGet(String url, Hashtable paraskey, Hashtable parasvalue)
        {
            string result = "";
            try
            {

                // A new RestClient is created per call, with the full endpoint URL as its base.
                // The request has no resource path, so the GET parameters become query-string
                // values on that URL.
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                foreach (string key in paraskey.Keys)
                {
                    // paraskey maps label to name and parasvalue maps name to value, so the value
                    // is looked up by the name, not by the label.
                    request.AddParameter(paraskey[key].ToString(), parasvalue[paraskey[key]]);
                }

                IRestResponse response = client.Execute(request);
                // The HTTP status is not inspected here, and the caller receives whatever body
                // came back.
                result = response.Content.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// This is the signed variant of the GET request. When signed is true, it adds an "apisign"
        /// header computed from the URL and parameters. When signed is false, it behaves like the
        /// unsigned overload.
        /// </summary>
        private String httpGet(String url, Hashtable paraskey, Hashtable parasvalue, bool signed)
        {
            string result = "";
            try
            {

                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                // data collects name=value pairs joined by "&" in the same loop that adds the
                // request parameters. As a result, the signed string lists them in the same order
                // the request does.
                string data = "";
                foreach (string key in paraskey.Keys)
                {

                    request.AddParameter(paraskey[key].ToString(), parasvalue[paraskey[key]]);

                    if (signed)
                    {
                        if (paraskey.Count > 0)
                        {
                            if (!String.IsNullOrEmpty(data))
                            {
                                // The separator is added only once data is non-empty, so the first
                                // pair has no leading "&".
                                data += "&";
                            }
                            data += paraskey[key].ToString() + "=" + parasvalue[paraskey[key]];
                        }
                    }

                }

                if (signed)
                {
                    // This runs after the loop because data must be complete before hashing. With
                    // apikey K and nonce 1500000000 enumerated in that order, the message is
                    // apiUrl/v1.1/market/getopenorders?apikey=K&nonce=1500000000.
                    string sign = HashHmac(url + "?" + data, secretKey);
                    request.AddHeader("apisign", sign);
                }

                IRestResponse response = client.Execute(request);
                // As in the unsigned overload, the raw body is returned unchanged.
                result = response.Content.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        //Helpers
        private static String HashHmac(String message, String secret)
        {
            // Both the key and the message are UTF-8 encoded before hashing.
            Encoding encoding = Encoding.UTF8;
            using (HMACSHA512 hmac = new HMACSHA512(encoding.GetBytes(secret)))

            {
                var msg = encoding.GetBytes(message);
                var hash = hmac.ComputeHash(msg);
                // SHA-512 yields 64 bytes, which BitConverter renders as "AB-01-..."; lowering the
                // case and removing the dashes leaves 128 lowercase hex characters.
                return BitConverter.ToString(hash).ToLower().Replace("-", String.Empty);
            }
        }

        private string GenerateNonce()
        {
            // This counts whole seconds since the Unix epoch, truncated by the long cast, so
            // 1500000000.7 seconds gives "1500000000". Calls within the same second therefore get
            // the same nonce.
            var nonce = (long)(DateTime.UtcNow - Epoch).TotalSeconds;
            return nonce.ToString();
        }

        /// <summary>
        /// The epoch is marked UTC to match DateTime.UtcNow, so the subtraction involves no local
        /// time-zone offset.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);



        #endregion
    }
}
