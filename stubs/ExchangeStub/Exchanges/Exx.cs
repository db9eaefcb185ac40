// The stand-in for the exchanges' servers: EXX (api.exx.com for market data, trade.exx.com for the
// account), the endpoints that PrileDor.Component.Restapi.Exx.ExxRestApi calls, the API key read
// from the accesskey query parameter.
namespace ExchangeStub.Exchanges
{
    public static class Exx
    {
        private static readonly Exchange exchange = new(13877);

        public static void Map(WebApplication app)
        {
            const string data = "api.exx.com", trade = "trade.exx.com";
            app.MapGet("/data/v1/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (bids, asks) = exchange.Depth(Markets.Split(p["currency"]).Base, Markets.Split(p["currency"]).Quote);
                // Asks come highest first, as the exchange sends them.
                object Levels(IEnumerable<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Http.Json(new { asks = Levels(Enumerable.Reverse(asks)), bids = Levels(bids), timestamp = Http.Sec(DateTime.UtcNow) });
            }).RequireHost(data);
            app.MapGet("/api/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only the accesskey parameter is read to find the account. No signature or nonce
                // is checked, whereas EXX's trade API verifies signed requests, so any call
                // carrying a known key is accepted.
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return Unauthorized();
                var (baseCurrency, quote) = Markets.Split(p["currency"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p.GetValueOrDefault("type") == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Http.Json(new { code = "100", message = "操作成功", id = order.Id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("126", "可用余额不足");
                }
                catch (ExchangeError)
                {
                    return Error("120", "下单价格或数量错误");
                }
            }).RequireHost(trade);
            app.MapGet("/api/getOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return Unauthorized();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("id")));
                if (order == null || order.Owner != account) return Error("117", "委托单不存在");
                return Http.Json(new
                {
                    fees = 0, total_amount = Http.Num(order.Amount), trade_amount = Http.Num(order.Filled), price = Http.Num(order.Price),
                    currency = p["currency"], id = order.Id.ToString(), trade_money = Http.Num(order.FilledQuote),
                    type = order.Side == Side.Buy ? "buy" : "sell", trade_date = Http.Ms(order.Created), status = Status(order.State),
                });
            }).RequireHost(trade);
            app.MapGet("/api/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return Unauthorized();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("id")));
                    return Http.Json(new { code = "100", message = "操作成功" });
                }
                catch (ExchangeError)
                {
                    return Error("117", "委托单不存在");
                }
            }).RequireHost(trade);
            app.MapGet("/api/getBalance", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return Unauthorized();
                return Http.Json(new
                {
                    funds = account.Currencies.ToDictionary(c => c, c => new
                    {
                        total = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)), freeze = Http.Num(account.FrozenOf(c)),
                        balance = Http.Num(account.AvailableOf(c)), propTag = c,
                    }),
                });
            }).RequireHost(trade);
        }

        private static IResult Error(string code, string message) => Http.Json(new { code, message });

        private static IResult Unauthorized() => Error("103", "用户认证失败");

        /// <summary>0 pending, 1 cancelled, 2 done, 3 partly filled.</summary>
        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 0,
            OrderState.Cancelled => 1,
            OrderState.Filled => 2,
            _ => 3,
        };
    }
}
