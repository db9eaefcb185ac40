/*
 * Checks the Bit-Z connector on ltc_usdt. Orders are matched and then read back through depth,
 * ticker, orderinfo, the open list, the balances and the candles. Market orders are tried after
 * that. Errors must give "-1" or "false" with Bit-Z's message passed through unchanged, Chinese
 * text included.
 */
using Xunit;

namespace Tests
{
    public class bitzRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = StandIn.Connect("bitzRestApi");
            var sell = api.trade("ltc_usdt", "sell", "100", "2");
            var buy = api.trade("ltc_usdt", "buy", "101", "0.5");
            var bid = api.trade("ltc_usdt", "buy", "90", "1");
            Assert.Equal(("0", "0", "0"), (sell.status, buy.status, bid.status));

            var depth = api.depth("ltc_usdt", "5");
            Assert.Equal((90m, 1m), (depth.bids[0].price, depth.bids[0].amount));
            Assert.Equal((100m, 1.5m), (depth.asks[0].price, depth.asks[0].amount));
            var ticker = api.ticker("ltc_usdt");
            Assert.Equal((90d, 1d, 100d, 1.5d), (ticker.buy, ticker.buy_amount, ticker.sell, ticker.sell_amount));
            // The only fill so far is 0.5 at 100, so last, high and low are all 100 and vol is
            // 0.5.
            Assert.Equal((100d, 100d, 100d, 0.5d), (ticker.last, ticker.high, ticker.low, ticker.vol));

            var resting = api.orderinfo("ltc_usdt", sell.data);
            // The sell, with 0.5 of 2 done at 100, reads as "1".
            Assert.Equal(("1", "0.5", "100"), (resting.status, resting.deal_amount, resting.avg_price));
            Assert.Equal(("2", "0.5"), (api.orderinfo("ltc_usdt", buy.data).status, api.orderinfo("ltc_usdt", buy.data).deal_amount));

            // With status "1" only open orders come back, newest first: the bid and the
            // part-filled sell. The filled buy is left out.
            var open = api.manager.orderlist("ltc_usdt", "1", "", "10");
            Assert.Equal(new[] { bid.data, sell.data }, open.ConvertAll(o => o.order_id));
            Assert.Equal(new[] { "0", "1" }, open.ConvertAll(o => o.status));

            var cancel = api.cancel_order("ltc_usdt", sell.data);
            Assert.Equal(("true", sell.data), (cancel.result, cancel.order_id));
            // Here a cancelled order still reads back, with status "3".
            Assert.Equal("3", api.orderinfo("ltc_usdt", sell.data).status);
            Assert.Equal("true", api.cancel_order("ltc_usdt", bid.data).result);

            var balances = api.get_balance();
            Assert.Equal((10000m, 0m), StandIn.Holding(balances, "LTC"));
            Assert.Equal((1000000m, 0m), StandIn.Holding(balances, "USDT"));

            var candle = Assert.Single(api.get_lineinfo("ltc_usdt", "1min", "10"));
            // The candle reports the fill's 0.5 as its amount.
            Assert.Equal((100m, 100m, 0.5m), (candle.open, candle.close, candle.amount));

            // Market orders: a sell of an amount at any price, a buy of price times amount in quote.
            api.trade("ltc_usdt", "buy", "95", "1");
            api.trade("ltc_usdt", "sell", "105", "1");
            // The market sell of 1 takes the new bid at 95 in full, so it reads "2" with 1 dealt.
            var marketSell = api.orderinfo("ltc_usdt", api.trade("ltc_usdt", "sell_market", "0", "1").data);
            // The market buy spends 52.5 of quote at the ask of 105, and 52.5 / 105 buys 0.5.
            var marketBuy = api.orderinfo("ltc_usdt", api.trade("ltc_usdt", "buy_market", "52.5", "1").data);
            Assert.Equal(("2", "1", "2", "0.5"), (marketSell.status, marketSell.deal_amount, marketBuy.status, marketBuy.deal_amount));
        }

        [Fact]
        public void ExchangeErrorsGiveTheFailureResult()
        {
            var unknownKey = StandIn.Connect("bitzRestApi", "no-such-key").trade("eth_usdt", "sell", "10", "1");
            Assert.Equal(("-1", "api_key不合法"), (unknownKey.status, unknownKey.data));

            var api = StandIn.Connect("bitzRestApi");
            var tooMuch = api.trade("eth_usdt", "sell", "10", "5000");
            Assert.Equal(("-1", "资产不足"), (tooMuch.status, tooMuch.data));
            var unknownType = api.trade("eth_usdt", "stop", "10", "1");
            // An order type other than buy, sell and their market forms fails with the exchange's
            // own message.
            Assert.Equal(("-1", "下单异常！"), (unknownType.status, unknownType.data));
            Assert.Null(api.orderinfo("eth_usdt", "999999"));
            var cancel = api.cancel_order("eth_usdt", "999999");
            // An unknown order id gives no result from orderinfo, and cancelling it answers
            // "false" with "参数错误".
            Assert.Equal(("false", "参数错误"), (cancel.result, cancel.error));
        }
    }
}
