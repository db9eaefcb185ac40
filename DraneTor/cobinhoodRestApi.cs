/*
 * Gives this partial IRestApi class a way to set keys by building a new client from them.
 */
using PrileDor.Component.Restapi;
using Newtonsoft.Json;
using Autofac;
using NLog;

namespace DraneTor
{
    public partial class cobinhoodRestApi:IRestApi
    {
        public void SetKey(string sec_key,string api_key,string extend1 = "")
        {
            // Each call replaces the client held before with a new one built from these keys.
            Cobinhoodapi = new PrileDor.Component.Restapi.Cobinhood.CobinhoodRestApi(sec_key, api_key, extend1);
        }

    }
}
