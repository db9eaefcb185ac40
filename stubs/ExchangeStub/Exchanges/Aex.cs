// The stand-in for the exchanges' servers: AEX (api.aex.com, API v1), the endpoints that
// PrileDor.Component.Restapi.AEX.AEXRestApi calls, the API key read from the form field key.
// Replies are plain text where AEX answers in text ("succ|id", "no_record", " []").
using System.Globalization;

namespace ExchangeStub.Exchanges
{
    public static class Aex
    {
        private static readonly Exchange exchange = new();
        private const int PageSize = 30;

        public static void Map(WebApplication app)
        {
            const string host = "api.aex.com";
            app.MapGet("/depth.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (bids, asks) = exchange.Depth(p["c"].ToUpperInvariant(), p["mk_type"].ToUpperInvariant());
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapPost("/submitOrder.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only the key field picks the account and any signature sent with the form is
                // never read, whereas the real AEX checks a signature on private requests.
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return Text("wrong public key");
                if (p["type"] != "1" && p["type"] != "2") return Text("invalid_order_type");
                try
                {
                    var order = exchange.Place(account, p["coinname"].ToUpperInvariant(), p["mk_type"].ToUpperInvariant(),
                        p["type"] == "1" ? Side.Buy : Side.Sell, Http.Dec(p["price"]), Http.Dec(p["amount"]));
                    // An order filled as it is placed leaves no order behind.
                    return Text(order.State == OrderState.Filled ? "succ" : "succ|" + order.Id);
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Text("overBalance");
                }
                catch (ExchangeError)
                {
                    return Text("input_error2");
                }
            }).RequireHost(host);
            app.MapPost("/cancelOrder.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return Text("wrong public key");
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Text("succ");
                }
                catch (ExchangeError)
                {
                    return Text("no_record");
                }
            }).RequireHost(host);
            app.MapPost("/getOrderList.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return Text("wrong public key");
                var open = exchange.Orders(account, p["coinname"].ToUpperInvariant(), p["mk_type"].ToUpperInvariant()).Where(o => o.IsActive).ToList();
                if (open.Count == 0) return Text(" no_order");
                return Http.Json(open.Select(o => new
                {
                    id = o.Id.ToString(), coinname = p["coinname"], type = o.Side == Side.Buy ? "1" : "2",
                    price = o.Price.ToString("0.00000000", CultureInfo.InvariantCulture), amount = o.Remaining.ToString("0.00000000", CultureInfo.InvariantCulture), time = Time(o.Created),
                }));
            }).RequireHost(host);
            app.MapPost("/getMyTradeList.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return Text("wrong public key");
                // What each of the account's orders has filled, newest first, a page at a time.
                var page = exchange.Orders(account, p["coinname"].ToUpperInvariant(), p["mk_type"].ToUpperInvariant())
                    .Where(o => o.Filled > 0).Skip((int)Http.Dec(p.GetValueOrDefault("page")) * PageSize).Take(PageSize).ToList();
                if (page.Count == 0) return Text(" []");
                return Http.Json(page.Select(o => new
                {
                    id = o.Id.ToString(), type = o.Side == Side.Buy ? "1" : "2", price = o.AveragePrice.ToString("0.00000000", CultureInfo.InvariantCulture),
                    volume = o.Filled.ToString("0.00000000", CultureInfo.InvariantCulture), time = Time(o.Created),
                }));
            }).RequireHost(host);
            app.MapPost("/getMyBalance.php", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return Text("wrong public key");
                var balances = new Dictionary<string, string>();
                foreach (var c in account.Currencies)
                {
                    balances[c.ToLowerInvariant() + "_balance"] = account.AvailableOf(c).ToString("0.00000000", CultureInfo.InvariantCulture);
                    balances[c.ToLowerInvariant() + "_balance_lock"] = account.FrozenOf(c).ToString("0.00000000", CultureInfo.InvariantCulture);
                }
                return Http.Json(balances);
            }).RequireHost(host);
        }

        private static IResult Text(string text) => Results.Text(text, "text/html");

        private static string Time(DateTime time) => time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
    }
}
