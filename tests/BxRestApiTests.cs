/*
 * Checks the BxRestApi connector on THB pairs. A sell, a crossing buy and a resting bid are read
 * back through the ticker, order details and balances, first while orders are open and again after
 * they are cancelled. The error test checks a bad key and a short balance.
 */
using Xunit;

namespace Tests
{
    public class BxRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("BxRestApi");
            var sell = api.trade("THB_LTC", "sell", "100", "2");
            var buy = api.trade("THB_LTC", "buy", "101", "0.5");
            var bid = api.trade("THB_LTC", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var ticker = api.ticker("THB_LTC");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("THB_LTC", sell.data);
            // BX gives "0" for the partly filled sell, with 0.5 dealt.
            Assert.Equal(("0", "1.5"), (resting.status, resting.deal_amount));
            Assert.Equal("0", api.orderinfo("THB_LTC", bid.data).status);
            Assert.Equal("2", api.orderinfo("THB_LTC", buy.data).status);

            // frozen is read from BX's pending withdrawals, none here; open orders lower the available balance.
            var restingBalances = api.get_balance();
            // The sell's unfilled 1.5 LTC comes off the balance, 10000 − 1.5 = 9998.5, and frozen
            // stays 0.
            Assert.Equal((9998.5m, 0m), StandIn.Holding(restingBalances, "LTC"));
            // The bid for 1 at 90 takes 90 THB off the balance: 1000000 − 90 = 999910.
            Assert.Equal(999910m, restingBalances.Find(b => b.symbol == "THB").balance);

            var cancel = api.cancel_order("THB_LTC", sell.data);
            // The cancel result gives "-1" as its order id rather than the sell's id.
            Assert.Equal(("true", "-1"), (cancel.result, cancel.order_id));
            // Looking up that "-1" id gives status "-1".
            Assert.Equal("-1", api.orderinfo("THB_LTC", cancel.order_id).status);
            Assert.Equal("true", api.cancel_order("THB_LTC", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            // With both orders cancelled, the self-matched trade leaves both balances where they
            // started.
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "THB"));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("BxRestApi", "no-such-key").trade("BTC_ETH", "sell", "0.1", "1");
            Assert.Equal(("-1", "Invalid API key"), (unknownKey.status, unknownKey.data));
            // A short balance gives "10010".
            Assert.Equal("10010", StandIn.Connect("BxRestApi").trade("BTC_ETH", "sell", "0.1", "5000").status);
        }
    }
}
