// The stand-in for the exchanges' servers: Binance (api.binance.com), the endpoints that
// PrileDor.Component.Restapi.BiAn.BinanceRestApi calls, the API key read from X-MBX-APIKEY. Signed
// endpoints check the signature as Binance documents it, with the secret that the tests use.
using System.Security.Cryptography;
using System.Text;

namespace ExchangeStub.Exchanges
{
    public static class Binance
    {
        private const string Secret = "c2VjcmV0";

        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.binance.com";
            app.MapGet("/api/v1/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (bids, asks) = exchange.Depth(Markets.Split(p["symbol"]).Base, Markets.Split(p["symbol"]).Quote,
                    (int)Http.Dec(p.GetValueOrDefault("limit")));
                object Levels(List<Level> levels) => levels.Select(l => new object[] { Http.Num(l.Price), Http.Num(l.Amount), Array.Empty<object>() });
                // lastUpdateId is the current time in milliseconds here, not an order-book update
                // sequence as on Binance.
                return Http.Json(new { lastUpdateId = Http.Ms(DateTime.UtcNow), bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapGet("/api/v1/klines", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var period = Period(p["interval"]);
                // Of the kline fields after the quote volume, the trade count and both taker-buy
                // volumes are always zero here, whereas Binance fills them from actual trades.
                return Http.Json(exchange.Candles(baseCurrency, quote, period, (int)Http.Dec(p.GetValueOrDefault("limit"))).Select(c => new object[]
                {
                    Http.Ms(c.Start), Http.Num(c.Open), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Close), Http.Num(c.Volume),
                    Http.Ms(c.Start + period) - 1, Http.Num(c.QuoteVolume), 0, "0", "0", "0",
                }));
            }).RequireHost(host);
            app.MapPost("/api/v3/order", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["X-MBX-APIKEY"]);
                if (account == null) return InvalidKey();
                if (!await Signed(request)) return InvalidSignature();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["side"].ToUpperInvariant() == "BUY" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p["quantity"]), p["type"] == "MARKET");
                    return Http.Json(new { symbol = p["symbol"], orderId = order.Id, clientOrderId = "stub" + order.Id, transactTime = Http.Ms(order.Created) });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(-2010, "Account has insufficient balance for requested action.");
                }
                catch (ExchangeError)
                {
                    return Error(-1013, "Invalid quantity.");
                }
            }).RequireHost(host);
            app.MapGet("/api/v3/order", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["X-MBX-APIKEY"]);
                if (account == null) return InvalidKey();
                if (!await Signed(request)) return InvalidSignature();
                var p = await Http.Params(request);
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderId")));
                if (order == null || order.Owner != account) return Error(-2013, "Order does not exist.");
                return Http.Json(new
                {
                    symbol = p["symbol"], orderId = order.Id, clientOrderId = "stub" + order.Id, price = Http.Num(order.Price),
                    origQty = Http.Num(order.Amount), executedQty = Http.Num(order.Filled), cummulativeQuoteQty = Http.Num(order.FilledQuote),
                    status = Status(order.State), timeInForce = order.IsMarket ? "" : "GTC", type = order.IsMarket ? "MARKET" : "LIMIT",
                    side = order.Side == Side.Buy ? "BUY" : "SELL", time = Http.Ms(order.Created),
                });
            }).RequireHost(host);
            app.MapDelete("/api/v3/order", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["X-MBX-APIKEY"]);
                if (account == null) return InvalidKey();
                if (!await Signed(request)) return InvalidSignature();
                var p = await Http.Params(request);
                try
                {
                    var order = exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderId")));
                    return Http.Json(new { symbol = p["symbol"], origClientOrderId = "stub" + order.Id, orderId = order.Id, clientOrderId = "cancel" + order.Id });
                }
                catch (ExchangeError)
                {
                    return Error(-2011, "Unknown order sent.");
                }
            }).RequireHost(host);
            app.MapGet("/api/v3/account", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["X-MBX-APIKEY"]);
                if (account == null) return InvalidKey();
                if (!await Signed(request)) return InvalidSignature();
                // Commissions are fixed at 0 and canTrade at true for every account, where Binance
                // reports each account's own rates and permissions.
                return Http.Json(new
                {
                    makerCommission = 0, takerCommission = 0, canTrade = true, updateTime = Http.Ms(DateTime.UtcNow),
                    balances = account.Currencies.Select(c => new { asset = c, free = Http.Num(account.AvailableOf(c)), locked = Http.Num(account.FrozenOf(c)) }),
                });
            }).RequireHost(host);
        }

        private static IResult Error(int code, string msg, int status = 400) => Http.Json(new { code, msg }, status);

        private static IResult InvalidKey() => Error(-2015, "Invalid API-key, IP, or permissions for action.", 401);

        private static IResult InvalidSignature() => Error(-1022, "Signature for this request is not valid.");

        /// <summary>
        /// Whether the last parameter, signature, is the hex HMAC-SHA256 of the query string and the
        /// body, as sent, before it.
        /// </summary>
        private static async Task<bool> Signed(HttpRequest request)
        {
            request.EnableBuffering();
            var text = request.QueryString.Value?.TrimStart('?') + await new StreamReader(request.Body).ReadToEndAsync();
            request.Body.Position = 0;
            var at = text.LastIndexOf("&signature=", StringComparison.Ordinal);
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Secret));
            return at > 0 && Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text[..at])))
                .Equals(text[(at + "&signature=".Length)..], StringComparison.OrdinalIgnoreCase);
        }

        private static string Status(OrderState state) => state switch
        {
            OrderState.Open => "NEW",
            OrderState.PartlyFilled => "PARTIALLY_FILLED",
            OrderState.Filled => "FILLED",
            _ => "CANCELED",
        };

        private static TimeSpan Period(string interval)
        {
            var count = int.Parse(interval[..^1]);
            // Any unit other than m, h, d or w, Binance's M for months included, is taken as 30
            // days per count here, not as calendar months.
            return interval[^1] switch
            {
                'm' => TimeSpan.FromMinutes(count),
                'h' => TimeSpan.FromHours(count),
                'd' => TimeSpan.FromDays(count),
                'w' => TimeSpan.FromDays(7 * count),
                _ => TimeSpan.FromDays(30 * count),
            };
        }
    }
}
