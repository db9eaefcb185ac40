/*
 * Builds the Bitforex REST client from the given credentials and stores it on this partial class.
 */
using PrileDor.Component.Restapi.Bitforex;
using Newtonsoft.Json;

namespace DraneTor
{
    public partial class BitforexCtRestApi : IRestApi
    {
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Overwrites any client set by an earlier call; the secret key is passed before the
            // API key.
            apiClient = new BitforexRestApi(sec_key, api_key);

        }
    }
}
