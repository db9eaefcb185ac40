/*
 * Each test drives the HuobiRestApi connector, built by StandIn.Connect, through a partial fill,
 * book and ticker reads, order lookup, cancel, balances and a one-minute candle. The error test
 * shows that some failures return a numeric exchange code as the status instead of "-1".
 */
using Xunit;

namespace Tests
{
    public class HuobiRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("HuobiRestApi");
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            Assert.Equal("0", sell.status);
            Assert.Equal("0", buy.status);

            var depth = api.depth("ltcusdt", "5");
            // No bid is placed in this test, so the bid side is empty. The ticker's buy price
            // reads 0.
            Assert.Empty(depth.bids);
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));

            var ticker = api.ticker("ltcusdt");
            Assert.Equal((0d, 100d, 1.5d), (ticker.buy, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltcusdt", sell.data);
            // Status "1" marks the partly filled sell: 0.5 of 2 dealt at 100.
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltcusdt", buy.data).status);

            var cancel = api.cancel_order("ltcusdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // This connector reports a cancelled order as "5", not the "-1" that other connectors
            // give.
            Assert.Equal("5", api.orderinfo("ltcusdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal(10000m, balances.Find(b => b.symbol == "LTC").balance);
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "USDT").balance);

            var candle = Assert.Single(api.get_lineinfo("ltcusdt", "1min", "10"));
            // vol is the quote volume 100 × 0.5 = 50, and amount is the base amount 0.5.
            Assert.Equal((100m, 100m, 50m, 0.5m), (candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            // An unknown key gives status "-2" here.
            Assert.Equal("-2", StandIn.Connect("HuobiRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1").status);

            var api = StandIn.Connect("HuobiRestApi");
            // For insufficient balance the exchange's code "10010" is passed through as the
            // status.
            Assert.Equal("10010", api.trade("ethusdt", "sell", "10", "5000").status);
            Assert.Equal("-1", api.trade("ethusdt", "stop", "10", "1").status);
            Assert.Null(api.orderinfo("ethusdt", "999999"));
            var cancel = api.cancel_order("ethusdt", "999999");
            Assert.Equal(("false", "record invalid"), (cancel.result, cancel.error));
        }
    }
}
