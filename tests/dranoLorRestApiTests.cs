/*
 * Checks the DranoLor connector on ltc_usdt. An empty market first gives no book, and orders
 * placed afterwards are read back through ticker, depth and orderinfo. The balances must show the
 * funds still held by an order left open. Errors must give "-1" or "false" with the exchange's
 * message.
 */
using Xunit;

namespace Tests
{
    public class dranoLorRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("dranoLorRestApi");
            // No order yet: the exchange answers that it knows no such market, and that answer is not cached.
            Assert.Null(api.depth("ltc_usdt", "5"));
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("ltc_usdt", "buy", "90", "1").status);

            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 100d), (ticker.buy, ticker.sell));
            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // The sell, with 0.5 of 2 done at 100, reads as "1".
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            Assert.Equal("true", api.cancel_order("ltc_usdt", sell.data).result);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // Only the sell was cancelled, so the bid of 1 at 90 still holds 90 USDT frozen. That
            // leaves 1000000 − 90 = 999910 free.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("dranoLorRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "api_key error"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("dranoLorRestApi");
            var sell = api.trade("eth_usdt", "sell", "10", "1");
            api.cancel_order("eth_usdt", sell.data);
            // Cancelling the same order a second time must fail, since the first cancel already
            // ended it.
            var cancel = api.cancel_order("eth_usdt", sell.data);
            Assert.Equal(("false", "order already finished"), (cancel.result, cancel.error));
            // An order id the exchange does not know gives no result at all.
            Assert.Null(api.orderinfo("eth_usdt", "1"));
        }
    }
}
