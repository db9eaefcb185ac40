/*
 * Each test drives the PoloniexRestApi connector, built by StandIn.Connect, on pairs that put the
 * quote currency first, such as "USDT_LTC". It covers matching, depth, ticker, order lookup,
 * cancels, balances and the daily candle, and the error test checks the exchange error texts.
 * Unlike most connectors here, orderinfo on an open order with no fills returns null.
 */
using Xunit;

namespace Tests
{
    public class PoloniexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("PoloniexRestApi");
            var sell = api.trade("USDT_LTC", "sell", "100", "2");
            var buy = api.trade("USDT_LTC", "buy", "101", "0.5");
            // The bid at 90 stays below the ask at 100 and never fills.
            var bid = api.trade("USDT_LTC", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("USDT_LTC", "5");
            Assert.Equal((90m, 1m), (Assert.Single(depth.bids).price, depth.bids[0].amount));
            // Assert.Single shows that each side of the book holds exactly one level.
            Assert.Equal((100m, 1.5m), (Assert.Single(depth.asks).price, depth.asks[0].amount));
            var ticker = api.ticker("USDT_LTC");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("USDT_LTC", sell.data);
            // Status "1" marks the partly filled sell: 0.5 dealt at 100.
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("USDT_LTC", buy.data).status);
            // An order that is open and has no fills cannot be looked up, but it can still be
            // cancelled below.
            Assert.Null(api.orderinfo("USDT_LTC", bid.data));

            var cancel = api.cancel_order("USDT_LTC", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("USDT_LTC", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // The open orders are cancelled and the fills were between this account's own orders,
            // so nothing stays frozen and the totals are unchanged.
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("USDT_LTC", "86400", "10"));
            // The candle id is the start of the current UTC day, and vol is the quote volume 0.5 ×
            // 100 = 50.
            Assert.Equal((System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400, 100m, 100m, 50m, 0.5m), (candle.id, candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("PoloniexRestApi", "no-such-key").trade("BTC_ETH", "sell", "0.1", "1");
            Assert.Equal(("-1", "Invalid API key/secret pair."), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("PoloniexRestApi");
            var tooMuch = api.trade("BTC_ETH", "sell", "0.1", "5000");
            // The exchange's message names the currency that is short.
            Assert.Equal(("-1", "Not enough ETH."), (tooMuch.status, tooMuch.data));
            // The side "bye" is rejected with "-1".
            Assert.Equal("-1", api.trade("BTC_ETH", "bye", "0.1", "1").status);
            Assert.Null(api.orderinfo("BTC_ETH", "999999"));
            var cancel = api.cancel_order("BTC_ETH", "999999");
            Assert.Equal(("false", "Invalid order number, or you are not the person who placed the order."), (cancel.result, cancel.error));
        }
    }
}
