/*
 * Checks the Bibox connector on LTC_USDT. It places and matches orders, then reads them back
 * through depth, ticker, orderinfo, manager.orderlist, the balances and the candles. It also
 * checks that each depth size is cached apart, and that errors carry Bibox's numeric codes.
 */
using Xunit;

namespace Tests
{
    public class biboxRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("biboxRestApi");
            var sell = api.trade("LTC_USDT", "sell", "100", "2");
            var buy = api.trade("LTC_USDT", "buy", "101", "0.5");
            var bid = api.trade("LTC_USDT", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTC_USDT", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTC_USDT");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTC_USDT", sell.data);
            // The sell, with 0.5 of 2 done at an average of 100, reads as "1", and the buy filled
            // in full reads as "2".
            Assert.Equal(("1", "0.5", 100m), (resting.status, resting.deal_amount, decimal.Parse(resting.avg_price)));
            var filled = api.orderinfo("LTC_USDT", buy.data);
            Assert.Equal(("2", "0.5", 100m), (filled.status, filled.deal_amount, decimal.Parse(filled.avg_price)));

            // With status "1" the list holds all three orders, newest first. That puts the bid,
            // the filled buy and the part-filled sell in that order, each with its own status
            // code.
            var orders = api.manager.orderlist("LTC_USDT", "1", "", "");
            Assert.Equal(new[] { bid.data, buy.data, sell.data }, orders.ConvertAll(o => o.order_id));
            Assert.Equal(new[] { "0", "2", "1" }, orders.ConvertAll(o => o.status));

            var cancel = api.cancel_order("LTC_USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("LTC_USDT", bid.data).result);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("LTC_USDT", bid.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("LTC_USDT", "1min", "10"));
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.vol));
            // The cached book is kept per size asked for.
            api.trade("LTC_USDT", "sell", "110", "1");
            api.trade("LTC_USDT", "sell", "111", "1");
            // The sell at 100 is gone, so the asks are now 110 and 111. Depth "1" and depth "2"
            // must give one and two levels, not a book cached for another size.
            Assert.Equal((1, 2), (api.depth("LTC_USDT", "1").asks.Count, api.depth("LTC_USDT", "2").asks.Count));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("biboxRestApi", "no-such-key").trade("ETH_USDT", "sell", "10", "1");
            Assert.Equal("-1", unknownKey.status);
            // The error text holds Bibox's numeric code among other words, so only the code is
            // looked for.
            Assert.Contains("3012", unknownKey.data);

            var api = StandIn.Connect("biboxRestApi");
            var tooMuch = api.trade("ETH_USDT", "sell", "10", "5000");
            Assert.Equal("-1", tooMuch.status);
            Assert.Contains("2027", tooMuch.data);
            Assert.Null(api.orderinfo("ETH_USDT", "999999"));
            var cancel = api.cancel_order("ETH_USDT", "999999");
            Assert.Equal("false", cancel.result);
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with code 2033 in the text.
            Assert.Contains("2033", cancel.error);
        }
    }
}
