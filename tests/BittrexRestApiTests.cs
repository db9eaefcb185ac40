/*
 * Checks the BittrexRestApi connector on dash-separated quote-base pairs. A sell, a crossing buy
 * and a resting bid are read back through the ticker, order details and cancels. The error test
 * checks a bad key, a short balance, and an unknown order id written in the exchange's id format.
 */
using Xunit;

namespace Tests
{
    public class BittrexRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BittrexRestApi");
            var sell = api.trade("USDT-LTC", "sell", "100", "2");
            var buy = api.trade("USDT-LTC", "buy", "101", "0.5");
            var bid = api.trade("USDT-LTC", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var ticker = api.ticker("USDT-LTC");
            // The best bid is the resting 1 at 90, and the best ask is the 1.5 left of the sell at
            // 100.
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("USDT-LTC", sell.data);
            // Bittrex reports the partly filled sell as "0", not "1". Its amount stays 2, with 0.5
            // dealt at 100.
            Assert.Equal(("0", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("USDT-LTC", buy.data).status);

            var cancel = api.cancel_order("USDT-LTC", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // A cancelled order reads back as "-1".
            Assert.Equal("-1", api.orderinfo("USDT-LTC", sell.data).status);
            Assert.Equal("true", api.cancel_order("USDT-LTC", bid.data).result);
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            Assert.Equal("-1", StandIn.Connect("BittrexRestApi", "no-such-key").trade("BTC-ETH", "sell", "0.1", "1").status);

            var api = StandIn.Connect("BittrexRestApi");
            var tooMuch = api.trade("BTC-ETH", "sell", "0.1", "5000");
            // A short balance gives "10010" with the exchange's error code as the message.
            Assert.Equal(("10010", "INSUFFICIENT_FUNDS"), (tooMuch.status, tooMuch.data));
            Assert.Null(api.orderinfo("BTC-ETH", "00000000-0000-4000-8000-000000999999"));
            var cancel = api.cancel_order("BTC-ETH", "00000000-0000-4000-8000-000000999999");
            // The cancel failure carries the exchange's error code in error.
            Assert.Equal(("false", "INVALID_ORDER"), (cancel.result, cancel.error));
        }
    }
}
