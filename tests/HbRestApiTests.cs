/*
 * Each test exercises the HbRestApi connector, built by StandIn.Connect, on ltc_usdt: matching,
 * ticker, depth, order lookup, cancel, order listing, balances and the daily candle. It ends with
 * a market sell against the still-open bid. The error test covers an unknown key, a bad side and
 * unknown order ids.
 */
using Xunit;

namespace Tests
{
    public class HbRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("HbRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal("0", bid.status);

            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 100m, 1.5m), (depth.bids[0].price, depth.asks[0].price, depth.asks[0].amount));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // A partly filled order reports status "0" here, with 0.5 dealt at the resting price
            // of 100.
            Assert.Equal(("0", "100", "2", "0.5", "100"), (resting.status, resting.price, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);
            var open = api.orderinfo("ltc_usdt", bid.data);
            // An order with no fills shows "0" for both its dealt amount and its average price.
            Assert.Equal(("0", "0", "0"), (open.status, open.deal_amount, open.avg_price));

            Assert.Equal("true", api.cancel_order("ltc_usdt", sell.data).result);
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);
            // With both middle arguments empty, the listing still includes the cancelled sell,
            // which keeps its 0.5 dealt. It also includes the filled buy.
            var orders = api.manager.orderlist("ltc_usdt", "", "", "10");
            Assert.Equal(("-1", "2", "0.5"), (orders.Find(o => o.order_id == sell.data).status, orders.Find(o => o.order_id == buy.data).status,
                orders.Find(o => o.order_id == sell.data).deal_amount));

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((999910m, 90m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1day", "10"));
            // The candle id is the start of the current UTC day. For example, 1000000 seconds
            // gives 1000000 / 86400 = 11, and 11 × 86400 = 950400. Here vol is the quote volume:
            // 0.5 × 100 = 50.
            Assert.Equal((System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400, 100m, 100m, 0.5m, 50m), (candle.id, candle.open, candle.close, candle.amount, candle.vol));

            // The market sell fills 0.5 against the open bid at 90, even though 95 is passed as
            // the price.
            var market = api.orderinfo("ltc_usdt", api.trade("ltc_usdt", "sell-market", "95", "0.5").data);
            Assert.Equal(("2", "0.5", "90"), (market.status, market.deal_amount, market.avg_price));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("HbRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "api_key not found"), (unknownKey.status, unknownKey.data));
            var api = StandIn.Connect("HbRestApi");
            // The misspelt side "sel" is rejected with "-1".
            Assert.Equal("-1", api.trade("eth_usdt", "sel", "10", "1").status);
            var cancel = api.cancel_order("eth_usdt", "999999");
            Assert.Equal(("false", "order not found"), (cancel.result, cancel.error));
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
        }
    }
}
