/*
 * Each test drives the Gateio connector, built by StandIn.Connect, through order matching, depth,
 * ticker, order lookup, cancel, balances and one candle. The error test checks that exchange error
 * texts come back as failure results. Each step reads the state that the earlier orders left.
 */
using Xunit;

namespace Tests
{
    public class GateioTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("Gateio");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            // Assert.Single also proves the book holds just one ask level after the partial fill.
            Assert.Equal((100m, 1.5m), (Assert.Single(depth.asks).price, depth.asks[0].amount));

            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // Unlike several other connectors, a partly filled order reports status "0" here. It
            // still shows 0.5 dealt at an average of 100.
            Assert.Equal(("0", "100", "2", "0.5", "100"), (resting.status, resting.price, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The open bid of 1 at 90 keeps 90 USDT frozen out of 1000000.
            Assert.Equal((1000000m - 90m, 90m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1min", "10"));
            // The single fill of 0.5 at 100 makes one candle. Here vol and amount both read 0.5,
            // the base amount.
            Assert.Equal((100m, 100m, 0.5m, 0.5m), (candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("Gateio", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "Error: invalid key or sign"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("Gateio");
            var low = api.trade("eth_usdt", "sell", "10", "5000");
            Assert.Equal(("-1", "Error: your balance is low"), (low.status, low.data));
            // The side "bye" is not a valid side, so the trade fails with "-1" and no order is
            // placed.
            Assert.Equal("-1", api.trade("eth_usdt", "bye", "10", "1").status);
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            var cancel = api.cancel_order("eth_usdt", "999999");
            // A failed cancel carries the exchange's message in error.
            Assert.Equal(("false", "Error: invalid order id or order is already closed"), (cancel.result, cancel.error));
        }
    }
}
