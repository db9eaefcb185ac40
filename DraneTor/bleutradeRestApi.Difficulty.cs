/*
 * Adds the difficulty method to the partial bleutradeRestApi class, returning an empty string on
 * every path.
 */
using System;

namespace DraneTor
{
    public partial class bleutradeRestApi: IRestApi
    {
        public string difficulty()
        {
            try
            {
                return "";
            }
            catch(Exception e)
            {
                return "";
            }
        }
    }
}
