// The stand-in for the exchanges' servers: the exchange core that every exchange file shares.
// Accounts come from accounts.json; orders are matched price then time, fills move balances, and
// depth, ticker and candles are computed from the resting orders and the trades.
using System.Globalization;
using System.Text.Json;

namespace ExchangeStub
{
    public enum Side { Buy, Sell }

    public enum OrderState { Open, PartlyFilled, Filled, Cancelled }

    public enum ErrorKind { InsufficientBalance, UnknownOrder, OrderClosed, InvalidOrder }

    public class ExchangeError : Exception
    {
        public ErrorKind Kind { get; }

        public ExchangeError(ErrorKind kind) : base(kind.ToString())
        {
            Kind = kind;
        }
    }

    public class Account
    {
        public string Key { get; init; }
        public Dictionary<string, decimal> Available { get; } = new();
        public Dictionary<string, decimal> Frozen { get; } = new();

        public decimal AvailableOf(string currency) => Available.GetValueOrDefault(currency);
        public decimal FrozenOf(string currency) => Frozen.GetValueOrDefault(currency);

        /// <summary>Every currency the account has held, sorted by name.</summary>
        public IEnumerable<string> Currencies => Available.Keys.Union(Frozen.Keys).OrderBy(c => c);

        internal void Move(string currency, decimal toAvailable, decimal toFrozen)
        {
            Available[currency] = AvailableOf(currency) + toAvailable;
            Frozen[currency] = FrozenOf(currency) + toFrozen;
        }
    }

    public static class Accounts
    {
        private static Dictionary<string, Account> all = new();

        /// <summary>accounts.json maps each API key to its starting balances.</summary>
        public static void Load(string path)
        {
            var data = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, decimal>>>(File.ReadAllText(path));
            all = data.ToDictionary(a => a.Key, a =>
            {
                var account = new Account { Key = a.Key };
                foreach (var balance in a.Value) account.Available[balance.Key] = balance.Value;
                return account;
            });
        }

        public static IEnumerable<Account> All => all.Values;

        /// <summary>The account of an API key, or null for a missing or unknown key.</summary>
        public static Account Find(string key) => key != null && all.TryGetValue(key, out var account) ? account : null;
    }

    public class Order
    {
        public long Id { get; init; }
        public Account Owner { get; init; }
        public string Base { get; init; }
        public string Quote { get; init; }
        public Side Side { get; init; }
        public bool IsMarket { get; init; }
        public decimal Price { get; init; }
        /// <summary>Base amount; 0 for a market buy given as a quote amount.</summary>
        public decimal Amount { get; init; }
        /// <summary>Quote amount to spend, for a market buy given that way.</summary>
        public decimal QuoteAmount { get; init; }
        public decimal Filled { get; internal set; }
        public decimal FilledQuote { get; internal set; }
        public OrderState State { get; internal set; }
        public DateTime Created { get; init; } = DateTime.UtcNow;
        /// <summary>The trades this order took part in, oldest first.</summary>
        public List<Trade> Fills { get; } = new();
        internal decimal Held;

        public decimal Remaining => Amount - Filled;
        public decimal AveragePrice => Filled == 0 ? 0 : FilledQuote / Filled;
        public bool IsActive => State == OrderState.Open || State == OrderState.PartlyFilled;
        public string HeldCurrency => Side == Side.Buy ? Quote : Base;
    }

    public record Trade(string Base, string Quote, decimal Price, decimal Amount, Side TakerSide, DateTime Time);

    public record Level(decimal Price, decimal Amount);

    public record Ticker(decimal Bid, decimal BidAmount, decimal Ask, decimal AskAmount, decimal Last, decimal High, decimal Low, decimal Volume);

    public record Candle(DateTime Start, decimal Open, decimal High, decimal Low, decimal Close, decimal Volume, decimal QuoteVolume);

    /// <summary>
    /// One exchange's books, orders and trades. Accounts are shared by all exchanges, so every
    /// exchange takes the same lock.
    /// </summary>
    public class Exchange
    {
        private static readonly object Sync = new();
        private readonly List<Order> orders = new();
        private readonly List<Trade> trades = new();
        private long nextId;

        public Exchange(long firstId = 1)
        {
            nextId = firstId;
        }

        /// <summary>
        /// Places a limit order (price, amount), a market sell (amount), or a market buy of a base
        /// amount or of a quote amount (quoteAmount), and matches it at once.
        /// </summary>
        public Order Place(Account owner, string baseCurrency, string quoteCurrency, Side side, decimal price, decimal amount,
            bool market = false, decimal quoteAmount = 0)
        {
            lock (Sync)
            {
                if ((!market && (price <= 0 || amount <= 0)) || (market && amount <= 0 && quoteAmount <= 0))
                    throw new ExchangeError(ErrorKind.InvalidOrder);
                var order = new Order
                {
                    Id = nextId++, Owner = owner, Base = baseCurrency, Quote = quoteCurrency, Side = side,
                    IsMarket = market, Price = market ? 0 : price, Amount = amount, QuoteAmount = quoteAmount,
                };
                var hold = side == Side.Sell ? amount : market ? quoteAmount : price * amount;
                if (owner.AvailableOf(order.HeldCurrency) < hold) throw new ExchangeError(ErrorKind.InsufficientBalance);
                owner.Move(order.HeldCurrency, -hold, hold);
                order.Held = hold;
                Match(order);
                if (market)
                {
                    Release(order);
                    order.State = order.Filled > 0 ? OrderState.Filled : OrderState.Cancelled;
                }
                orders.Add(order);
                return order;
            }
        }

        private void Match(Order taker)
        {
            var makers = orders.Where(o => o.IsActive && o.Base == taker.Base && o.Quote == taker.Quote && o.Side != taker.Side
                    && (taker.IsMarket || (taker.Side == Side.Buy ? o.Price <= taker.Price : o.Price >= taker.Price)))
                .OrderBy(o => taker.Side == Side.Buy ? o.Price : -o.Price).ThenBy(o => o.Id).ToList();
            foreach (var maker in makers)
            {
                var amount = Math.Min(maker.Remaining, taker.Amount > 0 ? taker.Remaining : decimal.MaxValue);
                if (taker.IsMarket && taker.Side == Side.Buy)
                {
                    var budget = taker.Amount > 0 ? taker.Owner.AvailableOf(taker.Quote) : taker.Held;
                    amount = Math.Min(amount, Math.Floor(budget / maker.Price * 100000000m) / 100000000m);
                }
                if (amount <= 0) break;
                Fill(taker.Side == Side.Buy ? taker : maker, taker.Side == Side.Sell ? taker : maker, maker.Price, amount);
                var trade = new Trade(taker.Base, taker.Quote, maker.Price, amount, taker.Side, DateTime.UtcNow);
                trades.Add(trade);
                taker.Fills.Add(trade);
                maker.Fills.Add(trade);
            }
            if (!taker.IsMarket)
                taker.State = taker.Remaining == 0 ? OrderState.Filled : taker.Filled > 0 ? OrderState.PartlyFilled : OrderState.Open;
        }

        private static void Fill(Order buy, Order sell, decimal price, decimal amount)
        {
            var cost = price * amount;
            // A market buy of a base amount holds nothing: it pays from what is available.
            var paidFromHeld = !(buy.IsMarket && buy.Amount > 0) ? cost : 0;
            buy.Owner.Move(buy.Quote, -(cost - paidFromHeld), -paidFromHeld);
            buy.Held -= paidFromHeld;
            if (!buy.IsMarket)
            {
                // A fill below the limit price frees what was held for the difference.
                var freed = (buy.Price - price) * amount;
                buy.Owner.Move(buy.Quote, freed, -freed);
                buy.Held -= freed;
            }
            buy.Owner.Move(buy.Base, amount, 0);
            sell.Owner.Move(sell.Base, 0, -amount);
            sell.Held -= amount;
            sell.Owner.Move(sell.Quote, cost, 0);
            foreach (var order in new[] { buy, sell })
            {
                order.Filled += amount;
                order.FilledQuote += cost;
                order.State = order.Amount > 0 && order.Remaining == 0 ? OrderState.Filled : OrderState.PartlyFilled;
                if (order.State == OrderState.Filled) Release(order);
            }
        }

        private static void Release(Order order)
        {
            order.Owner.Move(order.HeldCurrency, order.Held, -order.Held);
            order.Held = 0;
        }

        /// <summary>The order with this id, or null.</summary>
        public Order Find(long id)
        {
            lock (Sync) return orders.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>The owner's orders in a market (or, without one, in every market), newest first.</summary>
        public List<Order> Orders(Account owner, string baseCurrency = null, string quoteCurrency = null)
        {
            lock (Sync)
                return orders.Where(o => o.Owner == owner && (baseCurrency == null || (o.Base == baseCurrency && o.Quote == quoteCurrency)))
                    .OrderByDescending(o => o.Id).ToList();
        }

        /// <summary>Cancels the owner's open order, freeing what it still holds.</summary>
        public Order Cancel(Account owner, long id)
        {
            lock (Sync)
            {
                var order = orders.FirstOrDefault(o => o.Id == id && o.Owner == owner) ?? throw new ExchangeError(ErrorKind.UnknownOrder);
                if (!order.IsActive) throw new ExchangeError(ErrorKind.OrderClosed);
                Release(order);
                order.State = OrderState.Cancelled;
                return order;
            }
        }

        /// <summary>Resting amounts summed by price: bids high to low, asks low to high, size levels each (0: all).</summary>
        public (List<Level> Bids, List<Level> Asks) Depth(string baseCurrency, string quoteCurrency, int size = 0)
        {
            lock (Sync)
            {
                List<Level> Side(Side side) => orders
                    .Where(o => o.IsActive && o.Base == baseCurrency && o.Quote == quoteCurrency && o.Side == side)
                    .GroupBy(o => o.Price).Select(g => new Level(g.Key, g.Sum(o => o.Remaining)))
                    .OrderBy(l => side == ExchangeStub.Side.Buy ? -l.Price : l.Price)
                    .Take(size > 0 ? size : int.MaxValue).ToList();
                return (Side(ExchangeStub.Side.Buy), Side(ExchangeStub.Side.Sell));
            }
        }

        /// <summary>The trades of a market, oldest first.</summary>
        public List<Trade> Trades(string baseCurrency, string quoteCurrency)
        {
            lock (Sync) return trades.Where(t => t.Base == baseCurrency && t.Quote == quoteCurrency).ToList();
        }

        /// <summary>Best bid and ask with their amounts, last price, and high, low and volume of the last 24 hours.</summary>
        public Ticker Ticker(string baseCurrency, string quoteCurrency)
        {
            var (bids, asks) = Depth(baseCurrency, quoteCurrency, 1);
            var all = Trades(baseCurrency, quoteCurrency);
            var day = all.Where(t => t.Time > DateTime.UtcNow.AddDays(-1)).ToList();
            return new Ticker(bids.FirstOrDefault()?.Price ?? 0, bids.FirstOrDefault()?.Amount ?? 0,
                asks.FirstOrDefault()?.Price ?? 0, asks.FirstOrDefault()?.Amount ?? 0, all.LastOrDefault()?.Price ?? 0,
                day.Count > 0 ? day.Max(t => t.Price) : 0, day.Count > 0 ? day.Min(t => t.Price) : 0, day.Sum(t => t.Amount));
        }

        /// <summary>The trades bucketed by period, oldest first, the last limit buckets (0: all).</summary>
        public List<Candle> Candles(string baseCurrency, string quoteCurrency, TimeSpan period, int limit = 0)
        {
            var candles = Trades(baseCurrency, quoteCurrency)
                .GroupBy(t => new DateTime(t.Time.Ticks - t.Time.Ticks % period.Ticks, DateTimeKind.Utc))
                .Select(g => new Candle(g.Key, g.First().Price, g.Max(t => t.Price), g.Min(t => t.Price), g.Last().Price,
                    g.Sum(t => t.Amount), g.Sum(t => t.Amount * t.Price)))
                .ToList();
            return candles.Skip(limit > 0 ? Math.Max(0, candles.Count - limit) : 0).ToList();
        }
    }

    /// <summary>Market names: a separator, or a known quote currency at the end of the name.</summary>
    public static class Markets
    {
        private static readonly string[] Quotes =
            { "USDT", "USDC", "TUSD", "PAX", "CNYT", "BTC", "ETH", "BNB", "USD", "EUR", "CNY", "KRW", "THB", "QC", "HT", "OKB", "EOS", "TRX", "BIX", "ZB" };

        public static (string Base, string Quote) Split(string symbol)
        {
            symbol = symbol.ToUpperInvariant();
            var separator = symbol.IndexOfAny(new[] { '_', '-', '/' });
            if (separator > 0) return (symbol[..separator], symbol[(separator + 1)..]);
            var quote = Quotes.FirstOrDefault(q => symbol.Length > q.Length && symbol.EndsWith(q)) ?? "";
            return (symbol[..^quote.Length], quote);
        }
    }

    /// <summary>Request and reply helpers for the exchange files.</summary>
    public static class Http
    {
        /// <summary>Query, form body and top-level JSON body fields together, as text.</summary>
        public static async Task<Dictionary<string, string>> Params(HttpRequest request)
        {
            var values = request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
            if (request.HasFormContentType)
                foreach (var field in await request.ReadFormAsync()) values[field.Key] = field.Value.ToString();
            else if (request.ContentType?.Contains("json") == true || request.ContentLength > 0)
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                if (body.TrimStart().StartsWith("{"))
                    foreach (var field in JsonDocument.Parse(body).RootElement.EnumerateObject())
                        values[field.Name] = field.Value.ValueKind == JsonValueKind.String ? field.Value.GetString() : field.Value.GetRawText();
            }
            return values;
        }

        public static decimal Dec(string text) =>
            decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        /// <summary>A decimal without trailing zeros, as text.</summary>
        public static string Num(decimal value) => (value / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);

        public static long Ms(DateTime time) => new DateTimeOffset(time).ToUnixTimeMilliseconds();

        public static long Sec(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

        public static IResult Json(object value, int status = 200) =>
            Results.Text(JsonSerializer.Serialize(value), "application/json", null, status);
    }
}
