// The stand-in for the exchanges' servers: FatBTC (www.fatbtc.com), the endpoints that
// PrileDor.Component.Restapi.FatBtc.FatBtcRestApi calls, on the paths and in the shapes of FatBTC's
// REST API document; the API key read from api_key (JSON body, or its place in a GET's path).
// Where the connector reads a field that the document's reply lacks, that field is sent beside
// the documented ones.
namespace ExchangeStub.Exchanges
{
    public static class FatBtc
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "www.fatbtc.com";
            app.MapGet("/m/depth/{symbol}", (string symbol) =>
            {
                var (bids, asks) = exchange.Depth(Markets.Split(symbol).Base, Markets.Split(symbol).Quote);
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount });
                return Http.Json(new { status = 1, msg = "success", timestamp = Http.Ms(DateTime.UtcNow), bids = Levels(bids), asks = Levels(asks) });
            }).RequireHost(host);
            app.MapPost("/order/api/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                // Only api_key and timestamp are read. The request's signature is never checked,
                // unlike FatBTC, which verifies it. The same holds for the sign_type and sign path
                // segments of the GET routes, which are not bound at all.
                if (Refusal(p.GetValueOrDefault("api_key"), p.GetValueOrDefault("timestamp"), out var account) is { } refusal) return refusal;
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var side = p["o_type"] == "buy" ? Side.Buy : Side.Sell;
                var market = p["o_price_type"] == "market";
                // A market buy's volume is the quote amount to spend.
                var volume = Http.Dec(p["volume"]);
                try
                {
                    var order = market && side == Side.Buy
                        ? exchange.Place(account, baseCurrency, quote, side, 0, 0, true, volume)
                        : exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), volume, market);
                    return Http.Json(new { status = 1, msg = "success", data = order.Id });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.InsufficientBalance ? "NO_SUFFICIENT_FUNDS" : "ILLEGAL_VOLUME");
                }
            }).RequireHost(host);
            app.MapGet("/m/api/o/order/trades/{symbol}/{id}/{api_key}/{timestamp}/{sign_type}/{sign}", (string symbol, long id, string api_key, string timestamp) =>
            {
                if (Refusal(api_key, timestamp, out var account) is { } refusal) return refusal;
                var order = exchange.Find(id);
                if (order == null || order.Owner != account) return Failure("ORDER_DOES_NOT_EXIST");
                // One entry a fill; o_id, prize (the fill's price) and the order's time are the
                // connector's fields.
                return Http.Json(new
                {
                    status = 1, msg = "success", symbol, timestamp = Http.Sec(DateTime.UtcNow), total = order.Fills.Count, time = Http.Ms(order.Created),
                    trades = order.Fills.Select(t => new
                    {
                        base_currency = order.Base, quote_currency = order.Quote, done_time = Http.Ms(t.Time), fee = "0",
                        fee_currency = order.Side == Side.Buy ? order.Base : order.Quote, price = Http.Num(t.Price), volume = Http.Num(t.Amount),
                        t_type = order.Side == Side.Buy ? "buy" : "sell", taker = t.TakerSide == order.Side ? "self" : "opposite",
                        o_id = order.Id, prize = Http.Num(t.Price),
                    }),
                });
            }).RequireHost(host);
            app.MapDelete("/order/api/order", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                if (Refusal(p.GetValueOrDefault("api_key"), p.GetValueOrDefault("timestamp"), out var account) is { } refusal) return refusal;
                try
                {
                    exchange.Cancel(account, (long)Http.Dec(p.GetValueOrDefault("id")));
                    return Http.Json(new { status = 1, msg = "success" });
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.UnknownOrder ? "ORDER_DOES_NOT_EXIST" : "ORDER_IS_DONE_OR_CANCELED");
                }
            }).RequireHost(host);
            app.MapGet("/m/api/o/orders/{symbol}/{page}/{pageSize}/{status}/{api_key}/{timestamp}/{sign_type}/{sign}",
                (string symbol, int page, int pageSize, int status, string api_key, string timestamp) =>
            {
                if (Refusal(api_key, timestamp, out var account) is { } refusal) return refusal;
                var (baseCurrency, quote) = Markets.Split(symbol);
                // status 0: open orders, 1: done or cancelled, 2: all.
                var orders = exchange.Orders(account, baseCurrency, quote).Where(o => status == 2 || o.IsActive == (status == 0)).ToList();
                return Http.Json(new
                {
                    status = 1, msg = "success", symbol, timestamp = Http.Sec(DateTime.UtcNow), total = orders.Count,
                    // id, o_type and the rest are the document's fields; prize, count,
                    // success_count, time and a numeric status are the connector's.
                    orders = orders.Skip((Math.Max(page, 1) - 1) * pageSize).Take(Math.Min(pageSize, 20)).Select(o => new
                    {
                        id = o.Id, base_currency = o.Base, quote_currency = o.Quote, create_time = Http.Ms(o.Created), o_type = o.Side == Side.Buy ? "buy" : "sell",
                        o_price_type = o.IsMarket ? "market" : "limit", price = Http.Num(o.Price), volume = Http.Num(o.Amount > 0 ? o.Amount : o.QuoteAmount),
                        done_volume = Http.Num(o.Filled), done_amount = Http.Num(o.Filled), done_avg_price = Http.Num(o.AveragePrice), done_fee = "0",
                        o_status = o.State switch
                        {
                            OrderState.Open => "watting", OrderState.PartlyFilled => "partial-done", OrderState.Filled => "done",
                            _ => o.Filled > 0 ? "partial-canceled" : "canceled",
                        },
                        prize = Http.Num(o.Price), count = Http.Num(o.Amount), success_count = Http.Num(o.Filled), time = Http.Ms(o.Created),
                        status = o.State == OrderState.Open ? 1 : o.State == OrderState.PartlyFilled ? 2 : o.State == OrderState.Filled ? 3 : 4,
                    }),
                });
            }).RequireHost(host);
            app.MapGet("/m/api/a/accounts/{site_id}/{api_key}/{timestamp}/{sign_type}/{sign}", (string api_key, string timestamp) =>
            {
                if (Refusal(api_key, timestamp, out var account) is { } refusal) return refusal;
                return Http.Json(new
                {
                    status = 1, msg = "success",
                    accounts = account.Currencies.Select(c => new
                    {
                        currency = c, available_balance = Http.Num(account.AvailableOf(c)), frozen_balance = Http.Num(account.FrozenOf(c)),
                        total_balance = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)),
                    }),
                });
            }).RequireHost(host);
        }

        /// <summary>
        /// The failure reply for an unknown key, or a timestamp that is not this time in seconds
        /// (within 10 seconds); else null.
        /// </summary>
        private static IResult Refusal(string key, string timestamp, out Account account)
        {
            account = Accounts.Find(key);
            if (account == null) return Failure("ILLEGAL_API_KEY");
            return long.TryParse(timestamp, out var seconds) && Math.Abs(seconds - Http.Sec(DateTime.UtcNow)) <= 10 ? null : Failure("ILLEGAL_TIMESTAMP");
        }

        private static IResult Failure(string msg) => Http.Json(new { status = 0, msg });
    }
}
