// The stand-in for the exchanges' servers: IBank (www.ibankex.io, API v1), the endpoints that
// PrileDor.Component.Restapi.IBank.IBankRestApi calls, the API key read from the api_key form field.
namespace ExchangeStub.Exchanges
{
    public static class IBank
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "www.ibankex.io";
            app.MapGet("/api/v1/depth.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("size")));
                object Levels(List<Level> levels) => levels.Select(l => new[] { Number(l.Price), Number(l.Amount) });
                return Http.Json(new { asks = Levels(asks), bids = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/api/v1/kline.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                return Http.Json(exchange.Candles(baseCurrency, quote, Period(p["type"]), (int)Http.Dec(p.GetValueOrDefault("size")))
                    .Select(c => new object[] { Http.Sec(c.Start), Number(c.Open), Number(c.High), Number(c.Low), Number(c.Close), Number(c.Volume) }));
            }).RequireHost(host);
            app.MapPost("/api/v1/trade.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Error(10005);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var side = p.GetValueOrDefault("type") == "sell" ? Side.Sell : Side.Buy;
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")),
                        p.GetValueOrDefault("order_type") == "market");
                    return Http.Json(new { result = true, order_id = order.Id });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(side == Side.Buy ? 10016 : 10014);
                }
                catch (ExchangeError)
                {
                    return Error(10010);
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/order_info.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Error(10005);
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("order_id")));
                var found = order != null && order.Owner == account ? new[] { order } : Array.Empty<Order>();
                return Http.Json(new { result = true, orders = found.Select(o => Reply(o, p["symbol"])) });
            }).RequireHost(host);
            app.MapPost("/api/v1/order_history.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Error(10005);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var page = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("current_page")));
                var length = (int)Http.Dec(p.GetValueOrDefault("page_length"));
                length = length > 0 ? length : 200;
                // status 0: the orders not yet finished, 1: the finished ones.
                var orders = exchange.Orders(account, baseCurrency, quote).Where(o => o.IsActive == (p.GetValueOrDefault("status") != "1")).ToList();
                return Http.Json(new
                {
                    result = true, total = orders.Count, current_page = page, page_length = length,
                    orders = orders.Skip((page - 1) * length).Take(length).Select(o => Reply(o, p["symbol"])),
                });
            }).RequireHost(host);
            app.MapPost("/api/v1/cancel_order.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Error(10005);
                var id = (long)Http.Dec(p.GetValueOrDefault("order_id"));
                try
                {
                    exchange.Cancel(account, id);
                    return Http.Json(new { result = true, order_id = id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.OrderClosed)
                {
                    return Error(exchange.Find(id).State == OrderState.Filled ? 10025 : 10026);
                }
                catch (ExchangeError)
                {
                    return Error(10003);
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/userinfo.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Error(10005);
                return Http.Json(new
                {
                    result = true,
                    info = new
                    {
                        asset = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => Http.Num(account.AvailableOf(c))),
                        freeze = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => Http.Num(account.FrozenOf(c))),
                    },
                });
            }).RequireHost(host);
        }

        private static object Reply(Order order, string symbol) => new
        {
            amount = Number(order.Amount), avg_price = Number(order.AveragePrice), create_time = Http.Ms(order.Created),
            deal_amount = Number(order.Filled), order_id = order.Id, price = Number(order.Price),
            status = order.State switch
            {
                OrderState.Open => 0,
                OrderState.PartlyFilled => 1,
                OrderState.Filled => 2,
                _ => -1,
            },
            symbol, type = order.Side == Side.Buy ? "buy" : "sell",
        };

        private static IResult Error(int code) => Http.Json(new { result = false, error_code = code });

        /// <summary>A JSON number without trailing zeros.</summary>
        private static decimal Number(decimal value) => Http.Dec(Http.Num(value));

        /// <summary>Kline types: min1, min5, min15, min30, hour1, hour4, day1, week1.</summary>
        private static TimeSpan Period(string type)
        {
            var unit = type.TrimEnd("0123456789".ToCharArray());
            var count = int.Parse(type[unit.Length..]);
            return unit switch
            {
                "min" => TimeSpan.FromMinutes(count),
                "hour" => TimeSpan.FromHours(count),
                "day" => TimeSpan.FromDays(count),
                _ => TimeSpan.FromDays(7 * count),
            };
        }
    }
}
