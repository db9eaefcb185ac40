// The stand-in for the exchanges' servers: HB (api.hb.top), the endpoints that
// PrileDor.Component.Restapi.HB.HBRestApi calls, the API key read from api_key.
namespace ExchangeStub.Exchanges
{
    public static class HB
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.hb.top";
            app.MapGet("/v1/market/depth", (string symbol, int size) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote, size);
                object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), volume = Http.Num(l.Amount) });
                return Ok(new { buy = Levels(bids), sell = Levels(asks) });
            }).RequireHost(host);
            app.MapGet("/v1/market/kline", (string symbol, string period, int size) =>
            {
                var candles = exchange.Candles(Markets.Split(symbol).Base, Markets.Split(symbol).Quote, Period(period), size);
                return Ok(candles.Select(c => new object[] { Http.Sec(c.Start), c.Open, c.High, c.Close, c.Low, c.Volume }));
            }).RequireHost(host);
            app.MapPost("/v1/order/place", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["side"] == "sell" ? Side.Sell : Side.Buy, Http.Dec(p["price"]), Http.Dec(p["amount"]),
                        p.GetValueOrDefault("type") == "market");
                    return Ok(new { id = order.Id });
                }
                catch (ExchangeError error)
                {
                    return error.Kind == ErrorKind.InsufficientBalance ? Failure("20001", "balance not enough") : Failure("20002", "invalid price or amount");
                }
            }).RequireHost(host);
            app.MapPost("/v1/order/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Ok(null);
                }
                catch (ExchangeError error)
                {
                    return error.Kind == ErrorKind.UnknownOrder ? Failure("20003", "order not found") : Failure("20004", "order is finished");
                }
            }).RequireHost(host);
            // The order's own figures and its fills, all in data.
            app.MapGet("/v1/order/info", (HttpRequest request, long order_id) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return InvalidKey();
                var order = exchange.Find(order_id);
                if (order == null || order.Owner != account) return Failure("20003", "order not found");
                return Ok(new Dictionary<string, object>
                {
                    ["id"] = order.Id, ["price"] = Http.Num(order.Price), ["amount"] = Http.Num(order.Amount), ["state"] = State(order.State),
                    ["field-amount"] = Http.Num(order.Filled), ["field-cash-amount"] = Http.Num(order.FilledQuote),
                });
            }).RequireHost(host);
            app.MapGet("/v1/order/list", (HttpRequest request, string symbol) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return InvalidKey();
                var orders = exchange.Orders(account, Markets.Split(symbol).Base, Markets.Split(symbol).Quote);
                return Ok(new
                {
                    list = orders.Select(o => new
                    {
                        id = o.Id, order_id = o.Id, price = Http.Num(o.Price), totalVolume = Http.Num(o.Amount), tradedVolume = Http.Num(o.Filled),
                        state = State(o.State), date = Http.Ms(o.Created),
                    }),
                });
            }).RequireHost(host);
            app.MapGet("/v1/account/balance", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return InvalidKey();
                return Ok(new
                {
                    data = account.Currencies.Select(c => new
                    {
                        ticker = c.ToLowerInvariant(), balance = Http.Num(account.AvailableOf(c)), frozenBalance = Http.Num(account.FrozenOf(c)),
                    }),
                });
            }).RequireHost(host);
        }

        private static IResult Ok(object data) => Http.Json(new { code = "0", data });

        private static IResult Failure(string code, string message) => Http.Json(new { code, detailMsg = message, errorMsg = message });

        private static IResult InvalidKey() => Failure("10001", "api_key not found");

        /// <summary>Kline periods: 1min, 5min, 15min, 30min, 60min, 1day, 1week.</summary>
        private static TimeSpan Period(string period)
        {
            var count = int.Parse(new string(period.TakeWhile(char.IsDigit).ToArray()));
            return period.EndsWith("min") ? TimeSpan.FromMinutes(count) : TimeSpan.FromDays(period.EndsWith("week") ? 7 * count : count);
        }

        /// <summary>"0" open or partly filled, "1" filled, "2" cancelled.</summary>
        private static string State(OrderState state) => state == OrderState.Filled ? "1" : state == OrderState.Cancelled ? "2" : "0";
    }
}
