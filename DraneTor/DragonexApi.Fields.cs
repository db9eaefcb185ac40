/*
 * Holds the shared state for the partial DragonexApi class: a DragonEx REST client, a logger and a
 * table of error keys.
 */
using DraneTor.Entity;
using PrileDor.Component.Restapi.DragonEx;
using NLog;
using Autofac;
using Newtonsoft.Json.Linq;

namespace DraneTor
{
    public partial class DragonexApi : IRestApi
    {
        DragonExRestApi dragapi = new DragonExRestApi("", "");
        /// <summary>
        /// NLog names this logger after the enclosing class.
        /// </summary>
        private Logger log = LogManager.GetCurrentClassLogger();
        System.Collections.Hashtable errorKey = new System.Collections.Hashtable();

        public DragonexApi()
        {
        }
    }
}
