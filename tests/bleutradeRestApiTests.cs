/*
 * Checks the Bleutrade connector on LTC_USDT. Orders are matched and then read back through depth,
 * ticker, orderinfo, the full order list, the balances and the candles. Errors must give "-1" or
 * "false" with text that contains Bleutrade's message.
 */
using Xunit;

namespace Tests
{
    public class bleutradeRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("bleutradeRestApi");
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
            // The part-filled sell reads as "0", like a plain open order. The fill shows only in
            // deal_amount 0.5 and avg_price 100.
            Assert.Equal(("0", 0.5m, 100m), (resting.status, decimal.Parse(resting.deal_amount), decimal.Parse(resting.avg_price)));
            var filled = api.orderinfo("LTC_USDT", buy.data);
            Assert.Equal(("2", 0.5m), (filled.status, decimal.Parse(filled.deal_amount)));

            // With every filter empty, all three orders come back newest first, the filled buy
            // among them.
            var orders = api.manager.orderlist("LTC_USDT", "", "", "");
            Assert.Equal(new[] { bid.data, buy.data, sell.data }, orders.ConvertAll(o => o.order_id));
            Assert.Equal(new[] { "0", "2", "0" }, orders.ConvertAll(o => o.status));

            var cancel = api.cancel_order("LTC_USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // The sell reads "-1" once cancelled, even before the bid is cancelled.
            Assert.Equal("-1", api.orderinfo("LTC_USDT", sell.data).status);
            Assert.Equal("true", api.cancel_order("LTC_USDT", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // With both orders cancelled nothing stays frozen and the totals are as they began.
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            // This connector takes the interval as "1m". The one fill makes a single candle at 100
            // with a vol of 0.5.
            var candle = Assert.Single(api.get_lineinfo("LTC_USDT", "1m", "10"));
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.vol));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("bleutradeRestApi", "no-such-key").trade("ETH_USDT", "sell", "10", "1");
            Assert.Equal("-1", unknownKey.status);
            // The message is only looked for inside data, as the text may carry more around it.
            Assert.Contains("Invalid apikey", unknownKey.data);

            var api = StandIn.Connect("bleutradeRestApi");
            var tooMuch = api.trade("ETH_USDT", "sell", "10", "5000");
            Assert.Equal("-1", tooMuch.status);
            Assert.Contains("Insufficient funds", tooMuch.data);
            Assert.Null(api.orderinfo("ETH_USDT", "999999"));
            var cancel = api.cancel_order("ETH_USDT", "999999");
            Assert.Equal("false", cancel.result);
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with "Invalid orderid" in the text.
            Assert.Contains("Invalid orderid", cancel.error);
        }
    }
}
