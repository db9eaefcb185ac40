using PrileDor.Component.Restapi.OKEx;

namespace PrileDor.Component.Restapi.CoinAll
{
    /// <summary>
    /// CoinAll spot REST API v3 (www.coinall.com/api/spot/v3), the same API as OKEx v3, signed the
    /// same way.
    /// </summary>
    public class CoinAllRestApi : OKExRestApi
    {
        public static new string apiUrl = "https://www.coinall.com";

        public CoinAllRestApi(string secret_key, string api_key, string passphrase) : base(secret_key, api_key, passphrase, apiUrl)
        {
        }

        /// <summary>The spot account: one entry per currency.</summary>
        public string getWallets()
        {
            return getAccounts();
        }
    }
}
