// The stand-in for the exchanges' servers: BX (bx.in.th/api), the endpoints that
// PrileDor.Component.Restapi.BX.BXRestApi calls for the connector, the API key read from the key
// form field. Markets are pairings with a number, named PRIMARY_SECONDARY (THB_LTC: LTC priced in
// THB); a buy's amount is in the primary currency, a sell's in the secondary.
namespace ExchangeStub.Exchanges
{
    public static class BX
    {
        private static readonly Exchange exchange = new();

        /// <summary>The pairings the exchange lists, numbered from 1: every secondary against every other primary.</summary>
        private static readonly (string Primary, string Secondary)[] Pairings =
            (from primary in new[] { "THB", "BTC", "USDT" } from secondary in new[] { "BTC", "ETH", "LTC" } where primary != secondary select (primary, secondary)).ToArray();

        public static void Map(WebApplication app)
        {
            const string host = "bx.in.th";
            app.MapGet("/api/", () => Http.Json(Pairings.Select((pairing, index) => (pairing, id: index + 1)).ToDictionary(p => p.id.ToString(), p => new
            {
                pairing_id = p.id, primary_currency = p.pairing.Primary, secondary_currency = p.pairing.Secondary,
                last_price = exchange.Ticker(p.pairing.Secondary, p.pairing.Primary).Last,
                volume_24hours = exchange.Ticker(p.pairing.Secondary, p.pairing.Primary).Volume,
            }))).RequireHost(host);
            app.MapGet("/api/orderbook/", async (HttpRequest request) =>
            {
                var (primary, secondary) = Pairing((await Http.Params(request)).GetValueOrDefault("pairing"));
                var (bids, asks) = exchange.Depth(secondary, primary);
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Http.Json(new { bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapPost("/api/order/", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only the key field picks the account and any signature sent with the form is
                // never read, whereas the real BX checks one on private requests.
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return InvalidKey();
                var (primary, secondary) = Pairing(p.GetValueOrDefault("pairing"));
                var side = p.GetValueOrDefault("type") == "buy" ? Side.Buy : Side.Sell;
                var rate = Http.Dec(p.GetValueOrDefault("rate"));
                var amount = Http.Dec(p.GetValueOrDefault("amount"));
                try
                {
                    var order = exchange.Place(account, secondary, primary, side, rate,
                        side == Side.Buy && rate > 0 ? Math.Round(amount / rate, 8) : amount);
                    return Http.Json(new { success = true, order_id = order.Id, history = Array.Empty<object>() });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("Amount entered in more than your available balance");
                }
                catch (ExchangeError)
                {
                    return Error("Invalid amount or rate");
                }
            }).RequireHost(host);
            app.MapPost("/api/cancel/", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("order_id")));
                    return Http.Json(new { success = true });
                }
                catch (ExchangeError)
                {
                    return Error("Order not found");
                }
            }).RequireHost(host);
            app.MapPost("/api/balance/", async (HttpRequest request) =>
            {
                var account = Accounts.Find((await Http.Params(request)).GetValueOrDefault("key"));
                if (account == null) return InvalidKey();
                return Http.Json(new
                {
                    success = true,
                    balance = account.Currencies.ToDictionary(c => c, c => new
                    {
                        total = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)), available = Http.Num(account.AvailableOf(c)),
                        orders = Http.Num(account.FrozenOf(c)), withdrawals = "0", deposits = "0", options = "0",
                    }),
                });
            }).RequireHost(host);
            app.MapPost("/api/getorders/", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("key"));
                if (account == null) return InvalidKey();
                var (primary, secondary) = Pairing(p.GetValueOrDefault("pairing"));
                var type = p.GetValueOrDefault("type");
                return Http.Json(new
                {
                    success = true,
                    orders = exchange.Orders(account, secondary, primary)
                        .Where(o => o.IsActive && (type == null || (o.Side == Side.Buy ? "buy" : "sell") == type))
                        .Select(o => new
                        {
                            pairing_id = (int)Http.Dec(p.GetValueOrDefault("pairing")), order_id = o.Id, order_type = o.Side == Side.Buy ? "buy" : "sell",
                            rate = Http.Num(o.Price), amount = Http.Num(o.Remaining), date = o.Created.ToString("yyyy-MM-dd HH:mm:ss"),
                        }),
                });
            }).RequireHost(host);
        }

        /// <summary>The pairing with this number, or two empty names.</summary>
        private static (string Primary, string Secondary) Pairing(string id) =>
            int.TryParse(id, out var index) && index >= 1 && index <= Pairings.Length ? Pairings[index - 1] : ("", "");

        private static IResult Error(string error) => Http.Json(new { success = false, error });

        private static IResult InvalidKey() => Error("Invalid API key");
    }
}
