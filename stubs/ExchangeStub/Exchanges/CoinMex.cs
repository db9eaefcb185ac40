// The stand-in for the exchanges' servers: CoinMEX (www.coinmex.com), the endpoints that
// PrileDor.Component.Restapi.Coinmex.CoinmexRestApi calls, the API key read from the ACCESS-KEY
// header.
namespace ExchangeStub.Exchanges
{
    public static class CoinMex
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "www.coinmex.com";
            app.MapGet("/api/v1/spot/public/products/{code}/orderbook", (string code) =>
            {
                var (baseCurrency, quote) = Markets.Split(code);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Http.Json(new { asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/api/v1/spot/public/products/{code}/candles", async (HttpRequest request, string code) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(code);
                var period = Period(p.GetValueOrDefault("type"));
                if (period == TimeSpan.Zero) return Error(400, "Invalid type");
                return Http.Json(exchange.Candles(baseCurrency, quote, period).Select(c => new object[]
                {
                    Http.Ms(c.Start), c.Low, c.High, c.Open, c.Close, c.Volume,
                }));
            }).RequireHost(host);
            app.MapPost("/api/v1/spot/ccex/orders", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var side = p.GetValueOrDefault("side");
                var type = p.GetValueOrDefault("type");
                if ((side != "buy" && side != "sell") || (type != "limit" && type != "market")) return Error(400, "Invalid order type");
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("code", ""));
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side == "buy" ? Side.Buy : Side.Sell, Http.Dec(p.GetValueOrDefault("price")),
                        Http.Dec(p.GetValueOrDefault("size")), type == "market", Http.Dec(p.GetValueOrDefault("funds")));
                    return Http.Json(new { result = true, orderId = order.Id });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(400, "Insufficient balance");
                }
                catch (ExchangeError)
                {
                    return Error(400, "Invalid size or price");
                }
            }).RequireHost(host);
            app.MapGet("/api/v1/spot/ccex/orders/{id}", (HttpRequest request, string id) =>
            {
                var account = Accounts.Find(request.Headers["ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                var order = long.TryParse(id, out var number) ? exchange.Find(number) : null;
                if (order == null || order.Owner != account) return Error(404, "Order not found");
                return Http.Json(Model(order, request.Query["code"]));
            }).RequireHost(host);
            app.MapGet("/api/v1/spot/ccex/orders", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("code", ""));
                var status = p.GetValueOrDefault("status");
                return Http.Json(exchange.Orders(account, baseCurrency, quote).Where(o => Status(o.State) == status).Select(o => Model(o, p["code"])));
            }).RequireHost(host);
            app.MapDelete("/api/v1/spot/ccex/orders/{id}", (HttpRequest request, string id) =>
            {
                var account = Accounts.Find(request.Headers["ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, long.TryParse(id, out var number) ? number : 0);
                    return Results.Ok();
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.OrderClosed)
                {
                    return Error(400, "Order already closed");
                }
                catch (ExchangeError)
                {
                    return Error(404, "Order not found");
                }
            }).RequireHost(host);
            app.MapGet("/api/v1/spot/ccex/account/assets", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["ACCESS-KEY"]);
                if (account == null) return InvalidKey();
                return Http.Json(account.Currencies.Select(c => new
                {
                    available = Http.Num(account.AvailableOf(c)), balance = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)),
                    currencyCode = c, frozen = Http.Num(account.FrozenOf(c)), id = 1,
                }));
            }).RequireHost(host);
        }

        private static IResult Error(int status, string message) => Http.Json(new { code = status, message }, status);

        private static IResult InvalidKey() => Error(401, "Invalid API Key");

        private static object Model(Order order, string code) => new
        {
            averagePrice = Http.Num(order.AveragePrice), code, createdDate = Http.Ms(order.Created), filledVolume = Http.Num(order.Filled),
            funds = Http.Num(order.FilledQuote), orderId = order.Id, orderType = order.IsMarket ? "market" : "limit", price = Http.Num(order.Price),
            side = order.Side == Side.Buy ? "buy" : "sell", status = Status(order.State), volume = Http.Num(order.Amount),
        };

        private static string Status(OrderState state) => state switch
        {
            OrderState.Open => "open",
            OrderState.PartlyFilled => "partially-filled",
            OrderState.Filled => "filled",
            _ => "canceled",
        };

        private static TimeSpan Period(string type) => type switch
        {
            "1min" => TimeSpan.FromMinutes(1),
            "1hour" => TimeSpan.FromHours(1),
            "day" => TimeSpan.FromDays(1),
            "week" => TimeSpan.FromDays(7),
            "month" => TimeSpan.FromDays(30),
            _ => TimeSpan.Zero,
        };
    }
}
