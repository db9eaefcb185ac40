// The stand-in for the exchanges' servers: HitBTC (api.hitbtc.com, API v2), the endpoints that
// PrileDor.Component.Restapi.Hitbtc.HitbtcRestApi calls, the API key read from HTTP Basic credentials.
using System.Globalization;
using System.Text;

namespace ExchangeStub.Exchanges
{
    public static class Hitbtc
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.hitbtc.com";
            app.MapGet("/api/2/public/orderbook/{symbol}", (string symbol) =>
            {
                var (baseCurrency, quote) = Markets.Split(symbol);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), size = Http.Num(l.Amount) });
                return Http.Json(new { ask = Levels(asks), bid = Levels(bids), timestamp = Time(DateTime.UtcNow) });
            }).RequireHost(host);
            app.MapGet("/api/2/public/candles/{symbol}", async (string symbol, HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(symbol);
                return Http.Json(exchange.Candles(baseCurrency, quote, Period(p.GetValueOrDefault("period") ?? "M30"), (int)Http.Dec(p.GetValueOrDefault("limit")))
                    .Select(c => new
                    {
                        timestamp = Time(c.Start), open = Http.Num(c.Open), close = Http.Num(c.Close), min = Http.Num(c.Low), max = Http.Num(c.High),
                        volume = Http.Num(c.Volume), volumeQuote = Http.Num(c.QuoteVolume),
                    }));
            }).RequireHost(host);
            app.MapPost("/api/2/order", async (HttpRequest request) =>
            {
                var account = Owner(request);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["side"] == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("quantity")), p.GetValueOrDefault("type") == "market");
                    return Http.Json(Reply(order, p["symbol"]));
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(20001, "Insufficient funds", "Check that the funds are sufficient, given commissions");
                }
                catch (ExchangeError)
                {
                    return Error(10001, "Validation error", "Quantity and price should be positive");
                }
            }).RequireHost(host);
            app.MapGet("/api/2/history/order", async (HttpRequest request) =>
            {
                var account = Owner(request);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                if (p.TryGetValue("clientOrderId", out var clientOrderId))
                {
                    var order = exchange.Find(Id(clientOrderId));
                    var found = order != null && order.Owner == account ? new[] { order } : Array.Empty<Order>();
                    return Http.Json(found.Select(o => Reply(o, o.Base + o.Quote)));
                }
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                return Http.Json(exchange.Orders(account, baseCurrency, quote).Select(o => Reply(o, p["symbol"])));
            }).RequireHost(host);
            app.MapDelete("/api/2/order/{clientOrderId}", (string clientOrderId, HttpRequest request) =>
            {
                var account = Owner(request);
                if (account == null) return Unauthorized();
                try
                {
                    var order = exchange.Cancel(account, Id(clientOrderId));
                    return Http.Json(Reply(order, order.Base + order.Quote));
                }
                catch (ExchangeError)
                {
                    return Error(20002, "Order not found", "");
                }
            }).RequireHost(host);
            app.MapGet("/api/2/trading/balance", (HttpRequest request) =>
            {
                var account = Owner(request);
                if (account == null) return Unauthorized();
                return Http.Json(account.Currencies.Select(c => new
                {
                    currency = c, available = Http.Num(account.AvailableOf(c)), reserved = Http.Num(account.FrozenOf(c)),
                }));
            }).RequireHost(host);
        }

        /// <summary>The account of the API key given as the Basic user name, or null.</summary>
        private static Account Owner(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ")) return null;
            // Only the Basic user name, taken as the API key, decides the account. The password,
            // which HitBTC checks as the API secret, is split off and ignored, so any secret is
            // accepted.
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header["Basic ".Length..]));
            return Accounts.Find(credentials.Split(':')[0]);
        }

        /// <summary>HitBTC makes a 32-hex-digit clientOrderId when none is given: here the order id in hex.</summary>
        private static string ClientOrderId(long id) => id.ToString("x32");

        private static long Id(string clientOrderId) =>
            long.TryParse(clientOrderId, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id) ? id : 0;

        private static object Reply(Order order, string symbol) => new
        {
            id = order.Id, clientOrderId = ClientOrderId(order.Id), symbol, side = order.Side == Side.Buy ? "buy" : "sell",
            status = order.State switch
            {
                OrderState.Open => "new",
                OrderState.PartlyFilled => "partiallyFilled",
                OrderState.Filled => "filled",
                _ => "canceled",
            },
            type = order.IsMarket ? "market" : "limit", timeInForce = "GTC", quantity = Http.Num(order.Amount), price = Http.Num(order.Price),
            cumQuantity = Http.Num(order.Filled), createdAt = Time(order.Created), updatedAt = Time(DateTime.UtcNow),
        };

        private static IResult Error(int code, string message, string description, int status = 400) =>
            Http.Json(new { error = new { code, message, description } }, status);

        private static IResult Unauthorized() => Error(1002, "Authorization is required or has been failed", "", 401);

        private static string Time(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

        private static TimeSpan Period(string period)
        {
            if (period == "1M") return TimeSpan.FromDays(30);
            var count = int.Parse(period[1..]);
            return period[0] switch
            {
                'M' => TimeSpan.FromMinutes(count),
                'H' => TimeSpan.FromHours(count),
                _ => TimeSpan.FromDays(count),
            };
        }
    }
}
