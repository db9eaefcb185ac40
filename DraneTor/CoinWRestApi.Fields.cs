/*
 * Holds the per-instance state of this IRestApi partial class: a wrapped client, a logger and a
 * hashtable.
 */
using PrileDor.Component.Restapi.Coinw;
using Newtonsoft.Json;
using NLog;
using System.Collections;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        CoinwRestApi coinwapi = new CoinwRestApi("", "");
        Logger log = LogManager.GetCurrentClassLogger();
        Hashtable errorKey = new Hashtable();

        /// <summary>
        /// Empty because all three fields are set by their initializers before the constructor body
        /// runs.
        /// </summary>
        public CoinWRestApi()
        {

        }

    }
}
