/*
 * Adds a difficulty method to the partial REST API class, returning an empty string.
 */
using PrileDor.Component.Restapi;
using System;

namespace DraneTor
{
    public partial class bitzRestApi : IRestApi
    {
        public string difficulty()
        {

            try
            {
                return "";
            }
            catch (Exception)
            {
                // A caught exception also gives an empty string, so callers see no difference.
                return "";
            }

        }
    }
}
