// The stand-in for the exchanges' servers: Bitforex API v1 (api.bitforex.com), the endpoints that
// PrileDor.Component.Restapi.Bitforex.BitforexRestApi calls, the API key read from the accessKey
// parameter. Symbols are "coin-<quote>-<base>"; replies are {"success":..,"data":..,"time":..},
// errors {"success":false,"code":..,"message":..}.
namespace ExchangeStub.Exchanges
{
    public static class Bitforex
    {
        private static readonly Exchange exchange = new(1000);

        public static void Map(WebApplication app)
        {
            const string host = "api.bitforex.com";
            app.MapGet("/api/v1/market/ticker", async (HttpRequest request) =>
            {
                var (baseCurrency, quote) = Split((await Http.Params(request)).GetValueOrDefault("symbol"));
                var ticker = exchange.Ticker(baseCurrency, quote);
                return Reply(new
                {
                    buy = ticker.Bid, date = Http.Ms(DateTime.UtcNow), high = ticker.High, last = ticker.Last, low = ticker.Low,
                    sell = ticker.Ask, vol = ticker.Volume,
                });
            }).RequireHost(host);
            app.MapGet("/api/v1/market/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol"));
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("size")));
                object Levels(List<Level> levels) => levels.Select(l => new { amount = l.Amount, price = l.Price });
                return Reply(new { asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/api/v1/market/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol"));
                var candles = exchange.Candles(baseCurrency, quote, Period(p.GetValueOrDefault("ktype") ?? "1min"), (int)Http.Dec(p.GetValueOrDefault("size")));
                return Reply(candles.Select(c => new { close = c.Close, high = c.High, low = c.Low, open = c.Open, time = Http.Ms(c.Start), vol = c.Volume }));
            }).RequireHost(host);
            // Only accessKey is looked up on trade and fund calls; no signData parameter is
            // verified here, unlike Bitforex, which requires signed requests.
            app.MapPost("/api/v1/trade/placeOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Split(p.GetValueOrDefault("symbol"));
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p.GetValueOrDefault("tradeType") == "1" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Reply(new { orderId = order.Id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("3002", "Insufficient balance");
                }
                catch (ExchangeError)
                {
                    return Error("1003", "Param invalid");
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/trade/cancelOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderId")));
                    return Reply(true);
                }
                catch (ExchangeError)
                {
                    return Error("4004", "Order does not exist or is already closed");
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/trade/orderInfo", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
                if (account == null) return InvalidKey();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderId")));
                if (order == null || order.Owner != account) return Error("4004", "Order does not exist");
                // tradeFee is fixed at 0 and lastTime is the time of the request, not of the
                // order's last change.
                return Reply(new
                {
                    avgPrice = order.AveragePrice, createTime = Http.Ms(order.Created), dealAmount = order.Filled, lastTime = Http.Ms(DateTime.UtcNow),
                    orderAmount = order.Amount, orderId = order.Id.ToString(), orderPrice = order.Price, orderState = State(order),
                    symbol = p["symbol"], tradeFee = 0, tradeType = order.Side == Side.Buy ? 1 : 2,
                });
            }).RequireHost(host);
            app.MapPost("/api/v1/fund/allAccount", async (HttpRequest request) =>
            {
                var account = Accounts.Find((await Http.Params(request)).GetValueOrDefault("accessKey"));
                if (account == null) return InvalidKey();
                return Reply(account.Currencies.Select(c => new
                {
                    active = account.AvailableOf(c), currency = c.ToLowerInvariant(), fix = account.AvailableOf(c) + account.FrozenOf(c), frozen = account.FrozenOf(c),
                }));
            }).RequireHost(host);
        }

        /// <summary>"coin-usdt-btc": the quote is the second part, the base the third.</summary>
        private static (string Base, string Quote) Split(string symbol)
        {
            var parts = (symbol ?? "").ToUpperInvariant().Split('-');
            return parts.Length == 3 ? (parts[2], parts[1]) : ("", "");
        }

        private static IResult Reply(object data) => Http.Json(new { data, success = true, time = Http.Ms(DateTime.UtcNow) });

        private static IResult Error(string code, string message) =>
            Http.Json(new { success = false, code, message, time = Http.Ms(DateTime.UtcNow) });

        private static IResult InvalidKey() => Error("1011", "AccessKey is invalid");

        /// <summary>0 open, 1 partly filled, 2 filled, 3 partly filled then cancelled, 4 cancelled.</summary>
        private static int State(Order order) => order.State switch
        {
            OrderState.Open => 0,
            OrderState.PartlyFilled => 1,
            OrderState.Filled => 2,
            _ => order.Filled > 0 ? 3 : 4,
        };

        /// <summary>
        /// Units other than hour, day, week and month fall back to minutes, and a month is 30 days
        /// per count rather than a calendar month.
        /// </summary>
        private static TimeSpan Period(string ktype)
        {
            var unit = ktype.TrimStart("0123456789".ToCharArray());
            var count = int.Parse(ktype[..^unit.Length]);
            return unit switch
            {
                "hour" => TimeSpan.FromHours(count),
                "day" => TimeSpan.FromDays(count),
                "week" => TimeSpan.FromDays(7 * count),
                "month" => TimeSpan.FromDays(30 * count),
                _ => TimeSpan.FromMinutes(count),
            };
        }
    }
}
