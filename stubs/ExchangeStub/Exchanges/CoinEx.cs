// The stand-in for the exchanges' servers: CoinEx (api.coinex.com), the endpoints that
// PrileDor.Component.Restapi.Coinex.CoinexRestApi calls, the API key read from access_id.
namespace ExchangeStub.Exchanges
{
    public static class CoinEx
    {
        private static readonly Exchange exchange = new(5310000001);

        public static void Map(WebApplication app)
        {
            const string host = "api.coinex.com";
            app.MapGet("/v1/market/ticker", (string market) =>
            {
                var ticker = exchange.Ticker(Markets.Split(market).Base, Markets.Split(market).Quote);
                return Reply(new
                {
                    date = Http.Ms(DateTime.UtcNow),
                    ticker = new
                    {
                        buy = Http.Num(ticker.Bid), buy_amount = Http.Num(ticker.BidAmount), high = Http.Num(ticker.High), last = Http.Num(ticker.Last),
                        low = Http.Num(ticker.Low), sell = Http.Num(ticker.Ask), sell_amount = Http.Num(ticker.AskAmount), vol = Http.Num(ticker.Volume),
                    },
                });
            }).RequireHost(host);
            app.MapGet("/v1/market/depth", (string market, int limit) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(market).Base, Markets.Split(market).Quote, limit);
                object Levels(List<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Reply(new { asks = Levels(asks), bids = Levels(bids), last = Http.Num(exchange.Ticker(Markets.Split(market).Base, Markets.Split(market).Quote).Last) });
            }).RequireHost(host);
            app.MapGet("/v1/market/kline", (string market, string type, int limit) =>
            {
                var candles = exchange.Candles(Markets.Split(market).Base, Markets.Split(market).Quote, Period(type), limit);
                return Reply(candles.Select(c => new object[]
                {
                    Http.Sec(c.Start), Http.Num(c.Open), Http.Num(c.Close), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Volume), Http.Num(c.QuoteVolume), market,
                }));
            }).RequireHost(host);
            app.MapGet("/v1/balance/info", (string access_id) =>
            {
                // Only access_id is checked here and on the other private endpoints; the real
                // CoinEx API also requires a signed authorization header and a tonce on private
                // calls, which this stub neither reads nor verifies.
                var account = Accounts.Find(access_id);
                if (account == null) return InvalidKey();
                return Reply(account.Currencies.ToDictionary(c => c, c => new { available = Http.Num(account.AvailableOf(c)), frozen = Http.Num(account.FrozenOf(c)) }));
            }).RequireHost(host);
            app.MapPost("/v1/order/{type}", async (HttpRequest request, string type) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("access_id"));
                if (account == null) return InvalidKey();
                var (baseCurrency, quote) = Markets.Split(p["market"]);
                var side = p["type"] == "buy" ? Side.Buy : Side.Sell;
                var amount = Http.Dec(p["amount"]);
                try
                {
                    // A market buy's amount is the quote amount to spend.
                    return Reply(Model(type == "market" && side == Side.Buy
                        ? exchange.Place(account, baseCurrency, quote, side, 0, 0, true, amount)
                        : exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), amount, type == "market")));
                }
                catch (ExchangeError error)
                {
                    return error.Kind == ErrorKind.InsufficientBalance ? Failure(107, "Insufficient balance") : Failure(2, "Invalid argument");
                }
            }).RequireHost(host);
            app.MapGet("/v1/order", (string access_id, long id) =>
            {
                var account = Accounts.Find(access_id);
                if (account == null) return InvalidKey();
                var order = exchange.Find(id);
                return order == null || order.Owner != account ? Failure(600, "Order not found") : Reply(Model(order));
            }).RequireHost(host);
            app.MapDelete("/v1/order/pending", (string access_id, long id) =>
            {
                var account = Accounts.Find(access_id);
                if (account == null) return InvalidKey();
                try
                {
                    return Reply(Model(exchange.Cancel(account, id)));
                }
                catch (ExchangeError)
                {
                    return Failure(600, "Order not found");
                }
            }).RequireHost(host);
        }

        private static IResult Reply(object data) => Http.Json(new { code = 0, data, message = "Ok" });

        private static IResult Failure(int code, string message) => Http.Json(new { code, data = new { }, message });

        private static IResult InvalidKey() => Failure(24, "AccessId does not exist");

        /// <summary>
        /// deal_fee is always reported as "0" here, whereas the real exchange reports the trading
        /// fee charged on the filled part of the order.
        /// </summary>
        private static object Model(Order order) => new
        {
            amount = Http.Num(order.IsMarket && order.Amount == 0 ? order.QuoteAmount : order.Amount), avg_price = Http.Num(order.AveragePrice),
            create_time = Http.Sec(order.Created), deal_amount = Http.Num(order.Filled), deal_fee = "0", deal_money = Http.Num(order.FilledQuote),
            id = order.Id, left = Http.Num(order.IsActive ? order.Remaining : 0), market = order.Base + order.Quote, order_type = order.IsMarket ? "market" : "limit",
            price = Http.Num(order.Price), type = order.Side == Side.Buy ? "buy" : "sell",
            status = order.State switch
            {
                OrderState.Open => "not_deal",
                OrderState.PartlyFilled => "part_deal",
                OrderState.Filled => "done",
                _ => "cancel",
            },
        };

        /// <summary>A kline type such as "1min", "4hour", "1day" or "1week".</summary>
        private static TimeSpan Period(string type)
        {
            var unit = type.TrimStart("0123456789".ToCharArray());
            var count = int.Parse(type[..^unit.Length]);
            return unit switch
            {
                "min" => TimeSpan.FromMinutes(count),
                "hour" => TimeSpan.FromHours(count),
                "day" => TimeSpan.FromDays(count),
                _ => TimeSpan.FromDays(7 * count),
            };
        }
    }
}
