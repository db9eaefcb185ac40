// The stand-in for the exchanges' servers: CoinAll (www.coinall.com), the endpoints that
// PrileDor.Component.Restapi.CoinAll.CoinAllRestApi calls. CoinAll runs OKEx's spot API v3, so
// Okex.MapV3 serves it on its own books, the API key read from OK-ACCESS-KEY.
namespace ExchangeStub.Exchanges
{
    public static class Coinall
    {
        private static readonly Exchange exchange = new();

        public static void Map(WebApplication app) => Okex.MapV3(app, "www.coinall.com", exchange);
    }
}
