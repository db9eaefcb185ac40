/*
 * Checks the CoinTiger connector on ltcusdt, a pair written with no separator. Orders are matched
 * and then read back through depth, ticker, orderinfo, the order list, the balances and the
 * candles. Errors must give "-1" or "false" with CoinTiger's message.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class cointigerRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("cointigerRestApi");
            var sell = api.trade("ltcusdt", "sell", "100", "2");
            var buy = api.trade("ltcusdt", "buy", "101", "0.5");
            var bid = api.trade("ltcusdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltcusdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltcusdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltcusdt", sell.data);
            // The sell keeps its placed amount of 2 and shows 0.5 dealt at 100, in state "1".
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltcusdt", buy.data).status);
            var orders = api.manager.orderlist("ltcusdt", "", "", "10");
            // The list keeps the exchange's own status words (open, filled, part_filled), while
            // orderinfo above gave "1" and "2". It runs newest first and includes the filled buy.
            Assert.Equal(new[] { (bid.data, "open", "0"), (buy.data, "filled", "0.5"), (sell.data, "part_filled", "0.5") },
                orders.Select(o => (o.order_id, o.status, o.deal_amount)));

            var cancel = api.cancel_order("ltcusdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("ltcusdt", bid.data).result);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("ltcusdt", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), balances.Where(b => b.symbol == "ltc").Select(b => (b.balance, b.frozen)).Single());
            Assert.Equal((1000000m, 0m), balances.Where(b => b.symbol == "usdt").Select(b => (b.balance, b.frozen)).Single());

            // A one-minute candle starts within the last minute or two.
            var candle = Assert.Single(api.get_lineinfo("ltcusdt", "1min", "10"));
            // The amount is the quote turnover, 0.5 × 100 = 50, while vol is the 0.5 traded.
            Assert.Equal((100m, 100m, 0.5m, 50m), (candle.open, candle.close, candle.vol, candle.amount));
            // Here candle.id is in Unix seconds, so 120 is two minutes.
            Assert.InRange(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - candle.id, 0, 120);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("cointigerRestApi", "no-such-key").trade("ethusdt", "sell", "10", "1");
            // The exchange's message comes back as the data, word for word.
            Assert.Equal(("-1", "api_key can not be air"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("cointigerRestApi");
            var tooMuch = api.trade("ethusdt", "sell", "10", "5000");
            Assert.Equal(("-1", "insufficient balance"), (tooMuch.status, tooMuch.data));
            Assert.Null(api.orderinfo("ethusdt", "999999"));
            var cancel = api.cancel_order("ethusdt", "999999");
            Assert.Equal("false", cancel.result);
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with "order does not exist" in the text.
            Assert.Contains("order does not exist", cancel.error);
        }
    }
}
