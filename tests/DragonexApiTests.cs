/*
 * Checks the DragonexApi connector, whose pairs are numeric symbol ids. A sell, a crossing buy and
 * a resting bid are read back through ticker, depth and order details. The sell is cancelled while
 * the bid stays open, and then balances and a day candle are compared. The error test starts with
 * an unknown key, then sets a known key on the same adapter and checks the messages for a short
 * balance, an unknown side and an unknown order.
 */
using Xunit;

namespace Tests
{
    public class DragonexApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            // 104 is DragonEx's symbol_id of LTC_USDT.
            var api = StandIn.Connect("DragonexApi");
            var sell = api.trade("104", "sell", "100", "2");
            var buy = api.trade("104", "buy", "101", "0.5");
            Assert.Equal("0", api.trade("104", "buy", "90", "1").status);

            var ticker = api.ticker("104");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("104", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("104", sell.data);
            // DragonEx gives "0" for the partly filled sell, with 0.5 dealt. Its price is the
            // order's own 100.
            Assert.Equal(("0", "0.5", "100"), (resting.status, resting.deal_amount, resting.price));
            Assert.Equal("2", api.orderinfo("104", buy.data).status);

            Assert.Equal("true", api.cancel_order("104", sell.data).result);
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("104", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The open bid for 1 at 90 keeps 90 USDT frozen.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));

            // kline_type 6: day candles, each starting at a day's start.
            var candle = Assert.Single(api.get_lineinfo("104", "6", "10"));
            // vol is the 50 USDT value and amount the 0.5 LTC. An id divisible by 86400 is a whole
            // number of days in seconds.
            Assert.Equal((100m, 100m, 50m, 0.5m, 0L), (candle.open, candle.close, candle.vol, candle.amount, candle.id % 86400));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var api = StandIn.Connect("DragonexApi", "no-such-key");
            var unknownKey = api.trade("101", "sell", "10", "1");
            Assert.Equal(("-1", "密钥无效"), (unknownKey.status, unknownKey.data));
            // A second SetKey on the same adapter changes its key.
            api.SetKey("c2VjcmV0", "key-dragonexapi");
            // With the known key, the short balance is reported by its own message rather than as
            // a key error.
            Assert.Equal("余额不足", api.trade("101", "sell", "10", "5000").data);
            // "bogus" is not a known side.
            Assert.Equal("-1", api.trade("101", "bogus", "10", "1").status);
            var cancel = api.cancel_order("101", "999999");
            Assert.Equal(("false", "无内容"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("101", "999999"));
        }
    }
}
