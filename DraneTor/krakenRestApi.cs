/*
 * Supplies credentials by building a new Kraken REST client and assigning it to Krakenapi.
 */
using PrileDor.Component.Restapi.Kraken;
using NLog;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Each call replaces any client assigned earlier.
            Krakenapi = new KrakenRestApi(sec_key,api_key, extend1);
        }
    }
}
