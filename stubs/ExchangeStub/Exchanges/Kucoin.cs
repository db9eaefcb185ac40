// The stand-in for the exchanges' servers: KuCoin (api.kucoin.com, API v1), the endpoints that
// PrileDor.Component.Restapi.Kucoin.KucoinRestApi calls, the API key read from the KC-API-KEY header.
using System.Globalization;

namespace ExchangeStub.Exchanges
{
    public static class Kucoin
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "api.kucoin.com";
            app.MapGet("/v1/open/orders", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("limit")));
                object Levels(List<Level> levels) => levels.Select(l => new[] { l.Price, l.Amount, l.Price * l.Amount });
                return Ok(new { SELL = Levels(asks), BUY = Levels(bids) });
            }).RequireHost(host);
            app.MapGet("/v1/open/kline", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                return Ok(exchange.Candles(baseCurrency, quote, Period(p.GetValueOrDefault("type") ?? "1hour"), (int)Http.Dec(p.GetValueOrDefault("limit")))
                    .Select(c => new object[] { Http.Ms(c.Start), c.Open, c.High, c.Low, c.Close, c.Volume, c.QuoteVolume }));
            }).RequireHost(host);
            app.MapPost("/v1/order", async (HttpRequest request) =>
            {
                // Only the KC-API-KEY header is checked. The nonce and signature headers that
                // KuCoin requires on signed calls are not read, so an unsigned request with a
                // known key succeeds.
                var account = Accounts.Find(request.Headers["KC-API-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                if (!(SideOf(p.GetValueOrDefault("type")) is Side side)) return Error("ERROR", "Invalid type: BUY or SELL");
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")));
                    return Ok(new { orderOid = OrderOid(order.Id) });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("NO_BALANCE", "Insufficient balance");
                }
                catch (ExchangeError)
                {
                    return Error("ERROR", "Price and amount must be greater than 0");
                }
            }).RequireHost(host);
            app.MapGet("/v1/order/detail", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["KC-API-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var order = Find(account, p);
                // feeTotal is given as 0, where KuCoin reports the fee charged on the order's
                // fills.
                return Ok(order == null ? null : new
                {
                    coinType = order.Base, coinTypePair = order.Quote, type = Type(order), orderOid = OrderOid(order.Id), userOid = "",
                    orderPrice = order.Price, dealPriceAverage = order.AveragePrice, dealAmount = order.Filled, pendingAmount = order.Remaining,
                    dealValueTotal = order.FilledQuote, feeTotal = 0, createdAt = Http.Ms(order.Created),
                });
            }).RequireHost(host);
            app.MapGet("/v1/order/active", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["KC-API-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["symbol"]);
                return Ok(exchange.Orders(account, baseCurrency, quote).Where(o => o.IsActive && Type(o) == p.GetValueOrDefault("type"))
                    .Select(o => new object[] { Http.Ms(o.Created), Type(o), o.Price, o.Amount, o.Filled, OrderOid(o.Id) }));
            }).RequireHost(host);
            app.MapPost("/v1/cancel-order", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["KC-API-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var order = Find(account, p);
                if (order == null) return Error("ERROR", "Order not exist");
                try
                {
                    exchange.Cancel(account, order.Id);
                    return Ok(null);
                }
                catch (ExchangeError)
                {
                    return Error("ERROR", "Order has been finished");
                }
            }).RequireHost(host);
            app.MapGet("/v1/account/balances", async (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["KC-API-KEY"]);
                if (account == null) return InvalidKey();
                var p = await Http.Params(request);
                var page = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("page")));
                var limit = (int)Http.Dec(p.GetValueOrDefault("limit"));
                limit = limit > 0 ? limit : 12;
                var currencies = account.Currencies.ToList();
                return Ok(new
                {
                    total = currencies.Count, currPageNo = page, limit, pageNos = (currencies.Count + limit - 1) / limit,
                    datas = currencies.Skip((page - 1) * limit).Take(limit).Select(c => new
                    {
                        coinType = c, balance = account.AvailableOf(c), freezeBalance = account.FrozenOf(c),
                        balanceStr = Http.Num(account.AvailableOf(c)), freezeBalanceStr = Http.Num(account.FrozenOf(c)),
                    }),
                });
            }).RequireHost(host);
        }

        private static IResult Ok(object data) =>
            Http.Json(new { success = true, code = "OK", msg = "Operation succeeded.", timestamp = Http.Ms(DateTime.UtcNow), data });

        private static IResult Error(string code, string msg, int status = 200) =>
            Http.Json(new { success = false, code, msg, timestamp = Http.Ms(DateTime.UtcNow), data = (object)null }, status);

        private static IResult InvalidKey() => Error("UNAUTH", "Invalid API Key", 401);

        /// <summary>The account's order of that orderOid, market and type (BUY or SELL), or null.</summary>
        private static Order Find(Account account, Dictionary<string, string> p)
        {
            var order = exchange.Find(long.TryParse(p.GetValueOrDefault("orderOid"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id) ? id : 0);
            return order != null && order.Owner == account && (order.Base, order.Quote) == Markets.Split(p["symbol"]) && Type(order) == p.GetValueOrDefault("type")
                ? order : null;
        }

        /// <summary>KuCoin's order ids are 24 hex digits: here the order id in hex.</summary>
        private static string OrderOid(long id) => id.ToString("x24");

        private static string Type(Order order) => order.Side == Side.Buy ? "BUY" : "SELL";

        private static Side? SideOf(string type) => type switch
        {
            "BUY" => Side.Buy,
            "SELL" => Side.Sell,
            _ => null,
        };

        /// <summary>Kline types: 1min, 5min, 15min, 30min, 1hour, 8hour, 1day, 1week.</summary>
        private static TimeSpan Period(string type)
        {
            var count = int.Parse(new string(type.TakeWhile(char.IsDigit).ToArray()));
            return type[count.ToString().Length..] switch
            {
                "min" => TimeSpan.FromMinutes(count),
                "hour" => TimeSpan.FromHours(count),
                "day" => TimeSpan.FromDays(count),
                _ => TimeSpan.FromDays(7 * count),
            };
        }
    }
}
