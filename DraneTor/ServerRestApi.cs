using Autofac;
using DraneTor.Entity;
using NLog;
using System;
using System.Collections.Generic;

namespace DraneTor
{
    /// <summary>
    /// Each instance holds one connector; all calls are forwarded to it unchanged apart from trade.
    /// </summary>
    public class ServerRestApi
    {
        private Logger log = LogManager.GetCurrentClassLogger();

        public IRestApi manager
        { get; set; }
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            manager.SetKey(sec_key, api_key, extend1);
        }
        public ServerRestApi(string ApiType)
        {
            // Any failure here, such as an unknown ApiType, is swallowed and leaves manager null,
            // so every later call throws NullReferenceException.
            try
            {
                var rest_type = Type.GetType(string.Format("DraneTor.{0}",
                                  ApiType), true);
                var service_t = Type.GetType("DraneTor.IRestApi", true);
                var cb = new ContainerBuilder();
                cb.RegisterType(rest_type).As(service_t);
                var container = cb.Build();
                // The type must be declared in the DraneTor namespace with a public constructor
                // that Autofac can satisfy; the container is built for this one registration and
                // then discarded.
                manager = container.Resolve<IRestApi>();
            }
            catch (Exception exception)
            {

            }
        }
        #region
        public TickerModel ticker(string symbol)
        {
            return manager.ticker(symbol);
        }
        #endregion

        #region
        public TradeModel trade(string symbol, string type, string price, string amount)
        {
            // Price and amount are reparsed to decimal and reformatted, so the connector receives
            // the decimal's ToString form under the invariant culture rather than the caller's text.
            return manager.trade(symbol, type, Common.StrHelper.ToDecimal(price).ToString(System.Globalization.CultureInfo.InvariantCulture), Common.StrHelper.ToDecimal(amount).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        #endregion

        #region
        public OrderInfoModel orderinfo(string symbol, string orderid)
        {
            return manager.orderinfo(symbol, orderid);
        }
        #endregion

        #region
        public CancelOrderModel cancel_order(string symbol, string orderid)
        {
            return manager.cancel_order(symbol, orderid);
        }
        #endregion

        #region
        public DepthModel depth(string symbol, string site)
        {
            return manager.depth(symbol, site);
        }

        public string difficulty()
        {
            return manager.difficulty();
        }
        #endregion

        #region
        public List<KlineInfo> get_lineinfo(string symbol, string period, string limit)
        {
            return manager.get_lineinfo(symbol, period, limit);
        }
        #endregion

        #region

        public List<BalanceInfo> get_balance()
        {
            return manager.get_balance();
        }
        #endregion
    }
}
