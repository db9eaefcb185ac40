// The stand-in for the exchanges' servers: DranoLor (api.dranolor.com), the actions of webApi.do
// that PrileDor.Component.Restapi.DranoLor.DranoLorRestApi calls, the API key read from api_key.
namespace ExchangeStub.Exchanges
{
    public static class DranoLor
    {
        private static readonly Exchange exchange = new(11978801);
        // The markets that orders have been placed in; depth of any other symbol is an error.
        private static readonly HashSet<(string Base, string Quote)> markets = new();

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/web/webApi.do", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p.GetValueOrDefault("symbol") ?? "");
                switch (p.GetValueOrDefault("act"))
                {
                    case "getTicker":
                        var ticker = exchange.Ticker(baseCurrency, quote);
                        return Reply(new
                        {
                            date = Http.Sec(DateTime.UtcNow).ToString(),
                            ticker = new
                            {
                                high = Http.Num(ticker.High), low = Http.Num(ticker.Low), buy = Http.Num(ticker.Bid), sell = Http.Num(ticker.Ask),
                                last = Http.Num(ticker.Last), vol = Http.Num(ticker.Volume), time = Http.Ms(DateTime.UtcNow).ToString(),
                            },
                        });
                    case "getDepth":
                        lock (markets) if (!markets.Contains((baseCurrency, quote))) return Failure("10005", "symbol error");
                        var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("count")));
                        object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                        return Reply(new { bids = Levels(bids), asks = Levels(asks) });
                }
                var account = Accounts.Find(p.GetValueOrDefault("api_key"));
                if (account == null) return Failure("10003", "api_key error");
                try
                {
                    switch (p.GetValueOrDefault("act"))
                    {
                        case "NewOrder":
                            var placed = exchange.Place(account, baseCurrency, quote, p["type"] == "buy" ? Side.Buy : Side.Sell,
                                Http.Dec(p["price"]), Http.Dec(p["amount"]));
                            lock (markets) markets.Add((baseCurrency, quote));
                            return Reply(new { order_id = placed.Id.ToString() });
                        case "getOrderInfo":
                            var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderid")));
                            if (order == null || order.Owner != account) return Failure("10010", "order not found");
                            return Reply(new
                            {
                                orderinfo = new
                                {
                                    order_id = order.Id.ToString(), symbol = (order.Base + "_" + order.Quote).ToLowerInvariant(), type = order.Side == Side.Buy ? "buy" : "sell",
                                    price = Http.Num(order.Price), avg_price = Http.Num(order.AveragePrice), count = Http.Num(order.Amount),
                                    leftCount = Http.Num(order.Remaining), status = Status(order.State), create_date = Http.Sec(order.Created).ToString(),
                                },
                            });
                        case "cancelOrder":
                            exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderid")));
                            return Reply(null);
                        case "getUserInfo":
                            return Reply(new
                            {
                                info = new
                                {
                                    free = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => Http.Num(account.AvailableOf(c))),
                                    freezed = account.Currencies.ToDictionary(c => c.ToLowerInvariant(), c => Http.Num(account.FrozenOf(c))),
                                },
                            });
                    }
                }
                catch (ExchangeError error)
                {
                    return error.Kind switch
                    {
                        ErrorKind.InsufficientBalance => Failure("10004", "balance not enough"),
                        ErrorKind.UnknownOrder => Failure("10010", "order not found"),
                        ErrorKind.OrderClosed => Failure("10011", "order already finished"),
                        _ => Failure("10001", "parameter error"),
                    };
                }
                return Failure("10002", "unknown act");
            }).RequireHost("api.dranolor.com");
        }

        private static IResult Reply(object data) => Http.Json(new { date = Http.Sec(DateTime.UtcNow).ToString(), code = "0", msg = "", data });

        private static IResult Failure(string code, string msg) => Http.Json(new { date = Http.Sec(DateTime.UtcNow).ToString(), code, msg, data = (object)null });

        /// <summary>1 open, 2 partly filled, 6 filled, 4 cancelled.</summary>
        private static string Status(OrderState state) => state switch
        {
            OrderState.Open => "1",
            OrderState.PartlyFilled => "2",
            OrderState.Filled => "6",
            _ => "4",
        };
    }
}
