/*
 * Adds difficulty to this IRestApi implementation; it returns an empty string on every path.
 */
using System;
using PrileDor.Component.Restapi;

namespace DraneTor
{
    public partial class krakenRestApi : IRestApi
    {
        public String difficulty()
        {
            try
            {
                return "";

            }
            catch(Exception)
            {
                // The catch path returns the same empty string as the try path.
                return "";
            }

        }


    }
}
