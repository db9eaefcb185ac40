/*
 * Holds state that the partial IRestApi wrapper shares across its files: an inner Cointiger
 * client, a class logger and an untyped error-key table.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.Cointiger;
using Newtonsoft.Json;
using NLog;
using PrileDor.Component.Tools;
using System.Collections;

namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        /// <summary>
        /// Built by the field initializer, so each wrapper gets its own client before the empty
        /// constructor runs.
        /// </summary>
        private CointigerRestApi cointigerapi = new CointigerRestApi("", "", "");
        private Logger log = NLog.LogManager.GetCurrentClassLogger();
        Hashtable errorKey = new Hashtable();
        public cointigerRestApi()
        {

        }
    }
}
