/*
 * Checks the CoinallRestApi connector on dash pairs. A sell, a crossing buy and two resting bids
 * are read back through one-level and five-level depth, the ticker and order details. Every open
 * order is then cancelled so balances return to their start. Candles are checked through a helper
 * shared with OKexVRestApiTests, which is why the test is async. The error test checks messages
 * for a bad key, a short balance and an unknown order.
 */
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class CoinallRestApiTests
    {
        [Fact]
        public async Task TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("CoinallRestApi");
            var sell = api.trade("LTC-USDT", "sell", "100", "2");
            var buy = api.trade("LTC-USDT", "buy", "101", "0.5");
            var bid = api.trade("LTC-USDT", "buy", "99", "1");
            var low = api.trade("LTC-USDT", "buy", "98", "1");
            Assert.Equal(("0", "0", "0", "0"), (sell.status, buy.status, bid.status, low.status));

            // A depth of "1" holds a single bid level, even though two bids rest.
            Assert.Single(api.depth("LTC-USDT", "1").bids);
            var depth = api.depth("LTC-USDT", "5");
            // At five levels both bids show, best first: 99 then 98.
            Assert.Equal((99m, 1m, 98m), (depth.bids[0].price, depth.bids[0].amount, depth.bids[1].price));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTC-USDT");
            Assert.Equal((99d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTC-USDT", sell.data);
            // The sell is partly filled ("1"): amount 2, with 0.5 dealt at 100.
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTC-USDT", buy.data).status);
            var open = api.orderinfo("LTC-USDT", bid.data);
            // The untouched bid is open ("0"), with avg_price "0" because nothing filled.
            Assert.Equal(("0", "0"), (open.status, open.avg_price));

            var cancel = api.cancel_order("LTC-USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTC-USDT", sell.data).status);
            Assert.Equal(("true", "true"), (api.cancel_order("LTC-USDT", bid.data).result, api.cancel_order("LTC-USDT", low.data).result));

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // With the sell and both bids cancelled, USDT is back at 1000000.
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "USDT").balance);

            // The candle checks are awaited here and run on this same connection and pair, after
            // the trades above.
            await OKexVRestApiTests.CandlesFollowThePeriod(api, "LTC-USDT");
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("CoinallRestApi", "no-such-key").trade("BTC-USDT", "sell", "10", "1");
            Assert.Equal(("-1", "Invalid OK-ACCESS-KEY"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("CoinallRestApi");
            // A short balance comes back with the exchange's message in data.
            Assert.Equal("Greater than the maximum available balance", api.trade("BTC-USDT", "sell", "10", "5000").data);
            Assert.Null(api.orderinfo("BTC-USDT", "999999"));
            var cancel = api.cancel_order("BTC-USDT", "999999");
            Assert.Equal(("false", "Order does not exist"), (cancel.result, cancel.error));
        }
    }
}
