/*
 * Each test drives the Ttexx connector, built by StandIn.Connect, through matching, depth, ticker,
 * order lookup and cancels on ltc_usdt. The error test covers an unknown key, insufficient balance
 * and unknown order ids.
 */
using Xunit;

namespace Tests
{
    public class TtexxTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("Ttexx");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            // The bid at 90 stays below the resting ask of 100 and never fills.
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (Assert.Single(depth.bids).price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (Assert.Single(depth.asks).price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            // The ticker gives the best bid of 90 and the best ask of 100, the same levels the
            // depth call just showed.
            Assert.Equal((90d, 100d), (ticker.buy, ticker.sell));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // Status "1" marks the partly filled sell: 0.5 of 2 dealt at 100.
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);
            // An open order with no fills reports status "0".
            Assert.Equal("0", api.orderinfo("ltc_usdt", bid.data).status);

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // A cancelled order is still found and reports "-1".
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("Ttexx", "no-such-key").trade("eth_btc", "sell", "0.1", "1");
            // For an unknown key, data holds the exchange's numeric code "2001", not a message.
            Assert.Equal(("-1", "2001"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("Ttexx");
            // For insufficient balance, the code "10010" comes back as the status.
            Assert.Equal("10010", api.trade("eth_btc", "sell", "0.1", "5000").status);
            Assert.Null(api.orderinfo("eth_btc", "999999"));
            var cancel = api.cancel_order("eth_btc", "999999");
            // A failed cancel puts the exchange's message in error.
            Assert.Equal(("false", "订单不存在"), (cancel.result, cancel.error));
        }
    }
}
