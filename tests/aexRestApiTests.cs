/*
 * Checks the AEX connector on ltc_usdt. Orders are placed and matched, then read back through
 * depth, ticker, orderinfo, the trade history from manager.orderlist and the balances. Errors must
 * give "-1" or "false" carrying AEX's own message.
 */
using Xunit;

namespace Tests
{
    public class aexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("aexRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0"), (sell.status, bid.status));
            // A buy filled as it is placed leaves no order, so AEX gives no id.
            Assert.Equal(("0", "0000"), (buy.status, buy.data));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // Price and amount are parsed before comparing, so only their values count and not
            // their string form. The amount read is the 1.5 left after the fill, not the 2 first
            // placed.
            Assert.Equal(("0", 100m, 1.5m), (resting.status, decimal.Parse(resting.price), decimal.Parse(resting.amount)));

            // A status of "0" here gives the trade history, not the open orders, so the resting
            // bid at 90 is absent.
            var filled = api.manager.orderlist("ltc_usdt", "0", "", "");
            // The trade history: the buy, then the sell, each with the 0.5 filled at 100.
            Assert.Equal(2, filled.Count);
            Assert.Equal(sell.data, filled[1].order_id);
            Assert.All(filled, o => Assert.Equal((100m, 0.5m), (decimal.Parse(o.price), decimal.Parse(o.deal_amount))));

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);
            // Off the open list, an order is found in the trade history as done, with what it filled.
            var cancelled = api.orderinfo("ltc_usdt", sell.data);
            // The 0.5 is the part of the sell that filled before it was cancelled.
            Assert.Equal(("2", 0.5m), (cancelled.status, decimal.Parse(cancelled.deal_amount)));

            var balances = api.get_balance();
            // AEX names the balance symbols in lower case. With both orders cancelled nothing
            // stays frozen and the totals are as they began.
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "ltc"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "usdt"));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("aexRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "wrong public key"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("aexRestApi");
            var tooMuch = api.trade("eth_usdt", "sell", "10", "5000");
            Assert.Equal(("-1", "overBalance"), (tooMuch.status, tooMuch.data));
            // An unknown order id gives no result from orderinfo, while cancel_order answers
            // "false" with the exchange's word.
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            var cancel = api.cancel_order("eth_usdt", "999999");
            Assert.Equal(("false", "no_record"), (cancel.result, cancel.error));
        }
    }
}
