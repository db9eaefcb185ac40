// The stand-in for the exchanges' servers: IQuant (api.5iquant.org), the endpoints that
// PrileDor.Component.Restapi.IQuant.IQuantRestApi calls, the API key read from access_token.
namespace ExchangeStub.Exchanges
{
    public static class IQuant
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.5iquant.org";
            app.MapPost("/api/market/entrustedRecord", async (HttpRequest request) =>
            {
                var (baseCurrency, quote) = Markets.Split((await Http.Params(request))["currencyName"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), num = Http.Num(l.Amount) });
                return Reply(true, "Query was successful", new { buyOrderList = Levels(bids), sellOrderList = Levels(asks) });
            }).RequireHost(host);
            app.MapPost("/api/trade/submitOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("access_token"));
                if (account == null) return InvalidToken();
                var (baseCurrency, quote) = Markets.Split(p["pairName"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p["type"] == "buy" ? Side.Buy : Side.Sell,
                        Http.Dec(p["price"]), Http.Dec(p["num"]));
                    return Reply(true, "下单成功", order.Id);
                }
                catch (ExchangeError error)
                {
                    return Reply(false, error.Kind == ErrorKind.InsufficientBalance ? "余额不足" : "参数错误", null);
                }
            }).RequireHost(host);
            app.MapPost("/api/trade/getOrderStatus", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("access_token"));
                if (account == null) return InvalidToken();
                var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderId")));
                if (order == null || order.Owner != account) return Reply(false, "订单不存在", null);
                return Reply(true, State(order.State), new
                {
                    orderId = order.Id, pairName = order.Base + "/" + order.Quote, type = order.Side == Side.Buy ? "buy" : "sell",
                    price = Http.Num(order.Price), num = Http.Num(order.Amount), tradeNum = Http.Num(order.Filled), addTime = Http.Ms(order.Created),
                });
            }).RequireHost(host);
            app.MapPost("/api/trade/cancelOrder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("access_token"));
                if (account == null) return InvalidToken();
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderId")));
                    return Reply(true, "撤单操作成功", null);
                }
                catch (ExchangeError error)
                {
                    return Reply(false, error.Kind == ErrorKind.UnknownOrder ? "订单不存在" : "该申报单已撤销", null);
                }
            }).RequireHost(host);
        }

        private static IResult Reply(bool success, string msg, object data) =>
            Http.Json(new { success, ret = success ? "200" : "400", msg, data });

        private static IResult InvalidToken() => Http.Json(new { success = false, ret = "401", msg = "access_token无效", data = (object)null });

        private static string State(OrderState state) => state switch
        {
            OrderState.Open => "未成交",
            OrderState.PartlyFilled => "部分成交",
            OrderState.Filled => "已完全成交",
            _ => "已撤销",
        };
    }
}
