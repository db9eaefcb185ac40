// The stand-in for the exchanges' servers: CoinTiger (api.cointiger.com), the endpoints that
// PrileDor.Component.Restapi.Cointiger.CointigerRestApi calls, the API key read from the api_key
// query parameter.
namespace ExchangeStub.Exchanges
{
    public static class CoinTiger
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.cointiger.com";
            const string root = "/exchange/trading/api";
            app.MapGet(root + "/market/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Accounts.Find(p.GetValueOrDefault("api_key")) == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol", ""));
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new object[] { Http.Num(l.Price), l.Amount });
                return Ok(new
                {
                    ch = "market." + p["symbol"] + "_depth." + p.GetValueOrDefault("type"),
                    depth_data = new { tick = new { buys = Levels(bids), asks = Levels(asks) }, ts = Http.Ms(DateTime.UtcNow) },
                });
            }).RequireHost(host);
            app.MapGet(root + "/market/history/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Accounts.Find(p.GetValueOrDefault("api_key")) == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol", ""));
                var period = Period(p.GetValueOrDefault("period"));
                if (period == TimeSpan.Zero) return Error("period ca not be air");
                return Ok(new
                {
                    ch = "market." + p["symbol"] + "_kline." + p["period"],
                    kline_data = exchange.Candles(baseCurrency, quote, period, (int)Http.Dec(p.GetValueOrDefault("size", "150"))).Select(c => new
                    {
                        amount = c.Volume, vol = c.QuoteVolume, high = c.High, low = c.Low, id = Http.Sec(c.Start), close = c.Close, open = c.Open,
                    }),
                });
            }).RequireHost(host);
            app.MapPost(root + "/v2/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // The stub only checks that api_key names a known account, while CoinTiger also
                // checks a signature on each private call; the signature is never read here.
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                var side = p.GetValueOrDefault("side");
                var type = p.GetValueOrDefault("type");
                if ((side != "BUY" && side != "SELL") || (type != "1" && type != "2")) return Error("the request parameters are illegal");
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol", ""));
                var volume = Http.Dec(p.GetValueOrDefault("volume"));
                var marketBuy = type == "2" && side == "BUY";
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side == "BUY" ? Side.Buy : Side.Sell, Http.Dec(p.GetValueOrDefault("price")),
                        marketBuy ? 0 : volume, type == "2", marketBuy ? volume : 0);
                    return Ok(new { order_id = order.Id });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("insufficient balance");
                }
                catch (ExchangeError)
                {
                    return Error("the request parameters are illegal");
                }
            }).RequireHost(host);
            app.MapGet(root + "/v2/order/details", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("order_id")));
                if (order == null || order.Owner != account) return Error("order does not exist");
                // fee is always "0" and user_id always 1 in this stub, whereas CoinTiger reports
                // the fee actually charged on the order and the owner's real id.
                return Ok(new
                {
                    symbol = p.GetValueOrDefault("symbol"), fee = "0", avg_price = Http.Num(order.AveragePrice), source = 1,
                    type = (order.Side == Side.Buy ? "buy-" : "sell-") + (order.IsMarket ? "market" : "limit"),
                    mtime = Http.Ms(DateTime.UtcNow), volume = Http.Num(order.IsMarket && order.Amount == 0 ? order.QuoteAmount : order.Amount),
                    user_id = 1, price = Http.Num(order.Price), ctime = Http.Ms(order.Created), deal_volume = Http.Num(order.Filled), id = order.Id,
                    deal_money = Http.Num(order.FilledQuote), status = Status(order.State),
                });
            }).RequireHost(host);
            app.MapGet(root + "/order/new", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol", ""));
                var offset = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("offset", "1")));
                var limit = (int)Http.Dec(p.GetValueOrDefault("limit", "100"));
                var orders = exchange.Orders(account, baseCurrency, quote);
                object Amount(decimal value, string title) => new { amount = Http.Num(value), icon = "", title };
                return Ok(new
                {
                    offset, limit, count = orders.Count,
                    list = orders.Skip(offset - 1).Take(limit).Select(o => new
                    {
                        volume = Amount(o.Amount, "The quantity in the commission"), side = o.Side == Side.Buy ? "BUY" : "SELL",
                        price = Amount(o.Price, "Commissioned price"), created_at = Http.Ms(o.Created), id = o.Id,
                        label = new { go = Label(o.State), title = o.IsActive ? "cancel order" : "detail", click = o.IsActive ? 1 : 0 },
                        remain_volume = Amount(o.IsActive ? o.Remaining : 0, "Not completed"), age_price = Amount(o.AveragePrice, "Average price"),
                        deal_volume = Amount(o.Filled, "Completed"), side_msg = o.Side == Side.Buy ? "buy" : "sell",
                    }),
                });
            }).RequireHost(host);
            app.MapDelete(root + "/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Ok("");
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.OrderClosed)
                {
                    return Error("order is finished");
                }
                catch (ExchangeError)
                {
                    return Error("order does not exist");
                }
            }).RequireHost(host);
            app.MapGet(root + "/user/balance", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return InvalidKey();
                return Ok(account.Currencies.Select(c => new
                {
                    normal = Http.Num(account.AvailableOf(c)), @lock = Http.Num(account.FrozenOf(c)), coin = c.ToLowerInvariant(),
                }));
            }).RequireHost(host);
        }

        private static IResult Ok(object data) => Http.Json(new { code = "0", msg = "suc", data });

        private static IResult Error(string msg) => Http.Json(new { code = "2", msg, data = (object)null });

        private static IResult InvalidKey() => Error("api_key can not be air");

        /// <summary>1 new, 2 filled, 3 partly filled, 4 cancelled.</summary>
        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 1,
            OrderState.Filled => 2,
            OrderState.PartlyFilled => 3,
            _ => 4,
        };

        private static string Label(OrderState state) => state switch
        {
            OrderState.Open => "open",
            OrderState.PartlyFilled => "part_filled",
            OrderState.Filled => "filled",
            _ => "canceled",
        };

        private static TimeSpan Period(string period) => period switch
        {
            "1min" => TimeSpan.FromMinutes(1),
            "5min" => TimeSpan.FromMinutes(5),
            "15min" => TimeSpan.FromMinutes(15),
            "30min" => TimeSpan.FromMinutes(30),
            "60min" => TimeSpan.FromHours(1),
            "1day" => TimeSpan.FromDays(1),
            "1week" => TimeSpan.FromDays(7),
            "1month" => TimeSpan.FromDays(30),
            _ => TimeSpan.Zero,
        };
    }
}
