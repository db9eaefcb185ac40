/*
 * Checks the CoinBeneRestApi connector on lower-case concatenated pairs. A sell, a crossing buy, a
 * resting bid and four further levels per side build a book, which the ticker and depth are
 * compared with. The partly filled sell is then read and cancelled. The error test checks a bad
 * key, a short balance, an unknown order and the ticker of an untraded pair.
 */
using Xunit;

namespace Tests
{
    public class CoinBeneRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("CoinBeneRestApi");
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("ltcusdt", "buy", "90", "1").status);
            // The ticker reads the best level of each side.
            for (var i = 1; i <= 4; i++)
            {
                api.trade("ltcusdt", "sell", (100 + i).ToString(), "1");
                // Sells at 101 to 104 and bids at 89 to 86, one each, all sit behind the best
                // levels at 100 and 90.
                api.trade("ltcusdt", "buy", (90 - i).ToString(), "1");
            }

            var ticker = api.ticker("ltcusdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltcusdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltcusdt", sell.data);
            // The sell is partly filled ("1"): 0.5 of 2 at an average of 100.
            Assert.Equal(("1", "0.5", "2", "100"), (resting.status, resting.deal_amount, resting.amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltcusdt", buy.data).status);

            var cancel = api.cancel_order("ltcusdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // CoinBene reports the cancelled sell as "5".
            Assert.Equal("5", api.orderinfo("ltcusdt", sell.data).status);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("CoinBeneRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1");
            Assert.Equal(("-1", "apiid not exist"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("CoinBeneRestApi");
            // A short balance gives "10010".
            Assert.Equal("10010", api.trade("ethusdt", "sell", "10", "5000").status);
            var cancel = api.cancel_order("ethusdt", "999999");
            Assert.Equal(("false", "Order does not exist"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("ethusdt", "999999"));
            // btcusdt is never traded here, and its ticker is null.
            Assert.Null(api.ticker("btcusdt"));
        }
    }
}
