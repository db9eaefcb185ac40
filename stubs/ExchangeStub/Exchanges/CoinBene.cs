// The stand-in for the exchanges' servers: CoinBene (api.coinbene.com), the endpoints that
// PrileDor.Component.Restapi.Coinbene.CoinbeneRestApi calls, the API key read from apiid.
namespace ExchangeStub.Exchanges
{
    public static class CoinBene
    {
        private static readonly Exchange exchange = new(2018100100001);

        public static void Map(WebApplication app)
        {
            const string host = "api.coinbene.com";
            app.MapGet("/v1/market/orderbook", (string symbol, int depth) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote, depth);
                object Levels(List<Level> levels) => levels.Select(l => new { price = l.Price, quantity = l.Amount });
                return Http.Json(new { status = "ok", orderbook = new { asks = Levels(asks), bids = Levels(bids) }, symbol, timestamp = Http.Ms(DateTime.UtcNow) });
            }).RequireHost(host);
            app.MapPost("/v1/trade/order/place", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only apiid has to name a known account here; CoinBene also requires a signed
                // request, but this stub never reads or checks the signature.
                var account = Accounts.Find(p.GetValueOrDefault("apiid"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["type"] == "buy-limit" ? Side.Buy : Side.Sell,
                        Http.Dec(p["price"]), Http.Dec(p["quantity"]));
                    return Http.Json(new { status = "ok", orderid = order.Id.ToString(), timestamp = Http.Ms(DateTime.UtcNow) });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.InsufficientBalance ? "Insufficient balance of assets" : "Invalid price or quantity");
                }
            }).RequireHost(host);
            app.MapPost("/v1/trade/order/info", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiid"));
                if (account == null) return InvalidKey();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderid")));
                if (order == null || order.Owner != account) return Failure("Order does not exist");
                return Http.Json(new
                {
                    status = "ok",
                    order = new
                    {
                        orderid = order.Id.ToString(), symbol = (order.Base + order.Quote).ToLowerInvariant(), type = order.Side == Side.Buy ? "buy-limit" : "sell-limit",
                        price = order.Price, orderquantity = order.Amount, filledquantity = order.Filled, filledamount = order.FilledQuote,
                        averageprice = order.AveragePrice, orderstatus = Status(order), createtime = Http.Ms(order.Created), lastmodified = Http.Ms(order.Created),
                    },
                });
            }).RequireHost(host);
            app.MapPost("/v1/trade/order/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apiid"));
                if (account == null) return InvalidKey();
                try
                {
                    return Http.Json(new { status = "ok", orderid = exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderid"))).Id.ToString() });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.UnknownOrder ? "Order does not exist" : "Order has been filled or canceled");
                }
            }).RequireHost(host);
        }

        private static IResult Failure(string description) => Http.Json(new { status = "error", description, timestamp = Http.Ms(DateTime.UtcNow) });

        private static IResult InvalidKey() => Failure("apiid not exist");

        private static string Status(Order order) => order.State switch
        {
            OrderState.Open => "unfilled",
            OrderState.PartlyFilled => "partialFilled",
            OrderState.Filled => "filled",
            _ => order.Filled > 0 ? "partialCanceled" : "canceled",
        };
    }
}
