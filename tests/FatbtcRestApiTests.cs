/*
 * Each test runs the FatbtcRestApi connector, built by StandIn.Connect, through matching, book
 * reads, order lookup, order listing, cancels and balances. The error test checks that exchange
 * error codes come back as "-1" results. The pair names have no separator, and each step relies on
 * the orders left by the steps before it.
 */
using Xunit;

namespace Tests
{
    public class FatbtcRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("FatbtcRestApi");
            // The sell of 2 at 100 rests. The buy at 101 fills 0.5 of it at 100, and the bid at 90
            // stays open below the ask.
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            var bid = api.trade("ltcusdt", "buy", "90", "1");
            Assert.Equal("0", bid.status);

            var ticker = api.ticker("ltcusdt");
            // The ask amount 1.5 is what remains of the sell after the 0.5 fill.
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltcusdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            // A second fill of the resting sell; an order with fills reports status "1", one without "0".
            Assert.Equal("0", api.trade("ltcusdt", "buy", "100", "0.25").status);
            var resting = api.orderinfo("ltcusdt", sell.data);
            // Two fills of 0.5 and 0.25 give 0.75 dealt. Both fills are at 100, so the average is
            // 100.
            Assert.Equal(("0.75", "100", "1"), (resting.deal_amount, resting.avg_price, resting.status));
            var filled = api.orderinfo("ltcusdt", buy.data);
            // A filled buy reports the fill price 100 as its price, not its limit of 101.
            Assert.Equal(("100", "0.5"), (filled.price, filled.amount));
            var open = api.orderinfo("ltcusdt", bid.data);
            Assert.Equal(("0", "0"), (open.status, open.deal_amount));

            // This listing returns all four orders placed so far, including the two fully filled
            // buys.
            var orders = api.manager.orderlist("ltcusdt", "", "1", "10");
            Assert.Equal(4, orders.Count);
            var listed = orders.Find(o => o.order_id == sell.data);
            Assert.Equal(("1", "0.75", "100"), (listed.status, listed.deal_amount, listed.price));

            Assert.Equal("true", api.cancel_order("ltcusdt", sell.data).result);
            var again = api.cancel_order("ltcusdt", sell.data);
            // Cancelling an order that is already cancelled fails, and the exchange's code string
            // comes back in error.
            Assert.Equal(("false", "ORDER_IS_DONE_OR_CANCELED"), (again.result, again.error));

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // USDT has 90 frozen, which is the open bid of 1 at 90. The fills between this
            // account's own orders leave the totals unchanged.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("FatbtcRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1");
            Assert.Equal(("-1", "ILLEGAL_API_KEY"), (unknownKey.status, unknownKey.data));
            // Each line uses a fresh connector. The error code string arrives in data.
            Assert.Equal("NO_SUFFICIENT_FUNDS", StandIn.Connect("FatbtcRestApi").trade("ethusdt", "sell", "10", "5000").data);
            // The side "bogus" is not recognised, and the trade fails with "-1".
            Assert.Equal("-1", StandIn.Connect("FatbtcRestApi").trade("ethusdt", "bogus", "10", "1").status);
            Assert.Null(StandIn.Connect("FatbtcRestApi").orderinfo("ethusdt", "999999"));
        }
    }
}
