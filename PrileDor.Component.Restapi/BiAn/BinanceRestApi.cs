/*
 * Wraps an exchange's REST API so that each public method builds the request parameters for one
 * endpoint, sends them through one of three private HTTP helpers, and returns the raw response
 * body as a string. Market-data methods send unsigned GET query parameters, which they place in
 * two Hashtables: one holds the send position of each parameter, the other its value. Account and
 * order methods add a UTC millisecond timestamp, then sign the exact parameter string with an
 * HMAC-SHA256 signature made from the secret key. Orders are sent as POST and cancellations as
 * DELETE; both carry that signed string as a form body. The API key goes in a header on every
 * request, and the static URL parts are shared by all instances.
 */
using System;
using System.Text;
using RestSharp;
using System.Collections;
using System.Security.Cryptography;

namespace PrileDor.Component.Restapi.BiAn
{
    /// <summary>
    /// Each call builds a new RestClient and request, so no connection or request state carries
    /// over between calls; the only instance state is the two credentials.
    /// </summary>
    public class BinanceRestApi
    {

        /// <summary>
        /// Every endpoint URL is built as apiUrl + "/" + version + path, for example apiUrl +
        /// "/v1/ping", so this base must not end with a slash.
        /// </summary>
        public static string apiUrl = "https://api.binance.com/api";
        /// <summary>
        /// Used only by the ping, time and exchangeInfo calls.
        /// </summary>
        public static string apiGeneralVersion = "v1";
        /// <summary>
        /// Used by the depth, trades, historicalTrades, aggTrades, klines and ticker calls.
        /// </summary>
        public static string apiMarketVersion = "v1";
        /// <summary>
        /// Used by the signed order and account calls. Because these fields are static, changing
        /// one changes the URLs of every instance.
        /// </summary>
        public static string apiUserVersion = "v3";

        /// <summary>
        /// Sent as the X-MBX-APIKEY header on every request, including the unsigned market-data
        /// ones.
        /// </summary>
        string apiKey = "";
        /// <summary>
        /// Used only as the HMAC key in GenerateSignature; it is never itself placed in a request.
        /// </summary>
        string secretKey = "";

        /// <summary>
        /// The secret comes first and the API key second, so callers must not swap the two
        /// arguments.
        /// </summary>
        public BinanceRestApi(string secret_key, string api_key)
        {
            secretKey = secret_key;
            apiKey = api_key;
        }

        /// <summary>
        /// Both tables stay empty, so httpGet adds no parameters and the request is a bare GET; the
        /// body comes back unparsed.
        /// </summary>
        public string testConnectivity()
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                strRet = httpGet(apiUrl + "/" + apiGeneralVersion + "/ping", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                // Any failure, including one from httpGet, is passed up to the caller; there is no
                // retry and no fallback value.
                throw ex;
            }
            return strRet;
        }


        /// <summary>
        /// Same bare, unsigned GET as testConnectivity, sent to the time endpoint.
        /// </summary>
        public string checkServiceTime()
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                strRet = httpGet(apiUrl + "/" + apiGeneralVersion + "/time", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }


        /// <summary>
        /// Same bare, unsigned GET, sent to the exchangeInfo endpoint; the whole response body is
        /// returned as one string.
        /// </summary>
        public string getExchangeInfo()
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                strRet = httpGet(apiUrl + "/" + apiGeneralVersion + "/exchangeInfo", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// symbol is always added, even when it is empty, while limit is added only when it is
        /// non-empty. For example, ("BNBBTC", "") sends only symbol=BNBBTC, and ("BNBBTC", "5")
        /// sends symbol then limit.
        /// </summary>
        public string getdepth(string symbol, string limit)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                // The key "1" sets the send position and the value names the parameter.
                // Hashtable.Add throws on a duplicate key, so each position and each name may be
                // used once per call.
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                if (!string.IsNullOrEmpty(limit))
                {
                    hashkeys.Add("2", "limit");
                    hashvalues.Add("limit", limit);
                }
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/depth", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }


        /// <summary>
        /// Same parameter pattern as getdepth, sent to the trades endpoint.
        /// </summary>
        public string getRecentTrades(string symbol, string limit)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                if (!string.IsNullOrEmpty(limit))
                {
                    hashkeys.Add("2", "limit");
                    hashvalues.Add("limit", limit);
                }
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/trades", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Position keys may leave gaps. With fromId but no limit, only keys "1" and "3" exist, and
        /// sorting still sends symbol before fromId.
        /// </summary>
        public string getHistoricalTrades(string symbol, string limit, string fromId)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);

                if (!string.IsNullOrEmpty(limit))
                {
                    hashkeys.Add("2", "limit");
                    hashvalues.Add("limit", limit);
                }
                if (!string.IsNullOrEmpty(fromId))
                {
                    hashkeys.Add("3", "fromId");
                    hashvalues.Add("fromId", fromId);
                }
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/historicalTrades", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Only symbol is required. The time range is sent only when both bounds are given, and
        /// each date string is converted to Unix milliseconds first.
        /// </summary>
        public string getAggTrades(string symbol, string fromId, string startTime, string endTime, string limit)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                if (!string.IsNullOrEmpty(fromId))
                {
                    hashkeys.Add("2", "fromId");
                    hashvalues.Add("fromId", fromId);
                }
                // When only one of startTime and endTime is non-empty, neither is sent, so a
                // half-open range is silently dropped.
                if (!string.IsNullOrEmpty(Convert.ToString(startTime)) && !string.IsNullOrEmpty(Convert.ToString(endTime)))
                {
                    hashkeys.Add("3", "startTime");
                    // Convert.ToDateTime parses with the current culture and gives a non-UTC
                    // DateTime, so GenerateTimeStamp reads it as local time. A string that cannot
                    // be parsed throws FormatException, and that exception is rethrown.
                    hashvalues.Add("startTime", GenerateTimeStamp(Convert.ToDateTime(startTime)));
                    hashkeys.Add("4", "endTime");
                    hashvalues.Add("endTime", GenerateTimeStamp(Convert.ToDateTime(endTime)));
                }
                if (!string.IsNullOrEmpty(limit))
                {
                    hashkeys.Add("5", "limit");
                    hashvalues.Add("limit", limit);
                }
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/aggTrades", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// symbol and interval are always sent, at positions 1 and 2. limit is optional at position
        /// 3, and the time range takes positions 4 and 5 under the same both-or-neither rule as
        /// getAggTrades.
        /// </summary>
        public string getKlines(string symbol, string interval, string limit, string startTime, string endTime)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                hashkeys.Add("2", "interval");
                hashvalues.Add("interval", interval);
                if (!string.IsNullOrEmpty(limit))
                {
                    hashkeys.Add("3", "limit");
                    hashvalues.Add("limit", limit);
                }
                if (!string.IsNullOrEmpty(Convert.ToString(startTime)) && !string.IsNullOrEmpty(Convert.ToString(endTime)))
                {
                    hashkeys.Add("4", "startTime");
                    hashvalues.Add("startTime", GenerateTimeStamp(Convert.ToDateTime(startTime)));
                    hashkeys.Add("5", "endTime");
                    hashvalues.Add("endTime", GenerateTimeStamp(Convert.ToDateTime(endTime)));
                }
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/klines", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Unsigned GET that always sends symbol, even when it is empty, to the 24-hour ticker
        /// path.
        /// </summary>
        public string getDayPriceTicker(string symbol)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/ticker/24hr", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Same single-symbol GET, sent to the price ticker path.
        /// </summary>
        public string getSymbolPriceTicker(string symbol)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/ticker/price", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Same single-symbol GET, sent to the book ticker path.
        /// </summary>
        public string getBookTicker(string symbol)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                strRet = httpGet(apiUrl + "/" + apiMarketVersion + "/ticker/bookTicker", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Builds a signed form body as one string. symbol, side, type and quantity are always
        /// included, even when they are empty, while the other fields are added only when
        /// non-empty. The signature covers the string exactly as built, so the order of the pairs
        /// here is the order that is signed.
        /// </summary>
        public string postNewOrder(string symbol, string side, string type, string timeInForce, string quantity, string price, string newClientOrderId,
            string stopPrice, string icebergQty, string newOrderRespType, string recvWindow)
        {
            string strRet = "";
            try
            {
                string param = "symbol=" + symbol + "&side=" + side + "&type=" + type ?? "";
                if (!string.IsNullOrEmpty(timeInForce))
                {
                    param = param + "&timeInForce=" + timeInForce ?? "";
                }
                param = param + "&quantity=" + quantity ?? "";
                if (!string.IsNullOrEmpty(price))
                {
                    param = param + "&price=" + price ?? "";
                }
                if (!string.IsNullOrEmpty(newClientOrderId))
                {
                    param = param + "&newClientOrderId=" + newClientOrderId ?? "";
                }
                if (!string.IsNullOrEmpty(stopPrice))
                {
                    param = param + "&stopPrice=" + stopPrice ?? "";
                }
                if (!string.IsNullOrEmpty(icebergQty))
                {
                    param = param + "&icebergQty=" + icebergQty ?? "";
                }
                if (!string.IsNullOrEmpty(newOrderRespType))
                {
                    param = param + "&newOrderRespType=" + newOrderRespType ?? "";
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow ?? "";
                }
                // The timestamp is taken from DateTime.Now converted to UTC, whose Kind is Utc, so
                // GenerateTimeStamp applies a zero offset.
                param = param + "&timestamp=" + GenerateTimeStamp(DateTime.Now.ToUniversalTime()) ?? "";
                // The signature is computed over everything built so far and then appended, so any
                // pair added after this line would not be covered. For example,
                // "symbol=X&side=BUY&type=MARKET&quantity=1&timestamp=T" gains "&signature="
                // followed by 64 hex characters.
                param = param + "&signature=" + GenerateSignature(secretKey, param) ?? "";
                // The string goes out unchanged as the request body, so the server sees exactly
                // the bytes that were signed.
                strRet = httpPost(apiUrl + "/" + apiUserVersion + "/order", param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Builds the signed string and the two tables side by side. Both receive the same pairs in
        /// the same order, so the query that httpGet sends matches the text that was signed.
        /// </summary>
        public string getQueryOrder(string symbol, string orderId, string origClientOrderId, string recvWindow)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                string param = "symbol=" + symbol;
                hashkeys.Add("1", "symbol");
                hashvalues.Add("symbol", symbol);
                // The timestamp is computed once, so the signed string and the sent parameter
                // carry the same value.
                string timeStamp = GenerateTimeStamp(DateTime.Now.ToUniversalTime());
                if (!string.IsNullOrEmpty(orderId))
                {
                    param = param + "&orderId=" + orderId;
                    hashkeys.Add("2", "orderId");
                    hashvalues.Add("orderId", orderId);
                }
                if (!string.IsNullOrEmpty(origClientOrderId))
                {
                    param = param + "&origClientOrderId=" + origClientOrderId;
                    hashkeys.Add("3", "origClientOrderId");
                    hashvalues.Add("origClientOrderId", origClientOrderId);
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow;
                    hashkeys.Add("4", "recvWindow");
                    hashvalues.Add("recvWindow", recvWindow);
                }
                param = param + "&timestamp=" + timeStamp;
                hashkeys.Add("5", "timestamp");
                hashvalues.Add("timestamp", timeStamp);
                // The signature is not part of the text it signs. It takes the last position, 6,
                // so it is sent after every signed parameter.
                string signature = GenerateSignature(secretKey, param);
                hashkeys.Add("6", "signature");
                hashvalues.Add("signature", signature);
                strRet = httpGet(apiUrl + "/" + apiUserVersion + "/order", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Same signed-string approach as postNewOrder, sent as a DELETE body. symbol always comes
        /// first, so the string never starts with "&amp;" and needs no trimming.
        /// </summary>
        public string cancelOrder(string symbol, string orderId, string origClientOrderId, string newClientOrderId, string recvWindow)
        {
            string strRet = "";
            try
            {
                string param = "symbol=" + symbol;
                if (!string.IsNullOrEmpty(orderId))
                {
                    param = param + "&orderId=" + orderId ?? "";
                }
                if (!string.IsNullOrEmpty(origClientOrderId))
                {
                    param = param + "&origClientOrderId=" + origClientOrderId ?? "";
                }
                if (!string.IsNullOrEmpty(newClientOrderId))
                {
                    param = param + "&newClientOrderId=" + newClientOrderId ?? "";
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow ?? "";
                }
                param = param + "&timestamp=" + GenerateTimeStamp(DateTime.Now.ToUniversalTime()) ?? "";
                param = param + "&signature=" + GenerateSignature(secretKey, param) ?? "";
                // httpDelete sends the string as a form body, just as httpPost does for new
                // orders.
                strRet = httpDelete(apiUrl + "/" + apiUserVersion + "/order", param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Only the timestamp is required here; symbol and recvWindow are added when non-empty, at
        /// positions 1 and 2.
        /// </summary>
        public string openOrders(string symbol, string recvWindow)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                string param = "";
                // Computed before the optional fields so that one value serves both the signed
                // string and position 3.
                string timeStamp = GenerateTimeStamp(DateTime.Now.ToUniversalTime());
                if (!string.IsNullOrEmpty(symbol))
                {
                    param = param + "symbol=" + symbol ?? "";
                    hashkeys.Add("1", "symbol");
                    hashvalues.Add("symbol", symbol);
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow ?? "";
                    hashkeys.Add("2", "recvWindow");
                    hashvalues.Add("recvWindow", recvWindow);
                }
                param = (param + "&timestamp=" + timeStamp).TrimStart('&');
                hashkeys.Add("3", "timestamp");
                hashvalues.Add("timestamp", timeStamp);
                // When symbol is empty, the leading separator is trimmed, so the signed string
                // starts with the recvWindow or timestamp pair as the sent query does.
                string signature = GenerateSignature(secretKey, param);
                hashkeys.Add("4", "signature");
                hashvalues.Add("signature", signature);
                strRet = httpGet(apiUrl + "/" + apiUserVersion + "/openOrders", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Signed GET in which every field but the timestamp is optional. The parameters keep the
        /// fixed positions 1 to 6, so gaps in the numbering are allowed.
        /// </summary>
        public string allOrders(string symbol, string orderId, string limit, string recvWindow)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                string param = "";
                string timeStamp = GenerateTimeStamp(DateTime.Now.ToUniversalTime());
                if (!string.IsNullOrEmpty(symbol))
                {
                    param = param + "symbol=" + symbol ?? "";
                    hashkeys.Add("1", "symbol");
                    hashvalues.Add("symbol", symbol);
                }
                if (!string.IsNullOrEmpty(orderId))
                {
                    param = param + "&orderId=" + orderId ?? "";
                    hashkeys.Add("2", "orderId");
                    hashvalues.Add("orderId", orderId);
                }
                if (!string.IsNullOrEmpty(limit))
                {
                    param = param + "&limit=" + limit ?? "";
                    hashkeys.Add("3", "limit");
                    hashvalues.Add("limit", limit);
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow ?? "";
                    hashkeys.Add("4", "recvWindow");
                    hashvalues.Add("recvWindow", recvWindow);
                }
                // For example, with no symbol and orderId "5", the string "&orderId=5&timestamp=T"
                // becomes "orderId=5&timestamp=T", which matches the query sent in position order.
                param = (param + "&timestamp=" + timeStamp).TrimStart('&');
                hashkeys.Add("5", "timestamp");
                hashvalues.Add("timestamp", timeStamp);
                string signature = GenerateSignature(secretKey, param);
                hashkeys.Add("6", "signature");
                hashvalues.Add("signature", signature);
                strRet = httpGet(apiUrl + "/" + apiUserVersion + "/allOrders", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Signed GET for the account endpoint. recvWindow is the only optional field, at position
        /// 1; the timestamp takes 2 and the signature 3.
        /// </summary>
        public string accountInfor(string recvWindow)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                string param = "";
                string timeStamp = GenerateTimeStamp(DateTime.Now.ToUniversalTime());
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "recvWindow=" + recvWindow ?? "";
                    hashkeys.Add("1", "recvWindow");
                    hashvalues.Add("recvWindow", recvWindow);
                }
                param = (param + "&timestamp=" + timeStamp).TrimStart('&');
                hashkeys.Add("2", "timestamp");
                hashvalues.Add("timestamp", timeStamp);
                // param holds only recvWindow and timestamp here, and timestamp is always present;
                // without recvWindow it starts with the timestamp pair, as the sent query does.
                string signature = GenerateSignature(secretKey, param);
                hashkeys.Add("3", "signature");
                hashvalues.Add("signature", signature);
                strRet = httpGet(apiUrl + "/" + apiUserVersion + "/account", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        /// <summary>
        /// Same signed-GET pattern as allOrders. symbol, limit, fromId and recvWindow are each
        /// optional and take positions 1 to 4, followed by the timestamp and the signature.
        /// </summary>
        public string myTrades(string symbol, string limit, string fromId, string recvWindow)
        {
            string strRet = "";
            Hashtable hashkeys = new Hashtable();
            Hashtable hashvalues = new Hashtable();
            try
            {
                string param = "";
                string timeStamp = GenerateTimeStamp(DateTime.Now.ToUniversalTime());
                if (!string.IsNullOrEmpty(symbol))
                {
                    param = param + "symbol=" + symbol ?? "";
                    hashkeys.Add("1", "symbol");
                    hashvalues.Add("symbol", symbol);
                }
                if (!string.IsNullOrEmpty(limit))
                {
                    param = param + "&limit=" + limit ?? "";
                    hashkeys.Add("2", "limit");
                    hashvalues.Add("limit", limit);
                }
                if (!string.IsNullOrEmpty(fromId))
                {
                    param = param + "&fromId=" + fromId ?? "";
                    hashkeys.Add("3", "fromId");
                    hashvalues.Add("fromId", fromId);
                }
                if (!string.IsNullOrEmpty(recvWindow))
                {
                    param = param + "&recvWindow=" + recvWindow ?? "";
                    hashkeys.Add("4", "recvWindow");
                    hashvalues.Add("recvWindow", recvWindow);
                }
                // As in allOrders, dropping the leading "&" keeps the signed text identical to the
                // sent query when symbol is empty.
                param = (param + "&timestamp=" + timeStamp).TrimStart('&');
                hashkeys.Add("5", "timestamp");
                hashvalues.Add("timestamp", timeStamp);
                string signature = GenerateSignature(secretKey, param);
                hashkeys.Add("6", "signature");
                hashvalues.Add("signature", signature);
                strRet = httpGet(apiUrl + "/" + apiUserVersion + "/myTrades", hashkeys, hashvalues);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        #region private method  
        /// <summary>
        /// DateTimeOffset takes its offset from the Kind of baseDT: zero for Utc, and the machine's
        /// local offset for Local or Unspecified. For example, 1970-01-01 00:00:01 UTC gives
        /// "1000".
        /// </summary>
        private string GenerateTimeStamp(DateTime baseDT)
        {
            DateTimeOffset dtOffset = new DateTimeOffset(baseDT);
            return dtOffset.ToUnixTimeMilliseconds().ToString();
        }
        /// <summary>
        /// Sends a GET with the API key header and returns the response body text. The position
        /// keys are compared as strings, so the order matches numeric order only while keys stay
        /// single digits; "10" would sort before "2".
        /// </summary>
        private string httpGet(string url, Hashtable paraskey, Hashtable parasvalue)
        {
            string strRet = "";
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(Method.GET);
                request.AddHeader("X-MBX-APIKEY", apiKey);
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                // paraskey maps a position key ("1", "2", ...) to a parameter name, and parasvalue
                // maps that name to its value. Both tables have to be filled together, one entry
                // each per parameter. The parameters go out in position order, the order they
                // were signed in.
                foreach (string key in new SortedList(paraskey).Keys)
                {
                    // The value is looked up by the parameter name taken from paraskey. A name
                    // that has no entry in parasvalue is therefore sent with a null value.
                    request.AddParameter(paraskey[key].ToString(), parasvalue[paraskey[key]]);
                }
                // The status code is not checked, so the body of an error response is returned the
                // same way as a successful one.
                IRestResponse response = client.Execute(request);
                strRet = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Posts the given string as the raw form-encoded body. The caller must pass a fully built
        /// and signed string, because nothing is added or re-encoded here.
        /// </summary>
        private string httpPost(string url, string param)
        {
            string strRet = "";
            try
            {
                var client = new RestClient(apiUrl + "/" + apiUserVersion + "/order");
                var request = new RestRequest(Method.POST);
                request.AddHeader("X-MBX-APIKEY", apiKey);
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                // With ParameterType.RequestBody, RestSharp uses the first argument as the body's
                // content type and sends param as the whole body.
                request.AddParameter("application/x-www-form-urlencoded", param, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                strRet = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }

        /// <summary>
        /// Mirrors httpPost but uses the DELETE method; the signed string is again sent unchanged
        /// as the form body.
        /// </summary>
        private string httpDelete(string url, string param)
        {
            string strRet = "";
            try
            {
                var client = new RestClient(apiUrl + "/" + apiUserVersion + "/order");
                var request = new RestRequest(Method.DELETE);
                request.AddHeader("X-MBX-APIKEY", apiKey);
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                request.AddParameter("application/x-www-form-urlencoded", param, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                strRet = response.Content.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRet;
        }
        #endregion

        /// <summary>
        /// Public and static, so it can sign without an instance. The secret and the message are
        /// both encoded as UTF-8, and the 32-byte HMAC-SHA256 result is returned as hex.
        /// </summary>
        public static string GenerateSignature(string apiSecret, string message)
        {
            var encoding = new UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(apiSecret);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                // BitConverter gives text like "AB-CD-…". Removing the dashes and lowercasing
                // turns the 32 bytes into exactly 64 lowercase hex characters.
                return BitConverter.ToString(hashmessage).Replace("-", "").ToLower();
            }
        }

    }
}
