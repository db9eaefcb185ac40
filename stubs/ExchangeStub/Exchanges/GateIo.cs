// The stand-in for the exchanges' servers: Gate.io API v2 (data.gateio.co, api.gateio.co), the
// endpoints that PrileDor.Component.Restapi.GateIo.GateIoRestApi calls, the API key read from the
// KEY header. Replies carry "result" as the text "true" or "false", as Gate.io sends it.
namespace ExchangeStub.Exchanges
{
    /// <summary>
    /// Serves Gate.io v2 order book and candle reads on the data host, and balances, buy, sell,
    /// getOrder and cancelOrder on the api host, all from one book whose order ids start at 1000;
    /// the account is looked up from the KEY header alone and no signature is checked, unlike
    /// Gate.io, which also requires a SIGN header.
    /// </summary>
    public static class GateIo
    {
        private static readonly Exchange exchange = new(1000);

        public static void Map(WebApplication app)
        {
            const string data = "data.gateio.co", api = "api.gateio.co";
            app.MapGet("/api2/1/orderBook/{pair}", (string pair) =>
            {
                var (baseCurrency, quote) = Markets.Split(pair);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(IEnumerable<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                // Gate.io lists the asks from the highest price down.
                return Http.Json(new { result = "true", asks = Levels(Enumerable.Reverse(asks)), bids = Levels(bids), elapsed = "1ms" });
            }).RequireHost(data);
            app.MapGet("/api2/1/candlestick2/{pair}", async (string pair, HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(pair);
                var groupSec = (long)Http.Dec(p["group_sec"]);
                var limit = (int)(Http.Dec(p["range_hour"]) * 3600 / groupSec);
                var candles = exchange.Candles(baseCurrency, quote, TimeSpan.FromSeconds(groupSec), limit).Select(c => new[]
                {
                    Http.Ms(c.Start).ToString(), Http.Num(c.Volume), Http.Num(c.Close), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Open),
                });
                return Http.Json(new { result = "true", data = candles, elapsed = "1ms" });
            }).RequireHost(data);
            app.MapPost("/api2/1/private/{command}", async (string command, HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["KEY"]);
                if (account == null) return Error(5, "Error: invalid key or sign");
                switch (command)
                {
                    case "balances":
                        var currencies = account.Currencies.ToList();
                        return Http.Json(new
                        {
                            result = "true",
                            available = currencies.ToDictionary(c => c, c => Http.Num(account.AvailableOf(c))),
                            locked = currencies.ToDictionary(c => c, c => Http.Num(account.FrozenOf(c))),
                        });
                    case "buy":
                    case "sell":
                        var (baseCurrency, quote) = Markets.Split(p["currencyPair"]);
                        try
                        {
                            var order = exchange.Place(account, baseCurrency, quote, command == "buy" ? Side.Buy : Side.Sell,
                                Http.Dec(p.GetValueOrDefault("rate")), Http.Dec(p.GetValueOrDefault("amount")));
                            return Http.Json(new
                            {
                                result = "true", orderNumber = order.Id, rate = Http.Num(order.Price), leftAmount = Http.Num(order.Remaining),
                                filledAmount = Http.Num(order.Filled), filledRate = Http.Num(order.AveragePrice), message = "Success",
                            });
                        }
                        catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                        {
                            return Error(21, "Error: your balance is low");
                        }
                        catch (ExchangeError)
                        {
                            return Error(20, "Error: invalid rate or amount");
                        }
                    case "getOrder":
                        var found = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderNumber")));
                        if (found == null || found.Owner != account) return Error(17, "Error: invalid order id or order is already closed");
                        return Http.Json(new
                        {
                            result = "true", id = found.Id.ToString(), status = Status(found.State), currencyPair = p["currencyPair"],
                            type = found.Side == Side.Buy ? "buy" : "sell", initialRate = Http.Num(found.Price), initialAmount = Http.Num(found.Amount),
                            rate = Http.Num(found.AveragePrice), amount = Http.Num(found.Filled), message = "Success",
                        });
                    case "cancelOrder":
                        try
                        {
                            exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderNumber")));
                            return Http.Json(new { result = "true", code = 0, message = "Success" });
                        }
                        catch (ExchangeError)
                        {
                            return Error(17, "Error: invalid order id or order is already closed");
                        }
                    default:
                        return Results.NotFound();
                }
            }).RequireHost(api);
        }

        private static IResult Error(int code, string message) => Http.Json(new { result = "false", code, message });

        private static string Status(OrderState state) => state switch
        {
            OrderState.Filled => "done",
            OrderState.Cancelled => "cancelled",
            _ => "open",
        };
    }
}
