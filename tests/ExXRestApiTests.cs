/*
 * Each test builds an ExXRestApi connector with StandIn.Connect and asserts on the connector's
 * uniform results. The first test places crossing and resting limit orders, then reads them back
 * through depth, orderinfo, cancel_order, get_balance and ticker. The second checks what exchange
 * errors turn into. Later assertions depend on orders placed earlier in the same method, so the
 * steps cannot be reordered.
 */
using Xunit;

namespace Tests
{
    public class ExXRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("ExXRestApi");
            // The sell of 2 at 0.01 rests first. The buy of 0.5 at 0.011 then crosses it and fills
            // at the resting price. The bid at 0.009 stays below the ask and remains open.
            var sell = api.trade("ltc_btc", "sell", "0.01", "2");
            var buy = api.trade("ltc_btc", "buy", "0.011", "0.5");
            var bid = api.trade("ltc_btc", "buy", "0.009", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_btc", "5");
            Assert.Equal((0.009m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            // The ask level shows 2 − 0.5 = 1.5 still unfilled at 0.01.
            Assert.Equal((0.01m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltc_btc", sell.data);
            // Status "1" marks a partial fill here: 0.5 of 2 dealt. The average is the resting
            // price 0.01, not the buyer's 0.011.
            Assert.Equal(("1", "2", "0.5", "0.01"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_btc", buy.data).status);

            var cancel = api.cancel_order("ltc_btc", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("ltc_btc", bid.data).result);
            // A cancelled order is still found and reports "-1". An unknown id gives null instead.
            Assert.Equal("-1", api.orderinfo("ltc_btc", sell.data).status);

            var balances = api.get_balance();
            // The 0.5 LTC sold and the 0.5 bought net out on one account. With both open orders
            // cancelled, nothing stays frozen.
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((100m, 0m), StandIn.Holding(balances, "BTC"));

            // The ticker reads the best level of each side.
            for (var i = 0; i < 5; i++)
            {
                // Sells at 50 to 54 and buys at 40 down to 36 never cross. The best ask is
                // therefore 50 and the best bid 40, each with amount 1.
                api.trade("eth_usdt", "sell", (50 + i).ToString(), "1");
                api.trade("eth_usdt", "buy", (40 - i).ToString(), "1");
            }
            var ticker = api.ticker("eth_usdt");
            Assert.Equal((40d, 1d, 50d, 1d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("ExXRestApi", "no-such-key").trade("eth_btc", "sell", "0.1", "1");
            // A failed trade sets status "-1" and carries the exchange's message in data.
            Assert.Equal(("-1", "用户认证失败"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("ExXRestApi");
            var insufficient = api.trade("eth_btc", "sell", "0.1", "5000");
            Assert.Equal(("-1", "可用余额不足"), (insufficient.status, insufficient.data));
            Assert.Null(api.orderinfo("eth_btc", "999999"));
            // btc_usdt is never traded in these tests, and its ticker comes back null.
            Assert.Null(api.ticker("btc_usdt"));
            var cancel = api.cancel_order("eth_btc", "999999");
            // A failed cancel sets result "false" and puts the message in error, not data.
            Assert.Equal(("false", "委托单不存在"), (cancel.result, cancel.error));
        }
    }
}
