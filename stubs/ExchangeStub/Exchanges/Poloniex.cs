// The stand-in for the exchanges' servers: Poloniex (poloniex.com), the commands that
// PrileDor.Component.Restapi.PoloNiex.PoloNiexRestApi sends for the connector: public ones on
// GET /public, trading ones as form posts to /tradingApi with the API key in the Key header.
// Markets are named QUOTE_BASE (USDT_LTC); amounts are strings.
namespace ExchangeStub.Exchanges
{
    public static class Poloniex
    {
        private static readonly Exchange exchange = new();
        private static readonly Dictionary<Account, decimal> nonces = new();

        public static void Map(WebApplication app)
        {
            const string host = "poloniex.com";
            app.MapGet("/public", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Market(p.GetValueOrDefault("currencyPair") ?? "");
                switch (p.GetValueOrDefault("command"))
                {
                    case "returnOrderBook":
                        var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("depth")));
                        object Levels(List<Level> levels) => levels.Select(l => new object[] { Http.Num(l.Price), l.Amount });
                        return Http.Json(new { asks = Levels(asks), bids = Levels(bids), isFrozen = "0", seq = Http.Ms(DateTime.UtcNow) });
                    case "returnChartData":
                        // Keyed by each candle's start in seconds, as the connector reads the reply.
                        var period = TimeSpan.FromSeconds((double)Http.Dec(p.GetValueOrDefault("period")));
                        var (start, end) = (Http.Dec(p.GetValueOrDefault("start")), Http.Dec(p.GetValueOrDefault("end")));
                        return Http.Json(exchange.Candles(baseCurrency, quote, period).Where(c => Http.Sec(c.Start) >= start && Http.Sec(c.Start) <= end)
                            .ToDictionary(c => Http.Sec(c.Start).ToString(), c => new
                            {
                                date = Http.Sec(c.Start), high = c.High, low = c.Low, open = c.Open, close = c.Close,
                                volume = c.QuoteVolume, quoteVolume = c.Volume, weightedAverage = c.QuoteVolume / c.Volume,
                            }));
                    default:
                        return Error("Invalid command.");
                }
            }).RequireHost(host);
            app.MapPost("/tradingApi", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["Key"]);
                if (account == null) return Error("Invalid API key/secret pair.");
                // Each call's nonce must be greater than the last one of that key.
                var nonce = Http.Dec(p.GetValueOrDefault("nonce"));
                lock (nonces)
                {
                    if (nonce <= nonces.GetValueOrDefault(account))
                        return Error($"Nonce must be greater than {nonces.GetValueOrDefault(account)}. You provided {nonce}.");
                    nonces[account] = nonce;
                }
                var command = p.GetValueOrDefault("command");
                switch (command)
                {
                    case "buy":
                    case "sell":
                        var (baseCurrency, quote) = Market(p.GetValueOrDefault("currencyPair") ?? "");
                        try
                        {
                            // The fillOrKill, immediateOrCancel and postOnly options are not read
                            // here, unlike Poloniex, which applies them to the order.
                            var order = exchange.Place(account, baseCurrency, quote, command == "buy" ? Side.Buy : Side.Sell,
                                Http.Dec(p.GetValueOrDefault("rate")), Http.Dec(p.GetValueOrDefault("amount")));
                            // resultingTrades is always empty here, even when the order matches at
                            // once. Poloniex lists in it the trades the order made when it was
                            // placed.
                            return Http.Json(new { orderNumber = order.Id.ToString(), resultingTrades = Array.Empty<object>() });
                        }
                        catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                        {
                            return Error("Not enough " + (command == "buy" ? quote : baseCurrency) + ".");
                        }
                        catch (ExchangeError)
                        {
                            return Error("Invalid rate or amount parameter.");
                        }
                    case "returnOrderTrades":
                    {
                        // The order's fills together in one object, as the connector reads the reply.
                        var order = exchange.Find((long)Http.Dec(p.GetValueOrDefault("orderNumber")));
                        if (order == null || order.Owner != account || order.Filled == 0)
                            return Error("Order not found, or you are not the person who placed it.");
                        return Http.Json(new
                        {
                            currencyPair = order.Quote + "_" + order.Base, type = order.Side == Side.Buy ? "buy" : "sell",
                            rate = Http.Num(order.AveragePrice), amount = Http.Num(order.Filled), total = Http.Num(order.FilledQuote),
                            date = order.Created.ToString("yyyy-MM-dd HH:mm:ss"),
                        });
                    }
                    case "returnOpenOrders":
                    {
                        var market = Market(p.GetValueOrDefault("currencyPair") ?? "");
                        return Http.Json(exchange.Orders(account, market.Base, market.Quote).Where(o => o.IsActive).Select(o => new
                        {
                            orderNumber = o.Id.ToString(), type = o.Side == Side.Buy ? "buy" : "sell", rate = Http.Num(o.Price),
                            startingAmount = Http.Num(o.Amount), amount = Http.Num(o.Remaining), total = Http.Num(o.Remaining * o.Price),
                            date = o.Created.ToString("yyyy-MM-dd HH:mm:ss"),
                        }));
                    }
                    case "cancelOrder":
                        try
                        {
                            exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("orderNumber")));
                            return Http.Json(new { success = 1 });
                        }
                        catch (ExchangeError)
                        {
                            return Error("Invalid order number, or you are not the person who placed the order.");
                        }
                    case "returnCompleteBalances":
                        return Http.Json(account.Currencies.ToDictionary(c => c, c => new
                        {
                            available = Http.Num(account.AvailableOf(c)), onOrders = Http.Num(account.FrozenOf(c)),
                        }));
                    default:
                        return Error("Invalid command.");
                }
            }).RequireHost(host);
        }

        /// <summary>QUOTE_BASE, as Poloniex names its markets.</summary>
        private static (string Base, string Quote) Market(string pair)
        {
            var (quote, baseCurrency) = Markets.Split(pair);
            return (baseCurrency, quote);
        }

        private static IResult Error(string error) => Http.Json(new { error });
    }
}
