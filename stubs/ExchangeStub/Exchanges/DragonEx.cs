// The stand-in for the exchanges' servers: DragonEx (openapi.dragonex.io), the endpoints that
// PrileDor.Component.Restapi.DragonEx.DragonExRestApi calls, the API key read from the auth header
// ("key:signature"). Every request must carry Date; a private POST must also carry the key's current
// token from /api/v1/token/new/. Markets are named by symbol_id, as the exchange lists them.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace ExchangeStub.Exchanges
{
    public static class DragonEx
    {
        private static readonly Exchange exchange = new();

        /// <summary>Each key's current token: a new one replaces the earlier.</summary>
        private static readonly ConcurrentDictionary<string, string> tokens = new();

        private static readonly Dictionary<string, (string Base, string Quote)> symbols = new()
        {
            ["101"] = ("ETH", "USDT"), ["103"] = ("BTC", "USDT"), ["104"] = ("LTC", "USDT"), ["1301"] = ("ETH", "BTC"), ["1302"] = ("LTC", "BTC"),
        };

        public static void Map(WebApplication app)
        {
            const string host = "openapi.dragonex.io";
            app.MapPost("/api/v1/token/new/", (HttpRequest request) =>
            {
                var account = Owner(request);
                if (account == null) return Failure(9003);
                var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(20));
                tokens[account.Key] = token;
                return Reply(new { token, expire_time = Http.Sec(DateTime.UtcNow.AddDays(1)) });
            }).RequireHost(host);
            app.MapGet("/api/v1/market/buy/", (HttpRequest request, string symbol_id) => Book(request, symbol_id, Side.Buy)).RequireHost(host);
            app.MapGet("/api/v1/market/sell/", (HttpRequest request, string symbol_id) => Book(request, symbol_id, Side.Sell)).RequireHost(host);
            app.MapGet("/api/v1/market/kline/", (HttpRequest request, string symbol_id, int count, int kline_type) =>
            {
                if (request.Headers.Date.Count == 0) return Failure(9019);
                var (baseCurrency, quote) = symbols[symbol_id];
                var minutes = new[] { 1, 1, 5, 15, 30, 60, 1440 }[Math.Clamp(kline_type, 1, 6)];
                var candles = exchange.Candles(baseCurrency, quote, TimeSpan.FromMinutes(minutes), count);
                // pre_close_price is sent as the candle's own open. The exchange gives the close
                // of the candle before.
                return Reply(new
                {
                    columns = new[] { "amount", "close_price", "max_price", "min_price", "open_price", "pre_close_price", "timestamp", "usdt_amount", "volume" },
                    lists = candles.Select(c => new object[]
                    {
                        Http.Num(c.QuoteVolume), Http.Num(c.Close), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Open), Http.Num(c.Open),
                        Http.Sec(c.Start), Http.Num(c.QuoteVolume), Http.Num(c.Volume),
                    }),
                });
            }).RequireHost(host);
            app.MapPost("/api/v1/order/buy/", (HttpRequest request) => Place(request, Side.Buy)).RequireHost(host);
            app.MapPost("/api/v1/order/sell/", (HttpRequest request) => Place(request, Side.Sell)).RequireHost(host);
            app.MapPost("/api/v1/order/cancel/", async (HttpRequest request) =>
            {
                if (Refusal(request, out var account) is { } refusal) return refusal;
                try
                {
                    return Reply(OrderData(exchange.Cancel(account, (long)Http.Dec((await Http.Params(request)).GetValueOrDefault("order_id")))));
                }
                catch (ExchangeError error)
                {
                    return Failure(error.Kind == ErrorKind.UnknownOrder ? 7 : 8);
                }
            }).RequireHost(host);
            app.MapPost("/api/v1/order/detail2/", async (HttpRequest request) =>
            {
                if (Refusal(request, out var account) is { } refusal) return refusal;
                var order = exchange.Find((long)Http.Dec((await Http.Params(request)).GetValueOrDefault("order_id")));
                // detail2's data is a list, here the order's one row.
                return order == null || order.Owner != account ? Failure(7) : Reply(new[] { OrderData(order) });
            }).RequireHost(host);
            app.MapPost("/api/v1/user/own/", (HttpRequest request) =>
            {
                if (Refusal(request, out var account) is { } refusal) return refusal;
                return Reply(account.Currencies.Select(c => new
                {
                    code = c.ToLowerInvariant(), volume = Http.Num(account.AvailableOf(c) + account.FrozenOf(c)), frozen = Http.Num(account.FrozenOf(c)),
                }));
            }).RequireHost(host);
        }

        /// <summary>
        /// Only the key before the colon is read. DragonEx verifies the signature after it; this
        /// stub never checks it.
        /// </summary>
        private static Account Owner(HttpRequest request) => Accounts.Find(request.Headers["auth"].ToString().Split(':')[0]);

        /// <summary>
        /// The failure reply for an unknown key (9003) or a request without the key's current token
        /// (9005), else null.
        /// </summary>
        private static IResult Refusal(HttpRequest request, out Account account)
        {
            account = Owner(request);
            if (account == null) return Failure(9003);
            return tokens.TryGetValue(account.Key, out var token) && token == request.Headers["token"] ? null : Failure(9005);
        }

        private static IResult Book(HttpRequest request, string symbolId, Side side)
        {
            if (request.Headers.Date.Count == 0) return Failure(9019);
            var (bids, asks) = exchange.Depth(symbols[symbolId].Base, symbols[symbolId].Quote);
            return Reply((side == Side.Buy ? bids : asks).Select(l => new { price = Http.Num(l.Price), volume = Http.Num(l.Amount) }));
        }

        private static async Task<IResult> Place(HttpRequest request, Side side)
        {
            if (Refusal(request, out var account) is { } refusal) return refusal;
            var p = await Http.Params(request);
            if (!symbols.TryGetValue(p.GetValueOrDefault("symbol_id") ?? "", out var market)) return Failure(8);
            try
            {
                return Reply(OrderData(exchange.Place(account, market.Base, market.Quote, side, Http.Dec(p["price"]), Http.Dec(p["volume"]))));
            }
            catch (ExchangeError error)
            {
                return error.Kind == ErrorKind.InsufficientBalance ? Http.Json(new { ok = false, code = 4001, msg = "余额不足", data = (object)null }) : Failure(8);
            }
        }

        /// <summary>status 1 waiting (also partly filled), 2 filled, 3 cancelled.</summary>
        private static object OrderData(Order order) => new
        {
            order_id = order.Id, symbol_id = symbols.First(s => s.Value == (order.Base, order.Quote)).Key, order_type = order.Side == Side.Buy ? 1 : 2,
            price = Http.Num(order.Price), volume = Http.Num(order.Amount), trade_volume = Http.Num(order.Filled),
            status = order.State == OrderState.Filled ? 2 : order.State == OrderState.Cancelled ? 3 : 1, timestamp = Http.Sec(order.Created),
        };

        private static IResult Reply(object data) => Http.Json(new { ok = true, code = 1, msg = "", data });

        private static IResult Failure(int code) => Http.Json(new { ok = false, code, msg = "error " + code, data = (object)null });
    }
}
