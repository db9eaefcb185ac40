/*
 * Runs the KuCoin REST wrapper, with dash-separated symbols, through an order cycle and its error
 * cases. The orders placed at the start of the first test feed its depth, ticker, order detail,
 * cancel, balance and candle checks, so the steps must stay in order. The second test expects
 * status "-1", null or "false", together with KuCoin's error text.
 */
using Xunit;

namespace Tests
{
    public class kucoinRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("kucoinRestApi");
            var sell = api.trade("LTC-USDT", "sell", "100", "2");
            // This buy crosses the ask at 100, so 0.5 fills there and 1.5 of the sell stays on the
            // book.
            var buy = api.trade("LTC-USDT", "buy", "101", "0.5");
            var bid = api.trade("LTC-USDT", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTC-USDT", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTC-USDT");
            Assert.Equal((90.0, 1.0, 100.0, 1.5), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTC-USDT", sell.data);
            Assert.Equal(("1", "100", "0.5", "100"), (resting.status, resting.price, resting.deal_amount, resting.avg_price));
            var filled = api.orderinfo("LTC-USDT", buy.data);
            // The buy keeps its own limit of 101 as its price, but it filled at the resting sell's
            // 100, so avg_price is 100.
            Assert.Equal(("2", "101", "0.5", "100"), (filled.status, filled.price, filled.deal_amount, filled.avg_price));

            var cancel = api.cancel_order("LTC-USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            var cancelBid = api.cancel_order("LTC-USDT", bid.data);
            Assert.Equal(("true", bid.data), (cancelBid.result, cancelBid.order_id));

            // Both sides of the 0.5 fill belong to this one account, so LTC and USDT end at their
            // starting totals. Once the cancels go through, nothing is held.
            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            // A daily candle starts at midnight (UTC).
            var candle = Assert.Single(api.get_lineinfo("LTC-USDT", "1day", "60"));
            // In this candle, vol holds the quote turnover 0.5 × 100 = 50 and amount holds the 0.5
            // traded. 86400000 is the number of milliseconds in a day, so the id falls on a day
            // boundary.
            Assert.Equal((100m, 100m, 50m, 0.5m, 0L), (candle.open, candle.close, candle.vol, candle.amount, candle.id % 86400000));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("kucoinRestApi", "no-such-key").trade("ETH-USDT", "sell", "10", "1");
            Assert.Equal("-1", unknownKey.status);
            Assert.Contains("UNAUTH", unknownKey.data);

            var api = StandIn.Connect("kucoinRestApi");
            var poor = api.trade("ETH-USDT", "sell", "10", "5000");
            Assert.Equal("-1", poor.status);
            Assert.Contains("NO_BALANCE", poor.data);
            Assert.Null(api.orderinfo("ETH-USDT", "ffff"));
            var cancel = api.cancel_order("ETH-USDT", "ffff");
            Assert.Equal("false", cancel.result);
            Assert.Contains("Order not exist", cancel.error);
        }
    }
}
