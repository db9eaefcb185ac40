// The stand-in for the exchanges' servers: COBINHOOD (api.cobinhood.com), the endpoints that
// PrileDor.Component.Restapi.Cobinhood.CobinhoodRestApi calls, the API key read from the
// authorization header.
namespace ExchangeStub.Exchanges
{
    public static class Cobinhood
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.cobinhood.com";
            app.MapGet("/v1/market/orderbooks/{pair}", async (HttpRequest request, string pair) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(pair);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("limit", "50")));
                return Ok(new { orderbook = new { sequence = Http.Ms(DateTime.UtcNow), bids = Levels(bids), asks = Levels(asks) } });
            }).RequireHost(host);
            app.MapGet("/v1/chart/candles/{pair}", async (HttpRequest request, string pair) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(pair);
                var period = Period(p.GetValueOrDefault("timeframe"));
                if (period == TimeSpan.Zero) return Error("parameter_error", 400);
                return Ok(new
                {
                    candles = exchange.Candles(baseCurrency, quote, period).Select(c => new
                    {
                        timeframe = p["timeframe"], trading_pair_id = pair, timestamp = Http.Ms(c.Start), volume = Http.Num(c.Volume),
                        open = Http.Num(c.Open), close = Http.Num(c.Close), high = Http.Num(c.High), low = Http.Num(c.Low),
                    }),
                });
            }).RequireHost(host);
            app.MapPost("/v1/trading/orders", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["authorization"]);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("trading_pair_id", ""));
                var side = p.GetValueOrDefault("side");
                var type = p.GetValueOrDefault("type");
                if ((side != "bid" && side != "ask") || (type != "limit" && type != "market")) return Error("parameter_error", 400);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side == "bid" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("size")), type == "market");
                    return Ok(new { order = Model(order) });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("insufficient_balance", 400);
                }
                catch (ExchangeError)
                {
                    return Error("invalid_order_size", 400);
                }
            }).RequireHost(host);
            app.MapGet("/v1/trading/orders/{id}", (HttpRequest request, string id) =>
            {
                var account = Accounts.Find(request.Headers["authorization"]);
                if (account == null) return Unauthorized();
                var order = long.TryParse(id, out var number) ? exchange.Find(number) : null;
                if (order == null || order.Owner != account) return Error("order_not_found", 404);
                return Ok(new { order = Model(order) });
            }).RequireHost(host);
            app.MapGet("/v1/trading/orders", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["authorization"]);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("trading_pair_id", ""));
                var limit = (int)Http.Dec(p.GetValueOrDefault("limit", "20"));
                return Ok(new
                {
                    orders = exchange.Orders(account, baseCurrency, quote).Where(o => o.IsActive).Take(limit > 0 ? limit : 20).Select(Model),
                });
            }).RequireHost(host);
            app.MapDelete("/v1/trading/orders/{id}", (HttpRequest request, string id) =>
            {
                var account = Accounts.Find(request.Headers["authorization"]);
                if (account == null) return Unauthorized();
                try
                {
                    exchange.Cancel(account, long.TryParse(id, out var number) ? number : 0);
                    return Http.Json(new { success = true });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.OrderClosed)
                {
                    return Error("invalid_order_state", 400);
                }
                catch (ExchangeError)
                {
                    return Error("order_not_found", 404);
                }
            }).RequireHost(host);
            app.MapGet("/v1/wallet/balances", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["authorization"]);
                if (account == null) return Unauthorized();
                return Ok(new
                {
                    balances = account.Currencies.Select(c => new
                    {
                        currency = c, type = "exchange", total = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)),
                        on_order = Http.Num(account.FrozenOf(c)), locked = false,
                    }),
                });
            }).RequireHost(host);
        }

        private static IResult Ok(object result) => Http.Json(new { success = true, result });

        private static IResult Error(string code, int status) => Http.Json(new { success = false, error = new { error_code = code } }, status);

        private static IResult Unauthorized() => Error("authorization_required", 401);

        /// <summary>
        /// Each level is written as price, order count and size, with the count fixed at "1" in
        /// this stub, whereas Cobinhood reports the real number of orders resting at that price.
        /// </summary>
        private static object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), "1", Http.Num(l.Amount) });

        private static object Model(Order order) => new
        {
            id = order.Id.ToString(), trading_pair = order.Base + "-" + order.Quote, state = State(order.State),
            side = order.Side == Side.Buy ? "bid" : "ask", type = order.IsMarket ? "market" : "limit", price = Http.Num(order.Price),
            size = Http.Num(order.Amount), filled = Http.Num(order.Filled), timestamp = Http.Ms(order.Created), eq_price = Http.Num(order.AveragePrice),
        };

        private static string State(OrderState state) => state switch
        {
            OrderState.Open => "open",
            OrderState.PartlyFilled => "partially_filled",
            OrderState.Filled => "filled",
            _ => "cancelled",
        };

        private static TimeSpan Period(string timeframe) => timeframe switch
        {
            "1m" => TimeSpan.FromMinutes(1),
            "5m" => TimeSpan.FromMinutes(5),
            "15m" => TimeSpan.FromMinutes(15),
            "30m" => TimeSpan.FromMinutes(30),
            "1h" => TimeSpan.FromHours(1),
            "3h" => TimeSpan.FromHours(3),
            "6h" => TimeSpan.FromHours(6),
            "12h" => TimeSpan.FromHours(12),
            "1D" => TimeSpan.FromDays(1),
            "7D" => TimeSpan.FromDays(7),
            "14D" => TimeSpan.FromDays(14),
            "1M" => TimeSpan.FromDays(30),
            _ => TimeSpan.Zero,
        };
    }
}
