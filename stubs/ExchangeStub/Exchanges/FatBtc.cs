// The stand-in for the exchanges' servers: FatBTC (www.fatbtc.com), the endpoints that
// PrileDor.Component.Restapi.FatBtc.FatBtcRestApi calls, the API key read from api_key.
namespace ExchangeStub.Exchanges
{
    public static class FatBtc
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "www.fatbtc.com";
            app.MapGet("/m/depth/{symbol}", (string symbol) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { status = 1, msg = "success", timestamp = Http.Ms(DateTime.UtcNow), bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapPost("/order/api/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Failure("api_key error");
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var side = p["trade_type"] == "buy" ? Side.Buy : Side.Sell;
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p["amount"]), p["order_type"] == "market");
                    return Http.Json(new { status = 1, msg = "success", data = order.Id });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.InsufficientBalance ? "balance not enough" : "invalid amount");
                }
            }).RequireHost(host);
            app.MapGet("/order/api/order/{site}/{symbol}/{id}", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return Failure("api_key error");
                var order = exchange.Find(id);
                if (order == null || order.Owner != account) return Failure("order not found");
                // One entry that sums the order's fills: their amount, average price and, once
                // filled, the time it was done.
                return Http.Json(new
                {
                    status = 1, msg = "success", time = Http.Ms(order.Created),
                    trades = new[]
                    {
                        new
                        {
                            o_id = order.Id, price = Http.Num(order.Price), volume = Http.Num(order.Filled), prize = Http.Num(order.AveragePrice),
                            done_time = order.State == OrderState.Filled ? Http.Ms(DateTime.UtcNow).ToString() : "",
                        },
                    },
                });
            }).RequireHost(host);
            app.MapDelete("/order/api/order/{site}/{symbol}/{id}", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return Failure("api_key error");
                try
                {
                    exchange.Cancel(account, id);
                    return Http.Json(new { status = 1, msg = "success" });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.UnknownOrder ? "order not found" : "order already finished");
                }
            }).RequireHost(host);
            app.MapGet("/order/api/orders/{site}/{symbol}", (HttpRequest request, string symbol) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return Failure("api_key error");
                var (baseCurrency, quote) = Markets.Split(symbol);
                return Http.Json(new
                {
                    status = 1, msg = "success",
                    orders = exchange.Orders(account, baseCurrency, quote).Select(o => new
                    {
                        id = o.Id, prize = Http.Num(o.Price), count = Http.Num(o.Amount), success_count = Http.Num(o.Filled), time = Http.Ms(o.Created),
                        status = o.State == OrderState.Open ? 1 : o.State == OrderState.PartlyFilled ? 2 : o.State == OrderState.Filled ? 3 : 4,
                    }),
                });
            }).RequireHost(host);
            app.MapGet("/user/api/balances/{site}", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Query["api_key"]);
                if (account == null) return Failure("api_key error");
                return Http.Json(new
                {
                    status = 1, msg = "success",
                    accounts = account.Currencies.Select(c => new
                    {
                        currency = c.ToLowerInvariant(), available_balance = Http.Num(account.AvailableOf(c)), frozen_balance = Http.Num(account.FrozenOf(c)),
                    }),
                });
            }).RequireHost(host);
        }

        private static IResult Failure(string msg) => Http.Json(new { status = 0, msg });
    }
}
