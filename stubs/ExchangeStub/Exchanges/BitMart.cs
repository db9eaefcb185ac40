// The stand-in for the exchanges' servers: BitMart open API v2 (openapi.bitmart.com), the endpoints
// that PrileDor.Component.Restapi.BitMart.BitMartRestApi calls. The API key comes as client_id to
// /v2/authentication, which hands out a bearer token; later calls are known by that token in
// X-BM-AUTHORIZATION.
using System.Collections.Concurrent;

namespace ExchangeStub.Exchanges
{
    public static class BitMart
    {
        private static readonly Exchange exchange = new(1223181);
        private static readonly ConcurrentDictionary<string, Account> tokens = new();

        public static void Map(WebApplication app)
        {
            const string host = "openapi.bitmart.com";
            app.MapPost("/v2/authentication", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("client_id"));
                if (account == null) return Error(50001, "Invalid client_id or client_secret", 401);
                var token = "m" + Guid.NewGuid().ToString("N");
                tokens[token] = account;
                // The token stays in tokens for the life of the process and never expires in this
                // stub, although expires_in says 900 seconds.
                return Http.Json(new { access_token = token, expires_in = 900 });
            }).RequireHost(host);
            app.MapGet("/v2/symbols/{symbol}/orders", (string symbol) =>
            {
                var (baseCurrency, quote) = Markets.Split(symbol);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new
                {
                    amount = Http.Num(l.Amount), total = Http.Num(l.Amount * l.Price), price = Http.Num(l.Price), count = "1",
                });
                return Http.Json(new { buys = Levels(bids), sells = Levels(asks) });
            }).RequireHost(host);
            app.MapGet("/v2/symbols/{symbol}/kline", (string symbol, HttpRequest request) =>
            {
                var (baseCurrency, quote) = Markets.Split(symbol);
                var q = request.Query;
                var (from, to) = (DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(q["from"])).UtcDateTime, DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(q["to"])).UtcDateTime);
                return Http.Json(new
                {
                    data = exchange.Candles(baseCurrency, quote, TimeSpan.FromMinutes(double.Parse(q["step"]))).Where(c => c.Start >= from && c.Start <= to).Select(c => new
                    {
                        timestamp = Http.Ms(c.Start), open_price = Http.Num(c.Open), highest_price = Http.Num(c.High),
                        lowest_price = Http.Num(c.Low), current_price = Http.Num(c.Close), volume = Http.Num(c.Volume),
                    }),
                });
            }).RequireHost(host);
            app.MapGet("/v2/wallet", (HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                return Http.Json(account.Currencies.Select(c => new
                {
                    id = c, available = Http.Num(account.AvailableOf(c)), name = c, frozen = Http.Num(account.FrozenOf(c)),
                }));
            }).RequireHost(host);
            app.MapPost("/v2/orders", async (HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p.GetValueOrDefault("side") == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Http.Json(new { entrust_id = order.Id });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(60016, "Balance not enough");
                }
                catch (ExchangeError)
                {
                    return Error(60010, "Invalid price or amount");
                }
            }).RequireHost(host);
            app.MapGet("/v2/orders", async (HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                var orders = exchange.Orders(account, baseCurrency, quote).Select(o => OrderReply(o, p["symbol"])).ToList();
                // Every matching order comes back on one page; total_pages and current_page are
                // fixed and no paging parameter is read.
                return Http.Json(new { orders, total_pages = 1, total_orders = orders.Count, current_page = 0 });
            }).RequireHost(host);
            app.MapGet("/v2/orders/{id}", (long id, HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                var order = exchange.Find(id);
                if (order == null || order.Owner != account) return Error(60004, "Order not found");
                return Http.Json(OrderReply(order, order.Base + "_" + order.Quote));
            }).RequireHost(host);
            app.MapDelete("/v2/orders/{id}", (long id, HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                try
                {
                    exchange.Cancel(account, id);
                    return Http.Json(new { });
                }
                catch (ExchangeError)
                {
                    return Error(60004, "Order not found or already closed");
                }
            }).RequireHost(host);
        }

        private static Account Find(HttpRequest request)
        {
            var authorization = request.Headers["X-BM-AUTHORIZATION"].ToString();
            return authorization.StartsWith("Bearer ") && tokens.TryGetValue(authorization[7..], out var account) ? account : null;
        }

        /// <summary>
        /// fees is always "0" here, however much of the order has filled.
        /// </summary>
        private static object OrderReply(Order order, string symbol) => new
        {
            entrust_id = order.Id, symbol, timestamp = Http.Ms(order.Created), side = order.Side == Side.Buy ? "buy" : "sell",
            price = Http.Num(order.Price), fees = "0", original_amount = Http.Num(order.Amount),
            executed_amount = Http.Num(order.Filled), remaining_amount = Http.Num(order.Remaining), status = Status(order.State),
        };

        private static IResult Error(int code, string message, int status = 400) => Http.Json(new { message, code }, status);

        private static IResult Unauthorized() => Error(50002, "Unauthorized", 401);

        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 1,
            OrderState.PartlyFilled => 2,
            OrderState.Filled => 3,
            _ => 4,
        };
    }
}
