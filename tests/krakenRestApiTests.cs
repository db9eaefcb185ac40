/*
 * Runs the Kraken REST wrapper through the same order cycle and error cases, in Kraken's own
 * forms. A part-filled order reports status "0", the order list returns fills rather than orders,
 * balances use asset codes such as "XLTC" and "ZUSD", and errors carry Kraken's prefixed codes.
 * The checks in the first test rely on the orders placed at its start, so the steps must keep
 * their order.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class krakenRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("krakenRestApi");
            var sell = api.trade("LTCUSD", "sell", "100", "2");
            // This buy crosses the ask at 100: 0.5 fills at 100 and 1.5 stays on the ask, the
            // figures the depth and ticker checks expect.
            var buy = api.trade("LTCUSD", "buy", "101", "0.5");
            var bid = api.trade("LTCUSD", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("LTCUSD", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("LTCUSD");
            Assert.Equal((90.0, 1.0, 100.0, 1.5), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));

            var resting = api.orderinfo("LTCUSD", sell.data);
            // Here a part-filled sell reports status "0", with 0.5 of its 2 dealt at an average of
            // 100.
            Assert.Equal(("0", "2", "0.5", "100"), (resting.status, resting.amount, resting.deal_amount, resting.avg_price));
            Assert.Equal("2", api.orderinfo("LTCUSD", buy.data).status);
            var trades = api.manager.orderlist("LTCUSD", "", "", "");
            // Each side of the single 0.5 fill shows up as its own entry, buy first, both at price
            // 100.
            Assert.Equal(new[] { buy.data, sell.data }, trades.Select(t => t.order_id));
            Assert.All(trades, t => Assert.Equal(("100", "0.5"), (t.price, t.deal_amount)));

            var cancel = api.cancel_order("LTCUSD", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            Assert.Equal("-1", api.orderinfo("LTCUSD", sell.data).status);
            Assert.Equal("true", api.cancel_order("LTCUSD", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal(10000m, balances.Find(b => b.symbol == "XLTC").balance);
            Assert.Equal(1000000m, balances.Find(b => b.symbol == "ZUSD").balance);

            var candle = Assert.Single(api.get_lineinfo("LTCUSD", "1", "10"));
            Assert.Equal((100m, 100m, 100m, 100m), (candle.open, candle.high, candle.low, candle.close));
            // The cached book is kept per size asked for.
            api.trade("LTCUSD", "sell", "110", "1");
            api.trade("LTCUSD", "sell", "111", "1");
            // By now the ask at 100 and the bid at 90 are cancelled, so the only asks are at 110
            // and 111. Size 1 must give one level and size 2 must give two; this fails if a book
            // read for one size is served for another.
            Assert.Equal((1, 2), (api.depth("LTCUSD", "1").asks.Count, api.depth("LTCUSD", "2").asks.Count));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("krakenRestApi", "no-such-key").trade("ETHUSD", "sell", "10", "1");
            Assert.Equal("-1", unknownKey.status);
            Assert.Contains("EAPI:Invalid key", unknownKey.data);

            var api = StandIn.Connect("krakenRestApi");
            var poor = api.trade("ETHUSD", "sell", "10", "5000");
            Assert.Equal("-1", poor.status);
            Assert.Contains("EOrder:Insufficient funds", poor.data);
            // "stop" is not a buy or a sell, so the exchange's argument error comes back in data
            // with status "-1".
            Assert.Contains("EGeneral:Invalid arguments", api.trade("ETHUSD", "stop", "10", "1").data);
            // An id the exchange does not know makes orderinfo return null and makes cancel_order
            // return "false" with the error text.
            Assert.Null(api.orderinfo("ETHUSD", "O99999-KRAKN-STUBID"));
            var cancel = api.cancel_order("ETHUSD", "O99999-KRAKN-STUBID");
            Assert.Equal("false", cancel.result);
            Assert.Contains("EOrder:Unknown order", cancel.error);
        }
    }
}
