// The stand-in for the exchanges' servers: AtThree (api.atthree.com), the endpoints that
// PrileDor.Component.Restapi.AtThree.AtThreeRestApi calls, the API key read from api_key.
namespace ExchangeStub.Exchanges
{
    public static class AtThree
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.atthree.com";
            app.MapGet("/open/api/market_dept", (string symbol) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Reply(new { tick = new { asks = Levels(asks), bids = Levels(bids), time = Http.Ms(DateTime.UtcNow) } });
            }).RequireHost(host);
            app.MapGet("/open/api/get_records", (string symbol, int period, int size) =>
            {
                var candles = exchange.Candles(Markets.Split(symbol).Base, Markets.Split(symbol).Quote, TimeSpan.FromMinutes(period), size);
                return Reply(candles.Select(c => new object[] { Http.Sec(c.Start), c.Open, c.High, c.Low, c.Close, c.Volume }));
            }).RequireHost(host);
            // Every pair of the accounts' currencies whose quote is a known quote currency.
            app.MapGet("/open/api/common/symbols", () =>
            {
                var currencies = Accounts.All.SelectMany(a => a.Currencies).Distinct().ToList();
                return Reply(currencies.SelectMany(b => currencies.Where(q => q != b && Markets.Split(b + q).Quote == q)
                    .Select(q => new { symbol = (b + q).ToLowerInvariant(), base_coin = b.ToLowerInvariant(), count_coin = q.ToLowerInvariant(), price_precision = 8, amount_precision = 8 })));
            }).RequireHost(host);
            app.MapGet("/open/api/user/account", (string api_key) =>
            {
                // The account comes from api_key alone and no request signature is checked,
                // whereas the real exchange checks one on private calls.
                var account = Accounts.Find(api_key);
                if (account == null) return InvalidKey();
                // total_asset is fixed at "0" in this stub, whereas the real exchange reports the
                // value of the account's assets.
                return Reply(new
                {
                    total_asset = "0",
                    coin_list = account.Currencies.Select(c => new { coin = c.ToLowerInvariant(), normal = Http.Num(account.AvailableOf(c)), locked = Http.Num(account.FrozenOf(c)) }),
                });
            }).RequireHost(host);
            app.MapPost("/open/api/create_order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var side = p["side"] == "BUY" ? Side.Buy : Side.Sell;
                var market = p["type"] == "2";
                var volume = Http.Dec(p["volume"]);
                try
                {
                    // A market buy's volume is the quote amount to spend.
                    var order = market && side == Side.Buy
                        ? exchange.Place(account, baseCurrency, quote, side, 0, 0, true, volume)
                        : exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), volume, market);
                    return Reply(new { order_id = order.Id });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.InsufficientBalance ? "100007" : "100001",
                        error.Kind == ErrorKind.InsufficientBalance ? "余额不足" : "参数错误");
                }
            }).RequireHost(host);
            app.MapGet("/open/api/order_info", (string api_key, long order_id) =>
            {
                var account = Accounts.Find(api_key);
                if (account == null) return InvalidKey();
                var order = exchange.Find(order_id);
                if (order == null || order.Owner != account) return Failure("100010", "订单不存在");
                // trade_list is always empty here, even when the order has filled, whereas the
                // real exchange lists the order's trades.
                return Reply(new
                {
                    order_info = new
                    {
                        id = order.Id, side = order.Side == Side.Buy ? "BUY" : "SELL", type = order.IsMarket ? 2 : 1, price = Http.Num(order.Price),
                        volume = Http.Num(order.Amount), deal_volume = Http.Num(order.Filled), avg_price = Http.Num(order.AveragePrice),
                        status = Status(order.State).Code, status_msg = Status(order.State).Text, created_at = Http.Ms(order.Created),
                    },
                    trade_list = Array.Empty<object>(),
                });
            }).RequireHost(host);
            app.MapPost("/open/api/cancel_order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Reply(new { });
                }
                catch (ExchangeError error)
                {
                    return Failure("100010", error.Kind == ErrorKind.UnknownOrder ? "订单不存在" : "订单已完成或已撤销");
                }
            }).RequireHost(host);
        }

        private static IResult Reply(object data) => Http.Json(new { code = "0", msg = "suc", data });

        private static IResult Failure(string code, string msg) => Http.Json(new { code, msg, data = (object)null });

        private static IResult InvalidKey() => Failure("100004", "api_key无效");

        private static (int Code, string Text) Status(OrderState state) => state switch
        {
            OrderState.Open => (1, "未成交"),
            OrderState.PartlyFilled => (3, "部分成交"),
            OrderState.Filled => (2, "完全成交"),
            _ => (4, "已撤单"),
        };
    }
}
