/*
 * Each test takes the IbankRestApi connector, built by StandIn.Connect, through a partial fill,
 * open-order listing, depth, ticker and a market buy. It then covers cancels, balances and the
 * daily candle. The error test rebinds the key with SetKey and checks the failure results. The
 * depth call made before the bid is placed shows that a book cached for one depth does not answer
 * a request for another.
 */
using Xunit;

namespace Tests
{
    public class IbankRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("IbankRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            Assert.Equal(("0", "0"), (sell.status, buy.status));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("ltc_usdt", buy.data).status);

            // A book cached for another depth is not served for this one.
            Assert.Empty(api.depth("ltc_usdt", "1").bids);
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            // The open-order listing returns the newer bid first, then the partly filled sell,
            // with status "1" and 0.5 dealt.
            var open = api.manager.orderlist("ltc_usdt", "1", "", "10");
            Assert.Equal((2, bid.data, sell.data, "1", "0.5"), (open.Count, open[0].order_id, open[1].order_id, open[1].status, open[1].deal_amount));
            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90.0, 1.0, 100.0, 1.5), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            // The market buy takes 0.5 from the resting ask at 100, above the 95 it was given.
            // This leaves that ask with 1 unfilled.
            var market = api.orderinfo("ltc_usdt", api.trade("ltc_usdt", "buy_market", "95", "0.5").data);
            Assert.Equal(("2", "0.5", "100"), (market.status, market.deal_amount, market.avg_price));

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("ltc_usdt", sell.data).status);
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // Both open orders are cancelled and every fill was between this account's own orders.
            // Balances return to their starting totals with nothing frozen.
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "day1", "10"));
            // Two fills of 0.5 at 100 give an amount of 1 and a vol of 100. The candle id is the
            // start of the current UTC day.
            Assert.Equal((System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400, 100m, 100m, 100m, 1m), (candle.id, candle.open, candle.close, candle.vol, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("IbankRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "秘钥不存在"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("IbankRestApi");
            // SetKey is called with two arguments on an already connected instance. It sets the
            // same key that StandIn.Connect gives this connector by default.
            api.SetKey("c2VjcmV0", "key-ibankrestapi");
            var poor = api.trade("eth_usdt", "sell", "10", "5000");
            Assert.Equal(("-1", "账户币数量不足"), (poor.status, poor.data));
            Assert.Equal("-1", api.trade("eth_usdt", "bye", "10", "1").status);
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            var cancel = api.cancel_order("eth_usdt", "999999");
            // Cancelling an unknown id fails, and the message is in error.
            Assert.Equal(("false", "非法参数"), (cancel.result, cancel.error));
        }
    }
}
