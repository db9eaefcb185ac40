// The stand-in for the exchanges' servers: ZBG (kline.zbg.com for market data by market name,
// www.zbg.com for the market list and the account by market id), the endpoints that
// PrileDor.Component.Restapi.ZBG.ZBGRestApi calls, the API key read from the Apiid header.
namespace ExchangeStub.Exchanges
{
    public static class ZBG
    {
        private static readonly Exchange exchange = new(1);

        /// <summary>The exchange's currency type ids; balances name currencies by these.</summary>
        private static readonly Dictionary<string, int> CurrencyIds = new()
        {
            ["ZB"] = 4, ["ZT"] = 22, ["BTC"] = 2, ["ETH"] = 5, ["USDT"] = 11, ["QC"] = 23, ["EOS"] = 7, ["LTC"] = 21,
            ["BCH"] = 81, ["ETC"] = 6, ["XRP"] = 90, ["ADA"] = 101, ["BNB"] = 62, ["HT"] = 27,
        };

        private static readonly string[] QuoteCurrencies = { "USDT", "BTC", "ETH", "QC", "ZB" };

        public static void Map(WebApplication app)
        {
            const string kline = "kline.zbg.com", www = "www.zbg.com";
            app.MapGet("/api/data/v1/entrusts", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["marketName"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote, (int)Http.Dec(p.GetValueOrDefault("dataSize")));
                object Levels(IEnumerable<Level> levels) => levels.Select(l => new[] { Http.Num(l.Price), Http.Num(l.Amount) });
                return Ok(new { asks = Levels(Enumerable.Reverse(asks)), bids = Levels(bids), timestamp = Http.Sec(DateTime.UtcNow).ToString() });
            }).RequireHost(kline);
            app.MapGet("/api/data/v1/klines", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Markets.Split(p["marketName"]);
                var market = MarketId(baseCurrency, quote);
                return Ok(exchange.Candles(baseCurrency, quote, Period(p["type"]), (int)Http.Dec(p.GetValueOrDefault("dataSize"))).Select(c => new object[]
                {
                    "K", market, p["marketName"], Http.Sec(c.Start).ToString(), Http.Num(c.Open), Http.Num(c.High), Http.Num(c.Low), Http.Num(c.Close),
                    Http.Num(c.Volume), "0", "0", p["type"], false, Http.Num(c.QuoteVolume),
                }));
            }).RequireHost(kline);
            app.MapPost("/exchange/config/controller/website/marketcontroller/getByWebId", () =>
                Ok(CurrencyIds.Keys.SelectMany(b => QuoteCurrencies.Where(q => q != b).Select(q => new
                {
                    amountDecimal = 8, priceDecimal = 8, minAmount = "0.0001000000", marketId = MarketId(b, q), webId = "100",
                    buyerCurrencyId = CurrencyIds[q].ToString(), sellerCurrencyId = CurrencyIds[b].ToString(),
                    name = (b + "_" + q).ToLowerInvariant(), leverType = "1", state = 1,
                })))).RequireHost(www);
            const string entrust = "/exchange/entrust/controller/website/EntrustController/";
            app.MapPost(entrust + "addEntrust", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["Apiid"]);
                if (account == null) return UnknownApiId();
                var (baseCurrency, quote) = Market(p.GetValueOrDefault("marketId"));
                if (baseCurrency == null) return Error("3001", "市场不存在");
                try
                {
                    var order = exchange.Place(account, baseCurrency, quote, p.GetValueOrDefault("type") == "1" ? Side.Buy : Side.Sell,
                        Http.Dec(p.GetValueOrDefault("price")), Http.Dec(p.GetValueOrDefault("amount")), p.GetValueOrDefault("rangeType") == "1");
                    return Ok(new { entrustId = EntrustId(order.Id) });
                }
                catch (ExchangeError error) when (error.Kind == ErrorKind.InsufficientBalance)
                {
                    return Error("3006", "可用余额不足");
                }
                catch (ExchangeError)
                {
                    return Error("3003", "委托价格或数量错误");
                }
            }).RequireHost(www);
            app.MapPost(entrust + "cancelEntrust", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["Apiid"]);
                if (account == null) return UnknownApiId();
                try
                {
                    exchange.Cancel(account, OrderNumber(p.GetValueOrDefault("entrustId")));
                    return Ok(null);
                }
                catch (ExchangeError)
                {
                    return Error("3009", "委托单不存在或已完成");
                }
            }).RequireHost(www);
            app.MapGet(entrust + "getEntrustById", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["Apiid"]);
                if (account == null) return UnknownApiId();
                var order = exchange.Find(OrderNumber(p.GetValueOrDefault("entrustId")));
                if (order == null || order.Owner != account) return Error("3009", "委托单不存在或已完成");
                return Ok(Entrust(order));
            }).RequireHost(www);
            app.MapGet(entrust + "getUserEntrustRecordFromCacheWithPage", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(request.Headers["Apiid"]);
                if (account == null) return UnknownApiId();
                var (baseCurrency, quote) = Market(p.GetValueOrDefault("marketId"));
                if (baseCurrency == null) return Error("3001", "市场不存在");
                var orders = exchange.Orders(account, baseCurrency, quote);
                var size = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("pageSize")));
                var index = Math.Max(1, (int)Http.Dec(p.GetValueOrDefault("pageIndex")));
                return Ok(new { pageSize = size, pageIndex = index, total = orders.Count, entrustList = orders.Skip((index - 1) * size).Take(size).Select(Entrust) });
            }).RequireHost(www);
            app.MapPost("/exchange/fund/controller/website/fundcontroller/findbypage", (HttpRequest request) =>
            {
                var account = Accounts.Find(request.Headers["Apiid"]);
                if (account == null) return UnknownApiId();
                var list = account.Currencies.Where(CurrencyIds.ContainsKey).Select(c => new
                {
                    currencyTypeId = CurrencyIds[c].ToString(), amount = Http.Num(account.AvailableOf(c)), freeze = Http.Num(account.FrozenOf(c)),
                }).ToList();
                return Ok(new { pageNum = 1, pageSize = list.Count, total = list.Count, list });
            }).RequireHost(www);
        }

        private static IResult Ok(object datas) =>
            Http.Json(new { datas, resMsg = new { code = "1", method = (string)null, message = "success !" } });

        private static IResult Error(string code, string message) =>
            Http.Json(new { datas = (object)null, resMsg = new { code, method = (string)null, message } });

        private static IResult UnknownApiId() => Error("5010", "apiId不存在");

        /// <summary>Market ids are made from the currency ids: base id * 1000 + quote id.</summary>
        private static string MarketId(string baseCurrency, string quote) =>
            CurrencyIds.TryGetValue(baseCurrency, out var b) && CurrencyIds.TryGetValue(quote, out var q) ? (b * 1000 + q).ToString() : "0";

        private static (string Base, string Quote) Market(string marketId)
        {
            var id = (int)Http.Dec(marketId);
            string Name(int currencyId) => CurrencyIds.FirstOrDefault(c => c.Value == currencyId).Key;
            var (b, q) = (Name(id / 1000), Name(id % 1000));
            return b != null && q != null ? (b, q) : (null, null);
        }

        /// <summary>Entrust ids are "E" and a number.</summary>
        private static string EntrustId(long id) => "E" + id;

        private static long OrderNumber(string entrustId) => (long)Http.Dec(entrustId?.TrimStart('E'));

        private static object Entrust(Order order) => new
        {
            entrustId = EntrustId(order.Id), marketId = MarketId(order.Base, order.Quote), type = order.Side == Side.Buy ? 1 : 0,
            rangeType = order.IsMarket ? 1 : 0, price = Http.Num(order.Price), amount = Http.Num(order.Amount),
            completeAmount = Http.Num(order.Filled), completeTotalMoney = Http.Num(order.FilledQuote), status = Status(order.State),
            createTime = Http.Ms(order.Created),
        };

        /// <summary>0 open, 1 cancelled, 2 filled, 3 partly filled.</summary>
        private static int Status(OrderState state) => state switch
        {
            OrderState.Open => 0,
            OrderState.Cancelled => 1,
            OrderState.Filled => 2,
            _ => 3,
        };

        /// <summary>1M, 5M, 15M, 30M (minutes), 1H, 2H, 4H, 6H, 12H, 1D, 1W.</summary>
        private static TimeSpan Period(string type)
        {
            var count = int.Parse(type[..^1]);
            return char.ToUpperInvariant(type[^1]) switch
            {
                'M' => TimeSpan.FromMinutes(count),
                'H' => TimeSpan.FromHours(count),
                'D' => TimeSpan.FromDays(count),
                _ => TimeSpan.FromDays(7 * count),
            };
        }
    }
}
