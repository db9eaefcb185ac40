// The stand-in for the exchanges' servers: OCX (openapi.ocx.com), the endpoints that
// PrileDor.Component.Restapi.Ocx.OcxRestApi calls, the API key read from access_key.
namespace ExchangeStub.Exchanges
{
    public static class Ocx
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "openapi.ocx.com";
            app.MapGet("/api/v2/depth", (string market_code) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(market_code).Base, Markets.Split(market_code).Quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Http.Json(new { data = new { timestamp = Http.Sec(DateTime.UtcNow), asks = Levels(asks), bids = Levels(bids) } });
            }).RequireHost(host);
            app.MapPost("/api/v2/orders", (HttpRequest request) =>
            {
                // Only access_key is read; this stub ignores the request signature that OCX
                // checks.
                var account = Accounts.Find(request.Query["access_key"]);
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(request.Query["market_code"]);
                try
                {
                    return Reply(exchange.Place(account, baseCurrency, quote, request.Query["side"] == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(request.Query["price"]), Http.Dec(request.Query["volume"])));
                }
                catch (ExchangeError error)
                {
                    return Error(2002, "Failed to create order. Reason: " + (error.Kind == ErrorKind.InsufficientBalance ? "balance insufficient" : "invalid volume"), 400);
                }
            }).RequireHost(host);
            app.MapGet("/api/v2/orders/{id}", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["access_key"]);
                if (account == null) return InvalidKey();
                var order = exchange.Find(id);
                return order == null || order.Owner != account ? Error(2004, "Order not found", 404) : Reply(order);
            }).RequireHost(host);
            app.MapPost("/api/v2/orders/{id}/cancel", (HttpRequest request, long id) =>
            {
                var account = Accounts.Find(request.Query["access_key"]);
                if (account == null) return InvalidKey();
                try
                {
                    return Reply(exchange.Cancel(account, id));
                }
                catch (ExchangeError error)
                {
                    return error.Kind == ErrorKind.UnknownOrder ? Error(2004, "Order not found", 404) : Error(2003, "Failed to cancel order.", 400);
                }
            }).RequireHost(host);
        }

        private static IResult Reply(Order order) => Http.Json(new
        {
            data = new
            {
                id = order.Id, market_code = (order.Base + order.Quote).ToLowerInvariant(), side = order.Side == Side.Buy ? "buy" : "sell",
                price = Http.Num(order.Price), avg_price = Http.Num(order.AveragePrice),
                state = order.State == OrderState.Filled ? "done" : order.State == OrderState.Cancelled ? "cancel" : "wait",
                volume = Http.Num(order.Amount), remaining_volume = Http.Num(order.Remaining), executed_volume = Http.Num(order.Filled),
                created_at = order.Created.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            },
        });

        private static IResult Error(int code, string message, int status) => Http.Json(new { error = new { code, message } }, status);

        private static IResult InvalidKey() => Error(2008, "The access key does not exist.", 401);
    }
}
