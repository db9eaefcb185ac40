/*
 * Checks the BigoneRestApi connector on dash-separated pairs. Two crossing orders plus four more
 * price levels per side build a book, and its depth, ticker and order status are compared with the
 * expected match. A second cancel of the same order must fail. The error test checks the status
 * and message text returned for a bad key, a short balance and an unknown order.
 */
using Xunit;

namespace Tests
{
    public class BigoneRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BigoneRestApi");
            var sell = api.trade("LTC-USDT", "sell", "100", "2");
            var buy = api.trade("LTC-USDT", "buy", "101", "0.5");
            // The 0.5 buy at 101 fills against the sell at 100, leaving 1.5 asked at 100.
            Assert.Equal(("0", "0"), (sell.status, buy.status));
            // Four more levels on each side: the ticker reads the best level of the book.
            for (var i = 1; i <= 4; i++)
            {
                Assert.Equal("0", api.trade("LTC-USDT", "sell", (100 + i).ToString(), "1").status);
                Assert.Equal("0", api.trade("LTC-USDT", "buy", (95 + i).ToString(), "1").status);
            }
            // The extra 2 at 95 makes the fifth bid level distinguishable, since every other added
            // level holds 1.
            Assert.Equal("0", api.trade("LTC-USDT", "buy", "95", "2").status);

            var depth = api.depth("LTC-USDT", "5");
            // A depth of "5" returns exactly five levels per side, bids from the highest price
            // down and asks from the lowest up.
            Assert.Equal(new[] { 99m, 98m, 97m, 96m, 95m }, depth.bids.ConvertAll(l => l.price));
            Assert.Equal(new[] { 100m, 101m, 102m, 103m, 104m }, depth.asks.ConvertAll(l => l.price));
            Assert.Equal((1.5m, 2m), (depth.asks[0].amount, depth.bids[4].amount));

            var ticker = api.ticker("LTC-USDT");
            Assert.Equal((99d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            Assert.Equal("2", api.orderinfo("LTC-USDT", buy.data).status);

            var cancel = api.cancel_order("LTC-USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            var again = api.cancel_order("LTC-USDT", sell.data);
            // An order cancelled once cannot be cancelled again, and the failure carries the
            // exchange's message.
            Assert.Equal(("false", "Order not found or already closed"), (again.result, again.error));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("BigoneRestApi", "no-such-key").trade("ETH-USDT", "sell", "10", "1");
            Assert.Equal(("-1", "Unauthorized"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("BigoneRestApi");
            var low = api.trade("ETH-USDT", "sell", "10", "5000");
            // A short balance gives "10010" with the exchange's message in data.
            Assert.Equal(("10010", "Insufficient balance"), (low.status, low.data));
            Assert.Equal("-1", api.trade("ETH-USDT", "stop", "10", "1").status);
            // BTC-USDT is never traded in this test, and its ticker comes back null.
            Assert.Null(api.ticker("BTC-USDT"));
            var cancel = api.cancel_order("ETH-USDT", "999999");
            Assert.Equal(("false", "Order not found or already closed"), (cancel.result, cancel.error));
        }
    }
}
