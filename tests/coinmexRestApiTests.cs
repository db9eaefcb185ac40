/*
 * Checks the CoinMex connector on ltc_usdt. Orders are matched and then read back through depth,
 * ticker, orderinfo, the order list, the balances and the candles. The test also relies on the
 * book being cached for a time after it is read. Errors must give "-1" or "false" with text that
 * holds CoinMex's message.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class coinmexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("coinmexRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // The sell keeps its placed amount of 2 and shows 0.5 dealt at 100, in state "1".
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);
            var orders = api.manager.orderlist("ltc_usdt", "", "", "10");
            // The list holds all three orders newest first, the filled buy among them.
            Assert.Equal(new[] { (bid.data, "0"), (buy.data, "2"), (sell.data, "1") }, orders.Select(o => (o.order_id, o.status)));

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);
            // The book read above is served from the cache for ten seconds.
            Assert.Equal(90m, api.depth("ltc_usdt", "5").bids[0].price);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), balances.Where(b => b.symbol == "LTC").Select(b => (b.balance, b.frozen)).Single());
            Assert.Equal((1000000m, 0m), balances.Where(b => b.symbol == "USDT").Select(b => (b.balance, b.frozen)).Single());

            // A one-minute candle starts within the last minute or two.
            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1min", "10"));
            // A single fill at 100 puts open, close, high and low all at 100.
            Assert.Equal((100m, 100m, 100m, 100m), (candle.open, candle.close, candle.high, candle.low));
            // candle.id is taken here as Unix milliseconds, so 120000 is two minutes.
            Assert.InRange(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - candle.id, 0, 120000);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("coinmexRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal("-1", unknownKey.status);
            Assert.Contains("Invalid API Key", unknownKey.data);

            var api = StandIn.Connect("coinmexRestApi");
            var tooMuch = api.trade("eth_usdt", "sell", "10", "5000");
            Assert.Equal("-1", tooMuch.status);
            Assert.Contains("Insufficient balance", tooMuch.data);
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            var cancel = api.cancel_order("eth_usdt", "999999");
            Assert.Equal("false", cancel.result);
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with "Order not found" in the text.
            Assert.Contains("Order not found", cancel.error);
        }
    }
}
