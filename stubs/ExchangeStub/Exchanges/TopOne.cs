// The stand-in for the exchanges' servers: top.one, the endpoints that
// PrileDor.Component.Restapi.TopOne.TopOneRestApi calls: an apitoken for an appid (the API key) on
// server.top.one, then JSON-RPC posts ({"method", "params", "id"}) to depth.top.one and
// trade.top.one whose first param is that token. Sides are 1 sell, 2 buy; amounts are strings.
using System.Collections.Concurrent;
using System.Text.Json;

namespace ExchangeStub.Exchanges
{
    public static class TopOne
    {
        private static readonly Exchange exchange = new();
        private static readonly ConcurrentDictionary<string, Account> tokens = new();

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/apiToken", async (HttpRequest request) =>
            {
                var account = Accounts.Find((await Http.Params(request)).GetValueOrDefault("appid"));
                if (account == null) return Http.Json(new { code = 1001, msg = "invalid appid" });
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = account;
                return Http.Json(new { code = 0, msg = "success", data = new { apitoken = token } });
            }).RequireHost("server.top.one");
            app.MapPost("/", async (HttpRequest request) =>
            {
                var (method, args) = await Call(request);
                if (method != "depth.query") return Error(4, "method not found");
                var (bids, asks) = exchange.Depth(Markets.Split(Text(args, 0)).Base, Markets.Split(Text(args, 0)).Quote, (int)Number(args, 1));
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Result(new { asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost("depth.top.one");
            app.MapPost("/", async (HttpRequest request) =>
            {
                var (method, args) = await Call(request);
                if (!tokens.TryGetValue(Text(args, 0), out var account)) return Error(6, "require auth");
                switch (method)
                {
                    case "balance.query":
                        var assets = args.Skip(1).Select(a => a.GetString().ToUpperInvariant()).ToList();
                        return Result(account.Currencies.Where(c => assets.Count == 0 || assets.Contains(c)).ToDictionary(c => c, c => new
                        {
                            available = Http.Num(account.AvailableOf(c)), freeze = Http.Num(account.FrozenOf(c)),
                        }));
                    case "order.query":
                        return Page(Number(args, 1), Number(args, 2), exchange.Orders(account).Where(o => o.IsActive));
                    case "order.limit":
                    case "order.market":
                        var (baseCurrency, quote) = Markets.Split(Text(args, 1));
                        var side = Number(args, 2) == 2 ? Side.Buy : Side.Sell;
                        var market = method == "order.market";
                        try
                        {
                            var order = exchange.Place(account, baseCurrency, quote, side, market ? 0 : Number(args, 4),
                                market && side == Side.Buy ? 0 : Number(args, 3), market, market && side == Side.Buy ? Number(args, 3) : 0);
                            return Result(Detail(order, Text(args, 1)));
                        }
                        catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                        {
                            return Error(10, "balance not enough");
                        }
                        catch (ExchangeError)
                        {
                            return Error(1, "invalid argument");
                        }
                    case "order.cancel":
                        try
                        {
                            return Result(Detail(exchange.Cancel(account, (long)Number(args, 2)), Text(args, 1)));
                        }
                        catch (ExchangeError)
                        {
                            return Error(10, "order not found");
                        }
                    default:
                        return Error(4, "method not found");
                }
            }).RequireHost("trade.top.one");
            app.MapPost("/history/", async (HttpRequest request) =>
            {
                var (method, args) = await Call(request);
                if (!tokens.TryGetValue(Text(args, 0), out var account)) return Error(6, "require auth");
                // Orders created between start and end (seconds, 0: no bound) that are finished or
                // have fills; a deal is an order's fills at their average price.
                var (start, end) = (Number(args, 2), Number(args, 3));
                var orders = Orders(account, Text(args, 1))
                    .Where(o => (start == 0 || Http.Sec(o.Created) >= start) && (end == 0 || Http.Sec(o.Created) <= end));
                return method switch
                {
                    "order.history" => Page(Number(args, 4), Number(args, 5), orders.Where(o => !o.IsActive)),
                    "deals.history" => Result(new
                    {
                        offset = Number(args, 4), limit = Number(args, 5),
                        records = orders.Where(o => o.Filled > 0).Skip((int)Number(args, 4)).Take((int)Number(args, 5)).Select(o => new
                        {
                            id = o.Id, time = Http.Sec(o.Created), side = o.Side == Side.Buy ? 2 : 1,
                            price = Http.Num(o.AveragePrice), amount = Http.Num(o.Filled), deal = Http.Num(o.FilledQuote), fee = "0",
                            deal_order_id = o.Id,
                        }),
                    }),
                    _ => Error(4, "method not found"),
                };
            }).RequireHost("trade.top.one");
        }

        /// <summary>The method and the params of a JSON-RPC post.</summary>
        private static async Task<(string Method, List<JsonElement> Args)> Call(HttpRequest request)
        {
            var p = await Http.Params(request);
            var args = p.TryGetValue("params", out var text) ? JsonDocument.Parse(text).RootElement.EnumerateArray().ToList() : new();
            return (p.GetValueOrDefault("method"), args);
        }

        private static string Text(List<JsonElement> args, int index) =>
            index < args.Count ? (args[index].ValueKind == JsonValueKind.String ? args[index].GetString() : args[index].GetRawText()) : "";

        private static decimal Number(List<JsonElement> args, int index) => Http.Dec(Text(args, index));

        private static IEnumerable<Order> Orders(Account account, string market) =>
            exchange.Orders(account, Markets.Split(market).Base, Markets.Split(market).Quote);

        private static IResult Page(decimal offset, decimal limit, IEnumerable<Order> orders) => Result(new
        {
            offset, limit, total = orders.Count(),
            records = orders.Skip((int)offset).Take((int)limit).Select(o => Detail(o, o.Base + "_" + o.Quote)),
        });

        private static object Detail(Order order, string market) => new
        {
            id = order.Id, market, type = order.IsMarket ? 2 : 1, side = order.Side == Side.Buy ? 2 : 1,
            ctime = Http.Sec(order.Created), mtime = Http.Sec(DateTime.UtcNow), price = Http.Num(order.Price), amount = Http.Num(order.Amount),
            left = Http.Num(order.IsMarket ? 0 : order.Remaining), deal_stock = Http.Num(order.Filled), deal_money = Http.Num(order.FilledQuote),
            deal_fee = "0", taker_fee = "0", maker_fee = "0",
        };

        private static IResult Result(object result) => Http.Json(new { error = (object)null, result, id = 0 });

        private static IResult Error(int code, string message) => Http.Json(new { error = new { code, message }, result = (object)null, id = 0 });
    }
}
