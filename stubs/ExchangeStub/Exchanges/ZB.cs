// The stand-in for the exchanges' servers: ZB (api.zb.com for market data, trade.zb.com for the
// account), the endpoints that PrileDor.Component.Restapi.ZB.ZBRestApi calls, the API key read
// from the accesskey query parameter.
namespace ExchangeStub.Exchanges
{
    public static class ZB
    {
        private static readonly Exchange exchange = new(20150928158614292);

        public static void Map(WebApplication app)
        {
            const string data = "api.zb.com", trade = "trade.zb.com";
            app.MapGet("/data/v1/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (bids, asks) = exchange.Depth(Markets.Split(p["market"]).Base, Markets.Split(p["market"]).Quote,
                    (int)Http.Dec(p.GetValueOrDefault("size")));
                // Asks come highest first, as the exchange sends them.
                object Levels(IEnumerable<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { asks = Levels(Enumerable.Reverse(asks)), bids = Levels(bids), timestamp = Http.Sec(DateTime.UtcNow) });
            }).RequireHost(data);
            app.MapGet("/data/v1/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["market"]);
                var candles = exchange.Candles(baseCurrency, quote, Period(p["type"]), (int)Http.Dec(p.GetValueOrDefault("size")));
                return Http.Json(new
                {
                    data = candles.Select(c => new object[] { Http.Ms(c.Start), c.Open, c.High, c.Low, c.Close, c.Volume }),
                    moneyType = quote.ToLowerInvariant(), symbol = baseCurrency.ToLowerInvariant(),
                });
            }).RequireHost(data);
            app.MapGet("/api/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return UnknownUser();
                var (baseCurrency, quote) = Markets.Split(p["currency"]);
                var side = p.GetValueOrDefault("tradeType") == "1" ? Side.Buy : Side.Sell;
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Http.Json(new { code = 1000, message = "操作成功", id = order.Id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(InsufficientCode(side == Side.Buy ? quote : baseCurrency), "资金不足");
                }
                catch (ExchangeError)
                {
                    return Error(3002, "不合法的金额");
                }
            }).RequireHost(trade);
            app.MapGet("/api/getOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return UnknownUser();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("id")));
                if (order == null || order.Owner != account) return Error(3001, "挂单没有找到");
                return Http.Json(new
                {
                    currency = p["currency"], id = order.Id.ToString(), price = order.Price, status = Status(order.State),
                    total_amount = order.Amount, trade_amount = order.Filled, trade_date = Http.Ms(order.Created),
                    trade_money = order.FilledQuote, type = order.Side == Side.Buy ? 1 : 0, fees = 0,
                });
            }).RequireHost(trade);
            app.MapGet("/api/cancelOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return UnknownUser();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("id")));
                    return Http.Json(new { code = 1000, message = "操作成功" });
                }
                catch (ExchangeError)
                {
                    return Error(3001, "挂单没有找到");
                }
            }).RequireHost(trade);
            app.MapGet("/api/getAccountInfo", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accesskey"));
                if (account == null) return UnknownUser();
                return Http.Json(new
                {
                    result = new
                    {
                        coins = account.Currencies.Select(c => new
                        {
                            freez = Http.Num(account.FrozenOf(c)), enName = c, unitDecimal = 8, cnName = c,
                            available = Http.Num(account.AvailableOf(c)), key = c.ToLowerInvariant(),
                        }),
                        @base = new { username = account.Key, trade_password_enabled = true, auth_google_enabled = false, auth_mobile_enabled = false },
                    },
                });
            }).RequireHost(trade);
        }

        private static IResult Error(int code, string message) => Http.Json(new { code, message });

        private static IResult UnknownUser() => Error(3004, "用户不存在");

        /// <summary>The exchange names the currency that is short: 2002 BTC, 2003 LTC, 2005 ETH, 2006 ETC, else 2009.</summary>
        private static int InsufficientCode(string currency) => currency switch
        {
            "BTC" => 2002,
            "LTC" => 2003,
            "ETH" => 2005,
            "ETC" => 2006,
            _ => 2009,
        };

        /// <summary>0 pending, 1 cancelled, 2 done, 3 partly filled.</summary>
        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 0,
            OrderState.Cancelled => 1,
            OrderState.Filled => 2,
            _ => 3,
        };

        /// <summary>1min, 3min, 15min, 30min, 1hour, 2hour, 4hour, 6hour, 12hour, 1day, 3day, 1week.</summary>
        private static TimeSpan Period(string type)
        {
            var unit = type.TrimStart("0123456789".ToCharArray());
            var count = int.Parse(type[..^unit.Length]);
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
