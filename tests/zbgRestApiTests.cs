/*
 * Runs the ZBG REST wrapper, with underscore symbols, through an order cycle and its error cases.
 * The later checks in the first test rest on the three orders placed at its start, and on the
 * cancels coming before the last order lookup and the balance read. The second test expects "-1",
 * null or "false", with the exchange's quoted error code in the cancel error.
 */
using Xunit;

namespace Tests
{
    public class zbgRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("zbgRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            Assert.Equal(("1", "100", "2", "0.5"), (resting.status, resting.price, resting.amount, resting.deal_amount));
            // avg_price is compared as a decimal, so any string form of 100 passes.
            Assert.Equal(100m, decimal.Parse(resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            var orders = api.manager.orderlist("ltc_usdt", "1", "", "10");
            // The three orders come back newest first: the open bid "0", the filled buy "2" and
            // the part-filled sell "1".
            Assert.Equal(new[] { (bid.data, "0"), (buy.data, "2"), (sell.data, "1") }, orders.ConvertAll(o => (o.order_id, o.status)));

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);
            // The sell is looked up only after its cancel, so it reads "-1". With both resting
            // orders gone, the balance check that follows finds nothing held.
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1M", "10"));
            // The only trade so far is 0.5 at 100, so the one candle opens and closes at 100 with
            // amount 0.5.
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("zbgRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1").status);

            var api = StandIn.Connect("zbgRestApi");
            Assert.Equal("-1", api.trade("eth_usdt", "sell", "10", "5000").status);
            Assert.Null(api.orderinfo("eth_usdt", "E999999"));
            var cancel = api.cancel_order("eth_usdt", "E999999");
            Assert.Equal("false", cancel.result);
            // The unknown id gives "false", and the error text must contain the exchange's code in
            // double quotes.
            Assert.Contains("\"3009\"", cancel.error);
        }
    }
}
