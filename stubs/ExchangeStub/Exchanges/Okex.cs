// The stand-in for the exchanges' servers: OKEx (www.okex.com), the endpoints that
// PrileDor.Component.Restapi.OKex.StockRestApi (spot API v1, API key in the api_key form field) and
// PrileDor.Component.Restapi.OKEx.OKExRestApi (spot API v3, API key in the OK-ACCESS-KEY header) call.
// Both APIs trade on the same books. MapV3 also serves CoinAll, which runs the same v3 API.
using System.Globalization;

namespace ExchangeStub.Exchanges
{
    public static class Okex
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "www.okex.com";
            app.MapGet("/api/v1/depth.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("size")));
                object Levels(List<Level> levels) => levels.Select(l => new[] { Number(l.Price), Number(l.Amount) });
                return Http.Json(new { asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/api/v1/kline.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var type = p["type"];
                var count = int.Parse(new string(type.TakeWhile(char.IsDigit).ToArray()));
                var period = type.EndsWith("min") ? TimeSpan.FromMinutes(count) : type.EndsWith("hour") ? TimeSpan.FromHours(count)
                    : type.EndsWith("day") ? TimeSpan.FromDays(count) : TimeSpan.FromDays(7 * count);
                return Http.Json(exchange.Candles(baseCurrency, quote, period, (int)Http.Dec(p.GetValueOrDefault("size")))
                    .Select(c => new object[] { Http.Ms(c.Start), Number(c.Open), Number(c.High), Number(c.Low), Number(c.Close), Number(c.Volume) }));
            }).RequireHost(host);
            app.MapPost("/api/v1/trade.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return V1Error(10006);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var type = p.GetValueOrDefault("type");
                if (type is not ("buy" or "sell" or "buy_market" or "sell_market")) return V1Error(10008);
                var price = Http.Dec(p.GetValueOrDefault("price"));
                try
                {
                    var order = type == "buy_market"
                        ? exchange.Place(account, baseCurrency, quote, Side.Buy, 0, 0, true, price)
                        : exchange.Place(account, baseCurrency, quote, type.StartsWith("buy") ? Side.Buy : Side.Sell, price,
                            Http.Dec(p.GetValueOrDefault("amount")), type == "sell_market");
                    return Http.Json(new { result = true, order_id = order.Id });
                }
                catch (ExchangeError error)
                {
                    return V1Error(error.Kind == ErrorKind.InsufficientBalance ? 10010 : 10008);
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/order_info.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return V1Error(10006);
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("order_id")));
                if (order == null || order.Owner != account) return V1Error(10009);
                var side = order.Side == Side.Buy ? "buy" : "sell";
                return Http.Json(new
                {
                    result = true,
                    orders = new[]
                    {
                        new
                        {
                            amount = Number(order.Amount), avg_price = Number(order.AveragePrice), create_date = Http.Ms(order.Created),
                            deal_amount = Number(order.Filled), order_id = order.Id, orders_id = order.Id, price = Number(order.Price),
                            status = order.State switch { OrderState.Open => 0, OrderState.PartlyFilled => 1, OrderState.Filled => 2, _ => -1 },
                            symbol = p["symbol"], type = order.IsMarket ? side + "_market" : side,
                        },
                    },
                });
            }).RequireHost(host);
            app.MapPost("/api/v1/cancel_order.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return V1Error(10006);
                try
                {
                    var order = exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Http.Json(new { result = true, order_id = order.Id.ToString() });
                }
                catch (ExchangeError error)
                {
                    return V1Error(error.Kind == ErrorKind.UnknownOrder ? 10009 : 10050);
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/userinfo.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return V1Error(10006);
                Dictionary<string, string> Funds(Func<string, decimal> amount) =>
                    account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => Http.Num(amount(c)));
                return Http.Json(new { info = new { funds = new { free = Funds(account.AvailableOf), freezed = Funds(account.FrozenOf) } }, result = true });
            }).RequireHost(host);
            MapV3(app, host, exchange);
        }

        /// <summary>The spot API v3 endpoints on host, trading on exchange.</summary>
        internal static void MapV3(WebApplication app, string host, Exchange exchange)
        {
            app.MapGet("/api/spot/v3/instruments/{instrument}/book", async (HttpRequest request, string instrument) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(instrument);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("size")));
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Http.Json(new { asks = Levels(asks), bids = Levels(bids), timestamp = Iso(DateTime.UtcNow) });
            }).RequireHost(host);
            app.MapGet("/api/spot/v3/instruments/{instrument}/candles", async (HttpRequest request, string instrument) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(instrument);
                DateTime Time(string name, DateTime otherwise) => DateTime.TryParse(p.GetValueOrDefault(name), CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal, out var time) ? time : otherwise;
                var (start, end) = (Time("start", DateTime.MinValue), Time("end", DateTime.MaxValue));
                var granularity = TimeSpan.FromSeconds(p.ContainsKey("granularity") ? (double)Http.Dec(p["granularity"]) : 60);
                // Newest first, each row time, open, high, low, close, volume.
                return Http.Json(exchange.Candles(baseCurrency, quote, granularity, (int)Http.Dec(p.GetValueOrDefault("limit")))
                    .Where(c => c.Start + granularity > start && c.Start <= end).Reverse()
                    .Select(c => new[] { Iso(c.Start), Http.Num(c.Open), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Close), Http.Num(c.Volume) }));
            }).RequireHost(host);
            app.MapPost("/api/spot/v3/orders", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["OK-ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("instrument_id") ?? "");
                var side = p.GetValueOrDefault("side");
                var market = p.GetValueOrDefault("type") == "market";
                if (side is not ("buy" or "sell") || (!market && p.GetValueOrDefault("type") != "limit"))
                    return V3Error(30024, "Parameter value error");
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("size")), market,
                        market && side == "buy" ? Http.Dec(p.GetValueOrDefault("notional")) : 0);
                    // The reply's client_oid is always empty, and any client_oid sent with the
                    // order is not read. OKEx instead echoes back the order id the client
                    // supplied.
                    return Http.Json(new { client_oid = "", order_id = order.Id.ToString(), result = true });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return V3Error(33017, "Greater than the maximum available balance");
                }
                catch (ExchangeError)
                {
                    return V3Error(30024, "Parameter value error");
                }
            }).RequireHost(host);
            app.MapPost("/api/spot/v3/cancel_orders/{id}", (HttpRequest request, string id) =>
            {
                var account = Accounts.Find(request.Headers["OK-ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                try
                {
                    var order = exchange.Cancel(account, (long)Http.Dec(id));
                    return Http.Json(new { client_oid = "", order_id = order.Id.ToString(), result = true });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.UnknownOrder)
                {
                    return V3Error(33014, "Order does not exist");
                }
                catch (ExchangeError)
                {
                    return V3Error(33026, "Transaction completed");
                }
            }).RequireHost(host);
            app.MapGet("/api/spot/v3/orders/{id}", async (HttpRequest request, string id) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["OK-ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                var order = exchange.Find((long)Http.Dec(id));
                if (order == null || order.Owner != account) return V3Error(33014, "Order does not exist");
                return Http.Json(new
                {
                    order_id = order.Id.ToString(), client_oid = "", price = Http.Num(order.Price), size = Http.Num(order.Amount),
                    notional = order.QuoteAmount > 0 ? Http.Num(order.QuoteAmount) : "", instrument_id = p.GetValueOrDefault("instrument_id"),
                    side = order.Side == Side.Buy ? "buy" : "sell", type = order.IsMarket ? "market" : "limit", timestamp = Iso(order.Created),
                    filled_size = Http.Num(order.Filled), executed_value = Http.Num(order.FilledQuote),
                    status = order.State switch { OrderState.Open => "open", OrderState.PartlyFilled => "part_filled", OrderState.Filled => "done", _ => "cancelled" },
                });
            }).RequireHost(host);
            app.MapGet("/api/spot/v3/accounts", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["OK-ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                return Http.Json(account.Currencies.Select(c => new
                {
                    frozen = Http.Num(account.FrozenOf(c)), hold = Http.Num(account.FrozenOf(c)), id = "", currency = c,
                    balance = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)), available = Http.Num(account.AvailableOf(c)),
                    holds = Http.Num(account.FrozenOf(c)),
                }));
            }).RequireHost(host);
        }

        /// <summary>A v1 amount or price: a JSON number without trailing zeros.</summary>
        private static decimal Number(decimal value) => Http.Dec(Http.Num(value));

        internal static string Iso(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        private static IResult V1Error(int code) => Http.Json(new { error_code = code, result = false });

        private static IResult V3Error(int code, string message, int status = 400) => Http.Json(new { code, message }, status);

        private static IResult InvalidKey() => V3Error(30006, "Invalid OK-ACCESS-KEY", 401);
    }
}
