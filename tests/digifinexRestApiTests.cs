/*
 * Checks the DigiFinex connector on usdt_ltc, a pair written quote first. Orders are matched and
 * then read back through depth, ticker, orderinfo, the open list, the balances and the candles.
 * Errors must give "-1" or "false" with DigiFinex's message, passed through in Chinese.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class digifinexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("digifinexRestApi");
            var sell = api.trade("usdt_ltc", "sell", "100", "2");
            var buy = api.trade("usdt_ltc", "buy", "101", "0.5");
            var bid = api.trade("usdt_ltc", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("usdt_ltc", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("usdt_ltc");
            // The ticker is checked on prices and vol only, not on the amounts at the best levels.
            // Last, high and low are all 100 from the single fill of 0.5.
            Assert.Equal((90d, 100d, 100d, 100d, 100d, 0.5d), (ticker.buy, ticker.sell, ticker.last, ticker.high, ticker.low, ticker.vol));

            var resting = api.orderinfo("usdt_ltc", sell.data);
            // The sell keeps its placed amount of 2 and shows 0.5 dealt at 100, in state "1".
            Assert.Equal(("1", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("usdt_ltc", buy.data).status);
            var open = api.manager.orderlist("usdt_ltc", "", "", "10");
            // Only open orders come back, newest first, so the filled buy is absent.
            Assert.Equal(new[] { (bid.data, "0"), (sell.data, "1") }, open.Select(o => (o.order_id, o.status)));

            var cancel = api.cancel_order("usdt_ltc", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("true", api.cancel_order("usdt_ltc", bid.data).result);
            // A cancelled order reads back as "-1", checked here on the bid.
            Assert.Equal("-1", api.orderinfo("usdt_ltc", bid.data).status);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), balances.Where(b => b.symbol == "ltc").Select(b => (b.balance, b.frozen)).Single());
            Assert.Equal((1000000m, 0m), balances.Where(b => b.symbol == "usdt").Select(b => (b.balance, b.frozen)).Single());

            // This connector takes the interval as "kline_1m". The one fill gives a single candle
            // at 100 with an amount of 0.5.
            var candle = Assert.Single(api.get_lineinfo("usdt_ltc", "kline_1m", "10"));
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("digifinexRestApi", "no-such-key").trade("usdt_eth", "sell", "10", "1");
            Assert.Equal(("-1", "ApiKey错误"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("digifinexRestApi");
            var tooMuch = api.trade("usdt_eth", "sell", "10", "5000");
            Assert.Equal(("-1", "账户余额不足"), (tooMuch.status, tooMuch.data));
            Assert.Null(api.orderinfo("usdt_eth", "999999"));
            var cancel = api.cancel_order("usdt_eth", "999999");
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with the exchange's Chinese text.
            Assert.Equal(("false", "没有找到该订单"), (cancel.result, cancel.error));
        }
    }
}
