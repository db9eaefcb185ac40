// The stand-in for the exchanges' servers: Coinpark (api.coinpark.cc), the commands that
// PrileDor.Component.Restapi.Coinpark.CoinparkRestApi sends, the API key read from apikey.
using System.Text.Json;

namespace ExchangeStub.Exchanges
{
    public static class Coinpark
    {
        private static readonly Exchange exchange = new(1009000001);

        public static void Map(WebApplication app)
        {
            const string host = "api.coinpark.cc";
            app.MapGet("/v1/mdata", (string cmd, string pair, int size) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(pair).Base, Markets.Split(pair).Quote, size);
                object Levels(List<Level> levels) => levels.Select(l => new { price = Http.Num(l.Price), volume = Http.Num(l.Amount) });
                return Http.Json(new { result = new { pair, update_time = Http.Ms(DateTime.UtcNow), asks = Levels(asks), bids = Levels(bids) }, cmd });
            }).RequireHost(host);
            // Each of the commands in cmds gets its result; the first that fails gives the error reply.
            app.MapPost("/v1/orderpending", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var cmds = JsonDocument.Parse(p.GetValueOrDefault("cmds") ?? "[]").RootElement.EnumerateArray()
                    .Select(c => (Cmd: c.GetProperty("cmd").GetString(), Body: c.GetProperty("body").EnumerateObject().ToDictionary(f => f.Name, f => f.Value.ToString())))
                    .ToList();
                // Only apikey is looked up. The sign that Coinpark checks over cmds is never read,
                // so any signature passes here.
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return Failure("3012", "apikey无效", cmds.FirstOrDefault().Cmd);
                var results = new List<object>();
                foreach (var (cmd, body) in cmds)
                {
                    try
                    {
                        results.Add(new { result = Run(account, cmd, body), cmd });
                    }
                    catch (ExchangeError error)
                    {
                        return error.Kind switch
                        {
                            ErrorKind.InsufficientBalance => Failure("2027", "可用余额不足", cmd),
                            ErrorKind.UnknownOrder => Failure("2040", "订单不存在", cmd),
                            ErrorKind.OrderClosed => Failure("2033", "操作失败！订单已完成或已撤销", cmd),
                            _ => Failure("3000", "请求参数错误", cmd),
                        };
                    }
                }
                return Http.Json(new { result = results });
            }).RequireHost(host);
        }

        private static object Run(Account account, string cmd, Dictionary<string, string> body)
        {
            switch (cmd)
            {
                case "orderpending/trade":
                    var (baseCurrency, quote) = Markets.Split(body["pair"]);
                    return exchange.Place(account, baseCurrency, quote, body["order_side"] == "1" ? Side.Buy : Side.Sell,
                        Http.Dec(body.GetValueOrDefault("price")), Http.Dec(body["amount"])).Id;
                case "orderpending/order":
                    var order = exchange.Find((long)Http.Dec(body.GetValueOrDefault("id")));
                    if (order == null || order.Owner != account) throw new ExchangeError(ErrorKind.UnknownOrder);
                    return new
                    {
                        id = order.Id, createdAt = Http.Ms(order.Created), account_type = 0, pair = order.Base + "_" + order.Quote,
                        coin_symbol = order.Base, currency_symbol = order.Quote, order_side = order.Side == Side.Buy ? 1 : 2, order_type = 2,
                        price = Http.Num(order.Price), deal_price = Http.Num(order.AveragePrice), amount = Http.Num(order.Amount),
                        money = Http.Num(order.Price * order.Amount), deal_amount = Http.Num(order.Filled),
                        deal_percent = Http.Num(Math.Round(order.Filled / order.Amount * 100, 2)) + "%", unexecuted = Http.Num(order.Remaining),
                        status = order.State switch
                        {
                            OrderState.Open => 1,
                            OrderState.PartlyFilled => 2,
                            OrderState.Filled => 3,
                            _ => order.Filled > 0 ? 4 : 5,
                        },
                    };
                case "orderpending/cancelTrade":
                    exchange.Cancel(account, (long)Http.Dec(body.GetValueOrDefault("orders_id")));
                    return "撤销中";
                default:
                    throw new ExchangeError(ErrorKind.InvalidOrder);
            }
        }

        private static IResult Failure(string code, string msg, string cmd) => Http.Json(new { error = new { code, msg }, cmd });
    }
}
