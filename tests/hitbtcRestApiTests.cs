/*
 * Runs the hitbtc REST wrapper from StandIn.Connect through one order cycle and through its error
 * paths. In the first test each step builds on the earlier ones: the placed orders feed the depth,
 * ticker, order detail, order list, cancel, balance and candle checks, so their order matters. The
 * second test expects "-1", null or "false", along with the exchange's message, for a bad key, too
 * large a sale and an unknown id.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class hitbtcRestApiTests
    {
        [Fact]
        public async Task TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("hitbtcRestApi");
            var sell = api.trade("LTCUSD", "sell", "100", "2");
            // The buy at 101 crosses the ask at 100, so 0.5 fills at the resting price of 100. The
            // sell keeps 1.5 open, which is where the later 100/1.5 ask and its status "1" come
            // from.
            var buy = api.trade("LTCUSD", "buy", "101", "0.5");
            var bid = api.trade("LTCUSD", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTCUSD", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTCUSD");
            Assert.Equal((90.0, 1.0, 100.0, 1.5), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTCUSD", sell.data);
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTCUSD", buy.data).status);
            var orders = api.manager.orderlist("LTCUSD", "", "", "");
            // The list comes back newest first: the untouched bid reads "0", the filled buy "2"
            // and the part-filled sell "1".
            Assert.Equal(new[] { (bid.data, "0"), (buy.data, "2"), (sell.data, "1") }, orders.Select(o => (o.order_id, o.status)));

            var cancel = api.cancel_order("LTCUSD", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTCUSD", sell.data).status);
            Assert.Equal("true", api.cancel_order("LTCUSD", bid.data).result);

            var balances = api.get_balance();
            // Both sides of the 0.5 fill belong to this one account, so the totals end where they
            // began. With both resting orders cancelled, the second figure is 0.
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USD"));

            // One trade of 0.5 at 100 gives a single candle with all four prices at 100 and amount
            // 0.5 × 100 = 50.
            var candle = Assert.Single(api.get_lineinfo("LTCUSD", "D1", "60"));
            Assert.Equal((100m, 100m, 100m, 100m, 0.5m, 50m), (candle.open, candle.close, candle.high, candle.low, candle.vol, candle.amount));
            // One more trade in the next minute: two one-minute candles, the last one of them at 102.
            await Task.Delay(60000 - (int)(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % 60000));
            // For example, at 45000 ms past the minute the wait above is 15000 ms, so this
            // self-matched pair at 102 lands in the next minute.
            api.trade("LTCUSD", "sell", "102", "1");
            api.trade("LTCUSD", "buy", "102", "1");
            Assert.Equal(2, api.get_lineinfo("LTCUSD", "M1", "10").Count);
            Assert.Equal(102m, Assert.Single(api.get_lineinfo("LTCUSD", "M1", "1")).close);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("hitbtcRestApi", "no-such-key").trade("ETHUSD", "sell", "10", "1").status);

            var api = StandIn.Connect("hitbtcRestApi");
            var poor = api.trade("ETHUSD", "sell", "10", "5000");
            Assert.Equal("-1", poor.status);
            Assert.Contains("Insufficient funds", poor.data);
            Assert.Null(api.orderinfo("ETHUSD", "ffff"));
            var cancel = api.cancel_order("ETHUSD", "ffff");
            Assert.Equal("false", cancel.result);
            Assert.Contains("Order not found", cancel.error);
        }
    }
}
