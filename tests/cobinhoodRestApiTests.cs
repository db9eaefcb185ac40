/*
 * Checks the Cobinhood connector on LTC-USDT, whose pair is joined with a hyphen. Orders are
 * matched and then read back through depth, ticker, orderinfo, the open list, the balances and the
 * candles. Each depth size must be cached apart, and errors must give "-1" or "false" with
 * Cobinhood's error word.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class cobinhoodRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("cobinhoodRestApi");
            var sell = api.trade("LTC-USDT", "sell", "100", "2");
            var buy = api.trade("LTC-USDT", "buy", "101", "0.5");
            var bid = api.trade("LTC-USDT", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTC-USDT", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTC-USDT");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTC-USDT", sell.data);
            // The amount stays the 2 first placed, with 0.5 dealt at an average of 100, and the
            // part-filled state reads "1".
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTC-USDT", buy.data).status);
            // Only open orders come back, newest first, so the filled buy is absent.
            var open = api.manager.orderlist("LTC-USDT", "", "", "10");
            Assert.Equal(new[] { (bid.data, "0"), (sell.data, "1") }, open.Select(o => (o.order_id, o.status)));

            var cancel = api.cancel_order("LTC-USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("LTC-USDT", bid.data).result);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("LTC-USDT", sell.data).status);

            var balances = api.get_balance();
            // Single fails if the symbol is missing or appears twice, so each currency must come
            // back exactly once.
            Assert.Equal((10000m, 0m), balances.Where(b => b.symbol == "LTC").Select(b => (b.balance, b.frozen)).Single());
            Assert.Equal((1000000m, 0m), balances.Where(b => b.symbol == "USDT").Select(b => (b.balance, b.frozen)).Single());

            var candle = Assert.Single(api.get_lineinfo("LTC-USDT", "1m", "10"));
            // The one fill makes a single candle at 100 with a vol of 0.5.
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.vol));
            // The cached book is kept per size asked for.
            api.trade("LTC-USDT", "sell", "110", "1");
            api.trade("LTC-USDT", "sell", "111", "1");
            // The asks left are 110 and 111, so depth "1" and "2" must give one and two levels,
            // not the book cached for another size.
            Assert.Equal((1, 2), (api.depth("LTC-USDT", "1").asks.Count, api.depth("LTC-USDT", "2").asks.Count));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            // Only the status is checked for a connection made with "no-such-key".
            Assert.Equal("-1", StandIn.Connect("cobinhoodRestApi", "no-such-key").trade("ETH-USDT", "sell", "10", "1").status);

            var api = StandIn.Connect("cobinhoodRestApi");
            var tooMuch = api.trade("ETH-USDT", "sell", "10", "5000");
            Assert.Equal("-1", tooMuch.status);
            Assert.Contains("insufficient_balance", tooMuch.data);
            Assert.Null(api.orderinfo("ETH-USDT", "999999"));
            var cancel = api.cancel_order("ETH-USDT", "999999");
            Assert.Equal("false", cancel.result);
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with "order_not_found" in the text.
            Assert.Contains("order_not_found", cancel.error);
        }
    }
}
