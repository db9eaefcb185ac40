// The stand-in for the exchanges' servers: Ttex (api.ttex.com), the endpoints that
// PrileDor.Component.Restapi.Ttex.TtexRestApi calls for the connector, the API key read from the
// accessKey query parameter. Markets are named ltc_usdt; order ids (txNo) are numbers.
namespace ExchangeStub.Exchanges
{
    public static class Ttex
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.ttex.com";
            app.MapGet("/v1/market/tickers", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                var t = exchange.Ticker(baseCurrency, quote);
                return Http.Json(new
                {
                    date = Http.Ms(DateTime.UtcNow),
                    ticker = new { buy = t.Bid, sell = t.Ask, high = t.High, low = t.Low, last = t.Last, vol = t.Volume },
                });
            }).RequireHost(host);
            app.MapGet("/v1/market/depth", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("size")));
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapGet("/currency/trade/buy", (HttpRequest request) => Place(request, Side.Buy, false)).RequireHost(host);
            app.MapGet("/currency/trade/sell", (HttpRequest request) => Place(request, Side.Sell, false)).RequireHost(host);
            app.MapGet("/currency/trade/market/buy", (HttpRequest request) => Place(request, Side.Buy, true)).RequireHost(host);
            app.MapGet("/currency/trade/market/sell", (HttpRequest request) => Place(request, Side.Sell, true)).RequireHost(host);
            app.MapGet("/currency/trade/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
                if (account == null) return Fail("没有对应账户");
                try
                {
                    var order = exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("txNo")));
                    return Http.Json(new { data = order.Id, result = "success" });
                }
                catch (ExchangeError error)
                {
                    return Fail(error.Kind == ErrorKind.OrderClosed ? "订单已完成" : "订单不存在");
                }
            }).RequireHost(host);
            app.MapGet("/currency/trade/findOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
                if (account == null) return Fail("没有对应账户");
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("txNo")));
                if (order == null || order.Owner != account) return Fail("订单不存在");
                return Http.Json(new
                {
                    data = new
                    {
                        createTimeString = order.Created.ToString("yyyy-MM-dd HH:mm:ss"), entrustNumber = order.Amount,
                        entrustPrice = order.Price, averagePrice = order.AveragePrice, turnoverQuantity = order.Filled,
                        tradeMark = order.Side == Side.Buy ? 0 : 1, tradeStatus = Status(order.State), txNo = order.Id,
                    },
                    result = "success",
                });
            }).RequireHost(host);
        }

        /// <summary>A limit order (num at price), a market sell (num) or a market buy (amount, in quote).</summary>
        private static async Task<IResult> Place(HttpRequest request, Side side, bool market)
        {
            var p = await Http.Params(request);
            var account = Accounts.Find(p.GetValueOrDefault("accessKey"));
            if (account == null) return Http.Json(new { result = 2001 });
            var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
            try
            {
                var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")),
                    Http.Dec(p.GetValueOrDefault("num")), market, Http.Dec(p.GetValueOrDefault("amount")));
                return Http.Json(new { txNo = order.Id, result = 3000 });
            }
            catch (ExchangeError error)
            {
                return Http.Json(new { result = error.Kind == ErrorKind.InsufficientBalance ? 3009 : 3013 });
            }
        }

        private static IResult Fail(string msg) => Http.Json(new { result = "fail", msg });

        /// <summary>1 placed, 2 partly filled, 3 filled, 4 cancelled.</summary>
        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 1,
            OrderState.PartlyFilled => 2,
            OrderState.Filled => 3,
            _ => 4,
        };
    }
}
