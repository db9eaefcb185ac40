/*
 * Checks the BitmartRestApi connector on an LTC_BTC pair with fractional prices. The usual sell,
 * crossing buy and resting bid are read back through depth, ticker, single orders and the
 * manager's order list, then balances and a daily candle are compared. It also checks that
 * HbRestApi's cached book under the same symbol name is kept apart. The error test covers a bad
 * key, a short balance, a misspelled side and an unknown order.
 */
using Xunit;

namespace Tests
{
    public class BitmartRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BitmartRestApi");
            var sell = api.trade("LTC_BTC", "sell", "0.01", "2");
            // The buy at 0.011 fills 0.5 against the sell at 0.01, at the sell's price.
            var buy = api.trade("LTC_BTC", "buy", "0.011", "0.5");
            var bid = api.trade("LTC_BTC", "buy", "0.009", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            // HbRestApi's cached book of the same symbol is not read as this exchange's.
            StandIn.Connect("HbRestApi").depth("LTC_BTC", "5");
            var depth = api.depth("LTC_BTC", "5");
            Assert.Equal((0.009m, 1m), (Assert.Single(depth.bids).price, depth.bids[0].amount));
            Assert.Equal((0.01m, 1.5m), (Assert.Single(depth.asks).price, depth.asks[0].amount));

            var ticker = api.ticker("LTC_BTC");
            Assert.Equal((0.009d, 1d, 0.01d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTC_BTC", sell.data);
            Assert.Equal(("1", "0.01", "2", "0.5", "0.01"), (resting.status, resting.price, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTC_BTC", buy.data).status);

            var list = api.manager.orderlist("LTC_BTC", "", "", "");
            // The order list comes newest first: bid, buy, sell.
            Assert.Equal(new[] { bid.data, buy.data, sell.data }, list.ConvertAll(o => o.order_id));
            Assert.Equal(("2", "0.5"), (list[1].status, list[1].deal_amount));
            // The sell is partly filled ("1") with 0.5 dealt, while the buy above it is filled
            // ("2").
            Assert.Equal(("1", "0.5"), (list[2].status, list[2].deal_amount));

            var cancel = api.cancel_order("LTC_BTC", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTC_BTC", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The bid for 1 LTC at 0.009 is still open, so 1 × 0.009 = 0.009 BTC is frozen and
            // taken off the balance of 100.
            Assert.Equal((100m - 0.009m, 0.009m), StandIn.Holding(balances, "BTC"));

            // Period "1440" is one day in minutes, and the one trade gives a single candle.
            var candle = Assert.Single(api.get_lineinfo("LTC_BTC", "1440", "10"));
            // The candle id is the start of the current UTC day in milliseconds: now is cut down
            // to whole 86400000 ms days and multiplied back. Here vol is the BTC value 0.5 × 0.01
            // = 0.005, and amount is the 0.5 LTC traded.
            Assert.Equal((System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 86400000 * 86400000, 0.01m, 0.01m, 0.005m, 0.5m),
                (candle.id, candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("BitmartRestApi", "no-such-key").trade("ETH_BTC", "sell", "0.1", "1");
            Assert.Equal(("-1", "Unauthorized"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("BitmartRestApi");
            var low = api.trade("ETH_BTC", "sell", "0.1", "5000");
            // A short balance gives "-1" with the exchange's message.
            Assert.Equal(("-1", "Balance not enough"), (low.status, low.data));
            // "sel" is not a known side.
            Assert.Equal("-1", api.trade("ETH_BTC", "sel", "0.1", "1").status);
            Assert.Null(api.orderinfo("ETH_BTC", "999999"));
            var cancel = api.cancel_order("ETH_BTC", "999999");
            Assert.Equal(("false", ""), (cancel.result, cancel.error));
        }
    }
}
