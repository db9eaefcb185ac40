// The stand-in for the exchanges' servers: BigONE API v2 (big.one), the endpoints that
// PrileDor.Component.Restapi.BigOne.BigOneRestApi calls. The API key is the "sub" of the JWT sent
// as "Authorization: Bearer"; errors come as {"errors":[{"code","message"}]}.
using System.Text;
using System.Text.Json;

namespace ExchangeStub.Exchanges
{
    public static class BigOne
    {
        private static readonly Exchange exchange = new(10);

        public static void Map(WebApplication app)
        {
            const string host = "big.one";
            app.MapGet("/api/v2/markets/{market}/depth", (string market) =>
            {
                var (baseCurrency, quote) = Markets.Split(market);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                // order_count is fixed at 1 for each level in this stub, whereas the real BigONE
                // reports how many orders make up the level.
                object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), order_count = 1, amount = Http.Num(l.Amount) });
                return Http.Json(new { data = new { market_id = market, bids = Levels(bids), asks = Levels(asks) } });
            }).RequireHost(host);
            app.MapPost("/api/v2/viewer/orders", async (HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("market_id") ?? "");
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p.GetValueOrDefault("side") == "BID" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Http.Json(new
                    {
                        id = order.Id, market_id = p["market_id"], price = Http.Num(order.Price), amount = Http.Num(order.Amount),
                        filled_amount = Http.Num(order.Filled), avg_deal_price = Http.Num(order.AveragePrice), side = p["side"],
                        state = order.State == OrderState.Filled ? "FILLED" : "PENDING",
                    });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error(30004, "Insufficient balance");
                }
                catch (ExchangeError)
                {
                    return Error(20102, "Invalid price or amount");
                }
            }).RequireHost(host);
            app.MapPost("/api/v2/viewer/orders/{id}/cancel", (long id, HttpRequest request) =>
            {
                var account = Find(request);
                if (account == null) return Unauthorized();
                try
                {
                    var order = exchange.Cancel(account, id);
                    return Http.Json(new { id = order.Id, state = "CANCELED" });
                }
                catch (ExchangeError)
                {
                    return Error(40004, "Order not found or already closed");
                }
            }).RequireHost(host);
        }

        /// <summary>The account of the key in the bearer JWT's payload (the signature is not checked).</summary>
        private static Account Find(HttpRequest request)
        {
            var parts = request.Headers.Authorization.ToString().Replace("Bearer ", "").Split('.');
            if (parts.Length != 3) return null;
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var json = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))).RootElement;
                return json.TryGetProperty("sub", out var sub) ? Accounts.Find(sub.GetString()) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static IResult Error(int code, string message, int status = 400) =>
            Http.Json(new { errors = new[] { new { code, message } } }, status);

        private static IResult Unauthorized() => Error(10005, "Unauthorized", 401);
    }
}
