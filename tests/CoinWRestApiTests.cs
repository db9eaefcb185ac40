/*
 * Checks the CoinWRestApi connector on underscore pairs. A sell, a crossing buy and a resting bid
 * are read back through ticker, depth, single orders and the manager's order list. The sell is
 * then cancelled, and balances and candles are compared, including how candles split by period
 * after a trade a second later. The error test checks the exchange's own message text for a bad
 * key, a short balance, an unknown side and an unknown order.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class CoinWRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("CoinWRestApi");
            var sell = api.trade("LTC_USDT", "sell", "100", "2");
            var buy = api.trade("LTC_USDT", "buy", "101", "0.5");
            var resting = api.trade("LTC_USDT", "buy", "90", "1");
            Assert.Equal("0", resting.status);

            var ticker = api.ticker("LTC_USDT");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("LTC_USDT", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var sold = api.orderinfo("LTC_USDT", sell.data);
            // The sell is partly filled ("1"), and price is the order's own 100.
            Assert.Equal(("1", "0.5", "2", "100"), (sold.status, sold.deal_amount, sold.amount, sold.price));
            Assert.Equal("2", api.orderinfo("LTC_USDT", buy.data).status);

            var orders = api.manager.orderlist("LTC_USDT", "", "", "10");
            // The order list comes newest first and is capped by the "10" argument.
            Assert.Equal(new[] { resting.data, buy.data, sell.data }, orders.Select(o => o.order_id));
            Assert.Equal(("0", "2", "1"), (orders[0].status, orders[1].status, orders[2].status));
            // The buy reports its own price 101 as avg_price, even though it filled at the sell's
            // 100.
            Assert.Equal(("101", "0.5"), (orders[1].avg_price, orders[1].deal_amount));

            var cancel = api.cancel_order("LTC_USDT", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTC_USDT", sell.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The bid for 1 at 90 stays open, so 90 USDT is frozen.
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));

            // Period "60" gives one candle for the single trade. Here amount holds the 0.5 LTC and
            // vol the 0.5 × 100 = 50 USDT, the reverse of BiAn.
            var candle = Assert.Single(api.get_lineinfo("LTC_USDT", "60", "10"));
            Assert.Equal((100m, 100m, 0.5m, 50m), (candle.open, candle.close, candle.amount, candle.vol));
            // A second trade over a second later: two one-second candles, one daily candle.
            Thread.Sleep(1100);
            // This crossing pair trades 1 more at 100.
            api.trade("LTC_USDT", "sell", "100", "1");
            api.trade("LTC_USDT", "buy", "100", "1");
            Assert.Equal((2, 1), (api.get_lineinfo("LTC_USDT", "1", "10").Count, api.get_lineinfo("LTC_USDT", "86400", "10").Count));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("CoinWRestApi", "no-such-key").trade("ETH_USDT", "sell", "10", "1");
            Assert.Equal(("-1", "api_key错误"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("CoinWRestApi");
            // A short balance here gives "-1", not "10010", with the exchange's message.
            Assert.Equal(("-1", "余额不足"), (api.trade("ETH_USDT", "sell", "10", "5000").status, api.trade("ETH_USDT", "sell", "10", "5000").data));
            var unknownType = api.trade("ETH_USDT", "stop", "10", "1");
            Assert.Equal(("-1", "下单异常！"), (unknownType.status, unknownType.data));
            var cancel = api.cancel_order("ETH_USDT", "999999");
            Assert.Equal(("false", "委托单不存在"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("ETH_USDT", "999999"));
        }
    }
}
