/*
 * Runs the OCX REST wrapper, with lowercase joined symbols, through one order cycle and its error
 * cases. The first test ends by filling a second market with five levels on each side, to check
 * that the ticker picks the best prices. The second test expects the exchange's exact error texts,
 * and null for an unknown order and for a market where the test placed no orders.
 */
using Xunit;

namespace Tests
{
    public class ocxRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("ocxRestApi");
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("ltcusdt", "buy", "90", "1").status);

            var depth = api.depth("ltcusdt", "5");
            Assert.Equal((90m, 1m, 100m, 1.5m), (depth.bids[0].price, depth.bids[0].amount, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltcusdt", sell.data);
            // The sell of 2 at 100 was hit by the 0.5 buy, so it is part-filled ("1") at an
            // average of 100.
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltcusdt", buy.data).status);

            var cancel = api.cancel_order("ltcusdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("ltcusdt", sell.data).status);

            // The ticker reads the best level of each side.
            for (var i = 0; i < 5; i++)
            {
                // Sells go in at 50 to 54 and bids at 40 down to 36, so the best ask is 50 and the
                // best bid is 40, one unit each.
                api.trade("ethusdt", "sell", (50 + i).ToString(), "1");
                api.trade("ethusdt", "buy", (40 - i).ToString(), "1");
            }
            var ticker = api.ticker("ethusdt");
            Assert.Equal((40d, 1d, 50d, 1d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("ocxRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1");
            Assert.Equal(("-1", "The access key does not exist."), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("ocxRestApi");
            // cancel_order is called twice, once to read result and once to read error, with the
            // same unknown id both times.
            Assert.Equal(("false", "Order not found"), (api.cancel_order("ethusdt", "999999").result, api.cancel_order("ethusdt", "999999").error));
            Assert.Null(api.orderinfo("ethusdt", "999999"));
            Assert.Null(api.ticker("btcusdt"));
        }
    }
}
