// The stand-in for the exchanges' servers: CoinW (api.coinw.com), the actions of appApi.html that
// PrileDor.Component.Restapi.Coinw.CoinwRestApi calls, the API key read from api_key.
using System.Text.Json;

namespace ExchangeStub.Exchanges
{
    public static class CoinW
    {
        private static readonly Exchange exchange = new(80000001);

        public static void Map(WebApplication app)
        {
            app.MapPost("/appApi.html", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                switch (p.GetValueOrDefault("action"))
                {
                    case "depth":
                        var (bids, asks) = exchange.Depth(baseCurrency, quote);
                        object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), amount = Http.Num(l.Amount) });
                        return Reply("获取深度数据", new { date = Http.Sec(DateTime.UtcNow), asks = Levels(asks), bids = Levels(bids) });
                    case "kline":
                        // The candles come as the text of a JSON array: time (milliseconds), open, high, low, close, volume.
                        var candles = exchange.Candles(baseCurrency, quote, TimeSpan.FromSeconds((double)Http.Dec(p.GetValueOrDefault("step"))));
                        return Reply("获取K线数据", JsonSerializer.Serialize(candles.Select(c => new object[] { Http.Ms(c.Start), c.Open, c.High, c.Low, c.Close, c.Volume })));
                }
                // Only api_key is looked up. The sign that CoinW checks on these actions is never
                // read, so any signature passes here.
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Failure("api_key错误");
                try
                {
                    switch (p.GetValueOrDefault("action"))
                    {
                        case "trade":
                            var placed = exchange.Place(account, baseCurrency, quote, p["type"] == "0" ? Side.Buy : Side.Sell, Http.Dec(p["price"]), Http.Dec(p["amount"]));
                            return Reply("委托成功", placed.Id);
                        case "cancel_entrust":
                            exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("id")));
                            return Reply("撤单成功", null);
                        case "order":
                            var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("id")));
                            if (order == null || order.Owner != account) return Failure("委托单不存在");
                            return Reply("根据id查委托订单详细信息", new[] { Model(order) });
                        case "lastentrust":
                            return Reply("查询最新10笔委单", exchange.Orders(account, baseCurrency, quote).Take(10).Select(Model));
                        case "userinfo":
                            return Reply("成功", new
                            {
                                frozen = account.Currencies.ToDictionary(c => c, c => Http.Num(account.FrozenOf(c))),
                                free = account.Currencies.ToDictionary(c => c, c => Http.Num(account.AvailableOf(c))),
                            });
                    }
                    return Failure("参数错误");
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind switch
                    {
                        ErrorKind.InsufficientBalance => "余额不足",
                        ErrorKind.UnknownOrder => "委托单不存在",
                        ErrorKind.OrderClosed => "委托单已成交或已撤销",
                        _ => "参数错误",
                    });
                }
            }).RequireHost("api.coinw.com");
        }

        private static IResult Reply(string msg, object data) => Http.Json(new { code = 200, msg, time = Http.Ms(DateTime.UtcNow), data });

        private static IResult Failure(string msg) => Http.Json(new { code = 300, msg, time = Http.Ms(DateTime.UtcNow), data = (object)null });

        private static object Model(Order order) => new
        {
            id = order.Id, symbol = order.Base + "_" + order.Quote, type = order.Side == Side.Buy ? 0 : 1, prize = Http.Num(order.Price),
            count = Http.Num(order.Amount), success_count = Http.Num(order.Filled), time = Http.Ms(order.Created), createTime = Http.Ms(order.Created),
            status = order.State switch
            {
                OrderState.Open => 1,
                OrderState.PartlyFilled => 2,
                OrderState.Filled => 3,
                _ => 4,
            },
        };
    }
}
