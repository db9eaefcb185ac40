/*
 * Each test calls TopOneRestApi directly instead of through the uniform connector. It parses the
 * raw JSON replies with JObject and reads their "result" or "error" nodes. The trade test places a
 * resting sell and a crossing buy, then checks the book, the balance with its frozen part, the
 * open and historical orders, the deals and the final balances. The error test shows that an
 * unknown key throws from getApiToken, while other exchange errors come back as error replies.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PrileDor.Component.Restapi.TopOne;
using Xunit;

namespace Tests
{
    public class TopOneRestApiTests
    {
        [Fact]
        public void TradesAreMatchedAndReadBack()
        {
            var api = new TopOneRestApi("key-toponerestapi", "secret");
            // The arguments run type, market, side, amount, price. Here side "1" at 100 for 2
            // rests, and side "2" at 101 for 0.5 crosses it.
            var sell = JObject.Parse(api.newOrders("limit", "LTC_USDT", "1", "2", "100"))["result"];
            var buy = JObject.Parse(api.newOrders("limit", "LTC_USDT", "2", "0.5", "101"))["result"];
            // The buy deals 0.5 for 50 in money, which is 0.5 × 100, the resting price. The sell's
            // left figure, read when it was placed, is still 2.
            Assert.Equal(("2", "2", "0.5", "50"), ((string)sell["amount"], (string)sell["left"], (string)buy["deal_stock"], (string)buy["deal_money"]));

            var depth = JObject.Parse(api.getTickers("LTC_USDT"))["result"];
            // getTickers returns the book, with each level given as a price and amount pair.
            Assert.Empty(depth["bids"]);
            var ask = Assert.Single(depth["asks"]);
            Assert.Equal(("100", "1.5"), ((string)ask[0], (string)ask[1]));

            var ltc = JObject.Parse(api.getBalance("LTC"))["result"]["LTC"];
            // The 1.5 still unfilled on the sell is frozen, and 9998.5 + 1.5 = 10000.
            Assert.Equal(("9998.5", "1.5"), ((string)ltc["available"], (string)ltc["freeze"]));

            var open = Assert.Single(JObject.Parse(api.getOrders("0", "10"))["result"]["records"]);
            // Only the partly filled sell is still open, with 0.5 dealt.
            Assert.Equal(((long)sell["id"], "0.5"), ((long)open["id"], (string)open["deal_stock"]));

            var cancelled = JObject.Parse(api.cencel("LTC_USDT", (string)sell["id"]))["result"];
            // The cancel reply shows the 1.5 that was left when the order was cancelled.
            Assert.Equal("1.5", (string)cancelled["left"]);
            Assert.Empty(JObject.Parse(api.getOrders("0", "10"))["result"]["records"]);
            // Order history holds both orders, the cancelled sell and the filled buy.
            Assert.Equal(2, JObject.Parse(api.hisOrders("LTC_USDT", "0", "0"))["result"]["records"].Count());
            var deals = JObject.Parse(api.hisDeals("LTC_USDT", "0", "0"))["result"]["records"];
            // Every deal record shows the single fill of 0.5 at 100.
            Assert.All(deals, deal => Assert.Equal(("100", "0.5"), ((string)deal["price"], (string)deal["amount"])));

            var balances = JObject.Parse(api.getBalance(""))["result"];
            Assert.Equal(("10000", "0"), ((string)balances["LTC"]["available"], (string)balances["LTC"]["freeze"]));
            Assert.Equal("1000000", (string)balances["USDT"]["available"]);
        }

        [Fact]
        public void ExchangeErrorsComeBackAsErrorReplies()
        {
            Assert.ThrowsAny<Exception>(() => new TopOneRestApi("no-such-key", "secret").getApiToken());

            var api = new TopOneRestApi("key-toponerestapi", "secret");
            // Insufficient balance and an unknown order id both come back as error code 10 inside
            // the reply, not as an exception.
            Assert.Equal(10, (int)JObject.Parse(api.newOrders("limit", "ETH_BTC", "1", "5000", "0.1"))["error"]["code"]);
            Assert.Equal(10, (int)JObject.Parse(api.cencel("ETH_BTC", "999999"))["error"]["code"]);
        }
    }
}
