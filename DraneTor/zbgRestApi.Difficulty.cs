/*
 * Supplies the difficulty member of the partial zbgRestApi class, which always returns an empty
 * string.
 */
using PrileDor.Component.Restapi;
using System;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        public string difficulty()
        {
            try
            {
                return ("");
            }
            catch (Exception)
            {
                return ("");
            }
        }
    }
}
