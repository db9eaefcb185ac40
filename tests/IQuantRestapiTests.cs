/*
 * Each test runs the IQuantRestapi connector, built by StandIn.Connect, through a partial fill,
 * ticker and depth reads, order lookup and cancel. The error test covers an unknown key,
 * insufficient balance, a repeated cancel and an unknown order id.
 */
using Xunit;

namespace Tests
{
    public class IQuantRestapiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("IQuantRestapi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            // The bid at 90 is never cancelled. It is what gives the ticker and the depth their
            // best bid.
            Assert.Equal("0", api.trade("ltc_usdt", "buy", "90", "1").status);

            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // Status "1" marks a partial fill: 0.5 dealt of 2.
            Assert.Equal(("1", "0.5", "2"), (resting.status, resting.deal_amount, resting.amount));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            Assert.Equal("true", api.cancel_order("ltc_usdt", sell.data).result);
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("IQuantRestapi", "no-such-key").trade("eth_usdt", "sell", "10", "1").status);
            var api = StandIn.Connect("IQuantRestapi");
            Assert.Equal("余额不足", api.trade("eth_usdt", "sell", "10", "5000").data);
            var sell = api.trade("eth_usdt", "sell", "10", "1");
            api.cancel_order("eth_usdt", sell.data);
            // The first cancel succeeds. Each cancel_order call inside the tuple is a separate
            // request on the already cancelled order, and each one fails.
            Assert.Equal(("false", "该申报单已撤销"), (api.cancel_order("eth_usdt", sell.data).result, api.cancel_order("eth_usdt", sell.data).error));
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
        }
    }
}
