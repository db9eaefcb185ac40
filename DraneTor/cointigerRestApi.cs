//交易所rest api类的基类
using PrileDor.Component.Restapi;
using NLog;
using Newtonsoft.Json.Linq;
using Autofac;

namespace DraneTor
{
    //上币堂rest api 实现 
    public partial class cointigerRestApi : IRestApi
    {
        /// <summary>
        /// Builds a new Cointiger client from the keys and stores it in cointigerapi, replacing any
        /// earlier one; extend1 defaults to an empty string.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")//默认不填就是缺省值
        {
            cointigerapi = new PrileDor.Component.Restapi.Cointiger.CointigerRestApi(sec_key, api_key, extend1);

        }

        /// <summary>
        /// Returns an empty string on every call, without using the client.
        /// </summary>
        public string difficulty()
        {
            return "";
        }

    }
}
