/*
 * Each test drives the OKexVRestApi connector, built by StandIn.Connect, on hyphenated upper-case
 * pairs: matching, depth limits, ticker, order lookup, cancels and balances. The first test then
 * awaits CandlesFollowThePeriod. That helper is internal and static so that another test can reuse
 * it on any connector and symbol. It waits into the next minute before trading again, so that the
 * trades split across two one-minute candles but stay in one daily candle.
 */
using System;
using System.Threading.Tasks;
using DraneTor;
using Xunit;

namespace Tests
{
    public class OKexVRestApiTests
    {
        [Fact]
        public async Task TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("OKexVRestApi");
            var sell = api.trade("ETH-USDT", "sell", "100", "2");
            var buy = api.trade("ETH-USDT", "buy", "101", "0.5");
            var bid = api.trade("ETH-USDT", "buy", "99", "1");
            // A second bid at 98 gives the book two bid levels, which is what lets depth "1" be
            // seen to trim the list.
            var low = api.trade("ETH-USDT", "buy", "98", "1");
            Assert.Equal(("0", "0", "0", "0"), (sell.status, buy.status, bid.status, low.status));

            // A depth of "1" returns only the best of the two bid levels.
            Assert.Single(api.depth("ETH-USDT", "1").bids);
            var depth = api.depth("ETH-USDT", "5");
            Assert.Equal((99m, 1m, 98m), (depth.bids[0].price, depth.bids[0].amount, depth.bids[1].price));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ETH-USDT");
            Assert.Equal((99d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ETH-USDT", sell.data);
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ETH-USDT", buy.data).status);
            var open = api.orderinfo("ETH-USDT", bid.data);
            // An order with no fills reports an average price of "0".
            Assert.Equal(("0", "0"), (open.status, open.avg_price));

            var cancel = api.cancel_order("ETH-USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("ETH-USDT", sell.data).status);
            Assert.Equal(("true", "true"), (api.cancel_order("ETH-USDT", bid.data).result, api.cancel_order("ETH-USDT", low.data).result));

            var balances = api.get_balance();
            Assert.Equal((1000m, 0m), StandIn.Holding(balances, "ETH"));
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "USDT").balance);

            // This call must come last. It adds fills after the cancels, and it waits up to about
            // a minute.
            await CandlesFollowThePeriod(api, "ETH-USDT");
        }

        /// <summary>
        /// After a trade at 100, two more on symbol, 97 then 102, in the next minute: two one-minute
        /// candles but one daily candle. CoinAll runs the same v3 API, so its test uses this too.
        /// </summary>
        internal static async Task CandlesFollowThePeriod(ServerRestApi api, string symbol)
        {
            // The delay reaches 0.5 s past the next minute boundary. At 12.300 s, for example, it
            // waits 60500 − 12000 − 300 = 48200 ms.
            await Task.Delay(60500 - DateTime.UtcNow.Second * 1000 - DateTime.UtcNow.Millisecond);
            Assert.Equal(("0", "0"), (api.trade(symbol, "sell", "97", "1").status, api.trade(symbol, "sell", "102", "1").status));
            // The buy of 2 at 102 takes both sells, so the new minute opens at 97 and closes at
            // 102.
            Assert.Equal("0", api.trade(symbol, "buy", "102", "2").status);
            // The periods are given in seconds: "60" for minutes and "86400" for days. The newest
            // candle comes first, so minutes[1] is the earlier minute that opened at 100.
            var minutes = api.get_lineinfo(symbol, "60", "10");
            Assert.Equal((2, 97m, 102m, 100m), (minutes.Count, minutes[0].open, minutes[0].close, minutes[1].open));
            var day = Assert.Single(api.get_lineinfo(symbol, "86400", "10"));
            // The day spans all three fills: open 100, high 102, low 97, close 102, with an amount
            // of 0.5 + 1 + 1 = 2.5.
            Assert.Equal((100m, 102m, 97m, 102m, 2.5m, 255m), (day.open, day.high, day.low, day.close, day.amount, day.vol));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("OKexVRestApi", "no-such-key").trade("BTC-USDT", "sell", "10", "1");
            // A failed trade sets status "-1" and puts the exchange's message in data.
            Assert.Equal(("-1", "Invalid OK-ACCESS-KEY"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("OKexVRestApi");
            Assert.Equal("Greater than the maximum available balance", api.trade("BTC-USDT", "sell", "10", "5000").data);
            Assert.Null(api.orderinfo("BTC-USDT", "999999"));
            var cancel = api.cancel_order("BTC-USDT", "999999");
            Assert.Equal(("false", "Order does not exist"), (cancel.result, cancel.error));
        }
    }
}
