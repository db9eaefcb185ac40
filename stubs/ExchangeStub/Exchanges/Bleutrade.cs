// The stand-in for the exchanges' servers: Bleutrade (bleutrade.com, API v2), the endpoints that
// PrileDor.Component.Restapi.BleuTrade.BleuTradeRestApi calls, the API key read from the query
// field apikey. Bleutrade answers {success, message, result} with success as the text "true"/"false".
using System.Globalization;

namespace ExchangeStub.Exchanges
{
    public static class Bleutrade
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "bleutrade.com";
            app.MapGet("/api/v2/public/getorderbook", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["market"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("depth")));
                object Levels(List<Level> levels) => levels.Select(l => new { Quantity = Fixed(l.Amount), Rate = Fixed(l.Price) });
                return Reply(new { buy = Levels(bids), sell = Levels(asks) });
            }).RequireHost(host);
            app.MapGet("/api/v2/public/getcandles", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["market"]);
                var hours = Http.Dec(p.GetValueOrDefault("lasthours")) > 0 ? (double)Http.Dec(p["lasthours"]) : 24;
                var candles = exchange.Candles(baseCurrency, quote, Period(p["period"]), (int)Http.Dec(p.GetValueOrDefault("count")))
                    .Where(c => c.Start > DateTime.UtcNow.AddHours(-hours) - Period(p["period"]));
                return Reply(candles.Select(c => new
                {
                    TimeStamp = Time(c.Start), Open = Fixed(c.Open), High = Fixed(c.High), Low = Fixed(c.Low), Close = Fixed(c.Close),
                    Volume = Fixed(c.Volume), BaseVolume = Fixed(c.QuoteVolume),
                }));
            }).RequireHost(host);
            app.MapGet("/api/v2/market/{side:regex(^(buy|sell)limit$)}", async (HttpRequest request, string side) =>
            {
                var p = await Http.Params(request);
                // Only the apikey has to name a known account in this stub, while Bleutrade also
                // checks a signature sent with each private call; that signature is never read
                // here, so a request with any signature or none is accepted.
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p["market"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side == "buylimit" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("rate")), Http.Dec(p.GetValueOrDefault("quantity")));
                    return Reply(new { orderid = order.Id.ToString() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("Insufficient funds");
                }
                catch (ExchangeError)
                {
                    return Error("Invalid quantity or rate");
                }
            }).RequireHost(host);
            app.MapGet("/api/v2/market/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderid")));
                    return Reply("");
                }
                catch (ExchangeError)
                {
                    return Error("Invalid orderid or order already closed");
                }
            }).RequireHost(host);
            app.MapGet("/api/v2/account/getorder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return InvalidKey();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderid")));
                if (order == null || order.Owner != account) return Error("Invalid orderid");
                return Reply(Item(order));
            }).RequireHost(host);
            app.MapGet("/api/v2/account/getorders", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return InvalidKey();
                var market = p.GetValueOrDefault("market", "ALL");
                var orders = market == "ALL" ? exchange.Orders(account) : exchange.Orders(account, Markets.Split(market).Base, Markets.Split(market).Quote);
                return Reply(orders.Select(Item));
            }).RequireHost(host);
            app.MapGet("/api/v2/account/getbalances", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return InvalidKey();
                return Reply(account.Currencies.Select(c => new
                {
                    Currency = c, Balance = Fixed(account.AvailableOf(c) + account.FrozenOf(c)), Available = Fixed(account.AvailableOf(c)),
                    Pending = Fixed(account.FrozenOf(c)), CryptoAddress = "", IsActive = "true",
                }));
            }).RequireHost(host);
        }

        private static object Item(Order o) => new
        {
            OrderId = o.Id.ToString(), Exchange = o.Base + "_" + o.Quote, Type = o.Side == Side.Buy ? "BUY" : "SELL",
            Quantity = Fixed(o.Amount), QuantityRemaining = Fixed(o.Remaining), QuantityBaseTraded = Fixed(o.FilledQuote),
            Price = Fixed(o.Price), Status = o.State switch { OrderState.Filled => "OK", OrderState.Cancelled => "CANCELED", _ => "OPEN" },
            Created = Time(o.Created), Comments = "",
        };

        private static IResult Reply(object result) => Http.Json(new { success = "true", message = "", result });

        private static IResult Error(string message) => Http.Json(new { success = "false", message, result = "" });

        private static IResult InvalidKey() => Error("Invalid apikey or apisecret");

        private static string Fixed(decimal value) => value.ToString("0.00000000", CultureInfo.InvariantCulture);

        private static string Time(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        private static TimeSpan Period(string period)
        {
            var count = int.Parse(period[..^1]);
            return period[^1] switch
            {
                'm' => TimeSpan.FromMinutes(count),
                'h' => TimeSpan.FromHours(count),
                _ => TimeSpan.FromDays(count),
            };
        }
    }
}
