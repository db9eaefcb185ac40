// The stand-in for the exchanges' servers: Kraken (api.kraken.com, API version 0), the endpoints
// that PrileDor.Component.Restapi.Kraken.KrakenRestApi calls, the API key read from the API-Key header.
namespace ExchangeStub.Exchanges
{
    public static class Kraken
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.kraken.com";
            app.MapGet("/0/public/Depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Market(p["pair"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("count")));
                // Every level carries the time of the request, where Kraken gives the time each
                // level was last updated.
                var now = Http.Sec(DateTime.UtcNow);
                object Levels(List<Level> levels) => levels.Select(l => new object[] { Http.Num(l.Price), Http.Num(l.Amount), now });
                return Result(new Dictionary<string, object> { [p["pair"]] = new { asks = Levels(asks), bids = Levels(bids) } });
            }).RequireHost(host);
            app.MapGet("/0/public/OHLC", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Market(p["pair"]);
                var period = TimeSpan.FromMinutes((double)Http.Dec(p.GetValueOrDefault("interval") ?? "1"));
                if (period <= TimeSpan.Zero) return Error("EGeneral:Invalid arguments:interval");
                var trades = exchange.Trades(baseCurrency, quote);
                // The since parameter is not read, unlike on Kraken, which returns only the
                // candles after it.
                var candles = exchange.Candles(baseCurrency, quote, period).Select(c => new object[]
                {
                    Http.Sec(c.Start), Http.Num(c.Open), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Close), Http.Num(c.QuoteVolume / c.Volume),
                    Http.Num(c.Volume), trades.Count(t => t.Time >= c.Start && t.Time < c.Start + period),
                }).ToList();
                return Result(new Dictionary<string, object> { [p["pair"]] = candles, ["last"] = candles.Count > 0 ? candles[^1][0] : 0 });
            }).RequireHost(host);
            app.MapPost("/0/private/AddOrder", async (HttpRequest request) =>
            {
                // Only the API-Key header is checked, against the stub's accounts. Kraken also
                // requires an API-Sign header and a nonce on private calls, but this stub neither
                // reads nor verifies them, so an unsigned request with a known key succeeds.
                var account = Accounts.Find(request.Headers["API-Key"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var ordertype = p.GetValueOrDefault("ordertype");
                // Kraken also accepts stop-loss, take-profit and other order types. This stub
                // answers anything but limit or market with an invalid-arguments error.
                if (ordertype != "limit" && ordertype != "market") return Error("EGeneral:Invalid arguments:ordertype");
                var (baseCurrency, quote) = Market(p["pair"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["type"] == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("volume")), ordertype == "market");
                    return Result(new { descr = new { order = Description(order, p["pair"]) }, txid = new[] { Txid(order.Id) } });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("EOrder:Insufficient funds");
                }
                catch (ExchangeError)
                {
                    return Error("EGeneral:Invalid arguments:volume");
                }
            }).RequireHost(host);
            app.MapPost("/0/private/QueryOrders", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["API-Key"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var orders = p.GetValueOrDefault("txid", "").Split(',').Select(txid => exchange.Find(Id(txid))).ToList();
                if (orders.Any(o => o == null || o.Owner != account)) return Error("EOrder:Invalid order");
                // The fee is given as "0" here and in TradesHistory, where Kraken reports the fee
                // each order or trade was charged.
                return Result(orders.ToDictionary(o => Txid(o.Id), o => (object)new
                {
                    refid = (string)null, userref = 0,
                    status = o.State switch { OrderState.Filled => "closed", OrderState.Cancelled => "canceled", _ => "open" },
                    opentm = Http.Ms(o.Created) / 1000m, starttm = 0, expiretm = 0,
                    descr = new
                    {
                        pair = o.Base + o.Quote, type = o.Side == Side.Buy ? "buy" : "sell", ordertype = o.IsMarket ? "market" : "limit",
                        price = Http.Num(o.Price), price2 = "0", leverage = "none", order = Description(o, o.Base + o.Quote), close = "",
                    },
                    vol = Http.Num(o.Amount), vol_exec = Http.Num(o.Filled), cost = Http.Num(o.FilledQuote), fee = "0",
                    price = Http.Num(o.AveragePrice), stopprice = "0", limitprice = "0", misc = "", oflags = "fciq",
                }));
            }).RequireHost(host);
            app.MapPost("/0/private/CancelOrder", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["API-Key"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                try
                {
                    exchange.Cancel(account, Id(p.GetValueOrDefault("txid", "")));
                    return Result(new { count = 1 });
                }
                catch (ExchangeError)
                {
                    return Error("EOrder:Unknown order");
                }
            }).RequireHost(host);
            app.MapPost("/0/private/TradesHistory", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["API-Key"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var start = Http.Dec(p.GetValueOrDefault("start"));
                // The core keeps no order ids on its trades: each order's fills are given as one trade.
                var filled = exchange.Orders(account).Where(o => o.Filled > 0 && Http.Sec(o.Created) >= start).ToList();
                var trades = filled.ToDictionary(o => "T" + Txid(o.Id)[1..], o => (object)new
                {
                    ordertxid = Txid(o.Id), postxid = "", pair = o.Base + o.Quote, time = Http.Ms(o.Created) / 1000m,
                    type = o.Side == Side.Buy ? "buy" : "sell", ordertype = o.IsMarket ? "market" : "limit", price = Http.Num(o.AveragePrice),
                    cost = Http.Num(o.FilledQuote), fee = "0", vol = Http.Num(o.Filled), margin = "0", misc = "",
                });
                return Result(new { trades, count = trades.Count });
            }).RequireHost(host);
            app.MapPost("/0/private/Balance", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["API-Key"]);
                if (account == null) return InvalidKey();
                // Kraken's balance is the total, what open orders hold included.
                return Result(account.Currencies.ToDictionary(Asset, c => Http.Num(account.AvailableOf(c) + account.FrozenOf(c))));
            }).RequireHost(host);
        }

        private static IResult Result(object result) => Http.Json(new { error = Array.Empty<string>(), result });

        private static IResult Error(string error) => Http.Json(new { error = new[] { error } });

        private static IResult InvalidKey() => Error("EAPI:Invalid key");

        /// <summary>Kraken names bitcoin XBT.</summary>
        private static (string Base, string Quote) Market(string pair)
        {
            var (baseCurrency, quote) = Markets.Split(pair);
            return (baseCurrency == "XBT" ? "BTC" : baseCurrency, quote);
        }

        /// <summary>Kraken's asset names: X before the older crypto assets, Z before fiat.</summary>
        private static string Asset(string currency) => currency switch
        {
            "BTC" => "XXBT",
            "ETH" or "LTC" => "X" + currency,
            "USD" or "EUR" => "Z" + currency,
            _ => currency,
        };

        /// <summary>Order ids in Kraken's form (6-5-6 characters) holding the core's id.</summary>
        private static string Txid(long id) => $"O{id:D5}-KRAKN-STUBID";

        private static long Id(string txid) => long.TryParse(txid.Split('-')[0].TrimStart('O'), out var id) ? id : 0;

        private static string Description(Order order, string pair) =>
            $"{(order.Side == Side.Buy ? "buy" : "sell")} {Http.Num(order.Amount)} {pair} @ {(order.IsMarket ? "market" : "limit " + Http.Num(order.Price))}";
    }
}
