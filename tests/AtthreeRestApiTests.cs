using Xunit;

namespace Tests
{
    public class AtthreeRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("AtthreeRestApi");
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            // The buy at 101 crosses the resting sell at 100, so it fills 0.5 at 100. That leaves
            // 1.5 of the sell open and makes a single trade of 0.5 * 100 = 50.
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("ltcusdt", "buy", "90", "1").status);

            var ticker = api.ticker("ltcusdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltcusdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltcusdt", sell.data);
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltcusdt", buy.data).status);

            Assert.Equal("true", api.cancel_order("ltcusdt", sell.data).result);
            Assert.Equal("-1", api.orderinfo("ltcusdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // Both sides of the trade belong to the same account, so LTC and USDT each net to
            // zero. The 90 is the USDT held by the resting buy of 1 at 90.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));

            // An hourly candle starts on the hour.
            var candle = Assert.Single(api.get_lineinfo("ltcusdt", "60", "10"));
            // The one trade gives open and close of 100, an amount of 0.5 and a volume of 0.5 *
            // 100 = 50.
            Assert.Equal((100m, 100m, 0.5m, 50m, 0L), (candle.open, candle.close, candle.amount, candle.vol, candle.id % 3600));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("AtthreeRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1").status);
            var api = StandIn.Connect("AtthreeRestApi");
            // The same oversized sell is sent twice, once to read the status and once to read the
            // message.
            Assert.Equal(("-1", "余额不足"), (api.trade("ethusdt", "sell", "10", "5000").status, api.trade("ethusdt", "sell", "10", "5000").data));
            Assert.Equal("false", api.cancel_order("ethusdt", "999999").result);
            Assert.Null(api.orderinfo("ethusdt", "999999"));
        }
    }
}
