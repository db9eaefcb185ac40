/*
 * Checks the CoinEXRestApi connector. A sell, a crossing buy and a resting bid are read back
 * through ticker, depth and order details. The sell is cancelled while the bid stays open, and
 * then balances and a minute candle are compared. The error test checks a bad key, a short balance
 * and an unknown order.
 */
using Xunit;

namespace Tests
{
    public class CoinEXRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("CoinEXRestApi");
            var sell = api.trade("LTCUSDT", "sell", "100", "2");
            var buy = api.trade("LTCUSDT", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("LTCUSDT", "buy", "90", "1").status);

            var ticker = api.ticker("LTCUSDT");
            // last is the price of the one trade, 100.
            Assert.Equal((90d, 1d, 100d, 1.5d, 100d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount, ticker.last));
            var depth = api.depth("LTCUSDT", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("LTCUSDT", sell.data);
            // The sell is partly filled ("1") with 0.5 dealt. Its price is the order's own 100,
            // the same as its average fill.
            Assert.Equal(("1", "0.5", "100", "100"), (resting.status, resting.deal_amount, resting.price, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTCUSDT", buy.data).status);

            var cancel = api.cancel_order("LTCUSDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTCUSDT", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The bid for 1 at 90 is never cancelled here, so 90 USDT stays frozen and off the
            // available 1000000.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("LTCUSDT", "1min", "10"));
            // amount 50 is 0.5 LTC × 100.
            Assert.Equal((100m, 100m, 0.5m, 50m), (candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("CoinEXRestApi", "no-such-key").trade("ETHUSDT", "sell", "10", "1");
            Assert.Equal(("-1", "AccessId does not exist"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("CoinEXRestApi");
            // A short balance gives "10010".
            Assert.Equal("10010", api.trade("ETHUSDT", "sell", "10", "5000").status);
            var cancel = api.cancel_order("ETHUSDT", "999999");
            Assert.Equal(("false", "Order not found"), (cancel.result, cancel.error));
            // The connector reads "Order not found" (code 600) as a filled order.
            Assert.Equal("2", api.orderinfo("ETHUSDT", "999999").status);
        }
    }
}
