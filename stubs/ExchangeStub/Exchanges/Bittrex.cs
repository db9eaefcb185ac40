// The stand-in for the exchanges' servers: Bittrex (bittrex.com, API v1.1), the endpoints that
// PrileDor.Component.Restapi.Bittrex.BittrexRestApi calls for the connector, the API key read from
// the apikey query parameter. Markets are named QUOTE-BASE (USDT-LTC), order ids are uuids.
namespace ExchangeStub.Exchanges
{
    public static class Bittrex
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app)
        {
            const string host = "bittrex.com";
            app.MapGet("/api/v1.1/public/getorderbook", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var (baseCurrency, quote) = Market(p["market"]);
                var (bids, asks) = exchange.Depth(baseCurrency, quote);
                object Levels(List<Level> levels) => levels.Select(l => new { Quantity = l.Amount, Rate = l.Price });
                return Reply(new { buy = Levels(bids), sell = Levels(asks) });
            }).RequireHost(host);
            // Only the apikey parameter is checked on account and market calls; no apisign header
            // is verified here, unlike Bittrex, which requires an HMAC-SHA512 signature of the
            // request URI.
            app.MapGet("/api/v1.1/market/buylimit", (HttpRequest request) => Place(request, Side.Buy)).RequireHost(host);
            app.MapGet("/api/v1.1/market/selllimit", (HttpRequest request) => Place(request, Side.Sell)).RequireHost(host);
            app.MapGet("/api/v1.1/market/cancel", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return Error("APIKEY_INVALID");
                try
                {
                    exchange.Cancel(account, Id(p.GetValueOrDefault("uuid")));
                    return Reply(null);
                }
                catch (ExchangeError error)
                {
                    return Error(error.Kind == ErrorKind.OrderClosed ? "ORDER_NOT_OPEN" : "INVALID_ORDER");
                }
            }).RequireHost(host);
            app.MapGet("/api/v1.1/account/getorder", async (HttpRequest request) =>
            {
                var p = await Http.Params(request);
                var account = Accounts.Find(p.GetValueOrDefault("apikey"));
                if (account == null) return Error("APIKEY_INVALID");
                var order = exchange.Find(Id(p.GetValueOrDefault("uuid")));
                if (order == null || order.Owner != account) return Error("INVALID_ORDER");
                return Reply(new
                {
                    AccountId = (string)null, OrderUuid = Uuid(order.Id), Exchange = order.Quote + "-" + order.Base,
                    Type = order.Side == Side.Buy ? "LIMIT_BUY" : "LIMIT_SELL", Quantity = order.Amount, QuantityRemaining = order.Remaining,
                    Limit = order.Price, Price = order.FilledQuote, PricePerUnit = order.Filled == 0 ? (decimal?)null : order.AveragePrice,
                    Opened = order.Created.ToString("yyyy-MM-ddTHH:mm:ss.fff"), IsOpen = order.IsActive,
                    CancelInitiated = order.State == OrderState.Cancelled, ImmediateOrCancel = false, IsConditional = false, Condition = "NONE",
                });
            }).RequireHost(host);
        }

        private static async Task<IResult> Place(HttpRequest request, Side side)
        {
            var p = await Http.Params(request);
            var account = Accounts.Find(p.GetValueOrDefault("apikey"));
            if (account == null) return Error("APIKEY_INVALID");
            var (baseCurrency, quote) = Market(p.GetValueOrDefault("market") ?? "");
            try
            {
                var order = exchange.Place(account, baseCurrency, quote, side, Http.Dec(p.GetValueOrDefault("rate")), Http.Dec(p.GetValueOrDefault("quantity")));
                return Reply(new { uuid = Uuid(order.Id) });
            }
            catch (ExchangeError error)
            {
                return Error(error.Kind == ErrorKind.InsufficientBalance ? "INSUFFICIENT_FUNDS" : "QUANTITY_INVALID");
            }
        }

        /// <summary>QUOTE-BASE, as Bittrex names its markets.</summary>
        private static (string Base, string Quote) Market(string market)
        {
            var (quote, baseCurrency) = Markets.Split(market);
            return (baseCurrency, quote);
        }

        /// <summary>
        /// Uuids here are built from the numeric order id, zero-padded to 12 digits, and Id reads
        /// the last group back: id 42 gives a uuid ending in 000000000042, which parses back to 42;
        /// a uuid that does not parse gives 0.
        /// </summary>
        private static string Uuid(long id) => "00000000-0000-4000-8000-" + id.ToString("D12");

        private static long Id(string uuid) => long.TryParse(uuid?.Split('-').Last(), out var id) ? id : 0;

        private static IResult Reply(object result) => Http.Json(new { success = true, message = "", result });

        private static IResult Error(string message) => Http.Json(new { success = false, message, result = (object)null });
    }
}
