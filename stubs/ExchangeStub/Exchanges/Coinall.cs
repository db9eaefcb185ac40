// The stand-in for the exchanges' servers: CoinAll (www.coinall.com), the endpoints that
// PrileDor.Component.Restapi.CoinAll.CoinAllRestApi calls. CoinAll runs OKEx's spot API v3, so
// Okex.MapV3 serves it on its own books, the API key read from OK-ACCESS-KEY.
namespace ExchangeStub.Exchanges
{
    public static class Coinall
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app) =>
            // The candle row as CoinAll sends it: time, low, high, open, close, volume.
            Okex.MapV3(app, "www.coinall.com", exchange, c => new[]
                { Okex.Iso(c.Start), Http.Num(c.Low), Http.Num(c.High), Http.Num(c.Open), Http.Num(c.Close), Http.Num(c.Volume) });
    }
}
