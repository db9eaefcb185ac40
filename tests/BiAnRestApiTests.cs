/*
 * Checks the BiAnRestApi connector end to end on one account. A sell, a crossing buy and a resting
 * bid are placed, then depth, ticker, order status, cancels, balances and candles are read back
 * and compared with what matching those orders gives. A second test checks how exchange errors
 * come back. Each test connects afresh, and the calls within a test must run in order because
 * every read depends on the trades placed before it.
 */
using Xunit;

namespace Tests
{
    public class BiAnRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BiAnRestApi");
            var sell = api.trade("LTCUSDT", "sell", "100", "2");
            // The buy at 101 crosses the resting sell at 100 and fills 0.5 at the sell's price,
            // leaving 1.5 of the sell on the book.
            var buy = api.trade("LTCUSDT", "buy", "101", "0.5");
            var bid = api.trade("LTCUSDT", "buy", "99", "1");
            // Status "0" marks an accepted order, whether it filled or rested.
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTCUSDT", "5");
            Assert.Equal((99m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTCUSDT"); // within 10 seconds of depth, each from its own cache entry
            Assert.Equal((99d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTCUSDT", sell.data);
            // BiAn status "1" is partly filled: 0.5 of 2 dealt at an average of 100.
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTCUSDT", buy.data).status);

            var cancel = api.cancel_order("LTCUSDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("LTCUSDT", sell.data).status);
            Assert.Equal("true", api.cancel_order("LTCUSDT", bid.data).result);

            var balances = api.get_balance();
            // Both sides of the 0.5 trade belong to the same account, so once every open order is
            // cancelled LTC and USDT are back at their start with nothing frozen.
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "USDT").balance);

            var candle = Assert.Single(api.get_lineinfo("LTCUSDT", "1min", "10"));
            // The one trade gives one minute candle: 0.5 LTC at 100, so amount is 0.5 × 100 = 50.
            Assert.Equal((100m, 100m, 0.5m, 50m), (candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("BiAnRestApi", "no-such-key").trade("ETHUSDT", "sell", "10", "1");
            // An unknown key gives the generic failure status "-1".
            Assert.Equal("-1", unknownKey.status);

            var api = StandIn.Connect("BiAnRestApi");
            // Selling more than the account holds gives status "10010", which is kept apart from
            // "-1".
            Assert.Equal("10010", api.trade("ETHUSDT", "sell", "10", "5000").status);
            // A side other than buy or sell is refused with "-1".
            Assert.Equal("-1", api.trade("ETHUSDT", "stop", "10", "1").status);
            Assert.Null(api.orderinfo("ETHUSDT", "999999"));
            var cancel = api.cancel_order("ETHUSDT", "999999");
            Assert.Equal(("false", "Unknown order sent."), (cancel.result, cancel.error));
        }
    }
}
