/*
 * Checks the ZB connector on ltc_qc. Orders are matched and then read back through depth, ticker,
 * orderinfo, the balances and the candles, and afterwards cancelled. Errors give either "-1" with
 * the exchange's message or ZB's own numeric code in the status.
 */
using Xunit;

namespace Tests
{
    public class ZBRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("ZBRestApi");
            // The buy of 0.5 at 101 fills against the sell at 100, leaving 1.5 asked at 100. The
            // bids at 90 and 80 do not cross and rest.
            var sell = api.trade("ltc_qc", "sell", "100", "2");
            var buy = api.trade("ltc_qc", "buy", "101", "0.5");
            var bid = api.trade("ltc_qc", "buy", "90", "1");
            var low = api.trade("ltc_qc", "buy", "80", "1");
            Assert.Equal(("0", "0", "0", "0"), (sell.status, buy.status, bid.status, low.status));

            // Two bids rest, so a depth of "1" must cut the list down to the best one.
            Assert.Single(api.depth("ltc_qc", "1").bids);
            var depth = api.depth("ltc_qc", "5");
            Assert.Equal((90m, 1m, 80m), (depth.bids[0].price, depth.bids[0].amount, depth.bids[1].price));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_qc");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            // The connector reports a partly filled order (exchange status 3) as "0".
            var resting = api.orderinfo("ltc_qc", sell.data);
            Assert.Equal(("0", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            // The buy that filled in full reads back as "2".
            Assert.Equal("2", api.orderinfo("ltc_qc", buy.data).status);

            var cancel = api.cancel_order("ltc_qc", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal(("true", "true"), (api.cancel_order("ltc_qc", bid.data).result, api.cancel_order("ltc_qc", low.data).result));
            Assert.Equal("-1", api.orderinfo("ltc_qc", sell.data).status);

            var balances = api.get_balance();
            // With every order cancelled nothing stays frozen. Both sides of the fill were placed
            // through this one connection, so the totals end where they began.
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "QC"));

            // The single fill of 0.5 at 100 makes one candle with open and close at 100, and both
            // vol and amount are expected to be 0.5.
            var candle = Assert.Single(api.get_lineinfo("ltc_qc", "1min", "10"));
            Assert.Equal((100m, 100m, 0.5m, 0.5m), (candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("ZBRestApi", "no-such-key").trade("eth_qc", "sell", "10", "1");
            Assert.Equal(("-1", "用户不存在"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("ZBRestApi");
            // An oversized sell passes ZB's code 10010 through as the status, while an unknown
            // order type gives "-1".
            Assert.Equal("10010", api.trade("eth_qc", "sell", "10", "5000").status);
            Assert.Equal("-1", api.trade("eth_qc", "stop", "10", "1").status);
            // An unknown order id gives no result at all rather than a "-1" status.
            Assert.Null(api.orderinfo("eth_qc", "999999"));
        }
    }
}
