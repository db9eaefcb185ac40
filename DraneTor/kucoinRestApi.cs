/*
 * Builds a Kucoin REST client from the supplied keys and stores it in Kucoinapi.
 */
using CRE = PrileDor.Component.Restapi;

namespace DraneTor
{
    public partial class kucoinRestApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Each call replaces the previous Kucoinapi value.
            Kucoinapi = new PrileDor.Component.Restapi.Kucoin.KucoinRestApi(sec_key, api_key, extend1);

        }
    }
}
