// The stand-in for the exchanges' servers: Bibox (api.bibox.com, API v1), the endpoints that
// PrileDor.Component.Restapi.BiBox.BiBoxRestApi calls: GET /v1/mdata?cmd=..., and posts of a cmds
// list with the API key in the form field apikey.
using System.Text.Json;

namespace ExchangeStub.Exchanges
{
    public static class Bibox
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.bibox.com";
            app.MapGet("/v1/mdata", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["pair"]);
                var size = (int)Http.Dec(p.GetValueOrDefault("size"));
                switch (p["cmd"])
                {
                    case "depth":
                        var (bids, asks) = exchange.Depth(baseCurrency, quote, size);
                        object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), volume = Http.Num(l.Amount) });
                        return Http.Json(new
                        {
                            result = new { pair = p["pair"], update_time = Http.Ms(DateTime.UtcNow), asks = Levels(asks), bids = Levels(bids) },
                            cmd = "depth",
                        });
                    case "kline":
                        return Http.Json(new
                        {
                            result = exchange.Candles(baseCurrency, quote, Period(p["period"]), size).Select(c => new
                            {
                                time = Http.Ms(c.Start), open = Http.Num(c.Open), high = Http.Num(c.High), low = Http.Num(c.Low),
                                close = Http.Num(c.Close), vol = Http.Num(c.Volume),
                            }),
                            cmd = "kline",
                        });
                    default:
                        return Error("3001", "cmd not found", p["cmd"]);
                }
            }).RequireHost(host);
            app.MapPost("/v1/orderpending", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var command = JsonDocument.Parse(p["cmds"]).RootElement[0];
                var cmd = command.GetProperty("cmd").GetString();
                var body = command.GetProperty("body");
                // The account comes from apikey alone and any signature sent with the cmds is
                // never read, whereas the real Bibox checks one on private requests.
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return Error("3012", "apikey invalid", cmd);
                switch (cmd)
                {
                    case "orderpending/trade":
                        var (baseCurrency, quote) = Markets.Split(Field(body, "pair"));
                        try
                        {
                            var order = exchange.Place(account, baseCurrency, quote, Field(body, "order_side") == "1" ? Side.Buy : Side.Sell,
                                Http.Dec(Field(body, "price")), Http.Dec(Field(body, "amount")), Field(body, "order_type") == "1");
                            return Result(order.Id, cmd);
                        }
                        catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                        {
                            return Error("2027", "insufficient balance", cmd);
                        }
                        catch (ExchangeError)
                        {
                            return Error("2065", "invalid price or amount", cmd);
                        }
                    case "orderpending/cancelTrade":
                        try
                        {
                            exchange.Cancel(account, (long)Http.Dec(Field(body, "orders_id")));
                            return Result("撤销中", cmd);
                        }
                        catch (ExchangeError)
                        {
                            return Error("2033", "Operation failed! Orders have been completed or revoked", cmd);
                        }
                    case "orderpending/order":
                        var found = exchange.Find((long)Http.Dec(Field(body, "id")));
                        if (found == null || found.Owner != account) return Error("2033", "order not found", cmd);
                        return Result(Item(found), cmd);
                    case "orderpending/pendingHistoryList":
                        var page = Math.Max(1, (int)Http.Dec(Field(body, "page")));
                        var size = Math.Max(1, (int)Http.Dec(Field(body, "size")));
                        var orders = exchange.Orders(account);
                        return Result(new { count = orders.Count, page, items = orders.Skip((page - 1) * size).Take(size).Select(Item) }, cmd);
                    default:
                        return Error("3001", "cmd not found", cmd);
                }
            }).RequireHost(host);
            app.MapPost("/v1/transfer", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var cmd = JsonDocument.Parse(p["cmds"]).RootElement[0].GetProperty("cmd").GetString();
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return Error("3012", "apikey invalid", cmd);
                // total_btc, total_cny, total_usd and each coin's BTCValue, CNYValue and USDValue
                // are fixed at "0" in this stub, whereas the real Bibox reports the value of the
                // assets.
                return Result(new
                {
                    total_btc = "0", total_cny = "0", total_usd = "0",
                    assets_list = account.Currencies.Select(c => new
                    {
                        coin_symbol = c, BTCValue = "0", CNYValue = "0", USDValue = "0",
                        balance = Http.Num(account.AvailableOf(c)), freeze = Http.Num(account.FrozenOf(c)),
                    }),
                }, cmd);
            }).RequireHost(host);
        }

        private static string Field(JsonElement body, string name) =>
            body.TryGetProperty(name, out var value) ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()) : null;

        private static object Item(Order o) => new
        {
            id = o.Id, createdAt = Http.Ms(o.Created), account_type = 0, pair = o.Base + "_" + o.Quote, coin_symbol = o.Base,
            currency_symbol = o.Quote, order_side = o.Side == Side.Buy ? 1 : 2, order_type = o.IsMarket ? 1 : 2,
            price = Http.Num(o.Price), amount = Http.Num(o.Amount), money = Http.Num(o.Price * o.Amount),
            deal_amount = Http.Num(o.Filled), deal_money = Http.Num(o.FilledQuote), deal_price = Http.Num(o.AveragePrice),
            deal_percent = Http.Num(o.Amount == 0 ? 0 : Math.Round(o.Filled / o.Amount * 100, 2)) + "%", unexecuted = Http.Num(o.Remaining),
            status = Status(o),
        };

        private static int Status(Order o) => o.State switch
        {
            OrderState.Open => 1,
            OrderState.PartlyFilled => 2,
            OrderState.Filled => 3,
            _ => o.Filled > 0 ? 4 : 5,
        };

        private static IResult Result(object result, string cmd) => Http.Json(new { result = new[] { new { result, cmd } } });

        private static IResult Error(string code, string msg, string cmd) => Http.Json(new { error = new { code, msg }, cmd });

        private static TimeSpan Period(string period) => period switch
        {
            "day" => TimeSpan.FromDays(1),
            "week" => TimeSpan.FromDays(7),
            _ when period.EndsWith("min") => TimeSpan.FromMinutes(int.Parse(period[..^3])),
            _ => TimeSpan.FromHours(int.Parse(period[..^4])),
        };
    }
}
