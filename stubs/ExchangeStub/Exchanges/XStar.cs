// The stand-in for the exchanges' servers: XStar (pro.xstar.io, /open-api/v1), the endpoints that
// PrileDor.Component.Restapi.XStar.XStarRestApi calls for the connector, the API key read from the
// api_id query parameter. Pairs are named PRICE_TRADE by the client and sent as their pairCode.
namespace ExchangeStub.Exchanges
{
    public static class XStar
    {
        private static readonly Exchange exchange = new();

        /// <summary>The pairs the exchange lists: every trade coin against every other price coin.</summary>
        private static readonly string[] PriceCoins = { "USDT", "BTC", "ETH" };
        private static readonly string[] TradeCoins = { "BTC", "ETH", "LTC" };

        public static void Map(WebApplication app)
        {
            const string host = "pro.xstar.io";
            app.MapGet("/open-api/v1/open/trade-pairs", () => Http.Json(new
            {
                code = "0", msg = "success",
                data = PriceCoins.SelectMany(price => TradeCoins.Where(trade => trade != price).Select(trade => new
                {
                    pairCode = trade + "_" + price, priceCoin = new { symbol = price }, tradeCoin = new { symbol = trade },
                })),
            })).RequireHost(host);
            app.MapGet("/open-api/v1/open/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("pairCode") ?? "");
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                var levels = p.GetValueOrDefault("orderType") == "1" ? asks : bids;
                return Http.Json(new { code = "0", msg = "success", data = levels.Select(l => new { price = l.Price, lastQuantity = l.Amount }) });
            }).RequireHost(host);
            app.MapPost("/open-api/v1/auth/bids", (HttpRequest request) => Place(request, Side.Buy)).RequireHost(host);
            app.MapPost("/open-api/v1/auth/asks", (HttpRequest request) => Place(request, Side.Sell)).RequireHost(host);
            app.MapPost("/open-api/v1/auth/orders/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("api_id"));
                if (account == null) return InvalidKey();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderId")));
                    return Code("0", "success");
                }
                catch (ExchangeError error)
                {
                    return Code(error.Kind == ErrorKind.OrderClosed ? "2002" : "2001",
                        error.Kind == ErrorKind.OrderClosed ? "order already closed" : "order not found");
                }
            }).RequireHost(host);
        }

        private static async Task<IResult> Place(HttpRequest request, Side side)
        {
            var p = await Http.Params(request);
            var account = Accounts.Find(p.GetValueOrDefault("api_id"));
            if (account == null) return InvalidKey();
            var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("pairCode") ?? "");
            try
            {
                var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")),
                    Http.Dec(p.GetValueOrDefault("quantity")), p.GetValueOrDefault("priceType") == "1");
                return Http.Json(new { code = "0", msg = "success", orderKey = new { data = order.Id.ToString() } });
            }
            catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
            {
                return Code("1003", "insufficient balance");
            }
            catch (ExchangeError)
            {
                return Code("1002", "invalid price or quantity");
            }
        }

        /// <summary>code and msg: code "0" is success.</summary>
        private static IResult Code(string code, string msg) => Http.Json(new { code, msg });

        private static IResult InvalidKey() => Code("1001", "invalid api_id");
    }
}
