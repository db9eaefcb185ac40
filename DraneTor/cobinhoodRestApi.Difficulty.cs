/*
 * Implements the difficulty member of the IRestApi partial class, which returns an empty string on
 * both of its paths.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;
using NLog;

namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        public string difficulty()
        {
            try
            {
                return string.Empty;
            }catch (System.Exception ex){
                return string.Empty;
            }

        }
    }
}
