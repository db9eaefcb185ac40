/*
 * Checks the BitforexCtRestApi connector, whose symbols are written coin-quote-base in lower case.
 * After a crossing sell and buy and one resting bid, it reads depth, ticker, order details,
 * cancels and candles. It also checks that a one-level depth request is not answered from a book
 * cached for another depth. The error test checks messages for a bad key, a short balance, an
 * unknown side and an unknown order.
 */
using Xunit;

namespace Tests
{
    public class BitforexCtRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BitforexCtRestApi");
            var sell = api.trade("coin-usdt-ltc", "sell", "100", "2");
            var buy = api.trade("coin-usdt-ltc", "buy", "101", "0.5");
            // A book cached for another depth is not served for this one.
            Assert.Empty(api.depth("coin-usdt-ltc", "1").bids);
            var bid = api.trade("coin-usdt-ltc", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("coin-usdt-ltc", "5");
            // The five-level request shows the bid at 90 placed after the one-level call, so that
            // earlier book was not reused. Each side has one level, and the ask side holds the 1.5
            // left of the sell at 100.
            Assert.Equal((90m, 1m), (Assert.Single(depth.bids).price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (Assert.Single(depth.asks).price, depth.asks[0].amount));

            var ticker = api.ticker("coin-usdt-ltc");
            // Last, low and volume all come from the single 0.5 trade at 100.
            Assert.Equal((90d, 100d, 100d, 100d, 0.5d), (ticker.buy, ticker.sell, ticker.last, ticker.low, ticker.vol));

            var resting = api.orderinfo("coin-usdt-ltc", sell.data);
            Assert.Equal(("1", "100", "2", "0.5", "100"), (resting.status, resting.price, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("coin-usdt-ltc", buy.data).status);

            var cancel = api.cancel_order("coin-usdt-ltc", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // Bitforex reports a cancelled order that had fills as "3", while the bid cancelled
            // with no fills reads back as "-1".
            Assert.Equal("3", api.orderinfo("coin-usdt-ltc", sell.data).status);
            Assert.Equal("true", api.cancel_order("coin-usdt-ltc", bid.data).result);
            Assert.Equal("-1", api.orderinfo("coin-usdt-ltc", bid.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "ltc"));
            // With both open orders cancelled, the self-matched trade leaves both assets at their
            // starting balances with nothing frozen.
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "usdt"));

            var candle = Assert.Single(api.get_lineinfo("coin-usdt-ltc", "1min", "10"));
            Assert.Equal((100m, 100m, 100m, 100m, 0.5m), (candle.open, candle.high, candle.low, candle.close, candle.vol));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("BitforexCtRestApi", "no-such-key").trade("coin-usdt-eth", "sell", "10", "1");
            Assert.Equal(("-1", "AccessKey is invalid"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("BitforexCtRestApi");
            var low = api.trade("coin-usdt-eth", "sell", "10", "5000");
            // A short balance here gives the generic "-1" together with the exchange's message.
            Assert.Equal(("-1", "Insufficient balance"), (low.status, low.data));
            // "bye" is not a known side.
            Assert.Equal("-1", api.trade("coin-usdt-eth", "bye", "10", "1").status);
            var cancel = api.cancel_order("coin-usdt-eth", "999999");
            Assert.Equal(("false", "Order does not exist or is already closed"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("coin-usdt-eth", "999999"));
        }
    }
}
