// The stand-in for the exchanges' servers: Bit-Z (apiv2.bitz.com, API v2), the endpoints that
// PrileDor.Component.Restapi.BitZ.BitzRestApi calls, the API key read from the form field apiKey.
namespace ExchangeStub.Exchanges
{
    public static class Bitz
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "apiv2.bitz.com";
            app.MapGet("/Market/ticker", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var t = exchange.Ticker(baseCurrency, quote);
                return Reply(new
                {
                    symbol = p["symbol"], volume = Http.Num(t.Volume), askPrice = Http.Num(t.Ask), askQty = Http.Num(t.AskAmount),
                    bidPrice = Http.Num(t.Bid), bidQty = Http.Num(t.BidAmount), high = Http.Num(t.High), low = Http.Num(t.Low), now = Http.Num(t.Last),
                });
            }).RequireHost(host);
            app.MapGet("/Market/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount), Http.Num(l.Price * l.Amount) });
                return Reply(new { asks = Levels(asks), bids = Levels(bids), coinPair = p["symbol"] });
            }).RequireHost(host);
            app.MapGet("/Market/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var candles = exchange.Candles(baseCurrency, quote, Period(p["resolution"]), (int)Http.Dec(p.GetValueOrDefault("size")));
                return Reply(new
                {
                    bars = candles.Select(c => new
                    {
                        time = Http.Ms(c.Start).ToString(), open = Http.Num(c.Open), high = Http.Num(c.High), low = Http.Num(c.Low),
                        close = Http.Num(c.Close), volume = Http.Num(c.Volume),
                    }),
                    resolution = p["resolution"], symbol = p["symbol"], size = candles.Count,
                });
            }).RequireHost(host);
            // addEntrustSheet places a limit order (price, number); MarketTrade a market order of total: the quote
            // to spend on a buy, the quantity of a sell.
            app.MapPost("/Trade/{action:regex(^(addEntrustSheet|MarketTrade)$)}", async (HttpRequest request, string action) =>
            {
                // Only apiKey is checked; no sign or timestamp parameter is verified here, unlike
                // Bit-Z, which rejects requests without a valid signature.
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(-300069, "api_key不合法");
                if (p.GetValueOrDefault("type") != "1" && p.GetValueOrDefault("type") != "2") return Error(-200037, "交易方向错误");
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var market = action == "MarketTrade";
                var total = Http.Dec(p.GetValueOrDefault("total"));
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["type"] == "1" ? Side.Buy : Side.Sell, Http.Dec(p.GetValueOrDefault("price")),
                        market ? (p["type"] == "2" ? total : 0) : Http.Dec(p.GetValueOrDefault("number")), market, market && p["type"] == "1" ? total : 0);
                    return Reply(Item(order));
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(-200031, "资产不足");
                }
                catch (ExchangeError)
                {
                    return Error(-200028, "数量需大于0");
                }
            }).RequireHost(host);
            app.MapPost("/Trade/cancelEntrustSheet", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(-300069, "api_key不合法");
                try
                {
                    var order = exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("entrustSheetId")));
                    var coin = order.HeldCurrency.ToLowerInvariant();
                    return Reply(new
                    {
                        updateAssetsData = new { coin, over = Http.Num(account.AvailableOf(order.HeldCurrency)), @lock = Http.Num(account.FrozenOf(order.HeldCurrency)) },
                    });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.OrderClosed)
                {
                    return Error(-200035, "撤销失败，该委托单已成交");
                }
                catch (ExchangeError)
                {
                    return Error(-102, "参数错误");
                }
            }).RequireHost(host);
            app.MapPost("/Trade/getEntrustSheetInfo", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(-300069, "api_key不合法");
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("entrustSheetId")));
                if (order == null || order.Owner != account) return Error(-102, "参数错误");
                return Reply(Item(order));
            }).RequireHost(host);
            app.MapPost("/Trade/getUserNowEntrustSheet", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(-300069, "api_key不合法");
                var page = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("page")));
                var size = Http.Dec(p.GetValueOrDefault("pageSize")) > 0 ? (int)Http.Dec(p["pageSize"]) : 10;
                var open = exchange.Orders(account).Where(o => o.IsActive).ToList();
                return Reply(new
                {
                    data = open.Skip((page - 1) * size).Take(size).Select(Item),
                    pageInfo = new { limit = size, offset = (page - 1) * size, current_page = page, page_size = size, total_count = open.Count,
                        page_count = (open.Count + size - 1) / size },
                });
            }).RequireHost(host);
            app.MapPost("/Assets/getUserAssets", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiKey"));
                if (account == null) return Error(-300069, "api_key不合法");
                // The cny, usd and btc valuations are always "0" here, for the account as a whole
                // and for each coin.
                return Reply(new
                {
                    cny = "0", usd = "0", btc_total = "0",
                    info = account.Currencies.Select(c => new
                    {
                        name = c.ToLowerInvariant(), num = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)),
                        over = Http.Num(account.AvailableOf(c)), @lock = Http.Num(account.FrozenOf(c)), btc = "0", cny = "0", usd = "0",
                    }),
                });
            }).RequireHost(host);
        }

        private static object Item(Order o) => new
        {
            id = o.Id.ToString(), uId = o.Owner.Key, price = Http.Num(o.Price), number = Http.Num(o.Amount),
            total = Http.Num(o.Price * o.Amount), numberOver = Http.Num(o.Remaining), numberDeal = Http.Num(o.Filled),
            averagePrice = Http.Num(o.AveragePrice), flag = o.Side == Side.Buy ? "buy" : "sale", status = Status(o.State),
            coinFrom = o.Base.ToLowerInvariant(), coinTo = o.Quote.ToLowerInvariant(), orderTotalPrice = Http.Num(o.FilledQuote),
            created = Http.Sec(o.Created).ToString(),
        };

        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 0,
            OrderState.PartlyFilled => 1,
            OrderState.Filled => 2,
            _ => 3,
        };

        /// <summary>
        /// microtime carries an all-zero fraction before the seconds, so it is no finer than time.
        /// </summary>
        private static IResult Reply(object data) => Http.Json(new
        {
            status = 200, msg = "", data, time = Http.Sec(DateTime.UtcNow), microtime = "0.00000000 " + Http.Sec(DateTime.UtcNow), source = "api",
        });

        private static IResult Error(int status, string msg) => Http.Json(new
        {
            status, msg, data = (object)null, time = Http.Sec(DateTime.UtcNow), microtime = "0.00000000 " + Http.Sec(DateTime.UtcNow), source = "api",
        });

        /// <summary>
        /// A month is 30 days per count here rather than a calendar month, and any suffix other
        /// than min, hour, day or week is read as a month by dropping its last three characters.
        /// </summary>
        private static TimeSpan Period(string resolution) => resolution switch
        {
            _ when resolution.EndsWith("min") => TimeSpan.FromMinutes(int.Parse(resolution[..^3])),
            _ when resolution.EndsWith("hour") => TimeSpan.FromHours(int.Parse(resolution[..^4])),
            _ when resolution.EndsWith("day") => TimeSpan.FromDays(int.Parse(resolution[..^3])),
            _ when resolution.EndsWith("week") => TimeSpan.FromDays(7 * int.Parse(resolution[..^4])),
            _ => TimeSpan.FromDays(30 * int.Parse(resolution[..^3])),
        };
    }
}
