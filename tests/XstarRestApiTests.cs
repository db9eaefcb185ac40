/*
 * Checks the Xstar connector against a live order book on USDT_LTC. Orders placed through trade
 * are read back through depth and ticker and then removed with cancel_order. Exchange refusals
 * must come back as a status of "-1", or as a result of "false" with the exchange's message.
 */
using Xunit;

namespace Tests
{
    public class XstarRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("XstarRestApi");
            // The sell of 2 at 100 rests, so the buy of 0.5 at 101 crosses and fills at 100. That
            // leaves 1.5 asked at 100, and the bid at 90 does not cross and rests.
            var sell = api.trade("USDT_LTC", "sell", "100", "2");
            var buy = api.trade("USDT_LTC", "buy", "101", "0.5");
            var bid = api.trade("USDT_LTC", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));
            // The ticker reads the best level of each side.
            for (var i = 1; i <= 4; i++)
            {
                // Worse levels are added on each side: asks at 101 to 104 and bids at 89 to 86,
                // each of 1. The best level must now be picked out of several rather than being
                // the only one.
                api.trade("USDT_LTC", "sell", (100 + i).ToString(), "1");
                api.trade("USDT_LTC", "buy", (90 - i).ToString(), "1");
            }

            var depth = api.depth("USDT_LTC", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("USDT_LTC");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var cancel = api.cancel_order("USDT_LTC", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("USDT_LTC", bid.data).result);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            // Only the status is checked for a connection made with "no-such-key".
            Assert.Equal("-1", StandIn.Connect("XstarRestApi", "no-such-key").trade("BTC_ETH", "sell", "0.1", "1").status);

            var api = StandIn.Connect("XstarRestApi");
            var tooMuch = api.trade("BTC_ETH", "sell", "0.1", "5000");
            Assert.Equal(("-1", "insufficient balance"), (tooMuch.status, tooMuch.data));
            var cancel = api.cancel_order("BTC_ETH", "999999");
            Assert.Equal(("false", "order not found"), (cancel.result, cancel.error));
            // An unknown market gives no ticker at all rather than a failure result.
            Assert.Null(api.ticker("USDT_BTC"));
        }
    }
}
