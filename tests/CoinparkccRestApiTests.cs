/*
 * Checks the CoinparkccRestApi connector on lower-case underscore pairs. A sell, a crossing buy, a
 * resting bid and four further levels per side build a book, which the ticker and depth are
 * compared with. The partly filled sell is then read and cancelled. The error test checks a bad
 * key, a short balance, an unknown order and the ticker of an untraded pair.
 */
using Xunit;

namespace Tests
{
    public class CoinparkccRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("CoinparkccRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("ltc_usdt", "buy", "90", "1").status);
            // The ticker reads the best level of each side.
            for (var i = 1; i <= 4; i++)
            {
                api.trade("ltc_usdt", "sell", (100 + i).ToString(), "1");
                // Sells at 101 to 104 and bids at 89 to 86, one each, sit behind the best levels
                // at 100 and 90.
                api.trade("ltc_usdt", "buy", (90 - i).ToString(), "1");
            }

            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // The sell is partly filled ("1"): 0.5 of 2 at an average of 100.
            Assert.Equal(("1", "0.5", "2", "100"), (resting.status, resting.deal_amount, resting.amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // Coinparkcc reports the cancelled sell as "4".
            Assert.Equal("4", api.orderinfo("ltc_usdt", sell.data).status);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("CoinparkccRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "apikey无效"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("CoinparkccRestApi");
            // A short balance gives "10010".
            Assert.Equal("10010", api.trade("eth_usdt", "sell", "10", "5000").status);
            var cancel = api.cancel_order("eth_usdt", "999999");
            Assert.Equal(("false", "订单不存在"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            // btc_usdt is never traded here, and its ticker is null.
            Assert.Null(api.ticker("btc_usdt"));
        }
    }
}
