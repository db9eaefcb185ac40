// The stand-in for the exchanges' servers: DigiFinex (openapi.digifinex.com), the endpoints that
// PrileDor.Component.Restapi.DigiFinex.DigiFinexRestApi calls, the API key read from the apiKey
// parameter. Symbols put the quote asset first (usdt_btc).
namespace ExchangeStub.Exchanges
{
    public static class DigiFinex
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "openapi.digifinex.com";
            app.MapGet("/v2/ticker", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Accounts.Find(p.GetValueOrDefault("apiKey")) == null) return Error(10002);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol", ""));
                var ticker = exchange.Ticker(baseCurrency, quote);
                // change is always 0 here, where the real ticker reports the price change over the
                // last day.
                var tickers = new Dictionary<string, object>
                {
                    [p["symbol"]] = new { buy = ticker.Bid, high = ticker.High, last = ticker.Last, low = ticker.Low, sell = ticker.Ask, vol = ticker.Volume, change = 0 },
                };
                return Http.Json(new { code = 0, date = Http.Sec(DateTime.UtcNow), ticker = tickers });
            }).RequireHost(host);
            app.MapGet("/v2/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Accounts.Find(p.GetValueOrDefault("apiKey")) == null) return Error(10002);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol", ""));
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { code = 0, date = Http.Sec(DateTime.UtcNow), asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/v2/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Accounts.Find(p.GetValueOrDefault("apiKey")) == null) return Error(10002);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol", ""));
                var period = Period(p.GetValueOrDefault("type"));
                if (period == TimeSpan.Zero) return Error(10004);
                return Http.Json(new
                {
                    code = 0,
                    data = exchange.Candles(baseCurrency, quote, period).Select(c => new object[] { Http.Sec(c.Start), c.Volume, c.Close, c.High, c.Low, c.Open }),
                });
            }).RequireHost(host);
            app.MapPost("/v2/trade", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only apiKey is looked up. The timestamp and sign that DigiFinex checks are never
                // read, so any signature passes here.
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(10002);
                var type = p.GetValueOrDefault("type");
                if (type != "buy" && type != "sell") return Error(20012);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol", ""));
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, type == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Http.Json(new { code = 0, order_id = order.Id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(20011);
                }
                catch (ExchangeError)
                {
                    return Error(20003);
                }
            }).RequireHost(host);
            app.MapGet("/v2/order_detail", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(10002);
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("order_id")));
                if (order == null || order.Owner != account) return Error(20013);
                // finished_date is always 0 and detail always empty here, even for filled or
                // cancelled orders. The real service gives the finish time and the fills.
                return Http.Json(new
                {
                    code = 0, order_id = order.Id.ToString(), created_date = Http.Sec(order.Created), finished_date = 0, price = order.Price,
                    amount = order.Amount, executed_amount = order.Filled, cash_amount = order.FilledQuote, avg_price = order.AveragePrice,
                    type = order.Side == Side.Buy ? "buy" : "sell", status = Status(order), detail = Array.Empty<object>(),
                });
            }).RequireHost(host);
            app.MapGet("/v2/open_orders", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(10002);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol", ""));
                var open = exchange.Orders(account, baseCurrency, quote).Where(o => o.IsActive).ToList();
                return Http.Json(new
                {
                    code = 0, date = Http.Sec(DateTime.UtcNow), total = open.Count, page = 1, num_per_page = 20,
                    orders = open.Take(20).Select(o => new
                    {
                        order_id = o.Id.ToString(), created_date = Http.Sec(o.Created), symbol = p["symbol"], price = o.Price, amount = o.Amount,
                        executed_amount = o.Filled, cash_amount = o.FilledQuote, avg_price = o.AveragePrice,
                        type = o.Side == Side.Buy ? "buy" : "sell", status = Status(o),
                    }),
                });
            }).RequireHost(host);
            app.MapPost("/v2/cancel_order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(10002);
                var success = new List<string>();
                var fail = new List<object>();
                foreach (var id in p.GetValueOrDefault("order_id", "").Split(','))
                {
                    try
                    {
                        exchange.Cancel(account, (long)Http.Dec(id));
                        success.Add(id);
                    }
                    catch (ExchangeError)
                    {
                        fail.Add(new object[] { id, 20013 });
                    }
                }
                if (success.Count == 0) return Error(20013);
                return Http.Json(new { code = 0, date = Http.Sec(DateTime.UtcNow), success, fail });
            }).RequireHost(host);
            app.MapGet("/v2/myposition", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(10002);
                return Http.Json(new
                {
                    code = 0, date = Http.Sec(DateTime.UtcNow),
                    free = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => account.AvailableOf(c)),
                    frozen = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => account.FrozenOf(c)),
                });
            }).RequireHost(host);
        }

        private static IResult Error(int code) => Http.Json(new { code, date = Http.Sec(DateTime.UtcNow) });

        /// <summary>usdt_btc is the btc market quoted in usdt.</summary>
        private static (string Base, string Quote) Split(string symbol)
        {
            var (quote, baseCurrency) = Markets.Split(symbol);
            return (baseCurrency, quote);
        }

        /// <summary>0 unfilled, 1 partly filled, 2 filled, 3 cancelled unfilled, 4 cancelled partly filled.</summary>
        private static int Status(Order order) => order.State switch
        {
            OrderState.Open => 0,
            OrderState.PartlyFilled => 1,
            OrderState.Filled => 2,
            _ => order.Filled > 0 ? 4 : 3,
        };

        private static TimeSpan Period(string type) => type switch
        {
            "kline_1m" => TimeSpan.FromMinutes(1),
            "kline_5m" => TimeSpan.FromMinutes(5),
            "kline_15m" => TimeSpan.FromMinutes(15),
            "kline_30m" => TimeSpan.FromMinutes(30),
            "kline_1h" => TimeSpan.FromHours(1),
            "kline_1d" => TimeSpan.FromDays(1),
            "kline_1w" => TimeSpan.FromDays(7),
            _ => TimeSpan.Zero,
        };
    }
}
