/*
 * Holds the partial coinmexRestApi class's instance state: a Coinmex REST client, a class-named
 * NLog logger and a hashtable, each created by its field initializer.
 */
using PrileDor.Component.Tools;
using NLog;
using System.Collections.Concurrent;
using PrileDor.Component.Tools;
using System.Collections;



namespace DraneTor
{
    public partial class coinmexRestApi : IRestApi
    {

        private PrileDor.Component.Restapi.Coinmex.CoinmexRestApi coinmexapi = new PrileDor.Component.Restapi.Coinmex.CoinmexRestApi("", "", "");

        NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        System.Collections.Hashtable errorKey = new System.Collections.Hashtable();


        /// <summary>
        /// Empty body; the field initializers above do all setup.
        /// </summary>
        public coinmexRestApi()
        {
        }
    }
}
