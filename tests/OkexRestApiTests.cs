/*
 * Each test runs the OkexRestApi connector, built by StandIn.Connect, through matching, depth, a
 * repeated ticker read, order lookup, cancels, balances and a one-minute candle. The error test
 * shows that an exchange code can be passed through as both the status and the data of a failed
 * trade.
 */
using Xunit;

namespace Tests
{
    public class OkexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("OkexRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            // The bid at 99 stays below the resting ask at 100, so it stays open.
            var bid = api.trade("ltc_usdt", "buy", "99", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((99m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((99d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var cached = api.ticker("ltc_usdt"); // within 10 seconds: from the Redis cache
            Assert.Equal((99d, 100d), (cached.buy, cached.sell));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // Status "1" marks a partial fill: 0.5 of 2 dealt at 100.
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // A cancelled order is still found and reports "-1".
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal(10000m, balances.Find(b => b.symbol == "LTC").balance);
            // Both open orders are cancelled and the only fill was between this account's own
            // orders, so the totals are unchanged.
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "USDT").balance);

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1min", "10"));
            // The one fill of 0.5 at 100 makes one candle that opens and closes at 100.
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("OkexRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1").status);

            var api = StandIn.Connect("OkexRestApi");
            var rejected = api.trade("eth_usdt", "sell", "10", "5000");
            // For insufficient balance the code "10010" fills both status and data.
            Assert.Equal(("10010", "10010"), (rejected.status, rejected.data));
            // The side "stop" is not accepted, and the trade fails with "-1".
            Assert.Equal("-1", api.trade("eth_usdt", "stop", "10", "1").status);
            // An unknown order id gives null.
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
        }
    }
}
