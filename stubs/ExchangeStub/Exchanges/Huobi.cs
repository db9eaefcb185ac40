// The stand-in for the exchanges' servers: Huobi (api.huobi.pro), the endpoints that
// PrileDor.Component.Restapi.HuoBi.HuoBiRestApi calls, the API key read from the AccessKeyId
// query parameter of the signed calls.
namespace ExchangeStub.Exchanges
{
    public static class Huobi
    {
        private static readonly Exchange exchange = new(1000001);
        private static readonly Dictionary<Account, long> accountIds = new();
        private static readonly HashSet<(string Base, string Quote)> markets = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.huobi.pro";
            app.MapGet("/v1/common/symbols", () =>
            {
                // Lists only the markets in which an order has been placed through this stub since
                // it started, so the list is empty until the first order. Huobi itself lists every
                // market it trades.
                lock (markets)
                    return Ok(markets.Select(m => new Dictionary<string, object>
                    {
                        ["base-currency"] = m.Base.ToLowerInvariant(), ["quote-currency"] = m.Quote.ToLowerInvariant(),
                        ["price-precision"] = 8, ["amount-precision"] = 8, ["symbol-partition"] = "main",
                    }).ToList());
            }).RequireHost(host);
            app.MapGet("/market/depth", (string symbol, string type) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote, 150);
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Tick(symbol, "depth." + type, new { bids = Levels(bids), asks = Levels(asks), ts = Http.Ms(DateTime.UtcNow), version = Http.Ms(DateTime.UtcNow) });
            }).RequireHost(host);
            app.MapGet("/market/detail/merged", (string symbol) =>
            {
                var (baseCurrency, quote) = Markets.Split(symbol);
                var ticker = exchange.Ticker(baseCurrency, quote);
                var day = exchange.Trades(baseCurrency, quote).Where(t => t.Time > DateTime.UtcNow.AddDays(-1)).ToList();
                return Tick(symbol, "detail.merged", new
                {
                    id = Http.Ms(DateTime.UtcNow), amount = ticker.Volume, count = day.Count, open = day.FirstOrDefault()?.Price ?? 0,
                    close = ticker.Last, low = ticker.Low, high = ticker.High, vol = day.Sum(t => t.Price * t.Amount),
                    bid = new[] { ticker.Bid, ticker.BidAmount }, ask = new[] { ticker.Ask, ticker.AskAmount },
                });
            }).RequireHost(host);
            app.MapGet("/market/history/kline", (string symbol, string period, string size) =>
            {
                var (baseCurrency, quote) = Markets.Split(symbol);
                var candles = exchange.Candles(baseCurrency, quote, Period(period), (int)Http.Dec(size));
                return Http.Json(new
                {
                    ch = $"market.{symbol}.kline.{period}", status = "ok", ts = Http.Ms(DateTime.UtcNow),
                    data = candles.AsEnumerable().Reverse().Select(c => new
                    {
                        id = Http.Sec(c.Start), open = c.Open, close = c.Close, low = c.Low, high = c.High, amount = c.Volume, vol = c.QuoteVolume,
                        count = exchange.Trades(baseCurrency, quote).Count(t => t.Time >= c.Start && t.Time < c.Start + Period(period)),
                    }),
                });
            }).RequireHost(host);
            app.MapGet("/v1/account/accounts", (HttpRequest request) =>
            {
                // Only AccessKeyId is read. The Signature parameter that Huobi checks on its
                // signed calls is ignored here and on the other account and order routes.
                var account = Accounts.Find(request.Query["AccessKeyId"]);
                if (account == null) return InvalidKey();
                return Ok(new[] { new { id = AccountId(account), type = "spot", subtype = "", state = "working" } });
            }).RequireHost(host);
            app.MapGet("/v1/account/accounts/{id}/balance", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["AccessKeyId"]);
                if (account == null) return InvalidKey();
                if (id != AccountId(account)) return Error("account-get-balance-account-inexistent-error", "account for id `" + id + "` and user id does not exist");
                return Ok(new
                {
                    id, type = "spot", state = "working",
                    list = account.Currencies.SelectMany(c => new[]
                    {
                        new { currency = c.ToLowerInvariant(), type = "trade", balance = Http.Num(account.AvailableOf(c)) },
                        new { currency = c.ToLowerInvariant(), type = "frozen", balance = Http.Num(account.FrozenOf(c)) },
                    }),
                });
            }).RequireHost(host);
            app.MapPost("/v1/order/orders/place", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Query["AccessKeyId"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                if (Http.Dec(p.GetValueOrDefault("account-id")) != AccountId(account))
                    return Error("account-frozen-account-inexistent-error", "account for id `" + p.GetValueOrDefault("account-id") + "` and user id does not exist");
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var type = p.GetValueOrDefault("type") ?? "";
                var market = type.EndsWith("-market");
                var side = type.StartsWith("buy-") ? Side.Buy : Side.Sell;
                if (!type.StartsWith("buy-") && !type.StartsWith("sell-")) return Error("invalid-parameter", "invalid type: " + type);
                try
                {
                    var amount = Http.Dec(p.GetValueOrDefault("amount"));
                    var order = market && side == Side.Buy
                        ? exchange.Place(account, baseCurrency, quote, side, 0, 0, true, amount)
                        : exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), amount, market);
                    lock (markets) markets.Add((baseCurrency, quote));
                    return Ok(order.Id.ToString());
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("account-frozen-balance-insufficient-error", "trade account balance is not enough");
                }
                catch (ExchangeError)
                {
                    return Error("order-limitorder-amount-min-error", "limit order amount error");
                }
            }).RequireHost(host);
            app.MapGet("/v1/order/orders/{id}", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["AccessKeyId"]);
                if (account == null) return InvalidKey();
                var order = exchange.Find(id);
                if (order == null || order.Owner != account) return Error("base-record-invalid", "record invalid");
                return Ok(new Dictionary<string, object>
                {
                    ["id"] = order.Id, ["symbol"] = (order.Base + order.Quote).ToLowerInvariant(), ["account-id"] = AccountId(account),
                    ["amount"] = Http.Num(order.Amount > 0 ? order.Amount : order.QuoteAmount), ["price"] = Http.Num(order.Price),
                    ["created-at"] = Http.Ms(order.Created),
                    ["type"] = (order.Side == Side.Buy ? "buy-" : "sell-") + (order.IsMarket ? "market" : "limit"),
                    ["field-amount"] = Http.Num(order.Filled), ["field-cash-amount"] = Http.Num(order.FilledQuote), ["field-fees"] = "0",
                    ["finished-at"] = order.IsActive ? 0 : Http.Ms(DateTime.UtcNow), ["source"] = "api", ["state"] = State(order),
                    ["canceled-at"] = order.State == OrderState.Cancelled ? Http.Ms(DateTime.UtcNow) : 0,
                });
            }).RequireHost(host);
            app.MapPost("/v1/order/orders/{id}/submitcancel", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["AccessKeyId"]);
                if (account == null) return InvalidKey();
                try
                {
                    return Ok(exchange.Cancel(account, id).Id.ToString());
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.UnknownOrder)
                {
                    return Error("base-record-invalid", "record invalid");
                }
                catch (ExchangeError)
                {
                    return Error("order-orderstate-error", "the order state is error");
                }
            }).RequireHost(host);
        }

        private static long AccountId(Account account)
        {
            lock (accountIds)
            {
                if (!accountIds.TryGetValue(account, out var id)) accountIds[account] = id = 100001 + accountIds.Count;
                return id;
            }
        }

        private static IResult Ok(object data) => Http.Json(new { status = "ok", data });

        private static IResult Tick(string symbol, string channel, object tick) =>
            Http.Json(new { status = "ok", ch = $"market.{symbol}.{channel}", ts = Http.Ms(DateTime.UtcNow), tick });

        private static IResult Error(string code, string msg) =>
            Http.Json(new Dictionary<string, object> { ["status"] = "error", ["err-code"] = code, ["err-msg"] = msg, ["data"] = null });

        private static IResult InvalidKey() => Error("api-signature-not-valid", "Signature not valid: Incorrect Access key [Access key错误]");

        private static string State(Order order) => order.State switch
        {
            OrderState.Open => "submitted",
            OrderState.PartlyFilled => "partial-filled",
            OrderState.Filled => "filled",
            _ => order.Filled > 0 ? "partial-canceled" : "canceled",
        };

        private static TimeSpan Period(string period) => period switch
        {
            "1min" => TimeSpan.FromMinutes(1),
            "5min" => TimeSpan.FromMinutes(5),
            "15min" => TimeSpan.FromMinutes(15),
            "30min" => TimeSpan.FromMinutes(30),
            "60min" => TimeSpan.FromHours(1),
            "4hour" => TimeSpan.FromHours(4),
            "1day" => TimeSpan.FromDays(1),
            "1week" => TimeSpan.FromDays(7),
            "1mon" => TimeSpan.FromDays(30),
            _ => TimeSpan.FromDays(365),
        };
    }
}
